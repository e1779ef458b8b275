/*
 * Shows one rule parameter set as an editable caption and value grid, optionally flanked by a
 * group image and an element type preview. Init binds the set's data table and sizes the columns
 * and pictures. SetData relies on the set that Init stored. It swaps Value cells for check boxes
 * or lists, and only after it runs are validation events forwarded. Selecting or changing a cell
 * redraws the preview from the row's rule parameter. Double-clicking the group image opens an
 * image picker that writes the chosen key back to the set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common.Forms
{
    public partial class RuleParameterSetControl1  : UserControl
	{

		public RuleParameterSetControl1()
		{
			InitializeComponent();

		}

		/// <summary>
		/// The Name, RuleParameter, Caption and Value columns come from the set's data table; the
		/// first two are hidden and read back later for lookups.
		/// </summary>
		internal void Init(RuleParameterSet parameterSet)
		{

			_parameterSet = parameterSet;
			groupBoxData.Text = parameterSet.Caption;

			_data = _parameterSet.ToDataTable(null);
			dataGrid.DataSource = _data;

			dataGrid.Columns["Name"].Visible = false;
			dataGrid.Columns["Name"].ReadOnly = true;

			dataGrid.Columns["RuleParameter"].Visible = false;
			dataGrid.Columns["RuleParameter"].ReadOnly = true;

			dataGrid.Columns["Caption"].ReadOnly = true;
			dataGrid.Columns["Value"].ReadOnly = false;

			dataGrid.ColumnHeadersVisible = false;
			dataGrid.RowHeadersVisible = false;
			
			// A width of 10 or less keeps the grid's automatic column width.
			if (_parameterSet.CaptionWidth > 10)
			{
				dataGrid.Columns["Caption"].Width = _parameterSet.CaptionWidth;
			}

			if (_parameterSet.ValueWidth > 10)
			{
				dataGrid.Columns["Value"].Width = _parameterSet.ValueWidth;
			}

			// A picture that is not used is hidden, and its width is given to the grid so the row
			// stays filled.
			if (_parameterSet.Resource == null)
			{
				dataGrid.Width += pictureBoxGroupImage.Width;
				pictureBoxGroupImage.Visible = false;
			}
			else
			{
				pictureBoxGroupImage.Image = _parameterSet.Resource.GetImageDefault();
			}

			if (_parameterSet.VisualisationSize == null)
			{
				dataGrid.Width += pictureBoxVisualization.Width;
				pictureBoxVisualization.Visible = false;
			}
			else
			{
				pictureBoxVisualization.Visible = true;
				// The grid changes width by the difference between the designer width and the
				// requested preview width. For example, a designer width of 85 and a requested
				// width of 120 narrow the grid by 35.
				int visualisationWidth = pictureBoxVisualization.Width;
				pictureBoxVisualization.Size = new System.Drawing.Size(
					_parameterSet.VisualisationSize.Width,
					_parameterSet.VisualisationSize.Height);
				dataGrid.Width +=
					(visualisationWidth - pictureBoxVisualization.Width);
			}
		}

		/// <summary>
		/// Opens an image picker seeded with the current value and sort order. On OK, the first
		/// selected item's image key becomes the resource value and its image is shown.
		/// </summary>
		private void PictureBoxGroupImage_DoubleClick(object sender, EventArgs e)
		{
			List<string> sort = _parameterSet.GetPictureSort();

			FormShowImages formSelectCatalogItem = new FormShowImages(_parameterSet.Resource.Resource, pictureBoxGroupImage.Size,
											_parameterSet.Resource.Value, _showText, sort);
			formSelectCatalogItem.Text = FindForm().Text;
			formSelectCatalogItem.Width = 552;
			formSelectCatalogItem.Height = 434;
			formSelectCatalogItem.ShowDialog();

			if (formSelectCatalogItem.DialogResult == DialogResult.OK)
			{
				_parameterSet.Resource.Value =
					formSelectCatalogItem.ListViewImages.SelectedItems[0].ImageKey;
				pictureBoxGroupImage.Image = formSelectCatalogItem.GetImage();
			}

		}

		/// <summary>
		/// Row i of the grid is taken to match RuleParameters[i]. Bool parameters get a check box
		/// cell, and parameters with key/value lists or a data source get cells filled from them.
		/// </summary>
		public void SetData()
		{
			if (dataGrid.Rows.Count > 0)
			{
				try
				{
					// Sets the first Value cell as current; any failure is ignored.
					dataGrid.CurrentCell = dataGrid.Rows[0].Cells["Value"];
				}
				catch
				{
				}
			}
			for (int i = 0; i <= _parameterSet.RuleParameters.Count - 1; i++)
			{
				if (_parameterSet.RuleParameters[i].DataType.Equals(typeof(bool)))
				{
					dataGrid.Rows[i].Cells["Value"] = new DataGridViewCheckBoxCell();
				}
				else if (_parameterSet.RuleParameters[i].KeyValues != null && _parameterSet.RuleParameters[i].KeyValues.Count > 0)
				{
					DataGridViewCell cell = dataGrid.Rows[i].Cells["Value"];
					_parameterSet.RuleParameters[i].SetDataSource(ref cell);
					dataGrid.Rows[i].Cells["Value"] = cell;
				}
				else if (_parameterSet.RuleParameters[i].DataSource != null)
				{
					DataGridViewCell cell = dataGrid.Rows[i].Cells["Value"];
					_parameterSet.RuleParameters[i].SetDataSource1(ref cell);
					dataGrid.Rows[i].Cells["Value"] = cell;

					// Shows the data source's value for its display name. If there is none and the
					// cell is empty, the cell takes the value column of the source table's first
					// row. Any error leaves the cell as it was.
					try
					{
						string val = _parameterSet.RuleParameters[i].DataSource.GetValueByDisplayName();
						if (!string.IsNullOrEmpty(val))
						{
							dataGrid.Rows[i].Cells["Value"].Value = val;
						}
						else if (dataGrid.Rows[i].Cells["Value"].Value is DBNull)
						{
							dataGrid.Rows[i].Cells["Value"].Value =
								_parameterSet.RuleParameters[i].DataSource.DataTable.DefaultView[0][_parameterSet.RuleParameters[i].DataSource.ValueName];
						}
					}
					catch
					{
					}
				}
			}

			// From here on, cell validation is forwarded to ExternalCellValidating.
			_isLoaded = true;
		}

		private void pictureBoxGroupImage_Click(object sender, EventArgs e)
		{
		}

		private void dataGrid_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			FormsUtilities.DataGridViewComboBox_CellClick(sender, e);
		}

		private void dataGrid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			if (_isLoaded && ExternalCellValidating != null)
			{
				ExternalCellValidating(sender, e);
			}
		}

		private void dataGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
		}

		private void dataGrid_SelectionChanged(object sender, EventArgs e)
		{
			RefreshVisualisation();
		}

		/// <summary>
		/// Runs only when a preview size is set. The current row's hidden RuleParameter converts
		/// the Value text into an object, and when that object is an ElementType, its preview at
		/// the set's size fills the picture. Errors are logged.
		/// </summary>
		private void RefreshVisualisation()
		{
			try
			{
				if (_parameterSet.VisualisationSize != null)
				{
					RuleParameter ruleParameter =
						dataGrid.CurrentCell.OwningRow.Cells["RuleParameter"].Value as
							RuleParameter;
					if (ruleParameter != null)
					{
						ElementType elType =
							ruleParameter.GetValueObject(
								dataGrid.CurrentCell.OwningRow.Cells["Value"].Value.ToString()) as
								ElementType;

						if (elType != null)
						{
							System.Drawing.Size size = _parameterSet.GetSize();
							System.Drawing.Bitmap bitmap = elType.GetPreviewImage(size);
							pictureBoxVisualization.Image = bitmap;
						}
					}
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" RefreshVisualisation()  ", ex, this);
			}
		}

		/// <summary>
		/// Committing at once makes check box and combo edits raise CellValueChanged, so the
		/// preview redraws without waiting for the cell to lose focus.
		/// </summary>
		private void dataGrid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
			try
			{
				if (dataGrid.IsCurrentCellDirty)
				{
					dataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
				}
			}
			catch
			{
			}
		}

		private void dataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			RefreshVisualisation();
		}

		private void pictureBoxVisualization_DoubleClick(object sender, EventArgs e)
		{
			if (ExternalVisualizationDoubleClick != null)
			{
				ExternalVisualizationDoubleClick(sender, e);
			}
		}

		/// <summary>
		/// Handlers are assigned by the host; while one is null, its event is ignored.
		/// </summary>
		public DataGridViewCellValidatingEventHandler ExternalCellValidating;
		public EventHandler ExternalVisualizationDoubleClick;

		#region Fields

		protected bool _isLoaded;
		protected bool _showText;
		private RuleParameterSet _parameterSet;
		private DataTable _data;

		#endregion


	}
}
