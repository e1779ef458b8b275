/*
 * Sets up and starts an interference check that begins from a selection of sprinklers.
 * RunInterferenceCheck1 fills the category id lists and the selection filter, then hands off to
 * the private run method. That method builds a category filter, a fill manager carrying the id
 * lists, and a utility object that prompts the user to select an element. If the selection is not
 * interrupted, it passes on Shape and InterferenceController, runs the check, removes redundant
 * interference elements and shows the results. Both public fields are read at that point, so a
 * caller must set them before calling RunInterferenceCheck1 for them to take effect.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Tallenex.Mui;
using Tallenex.Revit.LorroZo.Common.SelectionFilter;
using Tallenex.Revit.LorroZo.Utilities.InterferenceCheck.Controllers;
using Tallenex.Revit.LorroZo.Utilities.InterferenceCheck.Enums;
using Tallenex.Revit.LorroZo.Utilities.InterferenceCheckInterferenceRun;
using Tallenex.Revit.LorroZo.Utilities.InterferenceCheckUtilitiesSelectionMethods;

namespace Tallenex.Revit.LorroZo.Utilities.InterferenceCheck
{
    public class MEPSystemElementsInterferenceCheck
    {
        private ExternalCommandData _commandData;
        /// <summary>
        /// The lists and filter are filled only by RunInterferenceCheck1, which is the only caller
        /// of RunInterferenceCheck.
        /// </summary>
        private List<int> _categoryIdSprinkler;
        private List<int> _categoryId;
        private List<int> _categoryIdConnected;
        private BuiltInCategory[] _filter;
        public SolidProfileShape Shape;
        public InterferenceCheckController InterferenceController;

        public MEPSystemElementsInterferenceCheck(ExternalCommandData commandData)
        {
            _commandData = commandData;
        }

        public Result RunInterferenceCheck1()
        {
            BuiltInCategory builtInCategory = BuiltInCategory.OST_Sprinklers;

            this._categoryId = new List<int>()
            {
              -2008099,
              -2008044,
              -2008055,
              -2008049
            };
            // Holds the same values as _categoryId without its first entry.
            this._categoryIdConnected = new List<int>()
            {
              -2008044,
              -2008055,
              -2008049
            };
            this._filter = new BuiltInCategory[1]
            {
              builtInCategory
            };
            // Casting a BuiltInCategory to int gives its numeric category id, matching the form of
            // the literal ids above.
            this._categoryIdSprinkler = new List<int>()
            {
              (int) builtInCategory
            };
            return this.RunInterferenceCheck();
        }

        private Result RunInterferenceCheck()
        {
            try
            {
                // If a form named InterferenceCheckForm is already open, the method returns
                // Succeeded and does not start a second check. Any exception while listing the
                // open forms is swallowed, and the check then goes ahead.
                foreach (System.Windows.Forms.Form openForm in System.Windows.Forms.Application.OpenForms)
                {
                    if (openForm.Name.Equals("InterferenceCheckForm"))
                        return Result.Succeeded;
                }
            }
            catch
            {
            }
            Tallenex.Revit.LorroZo.Common.SelectionFilter.ElementCategoryFilter filter = new Tallenex.Revit.LorroZo.Common.SelectionFilter.ElementCategoryFilter(this._filter, false);
            SprinklerSystemInterferenceRun ecSystemInterferenceRun = new SprinklerSystemInterferenceRun();
            SystemInterferenceElementFillManager interferenceElementFi = new SystemInterferenceElementFillManager();
            interferenceElementFi.categoryIdSprinkler = this._categoryIdSprinkler;
            interferenceElementFi.categoryId = this._categoryId;
            interferenceElementFi.categoryIdConnected = this._categoryIdConnected;
            InterferenceCheckUtilities checkUtilities = new InterferenceCheckUtilities(this._commandData);
            checkUtilities.categoryIds = this._categoryIdSprinkler;
            // Passed by ref so the initializer can report an interrupted selection. When it comes
            // back true, nothing else runs.
            bool interuption = false;
            checkUtilities.statusPrompt = Localization.GetString("globalCaptionSelectElement");
            checkUtilities.InitializeInterferenceCheck(ref interuption, filter, true, interferenceElementFi, ecSystemInterferenceRun);
            if (!interuption)
            {
                checkUtilities.Shape = this.Shape;
                // The order matters: the check fills the data, redundant entries are then removed,
                // and only after that are the results shown.
                checkUtilities.InvokeInterferenceCheck1(this.InterferenceController);
                checkUtilities.EliminateRedundantInterferenceElements(true);
                checkUtilities.ShowInterferenceCheckData(false);
            }
            // Succeeded is returned whether or not the selection was interrupted.
            return Result.Succeeded;
        }
    }
}
