/*
 * Saves, loads, renames and deletes a BidBrowserModify2's sort and row-filter settings, and builds
 * its row filter from a selected tree node. Settings are held in SortFilterSerialization2 objects
 * and written as XML through ApplicationData. Paths are built from AppSubFolder, a category name
 * and a configuration name, unless a full path is given. Loading copies Sort, RowFilter and
 * RowFilterGrid back onto the browser, then calls CollectUiData and SetUiData. Failures while
 * loading, applying, renaming and deleting are logged through DebugUtilities and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common.Serializations;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers
{
    public class SortFilterController2
    {
        /// <summary>
        /// This is the relative folder prefix for every category-based path. The constructor
        /// replaces this default.
        /// </summary>
        private string _appSubFolder = "SFS";
        public bool FromSelection = false;

        public string AppSubFolder
        {
            set { _appSubFolder = value; }
            get { return _appSubFolder; }
        }

        public SortFilterController2(string appSubFolder)
        {
            this._appSubFolder = appSubFolder;
        }
        
        public void SetRowFilter(BidBrowserModify2 bidBrowser, TreeNode node)
        {
            this.SetRowFilter(bidBrowser, node, true);
        }
        /// <summary>
        /// Rebuilds RowFilter from the node's chain of ancestors. When clearSelect is true, Sort is
        /// cleared on every path, including the empty and exception cases.
        /// </summary>
        public void SetRowFilter(BidBrowserModify2 bidBrowser, TreeNode node, bool clearSelect)
        {
            try
            {
                List<BidBrowserTreeViewTag> fields = new List<BidBrowserTreeViewTag>();
                this.SetRowFilter(node, ref fields);
                // A root node adds no tags, so selecting it clears the filter instead of replacing
                // it.
                if (fields.Count == 0)
                {
                    bidBrowser.RowFilter.Clear();
                    if (clearSelect)
                        bidBrowser.Sort.Clear();
                    return;
                }
                bidBrowser.RowFilter = DataSetUtilities.GetKeyValueList4RowFilter(fields);

                if (clearSelect)
                    bidBrowser.Sort.Clear();
            }
            catch
            {
                // Any exception while building the filter leaves the browser unfiltered, not with
                // its previous filter.
                bidBrowser.RowFilter.Clear();
                if (clearSelect)
                    bidBrowser.Sort.Clear();
            }
        }
        /// <summary>
        /// Walks from the node toward the root and appends each tag in that order; the root adds
        /// nothing. Example: for Root &gt; A &gt; B, selecting B gives [tag of B, tag of A]. A tag
        /// that is not a BidBrowserTreeViewTag is added as null.
        /// </summary>
        private void SetRowFilter(TreeNode node, ref List<BidBrowserTreeViewTag> fields)
        {
            if (node.Parent == null)
                return;
            fields.Add(node.Tag as BidBrowserTreeViewTag);
            this.SetRowFilter(node.Parent, ref fields);
        }

        /// <summary>
        /// Saves the browser's current Sort, RowFilter and RowFilterGrid under
        /// AppSubFolder/category/name. The name is used as given, with no extension added.
        /// </summary>
        public void Serialize(string categoryName, string serializationName, BidBrowserModify2 bidBrowser)
        {
            SortFilterSerialization2 serialized = new SortFilterSerialization2();
            serialized.Sort = bidBrowser.Sort;
            serialized.RowFilter = bidBrowser.RowFilter;
            serialized.RowFilterGrid = bidBrowser.RowFilterGrid;
            string fullPath = System.IO.Path.Combine(this._appSubFolder, categoryName, serializationName);
            ApplicationData.SerializeXml(serialized, fullPath);
        }
        /// <summary>
        /// Same as the overload above, but writes to a full path given by the caller through
        /// SerializeXmlWithPath.
        /// </summary>
        public void Serialize(string fullPath, BidBrowserModify2 bidBrowser)
        {
            SortFilterSerialization2 serialized = new SortFilterSerialization2();
            serialized.Sort = bidBrowser.Sort;
            serialized.RowFilter = bidBrowser.RowFilter;
            serialized.RowFilterGrid = bidBrowser.RowFilterGrid;
            ApplicationData.SerializeXmlWithPath(serialized, fullPath);
        }

        /// <summary>
        /// Returns null if reading throws or if the result is not a SortFilterSerialization2. The
        /// exception is only logged.
        /// </summary>
        public SortFilterSerialization2 Deserialize(string categoryName, string serializationName)
        {
            string fullPath = null;
            try
            {
                fullPath = System.IO.Path.Combine(this._appSubFolder, categoryName, serializationName);
                SortFilterSerialization2 deserialized;
                deserialized = ApplicationData.DeserializeXml(typeof(SortFilterSerialization2), fullPath) as SortFilterSerialization2;
                return deserialized;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }
        /// <summary>
        /// Same as the overload above, but reads from a full path given by the caller.
        /// </summary>
        public SortFilterSerialization2 Deserialize(string sfsPath)
        {
            try
            {
                SortFilterSerialization2 deserialized;
                deserialized = ApplicationData.DeserializeXml(typeof(SortFilterSerialization2), sfsPath) as SortFilterSerialization2;
                return deserialized;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }

        /// <summary>
        /// Applies a saved configuration only when exactly one category is given. Zero or several
        /// categories leave the browser unchanged, and a null set is caught and logged.
        /// </summary>
        public void SetSortAndFilter_scrap(ref BidBrowserModify2 bidBrowser, HashSet<string> categoryNames, string serializationName)
        {
            try
            {
                if (categoryNames.Count == 1)
                {
                    string categoryName = categoryNames.FirstOrDefault();
                    this.SetSortAndFilter(ref bidBrowser, categoryName, serializationName);
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" SetSortAndFilter(ref BidBrowserModify2 bidBrowser, HashSet<string> categoryNames, string serializationName)  ", e);
            }
        }
        /// <summary>
        /// Marked virtual so subclasses can change how a saved configuration is applied. A missing
        /// or unreadable configuration leaves the browser untouched.
        /// </summary>
        public virtual void SetSortAndFilter(ref BidBrowserModify2 bidBrowser, string categoryName, string serializationName)
        {
            try
            {
                SortFilterSerialization2 sfs = this.Deserialize(categoryName, serializationName);
                if (sfs != null)
                {
                    bidBrowser.Sort = sfs.Sort;
                    bidBrowser.RowFilter = sfs.RowFilter;
                    bidBrowser.RowFilterGrid = sfs.RowFilterGrid;
                    // Both UI calls run only after all three values are set, so they work from the
                    // loaded configuration.
                    bidBrowser.CollectUiData();
                    bidBrowser.SetUiData();
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" SetSortAndFilter(ref BidBrowserModify2 bidBrowser, string categoryName, string serializationName)  ", e);
            }
        }
        
        /// <summary>
        /// Event-handler form. The sender must be the browser, and e.Objects must hold at least one
        /// item, the selected TreeNode. Reading the first item happens outside any try block.
        /// </summary>
        public void SetRowFilter(Object sender, Extentions.Common.EventHandlers.ListOfObjectsEventArgs e)
        {
            BidBrowserModify2 bidBrowser = sender as BidBrowserModify2;
            TreeNode node = e.Objects[0] as TreeNode;
            this.SetRowFilter(bidBrowser, node);
        }

        public void Rename(string categoryName, string oldConfigName, string configurationName)
        {
            try
            {
                // Rename and Delete add ".xml" to the configuration name when building the file
                // path.
                string oldFullFileName = System.IO.Path.Combine(this._appSubFolder, categoryName, oldConfigName + ".xml");
                string newFullFileName = System.IO.Path.Combine(this._appSubFolder, categoryName, configurationName + ".xml");
                ApplicationData.RenameFile(oldFullFileName, newFullFileName);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
        }
        public void Delete(string categoryName, string configurationName)
        {
            try
            {
                string fullFileName = System.IO.Path.Combine(this._appSubFolder, categoryName, configurationName + ".xml");
                // Deletion goes through ApplicationData.GetFileName with its flag set to true.
                // Errors are logged, not thrown.
                ApplicationData.GetFileName(fullFileName, true);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
        }
    }
}
