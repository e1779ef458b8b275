/*
 * A WinForms user control that keeps named copies of one working XML file in a configuration
 * folder and lets the user switch between them. Init stores the folder, the working file name and
 * the controller, fills the combo box with a placeholder row, the controller's default
 * configurations and the folder's prefixed files, then sets IsLoaded. Choosing an entry copies
 * that entry's file over the working file. Save As, Save and Rename copy the working file back
 * into the folder under a name, each only after the controller's ChangeConfigurationName returns
 * true. Most actions end by calling CloseDataRefresh on a parent form that implements IExitCodes.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common.Interfaces;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    public class ControlMulticonfiguration : UserControl
    {
        /// <summary>
        /// Stays false until Init has filled the list, so the SelectedIndexChanged events raised
        /// while binding and preselecting copy no files.
        /// </summary>
        public bool IsLoaded;
        /// <summary>
        /// Name of the working file that configurations are copied into and saved from, built by
        /// Init as SelectedItemPrefix + name + ".xml" and resolved through ApplicationData without
        /// the configuration folder.
        /// </summary>
        public string SelectedItemFileName;
        public IMulticonfigurationController MulticonfigurationController;
        /// <summary>
        /// Dialog width applied by SetSelectedValue only when above 10, so the default 0 keeps the
        /// dialog's own size; the next field works the same way for its text box.
        /// </summary>
        public int FormGetValue_Width;
        public int FormGetValue_tbValue_Width;
        /// <summary>
        /// Folder name relative to ApplicationData, combined with each configuration file name and
        /// resolved through ApplicationData.GetFileName.
        /// </summary>
        public string MultiConfigurationFolder = "MC";
        /// <summary>
        /// Prefix that both filters the listed files and is put in front of every saved
        /// configuration file name, e.g. prefix "A_" and name "Main" give "A_Main.xml".
        /// </summary>
        public string ConfigurationPrefix = "";
        public string SelectedItemPrefix = "";

        private IContainer components;
        private TableLayoutPanel _tableLayoutPanelConfigurationControls;
        private TableLayoutPanel _tableLayoutPanelTopControls;
        private Button _buttonSaveAs;
        private Button _buttonSave;
        private Button _buttonRename;
        private Button _buttonDelete;
        public ComboBox _comboBoxSavedConfiguration;

        public ControlMulticonfiguration()
        {
            InitializeComponent();
        }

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

        /// <summary>
        /// Runs on every selection change, but only after Init. While DataSource is bound and
        /// ValueMember is not yet set, SelectedValue is the DataRowView itself, so that case is
        /// skipped. A named entry opens its saved file by name. An entry with no Value
        /// (DBNull.ToString() gives "") opens its FullPath only when its IsDefault column reads
        /// true. Button states are refreshed afterwards.
        /// </summary>
        private void comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (IsLoaded)
                {
                    if (!(_comboBoxSavedConfiguration.SelectedValue is DataRowView))
                    {
                        if (!String.IsNullOrEmpty(_comboBoxSavedConfiguration.SelectedValue.ToString()))
                        {
                            OpenConfiguration1(_comboBoxSavedConfiguration.SelectedValue.ToString());
                        }

                        else
                        {
                            DataRowView r = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                            if (r != null)
                            {
                                if (DataSetUtilities.GetValueBool(r.Row, "IsDefault"))
                                {
                                    OpenConfiguration(r["FullPath"].ToString());
                                }
                            }
                        }

                        SetConfigurationControls();
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)  ", ex);
            }
        }

        /// <summary>
        /// Rebinds the combo box to a fresh table and preselects the first row whose display text
        /// equals the controller's current configuration name.
        /// </summary>
        private void SetSavedConfiguration()
        {
            try
            {
                // DataSource must be cleared first, because Items cannot be modified while the
                // combo box is data-bound.
                _comboBoxSavedConfiguration.DataSource = null;
                _comboBoxSavedConfiguration.Items.Clear();
                DataTable dt = GetSavedConfigurations(ConfigurationPrefix);
                if (dt != null)
                {
                    _comboBoxSavedConfiguration.DataSource = dt.DefaultView;
                    _comboBoxSavedConfiguration.DisplayMember = "Files";
                    _comboBoxSavedConfiguration.ValueMember = "Value";
                }

                if (MulticonfigurationController != null)
                {
                    string setName = MulticonfigurationController.GetConfigurationName();
                    for (int i = 0; i < _comboBoxSavedConfiguration.Items.Count; i++)
                    {
                        DataRowView r = _comboBoxSavedConfiguration.Items[i] as DataRowView;
                        if (r[_comboBoxSavedConfiguration.DisplayMember].ToString() == setName)
                        {
                            _comboBoxSavedConfiguration.SelectedIndex = i;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetSavedConfiguration()  ", ex);
            }
        }

        /// <summary>
        /// Builds the list table with FullPath, Files (display text), Value (configuration name)
        /// and IsDefault columns.
        /// </summary>
        private DataTable GetSavedConfigurations(string filePrefix)
        {
            try
            {
                string cFolder = ApplicationData.GetFileName(MultiConfigurationFolder, ApplicationData.FileExistsAction.None);
                string[] di = null;
                // A missing or unreadable folder leaves di null, so only the placeholder and
                // default rows are listed.
                try
                {
                    di = Directory.GetFiles(cFolder);
                }
                catch
                {
                }
                DataTable dt = new DataTable();
                dt.Columns.Add("FullPath");
                dt.Columns.Add("Files");
                dt.Columns.Add("Value");
                dt.Columns.Add("IsDefault", typeof(bool));
                string defVal = Localization.GetString("globalCaptionPleaseSelectConfiguration");
                // The placeholder row gets only FullPath and Files, leaving Value as DBNull; the
                // buttons and Save use that DBNull to recognise "nothing chosen".
                dt.Rows.Add(null, defVal);
                if (MulticonfigurationController != null)
                {
                    if (MulticonfigurationController.DefaultConfiguration != null)
                    {
                        MulticonfigurationController.DefaultConfiguration.AddDefaultConfigurations(ref dt);
                    }
                }

                if ((di == null || di.Length == 0) && dt.Rows.Count < 1)
                {
                    return null;
                }
                if (di != null)
                {
                    foreach (string f in di)
                    {
                        try
                        {
                            string fileName = Path.GetFileName(f);
                            // Ordinal, case-sensitive prefix match; a name shorter than the prefix
                            // makes Substring throw, and the empty catch skips that file. With an
                            // empty prefix every file matches.
                            if (fileName.Substring(0, filePrefix.Length) == filePrefix)
                            {
                                // For prefix "A_" and file "A_Main.xml", both Files and Value
                                // become "Main" and FullPath keeps the full path.
                                string fileNameTrimed = Path.GetFileNameWithoutExtension(fileName)
                                    .Substring(filePrefix.Length);
                                dt.Rows.Add(f, fileNameTrimed, fileNameTrimed);
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                GC.Collect();
                return dt;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetSavedConfigurations(string filePrefix)  ", ex);
            }

            return null;
        }

        /// <summary>
        /// The order matters: the list is filled and the buttons are set before IsLoaded turns
        /// true, so a first call opens nothing. On a later call IsLoaded is already true, so the
        /// preselection in SetSavedConfiguration copies the matched file.
        /// </summary>
        public void Init(string MultiConfigurationFolder, string SelectedItemPrefix, string SelectedItemName
            , IMulticonfigurationController MulticonfigurationController)
        {
            this.MultiConfigurationFolder = MultiConfigurationFolder;
            this.SelectedItemPrefix = SelectedItemPrefix;
            SelectedItemFileName = SelectedItemPrefix + SelectedItemName + ".xml";
            this.MulticonfigurationController = MulticonfigurationController;
            SetSavedConfiguration();
            SetConfigurationControls();
            IsLoaded = true;
        }

        /// <summary>
        /// Delete, Rename and Save are disabled for rows whose Value is DBNull, such as the
        /// placeholder. Save As stays enabled. With no selected row the buttons keep their previous
        /// state.
        /// </summary>
        private void SetConfigurationControls()
        {
            try
            {
                DataRowView r = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (r != null)
                {
                    if (r["Value"] is DBNull)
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

        /// <summary>
        /// Asks for a name, prefilled with the current selection. An invalid file name shows a
        /// message and stops, and a cancelled dialog leaves newName null so nothing happens.
        /// </summary>
        private void SaveFileAs()
        {
            if (MulticonfigurationController == null)
            {
                return;
            }

            string newName = null;

            FormGetValue f = new FormGetValue(_buttonSaveAs.Text,
            typeof(String), Localization.GetString("messageEnterConfigurationName"));
            SetSelectedValue(ref f);
            if (f.ShowDialog() == DialogResult.OK)
            {
                if (InputOutputUtilities.ValidateFileName(f.ReturnValue))
                {
                    newName = f.ReturnValue;
                }
                else
                {
                    Utilities.Utilities.ShowText(Localization.GetString("messageNotAllowedConfigurationNames"));
                    return;
                }
            }

            if (!String.IsNullOrEmpty(newName))
            {
                string dspFFN_new = null;
                GetFiles(newName, out dspFFN_new);
                // An existing file is never overwritten here; the user is told and nothing is
                // copied.
                if (File.Exists(dspFFN_new))
                {
                    Utilities.Utilities.ShowText(Localization.GetString("messageConfiguration001", newName));
                    return;
                }

                // The controller can veto the name before any file is written.
                if (!MulticonfigurationController.ChangeConfigurationName(newName))
                {
                    return;
                }

                string dspFFN = ApplicationData.GetFileName(SelectedItemFileName, ApplicationData.FileExistsAction.None);
                // The new configuration is a copy of the current working file, and the refresh
                // lets the parent form reload the list.
                InputOutputUtilities.CopyFile(dspFFN, dspFFN_new);
                CloseDataRefresh();
            }
        }


        /// <summary>
        /// Resolves folder\ConfigurationPrefix+name.xml through ApplicationData; on an exception
        /// the out value stays null.
        /// </summary>
        private void GetFiles(string configurationName, out string dspFFN)
        {
            dspFFN = null;
            try
            {
                string folder = MultiConfigurationFolder;
                string file = Path.Combine(folder, ConfigurationPrefix + configurationName + ".xml");
                dspFFN = ApplicationData.GetFileName(file, ApplicationData.FileExistsAction.None);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetFiles(string configurationName, out string dspFFN )  ", ex);
            }
        }

        /// <summary>
        /// Does nothing when the hosting form does not implement IExitCodes.
        /// </summary>
        public void CloseDataRefresh()
        {
            IExitCodes parentForm = this.FindForm() as IExitCodes;
            if (parentForm != null)
            {
                parentForm.CloseDataRefresh();
            }
        }

        /// <summary>
        /// Opens a saved configuration by name. The named file is copied over the working file,
        /// whose path is resolved with the Delete action while the source uses None.
        /// </summary>
        private void OpenConfiguration1(string configurationName)
        {
            string folder = MultiConfigurationFolder;
            string file = Path.Combine(folder, ConfigurationPrefix + configurationName + ".xml");
            string SelectedItemFile = ApplicationData.GetFileName(file, ApplicationData.FileExistsAction.None);
            string dspFFN = ApplicationData.GetFileName(SelectedItemFileName, ApplicationData.FileExistsAction.Delete);
            InputOutputUtilities.CopyFile(SelectedItemFile, dspFFN);
            CloseDataRefresh();
        }

        /// <summary>
        /// Same copy as OpenConfiguration1, but the source is the FullPath taken from a default row
        /// instead of a name.
        /// </summary>
        private void OpenConfiguration(string fullFileName)
        {
            string SelectedItemFile = ApplicationData.GetFileName(fullFileName, ApplicationData.FileExistsAction.None);
            string dspFFN = ApplicationData.GetFileName(SelectedItemFileName, ApplicationData.FileExistsAction.Delete);
            InputOutputUtilities.CopyFile(SelectedItemFile, dspFFN);
            CloseDataRefresh();
        }

        /// <summary>
        /// With an empty list or the placeholder selected, Save acts as Save As. Otherwise the
        /// selected configuration's file is deleted and replaced by a copy of the working file. The
        /// name is unchanged, so no refresh is requested.
        /// </summary>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            try
            {
                if (this._comboBoxSavedConfiguration.Items.Count < 1)
                {
                    SaveFileAs();
                }
                else
                {
                    DataRowView r = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                    if (r != null)
                    {
                        if (r["Value"] is DBNull)
                        {
                            SaveFileAs();
                        }
                        else
                        {
                            if (MulticonfigurationController != null)
                            {
                                string cName = r["Value"].ToString();
                                if (!MulticonfigurationController.ChangeConfigurationName(cName))
                                {
                                    return;
                                }

                                string cFile = Path.Combine(MultiConfigurationFolder, ConfigurationPrefix + cName + ".xml");

                                string dspFFN_del = ApplicationData.GetFileName(cFile, ApplicationData.FileExistsAction.None);
                                InputOutputUtilities.DeleteFile(dspFFN_del);
                                string dspFFN = ApplicationData.GetFileName(SelectedItemFileName, ApplicationData.FileExistsAction.None);
                                InputOutputUtilities.CopyFile(dspFFN, dspFFN_del);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" buttonSave_Click(object sender, EventArgs e)  ", ex);
            }
        }

        /// <summary>
        /// Replaces the old file with a copy of the current working file under the new name. The
        /// content therefore comes from the working file, not from the old saved file. The
        /// placeholder row and a cancelled or empty dialog stop early.
        /// </summary>
        private void buttonRename_Click(object sender, EventArgs e)
        {
            try
            {
                if (this._comboBoxSavedConfiguration.Items.Count < 1)
                {
                    return;
                }


                DataRowView r = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (r["Value"] is DBNull)
                {
                    return;
                }
                string cName = r["Value"].ToString();

                string cNewName = null;
                FormGetValue f = new FormGetValue(_buttonRename.Text,
                    typeof(String), Localization.GetString("messageEnterConfigurationName"));
                SetSelectedValue(ref f);
                if (f.ShowDialog() == DialogResult.OK)
                {
                    cNewName = f.ReturnValue;
                }

                if (!String.IsNullOrEmpty(cNewName))
                {
                    if (MulticonfigurationController != null)
                    {
                        if (!MulticonfigurationController.ChangeConfigurationName(cNewName))
                        {
                            return;
                        }

                        string cFile = Path.Combine(MultiConfigurationFolder, ConfigurationPrefix + cNewName + ".xml");
                        string cFFN =
                            ApplicationData.GetFileName(cFile, ApplicationData.FileExistsAction.None);

                        string cFile_del = Path.Combine(MultiConfigurationFolder, ConfigurationPrefix + cName + ".xml");
                        string cFFN_del = ApplicationData.GetFileName(cFile_del, ApplicationData.FileExistsAction.None);
                        // The old file is deleted before the copy, so renaming to the same name
                        // still ends with one file holding the working content.
                        InputOutputUtilities.DeleteFile(cFFN_del);
                        string dspFFN = ApplicationData.GetFileName(SelectedItemFileName, ApplicationData.FileExistsAction.None);
                        InputOutputUtilities.CopyFile(dspFFN, cFFN);

                        CloseDataRefresh();
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" buttonRename_Click(object sender, EventArgs e)  ", ex);
            }
        }

        /// <summary>
        /// Takes the name from the combo box Text, which is the display column; DropDownList style
        /// means Text can only be a listed entry. The path is resolved before the selection is
        /// reset to the placeholder at index 0. After the reset Text would become the placeholder
        /// caption, and the resulting SelectedIndexChanged also disables the buttons.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            try
            {
                DataRowView r = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (r != null && r["Value"] is DBNull)
                {
                    return;
                }

                string cName = this._comboBoxSavedConfiguration.Text;
                string cFile = Path.Combine(MultiConfigurationFolder, ConfigurationPrefix + cName + ".xml");
                string cFFN = ApplicationData.GetFileName(cFile, ApplicationData.FileExistsAction.None);
                _comboBoxSavedConfiguration.SelectedIndex = 0;
                InputOutputUtilities.DeleteFile(cFFN);
                CloseDataRefresh();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" buttonDelete_Click(object sender, EventArgs e)  ", ex);
            }
        }


        /// <summary>
        /// Prefills the name dialog with the selected configuration name; for the placeholder the
        /// value is empty, so no default is set.
        /// </summary>
        protected void SetSelectedValue(ref FormGetValue form)
        {
            string selValue = GetSelectedValue();
            if (!String.IsNullOrEmpty(selValue))
            {
                form.SetDefaultValueString(selValue);
            }

            if (FormGetValue_Width > 10)
            {
                form.Width = FormGetValue_Width;
            }

            if (FormGetValue_tbValue_Width > 10)
            {
                form.tbValue.Width = FormGetValue_tbValue_Width;
            }
        }

        /// <summary>
        /// Returns null when reading the selected value throws, for example when nothing is
        /// selected and SelectedValue is null.
        /// </summary>
        protected string GetSelectedValue()
        {
            try
            {
                return this._comboBoxSavedConfiguration.SelectedValue.ToString();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
                return null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out one row: a 250-pixel drop-down list in column 0 and the Save As, Save, Rename
        /// and Delete buttons (at least 64×23) in columns 1–4. It also wires each button's Click
        /// and the combo box's SelectedIndexChanged to their handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this._tableLayoutPanelConfigurationControls = new TableLayoutPanel();
            this._comboBoxSavedConfiguration = new ComboBox();
            this._buttonSaveAs = new Button();
            this._buttonSave = new Button();
            this._buttonRename = new Button();
            this._buttonDelete = new Button();
            this._tableLayoutPanelTopControls = new TableLayoutPanel();
            this._tableLayoutPanelConfigurationControls.SuspendLayout();
            this._tableLayoutPanelTopControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // _tableLayoutPanelConfigurationControls
            // 
            this._tableLayoutPanelConfigurationControls.AutoSize = true;
            this._tableLayoutPanelConfigurationControls.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this._tableLayoutPanelConfigurationControls.ColumnCount = 5;
            this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle());
            this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle());
            this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle());
            this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle());
            this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle());
            this._tableLayoutPanelConfigurationControls.Controls.Add(this._comboBoxSavedConfiguration, 0, 0);
            this._tableLayoutPanelConfigurationControls.Controls.Add(this._buttonSaveAs, 1, 0);
            this._tableLayoutPanelConfigurationControls.Controls.Add(this._buttonSave, 2, 0);
            this._tableLayoutPanelConfigurationControls.Controls.Add(this._buttonRename, 3, 0);
            this._tableLayoutPanelConfigurationControls.Controls.Add(this._buttonDelete, 4, 0);
            this._tableLayoutPanelConfigurationControls.Dock = DockStyle.Fill;
            this._tableLayoutPanelConfigurationControls.Location = new Point(3, 3);
            this._tableLayoutPanelConfigurationControls.Name = "_tableLayoutPanelConfigurationControls";
            this._tableLayoutPanelConfigurationControls.RowStyles.Add(new RowStyle());
            this._tableLayoutPanelConfigurationControls.Size = new Size(536, 30);
            this._tableLayoutPanelConfigurationControls.TabIndex = 0;
            // 
            // _comboBoxSavedConfiguration
            // 
            this._comboBoxSavedConfiguration.Dock = DockStyle.Left;
            this._comboBoxSavedConfiguration.DropDownStyle = ComboBoxStyle.DropDownList;
            this._comboBoxSavedConfiguration.FormattingEnabled = true;
            this._comboBoxSavedConfiguration.Location = new Point(3, 3);
            this._comboBoxSavedConfiguration.Name = "_comboBoxSavedConfiguration";
            this._comboBoxSavedConfiguration.Size = new Size(250, 21);
            this._comboBoxSavedConfiguration.TabIndex = 0;
            this._comboBoxSavedConfiguration.SelectedIndexChanged += new EventHandler(this.comboBoxSavedConfiguration_SelectedIndexChanged);
            // 
            // _buttonSaveAs
            // 
            this._buttonSaveAs.AutoSize = true;
            this._buttonSaveAs.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this._buttonSaveAs.Dock = DockStyle.Left;
            this._buttonSaveAs.Location = new Point(259, 3);
            this._buttonSaveAs.MinimumSize = new Size(64, 23);
            this._buttonSaveAs.Name = "_buttonSaveAs";
            this._buttonSaveAs.Size = new Size(64, 24);
            this._buttonSaveAs.TabIndex = 0;
            this._buttonSaveAs.Text = "Save As";
            this._buttonSaveAs.UseVisualStyleBackColor = true;
            this._buttonSaveAs.Click += new EventHandler(this.buttonSaveAs_Click);
            // 
            // _buttonSave
            // 
            this._buttonSave.AutoSize = true;
            this._buttonSave.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this._buttonSave.Dock = DockStyle.Left;
            this._buttonSave.Location = new Point(329, 3);
            this._buttonSave.MinimumSize = new Size(64, 23);
            this._buttonSave.Name = "_buttonSave";
            this._buttonSave.Size = new Size(64, 24);
            this._buttonSave.TabIndex = 0;
            this._buttonSave.Text = "Save";
            this._buttonSave.UseVisualStyleBackColor = true;
            this._buttonSave.Click += new EventHandler(this.buttonSave_Click);
            // 
            // _buttonRename
            // 
            this._buttonRename.AutoSize = true;
            this._buttonRename.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this._buttonRename.Dock = DockStyle.Left;
            this._buttonRename.Location = new Point(399, 3);
            this._buttonRename.MinimumSize = new Size(64, 23);
            this._buttonRename.Name = "_buttonRename";
            this._buttonRename.Size = new Size(64, 24);
            this._buttonRename.TabIndex = 0;
            this._buttonRename.Text = "Rename";
            this._buttonRename.UseVisualStyleBackColor = true;
            this._buttonRename.Click += new EventHandler(this.buttonRename_Click);
            // 
            // _buttonDelete
            // 
            this._buttonDelete.AutoSize = true;
            this._buttonDelete.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this._buttonDelete.Dock = DockStyle.Left;
            this._buttonDelete.Location = new Point(469, 3);
            this._buttonDelete.MinimumSize = new Size(64, 23);
            this._buttonDelete.Name = "_buttonDelete";
            this._buttonDelete.Size = new Size(64, 24);
            this._buttonDelete.TabIndex = 0;
            this._buttonDelete.Text = "Delete";
            this._buttonDelete.UseVisualStyleBackColor = true;
            this._buttonDelete.Click += new EventHandler(this.buttonDelete_Click);
            // 
            // _tableLayoutPanelTopControls
            // 
            this._tableLayoutPanelTopControls.AutoSize = true;
            this._tableLayoutPanelTopControls.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this._tableLayoutPanelTopControls.ColumnCount = 5;
            this._tableLayoutPanelTopControls.ColumnStyles.Add(new ColumnStyle());
            this._tableLayoutPanelTopControls.ColumnStyles.Add(new ColumnStyle());
            this._tableLayoutPanelTopControls.ColumnStyles.Add(new ColumnStyle());
            this._tableLayoutPanelTopControls.ColumnStyles.Add(new ColumnStyle());
            this._tableLayoutPanelTopControls.ColumnStyles.Add(new ColumnStyle());
            this._tableLayoutPanelTopControls.Controls.Add(this._tableLayoutPanelConfigurationControls, 0, 0);
            this._tableLayoutPanelTopControls.Dock = DockStyle.Fill;
            this._tableLayoutPanelTopControls.Location = new Point(0, 0);
            this._tableLayoutPanelTopControls.Name = "_tableLayoutPanelTopControls";
            this._tableLayoutPanelTopControls.RowCount = 1;
            this._tableLayoutPanelTopControls.RowStyles.Add(new RowStyle());
            this._tableLayoutPanelTopControls.Size = new Size(550, 36);
            this._tableLayoutPanelTopControls.TabIndex = 0;
            // 
            // ControlMulticonfiguration
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this._tableLayoutPanelTopControls);
            this.Name = "ControlMulticonfiguration";
            this.Size = new Size(550, 36);
            this._tableLayoutPanelConfigurationControls.ResumeLayout(false);
            this._tableLayoutPanelConfigurationControls.PerformLayout();
            this._tableLayoutPanelTopControls.ResumeLayout(false);
            this._tableLayoutPanelTopControls.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
