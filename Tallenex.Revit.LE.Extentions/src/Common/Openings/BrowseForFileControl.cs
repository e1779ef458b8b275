/*
 * Adds a file-picking row to the top controls of an element-browser form, on top of the inherited
 * save, rename and delete handling for modeless configurations. The row holds a label, text box,
 * Browse button and face-based-opening check box, and a show-host check box is added alongside it.
 * InitController must be called first: it stores the browser, registers this controller on it, and
 * builds the row in RefreshControls, which looks controls up on that browser. Picking a file goes
 * through PromptToOpenFile, which uses either the promptForFile delegate or an XML-only open
 * dialog, and the chosen path is handed to the buttonBrowseClick delegate through TaskExecutor.
 * CloseDataRefresh, which DeleteClick also calls, passes the refresh to refreshCallback instead of
 * reloading the browser configuration.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using Tallenex.Revit.LE.Extentions.Common.Controls;

namespace Tallenex.Revit.LE.Extentions.Common.Openings
{
    public class BrowseForFileControl : Modless_MulticonfigurationController
    {
        #region Ui AddIn non-Element Browser Controls
        /// <summary>
        /// Called with the chosen file path and false when Browse yields a non-blank path; its
        /// return value is ignored.
        /// </summary>
        public System.Func<string, bool, bool> buttonBrowseClick;
        /// <summary>
        /// Called with an empty string from CloseDataRefresh when it is set; its return value is
        /// ignored.
        /// </summary>
        public System.Func<string, bool > refreshCallback;
        /// <summary>
        /// When set, replaces the built-in open dialog in PromptToOpenFile, and its result is used
        /// as the path.
        /// </summary>
        public System.Func<string> promptForFile;
        TableLayoutPanel _tlpBrowseForFile;
        Label _lblBrowse;
        public Button _buttonBrowse;
        public TextBox _tbBrowse;
        /// <summary>
        /// Created here so the constructor can configure it, but RefreshControls replaces it with a
        /// new check box, which InitalizeBrowseControls then sets checked and disabled again.
        /// </summary>
        public CheckBox _checkBoxFaceBasedOpening = new CheckBox();
        /// <summary>
        /// Unlike the face-based check box, this one is never recreated, so the same instance is
        /// configured and placed on every RefreshControls call.
        /// </summary>
        public CheckBox _checkBoxShowHideHost = new CheckBox();
        /// <summary>
        /// Read by RefreshControls, so it must be set before that call: true places the file row in
        /// the top panel, while false leaves the row out and puts only the show-host check box in
        /// column 5.
        /// </summary>
        public bool ShowBrowseForFile = true;
        #endregion

        public BrowseForFileControl(string ConfigurationFolder)
        : base(ConfigurationFolder)
        {
            try
            {
                // The sort-filter controller is null-checked because this runs before
                // InitController; any exception in the constructor body is discarded.
                if (SortFilterController != null)
                {
                    SortFilterController.FromSelection = false;
                }
                _checkBoxFaceBasedOpening.Enabled = false;
                _checkBoxFaceBasedOpening.Checked = true;
            }
            catch { }
        }
        /// <summary>
        /// Called in an API external command when opening a Revit Filtered Element Browser Modify2 modless form.
        /// </summary>
        /// <param name="elementBrowser"></param>
        public void InitController(ref ElementBrowserModify2 elementBrowser)
        {
            _elementBrowser = elementBrowser;
            try
            {
                // Unlike the constructor, this is not null-checked; a null controller throws and
                // the empty catch ignores the exception.
                SortFilterController.FromSelection = false;
            }
            catch { }
            // Registering itself here makes this the controller whose SetSortFilter
            // CloseDataRefresh calls through the browser.
            _elementBrowser.FormMultiConfigurationController = this;
            RefreshControls();
        }

        /// <summary>
        /// Replaces the base refresh rather than extending it. It does not reload the browser
        /// configuration; instead it clears FromSelection, lets refreshCallback refresh with an
        /// empty string, and then reapplies the sort filter, discarding any exception.
        /// </summary>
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
                    refreshCallback(string.Empty);
                }
 
                if (_elementBrowser.FormMultiConfigurationController != null && _elementBrowser.FormMultiConfigurationController.SortFilterController != null)
                {
                   _elementBrowser.FormMultiConfigurationController.SetSortFilter();
                }
            }
            catch { }
        }
        public override void RefreshControls()
        {
            // The base controls are built first; then the two named panels are looked up on the
            // browser, and the table panel is hidden if it is found.
            base.RefreshControls();
        try {
                    TableLayoutPanel tlpTop = (Tallenex.Revit.LE.Extentions.Utilities.FormsUtilities.GetControlByName(_elementBrowser, "tableLayoutPanelTopControls") as
                        TableLayoutPanel);
                    TableLayoutPanel panelTable = (Tallenex.Revit.LE.Extentions.Utilities.FormsUtilities.GetControlByName(_elementBrowser, panelTableLayoutControlName) as
                        TableLayoutPanel);
                    if (panelTable != null)
                        panelTable.Visible = false;
                // Everything below needs the top panel; if it is not found, nothing is added and
                // IsLoaded stays unchanged.
                if (tlpTop != null)
                    {
                        tlpTop.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
                        tlpTop.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
                         
                        // The top panel is set to two rows before the file row is inserted at cell
                        // 0,0.
                        tlpTop.RowCount = 2;
                        // Each call builds a fresh label, text box, button and face-based check
                        // box, so values set on earlier instances, such as text typed in the box,
                        // do not carry over.
                        _tlpBrowseForFile = new TableLayoutPanel();
                        _tlpBrowseForFile = new TableLayoutPanel();
                        _lblBrowse = new Label();
                        _tbBrowse = new TextBox();
                        _buttonBrowse = new Button();
                        _checkBoxFaceBasedOpening = new CheckBox();
                    //
                    // tlpBrowseForFile
                    //
                    _tlpBrowseForFile.SuspendLayout();
                    // Must run after the new controls are created, because it sets properties on
                    // the current field instances and wires the Browse click handler to the new
                    // button.
                    InitalizeBrowseControls();
                    _tlpBrowseForFile.AutoSize = true;
                        _tlpBrowseForFile.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                        // Seven auto-sized columns are declared, but only columns 0 to 3 are
                        // filled: label, text box, button and face-based check box.
                        _tlpBrowseForFile.ColumnCount = 7;
                        _tlpBrowseForFile.ColumnStyles.Add(new ColumnStyle());
                        _tlpBrowseForFile.ColumnStyles.Add(new ColumnStyle());
                        _tlpBrowseForFile.ColumnStyles.Add(new ColumnStyle());
                        _tlpBrowseForFile.ColumnStyles.Add(new ColumnStyle());
                        _tlpBrowseForFile.ColumnStyles.Add(new ColumnStyle());
                        _tlpBrowseForFile.ColumnStyles.Add(new ColumnStyle());
                        _tlpBrowseForFile.ColumnStyles.Add(new ColumnStyle());
                        _tlpBrowseForFile.Controls.Add(_lblBrowse, 0, 0);
                        _tlpBrowseForFile.Controls.Add(_tbBrowse, 1, 0);
                        _tlpBrowseForFile.Controls.Add(_buttonBrowse, 2, 0);
                        _tlpBrowseForFile.Controls.Add(_checkBoxFaceBasedOpening, 3, 0);
                        _tlpBrowseForFile.Location = new System.Drawing.Point(12, 12);
                        _tlpBrowseForFile.Name = "_tlpBrowseForFile";
                        _tlpBrowseForFile.RowCount = 1;
                        _tlpBrowseForFile.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
                        _tlpBrowseForFile.Size = new System.Drawing.Size(749, 29);
                        _tlpBrowseForFile.TabIndex = 0;
                        // 
                        // Browse for File
                        // 

                        if (ShowBrowseForFile)
                        {
                            //
                            // checkBoxShowHideHost
                            // 
                            tlpTop.Controls.Add(_tlpBrowseForFile, 0, 0);
                            // When the row is shown, it spans every column of the top panel, and
                            // the show-host check box goes into the next free cell after it.
                            tlpTop.SetColumnSpan(_tlpBrowseForFile, tlpTop.ColumnCount);
                            tlpTop.Controls.Add(_checkBoxShowHideHost);
                        }
                        else
                        {
                            // When the file row is hidden, the show-host check box goes to column
                            // 5, row 0, with a 35-pixel left margin, the same margin
                            // InitalizeBrowseControls already gave it.
                            _checkBoxShowHideHost.Margin = new Padding(35, _checkBoxShowHideHost.Margin.Top
                                , _checkBoxShowHideHost.Margin.Right
                                , _checkBoxShowHideHost.Margin.Bottom);
                            tlpTop.Controls.Add(_checkBoxShowHideHost, 5, 0);
                        }

                        _tlpBrowseForFile.ResumeLayout(false);
                        _tlpBrowseForFile.PerformLayout();

                    tlpTop.ResumeLayout(false);
                    tlpTop.PerformLayout();
                    // After layout resumes, the saved-configuration list and its controls are
                    // rebuilt and IsLoaded is set; an exception anywhere in this method is
                    // discarded and leaves IsLoaded as it was.
                    SetSavedConfiguration(null, null);
                    SetConfigurationControls();

                    IsLoaded = true;

                }
            }
            catch (Exception)
            {

            }
        }
        void InitalizeBrowseControls()
        {//
            // labelBrowse
            // 
            this._lblBrowse.Anchor = ((AnchorStyles)(AnchorStyles.Left));
            this._lblBrowse.AutoSize = true;
            this._lblBrowse.Location = new System.Drawing.Point(3, 8);
            this._lblBrowse.Name = "_lblBrowse";
            this._lblBrowse.Size = new System.Drawing.Size(26, 13);
            this._lblBrowse.TabIndex = 0;
            this._lblBrowse.Text = "File:";
            // 
            // textBoxBrowse
            // 
            this._tbBrowse.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this._tbBrowse.Location = new System.Drawing.Point(35, 6);
            this._tbBrowse.Name = "_tbBrowse";
            this._tbBrowse.Size = new System.Drawing.Size(258, 20);
            this._tbBrowse.TabIndex = 1;
            // 
            // buttonBrowse
            // 
            this._buttonBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._buttonBrowse.Location = new System.Drawing.Point(299, 3);
            this._buttonBrowse.Name = "_buttonBrowse";
            this._buttonBrowse.Size = new System.Drawing.Size(75, 23);
            this._buttonBrowse.TabIndex = 2;
            this._buttonBrowse.Text = "Browse...";
            this._buttonBrowse.UseVisualStyleBackColor = true;
             // Attached to each newly created button, so every rebuild wires one handler to the
             // button it creates.
             this._buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);

            // 
            // checkBoxFaceBasedOpening
            // 
            this._checkBoxFaceBasedOpening.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this._checkBoxFaceBasedOpening.AutoSize = true;
            this._checkBoxFaceBasedOpening.Location = new System.Drawing.Point(486, 9);
            this._checkBoxFaceBasedOpening.Name = "checkBoxFaceBasedOpening";
            this._checkBoxFaceBasedOpening.Size = new System.Drawing.Size(126, 17);
            this._checkBoxFaceBasedOpening.TabIndex = 3;
            this._checkBoxFaceBasedOpening.Text = "Face Based Opening";
            this._checkBoxFaceBasedOpening.UseVisualStyleBackColor = true;
            // Checked and disabled again here because RefreshControls replaced the instance that
            // the constructor configured.
            this._checkBoxFaceBasedOpening.Checked = true;
            this._checkBoxFaceBasedOpening.Enabled = false;

            // 
            // checkBoxShowHideHost
            // 
            this._checkBoxShowHideHost.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._checkBoxShowHideHost.AutoSize = true;
            this._checkBoxShowHideHost.Location = new System.Drawing.Point(618, 9);
            this._checkBoxShowHideHost.Name = "checkBoxShowHideHost";
            this._checkBoxShowHideHost.Size = new System.Drawing.Size(128, 17);
            this._checkBoxShowHideHost.TabIndex = 4;
            this._checkBoxShowHideHost.Text = "Show Opening\'s Host";
            this._checkBoxShowHideHost.UseVisualStyleBackColor = true;
            // Gives the show-host check box a 35-pixel left margin while keeping its current top,
            // right and bottom margins.
            _checkBoxShowHideHost.Margin = new Padding(35, _checkBoxShowHideHost.Margin.Top
                            , _checkBoxShowHideHost.Margin.Right
                            , _checkBoxShowHideHost.Margin.Bottom);
        }
        public string PromptToOpenFile()
        {
            // Without a delegate, a standard open dialog limited to .xml files is shown, and
            // cancelling returns an empty string rather than null.
            if (promptForFile == null)
            {
                string returnValue = ""; 
                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                openFileDialog.Filter = "XML Files (*.xml)|*.xml";
                System.Windows.Forms.DialogResult dialogDialogResult = openFileDialog.ShowDialog();
                if (dialogDialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    returnValue = openFileDialog.FileName.ToString();
                }
                return returnValue;
            }
            // The delegate's result is returned as is and may be null; buttonBrowse_Click treats
            // null, empty and whitespace paths alike.
            return promptForFile();
        }
        void buttonBrowse_Click(object sender, EventArgs e)
        {
                // A blank or whitespace path, or an unset buttonBrowseClick, ends the click
                // without doing anything.
                string fileName = PromptToOpenFile();
                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    if (buttonBrowseClick != null)
                    {
                        // The callback runs through TaskExecutor.ExecuteTaskModalOrModless rather
                        // than directly in the click handler, and the captured fileName is passed
                        // with false as the second argument.
                        TaskExecutor.ExecuteTaskModalOrModless(delegate
                        {
                            buttonBrowseClick(fileName, false);
                        });
                    }
                }
        }
    }
}
