/*
 * Lets the user pick a family symbol in a category browser dialog and appends it as a row to a
 * linked symbol browser's table and grid. Init must run before Add is clicked, because the Add
 * handler reads the command data, document and browser that Init stores. The dialog is built on
 * the first Add and reused on later clicks. The Load and Configure handlers are empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Gui.Forms;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace Tallenex.Revit.LE.Extentions.InsertElements.ByCategory
{


    public partial class FamilySymbolManagementControl : System.Windows.Forms.UserControl
    {
        public FamilySymbolManagementControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Holds the symbol picked in the last Add; it is reset to null at the start of each Add,
        /// so it stays null after a cancel.
        /// </summary>
        public FamilySymbol FamilySymbolElement = null;
        ExternalCommandData _commandData;
        Document _document;

        ElementBrowser4Symbols _elementBrowser4Symbols;
        Forms.CategoryBrowserForm catBrowserForm;

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            FamilySymbolElement = null;

            // The dialog is built and set up only once, so later clicks reshow the same instance
            // with its previous state.
            if (catBrowserForm == null)
            {
                catBrowserForm = new CategoryBrowserForm(null);
                catBrowserForm.EnableDragDropWithSymbolPlace = true;
                catBrowserForm.ShowKeepOldDimensionsCheckBox(false);
                catBrowserForm.buttonEditFamilySetVisible(false);
                catBrowserForm.buttonCloseVisible(true);
                catBrowserForm.buttonOkVisible(true);

                catBrowserForm.SetReselectLeavesForWindowsCase(false);
                HashSet<ElementId> allowedCategories = new HashSet<ElementId>();
                // The set starts empty, FillCategories fills it, and Initialize uses it as the
                // allowed categories.
                CategoryBrowserForm.FillCategories(_document, ref allowedCategories);

                catBrowserForm.Initialize(_commandData, allowedCategories);
                Progress.Hide();
                catBrowserForm.Text = ConfigAppDomain.GetActiveFunction();
            }

            DialogResult status = catBrowserForm.ShowDialog();

            if (status == DialogResult.OK)
            {
                // Any failure while inserting the row is written to the debug log and otherwise
                // ignored.
                try
                {
                    Element temppElement = ElementInfoCS.GetElement(_document, catBrowserForm.SelectedElementId);

                    // Because this is an as-cast, a picked element that isn't a FamilySymbol
                    // leaves FamilySymbolElement null.
                    FamilySymbolElement = temppElement as FamilySymbol;

                    ElementsToDataTable4Symbols elementsToDataTable = new ElementsToDataTable4Symbols(false);

                    List<ElementInfoCS> elements = new List<ElementInfoCS>();
                    ElementInfoCS ee = new ElementInfoCS(FamilySymbolElement, true);
                    // The one element is marked read-only before the table is built from it.
                    ee.ReadOnly = true;
                    elements.Add(ee);

                    // The browser's parameter collections are passed by ref, so BuildTable may
                    // replace the browser's own copies.
                    var table = elementsToDataTable.BuildTable(elements, _elementBrowser4Symbols.hiddenColumns, ref _elementBrowser4Symbols.allParameters, ref _elementBrowser4Symbols.commonParameters,  _elementBrowser4Symbols._allDocuments, false, true, ref _elementBrowser4Symbols.groupingParameters);

                    if (table != null && table.Rows.Count > 0)
                        foreach (DataRow row in table.Rows)
                        {
                            // A null from SetRowData stops the handler with a warning; rows
                            // already added to the browser's table stay, and the grid is not
                            // updated.
                            var r = _elementBrowser4Symbols.SetRowData(row);
                            if (r == null)
                            {
                                MessageBoxUtilities.ShowMessage("messageNoRules", MessageBoxIcon.Warning);
                                return;
                            }
                            _elementBrowser4Symbols._dataTable.Rows.Add(r);
                        }

                    // The grid gets the new table only after all its rows were copied into the
                    // browser's main table.
                    _elementBrowser4Symbols.AddNewDataRowsToGrid(table);
                }
                catch (Exception ex) { DebugUtilities.WriteLine(" aaaa  ", ex); }
 
                }
        }
        private void buttonLoad_Click(object sender, EventArgs e)
        {

        }

        private void buttonConfigure_Click(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Call before using Add: stores the command data, the active document taken from it, and
        /// the browser that receives new rows.
        /// </summary>
        public void Init(ExternalCommandData commandData, Tallenex.Revit.LE.Extentions.InsertElements.ByCategory.ElementBrowser4Symbols elementBrowser4Symbols)
        {
            _commandData = commandData;
            _document = _commandData.Application.ActiveUIDocument.Document;
            _elementBrowser4Symbols = elementBrowser4Symbols;
        }

    }
}
