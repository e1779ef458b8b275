/*
 * Adds a saved-configuration bar (a drop-down list plus Save As, Save, Rename and Delete buttons)
 * to an element browser control and manages named configurations kept on disk as file pairs: an
 * "sp_" file copied from the working selected-parameters file and an "sg_" file copied from the
 * working grouping file, both in a folder named after the browser's single category or after the
 * multi-category name. Opening a configuration copies its pair over the working files and asks the
 * hosting window to close and refresh; saving copies the working files into the pair.
 * InitController must run first, because it sets the browser, the working file names, the
 * deserialized grouping data and the category key that the other methods read. The IsLoaded flag
 * gates the drop-down's selection handler, so the code clears it around programmatic selection
 * changes to stop them from opening a configuration. An optional SortFilterController keeps sort
 * and filter settings under the same category and configuration name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Revit.LorroZo.Common.Controls.DataSerializations;
using Tallenex.Revit.LorroZo.Common.Controls.Modify2.Configuration;
using Tallenex.Revit.LorroZo.Common.Forms;
using Tallenex.Revit.LorroZo.Common.Interfaces;
using Tallenex.Revit.LorroZo.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Localization = Tallenex.Mui.Localization;

namespace Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// The virtual members (InitController, RefreshControls, the selection handler, SaveFileAs,
    /// DeleteClick, RenameClick, SaveClick and CloseDataRefresh) let a derived controller replace
    /// any of the steps. The helpers they call are protected, so a derived controller can reuse
    /// them.
    /// </summary>
    public class MultiConfigurationController2
    {
        #region Fields

        /// <summary>
        /// While false, the selection handler does nothing, and GetActiveConfigurationName and
        /// GetActiveConfigurationUID return "". RefreshControls sets it to true once the bar is
        /// built. Several methods clear it briefly and set it again after changing the selection in
        /// code.
        /// </summary>
        public bool IsLoaded;

        /// <summary>
        /// Optional; every use in this class is guarded by a null check. When its FromSelection
        /// flag is true, SetSortFilter skips applying stored settings. Opening, saving or closing a
        /// configuration clears the flag.
        /// </summary>
        public SortFilterController2 SortFilterController;
        /// <summary>
        /// Name of the working selected-parameters file, taken from the browser's controller.
        /// Saving copies it into an "sp_" file, and opening overwrites it from one.
        /// </summary>
        protected string _selectedParametersFileName;
        /// <summary>
        /// Name of the working grouping file. Saving copies it into an "sg_" file, and opening
        /// overwrites it from one. It is also deserialized into _elementFilterSelected.
        /// </summary>
        protected string _groupingFileName;
        /// <summary>
        /// Deserialized copy of the working grouping file. Its ConfigurationName decides which
        /// drop-down entry SetSavedConfigurationItem selects, so the code reloads it after every
        /// write to that file.
        /// </summary>
        public ElementFilterSelected _elementFilterSelected;
        protected ElementBrowserModify2 _elementBrowser;

        private ExternalCommandData _commandData;
        private Document _document;
        /// <summary>
        /// Grid form read by miDeleteSelectedConfigurations_Click. That handler does nothing while
        /// this is null.
        /// </summary>
        private FormShowData formShowData;

        private TableLayoutPanel _tableLayoutPanelTopControls;
        protected TableLayoutPanel _tableLayoutPanelConfigurationControls;
        protected ComboBox _comboBoxSavedConfiguration;
        protected Button _buttonSaveAs;
        protected Button _buttonSave;
        protected Button _buttonRename;
        protected Button _buttonDelete;

        /// <summary>
        /// File name prefixes: configuration "A" is stored as "sp_A.xml" and "sg_A.xml".
        /// GetSavedConfigurations lists only files that start with FilePrefix, so each "sg_" file
        /// shows up only through its "sp_" partner.
        /// </summary>
        public String FilePrefix = "sp_";
        public String FilePrefixGroup = "sg_";

        /// <summary>
        /// Folder and category key used when the browser shows more than one category.
        /// CloseDataRefresh also compares singleCategory with it to choose how elements are
        /// selected in Revit.
        /// </summary>
        public string _multiCategoryName = "_MultiCategoryConfig";
        /// <summary>
        /// Root folder for all category subfolders. The constructor replaces this default.
        /// </summary>
        protected string _multiConfigurationFolder = "MC";
        /// <summary>
        /// Category subfolder (root + category name), set each time GetSavedConfigurations finds a
        /// category name. CopyConfigurationFiles(string), SetConfigurationUID and
        /// GetActiveConfigurationUID rely on it, so it is null until the drop-down has been filled
        /// at least once.
        /// </summary>
        protected string _folder;
        /// <summary>
        /// Category key for the sort/filter store: the only category name, or _multiCategoryName
        /// when there are several. It stays null when the browser reports no categories, and the
        /// sort/filter calls that check it are then skipped.
        /// </summary>
        protected string singleCategory;
        public List<ElementInfoCS> AllElements;

        /// <summary>
        /// Filled by InitSelectedElements from AllElements.
        /// </summary>
        public HashSet<ElementInfoCS> SelectedElements;

        /// <summary>
        /// Optional callback that receives the top bar panel at the end of every RefreshControls
        /// call. It also runs when building the bar failed, and any exception it throws is
        /// swallowed.
        /// </summary>
        public Action<TableLayoutPanel> _refreshControls;
        protected string panelTableLayoutControlName = "tlpPanel";

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Only the root folder is set here. Everything else waits for InitController.
        /// </summary>
        public MultiConfigurationController2(string ConfigurationFolder)
        {
            _multiConfigurationFolder = ConfigurationFolder;
        }

        #endregion Constructors

        /// <summary>
        /// With full set, builds the bar and hooks the sort/filter controller into the browser's
        /// row-filter event. Otherwise it only refills the drop-down and button states, which
        /// assumes an earlier full call already created those controls. The ref parameter is only
        /// read, never reassigned.
        /// </summary>
        public virtual void InitController(ref ElementBrowserModify2 elementBrowser, bool full = true)
        {
            _elementBrowser = elementBrowser;
            _elementBrowser.FormMultiConfigurationController = this;
            // If the browser's controller is not an ElementInfoControlerModify2, nothing below
            // runs and all fields keep their previous values.
            ElementInfoControlerModify2 cmne = _elementBrowser.controler as ElementInfoControlerModify2;
            if (cmne != null)
            {
                _groupingFileName = cmne.groupingFileName;
                _selectedParametersFileName = cmne.selectedParametersFileName;
                _commandData = _elementBrowser.commandData;
                _document = _elementBrowser.commandData.Application.ActiveUIDocument.Document;


                // Reads the working grouping file so that SetSavedConfigurationItem can later
                // select the entry whose name it records.
                _elementFilterSelected =
                    ApplicationData.DeserializeXml(typeof(ElementFilterSelected), _groupingFileName) as
                        ElementFilterSelected;

                // The same rule appears in GetSavedConfigurations and GetFiles. ["Doors"] gives
                // "Doors", ["Doors", "Walls"] gives _multiCategoryName, and an empty list leaves
                // singleCategory unchanged.
                List<string> categories = _elementBrowser.GetAllElementsCategoriesNames();
                if (categories.Count == 1)
                {
                    singleCategory = categories[0];
                }
                else if (categories.Count > 1)
                {
                    singleCategory = _multiCategoryName;
                }

                if (full)
                {
                    RefreshControls();

                    if (SortFilterController != null)
                    {
                        _elementBrowser.bidBrowser.SetRowFilterEvent += SortFilterController.SetRowFilter;
                        // When the browser was opened from a selection, it selects index 0. That
                        // is the placeholder row GetSavedConfigurations always adds first, so no
                        // saved configuration appears active. Any failure, such as an empty list,
                        // is ignored.
                        if (SortFilterController.FromSelection)
                        {
                            try
                            {
                                _comboBoxSavedConfiguration.SelectedIndex = 0;
                            }
                            catch
                            {
                            }
                        }
                    }

                }
                else
                {
                    // Partial path: the existing controls are reused and only their contents and
                    // enabled states are refreshed.
                    SetSavedConfiguration();
                    SetConfigurationControls();
                }
            }
        }

        #region RefreshControls

        /// <summary>
        /// Builds new bar controls on every call and puts them into cell (0,0) of the browser's
        /// "tableLayoutPanel1". If that panel is not found, nothing is built and IsLoaded is not
        /// set.
        /// </summary>
        public virtual void RefreshControls()
        {
            try
            {
                TableLayoutPanel mainTableLayoutPanel =
                    FormsUtilities.GetControlByName(_elementBrowser, "tableLayoutPanel1") as TableLayoutPanel;

                if (mainTableLayoutPanel != null)
                {
                    mainTableLayoutPanel.Margin = new Padding(0, 0, 0, 0);
                    mainTableLayoutPanel.Padding = new Padding(0, 0, 0, 0);

                    _elementBrowser.pnDynamicSection123.Hide();
                    _tableLayoutPanelConfigurationControls = new TableLayoutPanel();
                    _tableLayoutPanelConfigurationControls.Name = panelTableLayoutControlName;
                    _tableLayoutPanelTopControls = new TableLayoutPanel();
                    _comboBoxSavedConfiguration = new System.Windows.Forms.ComboBox();
                    // Layout stays suspended until both panels are filled. The matching
                    // ResumeLayout/PerformLayout calls follow after the bar is added to the main
                    // panel.
                    _tableLayoutPanelTopControls.SuspendLayout();
                    _tableLayoutPanelConfigurationControls.SuspendLayout();
                    _comboBoxSavedConfiguration.Dock = DockStyle.Fill;
                    _comboBoxSavedConfiguration.FormattingEnabled = true;
                    _comboBoxSavedConfiguration.Location = new System.Drawing.Point(0, 0);
                    _comboBoxSavedConfiguration.Name = "comboBoxSavedConfiguration";
                    _comboBoxSavedConfiguration.Size = new System.Drawing.Size(300, 23);
                    _comboBoxSavedConfiguration.TabIndex = 0;
                    _comboBoxSavedConfiguration.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
                    // DropDownList allows only existing entries, so the combo's Text is always the
                    // display name of the selected row. DeleteClick relies on that.
                    _comboBoxSavedConfiguration.DropDownStyle = ComboBoxStyle.DropDownList;
                    // This handler opens the chosen configuration, but only while IsLoaded is
                    // true.
                    _comboBoxSavedConfiguration.SelectedIndexChanged +=
                        new EventHandler(comboBoxSavedConfiguration_SelectedIndexChanged);

                    _buttonSaveAs = new Button();
                    _buttonSaveAs.Dock = DockStyle.Fill;
                    _buttonSaveAs.Location = new Point(0, 0);
                    _buttonSaveAs.Name = "_buttonSaveAs";
                    _buttonSaveAs.Size = new System.Drawing.Size(64, 23);
                    _buttonSaveAs.MinimumSize = new System.Drawing.Size(64, 23);
                    _buttonSaveAs.TabIndex = 0;
                    _buttonSaveAs.Text = Localization.GetString("globalCaptionSaveAs");
                    _buttonSaveAs.UseVisualStyleBackColor = true;
                    _buttonSaveAs.AutoSize = true;
                    _buttonSaveAs.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    _buttonSaveAs.Click += new EventHandler(buttonSaveAs_Click);

                    _buttonSave = new Button();
                    _buttonSave.Dock = DockStyle.Fill;
                    _buttonSave.Location = new Point(0, 0);
                    _buttonSave.Name = "_buttonSave";
                    _buttonSave.Size = new System.Drawing.Size(64, 23);
                    _buttonSave.MinimumSize = new System.Drawing.Size(64, 23);
                    _buttonSave.TabIndex = 0;
                    _buttonSave.Text = Localization.GetString("globalCaptionSave");
                    _buttonSave.UseVisualStyleBackColor = true;
                    _buttonSave.AutoSize = true;
                    _buttonSave.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    _buttonSave.Click += new EventHandler(buttonSave_Click);

                    _buttonRename = new Button();
                    _buttonRename.Dock = DockStyle.Fill;
                    _buttonRename.Location = new Point(0, 0);
                    _buttonRename.Name = "_buttonRename";
                    _buttonRename.Size = new System.Drawing.Size(64, 23);
                    _buttonRename.MinimumSize = new System.Drawing.Size(64, 23);
                    _buttonRename.TabIndex = 0;
                    _buttonRename.Text = Localization.GetString("globalCaptionRename");
                    _buttonRename.UseVisualStyleBackColor = true;
                    _buttonRename.AutoSize = true;
                    _buttonRename.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    _buttonRename.Click += new EventHandler(buttonRename_Click);

                    _buttonDelete = new Button();
                    _buttonDelete.Dock = DockStyle.Fill;
                    _buttonDelete.Location = new Point(0, 0);
                    _buttonDelete.Name = "_buttonDelete";
                    _buttonDelete.Size = new System.Drawing.Size(64, 23);
                    _buttonDelete.MinimumSize = new System.Drawing.Size(64, 23);
                    _buttonDelete.TabIndex = 0;
                    _buttonDelete.Text = Localization.GetString("globalCaptionDelete");
                    _buttonDelete.UseVisualStyleBackColor = true;
                    _buttonDelete.AutoSize = true;
                    _buttonDelete.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    _buttonDelete.Click += new EventHandler(buttonDelete_Click);

                    _tableLayoutPanelConfigurationControls.AutoSize = true;
                    _tableLayoutPanelConfigurationControls.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    // One row with five auto-sized columns: the drop-down in column 0, then Save
                    // As, Save, Rename and Delete in columns 1 to 4, matching the Add calls below.
                    _tableLayoutPanelConfigurationControls.ColumnCount = 5;
                    _tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelConfigurationControls.Margin = new Padding(0, 0, 0, 0);
                    _tableLayoutPanelConfigurationControls.Padding = new Padding(0, 0, 0, 0);
                    _tableLayoutPanelConfigurationControls.Controls.Add((Control)_comboBoxSavedConfiguration, 0, 0);
                    _tableLayoutPanelConfigurationControls.Controls.Add((Control)_buttonSaveAs, 1, 0);
                    _tableLayoutPanelConfigurationControls.Controls.Add((Control)_buttonSave, 2, 0);
                    _tableLayoutPanelConfigurationControls.Controls.Add((Control)_buttonRename, 3, 0);
                    _tableLayoutPanelConfigurationControls.Controls.Add((Control)_buttonDelete, 4, 0);


                    _tableLayoutPanelTopControls.AutoSize = true;
                    _tableLayoutPanelTopControls.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    // Six columns: the configuration panel goes in column 0, the section-box
                    // checkbox in column 2, and the row-count label and its value in columns 3 and
                    // 4. Columns 1 and 5 stay empty.
                    _tableLayoutPanelTopControls.ColumnCount = 6;
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());

                    _tableLayoutPanelTopControls.Controls.Add((Control)_tableLayoutPanelConfigurationControls, 0, 0);

                    // The checkbox is looked up by name and moved into the bar only if the browser
                    // has it.
                    Control ddSectionBox =
                        FormsUtilities.GetControlByName(_elementBrowser, "checkBoxDynamicSectionBox");
                    if (ddSectionBox != null)
                    {
                        ddSectionBox.Dock = DockStyle.Fill;
                        _tableLayoutPanelTopControls.Controls.Add(ddSectionBox, 2, 0);
                    }
                    _elementBrowser.labelNumberOfRows.Dock = DockStyle.Fill;
                    _elementBrowser.labelNumberOfRowsValue.Dock = DockStyle.Fill;
                    _tableLayoutPanelTopControls.Controls.Add((Control)_elementBrowser.labelNumberOfRows, 3, 0);
                    _tableLayoutPanelTopControls.Controls.Add((Control)_elementBrowser.labelNumberOfRowsValue, 4, 0);

                    _tableLayoutPanelTopControls.Location = new System.Drawing.Point(0, 0);
                    _tableLayoutPanelTopControls.Name = "tableLayoutPanelTopControls";
                    _tableLayoutPanelTopControls.RowCount = 1;
                    _tableLayoutPanelTopControls.RowStyles.Add(new RowStyle());
                    _tableLayoutPanelTopControls.Size = new System.Drawing.Size(608, 29);
                    _tableLayoutPanelTopControls.TabIndex = 0;
                    mainTableLayoutPanel.Controls.Add(_tableLayoutPanelTopControls, 0, 0);

                    _tableLayoutPanelConfigurationControls.ResumeLayout(false);
                    _tableLayoutPanelConfigurationControls.PerformLayout();
                    _tableLayoutPanelTopControls.ResumeLayout(false);
                    _tableLayoutPanelTopControls.PerformLayout();
                    // The list is filled only after the controls exist. On the first call IsLoaded
                    // is still false here, so selection events raised by binding do not open a
                    // configuration.
                    SetSavedConfiguration();
                    SetConfigurationControls();
                    IsLoaded = true;
                }
            }
            catch (Exception ex)
            {
                // A failure is only logged. IsLoaded keeps its earlier value and the bar may be
                // partly built.
                DebugUtilities.WriteLine(" RefreshControls()  ", ex);
            }

            try
            {

                // Runs whether or not building succeeded. If the first try failed before the top
                // panel was created, the callback gets the previous panel or null.
                if (_refreshControls != null)
                {
                    _refreshControls(_tableLayoutPanelTopControls);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// pouzije sa aj na inicializaciu
        /// </summary>
        public void SetSavedConfiguration(ComboBox comboBox = null, Category category = null)
        {
            // When comboBox is given, that control is filled with the same rows instead of the
            // bar's drop-down, and the active entry is not reselected. category overrides the
            // browser's own category when choosing the folder.
            try
            {
                System.Windows.Forms.ComboBox sc = _comboBoxSavedConfiguration;
                if (comboBox != null)
                {
                    sc = comboBox;
                }

                // A data-bound ComboBox does not allow Items.Clear, so the binding is removed
                // first.
                sc.DataSource = null;
                sc.Items.Clear();

                DataTable dt = GetSavedConfigurations(FilePrefix, category);
                if (dt != null)
                {
                    // Binds to the table's view. Files is the shown text and Value the
                    // configuration name. The placeholder row has a null Value, which later reads
                    // as DBNull.
                    sc.DataSource = dt.DefaultView;
                    sc.DisplayMember = "Files";
                    sc.ValueMember = "Value";
                }

                if (comboBox == null)
                {
                    // IsLoaded is cleared while the stored name is reselected, so the handler does
                    // not reopen that configuration, and then its previous value is restored.
                    bool wasLoaded = IsLoaded;
                    IsLoaded = false;
                    SetSavedConfigurationItem(false);
                    IsLoaded = wasLoaded;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetSavedConfiguration()  ", ex);
            }
        }

        /// <summary>
        /// Selects the first row whose shown text exactly matches (case-sensitively) the name
        /// stored in the working grouping file. With no match the selection is left as it was.
        /// Every call in this class passes false and handles IsLoaded itself.
        /// </summary>
        private void SetSavedConfigurationItem(bool lockEvent = false)
        {
            if (lockEvent)
            {
                IsLoaded = false;
            }

            for (int i = 0; i < _comboBoxSavedConfiguration.Items.Count; i++)
            {
                DataRowView rowView = _comboBoxSavedConfiguration.Items[i] as DataRowView;
                if (rowView[_comboBoxSavedConfiguration.DisplayMember].ToString() == _elementFilterSelected.ConfigurationName)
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
        /// Returns a table with columns FullPath, Files, Value and IsDefault. Row 0 is a localized
        /// prompt with null FullPath and Value. Default configurations supplied by the controller
        /// come next, then one row per "sp_" file in the category folder. Returns null when no
        /// category name can be found or on any error. As a side effect it sets _folder.
        /// </summary>
        public DataTable GetSavedConfigurations(string filePrefix, Category category = null)
        {
            try
            {
                string categoryName = null;
                List<string> categories = null;
                // An explicit category overrides the browser's category list, and the
                // multi-category rule is then not applied.
                if (category != null)
                {
                    categoryName = category.Name;
                }
                else
                {
                    categories = _elementBrowser.GetAllElementsCategoriesNames();
                    if (categories.Count == 1)
                    {
                        categoryName = categories[0];
                    }
                    else if (categories.Count > 1)
                    {
                        categoryName = _multiCategoryName;
                    }
                }

                if (categoryName != null)
                {
                    _folder = Path.Combine(_multiConfigurationFolder, categoryName);
                    // The relative category folder is turned into the path passed to
                    // Directory.GetFiles.
                    string folder = ApplicationData.GetFileName(_folder, ApplicationData.FileExistsAction.None);
                    string[] files = null;
                    try
                    {
                        // A missing or unreadable folder is ignored. files stays null, and the
                        // table then holds only the prompt and any default rows.
                        files = Directory.GetFiles(folder);
                    }
                    catch
                    {
                    }

                    DataTable files1 = new DataTable();
                    files1.Columns.Add("FullPath");
                    files1.Columns.Add("Files");
                    files1.Columns.Add("Value");
                    files1.Columns.Add("IsDefault", typeof(bool));
                    string SelectCenter = Localization.GetString("globalCaptionPleaseSelectConfiguration");

                    DataRowCollection rows = files1.Rows;
                    // Only three values for four columns, so IsDefault stays DBNull and this row
                    // never counts as a default configuration.
                    object[] valuesThisRow = { null, SelectCenter, null };
                    rows.Add(valuesThisRow);

                    if (_elementBrowser != null)
                    {
                        ElementInfoControlerModify2 controller = _elementBrowser.controler as ElementInfoControlerModify2;
                        if (controller != null)
                        {
                            if (controller.DefaultConfiguration != null)
                            {
                                controller.DefaultConfiguration.AddDefaultConfigurations(ref files1);
                            }
                        }
                    }

                    if ((files == null || files.Length == 0) && files1.Rows.Count < 1)
                    {
                        return null;
                    }

                    if (files != null)
                        foreach (string file in files)
                        {
                            try
                            {
                                string fileName = Path.GetFileName(file);
                                // File names shorter than the prefix make Substring throw, and the
                                // inner catch skips them. For example, "sp_Doors A.xml" becomes
                                // "Doors A", while "sg_Doors A.xml" fails the prefix test and is
                                // skipped.
                                if (fileName.Substring(0, filePrefix.Length) == filePrefix)
                                {
                                    string text =
                                        Path.GetFileNameWithoutExtension(fileName).Substring(filePrefix.Length);

                                    DataRowCollection rows1 = files1.Rows;
                                    // Shown text and value are the same name. The selection
                                    // handler opens a configuration by this value, and GetFiles
                                    // rebuilds the paths from it.
                                    object[] valuesThisRow1 = { file, text, text };
                                    rows1.Add(valuesThisRow1);
                                }
                            }
                            catch
                            {
                            }
                        }

                    GC.Collect();
                    return files1;
                }

                return null;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetSavedConfigurations(string filePrefix)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Enables the configuration panel when there is exactly one category, but never disables
        /// it here. Delete, Rename and Save are turned off while the placeholder (DBNull Value) is
        /// selected and on for any other row. Save As is not touched. With nothing selected, the
        /// button states stay as they were.
        /// </summary>
        public void SetConfigurationControls()
        {
            try
            {
                List<string> categories = _elementBrowser.GetAllElementsCategoriesNames();
                if (categories.Count == 1)
                {
                    _tableLayoutPanelConfigurationControls.Enabled = true;
                }

                DataRowView selDataRowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (selDataRowView != null)
                {
                    object obj = selDataRowView["Value"];
                    if (obj is DBNull)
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
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetConfigurationControls()  ", ex);
            }
        }

        #endregion RefreshControls

        #region File events

        private void miSave_Click(object sender, EventArgs e)
        {
            SaveFileAs();
        }

        /// <summary>
        /// Prompts for a name, prefilled with the selected entry's name. An existing "sp_" file
        /// with that name stops it with a message. Otherwise it writes the name and a fresh GUID
        /// into the working grouping file, copies both working files into the new pair, stores
        /// sort/filter settings, adds and selects the new row, and refreshes the buttons.
        /// </summary>
        public virtual void SaveFileAs()
        {
            string configurationName = null;
            FormGetValue getValue = new FormGetValue(_buttonSaveAs.Text, typeof(string),
                Localization.GetString("messageEnterConfigurationName"));
            SetSelectedValue(ref getValue);
            if (getValue.ShowDialog() == DialogResult.OK)
            {
                configurationName = getValue.ReturnValue;
            }

            if (!String.IsNullOrEmpty(configurationName))
            {
                string dspFFN;
                string dsgFFN;
                GetFiles(configurationName, out dspFFN, out dsgFFN);
                // Only the "sp_" file is checked. An orphaned "sg_" file with the same name would
                // be overwritten by the copy below.
                if (File.Exists(dspFFN))
                {
                    Utilities.Utilities.ShowText(Localization.GetString("messageConfiguration001", configurationName));
                    return;
                }

                string lastSelFileName = ApplicationData.GetFileName(_selectedParametersFileName,
                    ApplicationData.FileExistsAction.None);
                string lastGroupingFileName = ApplicationData.GetFileName(_groupingFileName,
                    ApplicationData.FileExistsAction.None);

                // Name and UID go into the working grouping file before it is copied, so the saved
                // "sg_" copy carries them. Each Save As draws a new GUID, so a copy gets a UID of
                // its own rather than its source's.
                ElementFilterSelected.SetConfigurationName(lastGroupingFileName, configurationName);
                ElementFilterSelected.SetConfigurationUID(lastGroupingFileName, Guid.NewGuid().ToString());

                InputOutputUtilities.CopyFile(lastSelFileName, dspFFN);
                InputOutputUtilities.CopyFile(lastGroupingFileName, dsgFFN);
                // Sort/filter settings are stored under singleCategory as "<name>.xml", the same
                // key that SetSortFilter and DeleteClick use.
                SerializeSortFilterController(configurationName);
                if (SortFilterController != null)
                {
                    SortFilterController.FromSelection = false;
                }

                // IsLoaded stays false while the row is added and selected, so the new entry is
                // not opened again. It ends as true whatever it was before.
                IsLoaded = false;
                AddRow(dspFFN, configurationName);
                // Reloaded so that ConfigurationName holds the new name, which
                // SetSavedConfigurationItem uses to find and select the added row.
                _elementFilterSelected =
                    ApplicationData.DeserializeXml(typeof(ElementFilterSelected), _groupingFileName) as
                        ElementFilterSelected;
                SetSavedConfigurationItem(false);
                SetConfigurationControls();
                IsLoaded = true;
            }
        }

        /// <summary>
        /// The dialog is prefilled only when a real configuration is selected. The placeholder's
        /// DBNull value converts to "" and is skipped.
        /// </summary>
        protected void SetSelectedValue(ref FormGetValue form)
        {
            string val = GetSelectedValue();
            if (!string.IsNullOrEmpty(val))
            {
                form.SetDefaultValueString(val);
            }
        }

        /// <summary>
        /// Returns null when nothing is selected, because SelectedValue is then null and the
        /// exception is logged.
        /// </summary>
        protected string GetSelectedValue()
        {
            try
            {
                return _comboBoxSavedConfiguration.SelectedValue.ToString();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Appends a row to the table behind the drop-down's DataView, so the new entry appears
        /// without reloading the folder. IsDefault stays DBNull.
        /// </summary>
        private void AddRow(string FullPath, string name)
        {
            try
            {
                DataView dv = _comboBoxSavedConfiguration.DataSource as DataView;
                DataTable dt = dv.Table;
                DataRow dsRow = dt.NewRow();
                dsRow["FullPath"] = FullPath;
                dsRow["Files"] = name;
                dsRow["Value"] = name;
                dt.Rows.Add(dsRow);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Builds full paths for "sp_&lt;name&gt;.xml" and "sg_&lt;name&gt;.xml" in the category
        /// folder, recomputing the category from the browser instead of reading _folder. Both
        /// outputs stay null when there is no category or on error. For example, "A" under the
        /// single category "Doors" gives the folder root/Doors/.
        /// </summary>
        protected void GetFiles(string configurationName, out string dspFFN, out string dsgFFN)
        {
            dspFFN = null;
            dsgFFN = null;
            try
            {
                List<string> categories = _elementBrowser.GetAllElementsCategoriesNames();
                string categoryName = null;
                if (categories.Count == 1)
                {
                    categoryName = categories[0];
                }
                else if (categories.Count > 1)
                {
                    categoryName = _multiCategoryName;
                }

                if (categoryName != null)
                {
                    string folderPath = Path.Combine(_multiConfigurationFolder, categoryName);
                    string dsp = Path.Combine(folderPath, FilePrefix + configurationName + ".xml");
                    string dsg = Path.Combine(folderPath, FilePrefixGroup + configurationName + ".xml");
                    dspFFN = ApplicationData.GetFileName(dsp, ApplicationData.FileExistsAction.None);
                    dsgFFN = ApplicationData.GetFileName(dsg, ApplicationData.FileExistsAction.None);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(
                    " GetFiles(string configurationName, out string dspFFN, out string dsgFFN)  ", ex);
            }
        }

        /// <summary>
        /// Deletes the FullPath file of each row that has a selected cell in formShowData's grid,
        /// then removes those rows. A failing cell leaves its row in the grid.
        /// </summary>
        private void miDeleteSelectedConfigurations_Click(object sender, EventArgs e)
        {
            try
            {
                if (formShowData != null)
                {
                    // A set, because several selected cells can share one row and each row index
                    // must be removed once.
                    HashSet<int> indexList = new HashSet<int>();
                    var dg = formShowData.dataGrid;
                    foreach (DataGridViewCell cell in dg.SelectedCells)
                    {
                        try
                        {
                            string file = cell.OwningRow.Cells["FullPath"].Value.ToString();
                            File.Delete(file);
                            indexList.Add(cell.OwningRow.Index);
                        }
                        catch
                        {
                        }
                    }

                    try
                    {
                        // Removing from the highest index down keeps the lower indices valid. With
                        // rows 1 and 3 selected, row 3 goes first, then row 1.
                        foreach (int rowIndex in indexList.OrderByDescending(i => i))
                        {
                            dg.Rows.RemoveAt(rowIndex);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" miDeleteSelectedConfigurations_Click(object sender, EventArgs e)  ", ex);
            }
        }

        #endregion File events

        #region comboBoxSavedConfiguration events

        /// <summary>
        /// Runs on every selection change but acts only while IsLoaded is true. A non-empty value
        /// opens a saved configuration by name. An empty value opens the row's FullPath as a
        /// default configuration, but only if IsDefault is true.
        /// </summary>
        public virtual void comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (IsLoaded)
                {


                    // A DataRowView as SelectedValue means binding is still in progress (the value
                    // column is not yet set), so nothing is opened.
                    if (_comboBoxSavedConfiguration.SelectedValue is DataRowView)
                        return;
                    if (!string.IsNullOrEmpty(_comboBoxSavedConfiguration.SelectedValue.ToString()))
                    {
                        OpenConfiguration1(_comboBoxSavedConfiguration.SelectedValue.ToString());
                    }
                    else
                    {
                        DataRowView rView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                        if (rView != null)
                        {
                            if (DataSetUtilities.GetValueBool(rView.Row, "IsDefault"))
                            {
                                OpenConfigurationDefault(rView["FullPath"].ToString());
                            }
                        }
                    }

                    // Button states follow the newly selected row, whether or not a configuration
                    // was opened.
                    SetConfigurationControls();
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)  ", ex);
            }
        }

        #endregion comboBoxSavedConfiguration events

        #region Functional methods

        /// <summary>
        /// Overwrites the working files with the saved pair, clears FromSelection, and asks the
        /// hosting window to close and refresh.
        /// </summary>
        protected void OpenConfiguration1(string configurationName)
        {
            CopyConfigurationFiles(configurationName);
            if (SortFilterController != null)
            {
                SortFilterController.FromSelection = false;
            }
            CloseDataRefresh();
        }

        /// <summary>
        /// Reads from _folder, so it depends on GetSavedConfigurations having run. The saved paths
        /// use FileExistsAction.None and the working targets use FileExistsAction.Delete before the
        /// copy.
        /// </summary>
        public void CopyConfigurationFiles(string configurationName)
        {
            string dsp = Path.Combine(_folder, FilePrefix + configurationName + ".xml");
            string dsg = Path.Combine(_folder, FilePrefixGroup + configurationName + ".xml");
            string dspFFN = ApplicationData.GetFileName(dsp, ApplicationData.FileExistsAction.None);
            string dsgFFN = ApplicationData.GetFileName(dsg, ApplicationData.FileExistsAction.None);
            string lastSelFileName = ApplicationData.GetFileName(_selectedParametersFileName,
                ApplicationData.FileExistsAction.Delete);
            string lastGroupingFileName = ApplicationData.GetFileName(_groupingFileName,
                ApplicationData.FileExistsAction.Delete);

            InputOutputUtilities.CopyFile(dspFFN, lastSelFileName);
            InputOutputUtilities.CopyFile(dsgFFN, lastGroupingFileName);
        }

        /// <summary>
        /// Copies into names built from the category, not into the controller's working files. For
        /// category "Doors" and configuration "A", it reads root/Doors/sp_A.xml and sg_A.xml and
        /// writes "sp_Doors.xml" and "grouping_sp_Doors.xml".
        /// </summary>
        public void CopyConfigurationFiles(string categoryName, string configurationName)
        {
            string folder = Path.Combine(_multiConfigurationFolder, categoryName);
            string dsp = Path.Combine(folder, FilePrefix + configurationName + ".xml");
            string dsg = Path.Combine(folder, FilePrefixGroup + configurationName + ".xml");
            string dspFFN = ApplicationData.GetFileName(dsp, ApplicationData.FileExistsAction.None);
            string dsgFFN = ApplicationData.GetFileName(dsg, ApplicationData.FileExistsAction.None);

            string dspMultiName = FilePrefix + categoryName + ".xml";

            string lastSelFileName = ApplicationData.GetFileName(dspMultiName, ApplicationData.FileExistsAction.Delete);
            string lastGroupingFileName = ApplicationData.GetFileName("grouping_" + dspMultiName,
                ApplicationData.FileExistsAction.Delete);

            InputOutputUtilities.CopyFile(dspFFN, lastSelFileName);
            InputOutputUtilities.CopyFile(dsgFFN, lastGroupingFileName);
        }

        /// <summary>
        /// The grouping file of a default configuration sits next to it with a "grouping_" prefix:
        /// ".../X.xml" pairs with ".../grouping_X.xml". Both are copied over the working files
        /// before the refresh.
        /// </summary>
        protected void OpenConfigurationDefault(string fileName)
        {
            string dspFFN = fileName;
            string dirName = Path.GetDirectoryName(fileName);
            string dsg = "grouping_" + Path.GetFileName(fileName);
            string dsgFFN = Path.Combine(dirName, dsg);


            string lastSelFileName = ApplicationData.GetFileName(_selectedParametersFileName,
                ApplicationData.FileExistsAction.Delete);
            string lastGroupingFileName = ApplicationData.GetFileName(_groupingFileName,
                ApplicationData.FileExistsAction.Delete);
            InputOutputUtilities.CopyFile(dspFFN, lastSelFileName);
            InputOutputUtilities.CopyFile(dsgFFN, lastGroupingFileName);
            CloseDataRefresh();
        }

        #endregion Functional methods

        #region Button events

        private void buttonSaveAs_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileAs();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" buttonSaveAs_Click(object sender, EventArgs e)  ", ex);
            }
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            DeleteClick();
        }

        /// <summary>
        /// Does nothing for the placeholder row. Otherwise it removes the selected configuration's
        /// file pair, its sort/filter entry and its list row.
        /// </summary>
        public virtual void DeleteClick()
        {
            try
            {
                DataRowView selectedRow = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (selectedRow != null)
                {
                    if (selectedRow["Value"] is DBNull)
                    {
                        return;
                    }
                }
                // Index and name are read before the selection moves to the placeholder, because
                // both refer to the row being deleted.
                int index = _comboBoxSavedConfiguration.SelectedIndex;
                string confName = _comboBoxSavedConfiguration.Text;
                string dspFFN;
                string dsgFFN;
                GetFiles(confName, out dspFFN, out dsgFFN);
                // Moves the selection off the row before its view row is removed. IsLoaded is
                // still true, so the handler runs for the placeholder row.
                _comboBoxSavedConfiguration.SelectedIndex = 0;
                InputOutputUtilities.DeleteFile(dspFFN);
                InputOutputUtilities.DeleteFile(dsgFFN);
                if (SortFilterController != null)
                {
                    if (!String.IsNullOrEmpty(singleCategory))
                    {
                        SortFilterController.Delete(singleCategory, confName);
                    }
                }
                DataView dv = _comboBoxSavedConfiguration.DataSource as DataView;
                // Removes the row at the index captured earlier. The DataView forwards the delete
                // to the underlying table.
                dv.Delete(index);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" buttonDelete_Click(object sender, EventArgs e)  ", ex);
            }
        }

        private void buttonRename_Click(object sender, EventArgs e)
        {
            RenameClick();
        }

        /// <summary>
        /// Needs at least one saved entry besides the placeholder, and a real configuration
        /// selected. A name that differs from the current one other than by case, and whose "sp_"
        /// file already exists, is refused with a message. A change of case alone is allowed.
        /// </summary>
        public virtual void RenameClick()
        {
            try
            {
                string configurationName = null;
                if (_comboBoxSavedConfiguration.Items.Count < 2)
                    return;

                DataRowView selectedRow = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (selectedRow["Value"] is DBNull)
                {
                    return;
                }
                configurationName = selectedRow["Value"].ToString();
                string newName = null;
                FormGetValue getValue = new FormGetValue(_buttonRename.Text, typeof(string),
                    Localization.GetString("messageEnterConfigurationName"));
                SetSelectedValue(ref getValue);
                if (getValue.ShowDialog() == DialogResult.OK)
                {
                    newName = getValue.ReturnValue;
                }
                if (!string.IsNullOrEmpty(newName))
                {
                    string dspFFN = null;
                    string dsgFFN = null;
                    GetFiles(newName, out dspFFN, out dsgFFN);
                    if (!string.Equals(newName, configurationName, StringComparison.OrdinalIgnoreCase) &&
                        File.Exists(dspFFN))
                    {
                        Utilities.Utilities.ShowText(Localization.GetString("messageConfiguration001", newName));
                        return;
                    }
                    // The old pair is deleted, and the new pair is written from the working files
                    // rather than from the old saved files. The renamed configuration therefore
                    // holds whatever is currently loaded.
                    GetFiles(configurationName, out dspFFN, out dsgFFN);
                    InputOutputUtilities.DeleteFile(dspFFN);
                    InputOutputUtilities.DeleteFile(dsgFFN);
                    string lastSelFileName = ApplicationData.GetFileName(_selectedParametersFileName,
                        ApplicationData.FileExistsAction.None);
                    string lastGroupingFileName = ApplicationData.GetFileName(_groupingFileName,
                        ApplicationData.FileExistsAction.None);
                    // Renamed in the working grouping file first, so the copied "sg_" file and the
                    // reloaded _elementFilterSelected carry the new name.
                    ElementFilterSelected.SetConfigurationName(lastGroupingFileName, newName);

                    GetFiles(newName, out dspFFN, out dsgFFN);
                    InputOutputUtilities.CopyFile(lastSelFileName, dspFFN);
                    InputOutputUtilities.CopyFile(lastGroupingFileName, dsgFFN);
                    if (SortFilterController != null)
                    {
                        if (!String.IsNullOrEmpty(singleCategory))
                        {
                            SortFilterController.Rename(singleCategory, configurationName, newName);
                        }
                    }
                    _elementFilterSelected =
                    ApplicationData.DeserializeXml(typeof(ElementFilterSelected), _groupingFileName) as
                        ElementFilterSelected;
                    // Updates the selected row in place rather than reloading the folder. dspFFN
                    // now holds the new "sp_" path.
                    DataRowView selectedRow1 = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                    selectedRow1["Files"] = _elementFilterSelected.ConfigurationName;
                    selectedRow1["Value"] = _elementFilterSelected.ConfigurationName;
                    selectedRow1["FullPath"] = dspFFN;
                    // With IsLoaded cleared, neither the jump to the placeholder nor the
                    // reselection by name opens a configuration.
                    IsLoaded = false;
                    _comboBoxSavedConfiguration.SelectedIndex = 0;
                    SetSavedConfigurationItem(false);
                    IsLoaded = true;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" buttonRename_Click(object sender, EventArgs e)  ", ex);
            }
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            SaveClick();
        }

        /// <summary>
        /// Falls back to Save As when the list holds only the placeholder or the placeholder is
        /// selected. Otherwise it overwrites the selected configuration's pair with the working
        /// files and stores sort/filter settings under the same name. The existing UID in the
        /// working grouping file is kept, unlike in SaveFileAs.
        /// </summary>
        public virtual void SaveClick()
        {
            try
            {
                if (_comboBoxSavedConfiguration.Items.Count < 2)
                {
                    SaveFileAs();
                    return;
                }
                DataRowView selectedRow = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                // With entries present but nothing selected, nothing is saved.
                if (selectedRow != null)
                {
                    if (selectedRow["Value"] is DBNull)
                    {
                        SaveFileAs();
                        return;
                    }
                    string configurationName = selectedRow["Value"].ToString();
                    string dspFFN;
                    string dsgFFN;
                    GetFiles(configurationName, out dspFFN, out dsgFFN);
                    InputOutputUtilities.DeleteFile(dspFFN);
                    InputOutputUtilities.DeleteFile(dsgFFN);
                    string lastSelFileName = ApplicationData.GetFileName(_selectedParametersFileName,
                        ApplicationData.FileExistsAction.None);
                    string lastGroupingFileName = ApplicationData.GetFileName(_groupingFileName,
                        ApplicationData.FileExistsAction.None);
                    ElementFilterSelected.SetConfigurationName(lastGroupingFileName, configurationName);
                    InputOutputUtilities.CopyFile(lastSelFileName, dspFFN);
                    InputOutputUtilities.CopyFile(lastGroupingFileName, dsgFFN);
                    SerializeSortFilterController(_comboBoxSavedConfiguration.SelectedValue.ToString());
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" buttonSave_Click(object sender, EventArgs e)  ", ex);
            }
        }

        #endregion Button events

        /// <summary>
        /// Skipped when the browser was opened from a selection or no category key exists.
        /// Otherwise it applies the settings stored under singleCategory and "&lt;selected
        /// name&gt;.xml", then updates the row count from the grid. Failures, such as no selection,
        /// are ignored.
        /// </summary>
        public void SetSortFilter()
        {
            if (SortFilterController != null)
            {
                if (SortFilterController.FromSelection)
                    return;
                if (!String.IsNullOrEmpty(singleCategory))
                {
                    try
                    {
                        SortFilterController.SetSortAndFilter(ref _elementBrowser.bidBrowser, singleCategory,
                            _comboBoxSavedConfiguration.SelectedValue.ToString() + ".xml");
                        _elementBrowser.SetRowsCountCallBack(_elementBrowser.bidBrowser.dataGridView.RowCount, null);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// The key is the configuration name plus ".xml", matching what SetSortFilter passes when
        /// reading the settings back.
        /// </summary>
        protected void SerializeSortFilterController(string serializationName)
        {
            if (SortFilterController != null)
            {
                SortFilterController.Serialize(singleCategory, serializationName + ".xml", _elementBrowser.bidBrowser);
            }
        }

        /// <summary>
        /// Clears FromSelection. Then, only if the hosting form implements IExitCodes, it selects
        /// elements in Revit and asks that window to close and refresh. Other forms get only the
        /// flag change.
        /// </summary>
        public virtual void CloseDataRefresh()
        {
            if (SortFilterController != null)
            {
                SortFilterController.FromSelection = false;
            }

            IExitCodes window = _elementBrowser.FindForm() as IExitCodes;
            if (window != null)
            {
                // With several categories, all browser elements are selected. With one category,
                // only the elements in the grid are selected.
                if (singleCategory == _multiCategoryName)
                {
                    _elementBrowser.SelectAllElementsInRevit();
                }
                else
                {
                    _elementBrowser.SelectGridViewElementsInRevit();
                }
                window.CloseDataRefresh();
            }
        }

        /// <summary>
        /// Starts a new set from AllElements. Duplicate entries collapse into one under the set's
        /// equality, and a null AllElements throws.
        /// </summary>
        public void InitSelectedElements()
        {
            SelectedElements = new HashSet<ElementInfoCS>();
            foreach (var el in AllElements)
            {
                SelectedElements.Add(el);
            }
        }

        /// <summary>
        /// Returns the selected configuration name, or "" when the bar is not loaded, the
        /// placeholder is selected, or reading the selection fails.
        /// </summary>
        public string GetActiveConfigurationName()
        {
            try
            {
                if (IsLoaded)
                {
                    if (!String.IsNullOrEmpty(_comboBoxSavedConfiguration.SelectedValue.ToString()))
                    {
                        return _comboBoxSavedConfiguration.SelectedValue.ToString();
                    }
                    return "";
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" string GetActiveConfigurationName()  ", ex);
            }
            return "";
        }

        /// <summary>
        /// Writes the UID into the active configuration's saved "sg_" file under _folder, not into
        /// the working grouping file. Nothing is written when no configuration is active.
        /// </summary>
        public void SetConfigurationUID(string UID)
        {
            try
            {
                string activeConfigurationName = GetActiveConfigurationName();
                if (!string.IsNullOrWhiteSpace(activeConfigurationName))
                {
                    string groupingFile = Path.Combine(_folder, FilePrefixGroup + activeConfigurationName + ".xml");
                    string groupingFileName = ApplicationData.GetFileName(groupingFile,
                        ApplicationData.FileExistsAction.None);
                    ElementFilterSelected.SetConfigurationUID(groupingFileName, UID);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetConfigurationUID(string UID)  ", ex);
            }
        }

        /// <summary>
        /// Reads the UID back from the active configuration's saved "sg_" file. Returns "" when the
        /// bar is not loaded, no configuration is active, or reading fails.
        /// </summary>
        public string GetActiveConfigurationUID()
        {
            try
            {
                if (IsLoaded)
                {
                    string activeConfigurationName = GetActiveConfigurationName();
                    if (!String.IsNullOrWhiteSpace(activeConfigurationName))
                    {
                        string groupingFile = Path.Combine(_folder, FilePrefixGroup + activeConfigurationName + ".xml");
                        string groupingFileName = ApplicationData.GetFileName(groupingFile,
                            ApplicationData.FileExistsAction.None);
                        string UID = ElementFilterSelected.DeserializeXml(groupingFileName).UID;
                        return UID;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" string GetActiveConfigurationScheduleUID()  ", ex);
            }
            return "";
        }
    }
}
