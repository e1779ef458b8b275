using Autodesk.Revit.DB;

using System.Collections.Generic;
using System.Linq;

namespace Tallenex.MELVOTOR.ElementUtils {

    public static class AssemblyUtils {

        /// <summary>
        /// Adds the assembly's members to result, each family instance replaced by its lowest
        /// nested families; an element already in result is not added again.
        /// </summary>
        public static void GetAllLowestLevelSubcomonents(AssemblyInstance assembly, ref List<Element> result) {
            if (assembly == null) {
                return;
            }
            foreach (ElementId id in assembly.GetMemberIds()) {
                AddLowestLevel(CollectorUtils.GetElement(assembly.Document, id), result);
            }
        }

        private static void AddLowestLevel(Element element, List<Element> result) {
            if (element == null) {
                return;
            }
            ICollection<ElementId> subIds = (element as FamilyInstance)?.GetSubComponentIds();
            if (subIds != null && subIds.Count > 0) {
                foreach (ElementId id in subIds) {
                    AddLowestLevel(CollectorUtils.GetElement(element.Document, id), result);
                }
            } else if (!result.Any(x => x.Id == element.Id)) {
                result.Add(element);
            }
        }
    }
}
