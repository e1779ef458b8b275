/*
 * Stores a browser's sort order, row filter and grid filter as XML, and builds row filters from a
 * tree-node selection. The row-filter path walks from the chosen tree node up to the root,
 * collecting each node's tag, and turns that list into the browser's RowFilter; an empty list or
 * any error clears the filter instead. Serialize copies the three browser properties into a
 * SortFilterSerialization2 and saves it. Deserialize loads one back. SetSortAndFilter assigns the
 * loaded properties to the browser and then asks it to refresh its UI. Storage paths are built
 * from the sub-folder, then the category name, then the configuration name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Common.Serializations;
using Tallenex.Revit.LorroZo.Common.EventHandlers;

namespace Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers
{
    public class SortFilterController2
    {
        public bool FromSelection;

        /// <summary>
        /// Relative folder placed in front of the category and configuration names in every path
        /// built here. The only constructor overwrites this initial value.
        /// </summary>
        private string _appSubFolder = "SFS";

        public SortFilterController2(string appSubFolder)
        {
            _appSubFolder = appSubFolder;
        }

        public string AppSubFolder
        {
            get { return _appSubFolder; }
            set { _appSubFolder = value; }
        }

        /// <summary>
        /// Convenience overload that always clears the sort along with applying the filter.
        /// </summary>
        public void SetRowFilter(BidBrowserModify2 bidBrowser, TreeNode node)
        {
            SetRowFilter(bidBrowser, node, true);
        }

        /// <summary>
        /// If the walk yields at least one tag, the list replaces RowFilter and the method returns
        /// early. If it yields none, which happens for the root node, or if anything throws,
        /// control falls through and the filter is cleared. In both paths clearSelect decides
        /// whether Sort is cleared too.
        /// </summary>
        public void SetRowFilter(BidBrowserModify2 bidBrowser, TreeNode node, bool clearSelect)
        {
            try
            {
                var tags = new List<BidBrowserTreeViewTag>();
                SetRowFilter(node, ref tags);
                if (tags.Count != 0)
                {
                    bidBrowser.RowFilter = tags.GetKeyValueList4RowFilter();

                    if (clearSelect)
                    {
                        bidBrowser.Sort.Clear();
                    }
                    return;
                }
            }
            catch
            {
            }

            // Reached for a root node, or after an exception in the block above.
            bidBrowser.RowFilter.Clear();

            if (clearSelect)
            {
                bidBrowser.Sort.Clear();
            }
        }

        /// <summary>
        /// Recursive walk toward the root. The root itself has no parent and adds nothing. For a
        /// node two levels below the root, the list gets the node's own tag first and then its
        /// parent's tag. The tag is cast with "as", so a tag of any other type adds a null entry.
        /// </summary>
        private void SetRowFilter(TreeNode node, ref List<BidBrowserTreeViewTag> fields)
        {
            if (node.Parent == null) return;

            fields.Add(node.Tag as BidBrowserTreeViewTag);
            SetRowFilter(node.Parent, ref fields);
        }

        /// <summary>
        /// With sub-folder "SFS", category "Walls" and name "Default", Path.Combine gives
        /// "SFS\Walls\Default" on Windows. That relative name is what ApplicationData receives.
        /// </summary>
        public void Serialize(string categoryName, string serializationName, BidBrowserModify2 bidBrowser)
        {
            var ser = new SortFilterSerialization2();
            ser.Sort = bidBrowser.Sort;
            ser.RowFilter = bidBrowser.RowFilter;
            ser.RowFilterGrid = bidBrowser.RowFilterGrid;

            var name = Path.Combine(_appSubFolder, categoryName, serializationName);
            ApplicationData.SerializeXml(ser, name);
        }

        /// <summary>
        /// Variant that writes to a caller-given path instead of the sub-folder/category layout.
        /// </summary>
        public void Serialize(string fullPath, BidBrowserModify2 bidBrowser)
        {
            var ser = new SortFilterSerialization2();
            ser.Sort = bidBrowser.Sort;
            ser.RowFilter = bidBrowser.RowFilter;
            ser.RowFilterGrid = bidBrowser.RowFilterGrid;

            ApplicationData.SerializeXmlWithPath(ser, fullPath);
        }

        /// <summary>
        /// Returns null if loading throws or if the loaded object is not a
        /// SortFilterSerialization2. Errors are logged, not rethrown.
        /// </summary>
        public SortFilterSerialization2 Deserialize(string categoryName, string serializationName)
        {
            try
            {
                var name = Path.Combine(_appSubFolder, categoryName, serializationName);
                return ApplicationData.DeserializeXml(typeof (SortFilterSerialization2), name) as SortFilterSerialization2;
            }
            catch (Exception exp)
            {
                DebugUtilities.WriteLine(" aaaa  ", exp);
            }
            return null;
        }

        public SortFilterSerialization2 Deserialize(string sfsPath)
        {
            try
            {
                return ApplicationData.DeserializeXml(typeof (SortFilterSerialization2), sfsPath) as
                    SortFilterSerialization2;
            }
            catch (Exception exp)
            {
                DebugUtilities.WriteLine(" aaaa  ", exp);
            }
            return null;
        }

        /// <summary>
        /// Acts only when exactly one category name is given; with zero or several names nothing
        /// happens.
        /// </summary>
        public void SetSortAndFilter_scrap(ref BidBrowserModify2 bidBrowser, HashSet<string> categoryNames,
            string serializationName)
        {
            try
            {
                if (categoryNames.Count == 1)
                {
                    var s = categoryNames.FirstOrDefault();
                    SetSortAndFilter(ref bidBrowser, s, serializationName);
                }
            }
            catch (Exception exp)
            {
                DebugUtilities.WriteLine(
                    " SetSortAndFilter(ref BidBrowserModify2 bidBrowser, HashSet<string> categoryNames, string serializationName)  ",
                    exp);
            }
        }

        /// <summary>
        /// If nothing could be deserialized, the browser is left untouched. Otherwise all three
        /// properties are assigned before CollectUiData and then SetUiData are called.
        /// </summary>
        public virtual void SetSortAndFilter(ref BidBrowserModify2 bidBrowser, string categoryName,
            string serializationName)
        {
            try
            {
                var ser = Deserialize(categoryName, serializationName);
                if (ser != null)
                {
                    bidBrowser.Sort = ser.Sort;
                    bidBrowser.RowFilter = ser.RowFilter;
                    bidBrowser.RowFilterGrid =
                        ser.RowFilterGrid;
                    bidBrowser.CollectUiData();
                    bidBrowser.SetUiData();
                }
            }
            catch (Exception exp)
            {
                DebugUtilities.WriteLine(
                    " SetSortAndFilter(ref BidBrowserModify2 bidBrowser, string categoryName, string serializationName)  ",
                    exp);
            }
        }

        /// <summary>
        /// Event adapter: the sender must be the browser, and the first object in the event args is
        /// taken as the tree node.
        /// </summary>
        public void SetRowFilter(object sender, ListOfObjectsEventArgs e)
        {
            var bidBrowser = sender as BidBrowserModify2;
            var node = e.Objects[0] as TreeNode;
            SetRowFilter(bidBrowser, node);
        }

        /// <summary>
        /// Here ".xml" is appended to both names, whereas Serialize and Deserialize pass the
        /// configuration name through unchanged.
        /// </summary>
        public void Rename(string categoryName, string oldConfigName, string configurationName)
        {
            try
            {
                var oldFileName = Path.Combine(_appSubFolder, categoryName, oldConfigName + ".xml");
                var newFileName = Path.Combine(_appSubFolder, categoryName, configurationName + ".xml");
                ApplicationData.RenameFile(oldFileName, newFileName);
            }
            catch (Exception exp)
            {
                DebugUtilities.WriteLine(" aaaa  ", exp);
            }
        }

        public void Delete(string categoryName, string configurationName)
        {
            try
            {
                var oldFileName = Path.Combine(_appSubFolder, categoryName, configurationName + ".xml");
                ApplicationData.GetFileName(oldFileName, true);
            }
            catch (Exception exp)
            {
                DebugUtilities.WriteLine(" aaaa  ", exp);
            }
        }
    }
}
