/*
 * Static helpers for a Revit add-in: product checks, string tests, sorting and filtering of an
 * element browser grid, document regeneration, message boxes, image fitting, localization lookups
 * and unit-based library paths. Most helpers catch exceptions, log them through
 * DebugUtilities.WriteLine and return a fallback such as an empty string, null or an empty list
 * instead of rethrowing. SortDataNumeric relies on IsNumeric to decide, field by field, whether a
 * typed helper column can sort numerically, then copies the sorted rows of e.Main into
 * e.Temporary. SetRowFilter turns the chain of tree nodes above a selected node into the browser's
 * row filter. GetLabelFor builds on GetCategory, and the regeneration overloads build on
 * RegenerateDocument(Document).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;


namespace Tallenex.Revit.LE.Extentions.Utilities
{
	public  partial class Utilities
	{           

        /// <summary>
        /// Accepts both the MEP product and the full Revit product; any other product type yields
        /// false.
        /// </summary>
        public static bool IsApplicationMepSupported(Autodesk.Revit.ApplicationServices.Application application)
        {

            if (application.Product == Autodesk.Revit.ApplicationServices.ProductType.MEP)
            {
                return true;
            }
            else if (application.Product == Autodesk.Revit.ApplicationServices.ProductType.Revit)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Comparar si un string es igual a una parte izquierda de otro
        /// </summary>
        /// <param name="text"></param>
        /// <param name="leftPart"></param>
        /// <returns></returns>
        public static bool CompareByLeft(string text, string leftPart)
        {
            // A null on either side yields false instead of an exception.
            if (text == null | leftPart == null)
            {
                return false;
            }

            // Checking lengths first keeps Substring from throwing. An empty leftPart matches any
            // non-null text, and == is case-sensitive, so CompareByLeft("Wall-01", "wall") is
            // false.
            if (text.Length < leftPart.Length)
            {
                return false;
            }

            return (text.Substring(0, leftPart.Length) == leftPart);
        }

        /// <summary>
        /// Checks characters only, not format: digits, '.' and ',' are accepted in any order and
        /// count, so "1.2,3" passes and an empty string returns true. Any other character,
        /// including a sign or a space, returns false.
        /// </summary>
        public static bool IsNumeric(string value)
        {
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
        /// Builds a new list holding the same string references. If iteration fails, for example
        /// when oldValue is null, the error is logged and the empty or partly filled list is
        /// returned.
        /// </summary>
        public static List<string> Clone(List<string> oldValue)
        {
            List<string> newValue = new List<string>();
            try
            {
                foreach (string str in oldValue)
                {
                    newValue.Add(str);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" List<string> Clone(List<string> oldValue) ", ex);
            }

            return newValue;
        }
               
        /// <summary>
        /// Sorts e.Main by e.Fields and rebuilds e.Temporary in that order, then keeps the
        /// browser's current cell on a sort column. A field is compared numerically when every
        /// non-null value passes IsNumeric and as text otherwise. Example: with fields Width (all
        /// numeric) and Mark (holding text), the sort is "tmpSort_Width, Mark".
        /// </summary>
        public static void SortDataNumeric(Common.Controls.ElementBrowserModify2 elementBrowser, Common.EventHandlers.BidBrowserSortDataEventArgs e)
        {
            string strOrder = "";
            foreach (string s in e.Fields)
            {
                // Helper columns stay in e.Main after a sort, so one left by an earlier call is
                // dropped first; adding a column with an existing name would throw.
                if (e.Main.Columns.Contains("tmpSort_" + s))
                {
                    e.Main.Columns.Remove("tmpSort_" + s);
                }

                DataColumn dtCol = e.Main.Columns.Add("tmpSort_" + s, typeof(double));

                bool blnNumeric = true;

                // DBNull cells are skipped and stay null in the helper column.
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
                            // A single non-numeric value abandons the helper column for this
                            // field, and the field sorts by its original column instead.
                            e.Main.Columns.Remove(dtCol);
                            blnNumeric = false;
                            break;
                        }
                    }
                }

                if (blnNumeric)
                {
                    // Each term is prefixed with ", ", so the finished string starts with a
                    // separator that is stripped below.
                    strOrder = strOrder + ", " + dtCol.ColumnName;
                }
                else
                {
                    strOrder = strOrder + ", " + s;
                }
            }

            // With no fields strOrder stays empty, which clears the view sort.
            if (strOrder != "")
                strOrder = strOrder.Substring(2);

            e.Main.DefaultView.Sort = strOrder;

            // The browser is given the original field names, not the helper column names.
            elementBrowser.bidBrowser.Sort = e.Fields;

            // Rows are read through DefaultView, so they arrive in sorted order. Only columns that
            // e.Temporary also has are copied, which leaves helper columns behind.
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
                // Each new row is registered as both key and value in NewOldRows.
                e.NewOldRows.Add(nRow, nRow);

            }
            // The current grid column is kept if it belongs to any sort field; a field missing
            // from the grid throws inside the try and is skipped.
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
                    // Otherwise the selection moves to the first row and the first sort field's
                    // column; with no fields, e.Fields[0] throws and the selection stays as it
                    // was.
                    elementBrowser.bidBrowser.RowIndex = 0;
                    elementBrowser.bidBrowser.ColumnIndex = elementBrowser.bidBrowser.dataGridView.Columns[e.Fields[0]].Index;
                }
                catch
                {
                }
            }
            // A full garbage collection is forced after every sort.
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
                // Collects the tags of the node and its ancestors, stopping below the root. A
                // non-empty list becomes the row filter, and clearSelect also clears the browser's
                // sort.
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

            // Reached when the root itself is selected, so no tags were collected, or when
            // building the filter threw. In both cases the whole filter is removed.
            elementBrowser.bidBrowser.RowFilter.Clear();
            if (clearSelect)
            {
                elementBrowser.bidBrowser.Sort.Clear();
            }
        }

        /// <summary>
        /// Walks upward recursively, adding the nearest node first. Example: for root, A, B with B
        /// selected, fields holds B's tag and then A's tag; the root's own tag is never added.
        /// </summary>
        static void SetRowFilter(TreeNode node, ref List<Common.Controls.BidBrowserTreeViewTag> fields)
        {
            if (node.Parent == null)
                return;

            // The as cast adds null when a Tag is not a BidBrowserTreeViewTag.
            fields.Add(node.Tag as Common.Controls.BidBrowserTreeViewTag);

            SetRowFilter(node.Parent, ref fields);
        }



        public static void OpenHelpUrl(string url)
        {
            try
            {
                // Any failure to launch the given string is silently ignored.
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception)
            {
            }
        }

        public static void OpenHelpForm(Form helpForm)
        {
            try
            {
                // Shows the form modally, blocking until it closes; exceptions are swallowed.
                helpForm.ShowDialog();
            }
            catch (Exception)
            {                
            }
        }

        /// <summary>
        /// Volver a generar el documento
        /// </summary>
        /// <param name="document"></param>
        public static void RegenerateDocument(Document document)
        {
            try
            {
                // Failures are logged and not rethrown, so callers carry on with the document in
                // whatever state it is in.
                document.Regenerate();
            }
            catch(Exception ex)
            {
                DebugUtilities.WriteLine(" RegenerateDocument(Document document)  ", ex);
            }
        }

        /// <summary>
        /// Volver a generar el documento
        /// </summary>
        /// <param name="commandData"></param>
        public static void RegenerateDocument(ExternalCommandData commandData)
        {
            // The active document is resolved before RegenerateDocument's try, so errors in that
            // lookup are not caught there.
            RegenerateDocument(commandData.Application.ActiveUIDocument.Document);
        }

        /// <summary>
        /// Volver a generar el documento
        /// </summary>
        /// <param name="document"></param>
        public static void RegenerateWithRefreshActiveView(UIDocument document)
        {
            try
            {
                RegenerateDocument(document.Document);
                // RegenerateDocument already catches its own errors, so this catch mainly covers
                // RefreshActiveView, which runs only after regeneration.
                document.RefreshActiveView();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" RegenerateWithRefreshActiveView(UIDocument document)  ", ex);
            }
        }
        

        /// <summary>
        /// Mostrar Texto
        /// </summary>
        /// <param name="text"></param>
        public static void ShowText(string text)
        {
            try
            {
                // The progress form is hidden before the warning box appears; ShowTextError does
                // not do this.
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
        /// Mostrar el texto de error en cuadro de dialogo
        /// </summary>
        /// <param name="text"></param>
        public static void ShowTextError(string text)
        {
            try
            {               
                // Uses the same caption as ShowText but the Hand icon, and leaves the progress
                // form as it is.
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
            
       
        public static double InterpolateLinear(double x0, double y0, double x1, double y1, double x)
        {


            // Lagrange form of the line through (x0, y0) and (x1, y1), which also extrapolates
            // beyond them. Example: (0, 10), (2, 20) and x = 1 give 10*(-1)/(-2) + 20*1/2 = 15.
            // Equal x0 and x1 divide by zero and give NaN or infinity, not an exception.
            double y = y0 * (x - x1) / (x0 - x1) + y1 * (x - x0) / (x1 - x0);

            return y;
        }


        /// <summary>
        /// Escala y centra una imagen a un tamaño fijo
        /// </summary>
        /// <param name="image"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="backgroundColor"></param>
        /// <returns></returns>
        public static System.Drawing.Bitmap ScaleAndCenterImageToFit(System.Drawing.Bitmap image, int width, int height, System.Drawing.Color backgroundColor)
        {
            // When the size already matches, the same instance is returned, so callers cannot
            // count on a new bitmap.
            System.Drawing.Bitmap bmp = image;

            if (image.Width != width || image.Height != height)
            {
                // Scale only shrinks from 1.0, so images are reduced to fit but never enlarged.
                double scale = 1.0;

                if (image.Width > width)
                {
                    scale = (double)width / (double)image.Width;
                }

                if (image.Height > height)
                {
                    // The smaller ratio wins so that both dimensions fit. Example: 200x100 into
                    // 100x100 gives scale 0.5, a 100x50 image drawn at (0, 25); a 50x50 image
                    // keeps scale 1 and is drawn at (25, 25).
                    scale = Math.Min(scale, (double)height / (double)image.Height);
                }

                int scaledWidth = Convert.ToInt32(image.Width * scale);
                int scaledHeight = Convert.ToInt32(image.Height * scale);
                int scaledX = Convert.ToInt32((width / 2.0) - (scaledWidth / 2.0));
                int scaledY = Convert.ToInt32((height / 2.0) - (scaledHeight / 2.0));

                bmp = new System.Drawing.Bitmap(width, height);

                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp);

                // With a transparent background nothing is filled, and the new bitmap's initially
                // transparent pixels show around the image.
                if (backgroundColor != System.Drawing.Color.Transparent)
                {
                    System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(backgroundColor);
                    g.FillRectangle(brush, 0, 0, width, height);
                }

                g.DrawImage(image, scaledX, scaledY, scaledWidth, scaledHeight);

                g.Save();
            }

            return bmp;
        }

        public static string GetMessageText(string code)
        {
            try
            {
                // A failed lookup is logged and returns an empty string.
                return Mui.Localization.GetString(code);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetMessageText(string code)  ", ex);
            }

            return string.Empty;
        }

        public static string FormatText(string text, string[] args)
        {
            try
            {
                // The string array binds as the params object array, so element i fills
                // placeholder {i}. A malformed format or too few arguments returns an empty
                // string.
                return string.Format(text, args);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" FormatText(string text, string[] args)  ", ex);
            }

            return string.Empty;
        }

        public static string GetLabelFor(Document document, Autodesk.Revit.DB.BuiltInCategory category)
        {
            try
            {
                // If GetCategory returns null, reading Name throws; the exception is caught, so
                // the result is null.
                Category objCategory = Utilities.GetCategory(document, category);
                return objCategory.Name;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetLabelFor(Document document, BuiltInCategory category)  ", ex);
            }

            return null;
        }

        public static Category GetCategory(Document document, Autodesk.Revit.DB.BuiltInCategory category)
        {
            try
            {
                return document.Settings.Categories.get_Item(category);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetCategory(Document document, BuiltInCategory category)  ", ex);
            }

            return null;
        }

        public static void Translate(ContextMenuStrip contextMenuStrip)
        {
            try
            {
                // Errors are handled per item, so one failing item does not stop the rest.
                foreach (object obj in contextMenuStrip.Items)
                {
                    ToolStripItem menu = obj as ToolStripItem;
                    try
                    {
                        string text = Mui.Localization.GetString(menu.Name);
                        // The localized text replaces the item's text unless it starts with "$(".
                        // A result shorter than two characters throws in Substring and leaves that
                        // item unchanged, and so does an item that is not a ToolStripItem.
                        if (text.Substring(0, 2) != "$(")
                        {
                            menu.Text = text;
                        }
                    }
                    catch
                    {
                    }            

                }

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        public static string GetLibraryLocation(Document document, string installedComponentLibraryLocation)
        {
            string docLibrary = string.Empty;
            string unitFolder = string.Empty;

            Autodesk.Revit.DB.DisplayUnit units = document.DisplayUnitSystem;
            // The display unit system picks the subfolder. Any other value leaves unitFolder
            // empty, and Path.Combine then returns the install location itself.
            switch (units)
            {
                case Autodesk.Revit.DB.DisplayUnit.METRIC:
                    unitFolder = "Metric Library";
                    break;
                case Autodesk.Revit.DB.DisplayUnit.IMPERIAL:
                    unitFolder = "Imperial Library";
                    break;

            }

            // A trailing backslash is appended. Example: "Lib" with metric units gives "Lib\Metric
            // Library\".
            docLibrary =System.IO.Path.Combine(installedComponentLibraryLocation, unitFolder) + "\\";

            return docLibrary;
        }

        /// <summary>
        /// Moves the value of the pair that Last() returns, in the dictionary's enumeration order,
        /// onto lastKey. A null or empty dictionary is left untouched.
        /// </summary>
        public static void SetLastKey(ref Dictionary<int, double> dictionary, int lastKey)
        {
            try
            {
                if (dictionary != null)
                {
                    if (dictionary.Count > 0)
                    {
                        KeyValuePair<int, double> value = dictionary.Last();
                        double valor = value.Value;
                        dictionary.Remove(value.Key);
                        // If lastKey already belongs to another entry, Add throws after the old
                        // entry was removed; the error is logged and the dictionary ends one entry
                        // shorter. If lastKey equals the removed key, the pair is simply restored.
                        dictionary.Add(lastKey, valor);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }





	}
}
