/*
 * Runs an interference check started from a picked sprinkler. RunInterferenceCheck1 fills the
 * category-id lists and the pick filter, and the private runner passes them on to a fill manager
 * and a utilities object. The runner stops at once if a form named InterferenceCheckForm is
 * already open. Otherwise it lets the user select an element and, unless the selection is
 * cancelled, runs the check, removes redundant results and shows the data. Shape and
 * InterferenceController are handed through unchanged, so callers set them before running.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common.SelectionFilter;
using Tallenex.Revit.LE.Extentions.UniformatClasificationReader;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck.Controllers;
using Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck.Enums;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheckInterferenceRun;
using Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheckUtilitiesSelectionMethods;
using Tallenex.Revit.LE.Extentions;
using Element = Autodesk.Revit.DB.Element;
using Form = System.Windows.Forms.Form;
using ElementCategoryFilter = Tallenex.Revit.LE.Extentions.Common.SelectionFilter.ElementCategoryFilter;

namespace Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck
{
    public class MEPSystemElementsInterferenceCheck
    {
        /// <summary>
        /// Copied to the utilities only after selection succeeds; a value left unset is passed on
        /// as null.
        /// </summary>
        public SolidProfileShape Shape;
        public InterferenceCheckController InterferenceController;
        readonly ExternalCommandData _commandData;
        List<int> _categoryIdSprinkler;
        List<int> _categoryId;
        List<int> _categoryIdConnected;
        BuiltInCategory[] _filter;

        public MEPSystemElementsInterferenceCheck(ExternalCommandData commandData)
        {
            _commandData = commandData;
        }

        /// <summary>
        /// Entry point that sets up the state RunInterferenceCheck reads. Calling the runner
        /// without it would pass null lists and a null filter. The sprinkler category is used both
        /// as the pick filter and as the only sprinkler id.
        /// </summary>
        public Result RunInterferenceCheck1()
        {
            BuiltInCategory toPick = BuiltInCategory.OST_Sprinklers;
            // Category ids are given as raw integers; the connected list below holds the same ids
            // minus the first one.
            this._categoryId = new List<int>() { (-2008099), (-2008044), (-2008055), (-2008049) };
            this._categoryIdConnected = new List<int>() { (-2008044), (-2008055), (-2008049) };
            this._filter = new BuiltInCategory[] { toPick };
            this._categoryIdSprinkler = new List<int>() { (int)toPick };
            return RunInterferenceCheck();
        }

        Result RunInterferenceCheck()
        {
            try
            {
                // Returns Succeeded without starting a second session while the form is open.
                // Errors while enumerating forms are ignored, and the run goes on.
                foreach (Form mForm in Application.OpenForms)
                {
                    if (mForm.Name.Equals("InterferenceCheckForm"))
                        return Result.Succeeded;
                }
            }
            catch
            {
                // Do Nothing
            }

            var filter = new ElementCategoryFilter(_filter, false);
            var sprinklerSystemInterferenceRun = new SprinklerSystemInterferenceRun();
            var systemInterferenceElementFillManager = new SystemInterferenceElementFillManager();
            systemInterferenceElementFillManager.categoryIdSprinkler = _categoryIdSprinkler;
            systemInterferenceElementFillManager.categoryId = _categoryId;
            systemInterferenceElementFillManager.categoryIdConnected = _categoryIdConnected;

            var utilities = new InterferenceCheckUtilities(_commandData);
            utilities.categoryIds = _categoryIdSprinkler;

            //Selection
            bool cancel = false;
            utilities.statusPrompt = Mui.Localization.GetString("globalCaptionSelectElement");
            // Selection reports an abort through cancel; the fill manager and run object are
            // passed in for use during selection.
            utilities.InitializeInterferenceCheck(ref cancel, filter, true, systemInterferenceElementFillManager,
               sprinklerSystemInterferenceRun);
            if (!cancel)
            {
                //Actual InterferenceCheck
                utilities.Shape = Shape;
                utilities.InvokeInterferenceCheck1(InterferenceController);

                //Post interference check manipulation
                utilities.EliminateRedundantInterferenceElements(true);
                utilities.ShowInterferenceCheckData(false);
            }
            // Succeeded is also returned when selection was cancelled.
            return Result.Succeeded;
        }
    }
}
