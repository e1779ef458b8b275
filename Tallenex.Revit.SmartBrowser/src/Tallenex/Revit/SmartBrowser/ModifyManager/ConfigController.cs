/*
 * Manages named saved configurations of the browser as pairs of XML files in the
 * multi-configuration folder, offered in a combo box with Save As, Save, Rename and Delete
 * buttons. Saving copies the working selected-parameters and grouping files to files named with
 * prefix_sp_ or prefix_sg_ plus the configuration name and .xml. Opening copies such a pair back
 * over the working files and asks the browser to refresh. Initialize must run first to create the
 * controls; InvokeConfiguration then reads the working grouping file, fills the combo from the
 * folder, selects the entry whose name matches and opens it. An optional sort/filter controller is
 * saved, renamed and deleted alongside each configuration.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
	/// <summary>
	/// Builds the configuration bar into a host TableLayoutPanel and keeps the combo list, the
	/// saved file pairs and the working files in step with each other.
	/// </summary>
	public class ConfigController
	{
		#region Privte Fields

		/// <summary>
		/// Browser that is refreshed after a configuration is opened, and that supplies the command
		/// data, table and controller used for a plain reinitialisation.
		/// </summary>
		private SB_BidBrowser2 _bidBrowser;

		/// <summary>
		/// Set through ConfigurationFolder, which ignores null values.
		/// </summary>
		private string _configurationFolder = ModifyGlobalConstants.Folder_CurrentMultiConfig;

		/// <summary>
		/// Contents of the working grouping file, re-read after every save or rename; its
		/// ConfigurationName decides which combo entry SetSavedConfigurationItem selects.
		/// </summary>
		private ElementFilterSelected _elementFilterSelected;
		/// <summary>
		/// Gate for the combo's SelectedIndexChanged handler. It is false until InvokeConfiguration
		/// has run, and it is turned off briefly while code changes the selection itself, so that
		/// such changes do not reopen a configuration.
		/// </summary>
		private bool _isLoaded;
		/// <summary>
		/// Filled by GetSavedConfigurations; OpenConfiguration1 builds its file paths from it, so
		/// the list has to be loaded before a configuration is opened by name.
		/// </summary>
		private string _folder                      = string.Empty;
		private string _originalFilePath            = string.Empty;

		private GroupBox _groupBoxController;
		private TableLayoutPanel _tableLayoutPanelController;

		private TableLayoutPanel _tableLayoutPanelConfigurationControls;
		private ComboBox         _comboBoxSavedConfiguration;
		private Button           _buttonSaveAs;
		private Button           _buttonSave;
		private Button           _buttonRename;
		private Button           _buttonDelete;

		#endregion

		/// <summary>
		/// Read only inside Initialize, as is InsertIntoGroupBox, so both must be set before that
		/// call.
		/// </summary>
		public string GroupBoxHeaderText = "Configuration";
		public bool InsertIntoGroupBox;

		/// <summary>
		/// Optional; each use checks for null, and without it no sort/filter state is saved,
		/// renamed, deleted or applied.
		/// </summary>
		public SB_SortFilterContr SortFilterController;
		

		#region Public Methods

		/// <summary>
		/// Only stores the browser; no controls exist until Initialize runs.
		/// </summary>
		public ConfigController(SB_BidBrowser2 bidBrowser)
		{
			_bidBrowser = bidBrowser;
		}

		/// <summary>
		/// Creates the combo and four buttons and places them at the given cell of tablePanel. With
		/// a null panel nothing is created, and the other methods, which use these controls, cannot
		/// work.
		/// </summary>
		public void Initialize(TableLayoutPanel tablePanel, int row, int column)
		{
			if (null != tablePanel)
			{
				_tableLayoutPanelController = new TableLayoutPanel();
				_tableLayoutPanelConfigurationControls = new TableLayoutPanel();
				_comboBoxSavedConfiguration = new ComboBox();
				_buttonSaveAs = new Button();
				_buttonSave = new Button();
				_buttonRename = new Button();
				_buttonDelete = new Button();

				#region _tableLayoutPanelController

				//
				// _tableLayoutPanelController
				//
				_tableLayoutPanelController.Anchor = AnchorStyles.Left;
				_tableLayoutPanelController.AutoSize = true;
				_tableLayoutPanelController.AutoSizeMode = AutoSizeMode.GrowAndShrink;
				_tableLayoutPanelController.Padding = new Padding(0);
				_tableLayoutPanelController.Margin = new Padding(0, 0, 0, 4);
				_tableLayoutPanelController.ColumnCount = 2;
				_tableLayoutPanelController.ColumnStyles.Add(new ColumnStyle());
				_tableLayoutPanelController.ColumnStyles.Add(new ColumnStyle());
				_tableLayoutPanelController.Location = new Point(3, 3);
				_tableLayoutPanelController.Name = "tableLayoutPanelController";
				_tableLayoutPanelController.RowCount = 1;
				_tableLayoutPanelController.RowStyles.Add(new RowStyle());
				_tableLayoutPanelController.Size = new Size(172, 29);
				_tableLayoutPanelController.TabIndex = 2;

				//
				// _tableLayoutPanelConfigurationControls
				//
				_tableLayoutPanelConfigurationControls.Anchor = AnchorStyles.Left;
				_tableLayoutPanelConfigurationControls.AutoSize = true;
				_tableLayoutPanelConfigurationControls.AutoSizeMode = AutoSizeMode.GrowAndShrink;
				_tableLayoutPanelConfigurationControls.Padding = new Padding(0);
				_tableLayoutPanelConfigurationControls.Margin = new Padding(0);
				_tableLayoutPanelConfigurationControls.ColumnCount = 5;
				_tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle());
				_tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle());
				_tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle());
				_tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle());
				_tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle());
				// One row with five columns, in this order from left to right: the combo, Save As,
				// Save, Rename and Delete.
				_tableLayoutPanelConfigurationControls.Controls.Add(_comboBoxSavedConfiguration, 0, 0);
				_tableLayoutPanelConfigurationControls.Controls.Add(_buttonSaveAs, 1, 0);
				_tableLayoutPanelConfigurationControls.Controls.Add(_buttonSave, 2, 0);
				_tableLayoutPanelConfigurationControls.Controls.Add(_buttonRename, 3, 0);
				_tableLayoutPanelConfigurationControls.Controls.Add(_buttonDelete, 4, 0);
				_tableLayoutPanelConfigurationControls.Location = new Point(3, 3);
				_tableLayoutPanelConfigurationControls.Name = "tableLayoutPanelConfigurationControls";
				_tableLayoutPanelConfigurationControls.RowCount = 1;
				_tableLayoutPanelConfigurationControls.RowStyles.Add(new RowStyle());
				_tableLayoutPanelConfigurationControls.Size = new Size(172, 29);
				_tableLayoutPanelConfigurationControls.TabIndex = 2;
				// The inner panel either goes straight into the outer panel or, when
				// InsertIntoGroupBox is set, goes into a captioned group box that fills the outer
				// panel's first cell.
				if (!InsertIntoGroupBox)
					_tableLayoutPanelController.Controls.Add(_tableLayoutPanelConfigurationControls, 0, 0);

				if (InsertIntoGroupBox)
				{
					_tableLayoutPanelConfigurationControls.Dock = DockStyle.Fill;
					_groupBoxController = new GroupBox();
					_tableLayoutPanelController.Controls.Add(_groupBoxController, 0, 0);
					

					//
					// GroupBox
					//
					_groupBoxController.AutoSize = true;
					_groupBoxController.AutoSizeMode = AutoSizeMode.GrowAndShrink;
					_groupBoxController.Controls.Add(_tableLayoutPanelConfigurationControls);
					_groupBoxController.Dock = DockStyle.Fill;
					_groupBoxController.Location = new Point(0, 0);
					_groupBoxController.Name = "groupBoxController";
					_groupBoxController.Padding = new Padding(3, 0, 3, 3);
					_groupBoxController.Size = new Size(311, 45);
					_groupBoxController.TabIndex = 1;
					_groupBoxController.TabStop = false;
					_groupBoxController.Text = GroupBoxHeaderText;
				}

				#endregion

				#region _comboBoxSavedConfiguration

				//
				// _comboBoxSavedConfiguration
				//
				_comboBoxSavedConfiguration.Dock = DockStyle.Fill;
				_comboBoxSavedConfiguration.FormattingEnabled = true;
				_comboBoxSavedConfiguration.Location = new Point(3, 4);
				_comboBoxSavedConfiguration.Name = "comboBoxSavedConfiguration";
				_comboBoxSavedConfiguration.Size = new Size(171, 23);
				_comboBoxSavedConfiguration.TabIndex = 0;
				_comboBoxSavedConfiguration.Anchor = AnchorStyles.Left;
				// DropDownList allows picking only listed configurations; names are typed in the
				// FormGetValue dialog instead.
				_comboBoxSavedConfiguration.DropDownStyle = ComboBoxStyle.DropDownList;
				_comboBoxSavedConfiguration.SelectedIndexChanged += comboBoxSavedConfiguration_SelectedIndexChanged;
				// Every control starts disabled; SetConfigurationControls later enables Save,
				// Rename and Delete when a real configuration is selected.
				_comboBoxSavedConfiguration.Enabled = false; 

				#endregion

				#region _buttonSaveAs

				//
				// _buttonSaveAs
				//
				_buttonSaveAs.Anchor = AnchorStyles.Left;
				_buttonSaveAs.Location = new Point(170, 3);
				_buttonSaveAs.Name = "buttonSaveAs";
				_buttonSaveAs.Size = new Size(80, 23);
				_buttonSaveAs.MinimumSize = new Size(80,23);
				_buttonSaveAs.TabIndex = 0;
				_buttonSaveAs.Text = Localization.GetString("buttonSaveAs");
				_buttonSaveAs.UseVisualStyleBackColor = true;
				_buttonSaveAs.AutoSize = true;
				_buttonSaveAs.AutoSizeMode = AutoSizeMode.GrowAndShrink;
				_buttonSaveAs.Click += buttonSaveAs_Click;
				_buttonSaveAs.Enabled = false; 

				#endregion

				#region _buttonSave

				//
				// _buttonSave
				//
				_buttonSave.Anchor = AnchorStyles.Left;
				_buttonSave.Location = new Point(251, 3);
				_buttonSave.Name = "buttonSave";
				_buttonSave.Size = new Size(80, 23);
				_buttonSave.MinimumSize = new Size(80, 23);
				_buttonSave.TabIndex = 0;
				_buttonSave.Text = Localization.GetString("buttonSave");
				_buttonSave.UseVisualStyleBackColor = true;
				_buttonSave.AutoSize = true;
				_buttonSave.AutoSizeMode = AutoSizeMode.GrowAndShrink;
				_buttonSave.Click += buttonSave_Click;
				_buttonSave.Enabled = false; 

				#endregion

				#region _buttonRename

				//
				// _buttonRename
				//
				_buttonRename.Anchor = AnchorStyles.Left;
				_buttonRename.Location = new Point(332, 3);
				_buttonRename.Name = "buttonRename";
				_buttonRename.Size = new Size(80, 23);
				_buttonRename.MinimumSize = new Size(80, 23);
				_buttonRename.TabIndex = 0;
				_buttonRename.Text = Localization.GetString("buttonRename");
				_buttonRename.UseVisualStyleBackColor = true;
				_buttonRename.AutoSize = true;
				_buttonRename.AutoSizeMode = AutoSizeMode.GrowAndShrink;
				_buttonRename.Click += buttonRename_Click;
				_buttonRename.Enabled = false; 
				#endregion

				#region _buttonDelete

				//
				// _buttonDelete
				//
				_buttonDelete.Anchor = AnchorStyles.Left;
				_buttonDelete.Location = new Point(413, 3);
				_buttonDelete.Name = "buttonDelete";
				_buttonDelete.Size = new Size(80, 23);
				_buttonDelete.MinimumSize = new Size(80, 23);
				_buttonDelete.TabIndex = 0;
				_buttonDelete.Text = Localization.GetString("buttonDelete");
				_buttonDelete.UseVisualStyleBackColor = true;
				_buttonDelete.AutoSize = true;
				_buttonDelete.AutoSizeMode = AutoSizeMode.GrowAndShrink;
				_buttonDelete.Click += _buttonDelete_Click;
				_buttonDelete.Enabled = false; 
				#endregion

				// The whole bar is added to the host only after all its children are configured.
				tablePanel.Controls.Add(_tableLayoutPanelController, column, row);
			}


		}



		/// <summary>
		/// Loads the current state and opens the selected configuration. Pass setSaved false when
		/// the combo list is already filled.
		/// </summary>
		public void InvokeConfiguration(bool setSaved = true)
		{
			// The working grouping file carries the name of the configuration last saved or
			// renamed, which is used to preselect the matching combo entry.
			_elementFilterSelected = ApplicationData.DeserializeXml(typeof(ElementFilterSelected),
			                                                        SB_CommonControlers.groupingFileName) as ElementFilterSelected;

			// Passing true turns off the selection handler while the list is rebuilt, so the
			// selection made here does not open anything yet.
			if (setSaved)
				SetSavedConfiguration(true);
			SetConfigurationControls();
			// From this point, a user's choice in the combo opens that configuration.
			_isLoaded = true;

			
			if (SortFilterController != null)
				_bidBrowser.SetRowFilterEvent += SortFilterController.SetRowFilter;



			// Opens whatever ended up selected, whether a matched saved configuration or the
			// placeholder row.
			OpenConfiguration();

		}



		/// <summary>
		/// Loads the selected combo entry into the browser. A named entry is copied in from its
		/// saved files. The placeholder row, whose value is DBNull and so turns into an empty
		/// string, either opens a default file when the row is flagged IsDefault or reinitialises
		/// the browser from its current data.
		/// </summary>
		public void OpenConfiguration()
		{
			// A DataRowView as SelectedValue means the value member is not in effect, so there is
			// no configuration name to open.
			if (_comboBoxSavedConfiguration.SelectedValue is DataRowView)
				return;

			if (!String.IsNullOrEmpty(_comboBoxSavedConfiguration.SelectedValue.ToString()))
			{
				OpenConfiguration1(_comboBoxSavedConfiguration.SelectedValue.ToString());
			}
			else
			{
				// Reached for the placeholder row; rows built by GetSavedConfigurations and AddRow
				// leave IsDefault empty.
				var selectedConfiguration = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
				if (selectedConfiguration != null)
				{
					if (DataSetUtilities.GetValueBool(selectedConfiguration.Row, ModifyGlobalConstants.variable_IsDefault))
						OpenConfigurationDefault(selectedConfiguration[ModifyGlobalConstants.column_FullPathSort].ToString());
					else
						_bidBrowser.InitForBrowser(_bidBrowser.CommandData, _bidBrowser._dataTable, _bidBrowser._controler);
				}
				else
					_bidBrowser.InitForBrowser(_bidBrowser.CommandData, _bidBrowser._dataTable, _bidBrowser._controler);
			}
		}
		#endregion

		#region [Methods - GUI]

		//
		// comboBoxSavedConfiguration
		//
		private void comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// Skipped while _isLoaded is false, that is, before loading and while code moves
				// the selection itself.
				if (_isLoaded)
				{
					if (_comboBoxSavedConfiguration.SelectedValue is DataRowView)
						return;

					// Same choice as OpenConfiguration, except that a non-default placeholder row
					// leaves the browser untouched instead of reinitialising it.
					if (!String.IsNullOrEmpty(_comboBoxSavedConfiguration.SelectedValue.ToString()))
					{
						OpenConfiguration1(_comboBoxSavedConfiguration.SelectedValue.ToString());
					}
					else
					{
						var selectedConfiguration = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
						if (selectedConfiguration != null)
						{
							if (DataSetUtilities.GetValueBool(selectedConfiguration.Row, ModifyGlobalConstants.variable_IsDefault))
								OpenConfigurationDefault(selectedConfiguration[ModifyGlobalConstants.column_FullPathSort].ToString());
						}
					}

					// Save, Rename and Delete follow the new selection, and any earlier status
					// message is cleared.
					SetConfigurationControls();

					if (MessageLabel != null)
						MessageLabel.Text = "";




				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)  ", ex);
			}
		}



		//
		// buttonSaveAs
		//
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

		//
		// buttonSave
		//
		private void buttonSave_Click(object sender, EventArgs e)
		{
			SaveClick();
		}


		//
		// buttonRename
		//
		private void buttonRename_Click(object sender, EventArgs e)
		{
			RenameClick();
		}


		//
		// buttonDelete
		//
		private void _buttonDelete_Click(object sender, EventArgs e)
		{
			DeleteClick();
		}

		#endregion

		#region virtual

		/// <summary>
		/// Passes the working grouping file and an empty name to SetConfigurationName. Any failure,
		/// including a missing file, is swallowed.
		/// </summary>
		public virtual void DeleteConfigurationName()
		{
			try
			{
				string FileName = ApplicationData.GetFileName(SB_CommonControlers.groupingFileName, ApplicationData.FileExistsAction.ThrowException);
				ElementFilterSelected.SetConfigurationName(FileName, "");
			}
			catch
			{ }
		}



		/// <summary>
		/// Asks for a new name. It refuses the name when its prefix_sp_ file already exists;
		/// otherwise it stores the current working files under that name, adds the name to the
		/// combo and selects it. Cancel or an empty name does nothing.
		/// </summary>
		public virtual void SaveFileAs()
		{
			string configurationName = null;
			using (var getValue = new FormGetValue(_buttonSaveAs.Text, typeof(string),
			                                       Localization.GetString("messageEnterConfigurationName")))
			{
				if (getValue.ShowDialog() == DialogResult.OK)
				{
					configurationName = getValue.ReturnValue;
				}
			}

			if (!String.IsNullOrEmpty(configurationName))
			{
				string fullPath;
				string saveFileName;
				GetFiles(configurationName, out fullPath, out saveFileName);


				// Names are never overwritten here; SaveClick is the path that replaces an
				// existing pair.
				if (System.IO.File.Exists(fullPath))
				{

					Tallenex.Revit.LE.Extentions.Utilities.Utilities.ShowText(Localization.GetString("messageConfiguration001", configurationName));
					return;
				}

				string fileNamePathSelected = ApplicationData.GetFileName(SB_CommonControlers.selectedParametersFileName, ApplicationData.FileExistsAction.ThrowException);
				string fileNamePathGrouping = ApplicationData.GetFileName(SB_CommonControlers.groupingFileName, ApplicationData.FileExistsAction.ThrowException);
				// Done before the copies so that the saved grouping file and the
				// ElementFilterSelected re-read below both carry the new name.
				ElementFilterSelected.SetConfigurationName(fileNamePathGrouping, configurationName);

				// Working selected-parameters file goes to the prefix_sp_ path, and the working
				// grouping file goes to the prefix_sg_ path.
				InputOutputUtilities.CopyFile(fileNamePathSelected, fullPath);
				InputOutputUtilities.CopyFile(fileNamePathGrouping, saveFileName);



				// Sort/filter state is saved under the bare name plus .xml, which is the same name
				// SetSortFilter loads.
				SerializeSortFilterController(configurationName, false);
				if (SortFilterController != null)
					SortFilterController.FromSelection = false;

				// Adds the new row to the bound table directly instead of rescanning the folder.
				AddRow(fullPath, configurationName);
				_elementFilterSelected = ApplicationData.DeserializeXml(typeof(ElementFilterSelected),
				                                                        SB_CommonControlers.groupingFileName) as ElementFilterSelected;

				// Selects the new row with the handler turned off, so the configuration just saved
				// is not copied back over the working files.
				SetSavedConfigurationItem(true);


				if (MessageLabel != null)
					MessageLabel.Text = String.Format("Configuration '{0}' was saved", configurationName);

			}
		}

		/// <summary>
		/// Does the same save as SaveFileAs under the selected entry's display name, without
		/// asking, and then rebuilds the whole combo list from the folder.
		/// </summary>
		internal void ResaveFileAsAndRefill()
		{
			var selectedConfiguration = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
			if (selectedConfiguration == null) return;
			var configurationName = selectedConfiguration[_comboBoxSavedConfiguration.DisplayMember].ToString();
			// The placeholder row, recognised by its localized caption, and rows with no name are
			// skipped.
			if (String.IsNullOrEmpty(configurationName) || configurationName.Equals(Localization.GetString("globalCaptionPleaseSelectConfiguration"))) return;

			

				

				string fullPath;
				string saveFileName;
				GetFiles(configurationName, out fullPath, out saveFileName);


				if (System.IO.File.Exists(fullPath))
				{

					Tallenex.Revit.LE.Extentions.Utilities.Utilities.ShowText(Localization.GetString("messageConfiguration001", configurationName));
					return;
				}

				string fileNamePathSelected = ApplicationData.GetFileName(SB_CommonControlers.selectedParametersFileName, ApplicationData.FileExistsAction.ThrowException);
				string fileNamePathGrouping = ApplicationData.GetFileName(SB_CommonControlers.groupingFileName, ApplicationData.FileExistsAction.ThrowException);
				ElementFilterSelected.SetConfigurationName(fileNamePathGrouping, configurationName);

				InputOutputUtilities.CopyFile(fileNamePathSelected, fullPath);
				InputOutputUtilities.CopyFile(fileNamePathGrouping, saveFileName);



				SerializeSortFilterController(configurationName, false);
				if (SortFilterController != null)
					SortFilterController.FromSelection = false;

				_elementFilterSelected = ApplicationData.DeserializeXml(typeof(ElementFilterSelected),
				                                                        SB_CommonControlers.groupingFileName) as ElementFilterSelected;

				// Refills the list from disk rather than adding a row, then reselects the entry
				// matching the re-read configuration name.
				SetSavedConfiguration(true);


				if (MessageLabel != null)
					MessageLabel.Text = String.Format("Configuration '{0}' was saved", configurationName);
			
		}

		/// <summary>
		/// Deletes the selected configuration's two files, its sort/filter state and its combo row.
		/// The placeholder row, whose value is DBNull, cannot be deleted.
		/// </summary>
		public virtual void DeleteClick()
		{
			try
			{
				var selectedConfiguration = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
				if (selectedConfiguration != null && selectedConfiguration[ModifyGlobalConstants.column_ValueSort] is DBNull) return;


				// Index and text are captured first because moving the selection to 0 below
				// changes both.
				int indexToRemove   = _comboBoxSavedConfiguration.SelectedIndex;
				var configurationName = _comboBoxSavedConfiguration.Text;

				string fullPath;
				string saveFileName;
				GetFiles(configurationName, out fullPath, out saveFileName);
				// Moving to the placeholder first keeps the combo from pointing at the row that is
				// about to be removed; if _isLoaded is set, this also runs the selection handler.
				_comboBoxSavedConfiguration.SelectedIndex = 0;
				InputOutputUtilities.DeleteFile(fullPath);
				InputOutputUtilities.DeleteFile(saveFileName);
				if (SortFilterController != null)
					SortFilterController.Delete("", configurationName);

				var dataView = _comboBoxSavedConfiguration.DataSource as DataView;
				// Removes the row at the saved position in the bound view, which is the same index
				// the combo used.
				dataView.Delete(indexToRemove);

				if (MessageLabel != null)
					MessageLabel.Text = String.Format("Configuration '{0}' was deleted", configurationName);

			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" buttonDelete_Click(object sender, EventArgs e)  ", ex);
			}
		}

		/// <summary>
		/// Renames the selected configuration. Its old files are deleted, the current working files
		/// are saved under the new name, the sort/filter state is renamed and the combo row is
		/// updated in place. The new files are copies of the working files, not of the old saved
		/// pair.
		/// </summary>
		public virtual void RenameClick()
		{
			try
			{
				// A count under 2 means only the placeholder row exists, so there is nothing to
				// rename.
				if (_comboBoxSavedConfiguration.Items.Count < 2)
					return;
				string configurationName = null;
				string configurationNameOld = null;

				var selectedConfiguration = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
				if (selectedConfiguration[ModifyGlobalConstants.column_ValueSort] is DBNull) return;

				configurationNameOld = selectedConfiguration[ModifyGlobalConstants.column_ValueSort].ToString();

				using (var getValue = new FormGetValue(_buttonRename.Text, typeof(string),
				                                       Localization.GetString("messageEnterConfigurationName")))
				{
					// Dialog opens prefilled with the current name.
					getValue.TexBoxValue.Text = configurationNameOld;
					if (getValue.ShowDialog() == DialogResult.OK)
					{
						configurationName = getValue.ReturnValue;
					}
				}

				if (!String.IsNullOrEmpty(configurationName))
				{
					string fullPath;
					string saveFileName;
					GetFiles(configurationName, out fullPath, out saveFileName);
					// The clash check is skipped when only the letter case changes. For example,
					// Walls to walls is allowed even though a file for that name exists.
					if (!String.Equals(configurationName, configurationNameOld, StringComparison.OrdinalIgnoreCase) && System.IO.File.Exists(fullPath))
					{
						Tallenex.Revit.LE.Extentions.Utilities.Utilities.ShowText(Localization.GetString("messageConfiguration001", configurationName));
						return;
					}
					// fullPath and saveFileName now point at the old name's files, which are
					// deleted next.
					GetFiles(configurationNameOld, out fullPath, out saveFileName);

					InputOutputUtilities.DeleteFile(fullPath);
					InputOutputUtilities.DeleteFile(saveFileName);

					string fileNamePathSelected = ApplicationData.GetFileName(SB_CommonControlers.selectedParametersFileName, ApplicationData.FileExistsAction.ThrowException);
					string fileNamePathGrouping = ApplicationData.GetFileName(SB_CommonControlers.groupingFileName, ApplicationData.FileExistsAction.ThrowException);
					ElementFilterSelected.SetConfigurationName(fileNamePathGrouping, configurationName);

					// Paths are recomputed for the new name, which leaves fullPath ready for the
					// row update below.
					GetFiles(configurationName, out fullPath, out saveFileName);
					InputOutputUtilities.CopyFile(fileNamePathSelected, fullPath);
					InputOutputUtilities.CopyFile(fileNamePathGrouping, saveFileName);



					if (SortFilterController != null)
						SortFilterController.Rename("", configurationNameOld, configurationName);




					_elementFilterSelected = ApplicationData.DeserializeXml(typeof(ElementFilterSelected),
					                                                        SB_CommonControlers.groupingFileName) as ElementFilterSelected;

					// Display text, value and path of the same row are rewritten to the new name
					// and its prefix_sp_ path.
					var selectedConfiguration1 = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
					selectedConfiguration1[ModifyGlobalConstants.column_FilesSort] = _elementFilterSelected.ConfigurationName;
					selectedConfiguration1[ModifyGlobalConstants.column_ValueSort] = _elementFilterSelected.ConfigurationName;
					selectedConfiguration1[ModifyGlobalConstants.column_FullPathSort] = fullPath;
					// With the handler off, moving to index 0 and then matching the name again
					// reselects the edited row without opening it.
					_isLoaded = false;

					_comboBoxSavedConfiguration.SelectedIndex = 0;
					SetSavedConfigurationItem();
					if (MessageLabel != null)
						MessageLabel.Text = String.Format("Configuration '{0}' was renamed to '{1}'", configurationNameOld, configurationName);

					_isLoaded = true;
				}


			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" buttonRename_Click(object sender, EventArgs e)  ", ex);
			}
		}


		/// <summary>
		/// Overwrites the selected configuration with the current working files. When no named
		/// configuration exists or the placeholder is selected, it falls back to SaveFileAs.
		/// </summary>
		public virtual void SaveClick()
		{
			try
			{
				// Only the placeholder row is in the list.
				if (_comboBoxSavedConfiguration.Items.Count < 2)
				{
					SaveFileAs();
					return;
				}

				var selectedConfiguration = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
				if (selectedConfiguration == null)
					return;

				if (selectedConfiguration[ModifyGlobalConstants.column_ValueSort] is DBNull)
				{
					SaveFileAs();
					return;
				}

				var configurationName = selectedConfiguration[ModifyGlobalConstants.column_ValueSort].ToString();
				string fullPath;
				string saveFileName;
				GetFiles(configurationName, out fullPath, out saveFileName);

				// Old files are deleted before the copies so the new pair replaces them.
				InputOutputUtilities.DeleteFile(fullPath);
				InputOutputUtilities.DeleteFile(saveFileName);

				string fileNamePathSelected = ApplicationData.GetFileName(SB_CommonControlers.selectedParametersFileName, ApplicationData.FileExistsAction.ThrowException);
				string fileNamePathGrouping = ApplicationData.GetFileName(SB_CommonControlers.groupingFileName, ApplicationData.FileExistsAction.ThrowException);
				ElementFilterSelected.SetConfigurationName(fileNamePathGrouping, configurationName);

				InputOutputUtilities.CopyFile(fileNamePathSelected, fullPath);
				InputOutputUtilities.CopyFile(fileNamePathGrouping, saveFileName);


				// SelectedValue is the value column, which holds the same name as
				// configurationName.
				SerializeSortFilterController(_comboBoxSavedConfiguration.SelectedValue.ToString(), false);

			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" buttonSave_Click(object sender, EventArgs e)  ", ex);
			}
		}


		/// <summary>
		/// Copies the named saved pair over the working files and refreshes the browser. Both saved
		/// files are resolved with ThrowException, so a missing pair throws before anything is
		/// copied.
		/// </summary>
		public void OpenConfiguration1(string configurationName)
		{
			// Depends on _folder, which is set when GetSavedConfigurations runs.
			string spFile = System.IO.Path.Combine(_folder, ModifyGlobalConstants.prefix_sp_ + configurationName + ".xml");
			string sgFile = System.IO.Path.Combine(_folder, ModifyGlobalConstants.prefix_sg_ + configurationName + ".xml");

			string spFileFrom = ApplicationData.GetFileName(spFile, ApplicationData.FileExistsAction.ThrowException);
			string sgFileFrom = ApplicationData.GetFileName(sgFile, ApplicationData.FileExistsAction.ThrowException);

			// Working file names are resolved with AutoGenerateName, unlike the saved files.
			string sSelectedFileName = ApplicationData.GetFileName(SB_CommonControlers.selectedParametersFileName, ApplicationData.FileExistsAction.AutoGenerateName);
			string sGroupingFileName = ApplicationData.GetFileName(SB_CommonControlers.groupingFileName, ApplicationData.FileExistsAction.AutoGenerateName);

			// Direction is the reverse of saving: saved file to working file.
			InputOutputUtilities.CopyFile(spFileFrom, sSelectedFileName);
			InputOutputUtilities.CopyFile(sgFileFrom, sGroupingFileName);
			DataRefresh();
		}

		/// <summary>
		/// Opens a configuration from explicit file paths. Each file is copied only if it exists,
		/// so a missing one leaves that working file unchanged, and the refresh receives the
		/// sort/filter path.
		/// </summary>
		public void OpenConfigurationFromPaths(string configurationName, string spPath, string sgPath, string sfsPath)
		{

			string sSelectedFileName = ApplicationData.GetFileName(SB_CommonControlers.selectedParametersFileName, ApplicationData.FileExistsAction.AutoGenerateName);
			string sGroupingFileName = ApplicationData.GetFileName(SB_CommonControlers.groupingFileName, ApplicationData.FileExistsAction.AutoGenerateName);

			if (System.IO.File.Exists(spPath))
				InputOutputUtilities.CopyFile(spPath, sSelectedFileName);
			if (System.IO.File.Exists(sgPath))
				InputOutputUtilities.CopyFile(sgPath, sGroupingFileName);
			DataRefresh(sfsPath);
		}


		/// <summary>
		/// Opens a default configuration from its selected-parameters file. The grouping file is
		/// expected in the same folder, named with prefix_grouping_ in front of the same file name;
		/// for folder\a.xml it is folder\ followed by prefix_grouping_ and a.xml.
		/// </summary>
		protected void OpenConfigurationDefault(string fileName)
		{
			string spFileFrom = fileName;
			string dirInto = System.IO.Path.GetDirectoryName(fileName);
			string sgFile = ModifyGlobalConstants.prefix_grouping_ + System.IO.Path.GetFileName(fileName);
			string sgFileFrom = System.IO.Path.Combine(dirInto, sgFile);

			string sSelectedFileName = ApplicationData.GetFileName(SB_CommonControlers.selectedParametersFileName, ApplicationData.FileExistsAction.AutoGenerateName);
			string sGroupingFileName = ApplicationData.GetFileName(SB_CommonControlers.groupingFileName, ApplicationData.FileExistsAction.AutoGenerateName);

			InputOutputUtilities.CopyFile(spFileFrom, sSelectedFileName);
			InputOutputUtilities.CopyFile(sgFileFrom, sGroupingFileName);
			DataRefresh();
		}







		/// <summary>
		/// Asks the browser to reload from the working files. Exceptions are swallowed, so a failed
		/// refresh leaves the browser as it was without any message.
		/// </summary>
		public virtual void DataRefresh()
		{
			try
			{
				_bidBrowser.RefreshConfiguration();
			}
			catch
			{ }
		}



		public virtual void DataRefresh(string sfsPath)
		{
			try
			{
				_bidBrowser.RefreshConfiguration(sfsPath);
			}
			catch
			{ }
		}





		/// <summary>
		/// Applies the sort/filter state saved for the selected configuration, under the same name
		/// plus .xml that SerializeSortFilterController writes with isFullPath false.
		/// </summary>
		public void SetSortFilter()
		{
			if (SortFilterController != null)
			{
				try
				{
					SortFilterController.SetSortAndFilter(ref _bidBrowser, "", _comboBoxSavedConfiguration.SelectedValue.ToString() + ".xml");
				}
				catch
				{ }
			}
		}

		/// <summary>
		/// Applies sort/filter state from an explicit path; errors are swallowed.
		/// </summary>
		public void SetSortFilter(string sfsPath)
		{
			if (SortFilterController != null)
			{
				try
				{
					SortFilterController.SetSortAndFilter(ref _bidBrowser, sfsPath);
				}
				catch
				{ }
			}
		}








		/// <summary>
		/// Resolves the prefix_sp_ and prefix_sg_ file paths for a name in the multi-configuration
		/// folder. For the name Walls, these are prefix_sp_ followed by Walls.xml and prefix_sg_
		/// followed by Walls.xml.
		/// </summary>
		protected void GetFiles(string configurationName, out string dspFFN, out string dsgFFN)
		{
			// When resolving throws, the error is only logged and both out values stay null.
			dspFFN = null;
			dsgFFN = null;
			try
			{
				string dsPath = ModifyGlobalConstants.Folder_CurrentMultiConfig;
				string dspFN = System.IO.Path.Combine(dsPath, ModifyGlobalConstants.prefix_sp_ + configurationName + ".xml");
				string dsgFN = System.IO.Path.Combine(dsPath, ModifyGlobalConstants.prefix_sg_ + configurationName + ".xml");

				dspFFN = ApplicationData.GetFileName(dspFN, ApplicationData.FileExistsAction.ThrowException);
				dsgFFN = ApplicationData.GetFileName(dsgFN, ApplicationData.FileExistsAction.ThrowException);

			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetFiles(string configurationName, out string dspFFN, out string dsgFFN)  ", ex);
			}
		}


		public ElementFilterSelected ElementFilterSelected
		{
			get { return _elementFilterSelected; }
			set { _elementFilterSelected = value; }
		}

		/// <summary>
		/// With isFullPath false, the state is written under an empty folder argument and the name
		/// plus .xml; with true, the string is passed as a complete path. Nothing happens without a
		/// SortFilterController.
		/// </summary>
		public void SerializeSortFilterController(string serializationName, bool isFullPath = false)
		{
			if (SortFilterController != null)
			{
				if (!isFullPath)
					SortFilterController.Serialize("", serializationName + ".xml", _bidBrowser);
				else
					SortFilterController.Serialize(serializationName, _bidBrowser);
			}
		}
		#region Private Бethods
		/// <summary>
		/// Adds a saved configuration to the combo's bound table, with the name used both as
		/// display text and as value. IsDefault stays empty, and the row is not selected.
		/// </summary>
		private void AddRow(string FullPath, string name)
		{
			try
			{
				var dataView = _comboBoxSavedConfiguration.DataSource as DataView;
				var dataTable = dataView.Table;
				var itemRow = dataTable.NewRow();
				itemRow[ModifyGlobalConstants.column_FullPathSort] = FullPath;
				itemRow[ModifyGlobalConstants.column_FilesSort]  = name;
				itemRow[ModifyGlobalConstants.column_ValueSort]  = name;
				dataTable.Rows.Add(itemRow);
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" Row Addition  ", ex);
			}
		}

		public Button ButtonSaveAs
		{
			get { return _buttonSaveAs; }
			set { _buttonSaveAs = value; }
		}

		public ComboBox ComboBoxSavedConfiguration
		{
			get { return _comboBoxSavedConfiguration; }
			set { _comboBoxSavedConfiguration = value; }
		}

		/// <summary>
		/// Null assignments are ignored, so the folder keeps its last value.
		/// </summary>
		public string ConfigurationFolder
		{
			set
			{
				if (value != null)
					_configurationFolder = value;
			}
		}

		public SB_BidBrowser2 BidBrowser
		{
			get { return _bidBrowser; }
		}

		public TableLayoutPanel TableLayoutPanelController
		{
			get { return _tableLayoutPanelController; }
		}

		/// <summary>
		/// Optional status label for save, rename, delete and reset messages; every write checks it
		/// for null.
		/// </summary>
		public ToolStripStatusLabel MessageLabel { get; set; }
		public string OriginalFilePath
		{
			get { return _originalFilePath; }
			set { _originalFilePath = value; }
		}

		/// <summary>
		/// Rebuilds the combo list from the prefix_sp_ files in the folder, then selects the entry
		/// matching the current configuration name. When lockItem is true, the selection handler
		/// stays off for that selection.
		/// </summary>
		public void SetSavedConfiguration(bool lockItem = false)
		{
			try
			{
				// DataSource is cleared first because a WinForms ComboBox does not allow Items to
				// be modified while a data source is bound.
				_comboBoxSavedConfiguration.DataSource = null;
				_comboBoxSavedConfiguration.Items.Clear();
				DataTable dataTable = GetSavedConfigurations(ModifyGlobalConstants.prefix_sp_);
				if (dataTable != null)
				{
					_comboBoxSavedConfiguration.DataSource = dataTable.DefaultView;
					_comboBoxSavedConfiguration.DisplayMember = ModifyGlobalConstants.column_FilesSort;
					_comboBoxSavedConfiguration.ValueMember = ModifyGlobalConstants.column_ValueSort;
				}
				// When no row matches, the selection the binding chose is kept.
				SetSavedConfigurationItem(lockItem);
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" SetSavedConfiguration()  ", ex);
			}
		}






		/// <summary>
		/// Selects the first combo row whose display text equals the current configuration name and
		/// updates the buttons; if no row matches, nothing changes. lockEvent turns off the
		/// selection handler for the duration.
		/// </summary>
		private void SetSavedConfigurationItem(bool lockEvent = false)
		{
			if (lockEvent)
				_isLoaded = false;

			for (int i = 0; i < _comboBoxSavedConfiguration.Items.Count; i++)
			{
				var itemRow = _comboBoxSavedConfiguration.Items[i] as DataRowView;
				// Comparison is exact and case-sensitive against the display column.
				if (itemRow[_comboBoxSavedConfiguration.DisplayMember].ToString() == _elementFilterSelected.ConfigurationName)
				{
					_comboBoxSavedConfiguration.SelectedIndex = i;
					SetConfigurationControls();
					break;
				}
			}

			if (lockEvent)
				_isLoaded = true;

		}

		/// <summary>
		/// Enables Save, Rename and Delete for a named configuration and disables them for the
		/// placeholder row, whose value is DBNull. With no selection, the buttons keep their state.
		/// </summary>
		public void SetConfigurationControls()
		{
			try
			{
				var selectedConfiguration = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
				if (selectedConfiguration != null)
				{
					if (selectedConfiguration[ModifyGlobalConstants.column_ValueSort] is DBNull)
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


		#endregion

		/// <summary>
		/// Returns a table with a placeholder row followed by one row per file in the folder whose
		/// name starts with filePrefix. If the folder cannot be listed, only the placeholder is
		/// returned; other failures are logged and give null.
		/// </summary>
		private DataTable GetSavedConfigurations(string filePrefix)
		{
			try
			{
				// Also sets _folder for OpenConfiguration1.
				_folder = ModifyGlobalConstants.Folder_CurrentMultiConfig;
				string folder                                             = ApplicationData.GetFileName(_folder, ApplicationData.FileExistsAction.ThrowException);
				string[] files                                            = null;
				try
				{
					files = System.IO.Directory.GetFiles(folder);
				}
				catch { }








				var table = new DataTable();
				table.Columns.Add(ModifyGlobalConstants.column_FullPathSort);
				table.Columns.Add(ModifyGlobalConstants.column_FilesSort);
				table.Columns.Add(ModifyGlobalConstants.column_ValueSort);
				// Columns: full path, display text, value and an IsDefault flag; the display and
				// value columns are the combo's DisplayMember and ValueMember.
				table.Columns.Add(ModifyGlobalConstants.variable_IsDefault, typeof (bool));


				var str = Localization.GetString("globalCaptionPleaseSelectConfiguration");
				// Placeholder row: the localized prompt as display text, with a DBNull value that
				// marks it as not being a saved configuration.
				table.Rows.Add(null, str);
				if ((files == null || files.Length == 0) && (table.Rows.Count < 1))
					return null;




				if (files != null)
					foreach (string sFile in files)
					{
						try
						{
							string nameFile = System.IO.Path.GetFileName(sFile);
							// File names shorter than the prefix throw inside Substring; the inner
							// catch skips them.
							if (nameFile.Substring(0, filePrefix.Length) == filePrefix)
							{
								// Prefix and extension are removed to get the configuration name;
								// for prefix_sp_ followed by Walls.xml, the name is Walls.
								var name = System.IO.Path.GetFileNameWithoutExtension(nameFile).Substring(filePrefix.Length);
								table.Rows.Add(new object[] { sFile, name, name });
							}
						}
						catch { }
					}


				
				GC.Collect();
				return table;
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetSavedConfigurations(string filePrefix)  ", ex);
			}

			return null;
		}
		#endregion
	}
}
