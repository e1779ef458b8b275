using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public partial class SelectionUtils
    {
        /// <summary>
        /// The selected elements of the categories (all selected elements when none is given).
        /// </summary>
        public static List<Element> GetElementsFromSelection(UIDocument uiDocument, List<int> categoryIds)
        {
            return uiDocument.Selection.GetElementIds().Select(id => uiDocument.Document.GetElement(id))
                .Where(e => e != null && (categoryIds == null || categoryIds.Count == 0 || e.Category != null && categoryIds.Contains(e.Category.Id.IntegerValue))).ToList();
        }

        /// <summary>
        /// The element the user picks in the active document, of what the filter allows; null when
        /// the user cancels.
        /// </summary>
        public static Element PromptUserToSelectInModel(ExternalCommandData commandData, ObjectType objectType, ISelectionFilter filter, string prompt)
        {
            return PromptUserToSelectInModel(commandData.Application.ActiveUIDocument, objectType, filter, prompt);
        }

        /// <summary>
        /// The opening type (a type of the category) the user chooses; null when cancelled.
        /// </summary>
        public static FamilySymbol PromptUserToSelectFamilySymbolOpening(ExternalCommandData commandData, BuiltInCategory category, string caption, Forms.CategoryBrowserController controller)
        {
            return PromptUserToSelectFamilySymbol(commandData, category, caption);
        }
    }
}
