/*
 * Maps a tree-node selection onto a BidBrowserModify2 row filter, and saves, loads, renames and
 * deletes sort and filter settings as XML files under appSubFolder/categoryName through
 * ApplicationData. SetRowFilter walks from the chosen node up to the root, collecting each node's
 * TreeViewTag, and turns them into the browser's RowFilter. An empty list or any exception clears
 * the filter instead. SetSortAndFilter deserializes a saved SortFilterSerialization2 and pushes
 * its Sort, RowFilter and RowFilterGrid into the browser before refreshing its UI. Failures are
 * logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Classes;
using Tallenex.Revit.LE.Extentions.Common.EventHandlers;
using Tallenex.Revit.LE.Extentions.Utilities;
namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers
{
	public class SortFilterControllerOpenings
	{
		private string _appSubFolder = "SFS";
		public bool FromSelection;
		public SortFilterControllerOpenings(string appSubFolder)
		{
			this._appSubFolder = appSubFolder;
		}
		public void SetRowFilter(BidBrowserModify2 bidBrowser, TreeNode node)
		{
			this.SetRowFilter(bidBrowser, node, true);
		}
		/// <summary>
		/// clearSelect only controls whether Sort is cleared, and it is applied the same way on
		/// success, on an empty path and after an exception.
		/// </summary>
		public void SetRowFilter(BidBrowserModify2 bidBrowser, TreeNode node, bool clearSelect)
		{
			try
			{
				List<TreeViewTag> list = new List<TreeViewTag>();
				this.SetRowFilter(node, ref list);
				if (list.Count != 0)
				{
					bidBrowser.RowFilter = DataSetUtilities.GetKeyValueList4RowFilter(list);
					if (clearSelect)
					{
						bidBrowser.Sort.Clear();
						return;
					}
				}
				else
				{
					bidBrowser.RowFilter.Clear();
					if (clearSelect)
					{
						bidBrowser.Sort.Clear();
					}
				}
			}
			catch
			{
				bidBrowser.RowFilter.Clear();
				if (clearSelect)
				{
					bidBrowser.Sort.Clear();
				}
			}
		}
		/// <summary>
		/// Stops at the root, which contributes nothing, so selecting a root gives an empty list
		/// and clears the filter. Example: for Root &gt; A &gt; B, selecting B adds B's tag, then
		/// A's.
		/// </summary>
		private void SetRowFilter(TreeNode node, ref List<TreeViewTag> fields)
		{
			if (node.Parent == null)
			{
				return;
			}
			fields.Add(node.Tag as TreeViewTag);
			this.SetRowFilter(node.Parent, ref fields);
		}
		public void Serialize(string categoryName, string serializationName, BidBrowserModify2 bidBrowser)
		{
			SortFilterSerialization2 sortFilterSerialization = new SortFilterSerialization2();
			sortFilterSerialization.Sort = bidBrowser.Sort;
			sortFilterSerialization.RowFilter = bidBrowser.RowFilter;
			sortFilterSerialization.RowFilterGrid = bidBrowser.RowFilterGrid;
			// serializationName is used exactly as given, while Rename and Delete append .xml
			// themselves.
			string fileNameRelative = Path.Combine(this._appSubFolder, categoryName, serializationName);
			ApplicationData.SerializeXml(sortFilterSerialization, fileNameRelative);
		}
		public SortFilterSerialization2 Deserialize(string categoryName, string serializationName)
		{
			SortFilterSerialization2 result;
			try
			{
				string fileNameRelative = Path.Combine(this._appSubFolder, categoryName, serializationName);
				result = (ApplicationData.DeserializeXml(typeof(SortFilterSerialization2), fileNameRelative) as SortFilterSerialization2);
				return result;
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" aaaa  ", ex);
			}
			// Returns null when reading fails; SetSortAndFilter treats null as nothing saved and
			// leaves the browser unchanged.
			result = null;
			return result;
		}
		public void SetSortAndFilter_scrap(ref BidBrowserModify2 bidBrowser, HashSet<string> categoryNames, string serializationName)
		{
			try
			{
				// Acts only when exactly one category is given; otherwise nothing is applied.
				if (categoryNames.Count == 1)
				{
					string categoryName = categoryNames.FirstOrDefault<string>();
					this.SetSortAndFilter(ref bidBrowser, categoryName, serializationName);
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" SetSortAndFilter(ref BidBrowserModify2 bidBrowser, HashSet<string> categoryNames, string serializationName)  ", ex);
			}
		}
		public void SetSortAndFilter(ref BidBrowserModify2 bidBrowser, string categoryName, string serializationName)
		{
			try
			{
				SortFilterSerialization2 sortFilterSerialization = this.Deserialize(categoryName, serializationName);
				if (sortFilterSerialization != null)
				{
					// The deserialized objects are assigned directly, replacing the browser's
					// current Sort, RowFilter and RowFilterGrid.
					bidBrowser.Sort = sortFilterSerialization.Sort;
					bidBrowser.RowFilter = sortFilterSerialization.RowFilter;
					bidBrowser.RowFilterGrid = sortFilterSerialization.RowFilterGrid;
					bidBrowser.CollectUiData();
					bidBrowser.SetUiData();
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" SetSortAndFilter(ref BidBrowserModify2 bidBrowser, string categoryName, string serializationName)  ", ex);
			}
		}
		public void SetRowFilter(object sender, ListOfObjectsEventArgs e)
		{
			BidBrowserModify2 bidBrowser = sender as BidBrowserModify2;
			// Uses only the first entry of e.Objects, which is expected to be a TreeNode, and
			// calls the two-argument overload, so Sort is always cleared.
			TreeNode node = e.Objects[0] as TreeNode;
			this.SetRowFilter(bidBrowser, node);
		}
		public void Rename(string categoryName, string oldConfigName, string configurationName)
		{
			try
			{
				string fileNameRelative = Path.Combine(this._appSubFolder, categoryName, oldConfigName + ".xml");
				string fileNameRelative2 = Path.Combine(this._appSubFolder, categoryName, configurationName + ".xml");
				ApplicationData.RenameFile(fileNameRelative, fileNameRelative2);
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" aaaa  ", ex);
			}
		}
		public void Delete(string categoryName, string configurationName)
		{
			try
			{
				string fileNameRelative = Path.Combine(this._appSubFolder, categoryName, configurationName + ".xml");
				// Delete relies on ApplicationData.GetFileName with its second argument set to
				// true; no other call here removes the file.
				ApplicationData.GetFileName(fileNameRelative, true);
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" aaaa  ", ex);
			}
		}
	}
}
