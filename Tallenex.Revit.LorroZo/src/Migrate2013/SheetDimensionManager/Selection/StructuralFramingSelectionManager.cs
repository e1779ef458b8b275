/*
 * Collects the structural framing family instances selected in the given UI document, filtered by
 * StructuralFramingSelectionFilter. When the selection yields none, it asks the user to pick one
 * element with a localized prompt and adds the pick if it is a FamilyInstance. A null document
 * gives an empty list, and any exception returns the list as it stood.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;

namespace Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.Selection
{
    public static class StructuralFramingSelectionManager
    {
        public static List<FamilyInstance> GetSelectedStructFramingOrPrompt(UIDocument uiDoc)
        {
            List<FamilyInstance> result = new List<FamilyInstance>();

            try
            {
                if (uiDoc != null)
                {
                    StructuralFramingSelectionFilter structFramingFilter = new StructuralFramingSelectionFilter();
                    // If the selection helper returns null, null is returned and no prompt
                    // appears.
                    result = Tallenex.Revit.LorroZo.Utilities.SelectionUtils.GetFamilyInstancesFromSelection(uiDoc, structFramingFilter);
                    //Случай если эл-т не выбран выбрать его.
                    if (result != null && result.Count == 0)
                    {
                        FamilyInstance pickedPBA = Tallenex.Revit.LorroZo.Utilities.SelectionUtils.PromptUserToSelectInModel(uiDoc, ObjectType.Element, structFramingFilter, Tallenex.Revit.LorroZo.Resources.ML.ML.GetString(Tallenex.Revit.LorroZo.Resources.ML.SheetsDimensionManager.messagePickStucturalFramingElementForAssembly)) as FamilyInstance;
                        if (pickedPBA != null)
                        {
                            result.Add(pickedPBA);
                        }
                    }
                }
            }
            catch
            {
            }

            return result;
        }


    }
}
