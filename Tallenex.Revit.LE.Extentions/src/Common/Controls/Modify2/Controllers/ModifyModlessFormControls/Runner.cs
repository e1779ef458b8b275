/*
 * Builds and configures a modeless element-editing form for the active Revit document, then shows
 * it from Revit's Idling event rather than directly. The public entry points set up sort/filter
 * and multi-configuration controllers and pass them to a private method. That method prepares the
 * form, calls ShowDialogModless, and subscribes to Idling. The CanShowForm flag carries the
 * ShowDialogModless result to the Idling handler. That handler shows the form and registers an
 * updater on one hidden-form idle call, and on a later one drops the form, unsubscribes and
 * unregisters the updater.
 */
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.Common.Enums;
namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    public class Runner
    {
        /// <summary>
        /// Actions queued by a modeless form, run one per Idling call in the host's API context
        /// (the caller locks the queue while it takes one).
        /// </summary>
        public static Queue<Action> Tasks = new Queue<Action>();
        /// <summary>
        /// Created by the private ModifyElementsModless, read by the Idling handler, passed by ref
        /// to the updater, and set to null at teardown.
        /// </summary>
        public MODIFY2_TEST modifyFormModless;
        /// <summary>
        /// When false, a selection spanning several categories cancels the run, the pick-categories
        /// button is disabled and the browser allows single selection only.
        /// </summary>
        public bool enableMultipleCategories = false;
        /// <summary>
        /// When true, the form is widened and the parameterless overload wires a schedulable-field
        /// colour controller to this instance.
        /// </summary>
        public bool CheckForScheduleColumns = false;
        public Modify2LoadOptions LoadOptions;
        private ExternalCommandData commandData;
        private string transactionName;
        private UIApplication revitApp;
        /// <summary>
        /// Set from ShowDialogModless's result and cleared by the first idle call that shows the
        /// form, so a later hidden state leads to teardown instead of a second show.
        /// </summary>
        private Boolean CanShowForm = false;
        public Runner(ExternalCommandData commandData, string transactionName)
        {
            this.commandData = commandData;
            this.transactionName = transactionName;
        }
        /// <summary>
        /// Limits the form to one built-in category by passing a set holding that category's
        /// integer value, then hides browser buttons once the form exists.
        /// </summary>
        public Result ModifyElementsModlessBIMView(MultiConfigurationController2 controllerMC, ElementInfoControlerModify2 menuController, string libraryPath, BuiltInCategory builtinCat, Boolean hideDeleteChangeCalculateMenuItems)
        {
            // FromSelection is switched on only when the user already has elements selected.
            SortFilterController2 oSortFilterController = new SortFilterController2("BID_MEMC02\\_SFS");
            controllerMC.SortFilterController = oSortFilterController;
            if (commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
            {
                oSortFilterController.FromSelection = true;
            }
            HashSet<int> CategoryIds = new HashSet<int>();
            CategoryIds.Add((int)builtinCat);
            Result res = ModifyElementsModless(controllerMC, menuController, libraryPath, CategoryIds);
            // These controls belong to the form built by the call above, so this must follow it;
            // any exception is ignored and res is still returned.
            try
            {
                modifyFormModless.elementBrowser.BidBrowser.buttonDrawTable.Visible = false;
                modifyFormModless.elementBrowser.bidBrowser.ConfigureGroupingButton.AutoSize = false;
                modifyFormModless.elementBrowser.bidBrowser.ConfigureGroupingButton.Size = new System.Drawing.Size(0, 0);
                modifyFormModless.elementBrowser.bidBrowser.GenericButton.Visible = false;
                modifyFormModless.elementBrowser.bidBrowser.GenericButton1.Visible = false;
            }
            catch 
            { 
            }
            // The delete-rows, change-value and calculate-value menu items are hidden only on
            // request.
            if (hideDeleteChangeCalculateMenuItems == true)
            {
                try
                {
                    modifyFormModless.elementBrowser.bidBrowser.menuItemDeleteRows.Visible = false;
                    modifyFormModless.elementBrowser.bidBrowser.menuItemChangeValue.Visible = false;
                    modifyFormModless.elementBrowser.miCalculateValue.Visible = false;
                }
                catch { }
            }
            return res;
        }
        /// <summary>
        /// The library path is applied only when both a controller and a non-empty path are given.
        /// </summary>
        public Result ModifyElementsModless(ElementInfoControlerModify2 menuController = null, string libraryPath = "")
        {
            if (menuController != null && !string.IsNullOrEmpty(libraryPath))
            {
                menuController.LibraryLocation = libraryPath;
            }
            Modless_MulticonfigurationController controllerMC = new Modless_MulticonfigurationController("BID_MEMC02");
            Tallenex.Revit.LE.Extentions.Migrate2013.Schedules.SchedulableFieldColorController colorController;
            // The colour controller reports checkbox changes to
            // OnSchedulableFieldColorCheckBoxChanged, and its RefreshControls becomes the
            // multi-configuration controller's refresh callback.
            if (CheckForScheduleColumns)
            {
                colorController = new Tallenex.Revit.LE.Extentions.Migrate2013.Schedules.SchedulableFieldColorController(this.OnSchedulableFieldColorCheckBoxChanged);
                controllerMC._refreshControls = new Action<System.Windows.Forms.TableLayoutPanel>(colorController.RefreshControls);
            }
            SortFilterController2 oSortFilterController = new SortFilterController2("BID_MEMC02\\_SFS");
            controllerMC.SortFilterController = oSortFilterController;
            if (commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
            {
                oSortFilterController.FromSelection = true;
            }
            // No category set is passed, so the form's CategoryIds is null on this path.
            return ModifyElementsModless(controllerMC, menuController, libraryPath);
        }
        private Result ModifyElementsModless(MultiConfigurationController2 controllerMC = null, ElementInfoControlerModify2 menuController = null, string libraryPath = "", HashSet<int> categoryIds = null)
        {
            // Hides the progress window before any message box or form appears.
            Tallenex.Gui.Forms.Progress.Hide();
            // Returning here happens before a new form is built and before Idling is subscribed,
            // so no idle handling follows this call.
            if (!enableMultipleCategories && Tallenex.Revit.LE.Extentions.Utilities.SelectionUtils.IsMultipleCategoriesSelected(commandData))
            {
                Tallenex.Revit.LE.Extentions.Utilities.MessageBoxUtilities.ShowMessage("messageBoxMultipleCategoriesSelected", System.Windows.Forms.MessageBoxIcon.Exclamation);
                return Result.Cancelled;
            }
            modifyFormModless = new MODIFY2_TEST();
            modifyFormModless.SetLoadOptions(LoadOptions);
            modifyFormModless.CheckForScheduleColumns = this.CheckForScheduleColumns;
            modifyFormModless.CategoryIds = categoryIds;

            if (CheckForScheduleColumns)
            {
                // Adds 75 pixels of width for the schedule column, e.g. 800 wide becomes 875.
                modifyFormModless.Size = new System.Drawing.Size(modifyFormModless.Size.Width + 75, modifyFormModless.Size.Height);
            }
            modifyFormModless.BidLibraryLocation = libraryPath;
            try
            {
                modifyFormModless.elementBrowser.BidLibraryLocation = libraryPath;
            }
            catch { }
            // Falls back to a new BID controller when the caller supplies none.
            if (menuController == null)
            {
                Tallenex.Revit.LE.Extentions.BID.Controllers.Modify2BidCntroller controller = new Tallenex.Revit.LE.Extentions.BID.Controllers.Modify2BidCntroller();
                modifyFormModless.FormController = controller;
            }
            else
            {
                modifyFormModless.FormController = menuController;
            }
            // A null multi-configuration controller leaves whatever the form already holds.
            if (controllerMC != null)
            {
                modifyFormModless.FormMultiConfigurationController = controllerMC;
            }
            if (!enableMultipleCategories)
            {
                modifyFormModless.DissablePickCategoriesButton(false);
            }
            modifyFormModless.Text = transactionName;
            modifyFormModless.elementBrowser.MultiSelect = enableMultipleCategories;
            modifyFormModless.MinimizeFormOnAdjustView = true;
            // The returned flag only decides, via CanShowForm, whether the Idling handler shows
            // the form or tears it down.
            bool result = modifyFormModless.ShowDialogModless(commandData, "");
            // Turns the adjust-view button into a localized Refresh button and hides OK, with
            // Cancel taking OK's caption. Failures are logged, not rethrown.
            try
            {
                modifyFormModless.buttonAdjustView.Visible = true;
                modifyFormModless.buttonAdjustView.Text = Tallenex.Mui.Localization.GetString("globalCaptionRefresh");
                modifyFormModless.buttonOK.Visible = false;
                modifyFormModless.buttonCancel.Text = modifyFormModless.buttonOK.Text;
                
                modifyFormModless.tableLayoutPanel1.ColumnStyles[2] = new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize);
                modifyFormModless.tableLayoutPanel1.ColumnStyles[1] = new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize);
                modifyFormModless.elementBrowser.bidBrowser.initTransaction4Modless = true;
            }
            catch (System.Exception ex)
            {
                Tallenex.Revit.LE.Extentions.Utilities.DebugUtilities.WriteLine(" ModifyElementsModless - modifyFormModless.buttonAdjustView.Visible = false; ", ex);
            }
            revitApp = commandData.Application;
            // The handler stays subscribed until its teardown branch removes it.
            revitApp.Idling += new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(revitApp_Idling);
            if (result)
            {
                CanShowForm = true;
            }
            else
            {
                CanShowForm = false;
            }
            return Result.Succeeded;
        }
        /// <summary>
        /// Acts only while a form exists and is hidden. Example: with CanShowForm true, the first
        /// such call shows the form. Once the user closes it, the next call tears down. If
        /// ShowDialogModless returned false, the first call tears down without ever showing it.
        /// </summary>
        void revitApp_Idling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            if (modifyFormModless != null && modifyFormModless.Visible == false)
            {
                if (CanShowForm)
                {
                    CanShowForm = false;
                    // Shown modeless with a new FormWrapper as owner, then the updater is
                    // registered against the now-visible form.
                    modifyFormModless.Show(new FormWrapper());
                    RegisterUpdaterForModifyManyModlessForm();
                }
                else
                {
                    modifyFormModless = null;
                    // A new delegate instance still removes the subscription because delegate
                    // equality compares target and method.
                    revitApp.Idling -= new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(revitApp_Idling);
                    if (commandData != null)
                    {
                        try
                        {
                            // Errors while unregistering are ignored so teardown finishes.
                            ModifyModlessTriger.UnregisterUpdater(commandData.Application.ActiveAddInId);
                        }
                        catch { }
                    }
                }
            }
        }
        /// <summary>
        /// The updater receives the add-in id, the active document, the command data and the form
        /// by reference. Any failure is swallowed, leaving the form open without an updater.
        /// </summary>
        private void RegisterUpdaterForModifyManyModlessForm()
        {
            if (commandData != null)
            {
                try
                {
                    ModifyModlessTriger updater = new ModifyModlessTriger(commandData.Application.ActiveAddInId);
                    updater._document = commandData.Application.ActiveUIDocument.Document;
                    updater._commandData = commandData;
                    updater.SetModifyForm(ref modifyFormModless);
                    updater.RegisterUpdater(updater);
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Attaches or detaches the schedule cell-formatting handler, then refreshes the grid so
        /// the change repaints at once. Exceptions, such as when no form exists, are ignored.
        /// </summary>
        public void OnSchedulableFieldColorCheckBoxChanged(bool isChecked)
        {
            try
            {
                
                if (isChecked)
                {
                    modifyFormModless.elementBrowser.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(modifyFormModless.elementBrowser.DataGridView_CellFormattingSchedule);
                }
                else
                {
                    modifyFormModless.elementBrowser.CellFormatting -= new System.Windows.Forms.DataGridViewCellFormattingEventHandler(modifyFormModless.elementBrowser.DataGridView_CellFormattingSchedule);
                }
                modifyFormModless.elementBrowser.bidBrowser.DataGridView.Refresh();
            }
            catch { }
        }
    }
}
