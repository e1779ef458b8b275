/*
 * Handles closing the family browser form, cleaning and reloading families, and a few small UI
 * handlers. On close it shuts any open 3D DWF preview window, may save the checkbox state to an
 * XML settings file, and copies the window's location and size into fields that SetPosition later
 * reads. The two clean handlers ask for purge settings in a modal dialog, then run FamilyCleaner
 * on family paths: either every family in _currentFamilies or only the rows picked in the list
 * view. Reload uses the focus flags set by the LostFocus handlers to choose between the list
 * view's selection and all of its items. It then loads those families inside one Revit transaction
 * while a registered dialog handler answers Revit's prompts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.SmartBrowser;
using Tallenex.Products.Licence;
using Tallenex.Revit.SmartBrowser.Applications;
using Tallenex.Revit.SmartBrowser.CommonFunctions;
using Tallenex.Revit.SmartBrowser.ParameterUtils;
using Tallenex.Revit.SmartBrowser.XMLDataClases;
using Microsoft.Win32;
using Tallenex.Revit.LE.Extentions;
using Tallenex.Revit.LE.Extentions.Utilities;
using LoadFamily.XMLDataClases;

namespace Tallenex.Revit.SmartBrowser.Forms
{
    public partial class InternalFamilyLoadAndSearchForm : System.Windows.Forms.Form, F1Help
    {        
        /// <summary>
        /// the handler for FormClosing. closes an open 3D dwf viewer, saves the CGTrader checkbox state
        /// and remembers the position and size of the form
        /// </summary>
        private void InternalFamilyLoadAndSearchForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // If the 3DM preview window for DWF is open CLOSE IT!
            // else
            // 1. You won't be able to close the SmartBrowser window.
            // 2. You will cause a Revit crash.

            Utilities.DWFViewerFormShutDown();
            // ToList copies the open-forms collection first, because closing a form removes it
            // from Application.OpenForms and would otherwise change the collection while the loop
            // runs over it.
            foreach (System.Windows.Forms.Form existingForm in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList())
            {
                // A form is closed only when both its name and its caption match these exact
                // strings.
                if(existingForm.Name.Equals("FamilyLoadAndSearchForm") 
                    && existingForm.Text.Equals("3D dwf viewer"))
                    existingForm.Close();
               
            }

            // The save is skipped unless remembering the checkbox state is switched on at startup.
            if (StartUp.RememberShowCGTraderCheckBoxState)
                SaveShowCGTraderState();

            // Position and size are copied into fields so that SetPosition can restore them when
            // the form is shown again.
            locationX = this.Location.X;
            locationY = this.Location.Y;
            formHeight = this.Height;
            formWidth = this.Width;
          
        }

        /// <summary>
        /// saves the state of the CGTrader checkbox to the application data folder
        /// </summary>
        private void SaveShowCGTraderState()
        {
            // Nothing is saved when the sell option is hidden, even if remembering is switched on.
            if (!StartUp.HideSell)
            {
                if (StartUp.RememberShowCGTraderCheckBoxState)
                {
                    // Any exception while building or writing the settings is swallowed, so this
                    // step never stops the form from closing.
                    try
                    {
                        CgTraderState cgTraderState = new CgTraderState();

                        cgTraderState.ShowCgTrader = this.checkBoxShowCgTrader.Checked;

                        // The state is written as FormSetting.xml in the application data folder
                        // selected by the product and sub-product resource strings.
                        Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.SerializeXml(cgTraderState, "FormSetting.xml", Properties.Resources.ApplicationData_Product, Properties.Resources.ApplicationData_SubProduct);
                    }
                    catch (Exception)
                    {
                    }
                }
               
            }
           
 
        }

        /// <summary>
        /// used in conjunction with Form Constructor
        /// we set the size and position of the form
        /// </summary>
        private void SetPosition()
        {
            // A zero X counts as no saved position. For example, X=250, Y=80, W=900 and H=600
            // restore both place and size, while X=0 puts the form at (100,100) and keeps its
            // current size.
            if (locationX != 0)
            {
                this.Location = new System.Drawing.Point(locationX, locationY);
                this.Size = new System.Drawing.Size(formWidth, formHeight);
            }
            else
                this.Location = new System.Drawing.Point(100, 100);
        }

        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            // F1 help ignores the sender and event data and always opens the shared help.
            Tallenex.Revit.LE.Extentions.Common.ConfigAppDomain.ShowHelp();
        }

        private void familySmartCleanToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Cleaning runs only when the current list holds families and Revit has an active
            // document.
            if(this._currentFamilies != null && this._currentFamilies.Count > 0)
                if(this._commandData != null && this._commandData.Application != null && this._commandData.Application.ActiveUIDocument != null && this._commandData.Application.ActiveUIDocument.Document != null)
                {
                        CleanSettingsForm cleanSettingForm = new CleanSettingsForm();
                        // The settings dialog is modal, so cleaning starts only after the user
                        // closes it, and any result other than OK cancels.
                        cleanSettingForm.ShowDialog();

                        if (cleanSettingForm.DialogResult == DialogResult.OK)
                        {
                            PurgeSettingsXML  cleanSettings  = cleanSettingForm.CleanSettings;

                            if (cleanSettingForm != null)
                            {
                                FamilyCleaner fc = new FamilyCleaner();

                                // Every family in _currentFamilies is cleaned, not only the
                                // selected rows, and entries with an empty path are skipped.
                                for (int i = 0; i < this._currentFamilies.Count; i++)
                                {
                                    if (!string.IsNullOrEmpty(this._currentFamilies[i].oPath))
                                    {
                                        fc.CleanFamily(this._commandData, null, this._currentFamilies[i].oPath, cleanSettings, true);
                                    }
                                }
                            }
                        }
                }
        }

        private void toolStripMenuItemSmartClean_Click(object sender, EventArgs e)
        {
            if (this._commandData != null && this._commandData.Application != null && this._commandData.Application.ActiveUIDocument != null && this._commandData.Application.ActiveUIDocument.Document != null)
            {
                // The selection count is read before the settings dialog opens, and the loop below
                // uses that count.
                int selectedItemsCount = this.acListView1.SelectedItems.Count;

                CleanSettingsForm cleanSettingForm = new CleanSettingsForm();
                cleanSettingForm.ShowDialog();

                if (cleanSettingForm.DialogResult == DialogResult.OK)
                {
                    PurgeSettingsXML cleanSettings = cleanSettingForm.CleanSettings;

                    if (cleanSettingForm != null)
                    {
                        FamilyCleaner fc = new FamilyCleaner();
                        
                        for (int i = 0; i < selectedItemsCount; i++)
                        {
                            // Each selected row is matched to a family by comparing its first
                            // column with oFamilyName, and with duplicate names the first family
                            // in the list is used.
                            oFamily oFamilyItem = this._currentFamilies.Where(x => x.oFamilyName == this.acListView1.SelectedItems[i].SubItems[0].Text).First();
                            if (!string.IsNullOrEmpty(oFamilyItem.oPath))
                            {
                                fc.CleanFamily(this._commandData, null, oFamilyItem.oPath, cleanSettings, true);
                            }
                        }
                    }
                }
            }
        }
        
        private void toolStripButtonPreviewImage_Click(object sender, EventArgs e)
        {
            // Visibility takes the flag's value before it is flipped, so clicks alternate. If the
            // flag is true, the image is shown and the flag becomes false, and the next click
            // hides the image.
            pictureBoxPreviewImage.Visible = _boolCollapsed;
            _boolCollapsed = !_boolCollapsed;
        }



        private void buttonReload_Click(object sender, EventArgs e)
        {
            // Nothing happens unless the form is in family reload mode.
            if (this.FamilyReloadMode)
            {
                List<oFamily> _selectedItems = new List<oFamily>();
                // Clicking the button takes focus away from the list view, so this flag is true
                // when the list view was the last of the two views to hold focus. In that case
                // only the selection is reloaded; otherwise every item in the list view is
                // reloaded.
                if (_listViewLostFocus)
                {
                    if (this.acListView1.SelectedItems != null && this.acListView1.SelectedItems.Count > 0)
                        this.GetFamiliesFromSelection(_selectedItems);
                }
                else
                {
                    if (this.acListView1.Items != null && this.acListView1.Items.Count > 0)
                        this.GetCurrentFamiliesInListView(_selectedItems);
                }

                if (_selectedItems != null && _selectedItems.Count > 0)
                    ReloadFamilies(_selectedItems);
            }
        }

        /// <summary>
        /// used by the buttonReload_Click method
        /// </summary>
        private void ReloadFamilies(List<oFamily> selectedFamilies)
        {

            // Yes and No both reload and differ only in which handler answers Revit's dialogs
            // during the load, while Cancel or closing the box does nothing.
            DialogResult result = MessageBox.Show(Tallenex.Mui.Localization.GetString("messageOverwirteParameterValues"), CurrentComponent.Component.DisplayName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (result == DialogResult.Yes || result == DialogResult.No)
            {
                if (result == DialogResult.Yes)
                    this._commandData.Application.DialogBoxShowing += new EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs>(DialogWindowsManager.Application_DialogBoxShowingFamilyReloadOvevrite);
                else
                    this._commandData.Application.DialogBoxShowing += new EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs>(DialogWindowsManager.Application_DialogBoxShowingFamilyReload);
                // All loads share one transaction and one commit, so they appear as a single
                // undoable step in Revit.
                using (Transaction _transaction = new Transaction(_commandData.Application.ActiveUIDocument.Document))
                {
                    _transaction.Start(Tallenex.Revit.LE.Extentions.Common.ConfigAppDomain.GetComponentDisplayName());
                    Tallenex.Gui.Forms.Progress.Show(Tallenex.Mui.Localization.GetString("messageLoadingData"), true);
                    Tallenex.Gui.Forms.Progress.ProgressMargue();
                    foreach (oFamily _oFamily in selectedFamilies)
                    {
                        try
                        {
                            Tallenex.Gui.Forms.Progress.SetComment(_oFamily.oFamilyName);
                            Family family = null;
                            // Each load uses SBFamilyLoadOptionsOvewrite, and a family whose load
                            // throws is skipped while the rest still load.
                            this._commandData.Application.ActiveUIDocument.Document.LoadFamily(_oFamily.oPath, new SBFamilyLoadOptionsOvewrite(), out family);
                        }
                        catch
                        {
                            continue;
                        }
                    }

                    _transaction.Commit();
                }
                // Un-subscribe to the DialogBoxShowingEvent after the familyLoad.
                if (result == DialogResult.Yes)
                    this._commandData.Application.DialogBoxShowing -= new EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs>(DialogWindowsManager.Application_DialogBoxShowingFamilyReloadOvevrite);
                else
                    this._commandData.Application.DialogBoxShowing -= new EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs>(DialogWindowsManager.Application_DialogBoxShowingFamilyReload);
                // The progress window opened before the loop is hidden only if it is still
                // showing.
                if (Tallenex.Gui.Forms.Progress.IsShown)
                {
                    Tallenex.Gui.Forms.Progress.Hide();
                }
            }
        }

        private void acListView1_LostFocus(object sender, EventArgs e)
        {
            // These two flags record which view lost focus last, and buttonReload_Click reads the
            // list view flag to pick what to reload.
            this._listViewLostFocus = true;
            this._treeViewLostFocus = false;
        }

        private void treeViewFamilies_LostFocus(object sender, EventArgs e)
        {
            this._listViewLostFocus = false;
            this._treeViewLostFocus = true;
        }

        // CGTrader
        private void ShowInfoAboutCgTrader()
        {
            FormCGTraderInformation form = new FormCGTraderInformation();

            form.ShowDialog();
        }

        private void linkLabelSBProYouTube_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens a fixed video link through the shared link launcher.
            Tallenex.Gui.Controls.HttpLinkLauncher.OpenLink("http://www.youtube.com/watch?v=TDrM9uLOIIQ&feature=youtu.be");
        }

        private void pictureBoxShowCGInfo_Click(object sender, EventArgs e)
        {
            ShowInfoAboutCgTrader();
        }

        /// <summary>
        /// fires when the item collection of the list view changes and updates the item count label
        /// </summary>
        private void acListView1_ItemCollectionChanged(object sender, Tallenex.Revit.AcListView.ItemCollectionChangedEventArgs e)
        {
            // Any exception while reading the item collection shows a count of 0 instead of
            // escaping the event handler.
            try
            {
                if (this.acListView1.Items != null && this.acListView1.Items.Count > 0)
                {
                    labelCountInListView.Text = this.acListView1.Items.Count.ToString();
                }
                else
                {
                    labelCountInListView.Text = "0";
                }
            }
            catch
            {
                labelCountInListView.Text = "0";
            }
        }

        private void tabPageHowtoUse_Enter(object sender, EventArgs e)
        {
          
        }

        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit dispose, not on the finalizer
            // path.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
