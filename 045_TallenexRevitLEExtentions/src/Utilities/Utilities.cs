using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// General helpers (the same class as 021's, so far with the members this part's files in the
    /// build call).
    /// </summary>
    public class Utilities
    {
        /// <summary>
        /// Volver a generar el documento
        /// </summary>
        /// <param name="document"></param>
        /// <summary>
        /// The name the document shows for the category.
        /// </summary>
        public static string GetLabelFor(Document document, BuiltInCategory category)
        {
            return Category.GetCategory(document, category)?.Name ?? category.ToString();
        }

        public static void RegenerateDocument(Document document)
        {
            try
            {
                // Any exception from Regenerate is logged and swallowed, so callers cannot tell
                // whether regeneration happened.
                document.Regenerate();
            }
            catch(Exception ex)
            {
                DebugUtilities.WriteLine(" RegenerateDocument(Document document)  ", ex);
            }
        }

        public static string GetMessageText(string code)
        {
            try
            {
                return Tallenex.Mui.Localization.GetString(code);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetMessageText(string code)  ", ex);
            }

            return string.Empty;
        }

        public static void ShowText(string text)
        {
            try
            {
                // The progress window is hidden before the box is shown; ShowTextError does not do
                // this.
                Gui.Forms.Progress.Hide();
                MessageBox.Show(text,
                              Common.ConfigAppDomain.GetComponentDisplayName(),
                              MessageBoxButtons.OK,
                              MessageBoxIcon.Exclamation);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ShowText(string text)  ", ex);
            }
        }

        /// <summary>
        /// Shows an error text in a message box captioned with the component's display name.
        /// </summary>
        public static void ShowTextError(string text)
        {
            try
            {
                MessageBox.Show(text,
                              Common.ConfigAppDomain.GetComponentDisplayName(),
                              MessageBoxButtons.OK,
                              MessageBoxIcon.Hand);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ShowTextError(string text)  ", ex);
            }
        }

        /// <summary>
        /// A copy of the list (empty when there is none).
        /// </summary>
        public static List<string> Clone(List<string> oldValue)
        {
            return oldValue == null ? new List<string>() : new List<string>(oldValue);
        }

        public static bool IsNumeric(string value)
        {
            // Accepts only digits, '.' and ','. Signs, spaces and exponents are rejected, an empty
            // string returns true, and null throws.
            foreach (char c in value)
            {
                if (c >= '0' & c <= '9')
                {
                    continue;
                }


                if (c == '.')
                {
                    continue;
                }
                else if (c == ',')
                {
                    continue;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// This runs the same steps as the ElementBrowser overload, so a change to one should be
        /// made in both.
        /// </summary>
        public static void SortDataNumeric(Common.Controls.ElementBrowserModify2 elementBrowser, Common.EventHandlers.BidBrowserSortDataEventArgs e)
        {
            string strOrder = "";
            foreach (string s in e.Fields)
            {
                if (e.Main.Columns.Contains("tmpSort_" + s))
                {
                    e.Main.Columns.Remove("tmpSort_" + s);
                }

                DataColumn dtCol = e.Main.Columns.Add("tmpSort_" + s, typeof(double));

                bool blnNumeric = true;

                foreach (DataRow dr in e.Main.Rows)
                {
                    if (!(dr[s] is System.DBNull))
                    {
                        if (IsNumeric(dr[s].ToString()))
                        {
                            try
                            {
                                dr[dtCol.ColumnName] = Convert.ToDouble(dr[s]);
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            e.Main.Columns.Remove(dtCol);
                            blnNumeric = false;
                            break;
                        }
                    }
                }

                if (blnNumeric)
                {
                    strOrder = strOrder + ", " + dtCol.ColumnName;
                }
                else
                {
                    strOrder = strOrder + ", " + s;
                }
            }

            if (strOrder != "")
                strOrder = strOrder.Substring(2);

            e.Main.DefaultView.Sort = strOrder;

            elementBrowser.bidBrowser.Sort = e.Fields;

            foreach (DataRowView row in e.Main.DefaultView)
            {
                System.Data.DataRow nRow = e.Temporary.NewRow();
                foreach (DataColumn col in e.Main.Columns)
                {
                    if (e.Temporary.Columns.Contains(col.ColumnName))
                    {
                        nRow[col.ColumnName] = row[col.ColumnName];
                    }
                }
                e.Temporary.Rows.Add(nRow);
                e.NewOldRows.Add(nRow, nRow);

            }
            bool blnExists = false;
            foreach (string s in e.Fields)
            {
                try
                {
                    DataGridViewColumn dtgView = elementBrowser.bidBrowser.dataGridView.Columns[s];
                    if (dtgView.Index == elementBrowser.bidBrowser.ColumnIndex)
                    {
                        blnExists = true;
                        break;
                    }
                }
                catch
                {
                }
            }
            if (!blnExists)
            {
                try
                {
                    elementBrowser.bidBrowser.RowIndex = 0;
                    elementBrowser.bidBrowser.ColumnIndex = elementBrowser.bidBrowser.dataGridView.Columns[e.Fields[0]].Index;
                }
                catch
                {
                }
            }
            GC.Collect();

        }

        /// <summary>
        /// Establecer FiltraFilas
        /// </summary>
        /// <param name="elementBrowser"></param>
        /// <param name="node"></param>
        /// <param name="clearSelect"></param>
        public static void SetRowFilter(Common.Controls.ElementBrowserModify2 elementBrowser, TreeNode node, bool clearSelect)
        {
            try
            {
                List<Common.Controls.BidBrowserTreeViewTag> fields = new List<Common.Controls.BidBrowserTreeViewTag>();
                SetRowFilter(node, ref fields);
                if (fields.Count != 0)
                {
                    elementBrowser.bidBrowser.RowFilter = DataSetUtilities.GetKeyValueList4RowFilter(fields);
                    if (clearSelect)
                    {
                        elementBrowser.bidBrowser.Sort.Clear();
                    }
                    return;
                }
            }
            catch
            {
            }

            elementBrowser.bidBrowser.RowFilter.Clear();
            if (clearSelect)
            {
                elementBrowser.bidBrowser.Sort.Clear();
            }
        }

        /// <summary>
        /// Collects tags from the selected node up to, but excluding, the root, innermost first. A
        /// root selection yields an empty list, and a Tag that is not a BidBrowserTreeViewTag adds
        /// null.
        /// </summary>
        static void SetRowFilter(TreeNode node, ref List<Common.Controls.BidBrowserTreeViewTag> fields)
        {
            if (node.Parent == null)
                return;

            fields.Add(node.Tag as Common.Controls.BidBrowserTreeViewTag);

            SetRowFilter(node.Parent, ref fields);
        }
    }
}
