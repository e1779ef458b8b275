using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// Makes assemblies of grid elements, noting the type name each should get.
    /// </summary>
    public class AssemblyCreationController
    {
        /// <summary>
        /// Makes an assembly of the elements, named after the category given (the first
        /// element's when none is), and notes it with the name wanted; count counts those made.
        /// False when there is nothing to assemble.
        /// </summary>
        public bool CreateAssembly(List<ElementId> elementIds, ElementId categoryId, Document document, string name, ref int count, ref Dictionary<AssemblyInstance, string> assemblyWithName)
        {
            if (elementIds.Count == 0)
                return false;
            Element first = document.GetElement(elementIds[0]);
            ElementId namingCategoryId = categoryId ?? first?.Category?.Id;
            if (namingCategoryId == null)
                return false;
            AssemblyInstance assembly = AssemblyInstance.Create(document, elementIds, namingCategoryId);
            if (assembly == null)
                return false;
            assemblyWithName[assembly] = name;
            count++;
            return true;
        }

        /// <summary>
        /// Whether the type name already starts with the text (so needs no renaming).
        /// </summary>
        public static bool IsAssemblyTypeNameStartingWithString(string assemblyTypeName, string text)
        {
            return assemblyTypeName != null && assemblyTypeName.StartsWith(text ?? "");
        }
    }
}
