/*
 * Extends the shared Modify2 controller with a grid context-menu entry that narrows the element
 * browser to the currently selected elements. InitController runs the base setup first and then
 * inserts the new entries at the top of the menu. The click handler captures the selection,
 * applies FilterSelectedElements(null) and updates the row count. If the grid is then empty, it
 * reloads the data and filters by the captured ids.
 */
using System;
using System.Drawing;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2;
using Autodesk.Revit.UI.Selection;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers
{
    public class Modify2CommonCommandsCntrollerModless : Modify2CommonCommandsCntroller
    {
        public override void InitController(ref ElementBrowserModify2 elementBrowser)
        {
            base.InitController(ref elementBrowser);

            // Add menu items
            System.Windows.Forms.ToolStripSeparator menuItemSeparatorFileName = new System.Windows.Forms.ToolStripSeparator();
            menuItemSeparatorFileName.Name = "menuItemSeparatorModless";
            // Each item goes in at index 0, so the next insert pushes this separator down to sit
            // just below the new item.
            this.GridContextMenu.Items.Insert(0, menuItemSeparatorFileName);

            System.Windows.Forms.ToolStripMenuItem menuItemListAll = new System.Windows.Forms.ToolStripMenuItem();
            menuItemListAll.Name = "menuItemFilterSelectedElemnts";
            menuItemListAll.Size = new System.Drawing.Size(203, 22);
            menuItemListAll.Text = "Show Selected Elements";
            menuItemListAll.Click += menuItemFilterSelectedEleemnts_Click;
            this.GridContextMenu.Items.Insert(0, menuItemListAll);
        }

        private void menuItemFilterSelectedEleemnts_Click(object sender, EventArgs e)
        {
            // Captured before any filtering or refresh, so the later filter uses the selection as
            // it was at click time.
            var selectedElementsId = this.GetSelectedElementsOfBrowserCategories();
            this.FilterSelectedElements(null);
            this._elementBrowser.SetRowsCountCallBack(this._elementBrowser.bidBrowser.dataGridView.RowCount, null);
            if (this._elementBrowser.bidBrowser.dataGridView.RowCount == 0)
            {
                // Refresh
                this._elementBrowser.RefreshDataHEAVY(false,false);

                // With nothing selected, the reloaded grid is left unfiltered.
                if (selectedElementsId.Size == 0)
                    return;

                this.FilterSelectedElements(selectedElementsId);
                this._elementBrowser.SetRowsCountCallBack(this._elementBrowser.bidBrowser.dataGridView.RowCount, null);
            }
        }

    }
}
