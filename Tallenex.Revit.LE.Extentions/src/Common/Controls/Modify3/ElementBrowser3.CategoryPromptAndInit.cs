/*
 * Lets the user pick Revit categories from a grid dialog, builds the element data table shown by
 * the embedded bidBrowser, and connects the grid and tree events that limit editing, deletion and
 * filtering. Parameter column lists are loaded from the file named by
 * _specifiedParametersFileName, or built from defaults and saved, before the browser is
 * initialized with them. Configure events pass the visible row set from a capture made before
 * configuration to a filter applied after it. Copy and paste rely on shared fields (cells,
 * minRowIndex, minColumnIndex) that copy fills and paste reads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.BID;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Common.Interfaces;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common.Normatives;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataReader;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify3
{
	public partial class ElementBrowser3: UserControl
	{
		#region Private Methods
		/// <summary>
		/// Returns true only when at least one category ends up in selectedCats. The categories
		/// from ChooseCategory are narrowed to categoryIds when that set is non-empty. If no
		/// category matches, a message lists each requested id and no dialog is shown. Otherwise a
		/// sorted two-column table feeds a FormShowData dialog. Cancelling, or selecting nothing
		/// usable, yields false with an empty list.
		/// </summary>
		private bool PromptSelectCategory(out List<Category> selectedCats, bool multiSelect = false, HashSet<int> categoryIds = null)
		{
			selectedCats = new List<Category>();
			Dictionary<string, Category> categories =ModifyElementsCategories.ChooseCategory(wrapedCommandData.commandData);
			if (categories != null && categories.Count > 0 && categoryIds != null && categoryIds.Count > 0)
			{
				var allCategoryFilteringCategories = new Dictionary<string, Category>();

				foreach (var item in categories)
				{
					if (item.Value != null && item.Value.Id != null && categoryIds.Contains(item.Value.Id.IntegerValue))
						allCategoryFilteringCategories.Add(item.Key, item.Value);
				}

				if (allCategoryFilteringCategories != null && allCategoryFilteringCategories.Count > 0)
				{
					categories.Clear();
					categories = allCategoryFilteringCategories;
				}
				else
				{
					string missingCaregoriesNames = string.Empty;
					foreach (int categoryId in categoryIds)
					{
						// Casting the int to the enum and calling ToString gives the enum member
						// name, or just the number when the id is not a defined BuiltInCategory.
						BuiltInCategory biCat = (BuiltInCategory)categoryId;
						missingCaregoriesNames += " - " + biCat.ToString() + "\n";
					}
					MessageBox.Show(string.Format(Localization.GetString("messageMissingCategories"), missingCaregoriesNames), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
					// Emptying the dictionary makes the next check fail, so the method skips the
					// dialog and returns false.
					categories.Clear();
				}
			}
			if (categories != null && categories.Count > 0)
			{
				DataTable dt = new DataTable();
				// The first column holds the Category object itself so the chosen row can be
				// mapped back to it. The second holds the display key used for sorting.
				dt.Columns.Add("CategoryElement", typeof(Category));
				dt.Columns.Add("Category");
				dt.DefaultView.Sort = "Category";

				foreach (var category in categories)
				{
					dt.Rows.Add(category.Value, category.Key);
				}
																			 
				dt.DefaultView.Sort = "Category";
				 
				GC.Collect();
				string caption = Localization.GetString("globalCaptionSelectCategories");
				string categoryCaption = Localization.GetString("globalCaptionCategory");
				// The flag, width and header arrays are given per column in table order: one entry
				// for the Category object column, then one for the name column.
				var formShowData = new FormShowData(dt.DefaultView, caption, DataGridViewSelectionMode.FullRowSelect, new[] { false, true }, new[] { 10, 300 }, new[] { "CategoryElement", categoryCaption });

				formShowData.EnableDoubleClick();
				formShowData.dataGrid.MultiSelect = multiSelect;
				formShowData.Width = 300;
				
				var result = formShowData.ShowDialog();
				 
				Category selectedCat = null;

				if (result == DialogResult.OK)
				{
					var seletedRows = formShowData.dataGrid.SelectedRows;
					if (seletedRows != null)
					{
						foreach (DataGridViewRow row in seletedRows)
						{
							// An exception on a row is swallowed, so that row is simply skipped.
							try
							{
								if (multiSelect)
								{
									selectedCat = row.Cells["CategoryElement"].Value as Category;

									// Duplicates are detected by Name, so two rows with the same
									// name add only one category.
									if (!selectedCats.Any(x => Equals(x.Name, selectedCat.Name)))
									{
										selectedCats.Add(selectedCat);
									}
									//continue not break. We need all selected categories!
									_isMultipleCategories = true;
								}
								else
								{
									// In single-select mode the first selected row is returned at
									// once and any other rows are ignored.
									selectedCat = row.Cells["CategoryElement"].Value as Category;

									selectedCats.Add(selectedCat);
									_isMultipleCategories = false;

									return true;
								}
							}
							catch
							{
							}
						}
					}
				}
			}
			if (selectedCats.Count > 0)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Each call adds another subscription to every event below. A handler therefore runs once
		/// for each Init call made on the same control.
		/// </summary>
		public virtual void Init(string specifiedParametersFileName)
		{
			_specifiedParametersFileName = specifiedParametersFileName;

			if (controler==null)
				controler = new ElementInfoControler();

			bidBrowser.GenericButton.Visible = false;
			bidBrowser.GenericButton1.Visible = false;

			bidBrowser.BeforeConfigure += bidBrowser_BeforeConfigure;
			bidBrowser.AfterConfigure += bidBrowser_AfterConfigure;
			bidBrowser.BeforeDelete += bidBrowser_BeforeDelete;
			bidBrowser.AfterDelete += bidBrowser_AfterDelete;

			bidBrowser.DataSourceChanged += DataGridView_DataSourceChanged;
			bidBrowser.TreeAfterSelect += bidBrowser_TreeAfterSelect;

			bidBrowser.RowDeleted += bidBrowser_RowDeleted;

			// Handler to catch the value edit request.
			bidBrowser.DataGridView.CellValueChanged += DataGridView_CellValueChanged;
			bidBrowser.DataGridView.CellFormatting += DataGridView_CellFormatting;
			bidBrowser.DataGridView.CellBeginEdit += DataGridView_CellBeginEdit;
			bidBrowser.DataGridView.DataError += DataGridView_DataEror;
		}

		/// <summary>
		/// Works only when the host form is a MODIFY2_TEST and at least one row is selected.
		/// Elements and their distinct category ids are taken from the selection. More than one
		/// category stops with a message. With a LibraryLocation, NormativeData runs inside a
		/// SubTransaction. Without one, the parameter creator dialog is shown instead.
		/// </summary>
		void menuItemShowGeneralParameterCreationForm_Click(object sender, EventArgs e)
		{
			Modify2.MODIFY2_TEST modify2Form = FindForm() as Modify2.MODIFY2_TEST;
			if (modify2Form == null)
				return;

			var selectedElementInfoCSList = GetSelectedElementInfoCSList();

			if (selectedElementInfoCSList != null && selectedElementInfoCSList.Count > 0)
			{
				List<Element> elements = new List<Element>();
				HashSet<int> categoryIds = new HashSet<int>();
				foreach (var item in selectedElementInfoCSList)
				{
					if(item!=null && item.Element!=null)
					{
						elements.Add(item.Element);
						if (item.Element.Category != null && item.Element.Category.Id != null && !categoryIds.Contains(item.Element.Category.Id.IntegerValue))
							categoryIds.Add(item.Element.Category.Id.IntegerValue);
					}
				}

				if (categoryIds.Count > 1)
				{
					MessageBox.Show(Localization.GetString("messagePleaseSelectOnlyOneCartegory"), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}

				if (modify2Form.LibraryLocation != null)
				{
					var st = new SubTransaction(wrapedCommandData.commandData.Application.ActiveUIDocument.Document);
					try
					{
						var allElementsCategory = GetAllElementsCategories();
						// The check uses the categories of all elements in the browser, not those
						// of the selection. If that count is not exactly one, nothing happens and
						// the sub-transaction is never started.
						if (allElementsCategory != null && allElementsCategory.Count == 1)
						{
							st.Start();
							
							NormativeData normativeData = new NormativeData(wrapedCommandData.commandData, modify2Form.LibraryLocation, null);
							normativeData.CategoryId = allElementsCategory.ElementAt(0).Key;
							normativeData.Elements = elements;
							Result result =  normativeData.ManageData("PV_M_", "Project Data - Proceed Files");

							if (result == Result.Succeeded)
							{
								// The commit comes only after regeneration and a data refresh, so
								// the grid already shows the new values when the change is kept.
								Utilities.Utilities.RegenerateDocument(wrapedCommandData.commandData.Application.ActiveUIDocument.Document);
								RefreshAllData(false);
								Utilities.Utilities.RegenerateDocument(wrapedCommandData.commandData.Application.ActiveUIDocument.Document);
								SubTransactionUtilities.Commit(st);
							}
							else
								SubTransactionUtilities.RollBack(st);
						}
					}
					catch
					{
						// Any exception, including one from ManageData or the refresh, rolls the
						// sub-transaction back.
						SubTransactionUtilities.RollBack(st);
                    }
                }
				else
				{
					GeneralParameterCreatorForm generalParameterCreatorForm = new GeneralParameterCreatorForm(wrapedCommandData.commandData, Localization.GetString("commandCreateParametes"), elements, true);
					
					if (generalParameterCreatorForm.ShowDialog() != DialogResult.OK)
					{
						return;
					}
					
					RefreshAllData(false);
				}
			}
			else
			{
				MessageBox.Show(Localization.GetString("messagePleaseSelectOneDataRow"), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// The saved list is preferred. If loading throws or returns null, the defaults are saved
		/// and used. If that save throws, _selectedParametersInfoList becomes null and
		/// selectedParameters keeps its previous value. Init is always called afterwards.
		/// </summary>
		public virtual void InitWithDefaultSelectedParameters(string specifiedParametersFileName, List<ParameterInfo> defaultParametersList)
		{
			_specifiedParametersFileName = specifiedParametersFileName;

			try
			{
				_selectedParametersInfoList = LoadSelectedParameters();
			}
			catch
			{
				_selectedParametersInfoList = null;
			}

			if (_selectedParametersInfoList != null)
			{
				selectedParameters = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
			}
			else
			{
				try
				{
					SaveSelectedParameters(defaultParametersList);
					_selectedParametersInfoList = defaultParametersList;
					selectedParameters = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
				}
				catch
				{
					_selectedParametersInfoList = null;
				}
			}

			Init(specifiedParametersFileName);
		}

		/// <summary>
		/// Returns the index of the first separator. For items [A, B, separator, C] the result is
		/// 2. With no separator the result is 0, the same as a separator at index 0.
		/// </summary>
		internal int GetFirstMenuSeparatorIndex(ToolStripItemCollection toolStripItemCollection)
		{
			for (int ci = 0; ci < toolStripItemCollection.Count; ++ci)
			{
				if (toolStripItemCollection[ci] is ToolStripSeparator)
					return ci;
			}
			return 0;
		}

		void bidBrowser_AfterDelete(object sender, EventArgs e)
		{
			// The flag is false from BeforeDelete until AfterDelete, marking a delete in progress
			// for _bem.
			_bem._deleteCompleted = true;
		}

		void bidBrowser_BeforeDelete(object sender, EventArgs e)
		{
			_bem._deleteCompleted = false;
		}

		/// <summary>
		/// Unlike InitWithDefaultSelectedParameters, exceptions from loading or saving are not
		/// caught here and reach the caller.
		/// </summary>
		public void RefreshSelectedParameters(string specifiedParametersFileName)
		{
			_specifiedParametersFileName = specifiedParametersFileName;
			
			_selectedParametersInfoList = LoadSelectedParameters();

			if (_selectedParametersInfoList != null)
			{
				selectedParameters = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
			}
			else
			{
				_selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
				SaveSelectedParameters(_selectedParametersInfoList);
				selectedParameters = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
			}
			
			AddSpecialColumns();
		}

		/// <summary>
		/// Passing null makes the full overload create its own SelectCategoryModify2 when no
		/// elements are given.
		/// </summary>
		public virtual bool Init(System.Windows.Forms.Form form, ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements)
		{
			return Init(form, commandData, allDocuments, elements, selectedElements, null);
		}

		/// <summary>
		/// Returns false when the category dialog is cancelled or the table cannot be built.
		/// allParameters and hiddenColumns are reset on each call, and commonParameters starts as a
		/// copy of the empty dictionary.
		/// </summary>
		public virtual bool Init(System.Windows.Forms.Form form, ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, SelectCategoryModify2 formSelectCategory)
		{
			wrapedCommandData.commandData = commandData;
			this.selectedElements = selectedElements;

			allParameters = new Dictionary<string, ParameterInfo>();
			hiddenColumns = new HashSet<string>();
			commonParameters = new Dictionary<string, ParameterInfo>(allParameters);

			ElementsToDataTable elementsToDataTable = new ElementsToDataTable(false);

			if (elements.Count == 0)
			{
				if (formSelectCategory == null)
					formSelectCategory = new SelectCategoryModify2(commandData);
				formSelectCategory.ShowDialog();
				if (formSelectCategory.DialogResult == DialogResult.OK)
				{
					// Chosen elements are also added to selectedElements, so that set must not be
					// null when elements is empty.
					elements = formSelectCategory.CategoryElements;
					foreach(var s in elements)
					{
						selectedElements.Add(s);
					}
				}
				else
				{
					return false;
				}
			}
			
			if(HiddenParameters==null)
			{
				HiddenParameters = new HashSet<string>();
			}
			
			// BuildTable fills allParameters and commonParameters through the ref arguments.
			_dataTable = elementsToDataTable.BuildTable(elements, hiddenColumns, HiddenParameters, ref allParameters, ref commonParameters, allDocuments, AddBidGoupingParameters);
			if (_dataTable == null) return false;

			try
			{
				// The controller hook is optional. Its failures are only logged, so initialization
				// still finishes and the browser is initialized.
				IBidBrowserDataProceeder iBidBrowserDataProceeder = controler as IBidBrowserDataProceeder;
				if (iBidBrowserDataProceeder != null)
				{
					iBidBrowserDataProceeder.PrepareBidBrowserData(_dataTable, ref allParameters);
				}
			}
			catch (Exception ex)
			{
				Utilities.DebugUtilities.WriteLine(" public virtual bool Init(System.Windows.Forms.Form form ", ex);
			}

			bidBrowser.Init(commandData, _dataTable, selectedParameters, controler);

			return true;
		}

		protected bool InitData()
		{
			ElementsToDataTable elementsToDataTable = new ElementsToDataTable(false);
			// This overload rebuilds from _allElements and _allDocuments and also fills
			// groupingParameters. allParameters is not reset first.
			_dataTable = elementsToDataTable.BuildTable(_allElements, hiddenColumns, ref allParameters, ref commonParameters, _allDocuments, false, true, ref groupingParameters);
			if (_dataTable == null) return false;

			bidBrowser.Init(wrapedCommandData.commandData, _dataTable, selectedParameters, controler);

			return true;
		}

		#endregion
		/// <summary>
		/// Preselects rows whose category Name matches one in _selectedCategories and deselects
		/// every other row that holds a Category. Nothing changes when _selectedCategories is null
		/// or empty.
		/// </summary>
		protected virtual void FormShowData_FormAfterShown(object sender, EventArgs e)
		{
			
			if (_selectedCategories != null && _selectedCategories.Count > 0)
			{
				FormShowData formShowData = sender as FormShowData;
				if (formShowData != null)
				{
					foreach (DataGridViewRow r in formShowData.dataGrid.Rows)
					{
						var c = r.Cells["CategoryElement"].Value as Category;
						if (c != null)
						{
							var found = false;
							foreach (var f in _selectedCategories)
							{
								if(f.Name == c.Name)
								{
									found = true;
									break;
								}
							}
					
							if(found)
							{
								r.Selected = true;
							}
							else
							{
								r.Selected = false;
							}
						}
					}
					formShowData.Width = 300;
				}
			}
		}
		
		/// <summary>
		/// Reapplies the row set captured in BeforeConfigure, so configuring keeps the same visible
		/// elements. Filter errors are ignored.
		/// </summary>
		protected virtual void bidBrowser_AfterConfigure(object sender, EventArgs e)
		{
			if (selectedElementsFromCurrentGridView != null && selectedElementsFromCurrentGridView.Count > 0)
			{
                try
                {
                    bidBrowser.FilterRows(info => selectedElementsFromCurrentGridView.Contains(info));
                }
                catch
                {
                }
			}
		}

		void bidBrowser_BeforeConfigure(object sender, EventArgs e)
		{
			// Get selected rows
			selectedElementsFromCurrentGridView = GetCurrentGridViewRows();
		}
		///<summary>Cycle on all cells selected to se if they are insine the same 
		///row</summary>
		///<param name="dataGridViewSelectedCellCollection">collection of cells</param>
		///<returns>bool</returns>
		private bool IsSelectedCellsOnSameRow(DataGridViewSelectedCellCollection dataGridViewSelectedCellCollection)
		{
			// -1 marks that no row has been seen yet. An empty collection returns true. Cells on
			// rows 4, 4, 5 return false when the row-5 cell is reached.
			int rowIndex = -1;
			foreach (DataGridViewCell cell in dataGridViewSelectedCellCollection)
			{
				if (rowIndex != -1)
				{
					if (cell.RowIndex != rowIndex)
					{
						return false;
					}
				}
				else
				{
					rowIndex = cell.RowIndex;
				}
			}
			return true;
		}


		#region CopyMenuItem
		void miPaste_Click(object sender, EventArgs e)
		{
			// Needs exactly one destination cell and a prior copy. Each copied cell keeps its
			// offset from the top-left of the copied block.
			if (bidBrowser.DataGridView.SelectedCells.Count == 1 && cells != null)
			{
				DataGridViewCell destinationCell = bidBrowser.DataGridView.SelectedCells[0];

				foreach (DataGridViewCell sourceCell in cells)
				{
					// Example: cells copied at (row 3, col 2) and (row 4, col 5) give a minimum of
					// row 3, col 2. A destination of (row 10, col 1) receives them at (10, 1) and
					// (11, 4).
					int newColumnIndex = destinationCell.ColumnIndex + sourceCell.ColumnIndex - minColumnIndex;
					int newRowIndex = destinationCell.RowIndex + sourceCell.RowIndex - minRowIndex;
					// Targets outside the grid are dropped silently, as are read-only targets.
					if ((newColumnIndex >= 0 && newColumnIndex < bidBrowser.DataGridView.ColumnCount) &&
						(newRowIndex < bidBrowser.DataGridView.RowCount && newRowIndex >= 0))
					{
						DataGridViewCell newCell = bidBrowser.DataGridView.Rows[newRowIndex].Cells[newColumnIndex];
						if (!newCell.ReadOnly)
							newCell.Value = sourceCell.Value;
					}
				}
			}
		}

		void miCopy_Click(object sender, EventArgs e)
		{
			cells = new List<DataGridViewCell>();
			// MaxValue ensures the first selected cell sets both minimums. With no selection they
			// stay at MaxValue.
			minRowIndex = Int32.MaxValue;
			minColumnIndex = Int32.MaxValue;

			foreach (DataGridViewCell cell in bidBrowser.DataGridView.SelectedCells)
			{
				if (cell.ColumnIndex < minColumnIndex) minColumnIndex = cell.ColumnIndex;
				if (cell.RowIndex < minRowIndex) minRowIndex = cell.RowIndex;
				cells.Add(cell);
			}
		}
		#endregion
		
		public void ReloadSelectedParameterAndRefreshBidBrowser()
		{
			// This local hides the field of the same name, so the field read by
			// bidBrowser_AfterConfigure is not changed here.
			HashSet<ElementInfoCS> selectedElementsFromCurrentGridView=null;

			this._selectedParametersInfoList = null;
			// Visible rows are captured before the browser is reinitialized, then reapplied as a
			// filter afterwards.
			selectedElementsFromCurrentGridView = GetCurrentGridViewRows();

			_selectedParametersInfoList = LoadSelectedParameters();

			if (_selectedParametersInfoList != null)
			{
				selectedParameters = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
			}
			else
			{
				_selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
				SaveSelectedParameters(_selectedParametersInfoList);
				selectedParameters = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
			}
			
			AddSpecialColumns();

			bidBrowser.Init(wrapedCommandData.commandData, _dataTable, selectedParameters, controler);

			if(selectedElementsFromCurrentGridView!=null && selectedElementsFromCurrentGridView.Count>0)
				bidBrowser.FilterRows(info => selectedElementsFromCurrentGridView.Contains(info));
		}

		/// <summary>
		/// pathToReselectNode lists child indexes from the top down. For example, [2, 0] expands
		/// and selects node.Nodes[2], then its child 0. The last matched node stays selected.
		/// </summary>
		void ReselectTreeViewNode(TreeNode node, int indexInPaths, List<int> pathToReselectNode)
		{
			foreach (TreeNode child in node.Nodes)
			{
				if (indexInPaths < pathToReselectNode.Count && pathToReselectNode[indexInPaths] == child.Index)
				{
					child.Expand();
					bidBrowser.treeView.SelectedNode = child;
					if (child.Nodes != null && child.Nodes.Count > 0)
						ReselectTreeViewNode(child, indexInPaths + 1, pathToReselectNode);
				}
			}
		}

		/// <summary>
		/// Indexes are added from the given node upward, so the list is leaf-first, the reverse of
		/// the top-down order ReselectTreeViewNode reads.
		/// </summary>
		void FindAllParentNodes(TreeNode node, ref List<int> parentIndexes)
		{
			if (node != null)
			{
				parentIndexes.Add(node.Index);
				if (node.Parent != null)
					FindAllParentNodes(node.Parent, ref parentIndexes);
			}
		}

		protected virtual void bidBrowser_TreeAfterSelect(object sender, EventArgs args)
		{
			// The handler removes itself, so only the first tree selection filters to Important
			// rows and clears selectedElements.
			bidBrowser.FilterRows(info => info.Important);
			bidBrowser.TreeAfterSelect -= bidBrowser_TreeAfterSelect;
			selectedElements.Clear();
		}

		void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			DataGridView dataGridView = (DataGridView)sender;
			// The hidden AGAElementHIDParameters cell holds the column names that may be edited
			// for this row, and AGAElementHid holds the row's element info.
			var val = (HashSet<string>)dataGridView.Rows[e.RowIndex].Cells["AGAElementHIDParameters"].Value;
			var visVal = (ElementInfoCS)dataGridView.Rows[e.RowIndex].Cells["AGAElementHid"].Value;

			// Editing is cancelled when the column is not listed for the row or the element is
			// read-only.
			if (!val.Contains(dataGridView.Columns[e.ColumnIndex].Name) || visVal.ReadOnly)
			{
				e.Cancel = true;
			}
		}

		public virtual void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			try
			{
				DataGridView dataGridView = (DataGridView)sender;
				var val = (HashSet<string>)dataGridView.Rows[e.RowIndex].Cells["AGAElementHIDParameters"].Value;
				var visVal = (ElementInfoCS)dataGridView.Rows[e.RowIndex].Cells["AGAElementHid"].Value;
				// Applies the same rule as CellBeginEdit. Such cells are greyed and marked
				// read-only unless the whole column is already read-only.
				if (!val.Contains(dataGridView.Columns[e.ColumnIndex].Name) || visVal.ReadOnly)
				{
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
		}

		void bidBrowser_RowDeleted(object sender, DataRowChangeEventArgs e)
		{
			ElementInfoCS elementInfoCS = (ElementInfoCS)e.Row["AGAElementHid"];
			// Removing a row from the table also deletes the matching Revit element from the
			// active document.
			ElementInfoCS.DeleteElement(wrapedCommandData.commandData.Application.ActiveUIDocument.Document, elementInfoCS.Element);
		}

		void DataGridView_DataEror(object sender, DataGridViewDataErrorEventArgs e)
		{
			// Handling this event stops the grid's default error dialog, and Cancel keeps the
			// failing operation from being applied.
			e.Cancel = true;
		}
	}
}
