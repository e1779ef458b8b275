/*
 * A WinForms user control that keeps timestamp-named XML backups of the families shown in the bid
 * browser and switches the browser between them. The combo box lists backup names mapped to file
 * paths in _fileNamePath, with a localized "Original" entry pointing at _originalFilePath;
 * choosing an entry deserializes that file and refills the browser. Save As writes a new backup
 * and Save writes a new one that replaces the selected backup; both serialize on a
 * BackgroundWorker, and their completion handlers update the dictionary, the combo items, the form
 * title and the per-backup configuration files and folders. The _isLoaded flag is cleared whenever
 * code sets the combo selection itself, so that the selection handler does not reload data. A
 * timer keeps the save buttons disabled while the current timestamp still equals the selected
 * backup name, because a save in that window would produce the same file name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using Microsoft.VisualBasic.Devices;
using Tallenex.Revit;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.SmartBrowser;
using Tallenex.Revit.SmartBrowser.ParameterUtils;
using Tallenex.Revit.SmartBrowser.XMLDataClases;
using Newtonsoft.Json;
using LoadFamily.XMLDataClases;

namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
    /// <summary>
    /// Hosts the backup combo box, the save, save as, delete and show/edit buttons, and the short
    /// description box. Most methods read and write the static folder and file names in
    /// ModifyGlobalConstants and SB_CommonControlers, so the order in which they run decides which
    /// configuration set is active.
    /// </summary>
    public class XMLController : UserControl
    {
        #region Control methods

        /// <summary>
        /// The combo box, delete and show/edit buttons start disabled. Within this class only
        /// DisableControl turns buttons back on, and it handles just the two save buttons.
        /// </summary>
        public XMLController()
        {
            InitializeComponent();
            buttonSaveAs.Enabled = false;
            buttonSave.Enabled = false;
            comboBoxSaved.Enabled = false;
            buttonDelete.Enabled = false;
            buttonShowEdit.Enabled = false;
            // Runs after InitializeComponent so that the controls already exist. The English
            // captions set by the designer code come before this call.
            Tallenex.Mui.Localization.SetControlsText(this);
            // Both workers are created here. SaveAs and Save do nothing while their worker field
            // is null.
            InitializeSaveAsBackGroundWorker();
            InitializeSaveBackGroundWorker();
        }

        /// <summary>
        /// Contructor.
        /// </summary>
        /// <param name="place">Place to add control.</param>
        /// <param name="row">Row.</param>
        /// <param name="column">Column.</param>
        /// <param name="configController">Configuration controller.</param>
        public XMLController(TableLayoutPanel place, int row, int column, ConfigController configController)
            : this()
        {
            // TableLayoutPanel.Controls.Add takes the column before the row, which is the reverse
            // of this constructor's parameter order.
            place.Controls.Add(this, column, row);
            // This is the only place _configController is assigned. After the parameterless
            // constructor alone it stays null, and the configuration copy and rename steps then
            // either do nothing or hit the swallowed exception.
            _configController = configController;
        }
        #endregion Control methods

        #region Data members
        /// <summary>
        /// Resolved once when the control is built. bwSaveAs_ProgressChanged shows this text,
        /// followed by a percentage, for progress values below 101.
        /// </summary>
        string _readingData = Tallenex.Mui.Localization.GetString("globalCaptionProceedingData");
        /// <summary>
        /// Shown by the progress handler for values of 101 and above; both workers report 103.
        /// </summary>
        string _savingData = Tallenex.Mui.Localization.GetString("messageSavingData");
        /// <summary>
        /// The backup name that was selected when StartTimer last ran. _timer_Tick compares the
        /// current timestamp string against it.
        /// </summary>
        string _compare = string.Empty;
        /// <summary>
        /// While false, comboBoxSaved_SelectedIndexChanged ignores selection changes. Each place
        /// that sets SelectedItem from code clears it first and restores it afterwards.
        /// </summary>
        bool _isLoaded = true;
        /// <summary>
        /// Path of the opened file. FillComboBoxWithSavedBackUps stores it as the value of the
        /// localized "Original" key.
        /// </summary>
        string _originalFilePath = string.Empty;
        /// <summary>
        /// Folder where new backups are written and scanned. SaveFamiliesBackUpFile creates it on
        /// first save if it is missing.
        /// </summary>
        string _jobDirectory = ModifyGlobalConstants.InitialDirectory;
        private System.Windows.Forms.Timer _timer;
        private ConfigController _configController;
        private SB_BidBrowser2 _bidBrowser;
        private BackgroundWorker _bwSaveAs;
        private BackgroundWorker _bwSave;
        private XMLInformation _xmlInformation;
        /// <summary>
        /// Maps a backup name (file name without extension, or the localized "Original" caption) to
        /// its full path. It is created lazily by whichever method first needs it, so every writer
        /// checks for null.
        /// </summary>
        private Dictionary<string, string> _fileNamePath;
        #endregion Data members

        #region Properties

        /// <summary>
        /// Tool strip status label.
        /// </summary>
        public ToolStripStatusLabel MessageLabel { get; set; }

        /// <summary>
        /// Back up file names and path.
        /// </summary>
        public Dictionary<string, string> FileNamePath
        {
            get { return _fileNamePath; }
            set { _fileNamePath = value; }
        }

        /// <summary>
        /// XML information.
        /// </summary>
        public XMLInformation XmlInformation
        {
            get { return _xmlInformation; }
            set { _xmlInformation = value; }
        }

        /// <summary>
        /// Configuration controller.
        /// </summary>
        public ConfigController ConfigController
        {
            // Read-only; its value comes only from the four-argument constructor.
            get { return _configController; }
        }

        /// <summary>
        /// Bid browser.
        /// </summary>
        public SB_BidBrowser2 BidBrowser
        {
            get { return _bidBrowser; }
            set { _bidBrowser = value; }
        }

        /// <summary>
        /// Button save as.
        /// </summary>
        public Button ButtonSaveAs
        {
            get { return buttonSaveAs; }
            set { buttonSaveAs = value; }
        }

        /// <summary>
        /// Button delete.
        /// </summary>
        public Button ButtonDelete
        {
            get { return buttonDelete; }
            set { buttonDelete = value; }
        }

        /// <summary>
        /// Button show edit.
        /// </summary>
        public Button ButtonShowEdit
        {
            get { return buttonShowEdit; }
            set { buttonShowEdit = value; }
        }

        /// <summary>
        /// Button save.
        /// </summary>
        public Button ButtonSave
        {
            get { return buttonSave; }
            set { buttonSave = value; }
        }

        /// <summary>
        /// Text box short description.
        /// </summary>
        public TextBox TextBoxShortDescription
        {
            get { return textBoxShortDescription; }
            set { textBoxShortDescription = value; }
        }

        /// <summary>
        /// Combo box saved.
        /// </summary>
        public ComboBox ComboBoxSaved
        {
            get { return comboBoxSaved; }
            set { comboBoxSaved = value; }
        }

        /// <summary>
        /// Original file path.
        /// </summary>
        public string OriginalFilePath
        {
            get { return _originalFilePath; }
            set { _originalFilePath = value; }
        }

        /// <summary>
        /// Job directory.
        /// </summary>
        public string JobDirectory
        {
            get { return _jobDirectory; }
            set { _jobDirectory = value; }
        }
        #endregion Properties

        #region Events
        /// <summary>
        /// After back up file selected event.
        /// </summary>
        public EventHandler AfterSelectBackUp;
        /// <summary>
        /// Before save as event.
        /// </summary>
        public EventHandler BeforeSaveAs;
        /// <summary>
        /// After save as event.
        /// </summary>
        public EventHandler AfterSaveAs;
        /// <summary>
        /// True - when saving as.
        /// </summary>
        public bool SavingAs;
        #endregion Events
        #region Combo box behavior

        /// <summary>
        /// Method triggered on combobox selection has chenged.
        /// Gets back up file apth from dictionary by file name as key of dictionary,<br/> 
        /// deserializes back up file and refills available data in cells to the data grid view.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments</param>
        private void comboBoxSaved_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only user-driven changes are handled: _isLoaded must be true and the selected text
            // must be non-empty. Programmatic selections made with _isLoaded false are skipped.
            if (_isLoaded && comboBoxSaved.SelectedItem != null && !string.IsNullOrEmpty(comboBoxSaved.SelectedItem.ToString()))
            {
                try
                {
                    _bidBrowser.steps = 0;
                    // The selected name is looked up in _fileNamePath. A name that is missing from
                    // the dictionary throws KeyNotFoundException, which the catch below writes to
                    // the debug log and otherwise skips.
                    Families backUpFamilies = Families.OpenFamiliesLibraryFromPath(_fileNamePath[comboBoxSaved.SelectedItem.ToString()], true);
                    if (backUpFamilies != null)
                    {
                        backUpFamilies.OrderFamiliesByFolderParentName();
                    }
                    // These four defaults point the multi-config and sort-filter folders, and the
                    // two selected-parameter and grouping file names, at the job level. The block
                    // below overrides them for any entry other than "Original".
                    ModifyGlobalConstants.Folder_CurrentMultiConfig = FormModifyFamilies.TopFolder + "\\" + ModifyGlobalConstants.Folder_MultiConfig;
                    ModifyGlobalConstants.Folder_CurrentSortFilter = FormModifyFamilies.TopFolder + "\\" + ModifyGlobalConstants.Folder_SortFilter;
                    SB_CommonControlers.selectedParametersFileName = ModifyGlobalConstants._prefix_sp + FormModifyFamilies.JobName + ".xml";
                    SB_CommonControlers.groupingFileName = ModifyGlobalConstants._prefix_sg + FormModifyFamilies.JobName + ".xml";

                    //COAD-8 select configuration files
                    if (!comboBoxSaved.SelectedItem.ToString().Equals(Mui.Localization.GetString("comboBoxItemOriginal")))
                    {
                        // For a backup named N, the folders become TopFolder\N\<config folder>,
                        // and the files become _prefix_sp + "N.xml" and _prefix_sg + "N.xml".
                        // RenameConfigurationControllerFolder and
                        // SaveConfigControllerSelectedFilters later read these names as the
                        // current set.
                        ModifyGlobalConstants.Folder_CurrentMultiConfig = FormModifyFamilies.TopFolder + "\\" + comboBoxSaved.SelectedItem.ToString() + "\\" + ModifyGlobalConstants.Folder_MultiConfig;
                        ModifyGlobalConstants.Folder_CurrentSortFilter = FormModifyFamilies.TopFolder + "\\" + comboBoxSaved.SelectedItem.ToString() + "\\" + ModifyGlobalConstants.Folder_SortFilter;
                        SB_CommonControlers.selectedParametersFileName = ModifyGlobalConstants._prefix_sp + comboBoxSaved.SelectedItem.ToString() + ".xml";
                        SB_CommonControlers.groupingFileName = ModifyGlobalConstants._prefix_sg + comboBoxSaved.SelectedItem.ToString() + ".xml";
                    }
                    //OfFamily
                    if (backUpFamilies != null &&
                        backUpFamilies.OFamily != null && backUpFamilies.OFamily.Count > 0)
                    {
                        // Tree rows, nodes and the grid data source are cleared before RefillData
                        // so that rows from the previous backup do not remain. If the backup has
                        // no families, none of this runs and the browser keeps its old rows, even
                        // though the configuration paths above were already switched.
                        _bidBrowser._treeRows.Clear();
                        _bidBrowser.treeView.Nodes.Clear();
                        _bidBrowser.dataGridView.DataSource = null;
                        // Taking the backup's XML information means the next Save or Save As
                        // writes this backup's description.
                        _xmlInformation = backUpFamilies.XmlInformation;
                        _bidBrowser.RefillData(backUpFamilies.OFamily);
                        if (AfterSelectBackUp != null)
                        {
                            AfterSelectBackUp(sender, e);
                        }
                    }
                    if (MessageLabel != null)
                    {
                        MessageLabel.Text = "";
                    }
                    // _compare is cleared and any running timer stopped; StartTimer then records
                    // the newly selected name as the value to compare against.
                    _compare = string.Empty;
                    if (_timer != null && _timer.Enabled)
                    {
                        _timer.Enabled = false;
                    }
                    StartTimer();
                }
                catch (Exception exception)
                {
                    DebugUtilities.WriteLine("Smart Browser XML controller selection changed error : ", exception);
                }
            }
        }

        /// <summary>
        /// Method triggered on button save as click.<br/>
        /// Fill xml information if it was not filled before, once per application use.<br/>
        /// Later back up file is saved in xml format.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void buttonSaveAs_Click(object sender, EventArgs e)
        {
            //Check if xml information filled first time.
            if (FamilyReader.XmlInformationDataFill(ref _xmlInformation, false, Tallenex.Mui.Localization.GetString("FormJobStoringInformation")))
                SaveAs(false);
        }

        /// <summary>
        /// Method triggered on button save click.<br/>
        /// Fill xml information if it was not filled before, once per application use.<br/>
        /// Later back up file is saved in xml format.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            //"Original" configuration can not be saved.
            if (!comboBoxSaved.SelectedItem.ToString().Equals(Mui.Localization.GetString("comboBoxItemOriginal")))
                Save(false);
            else
            {
                //Check if xml information filled first time.
                if (FamilyReader.XmlInformationDataFill(ref _xmlInformation, false))
                    SaveAs(false);
            }
        }

        /// <summary>
        /// Sets selected combo box item with the given name.
        /// </summary>
        /// <param name="fileNameWithoutExt">File name without the extension to be set as selected.</param>
        internal void SetSelected(string fileNameWithoutExt)
        {
            // Keeps the assignment below from loading the backup. Assigning an item not in the
            // list leaves the selection unchanged rather than throwing. Any exception is
            // swallowed, and the flag is then set to true whatever its earlier value was.
            _isLoaded = false;
            try
            {
                comboBoxSaved.SelectedItem = fileNameWithoutExt;
            }
            catch { /*DO NOT LOG HERE*/}
            _isLoaded = true;
        }

        /// <summary>
        /// Fill combobox with saved back up file names, for file opened.  
        /// </summary>
        internal void FillComboBoxWithSavedBackUps()
        {
            // "Original" is added to both the combo box and the dictionary only when the combo box
            // does not yet hold it, so repeated calls add it once.
            if (!comboBoxSaved.Items.Contains(Mui.Localization.GetString("comboBoxItemOriginal")))
            {
                comboBoxSaved.Items.Add(Mui.Localization.GetString("comboBoxItemOriginal"));
                if (_fileNamePath == null)
                    _fileNamePath = new Dictionary<string, string>();
                if (!_fileNamePath.ContainsKey(Mui.Localization.GetString("comboBoxItemOriginal")))
                {
                    _fileNamePath.Add(Mui.Localization.GetString("comboBoxItemOriginal"), _originalFilePath);
                }
            }

            // Rescanning the disk first means backups written outside this control also appear.
            // Entries already in the combo box are skipped by the Contains check below.
            GetExistingFolderAndFiles();

            if (_fileNamePath != null)
            {
                foreach (KeyValuePair<string, string> keyValuePair in _fileNamePath)
                {
                    if (!comboBoxSaved.Items.Contains(keyValuePair.Key))
                        comboBoxSaved.Items.Add(keyValuePair.Key);
                }
            }
            // Selects "Original" without triggering a load, then restores the previous flag value
            // rather than forcing true.
            bool was = _isLoaded;
            _isLoaded = false;
            comboBoxSaved.SelectedItem = Tallenex.Mui.Localization.GetString("comboBoxItemOriginal");
            _isLoaded = was;
        }

        /// <summary>
        /// Gets existing back up files from file system.
        /// </summary>
        public void GetExistingFolderAndFiles()
        {
            // The indexer assignment overwrites any existing key, so a rescan is idempotent. For
            // example, "...\name1.xml" is stored under the key "name1".
            List<string> directories = SavedJobsData.GetAllBackUpFiles(_jobDirectory);
            if (directories != null && directories.Count > 0)
            {
                if (_fileNamePath == null)
                    _fileNamePath = new Dictionary<string, string>();
                foreach (string folder in directories)
                    _fileNamePath[Path.GetFileNameWithoutExtension(folder)] = folder;
            }
        }
        #endregion Combo box behavior

        #region Save as functionality

        /// <summary>
        /// Saves changes in the form with the given new name.
        /// </summary>
        /// <param name="saveWithChanges">True if it was pressed combobox item unselected.</param>
        public void SaveAs(bool saveWithChanges = false)
        {
            //Save settings in user families from DataTable source in arguments.
            if (_bwSaveAs != null && _bidBrowser != null
                && _bidBrowser._dataTable != null && _bidBrowser.UserFamilies != null)
            {
                // Listeners are raised with null sender and args, before anything is written.
                if (BeforeSaveAs != null)
                    BeforeSaveAs(null, null);

                //Clicked from BEFORE SAVE AS message box
                if (saveWithChanges)
                    BidBrowser.TreeStates = TreeViewUtilities.SaveTreeState(BidBrowser.treeView);

                // Set here and not cleared anywhere in this class.
                SavingAs = true;
                // The worker receives references to the browser's live data table and family list,
                // not copies.
                TableAndFamilies tf = new TableAndFamilies(_bidBrowser._dataTable, _bidBrowser.UserFamilies.OFamily, _xmlInformation, saveWithChanges);

                // BackgroundWorker throws InvalidOperationException if RunWorkerAsync is called
                // while the worker is still busy.
                _bwSaveAs.RunWorkerAsync(tf);
            }
        }
        #endregion Save as functionality

        #region Quick Save as

        /// <summary>
        /// Quick saves changes in the form with a new name, created from time stamp.
        /// </summary>
        public void QuickSaveAs()
        {
            //Save settings in user families from DataTable source in arguments.
            SaveResultInformation result = SaveFamiliesBackUpFile(_xmlInformation, _bidBrowser.UserFamilies);
            // A null result means serialization failed and a message box was already shown. The
            // done text is still set below.
            if (result != null)
            {
                if (_fileNamePath == null)
                    _fileNamePath = new Dictionary<string, string>();
                // If the timestamp-based name already exists, nothing in the list changes. This
                // happens when the save falls within the same timestamp as an existing backup.
                if (!_fileNamePath.ContainsKey(result.fileName))
                {
                    _isLoaded = false;
                    _fileNamePath.Add(result.fileName, result.filePath);
                    comboBoxSaved.Items.Add(result.fileName);
                    // Passing true makes SaveConfigControllerSelectedFilters save the selected
                    // sort-filter configuration even without a temporary selected-parameters file.
                    SaveConfigControllerSelectedFilters(result.fileName, result.initialFolder, true);
                    //Changing folder name and job name.
                    FormModifyFamilies parent = this.FindForm() as FormModifyFamilies;
                    if (parent != null)
                    {
                        this.Text = parent.Text = Mui.Localization.GetString("FormModifyFamilies") + " - " + FormModifyFamilies.JobName + ".xml/" +
                            comboBoxSaved.SelectedItem.ToString();
                    }
                    textBoxShortDescription.Text = _xmlInformation.ShortDescription;
                    comboBoxSaved.SelectedItem = result.fileName;
                    _isLoaded = true;
                }
            }
            if (MessageLabel != null)
            {
                //Progress change returnes DONE
                MessageLabel.Text = Mui.Localization.GetString("messageDone");
            }
            // When the form has asked to save before closing, the flag is cleared first so the
            // close is not handled as another pending save, and then the form is closed.
            if(FormModifyFamilies.Saving)
            {
                FormModifyFamilies.Saving = false;
                FormModifyFamilies parent = this.FindForm() as FormModifyFamilies;
                if(parent!=null)
                {
                    parent.Close();
                }
            }
        }

        #endregion Quick Save as

        #region Quick save funtionality
        /// <summary>
        /// Synchronous replace of the selected backup. The selected name is passed as
        /// currentFileDate and returns as previousFileName, which is then used to drop the old
        /// dictionary and combo entries, delete the old XML and move its configuration. When
        /// "Original" is selected, the call falls through to QuickSaveAs.
        /// </summary>
        public void QuickSave()
        {
            if (!comboBoxSaved.SelectedItem.ToString().Equals(Mui.Localization.GetString("comboBoxItemOriginal")))
            {
                SaveResultInformation result = SaveFamiliesBackUpFile(_xmlInformation, _bidBrowser.UserFamilies, comboBoxSaved.SelectedItem.ToString());
                if (result != null)
                {
                    if (_fileNamePath == null)
                        _fileNamePath = new Dictionary<string, string>();
                    if (!_fileNamePath.ContainsKey(result.fileName))
                    {
                        _isLoaded = false;
                        _fileNamePath.Add(result.fileName, result.filePath);
                        // The new entry is added before the old one is removed. Removing a
                        // previousFileName that is not present is harmless for both the dictionary
                        // and the combo items.
                        _fileNamePath.Remove(result.previousFileName);
                        comboBoxSaved.Items.Remove(result.previousFileName);
                        comboBoxSaved.Items.Add(result.fileName);
                        comboBoxSaved.SelectedItem = result.fileName;
                        // The old backup file is deleted only when it sits in the same job folder,
                        // under the name initialFolder\previousFileName.xml.
                        if (File.Exists(Path.Combine(result.initialFolder, result.previousFileName + ".xml")))
                            InputOutputUtilities.DeleteFile(Path.Combine(result.initialFolder, result.previousFileName + ".xml"));
                        RenameConfigurationControllerFolder(result.fileName, result.initialFolder, result.previousFileName);
                        //Changing folder name and job name.
                        FormModifyFamilies parent = this.FindForm() as FormModifyFamilies;
                        if (parent != null)
                        {
                            this.Text = parent.Text = Mui.Localization.GetString("FormModifyFamilies") + " - " + FormModifyFamilies.JobName + ".xml/" +
                            comboBoxSaved.SelectedItem.ToString();
                        }
                        _isLoaded = true;
                    }
                }
                if (MessageLabel != null)
                {
                    //Progress change returnes DONE
                    MessageLabel.Text = Mui.Localization.GetString("messageDone");
                }
            }
            else
            {
                QuickSaveAs();
            }
        }
        #endregion Quick save funtionality

        #region Save funtionality

        /// <summary>
        /// Saves changes in the form.
        /// </summary>
        /// <param name="saveWithChanges">True if it was selected other combobox item.</param>
        public void Save(bool saveWithChanges = false)
        {
            //Save settings in user families from DataTable source in arguments.
            if (_bwSave != null && _bidBrowser != null
                && _bidBrowser._dataTable != null && _bidBrowser.UserFamilies != null)
            {
                if (BeforeSaveAs != null)
                    BeforeSaveAs(null, null);

                TableAndFamilies tf = new TableAndFamilies(_bidBrowser._dataTable, _bidBrowser.UserFamilies.OFamily, _xmlInformation, saveWithChanges);
                // SelectedItem is read without a null check; the worker carries the selected name
                // as the backup to be replaced.
                tf.currentFileDate = comboBoxSaved.SelectedItem.ToString();
                _bwSave.RunWorkerAsync(tf);
            }
        }
        #endregion Save funtionality

        #region Disable control
        /// <summary>
        /// Diasbles buttons, after saving as, at least once save as is required.
        /// </summary>
        /// <param name="status">True - when disabled controll.</param>
        public void DisableControl(bool status)
        {
            // true disables both save buttons and false enables them. The delete and show/edit
            // buttons are left unchanged.
            buttonSave.Enabled = !status;
            buttonSaveAs.Enabled = !status;
        }
        #endregion Disable control

        #region Timer

        /// <summary>
        /// Remembers the selected back up file name and starts the timer,
        /// which keeps save buttons disabled while the current time stamp matches it.
        /// </summary>
        private void StartTimer()
        {
            // The default WinForms timer interval applies, so the tick runs repeatedly until the
            // timestamp changes. A new timer is created on every call, and the previous one is
            // only disabled by the selection handler.
            if (comboBoxSaved.SelectedItem != null)
                _compare = comboBoxSaved.SelectedItem.ToString();
            _timer = new System.Windows.Forms.Timer();
            _timer.Tick += _timer_Tick;
            _timer.Enabled = true;
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            // New backups are named with the same timestamp call. While the timestamp still equals
            // the selected name, for example selected "T" with current stamp "T", a save would
            // produce "T" again and the ContainsKey checks would skip it, so the buttons stay
            // disabled until the stamp moves on.
            string timeStamp = CgTraderWeb.Functions.GetTimestampWithHoursAndMinutesS(DateTime.Now, true);
            if (!timeStamp.Equals(_compare))
            {
                // Once the stamps differ, the timer stops and is disposed for good and the save
                // buttons are enabled; a later StartTimer creates a fresh timer.
                _timer.Enabled = false;
                _timer.Dispose();
                DisableControl(false);
            }
            else
                DisableControl(true);
        }
        #endregion Timer

        #region Events and data caller

        /// <summary>
        /// Method triggered on button delete click.<br/>
        /// Deletes the selected back up file and removes it from the combobox.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            // A null selection and the "Original" entry can never be deleted.
            if (comboBoxSaved.SelectedItem != null &&
                !comboBoxSaved.SelectedItem.ToString().Equals(Mui.Localization.GetString("comboBoxItemOriginal")))
            {
                string path = _fileNamePath[comboBoxSaved.SelectedItem.ToString()];
                try
                {
                    // Deletion goes through SavedJobsData using the stored path. Switching the
                    // selection to "Original" while _isLoaded is true reloads the original file
                    // into the browser through the selection handler.
                    SavedJobsData.DeleteAllByFileName(path);
                    comboBoxSaved.SelectedItem = Mui.Localization.GetString("comboBoxItemOriginal");
                }
                catch { /*DO NOT LOG HERE*/}
                // The combo item is found by the path's file name without extension, which matches
                // the dictionary key because GetExistingFolderAndFiles builds keys the same way.
                // This line runs even if the delete threw.
                comboBoxSaved.Items.Remove(Path.GetFileNameWithoutExtension(path));
            }
        }

        private void buttonShowEdit_Click(object sender, EventArgs e)
        {
            // After the information is filled for editing, it is attached to the browser's
            // families and serialized over the selected entry's path. With "Original" selected,
            // that path is _originalFilePath, so the opened file itself is rewritten.
            if (FamilyReader.XmlInformationDataFill(ref _xmlInformation, true,
                Tallenex.Mui.Localization.GetString("FormJobStoringInformation"), false, Tallenex.Mui.Localization.GetString("buttonSave")))
            {
                try
                {
                    _bidBrowser.UserFamilies.XmlInformation = _xmlInformation;
                    ApplicationData.SerializeXmlWithPath(_bidBrowser.UserFamilies, _fileNamePath[comboBoxSaved.SelectedItem.ToString()]);
                    //Refill short description in xml contoller on the form.
                    textBoxShortDescription.Text = _xmlInformation.ShortDescription;
                }
                catch (Exception) { /*DO NOT LOG HERE*/}
            }
        }
        #endregion Events and data caller

        #region Background worker for save as and for save

        /// <summary>
        /// Initializes background worker for save.
        /// </summary>
        private void InitializeSaveBackGroundWorker()
        {
            // Save uses its own worker but shares the progress handler with Save As, so both show
            // the same reading and saving texts.
            _bwSave = new BackgroundWorker();
            _bwSave.WorkerSupportsCancellation = true;
            _bwSave.WorkerReportsProgress = true;
            _bwSave.DoWork += bwSave_DoWork;
            _bwSave.ProgressChanged += bwSaveAs_ProgressChanged;
            _bwSave.RunWorkerCompleted += bwSave_RunWorkerCompleted;
        }

        /// <summary>
        /// Cancellation is checked only once, before any work starts; after that the save runs to
        /// the end.
        /// </summary>
        private void bwSave_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            TableAndFamilies tf = (TableAndFamilies)e.Argument;
            // A fresh Families wraps the passed family list so that the save does not touch the
            // browser's UserFamilies object.
            Families familiesBackUp = new Families();
            familiesBackUp.OFamily = tf.families;
            Thread.Sleep(1);
            // 103 is above the 101 threshold in bwSaveAs_ProgressChanged, so the label switches to
            // the saving text.
            worker.ReportProgress(103);
            // currentFileDate holds the name of the backup being replaced and travels back as
            // previousFileName. An exception thrown here surfaces as e.Error in the completion
            // handler.
            SaveResultInformation result = SaveFamiliesBackUpFile(tf.xmlInformation, familiesBackUp, tf.saveWithChanges, tf.currentFileDate);
            e.Result = result;
        }

        /// <summary>
        /// BackgroundWorker raises this event on the thread that started it, so the UI thread can
        /// update controls here. The cancelled and error texts are fixed English strings.
        /// </summary>
        private void bwSave_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                if (MessageLabel != null)
                    MessageLabel.Text = "Canceled!";
            }
            else if (e.Error != null)
            {
                if (MessageLabel != null)
                    MessageLabel.Text = "Error: " + e.Error.Message;
            }
            else
            {
                SaveResultInformation result = (SaveResultInformation)e.Result;
                if (result != null)
                {
                    if (_fileNamePath == null)
                        _fileNamePath = new Dictionary<string, string>();
                    // Mirrors QuickSave: the new name replaces the previous one in the dictionary
                    // and the combo box, the old XML in the job folder is deleted, and the
                    // configuration files and folder follow the new name. The whole block is
                    // skipped when the new timestamp name already exists.
                    if (!_fileNamePath.ContainsKey(result.fileName))
                    {
                        _isLoaded = false;
                        _fileNamePath.Add(result.fileName, result.filePath);
                        _fileNamePath.Remove(result.previousFileName);
                        comboBoxSaved.Items.Remove(result.previousFileName);
                        comboBoxSaved.Items.Add(result.fileName);
                        comboBoxSaved.SelectedItem = result.fileName;
                        if (File.Exists(Path.Combine(result.initialFolder, result.previousFileName + ".xml")))
                            InputOutputUtilities.DeleteFile(Path.Combine(result.initialFolder, result.previousFileName + ".xml"));
                        RenameConfigurationControllerFolder(result.fileName, result.initialFolder, result.previousFileName);
                        //Changing folder name and job name.
                        FormModifyFamilies parent = this.FindForm() as FormModifyFamilies;
                        if (parent != null)
                        {
                            this.Text = parent.Text = Mui.Localization.GetString("FormModifyFamilies") + " - " + FormModifyFamilies.JobName + ".xml/" +
                                comboBoxSaved.SelectedItem.ToString();
                        }
                        _isLoaded = true;
                    }
                }
                if (MessageLabel != null)
                {
                    // Blocks the UI thread for 200 ms before the done text replaces the saving
                    // text.
                    Thread.Sleep(200);
                    MessageLabel.Text = Mui.Localization.GetString("messageDone");
                }
                // Raised only on the success path, including when the result was null because
                // serialization failed.
                if (AfterSaveAs != null)
                    AfterSaveAs(null, null);
            }
        }

        /// <summary>
        /// Renames selected parameters and grouping files and configuration folder<br/>
        /// from previous back up file name to the new one.
        /// </summary>
        /// <param name="fileName">New back up file name.</param>
        /// <param name="initialFolder">Back up file folder.</param>
        /// <param name="previousFileName">Previous back up file name.</param>
        private void RenameConfigurationControllerFolder(string fileName, string initialFolder, string previousFileName)
        {
            try
            {
                string currentSetPath = ApplicationData.GetFileName(SB_CommonControlers.selectedParametersFileName);
                string currentGroupingPath = ApplicationData.GetFileName(SB_CommonControlers.groupingFileName);
                // The static names switch to the new backup even if the moves below fail.
                SB_CommonControlers.selectedParametersFileName = ModifyGlobalConstants._prefix_sp + fileName + ".xml";
                SB_CommonControlers.groupingFileName = ModifyGlobalConstants._prefix_sg + fileName + ".xml";
                string nextPath = ApplicationData.GetFileName(SB_CommonControlers.selectedParametersFileName);
                string nextGroupingPath = ApplicationData.GetFileName(SB_CommonControlers.groupingFileName);
                try
                {
                    // File.Move throws when the destination already exists. The catch then also
                    // skips the grouping move if the first move threw.
                    if (File.Exists(currentSetPath))
                        File.Move(currentSetPath, nextPath);
                    if (File.Exists(currentGroupingPath))
                        File.Move(currentGroupingPath, nextGroupingPath);
                }
                catch { /*DO NOT LOG HERE*/ }
                ModifyGlobalConstants.Folder_CurrentMultiConfig = FormModifyFamilies.TopFolder + "\\" + fileName + "\\" + ModifyGlobalConstants.Folder_MultiConfig;
                ModifyGlobalConstants.Folder_CurrentSortFilter = FormModifyFamilies.TopFolder + "\\" + fileName + "\\" + ModifyGlobalConstants.Folder_SortFilter;
                // The sort-filter controller is pointed at the new backup's folder so that later
                // saves of sort filters land there.
                _configController.SortFilterController.AppSubFolder = ModifyGlobalConstants.Folder_CurrentSortFilter;
                string previousFolder = Path.Combine(initialFolder, previousFileName);
                if (Directory.Exists(previousFolder))
                {
                    try
                    {
                        string nextFolder = Path.Combine(initialFolder, fileName);
                        // Directory.Move fails if the destination exists; that failure is
                        // swallowed, and the old folder then stays under the previous name.
                        Directory.Move(previousFolder, nextFolder);
                    }
                    catch { /*DO NOT LOG HERE*/ }
                }
            }
            catch { /*DO NOT LOG HERE*/ }
        }

        /// <summary>
        /// Initializes background worker for save as.
        /// </summary>
        private void InitializeSaveAsBackGroundWorker()
        {
            _bwSaveAs = new BackgroundWorker();
            _bwSaveAs.WorkerSupportsCancellation = true;
            _bwSaveAs.WorkerReportsProgress = true;
            // The Save As worker posts its progress and completion to the same kind of handlers as
            // the Save worker but passes no backup to replace.
            _bwSaveAs.DoWork += bwSaveAs_DoWork;
            _bwSaveAs.ProgressChanged += bwSaveAs_ProgressChanged;
            _bwSaveAs.RunWorkerCompleted += bwSaveAs_RunWorkerCompleted;
        }

        private void bwSaveAs_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            TableAndFamilies tf = (TableAndFamilies)e.Argument;
            Families familiesBackUp = new Families();
            familiesBackUp.OFamily = tf.families;
            Thread.Sleep(1);
            worker.ReportProgress(103);
            // An empty currentFileDate means the result has no previous name, so nothing is
            // deleted or renamed on completion.
            SaveResultInformation result = SaveFamiliesBackUpFile(tf.xmlInformation, familiesBackUp, tf.saveWithChanges, "");
            e.Result = result;
        }

        private void bwSaveAs_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (MessageLabel != null)
            {
                // Values from 0 to 100 show the reading text with a percentage, for example 40
                // becomes "<reading text> 40%". Values of 101 and above show only the saving text.
                if (e.ProgressPercentage < 101)
                    MessageLabel.Text = _readingData + " " + e.ProgressPercentage.ToString() + "%";
                else
                    MessageLabel.Text = _savingData;
            }
        }

        private void bwSaveAs_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                if (MessageLabel != null)
                    MessageLabel.Text = "Canceled!";
            }
            else if (e.Error != null)
            {
                if (MessageLabel != null)
                    MessageLabel.Text = "Error: " + e.Error.Message;
            }
            else
            {
                SaveResultInformation result = (SaveResultInformation)e.Result;
                if (result != null)
                {
                    if (_fileNamePath == null)
                        _fileNamePath = new Dictionary<string, string>();
                    if (!_fileNamePath.ContainsKey(result.fileName))
                    {
                        // With saveWithChanges false, the new backup is selected while _isLoaded
                        // is off, so the browser keeps its current data. With saveWithChanges
                        // true, the selection is made at the end with _isLoaded unchanged, so the
                        // selection handler loads the backup that was just written.
                        if (!result.saveWithChanges)
                            _isLoaded = false;
                        _fileNamePath.Add(result.fileName, result.filePath);
                        comboBoxSaved.Items.Add(result.fileName);
                        if (!result.saveWithChanges)
                            comboBoxSaved.SelectedItem = result.fileName;
                        // false means sort-filter configurations are saved only when a temporary
                        // selected-parameters file exists.
                        SaveConfigControllerSelectedFilters(result.fileName, result.initialFolder, false);
                        //Changing folder name and job name.
                        FormModifyFamilies parent = this.FindForm() as FormModifyFamilies;
                        if (parent != null)
                        {
                            this.Text = parent.Text = Mui.Localization.GetString("FormModifyFamilies") + " - " + FormModifyFamilies.JobName + ".xml/" +
                                comboBoxSaved.SelectedItem.ToString();
                        }
                        // The description box shows _xmlInformation, which is the information
                        // passed to the worker at save time.
                        textBoxShortDescription.Text = _xmlInformation.ShortDescription;
                        if (!result.saveWithChanges)
                            _isLoaded = true;
                        if (result.saveWithChanges)
                            comboBoxSaved.SelectedItem = result.fileName;
                    }
                }
                if (MessageLabel != null)
                {
                    Thread.Sleep(200);
                    MessageLabel.Text = Mui.Localization.GetString("messageDone");
                }
                if (AfterSaveAs != null)
                    AfterSaveAs(null, null);
                // The form closes only after the backup and its configuration have been written.
                if (FormModifyFamilies.Saving)
                {
                    FormModifyFamilies.Saving = false;
                    FormModifyFamilies form = this.FindForm() as FormModifyFamilies;
                    if (form != null)
                    {
                        form.Close();
                    }
                }
                // Starts a timer with the now-selected name, so the save buttons stay disabled for
                // the rest of the current timestamp.
                StartTimer();
            }
        }

        /// <summary>
        /// From configuration controller object gets navigation and sort filter saved configuration<br/>
        /// and saves those common to file selecetd or quick saved.
        /// </summary>
        /// <param name="p">Back up file name.</param>
        /// <param name="folder">Back up file folder.</param>
        private void SaveConfigControllerSelectedFilters(string p, string folder, bool saveConfigurations = false)
        {
            if (_configController != null)
            {
                string key = p;
                if (!string.IsNullOrEmpty(key))
                {
                    //COAD-8: make new configuration folder
                    string srcFolder = ApplicationData.GetFileName(ModifyGlobalConstants.Folder_CurrentMultiConfig);
                    // From here on the statics point at TopFolder\p\..., and the prefixed
                    // selected-parameters and grouping files are named after p.
                    ModifyGlobalConstants.Folder_CurrentMultiConfig = FormModifyFamilies.TopFolder + "\\" + key + "\\" + ModifyGlobalConstants.Folder_MultiConfig;
                    ModifyGlobalConstants.Folder_CurrentSortFilter = FormModifyFamilies.TopFolder + "\\" + key + "\\" + ModifyGlobalConstants.Folder_SortFilter;
                    _configController.SortFilterController.AppSubFolder = ModifyGlobalConstants.Folder_CurrentSortFilter;

                    if (Directory.Exists(srcFolder))
                    {
                        string destinationFolder = ApplicationData.GetFileName(ModifyGlobalConstants.Folder_CurrentMultiConfig);
                        //make directory, copy files
                        new Computer().FileSystem.CopyDirectory(srcFolder, destinationFolder);
                    }

                    // A temporary selected-parameters file is preferred over the current set's
                    // file when both exist.
                    string file = ApplicationData.GetFileName(ModifyGlobalConstants.File_SelectedParametersTMP);
                    string currentSetPath = ApplicationData.GetFileName(SB_CommonControlers.selectedParametersFileName);
                    string currentGroupingPath = ApplicationData.GetFileName(SB_CommonControlers.groupingFileName);
                    SB_CommonControlers.selectedParametersFileName = ModifyGlobalConstants._prefix_sp + key + ".xml";
                    SB_CommonControlers.groupingFileName = ModifyGlobalConstants._prefix_sg + key + ".xml";
                    string nextPath = ApplicationData.GetFileName(SB_CommonControlers.selectedParametersFileName);
                    string nextGroupingPath = ApplicationData.GetFileName(SB_CommonControlers.groupingFileName);
                    try
                    {
                        // File.Copy throws if the destination already exists. The catch then skips
                        // every remaining step in this try, but the temporary file is still
                        // deleted afterwards.
                        if(File.Exists(file))
                            File.Copy(file, nextPath);
                        else if(File.Exists(currentSetPath))
                            File.Copy(currentSetPath, nextPath);
                        if (File.Exists(currentGroupingPath))
                        {
                            File.Copy(currentGroupingPath, nextGroupingPath);
                            // When a grouping file was copied while the configuration combo shows
                            // the "please select" caption, the configuration name is deleted
                            // through the config controller.
                            if(_configController.ComboBoxSavedConfiguration.SelectedItem!=null && 
                                _configController.ComboBoxSavedConfiguration.
                                Text.Equals(Mui.Localization.GetString("globalCaptionPleaseSelectConfiguration")))
                            {
                                _configController.DeleteConfigurationName();
                            }
                        }
                        //Refill SortFilter with selected configurations.
                        if (File.Exists(file) || saveConfigurations)
                        {
                            if (_configController != null)
                            {
                                try
                                {
                                    var selectedRowView = _configController.ComboBoxSavedConfiguration.SelectedItem as DataRowView;
                                    if (selectedRowView != null)
                                    {
                                        string currentRow = selectedRowView[_configController.ComboBoxSavedConfiguration.DisplayMember].ToString();
                                        if (!_configController.ComboBoxSavedConfiguration.Text.Equals(Mui.Localization.GetString("globalCaptionPleaseSelectConfiguration")))
                                        {
                                            _configController.SaveClick();
                                        }
                                    }
                                }
                                catch { /*DO NOT LOG HERE*/}
                            }
                        }
                    }
                    catch { /*DO NOT LOG HERE*/ }
                    //Delete the temporary selected parameters file.
                    if (File.Exists(file))
                    {
                        // The temporary file is removed whether or not the copy succeeded.
                        InputOutputUtilities.DeleteFile(file);
                    }
                }
            }
        }

        /// <summary>
        /// The file name is the current timestamp plus ".xml" inside _jobDirectory, and the folder
        /// is created on first use. On a serialization error a message box is shown and null is
        /// returned, so callers skip their list updates. The name is returned without ".xml" so
        /// that it matches the dictionary keys.
        /// </summary>
        private SaveResultInformation SaveFamiliesBackUpFile(XMLInformation xmlInformation, Families familiesBackUp, bool saveWithChanges, string currentFileDate = "")
        {
            familiesBackUp.XmlInformation = xmlInformation;
            string filetName = CgTraderWeb.Functions.GetTimestampWithHoursAndMinutesS(DateTime.Now, true) + ".xml";
            string backUpPath = Path.Combine(_jobDirectory, filetName);
            if (!Directory.Exists(_jobDirectory))
                Directory.CreateDirectory(_jobDirectory);
            try
            {
                ApplicationData.SerializeXmlWithPath(familiesBackUp, backUpPath);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }
            return new SaveResultInformation()
            {
                fileName = filetName.Replace(".xml", ""),
                filePath = backUpPath,
                folder = FormModifyFamilies.OpendFileNameWithoutExtension,
                initialFolder = _jobDirectory,
                savedFamilies = familiesBackUp,
                previousFileName = currentFileDate,
                saveWithChanges = saveWithChanges
            };
        }

        /// <summary>
        /// Same steps as the overload above, but the result's saveWithChanges keeps its default of
        /// false; QuickSave and QuickSaveAs use this overload.
        /// </summary>
        private SaveResultInformation SaveFamiliesBackUpFile(XMLInformation xmlInformation, Families familiesBackUp, string currentFileDate = "")
        {
            familiesBackUp.XmlInformation = xmlInformation;
            string filetName = CgTraderWeb.Functions.GetTimestampWithHoursAndMinutesS(DateTime.Now, true) + ".xml";
            string backUpPath = Path.Combine(_jobDirectory, filetName);
            if (!Directory.Exists(_jobDirectory))
                Directory.CreateDirectory(_jobDirectory);
            try
            {
                ApplicationData.SerializeXmlWithPath(familiesBackUp, backUpPath);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }
            return new SaveResultInformation()
            {
                fileName = filetName.Replace(".xml", ""),
                filePath = backUpPath,
                folder = FormModifyFamilies.OpendFileNameWithoutExtension,
                initialFolder = _jobDirectory,
                savedFamilies = familiesBackUp,
                previousFileName = currentFileDate
            };
        }
        #endregion Background worker for save as

        /// <summary>
        /// Class for saving data and xml information for back up files.
        /// </summary>
        public class TableAndFamilies
        {
            /// <summary>
            /// Argument passed to both workers. families and xmlInformation are what gets
            /// serialized, saveWithChanges is passed through to the result, and currentFileDate
            /// names the backup being replaced, left empty for Save As.
            /// </summary>
            public DataTable dt;
            public List<oFamily> families;
            public XMLInformation xmlInformation;
            public bool saveWithChanges;
            public string currentFileDate = string.Empty;
            public TableAndFamilies()
            {
            }
            public TableAndFamilies(DataTable dt, List<oFamily> families, XMLInformation xmlInformation, bool saveWithChanges)
            {
                this.dt = dt;
                this.families = families;
                this.xmlInformation = xmlInformation;
                this.saveWithChanges = saveWithChanges;
            }
        }

        /// <summary>
        /// Returned by the workers and the quick saves. fileName is the dictionary and combo key,
        /// filePath its value, initialFolder the job folder used for deleting and moving, and
        /// previousFileName the replaced backup, which is empty for Save As. The second constructor
        /// leaves previousFileName null.
        /// </summary>
        public class SaveResultInformation
        {
            public string folder;
            public string initialFolder;
            public string filePath;
            public string fileName;
            public Families savedFamilies;
            public string previousFileName;
            public bool saveWithChanges;
            public SaveResultInformation()
            {
            }
            public SaveResultInformation(string folder, string initialFolder, string filePath, string fileName, Families savedFamilies, bool saveWithChanges)
            {
                this.folder = folder;
                this.initialFolder = initialFolder;
                this.filePath = filePath;
                this.fileName = fileName;
                this.savedFamilies = savedFamilies;
                this.saveWithChanges = saveWithChanges;
            }
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelControls;
        private System.Windows.Forms.Button buttonSave;
        /// <summary>
        /// The only designer control that is public; the others are reached through the properties
        /// above.
        /// </summary>
        public System.Windows.Forms.ComboBox comboBoxSaved;
        private System.Windows.Forms.Button buttonSaveAs;
        private System.Windows.Forms.GroupBox groupBoxXMLController;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.Button buttonShowEdit;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label labelShortDescription;
        private System.Windows.Forms.TextBox textBoxShortDescription;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is not assigned in InitializeComponent, so only the base dispose runs
            // here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out row 0 as combo box, Save As, Save, Delete and Show/Edit in columns 0 to 4. Row
        /// 1 spans all five columns and holds the label and a disabled text box that only displays
        /// the short description.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanelControls = new System.Windows.Forms.TableLayoutPanel();
            this.buttonSave = new System.Windows.Forms.Button();
            this.comboBoxSaved = new System.Windows.Forms.ComboBox();
            this.buttonSaveAs = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.buttonShowEdit = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.labelShortDescription = new System.Windows.Forms.Label();
            this.textBoxShortDescription = new System.Windows.Forms.TextBox();
            this.groupBoxXMLController = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelControls.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBoxXMLController.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelControls
            // 
            this.tableLayoutPanelControls.AutoSize = true;
            this.tableLayoutPanelControls.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelControls.ColumnCount = 5;
            this.tableLayoutPanelControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelControls.Controls.Add(this.buttonSave, 2, 0);
            this.tableLayoutPanelControls.Controls.Add(this.comboBoxSaved, 0, 0);
            this.tableLayoutPanelControls.Controls.Add(this.buttonSaveAs, 1, 0);
            this.tableLayoutPanelControls.Controls.Add(this.buttonDelete, 3, 0);
            this.tableLayoutPanelControls.Controls.Add(this.buttonShowEdit, 4, 0);
            this.tableLayoutPanelControls.Controls.Add(this.tableLayoutPanel1, 0, 1);
            this.tableLayoutPanelControls.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelControls.Location = new System.Drawing.Point(3, 13);
            this.tableLayoutPanelControls.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelControls.Name = "tableLayoutPanelControls";
            this.tableLayoutPanelControls.RowCount = 2;
            this.tableLayoutPanelControls.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelControls.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelControls.Size = new System.Drawing.Size(567, 61);
            this.tableLayoutPanelControls.TabIndex = 0;
            // 
            // buttonSave
            // 
            this.buttonSave.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonSave.AutoSize = true;
            this.buttonSave.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonSave.Location = new System.Drawing.Point(266, 3);
            this.buttonSave.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(80, 23);
            this.buttonSave.TabIndex = 2;
            this.buttonSave.Text = "Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // comboBoxSaved
            // 
            this.comboBoxSaved.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSaved.FormattingEnabled = true;
            this.comboBoxSaved.Location = new System.Drawing.Point(3, 3);
            this.comboBoxSaved.Name = "comboBoxSaved";
            this.comboBoxSaved.Size = new System.Drawing.Size(171, 21);
            this.comboBoxSaved.TabIndex = 0;
            this.comboBoxSaved.SelectedIndexChanged += new System.EventHandler(this.comboBoxSaved_SelectedIndexChanged);
            // 
            // buttonSaveAs
            // 
            this.buttonSaveAs.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonSaveAs.AutoSize = true;
            this.buttonSaveAs.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonSaveAs.Location = new System.Drawing.Point(180, 3);
            this.buttonSaveAs.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonSaveAs.Name = "buttonSaveAs";
            this.buttonSaveAs.Size = new System.Drawing.Size(80, 23);
            this.buttonSaveAs.TabIndex = 1;
            this.buttonSaveAs.Text = "Save As";
            this.buttonSaveAs.UseVisualStyleBackColor = true;
            this.buttonSaveAs.Click += new System.EventHandler(this.buttonSaveAs_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonDelete.AutoSize = true;
            this.buttonDelete.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonDelete.Location = new System.Drawing.Point(352, 3);
            this.buttonDelete.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(80, 23);
            this.buttonDelete.TabIndex = 3;
            this.buttonDelete.Text = "Delete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonShowEdit
            // 
            this.buttonShowEdit.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonShowEdit.AutoSize = true;
            this.buttonShowEdit.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonShowEdit.Location = new System.Drawing.Point(438, 3);
            this.buttonShowEdit.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonShowEdit.Name = "buttonShowEdit";
            this.buttonShowEdit.Size = new System.Drawing.Size(123, 23);
            this.buttonShowEdit.TabIndex = 4;
            this.buttonShowEdit.Text = "Show/Edit Description";
            this.buttonShowEdit.UseVisualStyleBackColor = true;
            this.buttonShowEdit.Click += new System.EventHandler(this.buttonShowEdit_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanelControls.SetColumnSpan(this.tableLayoutPanel1, 5);
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.labelShortDescription, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.textBoxShortDescription, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 32);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(561, 26);
            this.tableLayoutPanel1.TabIndex = 5;
            // 
            // labelShortDescription
            // 
            this.labelShortDescription.AutoSize = true;
            this.labelShortDescription.Location = new System.Drawing.Point(3, 8);
            this.labelShortDescription.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.labelShortDescription.Name = "labelShortDescription";
            this.labelShortDescription.Size = new System.Drawing.Size(88, 13);
            this.labelShortDescription.TabIndex = 0;
            this.labelShortDescription.Text = "Short Description";
            // 
            // textBoxShortDescription
            // 
            this.textBoxShortDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxShortDescription.Enabled = false;
            this.textBoxShortDescription.Location = new System.Drawing.Point(97, 3);
            this.textBoxShortDescription.Name = "textBoxShortDescription";
            this.textBoxShortDescription.Size = new System.Drawing.Size(461, 20);
            this.textBoxShortDescription.TabIndex = 1;
            // 
            // groupBoxXMLController
            // 
            this.groupBoxXMLController.AutoSize = true;
            this.groupBoxXMLController.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBoxXMLController.Controls.Add(this.tableLayoutPanelControls);
            this.groupBoxXMLController.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxXMLController.Location = new System.Drawing.Point(0, 0);
            this.groupBoxXMLController.Name = "groupBoxXMLController";
            this.groupBoxXMLController.Padding = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.groupBoxXMLController.Size = new System.Drawing.Size(573, 77);
            this.groupBoxXMLController.TabIndex = 1;
            this.groupBoxXMLController.TabStop = false;
            this.groupBoxXMLController.Text = "XML Modification";
            // 
            // XMLController
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.groupBoxXMLController);
            this.Name = "XMLController";
            this.Size = new System.Drawing.Size(573, 77);
            this.tableLayoutPanelControls.ResumeLayout(false);
            this.tableLayoutPanelControls.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.groupBoxXMLController.ResumeLayout(false);
            this.groupBoxXMLController.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
