/*
 * Collects the structural framing instances from the current selection through a framing filter.
 * When none are selected, it prompts the user to pick one framing element in the model. A null
 * uiDoc gives an empty list. Any exception is swallowed, and whatever list exists at that point is
 * returned. If the selection helper itself returns null, null is returned and no prompt is shown.
 */
using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.Resources.ML;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Selection
{
    public static class StructuralFramingSelectionManager
    {
        public static List<FamilyInstance> GetSelectedStructFramingOrPrompt(UIDocument uiDoc)
        {
            List<FamilyInstance> structFramingInstanceList = new List<FamilyInstance>();
            try {
                if (uiDoc != null) {
                    structFramingInstanceList = SelectionUtils.GetFamilyInstancesFromSelection
                        (uiDoc, new StructuralFramingSelectionFilter());

                    if (structFramingInstanceList != null && structFramingInstanceList.Count == 0) {
                        FamilyInstance fi = SelectionUtils.PromptUserToSelectInModel(
                            uiDoc, ObjectType.Element,
                            new StructuralFramingSelectionFilter(),
                            ML.GetString(SheetsDimensionManager.messagePickStucturalFramingElementForAssembly)
                            ) as FamilyInstance;
                        if (fi != null) {
                            structFramingInstanceList.Add(fi);
                        }
                    }
                }
            }
            catch { }
            return structFramingInstanceList;
        }
    }
}
