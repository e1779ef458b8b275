/*
 * Drives the sort and row filter of a BidBrowserModify2. When a tree node is selected, the path
 * from that node up to the root becomes a row filter. Named configurations of sort, row filter and
 * grid filter are saved, loaded, renamed and deleted as XML files under a per-application
 * subfolder and a category name. SetSortAndFilter loads a saved configuration and pushes it back
 * into the browser's UI.
 */
namespace Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers
{
    // Tallenex.Revit.LorroZo.Common.Controls.Modify3.Classes.TreeViewTag
    using Tallenex.Gui.Utils.DataGridViewHelpers;
    using Tallenex.Mui;
    using Tallenex.Revit.LorroZo.BID;
    using Tallenex.Revit.LorroZo.Common.Controls.Modify3.Classes;
    using Tallenex.Revit.LorroZo.Common.EventHandlers;
    using Tallenex.Revit.LorroZo.Common.Openings;
    using Tallenex.Revit.LorroZo.Utilities;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    public class SortFilterControllerOpenings
    {
        public bool FromSelection = false;

        /// <summary>
        /// The only constructor replaces this default.
        /// </summary>
        private string _appSubFolder = "SFS";

        public SortFilterControllerOpenings(string appSubFolder)
        {
            this._appSubFolder = appSubFolder;
        }

        public void SetRowFilter(BidBrowserModify2 bidBrowser, TreeNode node)
        {
            SetRowFilter(bidBrowser, node, true);
        }

        /// <summary>
        /// A non-empty tag path replaces the row filter. When the root is selected, or building the
        /// filter throws, the row filter is cleared instead. In both cases clearSelect also clears
        /// the sort.
        /// </summary>
        public void SetRowFilter(BidBrowserModify2 bidBrowser, TreeNode node, bool clearSelect)
        {
            try
            {
                var fields = new List<TreeViewTag>();
                SetRowFilter(node, ref fields);
                if (fields.Count != 0)
                {
                    bidBrowser.RowFilter = DataSetUtilities.GetKeyValueList4RowFilter(fields);
                    if (clearSelect)
                        bidBrowser.Sort.Clear();

                    return;
                }
            }
            catch { }
            bidBrowser.RowFilter.Clear();
            if (clearSelect)
                bidBrowser.Sort.Clear();
        }


        /// <summary>
        /// Collects tags from the node upwards, nearest first, and stops before the root, which has
        /// no parent and so contributes nothing. Example: Level 1 under Doors under the root yields
        /// [Level 1 tag, Doors tag]; the root alone yields an empty list.
        /// </summary>
        private void SetRowFilter(TreeNode node, ref List<TreeViewTag> fields)
        {
            if (node.Parent == null) return;

            fields.Add(node.Tag as TreeViewTag);
            SetRowFilter(node.Parent, ref fields);
        }


        /// <summary>
        /// Saves the current sort, tree row filter and grid row filter together as one XML object
        /// at subfolder/category/name.
        /// </summary>
        public void Serialize(string categoryName, string serializationName, BidBrowserModify2 bidBrowser)
        {
            var st = new SortFilterSerialization2();

            st.Sort = bidBrowser.Sort;
            st.RowFilter = bidBrowser.RowFilter;
            st.RowFilterGrid = bidBrowser.RowFilterGrid;

            string filename2 = Path.Combine(_appSubFolder, categoryName, serializationName);
            ApplicationData.SerializeXml(st, filename2);

        }




        /// <summary>
        /// Returns null after logging when the file cannot be read or does not hold a
        /// SortFilterSerialization2.
        /// </summary>
        public SortFilterSerialization2 Deserialize(string categoryName, string serializationName)
        {
            try
            {
                string filename2 = Path.Combine(_appSubFolder, categoryName, serializationName);

                var obj = ApplicationData.DeserializeXml(typeof(SortFilterSerialization2), filename2) as SortFilterSerialization2;
                return obj;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }


        /// <summary>
        /// Applies a saved configuration only when exactly one category is given; zero or several
        /// categories leave the browser unchanged.
        /// </summary>
        public void SetSortAndFilter_scrap(ref BidBrowserModify2 bidBrowser, HashSet<string> categoryNames, string serializationName)
        {
            try
            {
                if (categoryNames.Count == 1)
                {
                    var categoryName = categoryNames.FirstOrDefault();

                    SetSortAndFilter(ref bidBrowser, categoryName, serializationName);
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" SetSortAndFilter(ref BidBrowserModify2 bidBrowser, HashSet<string> categoryNames, string serializationName)  ", e);
            }

        }



        /// <summary>
        /// Does nothing when no configuration could be loaded. After the three values are assigned,
        /// CollectUiData runs before SetUiData.
        /// </summary>
        public void SetSortAndFilter(ref BidBrowserModify2 bidBrowser, string categoryName, string serializationName)
        {
            try
            {
                var obj = Deserialize(categoryName, serializationName);
                if (obj != null)
                {

                    bidBrowser.Sort = obj.Sort;
                    bidBrowser.RowFilter = obj.RowFilter;
                    bidBrowser.RowFilterGrid = obj.RowFilterGrid;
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
        /// Event form of SetRowFilter; the sender must be the browser and the first object must be
        /// the selected tree node.
        /// </summary>
        public void SetRowFilter(object sender, ListOfObjectsEventArgs e)
        {
            var bidBrowser = sender as BidBrowserModify2;
            var node = e.Objects[0] as TreeNode;
            SetRowFilter(bidBrowser, node);
        }

        public void Rename(string categoryName, string oldConfigName, string configurationName)
        {

            try
            {
                // Unlike Serialize and Deserialize, both names get an .xml extension appended
                // here.
                string filename = Path.Combine(_appSubFolder, categoryName, oldConfigName + ".xml");
                string filename2 = Path.Combine(_appSubFolder, categoryName, configurationName + ".xml");

                ApplicationData.RenameFile(filename, filename2);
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

                // The path is built the same way as in Rename, with .xml appended.
                string filename2 = Path.Combine(_appSubFolder, categoryName, configurationName + ".xml");

                var file = ApplicationData.GetFileName(filename2, true);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
        }

    }
}
