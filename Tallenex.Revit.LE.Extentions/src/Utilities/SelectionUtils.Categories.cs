using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public partial class SelectionUtils
    {
        /// <summary>
        /// The element the user picks in the active document, of what the filter allows; null when
        /// nothing is picked, with cancel telling whether the user cancelled.
        /// </summary>
        public static Element PromptUserToSelectInModel(ExternalCommandData commandData, ObjectType objectType, ISelectionFilter filter, string prompt, ref bool cancel)
        {
            Reference reference = PromptUserToSelectInModelReference(commandData, objectType, filter, prompt, ref cancel);
            return reference == null ? null : commandData.Application.ActiveUIDocument.Document.GetElement(reference);
        }

        /// <summary>
        /// True when the current selection holds elements of more than one category.
        /// </summary>
        public static bool IsMultipleCategoriesSelected(ExternalCommandData commandData)
        {
            return commandData.Application.ActiveUIDocument.Selection.Elements.Cast<Element>()
                .Where(e => e.Category != null).Select(e => e.Category.Id.IntegerValue).Distinct().Count() > 1;
        }
    }
}
