/*
 * Collects log lines for the session in one shared static DataTable and shows them in a modal
 * FormShowData grid. Every WriteLine overload puts its text in the LogData column. Each overload
 * that takes elements adds its own typed column the first time it is used, so a table can end up
 * with several element columns, and each row leaves the other overloads' columns empty (DBNull).
 * The table is created by Init or by the first WriteLine and lives until Dispose; after that, the
 * next WriteLine starts a new one. The Show methods display the table only when it has rows.
 */
using System;
using System.Data;
using Tallenex.Mui;
using System.Windows.Forms;
using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.Common.Forms;

namespace Tallenex.Revit.LE.Extentions.Common
{
    /// <summary>
    /// Static log store for the session: one DataTable whose element columns are added by the
    /// WriteLine overloads as they are first used after Init or Dispose.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Null until Init or the first WriteLine, and again after Dispose; the other members test
        /// it for null before use or build a new table.
        /// </summary>
        static private DataTable data;
        static string columnName_LogData = "LogData";
        static string columnName_ElementArray = "ElementArray";
        static string columnName_ElementList = "ElementList";
        static string columnName_ElementObject = "ElementObject";
        /// <summary>
        /// Read by Show(string, ...) to set HideMessage on the form; set by Show(bool) and cleared
        /// by Dispose, so it carries over between Show calls until one of those runs.
        /// </summary>
        static public bool HideMessageInShowDataForm = false;

        /// <summary>
        /// Expose the column names so code outside this class can address the same columns.
        /// </summary>
        static public string ColumnName_LogData { get { return columnName_LogData; } }
        static public string ColumnName_ElementArray { get { return columnName_ElementArray; } }
        static public string ColumnName_ElementList { get { return columnName_ElementList; } }
        static public string ColumnName_ElementObject { get { return columnName_ElementObject; } }

        /// <summary>
        /// Creates a table with only the text column; the element overloads add their element
        /// column when they first need it.
        /// </summary>
        static public void Init()
        {
            // Replaces any existing table, so earlier rows are dropped; the new table starts with
            // only the LogData column.
            try
            {
                data = new DataTable();
                data.Columns.Add(columnName_LogData);
            }
            catch (Exception e)
            {
                Utilities.DebugUtilities.WriteLine(" Init() " , e);
            }
        }

        /// <summary>
        /// Starts from true and turns false when there is no table or it has no rows.
        /// </summary>
        static public bool HasEntries()
        {
            bool result = true;
            try
            {
                if (data == null || (data != null && data.Rows.Count == 0))
                {
                    result = false;
                }
            }
            catch{}
           
            return result;
        }

        /// <summary>
        /// Drops the table reference so the next WriteLine builds a new table, and clears the hide
        /// flag so a later Show no longer sets HideMessage.
        /// </summary>
        static public void Dispose()
        {
            try
            {
                if (data != null )
                {
                    data.Dispose();
                }
                data = null;
                
                HideMessageInShowDataForm = false;

                GC.Collect();
            }
            catch (Exception e)
            {
                Utilities.DebugUtilities.WriteLine(" Dispose() ", e);
            }
        }

        static public void WriteLine( string text)
        {
            try
            {
                // Init gives a table whose first column is LogData, so the single positional value
                // lands there; on a table that already has element columns, those cells keep their
                // default DBNull.
                if (data == null) Init();
                data.Rows.Add( new object[] { text});
            }
            catch (Exception e)
            {
                Utilities.DebugUtilities.WriteLine(" WriteLine(string item) " , e);
            }
        }

        /// <summary>
        /// Adds the ElementArray column when the table does not have it yet, then fills the row by
        /// column name.
        /// </summary>
        static public void WriteLine( string text, Autodesk.Revit.DB.Element[] elements)
        {
            try
            {
                // A new table gets both columns at once, so the Contains check below finds
                // ElementArray and skips adding it.
                if (data == null)
                {
                    data = new DataTable();
                    data.Columns.Add(columnName_LogData);
                    data.Columns.Add(columnName_ElementArray,typeof(Autodesk.Revit.DB.Element[]));
                }
                // Needed when Init or another overload made the table: e.g. after WriteLine("a")
                // the table has only LogData, so this adds ElementArray and row "a" shows DBNull
                // in it.
                if (!data.Columns.Contains(columnName_ElementArray))
                {
                    data.Columns.Add(columnName_ElementArray, typeof(Autodesk.Revit.DB.Element[]));
                }
                DataRow row = data.NewRow();
                row[columnName_LogData] = text;
                // A null array is stored as DBNull.Value, the value a DataTable uses for an empty
                // cell.
                row[columnName_ElementArray] = (object)elements ?? DBNull.Value;
                data.Rows.Add(row);
            }
            catch (Exception e)
            {
                Utilities.DebugUtilities.WriteLine("  WriteLine(string text, Element[] elements)  ", e);
            }
        }

        /// <summary>
        /// Same steps as the array overload, but the column is ElementList, typed as
        /// List&lt;Element&gt;; Show checks for this column to choose which FormShowData
        /// constructor to use.
        /// </summary>
        static public void WriteLine(string text, List<Autodesk.Revit.DB.Element> elements)
        {
            try
            {
                if (data == null)
                {
                    data = new DataTable();
                    data.Columns.Add(columnName_LogData);
                    data.Columns.Add(columnName_ElementList, typeof(List<Autodesk.Revit.DB.Element>)); 
                }
                if (!data.Columns.Contains(columnName_ElementList))
                {
                    data.Columns.Add(columnName_ElementList, typeof(List<Autodesk.Revit.DB.Element>));
                }
                DataRow row = data.NewRow();
                row[columnName_LogData] = text;
                row[columnName_ElementList] = (object)elements ?? DBNull.Value;
                data.Rows.Add(row);
            }
            catch (Exception e)
            {
                Utilities.DebugUtilities.WriteLine("  WriteLine(string text, Element[] elements)  ", e);
            }
        }

        /// <summary>
        /// Same steps for a single element, kept in the ElementObject column.
        /// </summary>
        static public void WriteLine(string text, Autodesk.Revit.DB.Element element)
        {
            try
            {
                if (data == null)
                {
                    data = new DataTable();
                    data.Columns.Add(columnName_LogData);
                    data.Columns.Add(columnName_ElementObject, typeof(Autodesk.Revit.DB.Element)); 
                }
                if (!data.Columns.Contains(columnName_ElementObject))
                {
                    data.Columns.Add(columnName_ElementObject, typeof(Autodesk.Revit.DB.Element));
                }
                DataRow row = data.NewRow();
                row[columnName_LogData] = text;
                row[columnName_ElementObject] = (object)element ?? DBNull.Value;
                data.Rows.Add(row);
            }
            catch (Exception e)
            {
                Utilities.DebugUtilities.WriteLine("  WriteLine(string text, Element[] elements)  ", e);
            }
        }


        /// <summary>
        /// Shows the table modally, always through the five-argument FormShowData constructor
        /// whatever columns exist, with columns stretched to fill the grid; it does nothing when
        /// there are no rows.
        /// </summary>
        static public void ShowLoggerWithElementSelection(string captionForm, EventHandler showElementOnSelectionEventHandler)
        {
            // The localized report caption is appended after the caller's text with a space, e.g.
            // "Check" becomes "Check " followed by that caption.
            captionForm += " " + Localization.GetString("globalCaptionReport");

            try
            {
                if (data != null && data.Rows.Count > 0)
                {
                    FormShowData f = new FormShowData(data.DefaultView, captionForm, DataGridViewSelectionMode.FullRowSelect, true, true);
                    f.dataGrid.ColumnHeadersVisible = false;

                    f.dataGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

                    f.SetFormLocationByMouse = false;
                    f.StartPosition = FormStartPosition.CenterScreen;

                    // The handler is attached before ShowDialog, so it fires for selection changes
                    // while the modal form is open; this method does not apply
                    // HideMessageInShowDataForm.
                    if (showElementOnSelectionEventHandler != null)
                    {
                        f.dataGrid.SelectionChanged += showElementOnSelectionEventHandler;
                    }

                    f.ShowDialog();
                }
            }
            catch (Exception e)
            {
                Utilities.DebugUtilities.WriteLine(" Show(stri2ng captionForm) " , e);
            }
      }

        /// <summary>
        /// All handlers are optional and attached only when given, before the ShowDialog call that
        /// blocks until the form closes.
        /// </summary>
        static public void Show(string captionForm, EventHandler shownEventHandler = null , FormClosingEventHandler formClosingEventHandler = null ,EventHandler showElementOnSelectionEventHandler = null  )
        {
            try
            {
                if (data != null && data.Rows.Count > 0)
                {
                    FormShowData f = null;
                    // The five-argument constructor is used only when the table has an ElementList
                    // column, that is, after the List<Element> overload has run on this table;
                    // ElementArray or ElementObject columns alone do not select it.
                    if (!data.Columns.Contains(ColumnName_ElementList))
                    {
                        f = new FormShowData(data.DefaultView, captionForm, DataGridViewSelectionMode.FullRowSelect, true);
                    }
                    else
                    {
                        f = new FormShowData(data.DefaultView,captionForm , DataGridViewSelectionMode.FullRowSelect, true ,true );
                        
                    }
                    f.dataGrid.ColumnHeadersVisible = false;

                    f.SetFormLocationByMouse = false;
                    f.StartPosition = FormStartPosition.CenterScreen;

              
                    if (showElementOnSelectionEventHandler != null)
                    {
                        f.dataGrid.SelectionChanged += showElementOnSelectionEventHandler;
                    }
                    
                    if (shownEventHandler != null )
                    {
                        f.Shown += shownEventHandler;
                    }

                    if (formClosingEventHandler != null)
                    {
                        f.FormClosing += formClosingEventHandler;
                    }

                    if (HideMessageInShowDataForm)
                    {
                        f.HideMessage = true;
                    }

                    f.ShowDialog();
                    
                }
            }
            catch (Exception e)
            {
                Utilities.DebugUtilities.WriteLine(" Show(stri2ng captionForm) " , e);
            }
        }

        /// <summary>
        /// Stores the flag for this and later Show calls, then shows the table under the localized
        /// report caption.
        /// </summary>
        static public void Show(bool hideMessageInShowDataForm = false)
        {
            HideMessageInShowDataForm = hideMessageInShowDataForm;
            Show(Localization.GetString("globalCaptionReport"));

        }

    }
}
