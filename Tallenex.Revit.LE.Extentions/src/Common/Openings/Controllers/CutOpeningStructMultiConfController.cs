/*
 * Adjusts the modeless multi-configuration controller in two ways. Its sort/filter controller is
 * switched out of selection mode at construction and on each close-refresh. Closing runs an
 * optional callback and then has the browser's registered configuration controller reapply its
 * sort and filter.
 */
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;
using System;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;

namespace Tallenex.Revit.LE.Extentions.Common.Openings.Controllers
{
    class CutOpeningStructMultiConfController : Modless_MulticonfigurationController
    {
        /// <summary>
        /// Optional hook called with an empty string on close-refresh; its bool result is ignored.
        /// </summary>
        public Func<string, bool> refreshCallback;

        public CutOpeningStructMultiConfController(string ConfigurationFolder) : base(ConfigurationFolder)
        {
            // Any exception from setting the flag is swallowed so construction still completes.
            try
            {
                SortFilterController.FromSelection = false;
            }
            catch
            {
            }
        }

        public override void CloseDataRefresh()
        {
            if (SortFilterController != null)
            {
                SortFilterController.FromSelection = false;
            }
            try
            {
                if (refreshCallback != null)
                {
                    refreshCallback("");
                }
                // If _elementBrowser is null, the exception lands in the empty catch and no sort
                // filter is reapplied.
                if (_elementBrowser.FormMultiConfigurationController != null)
                {
                    if (_elementBrowser.FormMultiConfigurationController.SortFilterController != null)
                    {
                        _elementBrowser.FormMultiConfigurationController.SetSortFilter();
                    }
                }
            }
            catch
            {
            }
        }
    }
}
