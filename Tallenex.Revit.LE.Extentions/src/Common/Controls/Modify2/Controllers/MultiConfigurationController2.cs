/*
 * Builds and runs the saved-configuration toolbar of an element browser: a drop-down of named
 * configurations with Save As, Save, Rename and Delete buttons, placed into the browser's
 * "tableLayoutPanel1". Each configuration is a pair of XML files, one named with FilePrefix and
 * one with FilePrefixGroup. The pair lives in a folder named after the single category shown, or
 * after _multiCategoryName when several categories are shown. Saving copies the browser's working
 * parameter and grouping files into that pair, and picking a configuration copies the pair back
 * over the working files and then asks the hosting form to refresh. InitController must run first;
 * GetSavedConfigurations records _folder, which the open and UID calls later read, and the
 * IsLoaded flag is cleared around selection changes made by code so that those changes do not
 * reopen a configuration.
 */
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Common.Interfaces;
using Tallenex.Revit.LE.Extentions.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2;


namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// Initialize the controler for multi configuration
    /// </summary>
    public class MultiConfigurationController2
    {
        #region Variables
        /// <summary>
        /// Gates comboBoxSavedConfiguration_SelectedIndexChanged, GetActiveConfigurationName and
        /// GetActiveConfigurationUID. It stays false until RefreshControls has built and filled the
        /// controls, and code clears it around selection changes that must not copy configuration
        /// files back.
        /// </summary>
        public bool IsLoaded = false;
        /// <summary>
        /// Optional. When set, its grid sort and filter state is saved, renamed and deleted
        /// together with each configuration. While its FromSelection flag is true, SetSortFilter
        /// leaves the grid alone; saving or opening a configuration clears the flag.
        /// </summary>
        public SortFilterController2 SortFilterController;
        /// <summary>
        /// Relative name of the browser's working parameter file, taken from the browser's
        /// controller in InitController and resolved through ApplicationData.GetFileName whenever
        /// it is copied.
        /// </summary>
        protected string _selectedParametersFileName;
        /// <summary>
        /// Relative name of the working grouping file. Its ConfigurationName and UID are written
        /// just before it is copied into a saved configuration.
        /// </summary>
        protected string _groupingFileName;
        /// <summary>
        /// Last state read from the working grouping file. Its ConfigurationName decides which
        /// drop-down row SetSavedConfigurationItem selects, so it is read again after every save or
        /// rename.
        /// </summary>
        public ElementFilterSelected _elementFilterSelected;
        protected ElementBrowserModify2 _elementBrowser;
        private ExternalCommandData _commandData;
        private Document _document;
        private FormShowData formShowData;
        private TableLayoutPanel _tableLayoutPanelTopControls;
        protected TableLayoutPanel _tableLayoutPanelConfigurationControls;
        protected ComboBox _comboBoxSavedConfiguration;
        protected Button _buttonSaveAs;
        protected Button _buttonSave;
        protected Button _buttonRename;
        protected Button _buttonDelete;
        /// <summary>
        /// Relative folder (root plus category folder, e.g. "MC\Doors") stored by the last
        /// GetSavedConfigurations call made without a category. CopyConfigurationFiles(string),
        /// SetConfigurationUID and GetActiveConfigurationUID read it, so they depend on that call
        /// having run.
        /// </summary>
        protected string _folder;
        /// <summary>
        /// Holds the one category name when one category is shown, _multiCategoryName when several
        /// are shown, and stays unset when none are shown. It keys the saved sort/filter state and
        /// decides how CloseDataRefresh selects elements in Revit.
        /// </summary>
        protected string singleCategory;

        /// <summary>
        /// Prefix of a configuration's parameter file: "Walls" is stored as "sp_Walls.xml".
        /// GetSavedConfigurations also uses it to pick which files in the folder become drop-down
        /// rows.
        /// </summary>
        public string FilePrefix = "sp_";
        /// <summary>
        /// Prefix of a configuration's grouping file: "Walls" is stored as "sg_Walls.xml" next to
        /// "sp_Walls.xml".
        /// </summary>
        public string FilePrefixGroup = "sg_";
        /// <summary>
        /// Folder name used in place of a category when the browser shows more than one category.
        /// CloseDataRefresh compares singleCategory against it.
        /// </summary>
        public string _multiCategoryName = "_MultiCategoryConfig";
        /// <summary>
        /// Root folder of all configurations. The constructor replaces this default.
        /// </summary>
        protected string _multiConfigurationFolder = "MC";
        protected string panelTableLayoutControlName = "tlpPanel";
        /// <summary>
        /// a list of all elements of all select categories
        /// </summary>
        public List<ElementInfoCS> AllElements;
        /// <summary>
        /// the select elements of the multi config controller
        /// </summary>
        public HashSet<ElementInfoCS> SelectedElements;

        /// <summary>
        /// Called at the end of every RefreshControls with the current _tableLayoutPanelTopControls
        /// so a host can add its own controls. It also runs when the panel could not be built, and
        /// any exception it throws is swallowed.
        /// </summary>
        public Action<TableLayoutPanel> _refreshControls;
        #endregion
        #region Constructors

        /// <summary>
        /// Only stores the configuration root. Nothing is usable until InitController supplies the
        /// browser.
        /// </summary>
        public MultiConfigurationController2(string ConfigurationFolder)
        {
            _multiConfigurationFolder = ConfigurationFolder;
        }
        #endregion
        #region Methods
        #region Init 
        /// <summary>
        /// Init the config panel and the other controls.
        /// </summary>
        public virtual void InitController(ref ElementBrowserModify2 elementBrowser, bool full = true)
        {
            // Links the browser and this controller both ways; the browser reaches back through
            // FormMultiConfigurationController.
            _elementBrowser = elementBrowser;
            _elementBrowser.FormMultiConfigurationController = this;
            // All remaining work needs the browser's controller to be an
            // ElementInfoControlerModify2. With any other controller, the method only links the
            // two objects.
            ElementInfoControlerModify2 elementInfoContoler = _elementBrowser.controler as ElementInfoControlerModify2;
            if (elementInfoContoler != null)
            {
                _groupingFileName = elementInfoContoler.groupingFileName;
                _selectedParametersFileName = elementInfoContoler.selectedParametersFileName;
                _commandData = _elementBrowser.commandData;
                _document = _elementBrowser.commandData.Application.ActiveUIDocument.Document;
                // Loads the working grouping file so the drop-down can later select the
                // configuration it names.
                _elementFilterSelected = ApplicationData.DeserializeXml(typeof(ElementFilterSelected), _groupingFileName)
                    as ElementFilterSelected;
                // Same rule as GetFiles and GetSavedConfigurations: one category gives its own
                // name, several give _multiCategoryName, and none leaves singleCategory unchanged.
                var listC = _elementBrowser.GetAllElementsCategoriesNames();
                if (listC.Count == 1)
                {
                    singleCategory = listC[0];
                }
                else if (listC.Count > 1)
                {
                    singleCategory = this._multiCategoryName;
                }
                // A full init builds the controls. A partial init only refills the list and button
                // states, so it needs controls that an earlier full init already built.
                if (full)
                {
                    this.RefreshControls();
                    if (SortFilterController != null)
                    {
                        // Routes the grid's row-filter event to the sort/filter controller.
                        elementBrowser.bidBrowser.SetRowFilterEvent += new BidBrowserModify2.ListOfObjectsEventHandler(SortFilterController.SetRowFilter);
                        // When the browser was opened from a selection, moves the drop-down to the
                        // first, placeholder row so no saved configuration shows as active.
                        // Failures, such as an empty list, are ignored.
                        if (this.SortFilterController.FromSelection)
                        {
                            try
                            {
                                _comboBoxSavedConfiguration.SelectedIndex = 0;
                            }
                            catch { }
                        }
                    }
                }
                else
                {
                    // Partial path: refills the drop-down and button states without rebuilding any
                    // control.
                    SetSavedConfiguration();
                    SetConfigurationControls();
                }
            }
        }
        /// <summary>
        /// Refresh the configuration panel
        /// </summary>
        public virtual void RefreshControls()
        {
            try
            {
                // The controls are built only if the browser has a "tableLayoutPanel1". Otherwise
                // nothing is built, IsLoaded keeps its value, and only _refreshControls runs.
                TableLayoutPanel tlp = _elementBrowser.GetControlByName("tableLayoutPanel1") as TableLayoutPanel;
                if (tlp != null)
                {
                    tlp.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
                    tlp.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
                    // Hides the browser's pnDynamicSection123 panel while this toolbar is in use.
                    this._elementBrowser.pnDynamicSection123.Visible = false;
                    // Every call creates a new set of toolbar controls and adds it to cell 0,0 of
                    // tlp.
                    this._tableLayoutPanelConfigurationControls = new System.Windows.Forms.TableLayoutPanel();
                    this._tableLayoutPanelConfigurationControls.Name = panelTableLayoutControlName;
                    this._tableLayoutPanelTopControls = new System.Windows.Forms.TableLayoutPanel();
                    this._comboBoxSavedConfiguration = new System.Windows.Forms.ComboBox();
                    // Layout stays suspended until all children are added; the matching
                    // ResumeLayout and PerformLayout calls come after the panels are filled.
                    this._tableLayoutPanelTopControls.SuspendLayout();
                    this._tableLayoutPanelConfigurationControls.SuspendLayout();

                    //SaveAsConfiguration
                    this._comboBoxSavedConfiguration.Dock = System.Windows.Forms.DockStyle.Fill;
                    this._comboBoxSavedConfiguration.FormattingEnabled = true;
                    this._comboBoxSavedConfiguration.Location = new System.Drawing.Point(0, 0);
                    this._comboBoxSavedConfiguration.Name = "comboBoxSavedConfiguration";
                    this._comboBoxSavedConfiguration.Size = new System.Drawing.Size(300, 23);
                    this._comboBoxSavedConfiguration.TabIndex = 0;
                    this._comboBoxSavedConfiguration.Anchor = System.Windows.Forms.AnchorStyles.Bottom |
                                                              System.Windows.Forms.AnchorStyles.Left;
                    // DropDownList lets the user choose only listed rows, so the combo's Text is
                    // always a Files value. DeleteClick relies on this when it uses Text as the
                    // configuration name.
                    this._comboBoxSavedConfiguration.DropDownStyle = ComboBoxStyle.DropDownList;
                    // Picking a row copies that configuration over the working files, but only
                    // while IsLoaded is true.
                    this._comboBoxSavedConfiguration.SelectedIndexChanged += comboBoxSavedConfiguration_SelectedIndexChanged;

            
                    //buttonSaveAs
                    this._buttonSaveAs = new System.Windows.Forms.Button();
                    // The four buttons share one setup: auto-size with a 64x23 minimum, so
                    // localized captions widen them but they never shrink below that size.
                    this._buttonSaveAs.Dock = System.Windows.Forms.DockStyle.Fill;
                    this._buttonSaveAs.Location = new System.Drawing.Point(0, 0);
                    this._buttonSaveAs.Name = "_buttonSaveAs";
                    this._buttonSaveAs.Size = new System.Drawing.Size(64, 23);
                    this._buttonSaveAs.MinimumSize = new System.Drawing.Size(64, 23);
                    this._buttonSaveAs.TabIndex = 0;
                    // Captions come from Localization. SaveFileAs and RenameClick reuse these
                    // texts as dialog titles.
                    this._buttonSaveAs.Text = Localization.GetString("globalCaptionSaveAs");
                    this._buttonSaveAs.UseVisualStyleBackColor = true;
                    this._buttonSaveAs.AutoSize = true;
                    this._buttonSaveAs.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    this._buttonSaveAs.Click += buttonSaveAs_Click;
                    //buttonSave
                    this._buttonSave = new System.Windows.Forms.Button();
                    this._buttonSave.Dock = System.Windows.Forms.DockStyle.Fill;
                    this._buttonSave.Location = new System.Drawing.Point(0, 0);
                    this._buttonSave.Name = "_buttonSave";
                    this._buttonSave.Size = new System.Drawing.Size(64, 23);
                    this._buttonSave.MinimumSize = new System.Drawing.Size(64, 23);
                    this._buttonSave.TabIndex = 0;
                    this._buttonSave.Text = Localization.GetString("globalCaptionSave");
                    this._buttonSave.UseVisualStyleBackColor = true;
                    this._buttonSave.AutoSize = true;
                    this._buttonSave.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    this._buttonSave.Click += buttonSave_Click;
                    //buttonRename
                    this._buttonRename = new System.Windows.Forms.Button();
                    this._buttonRename.Dock = System.Windows.Forms.DockStyle.Fill;
                    this._buttonRename.Location = new System.Drawing.Point(0, 0);
                    this._buttonRename.Name = "_buttonRename";
                    this._buttonRename.Size = new System.Drawing.Size(64, 23);
                    this._buttonRename.MinimumSize = new System.Drawing.Size(64, 23);
                    this._buttonRename.TabIndex = 0;
                    this._buttonRename.Text = Localization.GetString("globalCaptionRename");
                    this._buttonRename.UseVisualStyleBackColor = true;
                    this._buttonRename.AutoSize = true;
                    this._buttonRename.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    this._buttonRename.Click += buttonRename_Click;
                    //buttonDelete
                    this._buttonDelete = new System.Windows.Forms.Button();
                    this._buttonDelete.Dock = System.Windows.Forms.DockStyle.Fill;
                    this._buttonDelete.Location = new System.Drawing.Point(0, 0);
                    this._buttonDelete.Name = "_buttonDelete";
                    this._buttonDelete.Size = new System.Drawing.Size(64, 23);
                    this._buttonDelete.MinimumSize = new System.Drawing.Size(64, 23);
                    this._buttonDelete.TabIndex = 0;
                    this._buttonDelete.Text = Localization.GetString("globalCaptionDelete");
                    this._buttonDelete.UseVisualStyleBackColor = true;
                    this._buttonDelete.AutoSize = true;
                    this._buttonDelete.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    this._buttonDelete.Click += buttonDelete_Click;
                    //tableLayoutControls
                    this._tableLayoutPanelConfigurationControls.AutoSize = true;
                    this._tableLayoutPanelConfigurationControls.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    // Five auto-sized columns hold, in order, the drop-down, Save As, Save, Rename
                    // and Delete.
                    this._tableLayoutPanelConfigurationControls.ColumnCount = 5;
                    this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    this._tableLayoutPanelConfigurationControls.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
                    this._tableLayoutPanelConfigurationControls.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
                    this._tableLayoutPanelConfigurationControls.Controls.Add(this._comboBoxSavedConfiguration, 0, 0);
                    this._tableLayoutPanelConfigurationControls.Controls.Add(this._buttonSaveAs, 1, 0);
                    this._tableLayoutPanelConfigurationControls.Controls.Add(this._buttonSave, 2, 0);
                    this._tableLayoutPanelConfigurationControls.Controls.Add(this._buttonRename, 3, 0);
                    this._tableLayoutPanelConfigurationControls.Controls.Add(this._buttonDelete, 4, 0);
                    //tableLayoutTopControls
                    this._tableLayoutPanelTopControls.AutoSize = true;
                    this._tableLayoutPanelTopControls.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    // Six auto-sized columns: the configuration panel goes in column 0, the
                    // optional dynamic-section checkbox in 2, and the row-count label and value in
                    // 3 and 4. Columns 1 and 5 stay empty.
                    this._tableLayoutPanelTopControls.ColumnCount = 6;
                    this._tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    this._tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    this._tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    this._tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    this._tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    this._tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    this._tableLayoutPanelTopControls.Controls.Add(this._tableLayoutPanelConfigurationControls, 0, 0);
                    // Takes the browser's existing checkbox, if one exists, and re-parents it into
                    // this toolbar.
                    Control box = _elementBrowser.GetControlByName("checkBoxDynamicSectionBox");
                    if (box != null)
                    {
                        box.Dock = DockStyle.Fill;
                        _tableLayoutPanelTopControls.Controls.Add(box, 2, 0);
                    }
                    // Adding the row-count labels to this panel moves them out of their previous
                    // container, as WinForms allows a control only one parent.
                    _elementBrowser.labelNumberOfRows.Dock = DockStyle.Fill;
                    _elementBrowser.labelNumberOfRowsValue.Dock = DockStyle.Fill;
                    _tableLayoutPanelTopControls.Controls.Add(_elementBrowser.labelNumberOfRows, 3, 0);
                    _tableLayoutPanelTopControls.Controls.Add(_elementBrowser.labelNumberOfRowsValue, 4, 0);

                    this._tableLayoutPanelTopControls.Location = new System.Drawing.Point(0, 0);
                    this._tableLayoutPanelTopControls.Name = "tableLayoutPanelTopControls";
                    this._tableLayoutPanelTopControls.RowCount = 1;
                    this._tableLayoutPanelTopControls.RowStyles.Add(new System.Windows.Forms.RowStyle());
                    this._tableLayoutPanelTopControls.Size = new System.Drawing.Size(608, 29);
                    this._tableLayoutPanelTopControls.TabIndex = 0;
                    // The whole toolbar occupies cell 0,0 of the browser's layout panel.
                    tlp.Controls.Add(this._tableLayoutPanelTopControls, 0, 0);
                    this._tableLayoutPanelConfigurationControls.ResumeLayout(false);
                    this._tableLayoutPanelConfigurationControls.PerformLayout();
                    this._tableLayoutPanelTopControls.ResumeLayout(false);
                    this._tableLayoutPanelTopControls.PerformLayout();
                    // The list and button states are filled only after the controls exist.
                    // IsLoaded is set last, so selection changes made while filling do not open a
                    // configuration.
                    SetSavedConfiguration();
                    SetConfigurationControls();
                    IsLoaded = true;
                }
            }
            catch (Exception e)
            {
                // Errors are logged, not thrown, so a failed build leaves the browser usable
                // without the toolbar.
                DebugUtilities.WriteLine(" RefreshControls()  ", e);
            }
            try
            {
                // Runs even after a failed build, so the host may receive a null or earlier panel.
                if (_refreshControls != null)
                {
                    _refreshControls.Invoke(_tableLayoutPanelTopControls);
                }
            }
            catch { }
        }
        /// <summary>
        /// Set the avaible saved configuration of the corresponding category
        /// </summary>
        /// <param name="comboBox"></param>
        /// <param name="category">the Revit category for with configuration are avaible </param>
        public void SetSavedConfiguration(ComboBox comboBox = null, Category category = null)
        {
            try
            {
                // Fills the given combo box, or the controller's own when none is given. Only the
                // controller's own box is then set to the active configuration.
                ComboBox box = _comboBoxSavedConfiguration;
                if (comboBox != null)
                {
                    box = comboBox;
                }
                // DataSource must be cleared before Items.Clear, because a data-bound ComboBox
                // refuses direct changes to its Items.
                box.DataSource = null;
                box.Items.Clear();
                // Without a category, the browser's categories choose the folder, and _folder is
                // recorded as a side effect.
                DataTable configs = GetSavedConfigurations(FilePrefix, category);
                // A null table, returned when no category folder applies or on error, leaves the
                // box empty.
                if (configs != null)
                {
                    box.DataSource = configs.DefaultView;
                    // Rows show the Files column. SelectedValue returns the Value column, which is
                    // the bare configuration name and is DBNull on the placeholder row.
                    box.DisplayMember = "Files";
                    box.ValueMember = "Value";
                }
                // Selecting the active row with IsLoaded cleared keeps the selection handler from
                // copying that configuration back over the working files. The previous flag value
                // is then restored.
                if (comboBox == null)
                {
                    bool wasLoaded = IsLoaded;
                    IsLoaded = false;
                    this.SetSavedConfigurationItem();
                    IsLoaded = wasLoaded;
                }

            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" SetSavedConfiguration()  ", e);
            }
        }
        /// <summary>
        /// Set the corresponding configuration in the comboBox
        /// </summary>
        /// <param name="lockEvent">lock the comboBoxSavedConfiguration_SelectedIndexChanged callback </param>
        private void SetSavedConfigurationItem(bool lockEvent = false)
        {
            // With lockEvent, IsLoaded is forced false during the loop and true afterwards,
            // whatever its earlier value. Without it, the caller must manage the flag.
            if (lockEvent)
            {
                IsLoaded = false;
            }
            // Selects the first row whose display text equals the ConfigurationName in the working
            // grouping file. When no row matches, the current selection stays.
            for (int i = 0; i < _comboBoxSavedConfiguration.Items.Count; i++)
            {
                var row = _comboBoxSavedConfiguration.Items[i] as DataRowView;
                if (row[_comboBoxSavedConfiguration.DisplayMember].ToString() == _elementFilterSelected.ConfigurationName)
                {
                    _comboBoxSavedConfiguration.SelectedIndex = i;
                    break;
                }
            }
            if (lockEvent)
            {
                IsLoaded = true;
            }
        }
        /// <summary>
        /// Get the list of saved elements parameters
        /// </summary>
        public DataTable GetSavedConfigurations(string filePrefix, Category category = null)
        {
            try
            {
                string folder = null;
                List<string> categories = null;
                // An explicit category names the folder directly and leaves _folder untouched.
                // Without one, the folder follows the one-or-many category rule.
                if (category != null)
                {
                    folder = category.Name;
                }
                else
                {
                    categories = _elementBrowser.GetAllElementsCategoriesNames();
                    if (categories.Count == 1)
                    {
                        folder = categories[0];
                    }
                    else if (categories.Count > 1)
                    {
                        folder = _multiCategoryName;
                    }
                }
                // With no categories shown there is no folder, so no table is built.
                if (folder == null)
                {
                    return null;
                }
                // For example, root "MC" and category "Doors" give "MC\Doors", which
                // ApplicationData then resolves to a full path.
                string configurationFolder = System.IO.Path.Combine(_multiConfigurationFolder, folder);
                if (category == null)
                {
                    _folder = configurationFolder;
                }
                string fullPathFolder = ApplicationData.GetFileName(configurationFolder, ApplicationData.FileExistsAction.None);
                string[] files = null;
                try
                {
                    // A missing or unreadable folder leaves files null, so the table still gets
                    // the placeholder and default rows.
                    files = Directory.GetFiles(fullPathFolder);
                }
                catch { }
                // FullPath is the file on disk, Files the display text, Value the configuration
                // name used for file lookups, and IsDefault marks built-in configurations.
                DataTable retval = new DataTable();
                retval.Columns.Add("FullPath");
                retval.Columns.Add("Files");
                retval.Columns.Add("Value");
                retval.Columns.Add("IsDefault", typeof(bool));
                string configName = Localization.GetString("globalCaptionPleaseSelectConfiguration");
                // The placeholder row always sits at index 0 with null FullPath and Value. Several
                // methods treat index 0 or a DBNull Value as "nothing selected".
                retval.Rows.Add(null, configName, null);
                if (_elementBrowser != null)
                {
                    var elementInfoControler = _elementBrowser.controler as ElementInfoControlerModify2;
                    if (elementInfoControler != null && elementInfoControler.DefaultConfiguration != null)
                    {
                        // The browser controller's default configurations are appended right after
                        // the placeholder and before the saved files.
                        elementInfoControler.DefaultConfiguration.AddDefaultConfigurations(ref retval);
                    }
                }
                if (files == null || files.Length == 0)
                {
                    // The placeholder row makes Rows.Count at least 1 here, so the table is
                    // returned even when the folder holds no files.
                    if (retval.Rows.Count < 1)
                    {
                        return null;
                    }
                }
                if (files != null)
                    foreach (string file in files)
                    {

                        try
                        {
                            string f = Path.GetFileName(file);
                            // Only files starting with the prefix become rows; the comparison is
                            // case-sensitive. Names shorter than the prefix make Substring throw,
                            // and the catch skips them.
                            if (f.Substring(0, filePrefix.Length) == filePrefix)
                            {
                                // "sp_Walls.xml" becomes "Walls". The matching "sg_Walls.xml"
                                // fails the prefix test, so each configuration is listed once.
                                var f2 = Path.GetFileNameWithoutExtension(f).Substring(filePrefix.Length);
                                retval.Rows.Add(file, f2, f2);
                            }
                        }
                        catch { }
                    }
                System.GC.Collect();
                return retval;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetSavedConfigurations(string filePrefix)  ", e);
            }
            // Reached only after a logged exception, so callers see null exactly as when no folder
            // applies.
            return null;
        }
        /// <summary>
        /// Set activation state of delete, rename and save configurations buttons
        /// </summary>
        public void SetConfigurationControls()
        {
            try
            {
                var categories = this._elementBrowser.GetAllElementsCategoriesNames();

                // Enables the configuration panel when exactly one category is shown. This method
                // never disables it.
                if (categories.Count == 1)
                {
                    this._tableLayoutPanelConfigurationControls.Enabled = true;
                }

                // Rows without a Value, such as the placeholder, disable Delete, Rename and Save;
                // named rows enable them. Save As is never disabled here. A null selection changes
                // nothing.
                var drv = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (drv != null)
                {
                    if (drv["Value"] is DBNull)
                    {
                        _buttonDelete.Enabled = false;
                        _buttonRename.Enabled = false;
                        _buttonSave.Enabled = false;
                    }
                    else
                    {
                        _buttonDelete.Enabled = true;
                        _buttonRename.Enabled = true;
                        _buttonSave.Enabled = true;
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" SetConfigurationControls()  ", e);
            }
        }
        #endregion
        #region CallBack elements

        /// <summary>
        /// CallBack 
        /// Save element parameters as a configuration
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miSave_Click(object sender, EventArgs e)
        {
            // Menu callback that runs the same Save As flow as the button.
            SaveFileAs();
        }
        /// <summary>
        /// save the current configuration as a new configuration
        /// </summary>
        public virtual void SaveFileAs()
        {
            string configurationName = null;
            // Asks for a name, pre-filled with the currently selected configuration name when
            // there is one.
            FormGetValue formSaveAs = new FormGetValue(_buttonSaveAs.Text, typeof(string), Localization.GetString("messageEnterConfigurationName"));

            SetSelectedValue(ref formSaveAs);

            if (formSaveAs.ShowDialog() == DialogResult.OK)
            {
                configurationName = formSaveAs.ReturnValue;
            }

            // A cancelled dialog or an empty name leaves the configuration files and the drop-down
            // untouched.
            if (!string.IsNullOrEmpty(configurationName))
            {
                string dispSavedListFileFullName = null;
                string dispGroupingFullFileName = null;
                // Target paths are in the current category folder, e.g. name "A" for category
                // "Doors" gives MC\Doors\sp_A.xml and MC\Doors\sg_A.xml.
                GetFiles(configurationName, out dispSavedListFileFullName, out dispGroupingFullFileName);


                // Only the parameter file is checked. An existing name is reported and nothing is
                // written.
                if (File.Exists(dispSavedListFileFullName))
                {
                    string[] s = new string[] { configurationName };
                    Utilities.Utilities.ShowText(Localization.GetString("messageConfiguration001", s));
                    return;
                }
                string selectedParametersFullFileName = ApplicationData.GetFileName(
                                                        _selectedParametersFileName,
                                                        ApplicationData.FileExistsAction.None);
                string groupingFullFileName = ApplicationData.GetFileName(
                     this._groupingFileName,
                     ApplicationData.FileExistsAction.None);
                // The new name and a fresh GUID are written into the working grouping file before
                // it is copied. The saved copy and the working file then both carry them, which
                // SetSavedConfigurationItem and the UID getters rely on.
                ElementFilterSelected.SetConfigurationName(groupingFullFileName, configurationName);
                ElementFilterSelected.SetConfigurationUID(groupingFullFileName, Guid.NewGuid().ToString());
                InputOutputUtilities.CopyFile(selectedParametersFullFileName, dispSavedListFileFullName);
                InputOutputUtilities.CopyFile(groupingFullFileName, dispGroupingFullFileName);
                //Data Grid Sorting and filtering state
                SerializeSortFilterController(configurationName);
                if (SortFilterController != null)
                {
                    SortFilterController.FromSelection = false;
                }
                // Kept false while the new row is added and selected, so the selection handler
                // does not copy the just-saved files straight back.
                IsLoaded = false;
                AddRow(dispSavedListFileFullName, configurationName);

                // Reloaded so ConfigurationName holds the new name, which lets
                // SetSavedConfigurationItem find the row just added.
                _elementFilterSelected = ApplicationData.DeserializeXml(typeof(ElementFilterSelected),
                                       _groupingFileName)
                                       as ElementFilterSelected;

                SetSavedConfigurationItem();
                this.SetConfigurationControls();
                IsLoaded = true;
            }
        }
        /// <summary>
        /// Uses the selected Value as the dialog's default text. The placeholder's DBNull Value
        /// gives an empty string, so no default is set.
        /// </summary>
        protected void SetSelectedValue(ref FormGetValue form)
        {
            var s = this.GetSelectedValue();
            if (!string.IsNullOrEmpty(s))
            {
                form.SetDefaultValueString(s);
            }
        }
        /// <summary>
        /// Returns the selected Value as text, or null after logging when SelectedValue is null.
        /// </summary>
        protected string GetSelectedValue()
        {
            try
            {
                return _comboBoxSavedConfiguration.SelectedValue.ToString();
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }
        /// <summary>
        /// add a row in the combobox
        /// </summary>
        /// <param name="name"></param>
        private void AddRow(string FullPath, string name)
        {
            // Appends to the DataTable behind the combo's DataView, so the new row appears without
            // rebinding. Its IsDefault stays empty.
            try
            {
                DataView data = this._comboBoxSavedConfiguration.DataSource as DataView;
                DataTable tab = data.Table;
                DataRow row = tab.NewRow();
                row["FullPath"] = FullPath;
                row["Files"] = name;
                row["Value"] = name;
                tab.Rows.Add(row);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
        }
        /// <summary>
        /// get the full path of the conf files
        /// </summary>
        /// <param name="configurationName"></param>
        /// <param name="dspFFN"></param>
        /// <param name="dsgFFN"></param>
        protected void GetFiles(string configurationName, out string dspFFN, out string dsgFFN)
        {
            // Both outputs stay null when no category is shown or a step throws; callers pass them
            // on to File.Exists, DeleteFile or CopyFile.
            dspFFN = null;
            dsgFFN = null;
            try
            {
                string folder = null;
                List<string> categories = _elementBrowser.GetAllElementsCategoriesNames();
                if (categories.Count == 1)
                {
                    folder = categories[0];
                }
                else if (categories.Count > 1)
                {
                    folder = this._multiCategoryName;
                }
                if (folder == null)
                {
                    return;
                }
                // Derives the folder from the browser's current categories rather than from the
                // _folder field. This local variable shadows the field, which stays unchanged.
                string _folder = Path.Combine(_multiConfigurationFolder, folder);
                // Name "A" yields "sp_A.xml" and "sg_A.xml", the same naming
                // GetSavedConfigurations strips when listing.
                string dspFile = Path.Combine(_folder, this.FilePrefix + configurationName + ".xml");
                string dsgFile = Path.Combine(_folder, this.FilePrefixGroup + configurationName + ".xml");
                dspFFN = ApplicationData.GetFileName(
                                                       dspFile,
                                                       ApplicationData.FileExistsAction.None);
                dsgFFN = ApplicationData.GetFileName(
                   dsgFile,
                   ApplicationData.FileExistsAction.None);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetFiles(string configurationName, out string dspFFN, out string dsgFFN)  ", ex);
            }
        }
        /// <summary>
        /// CallBack delete from a grid view the select configurations
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miDeleteSelectedConfigurations_Click(object sender, EventArgs e)
        {
            try
            {
                // Works only on an open formShowData grid and does nothing otherwise.
                if (this.formShowData != null)
                {
                    HashSet<int> indexToRemove = new HashSet<int>();
                    DataGridView dataGrid = formShowData.dataGrid;
                    // Each selected cell deletes the file in its row's FullPath column, so a row
                    // with several selected cells is deleted more than once. The HashSet keeps its
                    // index once, and rows whose delete throws are skipped and stay.
                    foreach (DataGridViewCell cell in dataGrid.SelectedCells)
                    {
                        try
                        {
                            string fullPath = cell.OwningRow.Cells["FullPath"].Value.ToString();
                            File.Delete(fullPath);
                            indexToRemove.Add(cell.OwningRow.Index);
                        }
                        catch { }
                    }
                    try
                    {
                        // Removes rows from the highest index down so earlier removals do not
                        // shift the rows still to go. For rows 1 and 3, row 3 goes first and then
                        // row 1.
                        foreach (var i in indexToRemove.OrderByDescending(i => i))
                        {
                            dataGrid.Rows.RemoveAt(i);
                        }
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" miDeleteSelectedConfigurations_Click(object sender, EventArgs e)  ", ex);
            }
        }
        /// <summary>
        /// Callback when a configuration is selected in the comboBox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Ignores selection changes made while the controls are filled or while code
                // selects a row itself.
                if (IsLoaded)
                {
                    // SelectedValue is the whole DataRowView while the binding is set up and
                    // ValueMember is not yet applied, so such events are skipped.
                    if (_comboBoxSavedConfiguration.SelectedValue is DataRowView)
                    {
                        return;
                    }
                    // A named row is opened by name from the current folder. An empty Value, as on
                    // the placeholder or an empty row, falls through to the default-configuration
                    // check.
                    if (!string.IsNullOrEmpty(_comboBoxSavedConfiguration.SelectedValue.ToString()))
                    {
                        OpenConfiguration1(_comboBoxSavedConfiguration.SelectedValue.ToString());
                    }
                    else
                    {
                        // Only rows flagged IsDefault are opened, from their FullPath. Other rows
                        // with an empty Value open nothing.
                        var dataRowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                        if (dataRowView != null)
                            if (DataSetUtilities.GetValueBool(dataRowView.Row, "IsDefault"))
                            {
                                OpenConfigurationDefault(dataRowView["FullPath"].ToString());
                            }
                    }
                    // Button states follow the newly selected row.
                    SetConfigurationControls();
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)  ", ex);
            }
        }
        /// <summary>
        /// copy the select configuration
        /// </summary>
        /// <param name="configurationName"></param>
        protected void OpenConfiguration1(string configurationName)
        {
            // Overwrites the working files with the chosen configuration, then clears
            // FromSelection and asks the host form to refresh.
            CopyConfigurationFiles(configurationName);
            if (SortFilterController != null)
            {
                SortFilterController.FromSelection = false;
            }
            CloseDataRefresh();
        }
        /// <summary>
        /// Copy the configuration files to work directory and sort and filter the view 
        /// </summary>
        /// <param name="configurationName"></param>
        public void CopyConfigurationFiles(string configurationName)
        {
            // Reads from _folder, so GetSavedConfigurations must have run without a category
            // first. Otherwise the folder is null or belongs to an earlier category set.
            string dispFile = Path.Combine(_folder, this.FilePrefix + configurationName + ".xml");
            string grpFile = Path.Combine(_folder, this.FilePrefixGroup + configurationName + ".xml");
            //Get the original file path
            string dispFileName = ApplicationData.GetFileName(
                    dispFile, ApplicationData.FileExistsAction.None);
            string grpFileName = ApplicationData.GetFileName(
                grpFile, ApplicationData.FileExistsAction.None);
            // The working targets are requested with FileExistsAction.Delete, unlike the None used
            // when saving, before the copies are written over them.
            string selectedParametersFullFileName = ApplicationData.GetFileName(
                                                        _selectedParametersFileName,
                                                        ApplicationData.FileExistsAction.Delete);
            string groupingFullFileName = ApplicationData.GetFileName(
                 this._groupingFileName,
                 ApplicationData.FileExistsAction.Delete);
            InputOutputUtilities.CopyFile(dispFileName, selectedParametersFullFileName);
            InputOutputUtilities.CopyFile(grpFileName, groupingFullFileName);
        }
        /// <summary>
        /// Copies a named configuration of the given category into working files derived from the
        /// category name, not this browser's working files. It does not touch _folder and asks for
        /// no refresh.
        /// </summary>
        public void CopyConfigurationFiles(string categoryName, string configurationName)
        {
            string folder = System.IO.Path.Combine(_multiConfigurationFolder, categoryName);
            string dispFile = Path.Combine(folder, this.FilePrefix + configurationName + ".xml");
            string grpFile = Path.Combine(folder, this.FilePrefixGroup + configurationName + ".xml");
            //Get the original file path
            string dispFileName = ApplicationData.GetFileName(
                    dispFile, ApplicationData.FileExistsAction.None);
            string grpFileName = ApplicationData.GetFileName(
                grpFile, ApplicationData.FileExistsAction.None);

            // For category "Walls" and name "A": MC\Walls\sp_A.xml goes to "sp_Walls.xml" and
            // MC\Walls\sg_A.xml goes to "grouping_sp_Walls.xml".
            string dsp = this.FilePrefix + categoryName + ".xml";
            string selectedParametersFullFileName = ApplicationData.GetFileName(
                                                        dsp,
                                                        ApplicationData.FileExistsAction.Delete);
            string dsg = ("grouping_" + this.FilePrefix + categoryName + ".xml");
            string groupingFullFileName = ApplicationData.GetFileName(
                 dsg,
                 ApplicationData.FileExistsAction.Delete);
            InputOutputUtilities.CopyFile(dispFileName, selectedParametersFullFileName);
            InputOutputUtilities.CopyFile(grpFileName, groupingFullFileName);
        }

        /// <summary>
        /// Copy a default configuration when select
        /// </summary>
        /// <param name="fileName"></param>
        protected void OpenConfigurationDefault(string fileName)
        {
            // A default configuration is given by its parameter file. Its grouping file is
            // expected beside it with a "grouping_" prefix, so D\walls.xml pairs with
            // D\grouping_walls.xml.
            string dsp = fileName;
            string dir = Path.GetDirectoryName(fileName);
            string d = "grouping_" + Path.GetFileName(fileName);
            string dsg = Path.Combine(dir, d);
            string selectedParametersFullFileName = ApplicationData.GetFileName(
                                                        _selectedParametersFileName,
                                                        ApplicationData.FileExistsAction.Delete);
            string groupingFullFileName = ApplicationData.GetFileName(
                 this._groupingFileName,
                 ApplicationData.FileExistsAction.Delete);
            InputOutputUtilities.CopyFile(dsp, selectedParametersFullFileName);
            InputOutputUtilities.CopyFile(dsg, groupingFullFileName);
            // Refreshes like a saved configuration; CloseDataRefresh also clears FromSelection.
            CloseDataRefresh();
        }


        /// <summary>
        /// Callback to Saveas a configuration
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonSaveAs_Click(object sender, EventArgs e)
        {
            // Errors from the Save As flow are logged here instead of reaching the WinForms event
            // loop.
            try
            {
                this.SaveFileAs();
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" buttonSaveAs_Click(object sender, EventArgs e)  ", exc);
            }
        }
        /// <summary>
        /// Callback delete a configuration
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            DeleteClick();
        }
        /// <summary>
        /// Delete a configuration
        /// </summary>
        public virtual void DeleteClick()
        {
            try
            {
                // Returns when the placeholder row is selected. A null selection still continues.
                var dataV = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (dataV != null && dataV["Value"] is DBNull)
                {
                    return;
                }
                int index = _comboBoxSavedConfiguration.SelectedIndex;
                // With a DropDownList, Text is the selected row's Files value, which equals the
                // configuration name for saved rows.
                string configurationName = _comboBoxSavedConfiguration.Text;
                string dispSavedListFileFullName = null;
                string dispGroupingFullFileName = null;
                // Paths come from the current category folder, the same rule used when the
                // configuration was saved.
                GetFiles(configurationName, out dispSavedListFileFullName, out dispGroupingFullFileName);
                // Moves to the placeholder before the files and row are removed. With IsLoaded
                // true, this runs the selection handler for the placeholder row.
                _comboBoxSavedConfiguration.SelectedIndex = 0;
                // Removes both files of the pair, then the stored grid state for the same category
                // and name.
                InputOutputUtilities.DeleteFile(dispSavedListFileFullName);
                InputOutputUtilities.DeleteFile(dispGroupingFullFileName);
                //delete datagrid format
                if (this.SortFilterController != null && !string.IsNullOrEmpty(this.singleCategory))
                {
                    this.SortFilterController.Delete(singleCategory, configurationName);
                }
                var data = this._comboBoxSavedConfiguration.DataSource as DataView;
                // Deletes the row by the index remembered before the selection moved, so the
                // placeholder at index 0 stays.
                data.Delete(index);
            }
            catch (Exception e1)
            {
                DebugUtilities.WriteLine(" buttonDelete_Click(object sender, EventArgs e)  ", e1);
            }
        }
        /// <summary>
        /// Callback to rename the selected configuration
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonRename_Click(object sender, EventArgs e)
        {
            RenameClick();
        }
        /// <summary>
        /// Rename the selected configuration
        /// </summary>
        public virtual void RenameClick()
        {
            try
            {
                // Needs at least one row besides the placeholder. A placeholder selection returns
                // below.
                if (this._comboBoxSavedConfiguration.Items.Count > 1)
                {
                    string oldConfigurationName = null;
                    var dataV = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                    if (dataV["Value"] is DBNull)
                    {
                        return;
                    }
                    // The old name is the row's Value, the name its files were saved under.
                    oldConfigurationName = dataV["Value"].ToString();

                    string newConfigurationName = null;
                    FormGetValue formSaveAs = new FormGetValue(_buttonRename.Text, typeof(string), Localization.GetString("messageEnterConfigurationName"));
                    SetSelectedValue(ref formSaveAs);

                    if (formSaveAs.ShowDialog() == DialogResult.OK)
                    {
                        newConfigurationName = formSaveAs.ReturnValue;
                    }
                    if (!string.IsNullOrEmpty(newConfigurationName))
                    {
                        string oldDispSavedListFileFullName = null;
                        string oldDispGroupingFullFileName = null;
                        // Refuses a new name whose parameter file already exists, unless it
                        // differs from the old one only by case, as in "Doors" to "doors".
                        GetFiles(newConfigurationName, out oldDispSavedListFileFullName, out oldDispGroupingFullFileName);
                        if (!string.Equals(newConfigurationName, oldConfigurationName, StringComparison.OrdinalIgnoreCase) &&
                            File.Exists(oldDispSavedListFileFullName))
                        {
                            Utilities.Utilities.ShowText(Localization.GetString("messageConfiguration001", newConfigurationName));
                            return;
                        }
                        // The same variables are reused for the old configuration's pair, which is
                        // deleted next.
                        GetFiles(oldConfigurationName, out oldDispSavedListFileFullName, out oldDispGroupingFullFileName);

                        InputOutputUtilities.DeleteFile(oldDispSavedListFileFullName);
                        InputOutputUtilities.DeleteFile(oldDispGroupingFullFileName);

                        string selectedParametersFullFileName = ApplicationData.GetFileName(
                                                                    _selectedParametersFileName,
                                                                    ApplicationData.FileExistsAction.None);
                        string groupingFullFileName = ApplicationData.GetFileName(
                             this._groupingFileName,
                             ApplicationData.FileExistsAction.None);

                        // The new name is written into the working grouping file before it is
                        // copied under the new name.
                        ElementFilterSelected.SetConfigurationName(groupingFullFileName, newConfigurationName);

                        string dispSavedListFileFullName = null;
                        string dispGroupingFullFileName = null;
                        GetFiles(newConfigurationName, out dispSavedListFileFullName, out dispGroupingFullFileName);
                        // The renamed pair is written from the current working files, not from the
                        // old saved pair, so unsaved working changes are stored under the new
                        // name.
                        InputOutputUtilities.CopyFile(selectedParametersFullFileName, dispSavedListFileFullName);
                        InputOutputUtilities.CopyFile(groupingFullFileName, dispGroupingFullFileName);
                        //rename datagrid format
                        if (this.SortFilterController != null && !string.IsNullOrEmpty(this.singleCategory))
                        {
                            // Grid sort/filter state follows the new name under the same category.
                            this.SortFilterController.Rename(singleCategory, oldConfigurationName, newConfigurationName);
                        }
                        _elementFilterSelected = ApplicationData.DeserializeXml(typeof(ElementFilterSelected),
                                               _groupingFileName) as ElementFilterSelected;
                        // Updates the selected row in place with the name read back from the
                        // working grouping file and the new parameter file path.
                        var d = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                        d["Files"] = _elementFilterSelected.ConfigurationName;
                        d["Value"] = _elementFilterSelected.ConfigurationName;
                        d["FullPath"] = dispSavedListFileFullName;
                        // Moves to the placeholder and back to the renamed row with the handler
                        // gated, so no files are copied back.
                        IsLoaded = false;
                        _comboBoxSavedConfiguration.SelectedIndex = 0;
                        SetSavedConfigurationItem();
                        IsLoaded = true;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" buttonRename_Click(object sender, EventArgs e)  ", ex);
            }
        }
        /// <summary>
        /// Callback to save the current configuration 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            SaveClick();
        }
        /// <summary>
        /// Save the current configuration 
        /// </summary>
        public virtual void SaveClick()
        {
            try
            {
                // With only the placeholder listed, or with the placeholder selected, Save behaves
                // as Save As.
                if (_comboBoxSavedConfiguration.Items.Count < 2)
                {
                    SaveFileAs();
                    return;
                }
                var dataV = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (dataV != null)
                {
                    if (dataV["Value"] is DBNull)
                    {
                        SaveFileAs();
                        return;
                    }
                    string configurationName = dataV["Value"].ToString();
                    string dispSavedListFileFullName = null;
                    string dispGroupingFullFileName = null;
                    // Overwrites the selected configuration: deletes its pair, stamps the name
                    // into the working grouping file, and copies both working files in its place.
                    GetFiles(configurationName, out dispSavedListFileFullName, out dispGroupingFullFileName);
                    InputOutputUtilities.DeleteFile(dispSavedListFileFullName);
                    InputOutputUtilities.DeleteFile(dispGroupingFullFileName);
                    string selectedParametersFullFileName = ApplicationData.GetFileName(
                                                                _selectedParametersFileName,
                                                                ApplicationData.FileExistsAction.None);
                    string groupingFullFileName = ApplicationData.GetFileName(
                         this._groupingFileName,
                         ApplicationData.FileExistsAction.None);
                    ElementFilterSelected.SetConfigurationName(groupingFullFileName, configurationName);
                    InputOutputUtilities.CopyFile(selectedParametersFullFileName, dispSavedListFileFullName);
                    InputOutputUtilities.CopyFile(groupingFullFileName, dispGroupingFullFileName);
                    //save datagrid format
                    this.SerializeSortFilterController(this._comboBoxSavedConfiguration.SelectedValue.ToString());
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" buttonSave_Click(object sender, EventArgs e)  ", ex);
            }
        }

        /// <summary>
        /// Set the datagrid sorting and filtering
        /// </summary>
        public void SetSortFilter()
        {
            // Applies saved grid state only when a sort/filter controller exists, the browser was
            // not opened from a selection, and a category key is set.
            if (SortFilterController != null)
            {
                if (this.SortFilterController.FromSelection)
                {
                    return;
                }
                if (!string.IsNullOrEmpty(this.singleCategory))
                {
                    try
                    {
                        // Loads the state saved under "<selected value>.xml" for singleCategory,
                        // then refreshes the row count from the filtered grid. Failures leave the
                        // grid as it was.
                        SortFilterController.SetSortAndFilter(ref this._elementBrowser.bidBrowser,
                                                              this.singleCategory, this._comboBoxSavedConfiguration.SelectedValue.ToString() + ".xml");
                        this._elementBrowser.SetRowsCountCallBack(
                              this._elementBrowser.bidBrowser.dataGridView.RowCount, null);
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Save the datagrid format of the current configuration 
        /// </summary>
        /// <param name="serializationName"></param>
        protected void SerializeSortFilterController(string serializationName)
        {
            // Stores the grid state under singleCategory and "<name>.xml", the key that
            // SetSortFilter, Rename and Delete on the sort/filter controller use.
            if (SortFilterController != null)
            {
                SortFilterController.Serialize(this.singleCategory,
                                               serializationName + ".xml",
                                               this._elementBrowser.bidBrowser);
            }
        }
        /// <summary>
        /// close the DataRefreshForm form
        /// </summary>
        public virtual void CloseDataRefresh()
        {
            // FromSelection is cleared first, so the next SetSortFilter applies the
            // configuration's saved grid state.
            if (SortFilterController != null)
            {
                SortFilterController.FromSelection = false;
            }
            // Acts only when the browser's form implements IExitCodes; otherwise only the flag is
            // cleared.
            var i = this._elementBrowser.FindForm() as IExitCodes;
            if (i != null)
            {
                // With several categories, all elements are selected in Revit; with one category,
                // only the grid's elements are.
                if (this.singleCategory == this._multiCategoryName)
                {
                    this._elementBrowser.SelectAllElementsInRevit();
                }
                else
                {
                    this._elementBrowser.SelectGridViewElementsInRevit();
                }
                i.CloseDataRefresh();
            }
        }
        /// <summary>
        /// Initialize the selected elements of the multiconfig controller
        /// all elements are selected
        /// </summary>
        public void InitSelectedElements()
        {
            // Replaces the set with every entry of AllElements, which must already be assigned.
            // Entries equal under ElementInfoCS equality collapse into one.
            this.SelectedElements = new HashSet<ElementInfoCS>();
            foreach (var eic in this.AllElements)
            {
                SelectedElements.Add(eic);
            }
        }
        /// <summary>
        /// Return the active configuration
        /// </summary>
        /// <returns></returns>
        public string GetActiveConfigurationName()
        {
            try
            {
                // Returns the selected Value only after the controls are loaded. The placeholder,
                // an unloaded toolbar or an error all give "".
                if (IsLoaded)
                {
                    if (!string.IsNullOrEmpty(_comboBoxSavedConfiguration.SelectedValue.ToString()))
                    {
                        return _comboBoxSavedConfiguration.SelectedValue.ToString();
                    }
                    return "";
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" string GetActiveConfigurationName()  ", e);
            }
            return "";
        }
        /// <summary>
        /// Rename the UID of this configuration
        /// </summary>
        /// <param name="UID"></param>
        public void SetConfigurationUID(string UID)
        {
            try
            {
                // Writes the UID into the saved "sg_" file of the active configuration in _folder,
                // not into the working grouping file. With no active name, nothing is written.
                string configurationName = GetActiveConfigurationName();
                if (!string.IsNullOrWhiteSpace(configurationName))
                {
                    string l = Path.Combine(this._folder, this.FilePrefixGroup + configurationName + ".xml");
                    string fullFilenameG = ApplicationData.GetFileName(
                     l,
                     ApplicationData.FileExistsAction.None);
                    ElementFilterSelected.SetConfigurationUID(fullFilenameG, UID);
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" SetConfigurationUID(string UID)  ", e);
            }
        }
        /// <summary>
        /// Get the Active Configuration UID
        /// </summary>
        /// <returns></returns>
        public string GetActiveConfigurationUID()
        {
            try
            {
                // Reads the UID from the active configuration's saved "sg_" file in _folder. It
                // returns "" when the toolbar is not loaded, the placeholder is active, or reading
                // fails.
                if (IsLoaded)
                {
                    string configurationName = GetActiveConfigurationName();
                    if (!string.IsNullOrWhiteSpace(configurationName))
                    {
                        string l = Path.Combine(this._folder, this.FilePrefixGroup + configurationName + ".xml");
                        string fullFilenameG = ApplicationData.GetFileName(
                            l,
                            ApplicationData.FileExistsAction.None);
                        return ElementFilterSelected.DeserializeXml(fullFilenameG).UID;
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" string GetActiveConfigurationScheduleUID()  ", e);
            }
            return "";
        }
        #endregion
        #endregion
    }
}
