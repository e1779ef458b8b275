/*
 * Turns a tree-node selection into a row filter for a sortable browser and stores, renames and
 * deletes named sort/filter configurations as files under the application folder, in a subfolder
 * per category. A filter is built by walking from the chosen node up its parents and collecting
 * each node's tag; an empty walk or any error clears the filter. Sorting is cleared with the
 * filter unless the caller asks to keep it. File work goes through ApplicationData, and rename and
 * delete failures are logged rather than rethrown.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Interfaces;
using Tallenex.Revit.LE.Extentions.Common.EventHandlers;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Controllers
{
    /// <summary>
    /// Класс для работы с сериализацией созданных пользователем сортировок, группировок и фильтров.
    /// </summary>
    public class SortFilterController3
    {
        /// <summary>
        /// Папка приложения, где будут храниться xml файлы, с параметрами сериализации. 
        /// </summary>
        private string _appSubFolder = "SFS";

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="appSubFolder">Папка приложения</param>
        public SortFilterController3(string appSubFolder)
        {
            // The only constructor always replaces the default folder name with the caller's
            // value.
            _appSubFolder = appSubFolder;
        }
        public bool FromSelection = false;

        /// <summary>
        /// Установить условие-фильтр
        /// </summary>
        /// <param name="bidBrowserSort"></param>
        /// <param name="node"></param>
        public void SetRowFilter(IBidBrowserSort bidBrowserSort, TreeNode node)
        {
            SetRowFilter(bidBrowserSort, node, true);
        }
        /// <summary>
        /// Установить условие-фильтр
        /// </summary>
        /// <param name="bidBrowserSort"></param>
        /// <param name="node"></param>
        public void SetRowFilter(IBidBrowserSort bidBrowserSort, TreeNode node, bool clearSelect)
        {
            try
            {
                List<BidBrowserTreeViewTag> fields = new List<BidBrowserTreeViewTag>();
                // Fills the list from the chosen node upward; a top-level node adds nothing, so
                // clicking it clears the filter.
                SetRowFilter(node, ref fields);
                if (fields.Count > 0)
                {
                    var str = DataSetUtilities.GetKeyValueList4RowFilter(fields);
                    // The tag list is turned into filter text by GetKeyValueList4RowFilter;
                    // entries run from the clicked node toward the top.
                    bidBrowserSort.RowFilter = str;
                    if (clearSelect)
                    {
                        bidBrowserSort.Sort.Clear();
                    }
                }
                else
                {
                    bidBrowserSort.RowFilter.Clear();
                    if (clearSelect)
                    {
                        bidBrowserSort.Sort.Clear();
                    }
                }
            }
            catch
            {
                // On any error the filter is cleared so the browser never keeps a half-applied
                // condition.
                bidBrowserSort.RowFilter.Clear();
                if (clearSelect)
                {
                    bidBrowserSort.Sort.Clear();
                }
            }
        }
        /// <summary>
        /// Установить условие-фильтр
        /// </summary>
        /// <param name="node"></param>
        private void SetRowFilter(TreeNode node, ref List<BidBrowserTreeViewTag> fields)
        {
            // The top-level node ends the walk and is not added. Example: for Root > A > B,
            // clicking B collects B's tag then A's tag.
            if (node.Parent == null)
            {
                return;
            }
            // A tag of another type is added as null.
            fields.Add(node.Tag as BidBrowserTreeViewTag);
            SetRowFilter(node.Parent, ref fields);
        }

        /// <summary>
        /// Добавить или изменить группировку/фильтр с именем serializationName в папке категории categoryName.
        /// </summary>
        /// <param name="categoryName">Имя категории. Это имя подпапки, в которой хранятся файлы сортировок.</param>
        /// <param name="serializationName">Имя группировки</param>
        /// <param name="bidBrowserSort"></param>
        public void Serialize(string categoryName, string serializationName, IBidBrowserSort bidBrowserSort)
        {
            SortFilterSerialization2 sfs = new SortFilterSerialization2();
            sfs.Sort = bidBrowserSort.Sort;
            // Sort, tree filter and grid filter are saved together, so loading restores all three.
            sfs.RowFilter = bidBrowserSort.RowFilter;
            sfs.RowFilterGrid = bidBrowserSort.RowFilterGrid;
            string configPath = Path.Combine(_appSubFolder, categoryName, serializationName);
            ApplicationData.SerializeXml(sfs, configPath);
        }
        /// <summary>
        /// Установить условие-фильтр
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SetRowFilter(object sender, ListOfObjectsEventArgs e)
        {
            IBidBrowserSort bidBrowserSort = sender as IBidBrowserSort;
            // Only the first object of the event arguments is used and is expected to be a
            // TreeNode; sort is cleared as with the two-argument overload.
            object item = e.Objects[0];
            TreeNode node = item as TreeNode;
            SetRowFilter(bidBrowserSort, node);
        }

        /// <summary>
        /// Переименование конфигурации сортировки
        /// </summary>
        public void Rename(string categoryName, string oldConfigName, string configurationName)
        {
            try
            {
                string fileNameOld = Path.Combine(_appSubFolder, categoryName, oldConfigName + ".xml");
                string fileNameNew = Path.Combine(_appSubFolder, categoryName, configurationName + ".xml");
                // Both names get the .xml extension and sit in the same category subfolder.
                ApplicationData.RenameFile(fileNameOld, fileNameNew);
            }
            catch (System.Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
        }

        /// <summary>
        /// Удаление конфигурации сортировки
        /// </summary>
        /// <param name="configurationName"></param>
        public void Delete(string categoryName, string configurationName)
        {
            try
            {
                string fileName = Path.Combine(_appSubFolder, categoryName, configurationName + ".xml");
                // Errors raised here are logged by the catch below rather than reported to the
                // caller.
                ApplicationData.GetFileName(fileName, true);
            }
            catch (System.Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
        }


    }

}
