/*
 * Lists and maintains the Revit elements of one category in a grid, and builds the control's
 * layout. RefreshData gathers matching instances from every document in _allDocuments into
 * _allElements, marks those whose document path differs from the active document's as read-only,
 * and then hands the list to RefreshDataHEAVY. AddNewDataRowsToGrid and RemoveDataRowsFromGrid
 * change the DataTable bound to bidBrowser's grid in place, without a full rebuild. Check and
 * GetSingleCategory answer questions from the categories that GetAllElementsCategories reports,
 * and InitializeComponent places a header strip above bidBrowser.
 */
namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify3
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Structure;
    using Autodesk.Revit.DB.Mechanical;
    using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Classes;
    using Tallenex.Revit.LE.Extentions.Utilities;
    using Autodesk.Revit.UI;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    using Tallenex.MELVOTOR.Revit.UnitUtilities;

    public partial class ElementBrowser3 : UserControl
    {
        /// <summary>
        /// Rebuilds _allElements from every open document for one category, then refreshes the
        /// grid.
        /// </summary>
        public void RefreshData(Category category)
        {
            // Runs before _allElements is cleared, while the grid still shows the previous data.
            GetCurrentGridViewRows();
            this._allElements.Clear();

            foreach (Document document in this._allDocuments)
            {
                // A FilteredElementCollector is bound to one document, so each document needs its
                // own collector.
                FilteredElementCollector collector1 = new FilteredElementCollector(document);
                // Only element instances are listed. Element types are excluded by
                // WhereElementIsNotElementType.
                foreach (Element element1 in collector1.OfCategoryId(category.Id).WhereElementIsNotElementType())
                {
                    ElementInfoCS info1 = new ElementInfoCS(element1, true);
                    // Elements from any document whose path differs from the active document's are
                    // shown read-only.
                    if (wrapedCommandData.commandData.Application.ActiveUIDocument.Document.PathName != document.PathName)
                    {
                        info1.ReadOnly = true;
                    }
                    this._allElements.Add(info1);
                }
            }
            // The grid is rebuilt once, after every document has been scanned, rather than once
            // per element.
            this.RefreshDataHEAVY(true);
            
        }


        public void AddNewDataRowsToGrid(DataTable newDataTable)
        {
            try
            {
                DataTable currentDataTable = this.bidBrowser.dataGridView.DataSource as DataTable;


                // When the grid is not bound to a DataTable, the new rows are dropped without any
                // error.
                if ((currentDataTable != null) && currentDataTable.Columns != null)
                {
                    foreach (DataRow newDataRow in newDataTable.Rows)
                    {
                        // Rows rejected by the grid's current row filter are dropped, not added
                        // hidden.
                        if (this.bidBrowser.CheckRowFilter(newDataRow))
                        {
                            // NewRow gives the current table's schema, and values are copied by
                            // column name, so column order need not match. For example, with
                            // current columns A, B and C and a new table holding only A and C, B
                            // keeps its column default.
                            DataRow currentDataRow = currentDataTable.NewRow();
                            foreach (DataColumn column in currentDataTable.Columns)
                            {
                                try
                                {
                                    // The indexer throws when the new table lacks this column. The
                                    // empty catch leaves that cell at its default, so tables with
                                    // different schemas still merge on shared column names.
                                    currentDataRow[column.ColumnName] = newDataRow[column.ColumnName];
                                }
                                catch
                                {
                                }
                            }
                            currentDataTable.Rows.Add(currentDataRow);
                        }
                    }
                }
            }
            catch (Exception exception1)
            {
                // Rows added before a failure stay in the grid. Nothing is rolled back.
                DebugUtilities.WriteLine(" AddNewDataRowsToGrid(DataTable newDataTable)  ", exception1);
            }
        }

        /// <summary>
        /// Each id is matched against the ElementInfoCS stored in the hidden element column. Ids
        /// with no matching row are ignored.
        /// </summary>
        public void RemoveDataRowsFromGrid(HashSet<int> elementIdsForRemove)
        {
            try
            {
                // If the grid is not bound to a DataTable, this is null, the loop throws, and the
                // outer catch logs the error without removing anything.
                DataTable currentDataTable = this.bidBrowser.dataGridView.DataSource as DataTable;


                // Each id scans the rows from the start. For example, 3 ids against 1000 rows can
                // take up to 3000 checks.
                foreach (int id in elementIdsForRemove)
                {
                    foreach (DataRow row1 in currentDataTable.Rows)
                    {
                        try
                        {
                            // A table without the hidden column throws here for every row. The
                            // inner catch logs each failure and moves on to the next row.
                            ElementInfoCS element = row1[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                            if ((element != null) && (id == element.Id))
                            {
                                currentDataTable.Rows.Remove(row1);
                                // Removing a row while enumerating Rows invalidates the
                                // enumeration, so the loop must break immediately after Remove. As
                                // a result, only the first row matching each id is removed.
                                break;
                            }
                        }
                        catch (Exception exception1)
                        {
                            DebugUtilities.WriteLine(" aaaa  ", exception1);
                        }
                    }
                }
            }
            catch (Exception exception2)
            {
                DebugUtilities.WriteLine(" aaaa  ", exception2);
            }
        }

        internal List<string> GetSelectedColumnsNames()
        {
            List<string> colsName = new List<string>(); 
            
            
            // Distinct collapses several selected cells in one column into a single name.
            IEnumerable<DataGridViewColumn> distinctColumns = this.bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>().Select<DataGridViewCell, DataGridViewColumn>(cell => cell.OwningColumn).Distinct<DataGridViewColumn>();

            // Names come in the order of the SelectedCells enumeration, not the columns' display
            // order. An empty selection returns an empty list.
            foreach (DataGridViewColumn item in distinctColumns)
            {
                 colsName.Add(item.Name);
            }

            return colsName;
        }


        /// <summary>
        /// True only when the element has a category whose id is among the grid's element
        /// categories. A null element, a null category or any exception gives false.
        /// </summary>
        public bool Check(Element element)
        {
            try
            {
                if (element == null)
                    return false;
                if (element.Category == null)
                    return false;

                int categoryId = element.Category.Id.IntegerValue;

                // The categories are fetched again on every call, and an element matches when its
                // category's integer id equals one of the keys.
                Dictionary<int, Category> categories = GetAllElementsCategories();

                bool hasAnyCommonElementId = false;
                foreach (KeyValuePair<int, Category> categoryElement in categories)
                {
                    if (categoryId == categoryElement.Key)
                    {
                        hasAnyCommonElementId = true;
                        break;
                    }
                }
                if (hasAnyCommonElementId == false)
                    return false;

                return true;
            }
            catch (Exception exception1)
            {
                DebugUtilities.WriteLine(" aaaa  ", exception1);
            }

            return false;
        }

        /// <summary>
        /// Returns a category only when the grid holds exactly one. Zero or several categories, or
        /// an exception, give null.
        /// </summary>
        public Category GetSingleCategory()
        {
            try
            {
                Dictionary<int, Category> categories = GetAllElementsCategories();
                if (categories.Count == 1)
                {
                    // With exactly one entry, FirstOrDefault returns that entry.
                    KeyValuePair<int, Category> categoryCurrent = categories.FirstOrDefault();
                    return categoryCurrent.Value;
                }
            }
            catch (Exception exception1)
            {
                DebugUtilities.WriteLine(" aaaa  ", exception1);
            }

            return null;
        }


        protected override void Dispose(bool disposing)
        {
            // components is released only on an explicit Dispose, where disposing is true, and not
            // from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// tableLayoutPanel1 has one column and two rows. Row 0 holds the 25-pixel header panel
        /// with the grouping label and tlpTop, which carries pnDynamicSection, the "Number of Rows"
        /// label and its value label starting at "N/A". Row 1 holds bidBrowser at y 25, which takes
        /// the remaining 283 of the 308 pixels. The SuspendLayout and ResumeLayout pairs stop
        /// layout from running while these properties are set.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.pnDynamicSection123 = new System.Windows.Forms.Panel();
            this.labelElementGrouping = new System.Windows.Forms.Label();
            this.tlpTop = new System.Windows.Forms.TableLayoutPanel();
            this.labelNumberOfRows = new System.Windows.Forms.Label();
            this.labelNumberOfRowsValue = new System.Windows.Forms.Label();
            this.pnDynamicSection = new System.Windows.Forms.Panel();
            this.bidBrowser = new Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.BidBrowser3();
            this.tableLayoutPanel1.SuspendLayout();
            this.pnDynamicSection123.SuspendLayout();
            this.tlpTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.pnDynamicSection123, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.bidBrowser, 0, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(730, 308);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // pnDynamicSection123
            // 
            this.pnDynamicSection123.Controls.Add(this.labelElementGrouping);
            this.pnDynamicSection123.Controls.Add(this.tlpTop);
            this.pnDynamicSection123.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnDynamicSection123.Location = new System.Drawing.Point(0, 0);
            this.pnDynamicSection123.Margin = new System.Windows.Forms.Padding(0);
            this.pnDynamicSection123.MinimumSize = new System.Drawing.Size(10, 10);
            this.pnDynamicSection123.Name = "pnDynamicSection123";
            this.pnDynamicSection123.Size = new System.Drawing.Size(730, 25);
            this.pnDynamicSection123.TabIndex = 1;
            // 
            // labelElementGrouping
            // 
            this.labelElementGrouping.AutoSize = true;
            this.labelElementGrouping.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelElementGrouping.Location = new System.Drawing.Point(0, 0);
            this.labelElementGrouping.Name = "labelElementGrouping";
            this.labelElementGrouping.Size = new System.Drawing.Size(79, 13);
            this.labelElementGrouping.TabIndex = 8;
            this.labelElementGrouping.Text = "aaaaaaaaaaaa";
            this.labelElementGrouping.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tlpTop
            // 
            this.tlpTop.AutoSize = true;
            this.tlpTop.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpTop.ColumnCount = 3;
            this.tlpTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpTop.Controls.Add(this.labelNumberOfRows, 1, 0);
            this.tlpTop.Controls.Add(this.labelNumberOfRowsValue, 2, 0);
            this.tlpTop.Controls.Add(this.pnDynamicSection, 0, 0);
            this.tlpTop.Location = new System.Drawing.Point(183, 0);
            this.tlpTop.Name = "tlpTop";
            this.tlpTop.RowCount = 1;
            this.tlpTop.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpTop.Size = new System.Drawing.Size(135, 13);
            this.tlpTop.TabIndex = 7;
            // 
            // labelNumberOfRows
            // 
            this.labelNumberOfRows.AutoSize = true;
            this.labelNumberOfRows.Location = new System.Drawing.Point(3, 0);
            this.labelNumberOfRows.Name = "labelNumberOfRows";
            this.labelNumberOfRows.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.labelNumberOfRows.Size = new System.Drawing.Size(96, 13);
            this.labelNumberOfRows.TabIndex = 6;
            this.labelNumberOfRows.Text = "Number of Rows";
            this.labelNumberOfRows.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelNumberOfRowsValue
            // 
            this.labelNumberOfRowsValue.AutoSize = true;
            this.labelNumberOfRowsValue.Location = new System.Drawing.Point(105, 0);
            this.labelNumberOfRowsValue.Name = "labelNumberOfRowsValue";
            this.labelNumberOfRowsValue.Size = new System.Drawing.Size(27, 13);
            this.labelNumberOfRowsValue.TabIndex = 6;
            this.labelNumberOfRowsValue.Text = "N/A";
            this.labelNumberOfRowsValue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnDynamicSection
            // 
            this.pnDynamicSection.AutoSize = true;
            this.pnDynamicSection.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnDynamicSection.Location = new System.Drawing.Point(0, 0);
            this.pnDynamicSection.Margin = new System.Windows.Forms.Padding(0);
            this.pnDynamicSection.Name = "pnDynamicSection";
            this.pnDynamicSection.Size = new System.Drawing.Size(0, 0);
            this.pnDynamicSection.TabIndex = 7;
            // 
            // bidBrowser
            // 
            this.bidBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.bidBrowser.AutoSize = true;
            this.bidBrowser.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.bidBrowser.DataTable = null;
            this.bidBrowser.Location = new System.Drawing.Point(0, 25);
            this.bidBrowser.Margin = new System.Windows.Forms.Padding(0);
            this.bidBrowser.Name = "bidBrowser";
            this.bidBrowser.Size = new System.Drawing.Size(730, 283);
            this.bidBrowser.TabIndex = 0;
            // 
            // ElementBrowser3
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ElementBrowser3";
            this.Size = new System.Drawing.Size(730, 308);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.pnDynamicSection123.ResumeLayout(false);
            this.pnDynamicSection123.PerformLayout();
            this.tlpTop.ResumeLayout(false);
            this.tlpTop.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
