/*
 * Finds family instances for a hidden-group operation, first among the elements already selected
 * in the document and, only when none of those pass the caller's selection filter, by prompting
 * the user to pick one element with the same filter and a localized caption. The single-result
 * method stops at the first passing selection; the multi-result method keeps every passing one.
 * The prompt adds at most one element, and a passing element that is not a FamilyInstance comes
 * back as null.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.InsertElements.HiddenGroup
{
    public static class HiddenGroupUtilities
    {
        /// <summary>
        /// Returns the first selected element the filter allows, cast to FamilyInstance, and
        /// prompts only when the selection is empty or nothing in it passes.
        /// </summary>
        public static FamilyInstance GetHiddenGroupElementFromSelectionOrPrompt(Document doc, ISelectionFilter filter)
        {
            var selectedElems = ElementInfoCS.GetElementsSelected(doc);
            FamilyInstance result = null;
            if (selectedElems != null && selectedElems.Count > 0)
            {
                foreach (var elem in selectedElems)
                {
                    if (filter.AllowElement(elem))
                    {
                        return elem as FamilyInstance;
                    }
                }
            }

            if (result == null)
            {
                // The same filter goes to the prompt, and a cancelled or empty pick leaves the
                // result null.
                var elem = SelectionUtils.PromptUserToSelectInModel(new UIDocument(doc),
                 Autodesk.Revit.UI.Selection.ObjectType.Element, filter, Mui.Localization.GetString("globalCaptionSelectHiddenGroupElement"));

                if (elem != null)
                {
                    result = elem as FamilyInstance;
                }
            }

            return result;
        }

        /// <summary>
        /// Collects every selected element the filter allows, in the order GetElementsSelected
        /// yields them, and prompts for a single element only when that list is still empty.
        /// </summary>
        public static List<FamilyInstance> GetHiddenGroupElementFromSelectionOrPromptMulti(Document doc, ISelectionFilter filter)
        {
            var returnList = new List<FamilyInstance>();
            var selectedElems = ElementInfoCS.GetElementsSelected(doc);

            if (selectedElems != null && selectedElems.Count > 0)
            {
                foreach (var elem in selectedElems)
                {
                    if (filter.AllowElement(elem))
                    {
                        returnList.Add(elem as FamilyInstance);
                    }
                }
            }

            if (returnList.Count == 0)
            {
                var elem = SelectionUtils.PromptUserToSelectInModel(new UIDocument(doc),
                 Autodesk.Revit.UI.Selection.ObjectType.Element, filter, Mui.Localization.GetString("globalCaptionSelectHiddenGroupElement"));

                if (elem != null)
                {
                    returnList.Add(elem as FamilyInstance);
                }
            }

            return returnList;
        }
    }
}
