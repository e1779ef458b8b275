/*
 * Adds two entries to an element browser's grid context menu and shows each one only when every
 * selected element is of the matching category. The explicit InitController stores the browser,
 * command data and active document, hooks the menu's Opening event, runs the base initialization,
 * and then builds and inserts the two items. Each time the menu opens, the current selection
 * decides which items are visible. Drawing area boundaries runs inside a sub-transaction and
 * closes the hosting form with OK on success. Defining connections asks for options in a dialog,
 * applies loads to the selection, regenerates the model and closes the form so it reloads its
 * data.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;
using Tallenex.Revit.LE.Extentions.Common.Interfaces;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common.Controls.DefineConnections;

namespace Tallenex.Revit.LE.Extentions.BID.Controllers
{
    public class Modify2BidCntroller : Modify2CommonCommandsCntroller, IModifyElementsController2
    {
        private ExternalCommandData _commandData;
        private Document _document;

        protected ToolStripMenuItem menuItemDefineConnections;
        protected ToolStripMenuItem menuItemDrawAreaBoundaries;

        /// <summary>
        /// GridContextMenu has to be taken from the browser before InitalizeMenu runs, because that
        /// method searches and inserts into its Items. The Opening handler is attached here, so it
        /// also reads the menu items that InitalizeMenu creates right after.
        /// </summary>
        void IModifyElementsController2.InitController(ref ElementBrowserModify2 elementBrowser)
        {
            _elementBrowser = elementBrowser;
            _commandData = _elementBrowser.commandData;
            _document = _elementBrowser.commandData.Application.ActiveUIDocument.Document;
            GridContextMenu = elementBrowser.bidBrowser.GridContextMenu;
            GridContextMenu.Opening += Grid_Opening;
            createClassificationMenu = false;
            base.InitController(ref elementBrowser);
            InitalizeMenu();
        }

        /// <summary>
        /// Both flags start true and a single element of another category clears them. For example,
        /// two structural framing elements show only Define Connections, while framing mixed with
        /// lines hides both items. An empty selection skips the loop, so both items stay visible.
        /// </summary>
        void Grid_Opening(object sender, EventArgs e)
        {
            int funcIntVal = (int)BuiltInCategory.OST_StructuralFraming;
            int areaIntVal = (int)BuiltInCategory.OST_Lines;
            bool visibilityTypeFunctional = true;
            bool visibilityTypeArea = true;
            menuItemDefineConnections.Visible = false;
            List<Element> selectedElements = _elementBrowser.GetSelectedElements();
            foreach (Element elem in selectedElements)
            {
                // A null element or an element without a category can match neither category, so
                // it hides both items.
                if (elem == null || elem.Category == null) 
                {
                    visibilityTypeArea = false;
                    visibilityTypeFunctional = false;
                }
                else
                {
                    if (elem.Category.Id.IntegerValue != funcIntVal)
                    {
                        visibilityTypeFunctional = false;
                    }
                    if (elem.Category.Id.IntegerValue != areaIntVal)
                    {
                        visibilityTypeArea = false;
                    }
                }
            }
            menuItemDefineConnections.Visible = visibilityTypeFunctional;
            menuItemDrawAreaBoundaries.Visible = visibilityTypeArea;
        }

        /// <summary>
        /// The new items go in directly before the existing item named
        /// "menuItemSetFramingLocationMark". If no such item exists, neither item is added to the
        /// menu, but Grid_Opening still sets their Visible property.
        /// </summary>
        private void InitalizeMenu()
        {
            //menuItemDefineConnections
            menuItemDefineConnections = new ToolStripMenuItem();
            menuItemDefineConnections.Name = "menuItemDefineConnections";
            menuItemDefineConnections.Size = new System.Drawing.Size(203, 22);
            menuItemDefineConnections.Text = Localization.GetString("DefineConnectionsForm");
            menuItemDefineConnections.Click += DefineConnections_Click;
            //menuItemDrawAreaBoundaries
            menuItemDrawAreaBoundaries = new ToolStripMenuItem();
            menuItemDrawAreaBoundaries.Name = "menuItemDrawAreaBoundaries";
            menuItemDrawAreaBoundaries.Size = new System.Drawing.Size(203, 22);
            menuItemDrawAreaBoundaries.Text = Localization.GetString("menuItemDrawAreaBoundaries");
            menuItemDrawAreaBoundaries.Click += DrawAreaBoundaries_Click;
            for (int i = 0; i < GridContextMenu.Items.Count; i++)
            {
                if (GridContextMenu.Items[i].Name == "menuItemSetFramingLocationMark")
                {
                    // Both items are inserted at the same index, so the second insert pushes the
                    // first one right. The final order is Define Connections, Draw Area
                    // Boundaries, then the location-mark item. The return stops the loop after the
                    // first match.
                    GridContextMenu.Items.Insert(i, menuItemDrawAreaBoundaries);
                    GridContextMenu.Items.Insert(i, menuItemDefineConnections);
                    return;
                }
            }
        }

        /// <summary>
        /// The boundary curves are drawn for the current selection. The result is kept only when
        /// AreaManager reports Succeeded.
        /// </summary>
        void DrawAreaBoundaries_Click(object sender, EventArgs e)
        {
            // In the Revit API a SubTransaction only starts inside an already open Transaction on
            // the same document.
            SubTransaction trans = new SubTransaction(_document);
            trans.Start();
            try
            {
                AreaManager areaManager = new AreaManager(_document);
                List<Element> elements = _elementBrowser.GetSelectedElements();
                Autodesk.Revit.UI.Result result = areaManager.DrawAreaBoundaryCurves(elements);
                if (result == Autodesk.Revit.UI.Result.Succeeded)
                {
                    trans.Commit();
                    // The hosting form is closed only when it is a MODIFY2_TEST. Any other host
                    // stays open even though the change was committed.
                    MODIFY2_TEST elementBrowser = _elementBrowser.FindForm() as MODIFY2_TEST;
                    if (elementBrowser != null)
                    {
                        elementBrowser.DialogResult = DialogResult.OK;
                        elementBrowser.Close();
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaaaa  ", ex, this);
            }
            // Execution reaches this line on a non-Succeeded result or after a logged exception,
            // and both cases undo the curves. The success path returned earlier, after Commit.
            trans.RollBack();
        }

        /// <summary>
        /// Nothing changes if the dialog is not closed with OK. Otherwise the selected "according
        /// to" value and the cooperation checkbox are passed to SetLoad for every selected element
        /// info.
        /// </summary>
        void DefineConnections_Click(object sender, EventArgs e)
        {
            DefineConnectionsForm dForm = new DefineConnectionsForm(Localization.GetString("DefineConnectionsForm"));
            dForm.ShowDialog();
            if (dForm.DialogResult == DialogResult.OK)
            {
                SetLoad setLoad = new SetLoad(_commandData);
                HashSet<ElementInfoCS> elements = _elementBrowser.GetSelectedElementInfoCSs();
                setLoad.SetLoads(elements, dForm.cbAccordingTo.SelectedValue.ToString(), dForm.checkBoxGoodCooperation.Checked);
                MODIFY2_TEST elementBrowser = _elementBrowser.FindForm() as MODIFY2_TEST;
                if (elementBrowser != null)
                {
                    // The regeneration and the RefreshData exit code apply only when the hosting
                    // form is a MODIFY2_TEST.
                    DocumentManager.RegenerateWithRefreshActiveView(_commandData);
                    elementBrowser.ExitCode = FormExitCodes.RefreshData;
                    elementBrowser.Close();
                }
            }
        }
    }
}
