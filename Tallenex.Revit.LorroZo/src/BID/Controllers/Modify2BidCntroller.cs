/*
 * Adds two BID commands to the element browser's grid context menu and runs them on the current
 * selection. InitController links this controller to the browser, hooks the menu's Opening event
 * and inserts the two items. Each time the menu opens, Grid_Opening shows an item only when every
 * selected element has that item's category id. One item draws area boundary curves inside a
 * sub-transaction. The other takes connection settings from a dialog and applies loads. Both close
 * the host MODIFY2_TEST form when they succeed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Common.Interfaces;
using Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers;
using Tallenex.Mui;

namespace Tallenex.Revit.LorroZo.BID.Controllers
{
    /// <summary>
    /// Понимаю, что можно и через абстрактный класс наследоваться, но у нас множественное наследование реализовано так....
    /// </summary>
    public class Modify2BidCntroller : Modify2CommonCommandsCntroller, IModifyElementsController2
    {
        private ExternalCommandData _commandData;
        private Document _document;
        /// <summary>
        /// InitalizeMenu creates both items, and Grid_Opening sets their visibility again every
        /// time the grid menu opens.
        /// </summary>
        protected ToolStripMenuItem menuItemDefineConnections;
        protected ToolStripMenuItem menuItemDrawAreaBoundaries;


        /// <summary>
        /// данный контроллер предназначен для добаления в стандартный Элемент менеджер управления элементами BID
        /// </summary>
        void IModifyElementsController2.InitController(ref Common.Controls.ElementBrowserModify2 elementBrowser)
        {
            this._elementBrowser = elementBrowser;
            this._commandData = _elementBrowser.commandData;            
            // The document is cached once, at initialization, so later clicks act on this document
            // even if another document becomes active.
            this._document = _elementBrowser.commandData.Application.ActiveUIDocument.Document;
            GridContextMenu = elementBrowser.bidBrowser.GridContextMenu;
            GridContextMenu.Opening += new System.ComponentModel.CancelEventHandler(Grid_Opening);
            createClassificationMenu = false;
            base.InitController(ref elementBrowser);
            // InitalizeMenu runs after base.InitController, so its search for the anchor item
            // named menuItemSetFramingLocationMark sees the menu as the base initialization left
            // it.
            InitalizeMenu();

        }

        private void Grid_Opening(object sender, EventArgs e)
        {
            // Each flag starts true, and the first element that rules out its item clears it. An
            // item therefore stays visible only if every selected element has the matching
            // category id, and with an empty selection both items are shown. For example, two
            // selected elements whose category id equals areaCategoryId show only the area
            // boundaries item.
            int casingCategoryId = -2001320;
            int areaCategoryId = -2000051;
            bool  enableDefConnections = true;
            bool enableAreaBoundaries = true;
            menuItemDefineConnections.Visible = false;
            List<Element> elements =  _elementBrowser.GetSelectedElements();
            foreach (Element e1 in elements)
            {
                // A null element or a null category hides both items, because no category id can
                // be read from it.
                if (e1 == null || e1.Category == null)
                {
                    enableDefConnections = false;
                    enableAreaBoundaries = false;
                    continue;
                }
                if (e1.Category.Id.IntegerValue != casingCategoryId)
                {
                    enableDefConnections = false;
                }
                if (e1.Category.Id.IntegerValue != areaCategoryId)
                {
                    enableAreaBoundaries = false;
                }
            }
            menuItemDefineConnections.Visible = enableDefConnections;
            menuItemDrawAreaBoundaries.Visible = enableAreaBoundaries  ;
        }

        private void InitalizeMenu()
        {
            #region AreaBoundaries

            menuItemDefineConnections = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDefineConnections.Name = "menuItemDefineConnections";
            this.menuItemDefineConnections.Size = new System.Drawing.Size(203, 22);
            this.menuItemDefineConnections.Text = Localization.GetString("DefineConnectionsForm");
            this.menuItemDefineConnections.Click += new System.EventHandler(this.DefineConnections_Click);




            menuItemDrawAreaBoundaries = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDrawAreaBoundaries.Name = "menuItemDrawAreaBoundaries";
            this.menuItemDrawAreaBoundaries.Size = new System.Drawing.Size(203, 22);
            this.menuItemDrawAreaBoundaries.Text = Localization.GetString("menuItemDrawAreaBoundaries");
            this.menuItemDrawAreaBoundaries.Click += new System.EventHandler(this.DrawAreaBoundaries_Click);


            // The two items go just above the anchor item. The area item is inserted at i, and
            // then the connections item is inserted at i, which pushes the area item to i+1. The
            // order is therefore connections, area boundaries, anchor. If no anchor is found,
            // neither item is added.
            for (int i = 0; i < GridContextMenu.Items.Count; i++)
            {
                if (GridContextMenu.Items[i].Name == "menuItemSetFramingLocationMark")
                {
                    GridContextMenu.Items.Insert(i, menuItemDrawAreaBoundaries);
                    GridContextMenu.Items.Insert(i, menuItemDefineConnections);
                    break;
                }
            }
            #endregion
        }

        private void DrawAreaBoundaries_Click(object sender, EventArgs e)
        {
            // SubTransaction.Start needs a transaction already open on the document. The
            // sub-transaction is committed only when DrawAreaBoundaryCurves returns Succeeded. Any
            // other result, or an exception, falls through to the rollback below, so no partial
            // curves are kept.
            SubTransaction subT = new SubTransaction(_document);
            subT.Start();
            try
            {
                AreaManager areaManager = new AreaManager(_document);

                List<Autodesk.Revit.DB.Element> elements = _elementBrowser.GetSelectedElements();

                Result result = areaManager.DrawAreaBoundaryCurves(elements);

                if (result == Autodesk.Revit.UI.Result.Succeeded)
                {

                    subT.Commit();
                    // On success the host form closes with DialogResult.OK, and the early return
                    // skips the rollback.
                    var mainForm = _elementBrowser.FindForm() as Tallenex.Revit.LorroZo.Common.Controls.MODIFY2_TEST;
                    if (mainForm != null)
                    {
                        mainForm.DialogResult = DialogResult.OK;
                        mainForm.Close();
                    }

                    return;
                }
            }

            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaaaa  ", ex, this);
            }
            subT.RollBack();
        }

        private void DefineConnections_Click(object sender, EventArgs e)
        {
            Tallenex.Revit.LorroZo.Common.Controls.DefineConnections.DefineConnectionsForm dcf = 
            new Tallenex.Revit.LorroZo.Common.Controls.DefineConnections.DefineConnectionsForm
                (Localization.GetString("DefineConnectionsForm"));
            // Loads are set only when the dialog closes with OK. The rule chosen in cbAccordingTo
            // is passed as its string value, together with the checkbox state.
            dcf.ShowDialog();
            if (dcf.DialogResult == DialogResult.OK)
            {
                Tallenex.Revit.LorroZo.Common.Controls.DefineConnections.SetLoad setLoad = new Tallenex.Revit.LorroZo.Common.Controls.DefineConnections.SetLoad(_commandData);
                HashSet<Tallenex.Revit.LorroZo.Common.ElementInfoCS> elInfos = _elementBrowser.GetSelectedElementInfoCSs();
                setLoad.SetLoads(elInfos, dcf.cbAccordingTo.SelectedValue.ToString(), dcf.checkBoxGoodCooperation.Checked);



                var mainForm = _elementBrowser.FindForm() as Tallenex.Revit.LorroZo.Common.Controls.MODIFY2_TEST;
                if (mainForm != null)
                {

                    // The active view is regenerated and refreshed before the form closes with
                    // ExitCode set to RefreshData.
                    Common.DocumentManager.RegenerateWithRefreshActiveView(_commandData);
                    mainForm.ExitCode = Tallenex.Revit.LorroZo.Common.FormExitCodes.RefreshData;
                    mainForm.Close();
                }
            }
        }




    }
}
