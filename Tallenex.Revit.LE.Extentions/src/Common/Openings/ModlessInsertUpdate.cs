/*
 * Runs a modeless Revit window for inserting and updating structural openings.
 * InspectStructuralOpeningsChanges fills the user selection through the
 * StructuralOpeningsFormManger field, which calls back into ModifyElementsModless.
 * ModifyElementsModless builds and configures the form, runs ShowDialogOPENINGS2MODLESS, wires the
 * grid and checkbox handlers, and subscribes to Revit's Idling and document-closing events. The
 * Idling handler works as a small state machine over CanShowForm and the form's visibility. It
 * shows the form once, and once the form is hidden again it drops the form and unsubscribes. While
 * the form exists, each Idling call also runs at most one action from a static, lock-guarded queue
 * that any thread can fill through EnqueueTask.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

using Tallenex.Revit.LE.Extentions.Utilities;

using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Interfaces;

using Tallenex.Revit.LE.Extentions.Common.StorageClasses;

using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;

using Tallenex.Revit.LE.Extentions.Common.Openings.Controllers;

namespace Tallenex.Revit.LE.Extentions.Common.Openings
{
    /// <summary>
    /// One instance owns one form. ModifyElementsModless must create modifyFormModless before
    /// RefreshChanges, AfterSelectParameters or the grid handlers can reach it, and the Idling
    /// handler later sets it back to null.
    /// </summary>
    public class ModlessInsertUpdate
    {

        /// <summary>
        /// The setter replaces the static queue that both EnqueueTask and the Idling handler lock
        /// on, so work already queued in the old queue is no longer run.
        /// </summary>
        public static Queue<Action> Tasks
        {
            get { return _tasks; }
            set { _tasks = value; }
        }

        /// <summary>
        /// Takes the same monitor that the Idling handler holds while it runs a task. A caller on
        /// another thread therefore blocks until any running task finishes.
        /// </summary>
        public static void EnqueueTask(Action task)
        {
            lock (_tasks)
            {
                _tasks.Enqueue(task);
            }
        }

        /// <summary>
        /// Kept for the whole session. It supplies the UI application for the Idling subscription,
        /// the Init call on the browser and the updater registration.
        /// </summary>
        public ExternalCommandData _commandData = null;
        bool enableMultipleCategories = true;
        /// <summary>
        /// Created anew by each ModifyElementsModless call and set back to null by the Idling
        /// handler once the hidden form is torn down.
        /// </summary>
        public Controls.MODIFY2_TEST modifyFormModless = null;

        /// <summary>
        /// The single controller given to the form as its multi-configuration controller. Its host
        /// checkbox decides whether host rows are shown, both on refresh and when the box is
        /// toggled.
        /// </summary>
        ShowOpeningHostControl browseControl = new ShowOpeningHostControl("OPNS01");

        /// <summary>
        /// Set from the result of ShowDialogOPENINGS2MODLESS. The Idling handler shows the form
        /// while this is true and clears it at once, so the next time the form is hidden, teardown
        /// runs.
        /// </summary>
        private bool CanShowForm = true;

        /// <summary>
        /// Makes sure _deleteCompleted is set to false only before the first Show.
        /// </summary>
        bool firstTimeShowing = true;

        // The user selection
        HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();
        /// <summary>
        /// Stored so the Idling handler can remove the same event subscriptions that
        /// ModifyElementsModless added.
        /// </summary>
        UIApplication revitApp;

        StructuralOpeningsFormManger sofm;

        /// <summary>
        /// The form manager gets the same command data. Its recheck methods receive this instance
        /// back and use it to open or refresh the form.
        /// </summary>
        public ModlessInsertUpdate(ExternalCommandData commandData)
        {
            _commandData = commandData;
            sofm = new StructuralOpeningsFormManger(commandData);
        }

        /// <summary>
        /// Returns Succeeded without doing anything when a form named "ModlessInsertUpdate" is
        /// already open. That is the name ModifyElementsModless gives its form, so a second window
        /// is not started. Otherwise the recheck fills selectedElements through its out parameter.
        /// </summary>
        public Result InspectStructuralOpeningsChanges(bool showOpeningHost = false)
        {
            foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms)
            {
                if (form.Name.Equals("ModlessInsertUpdate"))
                {
                    return Result.Succeeded;
                }
            }
            sofm.RecheckWithLikedFile(this, out selectedElements, showOpeningHost);
            // Fails when no form exists yet or when the display controller is not
            // ShowDataTableOpenings. The exception is swallowed, and the host-row flag is then
            // simply not synced.
            try
            {
                ((ShowDataTableOpenings)modifyFormModless.elementBrowser.bidBrowser._displayDTController).showHostRows = browseControl._checkBoxShowHideHost.Checked;
            }
            catch
            {
            }

            return Result.Succeeded;
        }

        protected void bidBrowser_AfterDelete(object sender, EventArgs e)
        {
            RefreshChanges(true);
        }

        /// <summary>
        /// Reruns the form manager's refresh recheck on this instance, syncs the host-row flag from
        /// the checkbox, restores the tree controller and rebuilds the tree. Both the
        /// MenuCommandsController and the form's show call receive this method as their refresh
        /// callback.
        /// </summary>
        public void RefreshChanges(bool temp)
        {
            // Read before the recheck and assigned back afterwards, so the tree keeps the
            // controller it had before the refresh. It stays null if the form or browser is
            // missing.
            ITreeViewController treeViewController = null;
            try
            {
                treeViewController = modifyFormModless.elementBrowser.bidBrowser.treeViewController;
            }
            catch
            {
            }

            sofm.RecheckWithLikedFileRefresh(this);

            try
            {
                ((ShowDataTableOpenings)modifyFormModless.elementBrowser.bidBrowser._displayDTController).showHostRows = browseControl._checkBoxShowHideHost.Checked;
            }
            catch
            {
            }

            if (treeViewController != null)
            {
                modifyFormModless.elementBrowser.bidBrowser.treeViewController = treeViewController;
            }
            // Not guarded. If modifyFormModless is null here, the exception goes to the caller.
            modifyFormModless.elementBrowser.bidBrowser.UpdateTree();
        }

        /// <summary>
        /// Rebuilds the browser's fixed column list after the user picks parameters. The six
        /// internal columns come first, then the user's choices. For example, picking
        /// ["Width","Height"] gives VIRTUAL_ROW, UNIQUEID, the row-visible, element and
        /// element-parameter columns, "OpeningInfo", "Width", "Height".
        /// </summary>
        private void AfterSelectParameters(object sender, EventArgs e)
        {
            List<string> fixedE = new List<string>();
            if (!fixedE.Contains(modifyFormModless.elementBrowser.bidBrowser.VIRTUAL_ROW))
                fixedE.Add(modifyFormModless.elementBrowser.bidBrowser.VIRTUAL_ROW);
            if (!fixedE.Contains(modifyFormModless.elementBrowser.bidBrowser.UNIQUEID))
                fixedE.Add(modifyFormModless.elementBrowser.bidBrowser.UNIQUEID);
            if (!fixedE.Contains(GlobalConstantsBid.AGARowVisible_ParameterName))
                fixedE.Add(GlobalConstantsBid.AGARowVisible_ParameterName);
            if (!fixedE.Contains(GlobalConstantsBid.AGAElementHid_ParameterName))
                fixedE.Add(GlobalConstantsBid.AGAElementHid_ParameterName);
            if (!fixedE.Contains(GlobalConstantsBid.AGAElementHIDParameters_ParameterName))
                fixedE.Add(GlobalConstantsBid.AGAElementHIDParameters_ParameterName);
            if (!fixedE.Contains("OpeningInfo"))
                fixedE.Add("OpeningInfo");

            // AddRange does not check for duplicates, so a chosen parameter that shares a name
            // with an internal column is listed twice.
            if (modifyFormModless.elementBrowser.selectedParameters != null && modifyFormModless.elementBrowser.selectedParameters.Count > 0)
                fixedE.AddRange(modifyFormModless.elementBrowser.selectedParameters);
            // Created here if missing, so the hidden-column adds below always have a set to work
            // on.
            if (modifyFormModless.elementBrowser.hiddenColumns == null)
                modifyFormModless.elementBrowser.hiddenColumns = new HashSet<string>();

            // Makes sure the internal bookkeeping columns exist in the grid data but are not shown
            // to the user.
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

            // Re-initialises the browser with the existing data table, so the new column list
            // takes effect without reloading the elements.
            modifyFormModless.elementBrowser.bidBrowser.Init(_commandData, modifyFormModless.elementBrowser._dataTable, fixedE, modifyFormModless.elementBrowser.bidBrowser._controler);
        }

        /// <summary>
        /// Modifies the Selected given Elements on the Modify2 dialog. The The user can Select from the treeview (hierarchy control) the subset of modifications to apply.
        /// </summary>
        /// <param name="dTuples">The primary data, I combine this with the actual revit element to populate the treeview</param>
        /// <param name="allDocuments">A List containing the active document as well as the Linked ones</param>
        /// <param name="elements">The elements to go inside the Data-grid</param>
        /// <param name="categorySelectedParametersXmlFile"> The file to use for storing the previous user selection</param>
        /// <param name="SelectedLinkedDocumentInformationData">Linked document control as a list of information</param>
        /// <param name="allOpenings">All saved Openings for fast retrieving</param>
        public Autodesk.Revit.UI.Result ModifyElementsModless(List<Tuple<ElementInfoCS, DataRow>> dTuples
            , List<Document> allDocuments, List<ElementInfoCS> elements
            , HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile
            , List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData, List<OpeningInfo> allOpenings
            , DataTable ElementRelations, DataTable AditionalInfo, Controls.Modify2.Controllers.MultiConfigurationController2 controllerMC = null, bool showOpeningHost = false)
        {
            // Hides any progress window before the form or a cancel is shown.
            Tallenex.Gui.Forms.Progress.Hide();
            // Only when multi-category support is switched off: a selection that spans more than
            // one category cancels the whole call before any form is built.
            if (!enableMultipleCategories)
            {
                if (SelectionUtils.IsMultipleCategoriesSelected(_commandData))
                {
                    return Result.Cancelled;
                }
            }
            // A new form on every call. The Load handler sets _deleteCompleted to true when the
            // form first appears.
            modifyFormModless = new Controls.MODIFY2_TEST();
            modifyFormModless.Load += new System.EventHandler(this.MODIFY2_TEST_Load);

            // InspectStructuralOpeningsChanges searches Application.OpenForms for this exact name.
            modifyFormModless.Name = "ModlessInsertUpdate";

            modifyFormModless.Size = new System.Drawing.Size(1090, 450);

            modifyFormModless.elementBrowser.bidBrowser.SelectAllRowsAfterTreeViewSelectionChanged = true;

            modifyFormModless.FormController = new Utilities.Modify2CommonCommandsForInterference();

            // The MenuCommandsController is what ends up as the form controller. It calls
            // RefreshChanges when the form asks for a refresh.
            MenuCommandsController mcc = new MenuCommandsController();
            mcc.RefreshChanges = this.RefreshChanges;
            modifyFormModless.FormController = mcc;
            if (controllerMC != null)
            {
                modifyFormModless.FormMultiConfigurationController = controllerMC;
            }

            // browseControl is what ends up as the multi-configuration controller, whatever
            // controllerMC was passed.
            modifyFormModless.FormMultiConfigurationController = browseControl;

            // Set before the CheckStateChanged handler is attached further down, so this initial
            // value does not run CheckBoxShowHideHost_CheckedChanged.
            browseControl._checkBoxShowHideHost.Checked = showOpeningHost;

            if (!enableMultipleCategories)
            {
                modifyFormModless.DissablePickCategoriesButton(false);
            }

            modifyFormModless.Text = "Insert/Update Structural Openings";

            modifyFormModless.elementBrowser.MultiSelect = this.enableMultipleCategories;
            modifyFormModless.MinimizeFormOnAdjustView = true;
            // Its boolean result is stored in CanShowForm at the end of the method. The form
            // itself appears later, from the Idling handler.
            Boolean wasOk = modifyFormModless.ShowDialogOPENINGS2MODLESS(_commandData, dTuples, allDocuments, elements, selectedElements, categorySelectedParametersXmlFile, SelectedLinkedDocumentInformationData, allOpenings, ElementRelations, AditionalInfo, this.RefreshChanges);
            // Wiring done after the show call. Any failure is logged and the method still goes on
            // to subscribe to Revit's events.
            try
            {
                // A delete of all selected rows triggers RefreshChanges(true) through
                // bidBrowser_AfterDelete.
                modifyFormModless.elementBrowser.bidBrowser.AfterDeletedAllOfSelected += new System.EventHandler(this.bidBrowser_AfterDelete);
                modifyFormModless.elementBrowser.bidBrowser.initTransaction4Modless = true;

                modifyFormModless.buttonAdjustView.Visible = false;
                modifyFormModless.elementBrowser.AfterSelectParameters += new System.EventHandler(this.AfterSelectParameters);

                // Formats each cell through DataGridView_CellFormattingITX, which greys out
                // non-editable cells and colours group columns and rows.
                modifyFormModless.elementBrowser.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(DataGridView_CellFormattingITX);

                modifyFormModless.buttonCancel.Visible = false;
                modifyFormModless.tableLayoutPanel1.ColumnStyles[2] = new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize);
                modifyFormModless.tableLayoutPanel1.ColumnStyles[1] = new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize);

                browseControl._checkBoxShowHideHost.CheckStateChanged += new System.EventHandler(this.CheckBoxShowHideHost_CheckedChanged);

                //notify form to apply sectionbox sessionvalue if not exists , to make it True
                //after the load has finished
                if (!modifyFormModless.elementBrowser._bem.IsDynamicSectionBoxSessionValueAvailable())
                {
                    modifyFormModless.elementBrowser._bem.CheckBoxDynamicSectionBox.Checked = true;
                    modifyFormModless.elementBrowser._bem.CheckBoxDynamicSectionBox.Checked = true;
                }
            }
            catch (Exception anError)
            {
                Utilities.DebugUtilities.WriteLine(" ModifyElementsModless - modifyFormModless.buttonAdjustView.Visible = false; ", anError);
            }

            revitApp = _commandData.Application;

            // From here on, every Idling call goes through revitApp_Idling until its teardown
            // branch removes the handler.
            revitApp.Idling += new System.EventHandler<IdlingEventArgs>(revitApp_Idling);

            try
            {
                // Closing or closed documents close the form. The hidden form is then torn down on
                // the next Idling call.
                revitApp.Application.DocumentClosing += new System.EventHandler<DocumentClosingEventArgs>(Application_DocumentClosing);
                revitApp.Application.DocumentClosed += new EventHandler<DocumentClosedEventArgs>(Application_DocumentClosed);
            }
            catch
            {
            }

            // If the show call reports failure, the first Idling call goes straight to teardown
            // and the form is never shown.
            if (wasOk)
            {
                CanShowForm = true;
            }
            else
            {
                CanShowForm = false;
            }

            // Returns Succeeded in both cases; only CanShowForm records the outcome.
            return Result.Succeeded;
        }

        /// <summary>
        /// Runs on the form's first Show, which comes right after the Idling handler sets
        /// _deleteCompleted to false. The net value after the first display is therefore true.
        /// </summary>
        private void MODIFY2_TEST_Load(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    this.modifyFormModless.elementBrowser._bem._deleteCompleted = true;
                }
                catch { }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The form may be missing or already disposed, so any exception from Close is swallowed.
        /// </summary>
        private void Application_DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            {
                try
                {
                    if (modifyFormModless != null)
                    {
                        modifyFormModless.Close();
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Runs after DocumentClosing has already tried to close the form. A second Close on an
        /// already closed form has its exception swallowed.
        /// </summary>
        private void Application_DocumentClosed(object sender, DocumentClosedEventArgs e)
        {
            try
            {
                if (modifyFormModless != null)
                {
                    modifyFormModless.Close();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Checks wether to show on the grid the parent rows of the structural elements or not
        /// </summary>
        /// <param name="sender">The sender checkbox</param>
        /// <param name="e">The event arguments</param>
        private void CheckBoxShowHideHost_CheckedChanged(object sender, EventArgs e)
        {
            // Acts only when the sender is a CheckBox and the display controller is a
            // ShowDataTableOpenings. The grid is refreshed only when it has at least one row.
            System.Windows.Forms.CheckBox check = sender as System.Windows.Forms.CheckBox;
            if (check != null)
            {
                if (modifyFormModless.elementBrowser.bidBrowser._displayDTController != null)
                {
                    if (modifyFormModless.elementBrowser.bidBrowser._displayDTController is ShowDataTableOpenings)
                    {
                        ((ShowDataTableOpenings)modifyFormModless.elementBrowser.bidBrowser._displayDTController).showHostRows = check.Checked;

                        if (modifyFormModless.elementBrowser._dataTable != null)
                        {
                            if (modifyFormModless.elementBrowser._dataTable.Rows.Count > 0)
                            {
                                modifyFormModless.elementBrowser.bidBrowser.Refresh();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs only the form manager's refresh recheck. Unlike RefreshChanges, it does not restore
        /// the tree controller or call UpdateTree.
        /// </summary>
        public void buttonAdjustView_Click(object sender, EventArgs e)
        {
            sofm.RecheckWithLikedFileRefresh(this);
        }

        /// <summary>
        /// Trace: after a successful show call the form is hidden and CanShowForm is true, so the
        /// form is shown and CanShowForm becomes false. While the form stays visible, only the task
        /// queue runs. Once the form is hidden, teardown clears the form, removes the three
        /// handlers and unregisters the updater.
        /// </summary>
        void revitApp_Idling(object sender, IdlingEventArgs e)
        {
            if (modifyFormModless != null)
            {
                {

                    if (!modifyFormModless.Visible)
                    {
                        if (CanShowForm)
                        {
                            CanShowForm = false;
                            // selectedElements comes from InspectStructuralOpeningsChanges. The
                            // tree selection handler is attached and the selection handed to the
                            // browser only when it is non-empty.
                            if (selectedElements.Count > 0)
                            {
                                BidBrowserModify2 browser = modifyFormModless.elementBrowser.bidBrowser;
                                browser.TreeAfterSelect += new EventHandler(modifyFormModless.elementBrowser.bidBrowser_TreeAfterSelect);
                                modifyFormModless.elementBrowser.selectedElements = selectedElements;
                            }


                            try
                            {
                                if (firstTimeShowing)
                                {
                                    this.modifyFormModless.elementBrowser._bem._deleteCompleted = false;
                                    firstTimeShowing = false;
                                }

                            }
                            catch
                            {
                            }


                            // Shows the form modelessly with a FormWrapper as owner, so Revit
                            // stays usable while it is open.
                            modifyFormModless.Show(new Controls.Modify2.Controllers.ModifyModlessFormControls.FormWrapper());
                        }
                        else
                        {
                            modifyFormModless = null;

                            // Removal works with new delegate objects because delegates with the
                            // same target and method compare equal.
                            revitApp.Idling -= new System.EventHandler<IdlingEventArgs>(revitApp_Idling);
                            revitApp.Application.DocumentClosing -= new System.EventHandler<DocumentClosingEventArgs>(Application_DocumentClosing);
                            revitApp.Application.DocumentClosed -= new EventHandler<DocumentClosedEventArgs>(Application_DocumentClosed);

                            if (_commandData != null)
                            {
                                try
                                {
                                    // Removes the updater registered under this add-in's id. The
                                    // swallowed exception covers the case where none is
                                    // registered.
                                    Controls.Modify2.Controllers.ModifyModlessFormControls.OpeningModlessTrigger.UnregisterUpdater(_commandData.Application.ActiveAddInId);
                                }
                                catch
                                { }
                            }
                        }

                    }

                    // The queue is checked in the same Idling call even right after teardown,
                    // because the null test was made at the start. At most one task runs per call,
                    // it runs while holding the lock, and exceptions thrown by the task are
                    // swallowed.
                    try
                    {
                        bool lockTaken = false;
                        try
                        {
                            System.Threading.Monitor.Enter(_tasks, ref lockTaken);// since this is a static the async function is waiting to unlock
                            if (_tasks.Count > 0)
                            {
                                Action action = _tasks.Dequeue();
                                action();
                            }
                        }
                        finally
                        {
                            // lockTaken ensures Exit is called only when Enter really acquired the
                            // monitor.
                            if (lockTaken) System.Threading.Monitor.Exit(_tasks);
                        }
                    }
                    catch
                    {
                    }


                }
            }
        }

        /// <summary>
        /// Creates an OpeningModlessTrigger for the active add-in and gives it the active document,
        /// the command data and a ref to the form field before registering it. Failures, such as
        /// there being no active document, are swallowed.
        /// </summary>
        private void RegisterUpdaterForModifyManyModlessForm()
        {
            if (_commandData != null)
            {
                try
                {
                    OpeningModlessTrigger updater = new OpeningModlessTrigger(_commandData.Application.ActiveAddInId);
                    updater._document = _commandData.Application.ActiveUIDocument.Document;
                    updater._commandData = _commandData;
                    updater.SetModifyForm(ref modifyFormModless);
                    updater.RegisterUpdater(updater);
                }
                catch
                {
                }
            }
        }



        /// <summary>
        /// Static, so every instance and every EnqueueTask caller shares one queue.
        /// </summary>
        private static Queue<Action> _tasks = new Queue<Action>();
        /// <summary>
        /// Helper method to color different cell types
        /// </summary>        
        /// <param name="sender">The sender DataGridView passed by the event</param>
        /// <param name="e">The event arguments</param>
        public void DataGridView_CellFormattingITX(object sender, DataGridViewCellFormattingEventArgs e)
        {
            try
            {
                DataGridView dataGridView = (DataGridView)sender;

                try
                {
                    // Both values come from hidden per-row columns. A missing column, a null value
                    // or the wrong type throws, and the greying is skipped for that cell.
                    HashSet<string> columnIsParameter = (HashSet<string>)dataGridView.Rows[e.RowIndex].Cells["AGAElementHIDParameters"].Value;
                    ElementInfoCS elementInfo = (ElementInfoCS)dataGridView.Rows[e.RowIndex].Cells["AGAElementHid"].Value;
                    if (!columnIsParameter.Contains(dataGridView.Columns[e.ColumnIndex].Name) || elementInfo.ReadOnly)
                    {
                        // Columns already read-only are left alone. Otherwise the single cell is
                        // made read-only so the user cannot edit values that do not belong to that
                        // element.
                        if (!dataGridView.Columns[e.ColumnIndex].ReadOnly)
                        {
                            e.CellStyle.BackColor = System.Drawing.Color.LightGray;
                            dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
                        }
                    }
                }
                catch
                {

                }
                System.Windows.Forms.Form frm = dataGridView.FindForm();
                MODIFY2_TEST frmModify = null;
                if (frm is MODIFY2_TEST)
                {
                    frmModify = (frm as MODIFY2_TEST);
                }
                System.Drawing.Color color = System.Drawing.Color.Red;
                // Not inside its own try. If the column is missing or not a Boolean, the outer
                // catch ends formatting for this cell, after any greying but before group and row
                // colouring.
                Boolean hasWHParam = (Boolean)dataGridView.Rows[e.RowIndex].Cells["PelreLiaHasWHParam"].Value;
                try
                {
                    Boolean dataGridView_virtualrows = false;
                    try
                    {
                        dataGridView_virtualrows = (Boolean)dataGridView.Rows[e.RowIndex].Cells[GlobalConstantsBid.VIRTUAL_ROW].Value;
                    }
                    catch { }

                    // If the cell cannot be read, rowVisible stays false, so the cell takes the
                    // first group colour.
                    Boolean rowVisible = false;
                    try
                    {
                        rowVisible = (Boolean)dataGridView.Rows[e.RowIndex].Cells[GlobalConstantsBid.AGARowVisible_ParameterName].Value;
                    }
                    catch { };

                    // The first branch that matches decides the colour. A row that is not visible
                    // takes the first FromArgb colour even if it is also virtual. Virtual visible
                    // rows take the second, and all other rows take LightGreen.
                    if (!rowVisible)
                    {
                        // frmModify is null when the grid is not on a MODIFY2_TEST. The resulting
                        // exception is caught here, and no group colour is applied.
                        if (frmModify.elementBrowser.bidBrowser.GroupFields.Contains(dataGridView.Columns[e.ColumnIndex].Name))
                        {
                            e.CellStyle.BackColor = System.Drawing.Color.FromArgb(255, 255, 255, 128);
                        }
                    }
                    else if (dataGridView_virtualrows)
                    {
                        if (frmModify.elementBrowser.bidBrowser.GroupFields.Contains(dataGridView.Columns[e.ColumnIndex].Name))
                        {
                            e.CellStyle.BackColor = System.Drawing.Color.FromArgb(255, 243, 170, 11);
                        }
                    }
                    else
                    {
                        if (frmModify.elementBrowser.bidBrowser.GroupFields.Contains(dataGridView.Columns[e.ColumnIndex].Name))
                        {
                            e.CellStyle.BackColor = System.Drawing.Color.LightGreen;
                        }
                    }
                }
                catch
                { }


                // Set on the row's default style, so the red shows wherever a cell does not set
                // its own back colour, such as the group-coloured and greyed cells.
                if (!hasWHParam)
                {
                    dataGridView.Rows[e.RowIndex].DefaultCellStyle.BackColor = color;
                }

            }
            catch
            { }


        }
    }
}
