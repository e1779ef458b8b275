/*
 * Runs the modeless Revit window for inserting and updating structural openings.
 * ModifyElementsModless builds and wires the MODIFY2_TEST form, and the Idling handler calls Show
 * while CanShowForm is true. On a later idle tick, with the form hidden and CanShowForm false,
 * that handler drops the form and removes the Idling, document and updater hooks. Data reloads go
 * through the StructuralOpeningsFormManger in InspectStructuralOpeningsChanges, RefreshChanges and
 * the adjust-view click, and each of them hands this object to it. The host checkbox on
 * browseControl is copied into the grid controller's showHostRows after reloads and on every
 * change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using RevitProject.Common.Controls;

using CommonExtentions = Tallenex.Revit.LorroZo.Extentions.Extentions;
using Util = Tallenex.Revit.LorroZo.Utilities.Util;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Data;
using Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using Tallenex.Revit.LorroZo.Common.Controls;
using static Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.OpeningModlessTrigger;
using Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers;
using Tallenex.Revit.LorroZo.Common.Controls.Modify2;
using Autodesk.Revit.UI.Events;
using Tallenex.Revit.LorroZo.Common.Extentions;
using Autodesk.Revit.DB.Mechanical;
using System.Drawing.Drawing2D;
using System.Linq;
using Tallenex.Revit.LorroZo.Common.Controls.Modify3.Interfaces;
using Tallenex.Revit.LorroZo.Common.Openings.Controllers;

namespace Tallenex.Revit.LorroZo.Common.Openings
{
    public class ModlessInsertUpdate
    {
        #region Private Fields
        /// <summary>
        /// Kept for the whole session: it initialises the browser, reaches the application for
        /// event hooks and gives the add-in id used to unregister the updater.
        /// </summary>
        public ExternalCommandData _commandData;

        /// <summary>
        /// Captured in ModifyElementsModless so the Idling handler can later unsubscribe from the
        /// same application object.
        /// </summary>
        private UIApplication revitApp;

        /// <summary>
        /// Fixed at true here, so the mixed-category check and the disabled pick-categories button
        /// are skipped and the browser allows multi-select.
        /// </summary>
        private bool enableMultipleCategories = true;

        /// <summary>
        /// Reloads the openings data; it receives this object on every recheck.
        /// </summary>
        private StructuralOpeningsFormManger sofm;
        /// <summary>
        /// Set by ModifyElementsModless and reset to null by the Idling handler once the closed
        /// form is torn down, so the document handlers check for null before closing it.
        /// </summary>
        public Tallenex.Revit.LorroZo.Common.Controls.MODIFY2_TEST modifyFormModless;

        #endregion   // Private Fields

        /// <summary>
        /// Gate read on each Idling tick. True with a hidden form means show it once; false with a
        /// hidden form means tear everything down. ModifyElementsModless sets it from the bool that
        /// ShowDialogOPENINGS2MODLESS returns, so a false result reaches teardown on the first idle
        /// tick without the Idling handler ever calling Show.
        /// </summary>
        private bool CanShowForm = true;
        public ModlessInsertUpdate(ExternalCommandData commandData)
        {
            _commandData = commandData;
            sofm = new StructuralOpeningsFormManger(commandData);

        }

        /// <summary>
        /// One instance for the life of this object, reused as the form's configuration controller;
        /// its host checkbox holds the show-host-rows state across reloads.
        /// </summary>
        private ShowOpeningHostControl browseControl = new ShowOpeningHostControl("OPNS01");
        /// <summary>
        /// Limits the delete-completed reset in the Idling handler to the first display.
        /// </summary>
        private bool firstTimeShowing = true;
        /// <summary>
        /// Filled through the out parameter of RecheckWithLikedFile, not by the selectedElements
        /// argument of ModifyElementsModless; the Idling handler hands it to the browser only when
        /// it is non-empty.
        /// </summary>
        private HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();
        /// <summary>
        /// Returns at once if a form named ModlessInsertUpdate, the name ModifyElementsModless
        /// gives its window, is already open, so a second call does not load a second window.
        /// Otherwise the manager rechecks with the linked file and fills selectedElements. The
        /// checkbox state is then copied to the grid controller, a step silently skipped if the
        /// form is not built yet or its controller is not a ShowDataTableOpenings.
        /// </summary>
        public Autodesk.Revit.UI.Result InspectStructuralOpeningsChanges(bool showOpeningHost = false)
        {

            foreach (System.Windows.Forms.Form frm in System.Windows.Forms.Application.OpenForms)
            {
                if (frm.Name.Equals("ModlessInsertUpdate"))
                {
                    return Result.Succeeded;
                }
            }
            sofm.RecheckWithLikedFile(this, out selectedElements, showOpeningHost);
            try
            {
                ((ShowDataTableOpenings)this.modifyFormModless.elementBrowser.bidBrowser._displayDTController).showHostRows = this.browseControl._checkBoxShowHideHost.Checked;
            }
            catch { }
            return Result.Succeeded;
        }

        /// <summary>
        /// Raised after every selected row has been deleted; runs the same refresh the menu
        /// commands use.
        /// </summary>
        protected void bidBrowser_AfterDelete(object sender, EventArgs e)
        {
            RefreshChanges(true);
        }
        /// <summary>
        /// Reloads the data through the manager while keeping the tree view controller that was in
        /// place before. That controller is read first (left null if the form is not built yet) and
        /// put back after the reload. The host-rows flag is copied again, and the tree is then
        /// redrawn.
        /// </summary>
        public void RefreshChanges(bool temp)
        {
            ITreeViewController oldTreeViewController = null;
            try
            {
                oldTreeViewController = modifyFormModless.elementBrowser.bidBrowser.treeViewController;
            }
            catch { }
            sofm.RecheckWithLikedFileRefresh(this);


            try
            {
                ((ShowDataTableOpenings)this.modifyFormModless.elementBrowser.bidBrowser._displayDTController).showHostRows = this.browseControl._checkBoxShowHideHost.Checked;
            }
            catch { }

            if (oldTreeViewController != null)
            {
                modifyFormModless.elementBrowser.bidBrowser.treeViewController = oldTreeViewController;
            }
            modifyFormModless.elementBrowser.bidBrowser.UpdateTree();

        }

        /// <summary>
        /// Rebuilds the browser after the user picks parameters. Internal columns go first
        /// (virtual-row flag, unique id, row-visible flag, host element, allowed-parameter set and
        /// OpeningInfo), and the user's picks follow. Matching names, including the AGAElementHid
        /// and AGAElementHIDParameters cells the formatting handler reads per row, are added to
        /// hiddenColumns so they stay in the table but out of view.
        /// </summary>
        private void AfterSelectParameters(object sender, EventArgs e)
        {
            List<string> lsParameters = new List<string>();
            if (!lsParameters.Contains(modifyFormModless.elementBrowser.bidBrowser.VIRTUAL_ROW)) lsParameters.Add(modifyFormModless.elementBrowser.bidBrowser.VIRTUAL_ROW);
            if (!lsParameters.Contains(modifyFormModless.elementBrowser.bidBrowser.UNIQUEID)) lsParameters.Add(modifyFormModless.elementBrowser.bidBrowser.UNIQUEID);

            if (!lsParameters.Contains(GlobalConstantsBid.AGARowVisible_ParameterName))
                lsParameters.Add((GlobalConstantsBid.AGARowVisible_ParameterName));

            if (!lsParameters.Contains((GlobalConstantsBid.AGAElementHid_ParameterName))) lsParameters.Add((GlobalConstantsBid.AGAElementHid_ParameterName));
            if (!lsParameters.Contains((GlobalConstantsBid.AGAElementHIDParameters_ParameterName)))lsParameters.Add((GlobalConstantsBid.AGAElementHIDParameters_ParameterName));
            if (!lsParameters.Contains("OpeningInfo"))
                lsParameters.Add("OpeningInfo");



            if (modifyFormModless.elementBrowser.selectedParameters != null && modifyFormModless.elementBrowser.selectedParameters.Count > 0)
                lsParameters.AddRange(modifyFormModless.elementBrowser.selectedParameters);
            // hiddenColumns can be null on first use, so it is created here before any name is
            // added.
            if (modifyFormModless.elementBrowser.hiddenColumns == null)
                modifyFormModless.elementBrowser.hiddenColumns = new HashSet<string>();
            if (!modifyFormModless.elementBrowser.hiddenColumns.Contains("AGAElementHid"))
                modifyFormModless.elementBrowser.hiddenColumns.Add("AGAElementHid");
            if (!modifyFormModless.elementBrowser.hiddenColumns.Contains("AGAElementHIDParameters"))
                modifyFormModless.elementBrowser.hiddenColumns.Add("AGAElementHIDParameters");
            
            if (!modifyFormModless.elementBrowser.hiddenColumns.Contains(modifyFormModless.elementBrowser.bidBrowser.UNIQUEID))
                modifyFormModless.elementBrowser.hiddenColumns.Add(modifyFormModless.elementBrowser.bidBrowser.UNIQUEID);


            if (!modifyFormModless.elementBrowser.hiddenColumns.Contains("OpeningInfo"))
                modifyFormModless.elementBrowser.hiddenColumns.Add("OpeningInfo");

            if (!modifyFormModless.elementBrowser.hiddenColumns.Contains(GlobalConstantsBid.AGARowVisible_ParameterName))
                modifyFormModless.elementBrowser.hiddenColumns.Add(GlobalConstantsBid.AGARowVisible_ParameterName);

            if (!modifyFormModless.elementBrowser.hiddenColumns.Contains(modifyFormModless.elementBrowser.bidBrowser.VIRTUAL_ROW))
                modifyFormModless.elementBrowser.hiddenColumns.Add(modifyFormModless.elementBrowser.bidBrowser.VIRTUAL_ROW);

            modifyFormModless.elementBrowser.bidBrowser.Init(_commandData, modifyFormModless.elementBrowser._dataTable, lsParameters, modifyFormModless.elementBrowser.bidBrowser._controler);

        }

        /// <summary>
        /// Builds and configures the window; the Idling handler later calls Show on it. Progress is
        /// hidden first. With multiple categories disabled, a mixed-category selection fails the
        /// command before any form is made. Every path past that check returns Succeeded; only
        /// CanShowForm records whether ShowDialogOPENINGS2MODLESS succeeded.
        /// </summary>
        public Autodesk.Revit.UI.Result ModifyElementsModless(
            List<Tuple<ElementInfoCS, DataRow>> dTuples, List<Document> allDocuments, List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile,
            List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData,
            List<OpeningInfo> allOpenings,
            DataTable ElementRelations, DataTable AditionalInfo,
            Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.MultiConfigurationController2 controllerMC = null, bool showOpeningHost = false)
        {
            Tallenex.Gui.Forms.Progress.Hide();
            if (!enableMultipleCategories)
            {
                if (SelectionUtils.IsMultipleCategoriesSelected(_commandData))
                {
                    return Autodesk.Revit.UI.Result.Failed;
                }
            }
            modifyFormModless = new MODIFY2_TEST();
            modifyFormModless.Load += MODIFY2_TEST_Load;
            // This name must match the open-form check in InspectStructuralOpeningsChanges.
            modifyFormModless.Name = "ModlessInsertUpdate";
            modifyFormModless.Size = new System.Drawing.Size(1090, 450);
            modifyFormModless.elementBrowser.bidBrowser.SelectAllRowsAfterTreeViewSelectionChanged = true;
            modifyFormModless.FormController = new Modify2CommonCommandsForInterference();
            var cmt = new MenuCommandsController();
            // Menu commands call back into RefreshChanges, so their refresh also keeps the tree
            // controller and the host-rows state.
            cmt.RefreshChanges = new Action<bool>(RefreshChanges);
            modifyFormModless.FormController = cmt;
            if (controllerMC != null)
            {
                modifyFormModless.FormMultiConfigurationController = controllerMC;
            }

            // The shared browseControl becomes the configuration controller, and its checkbox is
            // seeded from showOpeningHost.
            modifyFormModless.FormMultiConfigurationController = browseControl;
            browseControl._checkBoxShowHideHost.Checked = showOpeningHost;

            if (!enableMultipleCategories) modifyFormModless.DissablePickCategoriesButton(false);
            modifyFormModless.Text = "Insert/Update Structural Openings";

            modifyFormModless.elementBrowser.MultiSelect = enableMultipleCategories;

            modifyFormModless.MinimizeFormOnAdjustView = true;

            // RefreshChanges is also passed as the form's refresh callback. The bool result later
            // decides, through CanShowForm, whether the Idling handler shows the form or tears it
            // down.
            var results = modifyFormModless.ShowDialogOPENINGS2MODLESS(_commandData, dTuples, allDocuments, elements,
                selectedElements, categorySelectedParametersXmlFile, SelectedLinkedDocumentInformationData, allOpenings,
                ElementRelations, AditionalInfo, RefreshChanges);


            // Wiring that follows the form build: a refresh after all selected rows are deleted,
            // modeless transactions, hidden adjust-view and cancel buttons with content-sized
            // layout columns, and handlers for parameter picks, cell formatting and the host
            // checkbox. A failure is logged and skips the rest of this block, but setup continues.
            try
            {
                modifyFormModless.elementBrowser.bidBrowser.AfterDeletedAllOfSelected += bidBrowser_AfterDelete;
                modifyFormModless.elementBrowser.bidBrowser.initTransaction4Modless = true;
                modifyFormModless.buttonAdjustView.Visible = false;
                modifyFormModless.elementBrowser.AfterSelectParameters += AfterSelectParameters;
                modifyFormModless.elementBrowser.CellFormatting += DataGridView_CellFormattingITX;
                modifyFormModless.buttonCancel.Visible = false;
                modifyFormModless.tableLayoutPanel1.ColumnStyles[2] = new ColumnStyle(SizeType.AutoSize);
                modifyFormModless.tableLayoutPanel1.ColumnStyles[1] = new ColumnStyle(SizeType.AutoSize);
                browseControl._checkBoxShowHideHost.CheckStateChanged += CheckBoxShowHideHost_CheckedChanged;
                // When no session value for the dynamic section box exists yet, the box starts
                // checked.
                if(!modifyFormModless.elementBrowser._bem.IsDynamicSectionBoxSessionValueAvailable())
                {
                    modifyFormModless.elementBrowser._bem.CheckBoxDynamicSectionBox.Checked = true;
                    modifyFormModless.elementBrowser._bem.CheckBoxDynamicSectionBox.Checked = true;
                }

            }
            catch (Exception ex) { DebugUtilities.WriteLine(" ModifyElementsModless - modifyFormModless.buttonAdjustView.Visible = false; ", ex); }
            this.revitApp = _commandData.Application;


            // Idling drives display and teardown. Closing the window on either document event
            // leaves it hidden, which the Idling handler then treats as the cue to tear down.
            revitApp.Idling += revitApp_Idling;
            try
            {
                revitApp.Application.DocumentClosing += Application_DocumentClosing;
                revitApp.Application.DocumentClosed += Application_DocumentClosed;
            }
            catch { }
            if (results)
            {
                this.CanShowForm = true;
            }
            else
            {
                this.CanShowForm = false;
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Form Load runs on the first Show and marks deletes as completed; missing browser parts
        /// are ignored.
        /// </summary>
        private void MODIFY2_TEST_Load(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    modifyFormModless.elementBrowser._bem._deleteCompleted = true;
                }
                catch { }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Closing here leaves the form hidden; since CanShowForm is already false after the first
        /// display, the next Idling tick releases the form and all hooks.
        /// </summary>
        private void Application_DocumentClosing(object sender, Autodesk.Revit.DB.Events.DocumentClosingEventArgs e)
        {
            try
            {
                if (this.modifyFormModless != null) this.modifyFormModless.Close();
            }
            catch { }
        }

        /// <summary>
        /// Repeats the close after the document is gone. A null form is skipped, and an exception
        /// from closing an already closed form is caught.
        /// </summary>
        private void Application_DocumentClosed(object sender, Autodesk.Revit.DB.Events.DocumentClosedEventArgs e)
        {
            try
            {
                if (this.modifyFormModless != null) this.modifyFormModless.Close();
            }
            catch { }
        }

        /// <summary>
        /// Acts only when the sender is a CheckBox and the grid controller is a
        /// ShowDataTableOpenings. The flag is then updated, but the browser is refreshed only when
        /// the data table has at least one row.
        /// </summary>
        private void CheckBoxShowHideHost_CheckedChanged(object sender, EventArgs e)
        {

            CheckBox checkBox = sender as CheckBox;
            if (checkBox != null && modifyFormModless.elementBrowser.bidBrowser._displayDTController != null && modifyFormModless.elementBrowser.bidBrowser._displayDTController is ShowDataTableOpenings)
            {
                ((ShowDataTableOpenings)modifyFormModless.elementBrowser.bidBrowser._displayDTController).showHostRows = checkBox.Checked;
                if (modifyFormModless.elementBrowser._dataTable!=null && modifyFormModless.elementBrowser._dataTable.Rows.Count>0)
                {
                    modifyFormModless.elementBrowser.bidBrowser.Refresh();
                }
            }
        }

        /// <summary>
        /// Reloads through the manager as RefreshChanges does, but does not save and restore the
        /// tree view controller, copy the host flag or redraw the tree.
        /// </summary>
        public void buttonAdjustView_Click(object sender, EventArgs e)
        {
            sofm.RecheckWithLikedFileRefresh(this);

        }


        #region Idle Event Controlled Visibility

        /// <summary>
        /// Manages when we actually show the modify dialog.
        /// </summary>
        private void revitApp_Idling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {

            // Does nothing while the form is null or visible. With a hidden form and CanShowForm
            // true, the flag is cleared first so the form is shown only once. The browser gets the
            // selected elements and its tree-select handler when any were found, and the form is
            // shown with a FormWrapper owner.
            if (modifyFormModless != null && !modifyFormModless.Visible)
            {
                if (CanShowForm)
                {
                    CanShowForm = false;

                    if (selectedElements.Count > 0)
                    {
                        var bidBrowser = this.modifyFormModless.elementBrowser.bidBrowser;
                        bidBrowser.TreeAfterSelect += modifyFormModless.elementBrowser.bidBrowser_TreeAfterSelect;
                        modifyFormModless.elementBrowser.selectedElements = selectedElements;
                    }
                    try
                    {
                        if ( firstTimeShowing)
                        {
                            // Reset only before the first display; the Load handler, which runs
                            // during that first Show, then sets it back to true.
                            modifyFormModless.elementBrowser._bem._deleteCompleted = false;
                            firstTimeShowing = false;
                        }
                    }
                    catch { }

                    modifyFormModless.Show(new FormWrapper());
                }
                else
                {
                    // Hidden form with CanShowForm false means it was closed or was never allowed
                    // to show. The reference is dropped and the Idling, document and updater hooks
                    // are removed, so later ticks no longer reach this handler.
                    modifyFormModless = null;
                    revitApp.Idling -= revitApp_Idling;
                    try
                    {
                        revitApp.Application.DocumentClosing -= Application_DocumentClosing;
                        revitApp.Application.DocumentClosed -= Application_DocumentClosed;
                    }
                    catch { }

                    if (_commandData != null)
                    {
                        try
                        {
                            // Unregisters by the same add-in id that
                            // RegisterUpdaterForModifyManyModlessForm registers with; failures are
                            // ignored.
                            OpeningModlessTrigger.UnregisterUpdater(_commandData.Application.ActiveAddInId);
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Registers an OpeningModlessTrigger for the active add-in and active document, passing
        /// the form field by reference. Nothing happens without command data, and any failure is
        /// swallowed.
        /// </summary>
        private void RegisterUpdaterForModifyManyModlessForm()
        {
            if (_commandData != null)
            {
                try
                {
                    OpeningModlessTrigger modifiedValueForTableTrigger = new OpeningModlessTrigger(_commandData.Application.ActiveAddInId);

                    modifiedValueForTableTrigger._document = _commandData.Application.ActiveUIDocument.Document;
                    modifiedValueForTableTrigger._commandData = _commandData;

                    modifiedValueForTableTrigger.SetModifyForm(ref this.modifyFormModless);

                    modifiedValueForTableTrigger.RegisterUpdater(modifiedValueForTableTrigger);
                }
                catch { }
            }
        }



        /// <summary>
        /// Greys out and locks cells whose column is not in the row's allowed-parameter set, or
        /// whose host element is read-only. It then colours the group columns by row state and
        /// paints the whole row red when PelreLiaHasWHParam is false.
        /// </summary>
        public void DataGridView_CellFormattingITX(object sender, DataGridViewCellFormattingEventArgs e)
        {
            try
            {
                var dataGrivView = (DataGridView)sender;
                // The allowed-parameter set and host element come from hidden row cells. If either
                // is missing or of another type, the cast throws and the lock step is skipped for
                // this cell. Cells in columns that are already read-only are left untouched, so
                // only editable columns get greyed.
                try
                {
                    var cellHidList = (HashSet<string>)dataGrivView.Rows[e.RowIndex].Cells["AGAElementHIDParameters"].Value;
                    var parentElement = (ElementInfoCS)dataGrivView.Rows[e.RowIndex].Cells["AGAElementHid"].Value;
                    if (!cellHidList.Contains(dataGrivView.Columns[e.ColumnIndex].Name) || parentElement.ReadOnly)
                    {
                        if (!dataGrivView.Columns[e.ColumnIndex].ReadOnly)
                        {
                            e.CellStyle.BackColor = System.Drawing.Color.LightGray;
                            dataGrivView.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
                        }
                    }
                }
                catch
                { }
                // testForm stays null when the grid is not inside a MODIFY2_TEST; the group-column
                // lookups below then throw and are caught, so no group colour is applied.
                var form = dataGrivView.FindForm();
                MODIFY2_TEST testForm = null;
                if (form is MODIFY2_TEST)
                {
                    testForm = form as MODIFY2_TEST;
                }

                var errorColor = System.Drawing.Color.Red;
                // Read outside the inner try blocks: if this cell is missing or not a bool, the
                // outer catch ends formatting before the red-row step.
                var cadHasAWH = (bool)dataGrivView.Rows[e.RowIndex].Cells["PelreLiaHasWHParam"].Value;
                try
                {
                    // Both flags default to false when their cells are missing or not bool, so
                    // such a row falls into the first branch.
                    bool virtualrow = false;
                    try
                    {
                        virtualrow = (bool)dataGrivView.Rows[e.RowIndex].Cells[GlobalConstantsBid.VIRTUAL_ROW].Value; 
                    }
                    catch
                    {
                    }
                    bool isfound = false;
                    try
                    {
                        isfound = (bool)dataGrivView.Rows[e.RowIndex].Cells[GlobalConstantsBid.AGARowVisible_ParameterName].Value;
                    }
                    catch { }
                    // Only columns listed in GroupFields are coloured. Example: a row with both
                    // the visible flag and the virtual-row flag true gets ARGB (255, 243, 170, 11)
                    // in its group columns. With the visible flag false, the virtual flag is never
                    // consulted and the colour is ARGB (255, 255, 255, 128).
                    if (!isfound)
                    {
                        if (testForm.elementBrowser.bidBrowser.GroupFields.Contains(dataGrivView.Columns[e.ColumnIndex].Name))
                        {
                            e.CellStyle.BackColor = System.Drawing.Color.FromArgb(255, 255, 255, 128);
                        }
                    }
                    else if (virtualrow)
                    {
                        if (testForm.elementBrowser.bidBrowser.GroupFields.Contains(dataGrivView.Columns[e.ColumnIndex].Name))
                        {
                            e.CellStyle.BackColor = System.Drawing.Color.FromArgb(255, 243, 170, 11);
                        }
                    }
                    else
                    {
                        if (testForm.elementBrowser.bidBrowser.GroupFields.Contains(dataGrivView.Columns[e.ColumnIndex].Name))
                        {
                            e.CellStyle.BackColor = System.Drawing.Color.LightGreen;
                        }
                    }
                }
                catch
                {
                }
                if (!cadHasAWH)
                {
                    dataGrivView.Rows[e.RowIndex].DefaultCellStyle.BackColor = errorColor;
                }
            }
            catch { }
        }

        #endregion // Idle Event Controlled Visibility
    }
}
