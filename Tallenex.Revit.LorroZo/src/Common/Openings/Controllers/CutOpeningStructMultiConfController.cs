/*
 * Keeps a modeless form's multi-configuration sort filter from working off the current selection
 * and, when the form closes, pushes a refresh before reapplying the browser's sort filter. Both
 * the constructor and CloseDataRefresh clear FromSelection. CloseDataRefresh then passes an empty
 * string to refreshCallback and calls SetSortFilter only when the browser's configuration
 * controller and its sort filter both exist, swallowing any exception.
 */
using Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using Tallenex.Revit.LorroZo.Common.Controls.Modify2;
using Tallenex.Revit.LorroZo.Common.Controls.Modify3.Controllers.SupplementaryMultiConfigController;
using System;
using System.Windows.Forms;
using static Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.ModifyController;

namespace Tallenex.Revit.LorroZo.Common.Openings.Controllers
{
    class CutOpeningStructMultiConfController : Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.Modless_MulticonfigurationController
    {
        /// <summary>
        /// Optional; when null, closing skips straight to reapplying the sort filter.
        /// </summary>
        public Func<string, bool> refreshCallback;
        public CutOpeningStructMultiConfController(string ConfigurationFolder) : base(ConfigurationFolder)
        {
            try
            {
                this.SortFilterController.FromSelection = false;
            }
            catch
            { }
        }

        public override void CloseDataRefresh()
        {
            if (this.SortFilterController != null)
            {
                this.SortFilterController.FromSelection = false;
            }
            try
            {
                if (refreshCallback != null)
                {
                    refreshCallback("");
                }

                if (this._elementBrowser.FormMultiConfigurationController != null && this._elementBrowser.FormMultiConfigurationController.SortFilterController != null)
                {
                    this._elementBrowser.FormMultiConfigurationController.SetSortFilter();
                }
            }
            catch { }
        }
    }
}
