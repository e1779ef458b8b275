/*
 * Specializes the modeless configuration controller for an openings browser. It adds a show-host
 * check box to the browser's top panel and refreshes in its own way. InitController must run
 * before use: it attaches the browser, registers this controller as the browser's configuration
 * controller and then builds the controls. When the browser's controller has no sort/filter
 * controller, CloseDataRefresh falls back to the sortFilter field and applies it to the browser
 * grid for the single category.
 */
using System;
using System.Windows.Forms;
using Tallenex.Gui.Forms;
using Tallenex.Revit.LorroZo.Common.Controls;
using Tallenex.Revit.LorroZo.Common.Controls.DataSerializations;
using Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers;
using Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using Tallenex.Revit.LorroZo.Utilities;

namespace Tallenex.Revit.LorroZo.Common.Openings
{
    public class ShowOpeningHostControl : Modless_MulticonfigurationController
    {
        /// <summary>
        /// A single instance per controller; RefreshControls places this same check box into the
        /// panel.
        /// </summary>
        public CheckBox _checkBoxShowHideHost = new CheckBox();

        /// <summary>
        /// Called with an empty string at the start of CloseDataRefresh; its return value is
        /// ignored.
        /// </summary>
        public Func<string, bool> refreshCallback;

        SortFilterControllerOpenings sortFilter = new SortFilterControllerOpenings("BEMC01\\_SFS");

        public ShowOpeningHostControl(string ConfigurationFolder) : base(ConfigurationFolder)
        {
            try
            {
                // Any exception from setting FromSelection is swallowed, so construction
                // continues.
                SortFilterController.FromSelection = false;
            }
            catch { }
        }


        public void InitController(ref ElementBrowserModify2 elementBrowser)
        {
            this._elementBrowser = elementBrowser;
            try
            {
                SortFilterController.FromSelection = false;
            }
            catch { }
            _elementBrowser.FormMultiConfigurationController = this;
            this.RefreshControls();
        }        

        /// <summary>
        /// Hides the panel named by panelTableLayoutControlName and puts the check box at column 5,
        /// row 0 of the top panel. IsLoaded is set only when that top panel is found. All
        /// exceptions after the base refresh are swallowed.
        /// </summary>
        public override void RefreshControls()
        {
            base.RefreshControls();
            try
            {
                TableLayoutPanel tableLayoutPanelTopControls = FormsUtilities.GetControlByName(this._elementBrowser, "tableLayoutPanelTopControls") as TableLayoutPanel;

                TableLayoutPanel panelTableLayout = FormsUtilities.GetControlByName(this._elementBrowser, panelTableLayoutControlName) as TableLayoutPanel;
                if (panelTableLayout != null)
                {
                    panelTableLayout.Visible = false;
                }

                if (tableLayoutPanelTopControls != null)
                {
                    _checkBoxShowHideHost.Dock = DockStyle.Fill;
                    _checkBoxShowHideHost.AutoSize = true;
                    _checkBoxShowHideHost.Location = new System.Drawing.Point(618, 9);
                    _checkBoxShowHideHost.Name = "checkBoxShowHideHost";
                    _checkBoxShowHideHost.Size = new System.Drawing.Size(128, 17);
                    _checkBoxShowHideHost.TabIndex = 4;
                    _checkBoxShowHideHost.Text = "Show Opening's Host";
                    _checkBoxShowHideHost.UseVisualStyleBackColor = true;
                    _checkBoxShowHideHost.Margin = new System.Windows.Forms.Padding( 35, _checkBoxShowHideHost.Margin.Top, _checkBoxShowHideHost.Margin.Right, _checkBoxShowHideHost.Margin.Bottom);
                    tableLayoutPanelTopControls.Controls.Add(_checkBoxShowHideHost, 5, 0);
                    tableLayoutPanelTopControls.ResumeLayout(false);
                    tableLayoutPanelTopControls.PerformLayout();

                    // The configuration list and controls are rebuilt after the check box is
                    // added.
                    SetSavedConfiguration(null, null);
                    this.SetConfigurationControls();

                    IsLoaded = true;
                }
            }
            catch { }



        }

        public override void CloseDataRefresh()
        {
            if (this.SortFilterController != null)
            {
                this.SortFilterController.FromSelection = false;
            }
            try
            {
                refreshCallback?.Invoke("");
                if (this._elementBrowser.FormMultiConfigurationController != null)
                {
                    if (this._elementBrowser.FormMultiConfigurationController.SortFilterController != null)
                    {
                        _elementBrowser.FormMultiConfigurationController.SetSortFilter();
                    }
                    else
                    if (sortFilter != null)
                    {
                        // A sort filter that comes from a selection is left as it is.
                        if (sortFilter.FromSelection) return;
                        if (!String.IsNullOrEmpty(this.singleCategory))
                        {
                            try
                            {
                                // The configuration file name is the combo box's selected value
                                // plus ".xml". The grid's row count is then passed back to the
                                // browser. Failures here are ignored.
                                this.sortFilter.SetSortAndFilter(ref _elementBrowser.bidBrowser, this.singleCategory, _comboBoxSavedConfiguration.SelectedValue.ToString() + ".xml");
                                _elementBrowser.SetRowsCountCallBack(_elementBrowser.bidBrowser.dataGridView.RowCount, null);
                            }
                            catch { }
                        }
                    }
                }

                
            }
            catch{}
        }
    }
}
