/*
 * Extends the modeless multi-configuration controller with a "Show Opening's Host" checkbox in an
 * element browser form, and reapplies sorting and filtering when data is refreshed on close.
 * InitController must be called first: it stores the browser, registers this instance as the
 * browser's form controller and builds the controls. RefreshControls hides the base configuration
 * panel, inserts the checkbox into the top table layout, restores the saved configuration and
 * marks the controller loaded. CloseDataRefresh runs the optional callback, then reapplies a sort
 * filter, falling back to a local openings filter.
 */
namespace Tallenex.Revit.LE.Extentions.Common.Openings
{
    using Tallenex.Revit.LE.Extentions.Common.Controls;
    using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;
    using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
    using Tallenex.Revit.LE.Extentions.Utilities;
    using Autodesk.Revit.DB;
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class ShowOpeningHostControl : Modless_MulticonfigurationController
    {
        /// <summary>
        /// Optional hook called with an empty string on close-refresh; its result is ignored.
        /// </summary>
        public Func<string, bool> refreshCallback;
        /// <summary>
        /// Created once per controller and added to the top layout again on each RefreshControls
        /// call.
        /// </summary>
        public CheckBox _checkBoxShowHideHost = new CheckBox();
        /// <summary>
        /// Fallback openings sort/filter, used only when the browser's registered controller has no
        /// SortFilterController; it is built from a fixed configuration path.
        /// </summary>
        private SortFilterControllerOpenings sortFilter = new SortFilterControllerOpenings("BEMC01\\_SFS");

        public ShowOpeningHostControl(string ConfigurationFolder) : base(ConfigurationFolder)
        {
            try
            {
                SortFilterController.FromSelection = false;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Must run before the controls appear. The browser is stored first because RefreshControls
        /// looks controls up on it; the ref parameter is only read.
        /// </summary>
        public void InitController(ref ElementBrowserModify2 elementBrowser)
        {
            _elementBrowser = elementBrowser;
            try
            {
                SortFilterController.FromSelection = false;
            }
            catch
            {
            }
            // Registers this instance as the browser's form controller, which CloseDataRefresh
            // later checks.
            _elementBrowser.FormMultiConfigurationController = this;
            RefreshControls();
        }

        /// <summary>
        /// Base controls are built first, then the checkbox goes into the browser's top layout. Any
        /// exception, including one from a missing browser, is swallowed and leaves IsLoaded as it
        /// was.
        /// </summary>
        public override void RefreshControls()
        {
            base.RefreshControls();
            try
            {
                var tp = FormsUtilities.GetControlByName(_elementBrowser, "tableLayoutPanelTopControls") as TableLayoutPanel;
                var panel = FormsUtilities.GetControlByName(_elementBrowser, panelTableLayoutControlName) as TableLayoutPanel;
                if (panel != null)
                {
                    // Hides the base configuration panel so only the top controls remain visible.
                    panel.Visible = false;
                }
                if (tp != null)
                {
                    _checkBoxShowHideHost.Dock = DockStyle.Fill;
                    _checkBoxShowHideHost.AutoSize = true;
                    _checkBoxShowHideHost.Location = new Point(618, 9);
                    _checkBoxShowHideHost.Name = "checkBoxShowHideHost";
                    _checkBoxShowHideHost.Size = new Size(128, 17);
                    _checkBoxShowHideHost.TabIndex = 4;
                    _checkBoxShowHideHost.Text = "Show Opening's Host";
                    _checkBoxShowHideHost.UseVisualStyleBackColor = true;
                    var m = _checkBoxShowHideHost.Margin;
                    // The left margin becomes 35, while the current top, right and bottom margins
                    // are kept.
                    _checkBoxShowHideHost.Margin = new Padding(35, _checkBoxShowHideHost.Margin.Top, m.Right, m.Bottom);
                    // Places the checkbox in column 5, row 0 of the top layout.
                    tp.Controls.Add(_checkBoxShowHideHost, 5, 0);
                    tp.ResumeLayout(false);
                    tp.PerformLayout();
                    // The saved configuration is restored only after the checkbox exists, and
                    // IsLoaded turns true only when the top layout was found.
                    SetSavedConfiguration();
                    SetConfigurationControls();
                    IsLoaded = true;
                }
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
                if (_elementBrowser.FormMultiConfigurationController != null)
                {
                    // The registered controller's own sort filter takes priority. The local
                    // openings filter is a fallback that does nothing in selection mode and needs
                    // a non-empty singleCategory.
                    if (_elementBrowser.FormMultiConfigurationController.SortFilterController != null)
                    {
                        _elementBrowser.FormMultiConfigurationController.SetSortFilter();
                    }
                    else if (sortFilter != null)
                    {
                        if (sortFilter.FromSelection)
                        {
                        }
                        else if (!string.IsNullOrEmpty(singleCategory))
                        {
                            try
                            {
                                // The configuration file is the selected value plus ".xml", e.g.
                                // "Walls" gives "Walls.xml"; a null selected value throws into the
                                // empty catch.
                                sortFilter.SetSortAndFilter(ref _elementBrowser.bidBrowser, singleCategory, _comboBoxSavedConfiguration.SelectedValue.ToString() + ".xml");
                                // Reports the grid's row count after filtering back to the
                                // browser.
                                _elementBrowser.SetRowsCountCallBack(_elementBrowser.bidBrowser.dataGridView.RowCount, null);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
