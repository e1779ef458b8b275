/*
 * Provides a grid browser of family symbols from which the user picks symbols to insert into the
 * model against elements chosen in a second, related browser. The call order matters. InitControls
 * creates the side control that InitData initializes. InitData creates the FamilySymbolController,
 * loads its XML configuration and then calls Init to build the table and grid. SetData then links
 * the related browser, relying on the controller and grid columns made earlier. SetRowData builds
 * rows for this table after attaching hosting behavior and a default insert rule.
 * GenericButton_Click runs the rules engine for each selected symbol against the related elements.
 */
using System.Collections.Generic;
using System.Linq;

namespace Tallenex.Revit.LorroZo.InsertElements.ByCategory
{
	public class ElementBrowser4Symbols : Tallenex.Revit.LorroZo.Common.Controls.ElementBrowserModify2
	{
		/// <summary>
		/// Holds the same instance as the inherited controler, but typed as FamilySymbolController
		/// so that symbol-specific members can be reached; it stays null until InitData runs.
		/// </summary>
		public FamilySymbolController controler4FamilySymbol;

		/// <summary>
		/// Created by InitControls and shows the preview image of the current row; InitData calls
		/// its Init, so InitControls has to run first.
		/// </summary>
		private FamilySymbolManagementControl familySymbolManagementControl1;

		/// <summary>
		/// The browser whose selected elements become insertion targets; it is assigned by SetData
		/// and read by GenericButton_Click.
		/// </summary>
		private Tallenex.Revit.LorroZo.Common.Controls.ElementBrowserModify2 _elementBrowser4RelatedElements;

		/// <summary>
		/// When rows are pre-selected, keeps visible only the rows whose ZALTEZAElementHid cell
		/// holds one of the selected ElementInfoCS objects; with no selection every row stays
		/// visible. Exceptions from the filter are caught so configuration is not interrupted.
		/// </summary>
		protected override void bidBrowser_AfterConfigure(object sender, System.EventArgs e)
		{
			if (this.selectedElementsFromCurrentGridView != null && this.selectedElementsFromCurrentGridView.Count > 0)
			{
				try
				{
					base.bidBrowser.FilterRows((object a) => this.selectedElementsFromCurrentGridView.Contains((Tallenex.Revit.LorroZo.Common.ElementInfoCS)((System.Data.DataRow)a)["ZALTEZAElementHid"]));
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Places the side control in cell (0,0) of the browser's layout panel and subscribes the
		/// grid handlers; each call adds another control and another subscription.
		/// </summary>
		public void InitControls()
		{
			this.familySymbolManagementControl1 = new FamilySymbolManagementControl();
			this.familySymbolManagementControl1.Location = new System.Drawing.Point(0, 0);
			this.familySymbolManagementControl1.Name = "familySymbolManagementControl1";
			this.familySymbolManagementControl1.Size = new System.Drawing.Size(104, 187);
			this.familySymbolManagementControl1.TabIndex = 0;
			base.bidBrowser.tableLayoutPanel1.Controls.Add(this.familySymbolManagementControl1, 0, 0);
			base.bidBrowser.dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView_SelectionChanged);
			base.bidBrowser.dataGridView.DoubleClick += new System.EventHandler(this.dataGridView_DoubleClick);
		}

		/// <summary>
		/// The related elements are checked first; if there are none, a warning is shown and
		/// nothing is inserted. Each selected symbol then gets its own RulesMain with the full
		/// related list. The loop stops at the first InsertElements that returns false. For
		/// example, with symbols A, B and C where B fails, A is inserted and C is never tried.
		/// Exceptions are only logged.
		/// </summary>
		public override void GenericButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				System.Collections.Generic.List<Tallenex.Revit.LorroZo.Common.ElementInfoCS> selectedElementInfoCSList = this._elementBrowser4RelatedElements.GetSelectedElementInfoCSList(true);
				if (selectedElementInfoCSList == null || selectedElementInfoCSList.Count <= 0)
				{
					Tallenex.Revit.LorroZo.Utilities.MessageBoxUtilities.ShowMessage("messageNoRelatedElements", System.Windows.Forms.MessageBoxIcon.Exclamation);
				}
				else
				{
					List<Tallenex.Revit.LorroZo.Common.ElementInfoCS> selectedElementInfoCSList2 = this.GetSelectedElementInfoCSList();
					if (selectedElementInfoCSList2 != null && selectedElementInfoCSList2.Count > 0)
					{
						foreach (Tallenex.Revit.LorroZo.Common.ElementInfoCS current in selectedElementInfoCSList2)
						{
							Tallenex.Revit.LorroZo.InsertElements.ByCategory.Rules.RulesMain rulesMain = new Tallenex.Revit.LorroZo.InsertElements.ByCategory.Rules.RulesMain(current, selectedElementInfoCSList);
							bool flag = rulesMain.InsertElements();
							if (!flag)
							{
								return;
							}
						}
					}
					else
					{
						// Reached when no symbol row is selected in this browser.
						Tallenex.Revit.LorroZo.Utilities.MessageBoxUtilities.ShowMessage("messageNoRules", System.Windows.Forms.MessageBoxIcon.Exclamation);
					}
				}
			}
			catch (System.Exception ex)
			{
				Tallenex.Revit.LorroZo.Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
			}
		}

		private void dataGridView_DoubleClick(object sender, System.EventArgs e)
		{
			try
			{
				System.Windows.Forms.DataGridView dataGridView = sender as System.Windows.Forms.DataGridView;
				if (dataGridView != null)
				{
					System.Windows.Forms.DataGridViewCell currentCell = dataGridView.CurrentCell;
					bool isInsertRuleColumn = currentCell.OwningColumn.Name == FamilySymbolController.InsertRule_ParameterName;
				}
			}
			catch (System.Exception ex)
			{
				Tallenex.Revit.LorroZo.Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
			}
		}

		/// <summary>
		/// Shows the preview of the element type behind the current row. Any failure, such as no
		/// current cell or a cell without an ElementInfoCS, is ignored. It also leaves the previous
		/// image in place when the element is not an ElementType.
		/// </summary>
		private void dataGridView_SelectionChanged(object sender, System.EventArgs e)
		{
			try
			{
				System.Windows.Forms.DataGridView dataGridView;
				if ((dataGridView = (sender as System.Windows.Forms.DataGridView)) != null)
				{
					System.Windows.Forms.DataGridViewRow owningRow = dataGridView.CurrentCell.OwningRow;
					// This column stores the ElementInfoCS object itself, not a display string.
					Tallenex.Revit.LorroZo.Common.ElementInfoCS elementInfoCS = owningRow.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value as Tallenex.Revit.LorroZo.Common.ElementInfoCS;
					Autodesk.Revit.DB.ElementType elementType = elementInfoCS.Element as Autodesk.Revit.DB.ElementType;
					if (elementType != null)
					{
						System.Drawing.Bitmap previewImage = elementType.GetPreviewImage(new System.Drawing.Size(88, 88));
						this.familySymbolManagementControl1.pictureBoxPicture.Image = previewImage;
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Resets the parameter dictionaries and loads the saved column list, creating and saving
		/// defaults when none exists. It then builds the data table and initializes the grid and
		/// its tree. It returns false only when BuildTable yields no table.
		/// </summary>
		public override bool Init(Autodesk.Revit.UI.ExternalCommandData commandData, System.Collections.Generic.List<Autodesk.Revit.DB.Document> allDocuments, System.Collections.Generic.List<Tallenex.Revit.LorroZo.Common.ElementInfoCS> elements, System.Collections.Generic.HashSet<Tallenex.Revit.LorroZo.Common.ElementInfoCS> selectedElements, System.Collections.Generic.HashSet<int> categoryIds, bool temp, ref string selectedCategory, bool useModlessBem = false)
		{
			this._selectedCategories = new System.Collections.Generic.List<Autodesk.Revit.DB.Category>();
			this._allElements = elements;
			this._allDocuments = allDocuments;
			this.commandData = commandData;
			this.selectedElements = selectedElements;
			this.allParameters = new System.Collections.Generic.Dictionary<string, Tallenex.Revit.LorroZo.Common.Controls.ParameterInfo>();
			this.hiddenColumns = new System.Collections.Generic.HashSet<string>();
			// Copies allParameters, which is still empty here, so both dictionaries start empty;
			// BuildTable fills them through its ref arguments.
			this.commonParameters = new System.Collections.Generic.Dictionary<string, Tallenex.Revit.LorroZo.Common.Controls.ParameterInfo>(this.allParameters);
			this.groupingParameters = new System.Collections.Generic.Dictionary<string, Tallenex.Revit.LorroZo.Common.Controls.ParameterInfo>();
			ElementsToDataTable4Symbols elementsToDataTable4Symbols = new ElementsToDataTable4Symbols(false);
			if (Tallenex.Gui.Forms.Progress.IsShown)
			{
				Tallenex.Gui.Forms.Progress.Hide();
			}
			if (categoryIds != null && categoryIds.Count == 1)
			{
				categoryIds.FirstOrDefault<int>();
				List<Autodesk.Revit.DB.Category> list = new System.Collections.Generic.List<Autodesk.Revit.DB.Category>();
				list.Add(commandData.Application.ActiveUIDocument.Document.Settings.Categories.get_Item((Autodesk.Revit.DB.BuiltInCategory)categoryIds.FirstOrDefault<int>()));
			}
			base.bidBrowser._controler = this.controler;
			base.bidBrowser.GetSelectedGroups();
			// A null result means no saved column list. The defaults built below are saved, so the
			// next run loads them, and selectedParameters takes their names in the same order.
			this.SelectedParametersInfoList = this.LoadSelectedParameters();
			if (this.SelectedParametersInfoList != null)
			{
				this.selectedParameters = new System.Collections.Generic.List<string>(this.SelectedParametersInfoList.Select(x => x.Name));
			}
			else
			{
				this.SelectedParametersInfoList = this.DefaultColumnsInitialization(this.SelectedParametersInfoList);
				this.SaveSelectedParameters(this.SelectedParametersInfoList);
				this.selectedParameters = new System.Collections.Generic.List<string>(this.SelectedParametersInfoList.Select(x => x.Name));
			}
			this.AddSpecialColumns();
			// Fills allParameters, commonParameters and groupingParameters by ref while building
			// the table.
			this._dataTable = elementsToDataTable4Symbols.BuildTable(elements, this.hiddenColumns, ref this.allParameters, ref this.commonParameters, allDocuments, false, true, ref this.groupingParameters);
			if (this._dataTable == null)
			{
				return false;
			}
			base.bidBrowser.Init(commandData, this._dataTable, this.selectedParameters, this.controler, elements, allDocuments);
			// Subscribed again on every Init call, so repeated initialization runs
			// FillMoreElementInfoIfNeeded more than once per configure.
			base.bidBrowser.AfterConfigure += new System.EventHandler(base.bidBrowser.FillMoreElementInfoIfNeeded);
			// Simulates selecting the first tree node so that the grid is populated; this requires
			// the tree to have at least one node.
			System.Windows.Forms.TreeViewEventArgs e = new System.Windows.Forms.TreeViewEventArgs(base.bidBrowser.treeView.Nodes[0]);
			base.bidBrowser.treeView_AfterSelect(null, e);
			// The element manager is built only when none exists and useModlessBem is false; later
			// calls reuse the existing one.
			if (this._bem == null)
			{
				if (!useModlessBem)
				{
					this._bem = new Tallenex.Revit.LorroZo.Common.Controls.BidBrowserElementManagerModify2(base.bidBrowser, "ZALTEZAElementHid", commandData, this.pnDynamicSection);
				}
				this._bem.GenerateElementSelectionFunction();
			}
			return true;
		}

		/// <summary>
		/// Builds the controller, resolves the configuration file path and loads grouping data
		/// stored under the "grouping_" prefix. It initializes the controller with the grouping
		/// file and the plain file, and initializes the base browser with that path. Finally it
		/// runs Init for the active document alone, starting from an empty element list.
		/// </summary>
		public void InitData(Autodesk.Revit.UI.ExternalCommandData commandData)
		{
			this.commandData = commandData;
			this.familySymbolManagementControl1.Init(commandData, this);
			FamilySymbolController familySymbolController = new FamilySymbolController();
			this.controler = familySymbolController;
			this.controler4FamilySymbol = familySymbolController;
			string text = "";
			string actionName = null;
			// Fills text by ref; the same variable is later handed to Init as selectedCategory.
			string filePath = familySymbolController.GetCategorySelectedParameterXmlFile(null, null, ref text, ref actionName, null, null);
			familySymbolController.GetAgregattedGroups(filePath, false, familySymbolController, "grouping_");
			familySymbolController.Init("grouping_" + filePath, filePath);
			Tallenex.Revit.LorroZo.Common.Controls.DataSerializations.ElementFilter elementFilter;
			Tallenex.Revit.LorroZo.Common.Controls.DataSerializations.ElementFilterSelected elementFilterSelected;
			familySymbolController.GetFilter(out elementFilter, out elementFilterSelected);
			string filePath2 = filePath;
			this.Init(filePath2);
			// Detaches this browser's tree-selection handler so that the Init below does not
			// trigger it when it simulates a node selection.
			base.bidBrowser.TreeAfterSelect -= new System.EventHandler(this.bidBrowser_TreeAfterSelect);
			List<Autodesk.Revit.DB.Document> allDocuments = new System.Collections.Generic.List<Autodesk.Revit.DB.Document>
			{
				commandData.Application.ActiveUIDocument.Document
			};
			// Starts the table without element rows; rows built by SetRowData follow this table's
			// schema.
			List<Tallenex.Revit.LorroZo.Common.ElementInfoCS> elements = new System.Collections.Generic.List<Tallenex.Revit.LorroZo.Common.ElementInfoCS>();
			HashSet<int> categoryIds = null;
			this.Init(commandData, allDocuments, elements, this.selectedElements, categoryIds, true, ref text, false);
		}

		public void SetData(Tallenex.Revit.LorroZo.Common.Controls.ElementBrowserModify2 elementBrowser4RelatedElements)
		{
			try
			{
				Dictionary<int, Autodesk.Revit.DB.Category> allElementsCategories = elementBrowser4RelatedElements.GetAllElementsCategories();
				this._elementBrowser4RelatedElements = elementBrowser4RelatedElements;
				// RelatedCategory is set only when all related elements share exactly one
				// category; with zero or several categories it keeps its previous value.
				if (allElementsCategories != null && allElementsCategories.Count == 1)
				{
					this.controler4FamilySymbol.RelatedCategory = allElementsCategories.FirstOrDefault<System.Collections.Generic.KeyValuePair<int, Autodesk.Revit.DB.Category>>().Value;
				}
				// The following lines hide the tree, grouping, export, drawing and context-menu
				// features so the grid works as a plain pick list.
				this.pnDynamicSection123.Visible = false;
				base.bidBrowser.treeView.Visible = false;
				base.bidBrowser.tableLayoutPanelGrouping.Visible = false;
				base.bidBrowser.dataGridView.ContextMenuStrip = null;
				base.bidBrowser.buttonExport2Excel.Visible = false;
				base.bidBrowser.buttonDrawTable.Visible = false;
				base.bidBrowser.btGeneric1.Visible = false;
				// Throws if the insert-rule column is missing; the catch then logs the error and
				// skips the button relabeling below.
				base.bidBrowser.dataGridView.Columns[FamilySymbolController.InsertRule_ParameterName].Width = 350;
				base.bidBrowser.btGeneric.Text = Tallenex.Mui.Localization.GetString("buttonInsert2Model");
			}
			catch (System.Exception ex)
			{
				Tallenex.Revit.LorroZo.Utilities.DebugUtilities.WriteLine(" aaaaaa  ", ex, this);
			}
		}

		/// <summary>
		/// Returns a new row of this browser's table copied from a row of another table, or null.
		/// For a FamilySymbol row, the hosting behavior and the first configured rule are written
		/// into the source row before copying, so they reach the new row. It returns null when a
		/// symbol has no rule, or when the source row lacks the HostType or InsertRule column and
		/// the write throws and is logged.
		/// </summary>
		public System.Data.DataRow SetRowData(System.Data.DataRow row)
		{
			try
			{
				System.Data.DataRow dataRow = this._dataTable.NewRow();
				Tallenex.Revit.LorroZo.Common.ElementInfoCS elementInfoCS = row[GlobalConstantsBid.ZALTEZAElementHid_ParameterName] as Tallenex.Revit.LorroZo.Common.ElementInfoCS;
				if (elementInfoCS != null)
				{
					Autodesk.Revit.DB.FamilySymbol familySymbol = elementInfoCS.Element as Autodesk.Revit.DB.FamilySymbol;
					if (familySymbol != null)
					{
						Autodesk.Revit.DB.FamilyHostingBehavior familyHostingBehavior = Tallenex.Revit.LorroZo.Common.ElementInfoCS.GetFamilyHostingBehavior(familySymbol);
						elementInfoCS.AddOrRefreshAdditionalProperty(GlobalConstantsBid.FamilyHostingBehavior_ParameterName, familyHostingBehavior);
						row[FamilySymbolController.HostType_ParameterName] = familyHostingBehavior.ToString();
						// Stores the rules that fit this hosting behavior under
						// ConfigurationRulesList_ParameterName, which the next line reads back.
						this.controler4FamilySymbol.SetRulesConfiguration(ref elementInfoCS, familyHostingBehavior);
						List<Tallenex.Revit.LorroZo.InsertElements.ByCategory.RulesConfiguration.RulesConfigurationItem> list = elementInfoCS.AdditionalProperties.GetValue(FamilySymbolController.ConfigurationRulesList_ParameterName) as System.Collections.Generic.List<Tallenex.Revit.LorroZo.InsertElements.ByCategory.RulesConfiguration.RulesConfigurationItem>;
						if (list != null && list.Count > 0)
						{
							// The first matching rule becomes the default shown in the grid and is
							// also recorded as the selected rule.
							row[FamilySymbolController.InsertRule_ParameterName] = list[0].RuleName;
							elementInfoCS.AddOrRefreshAdditionalProperty(FamilySymbolController.SelectedConfigurationRule_ParameterName, list[0]);
						}
						else
						{
							// Symbols with no applicable rule produce no row at all.
							return null;
						}
					}
				}
				// Copies values column by column; a column missing from the source row is skipped
				// and keeps its default in the new row.
				foreach (System.Data.DataColumn dataColumn in this._dataTable.Columns)
				{
					try
					{
						dataRow[dataColumn.ColumnName] = row[dataColumn.ColumnName];
					}
					catch
					{
					}
				}
				return dataRow;
			}
			catch (System.Exception ex)
			{
				Tallenex.Revit.LorroZo.Utilities.DebugUtilities.WriteLine(" aaaaaa  ", ex, this);
			}
			return null;
		}
	}
}
