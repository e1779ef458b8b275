/*
 * Keeps a BidBrowser grid and the active Revit document in step. Rows whose object column holds an
 * Element or ElementInfoCS become the Revit selection, and four grid context-menu items refresh
 * the view, show, isolate or unhide those elements. After a constructor or Init,
 * GenerateElementSelectionFunction must run to create the section-box check box and the menu items
 * and to hook the grid, tree and form events. EnableMenuItems and DisableMenuItems find the items
 * by name, so they need that call first. Elements hidden by isolating collect in _hiddenElements
 * and are unhidden on the next isolate, from the menu, or when the form closes.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Utilities;

using View = Autodesk.Revit.DB.View;
using Form = System.Windows.Forms.Form;
using Panel = System.Windows.Forms.Panel;
using CheckBox = System.Windows.Forms.CheckBox;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    public class BidBrowserElementManagerCompact
    {
        /// <summary>
        /// Position of the section-box check box, used only when no panel is given; defaults to 25,
        /// 25 unless a coordinate constructor or Init sets it.
        /// </summary>
        protected int _x = 25;
        protected int _y = 25;
        protected BidBrowser _bidBrowser;
        protected String _objectColumnName;
        protected ExternalCommandData _commandData;
        protected Document _document;
        protected UIDocument _uidoc;
        /// <summary>
        /// Rebuilt from the grid on every RetrieveSelectedRows call; entries can be null when an
        /// ElementInfoCS holds no element.
        /// </summary>
        protected System.Collections.Generic.List<Element> _selectedElements;
        /// <summary>
        /// Elements this class has hidden in the active view; IsolateElements fills it, and
        /// UnhideHiddenElements empties it after a committed sub-transaction.
        /// </summary>
        protected ElementSet _hiddenElements;
        protected Form _form;
        /// <summary>
        /// True only while the check box is checked and the creator reported that it could build a
        /// box; the tree-selection handler reads it.
        /// </summary>
        protected bool _dynamicSectionBoxStatus;
        protected CheckBox _checkBoxDynamicSectionBox;
        protected BidBrowserDynamicSectionBoxCreator _dynamicSectionBox;
        protected bool _linkedFile;
        protected Panel _panel;
        /// <summary>
        /// False between BeforeSelectColumns and AfterSelectColumns, and before
        /// GenerateElementSelectionFunction finishes, so grid selection changes are ignored then.
        /// </summary>
        protected bool _isLoaded;



        /// <summary>
        /// Leaves every field unset; a derived class must call one of the Init overloads before
        /// GenerateElementSelectionFunction.
        /// </summary>
        public BidBrowserElementManagerCompact()
        {
        }

        /// <summary>
        /// Takes the document from the active UI document and finds the form through the browser's
        /// parent, so the browser must already have a parent control.
        /// </summary>
        public BidBrowserElementManagerCompact(BidBrowser formBidBrowser,
                                               string elementObjectColumnName,
                                               ExternalCommandData commandData)
        {
            _objectColumnName = elementObjectColumnName;
            _commandData = commandData;
            _bidBrowser = formBidBrowser;
            _document = _commandData.Application.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);
            _hiddenElements = new ElementSet();
            _form = _bidBrowser.Parent.FindForm();
        }
        /// <summary>
        /// Does the same setup as the matching constructor, for derived classes built through the
        /// parameterless constructor.
        /// </summary>
        protected void Init(BidBrowser formBidBrowser,
                                               string elementObjectColumnName,
                                               ExternalCommandData commandData)
        {
            _objectColumnName = elementObjectColumnName;
            _commandData = commandData;
            _bidBrowser = formBidBrowser;
            _document = _commandData.Application.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);
            _hiddenElements = new ElementSet();
            _form = _bidBrowser.Parent.FindForm();
        }
        public BidBrowserElementManagerCompact(BidBrowser formBidBrowser,
                                               string elementObjectColumnName,
                                               ExternalCommandData commandData,
                                               int dynamicSectionBoxX, int dynamicSectionBoxY)
        {
            _objectColumnName = elementObjectColumnName;
            _commandData = commandData;
            _bidBrowser = formBidBrowser;
            _document = _commandData.Application.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);
            _hiddenElements = new ElementSet();
            _form = _bidBrowser.Parent.FindForm();
            _x = dynamicSectionBoxX;
            _y = dynamicSectionBoxY;
        }

        /// <summary>
        /// With a panel, the check box is added to the panel, and _x and _y keep their defaults and
        /// go unused.
        /// </summary>
        public BidBrowserElementManagerCompact(BidBrowser formBidBrowser,
                                               string elementObjectColumnName,
                                               ExternalCommandData commandData,
                                               Panel panel)
        {
            _objectColumnName = elementObjectColumnName;
            _commandData = commandData;
            _bidBrowser = formBidBrowser;
            _document = _commandData.Application.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);
            _hiddenElements = new ElementSet();
            _form = _bidBrowser.Parent.FindForm();
            _panel = panel;
        }
        /// <summary>
        /// Uses the given form directly instead of searching upward from the browser's parent.
        /// </summary>
        public BidBrowserElementManagerCompact(Form form,
                                               BidBrowser formBidBrowser,
                                               string elementObjectColumnName,
                                               ExternalCommandData commandData,
                                               Panel panel)
        {
            _objectColumnName = elementObjectColumnName;
            _commandData = commandData;
            _bidBrowser = formBidBrowser;
            _document = _commandData.Application.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);
            _hiddenElements = new ElementSet();
            _form = form;
            _panel = panel;
        }
        protected void Init(BidBrowser formBidBrowser,
                                               string elementObjectColumnName,
                                               ExternalCommandData commandData,
                                               int dynamicSectionBoxX, int dynamicSectionBoxY)
        {
            _objectColumnName = elementObjectColumnName;
            _commandData = commandData;
            _bidBrowser = formBidBrowser;
            _document = _commandData.Application.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);
            _hiddenElements = new ElementSet();
            _form = _bidBrowser.Parent.FindForm();
            _x = dynamicSectionBoxX;
            _y = dynamicSectionBoxY;
        }

        /// <summary>
        /// Builds the check box and the four context-menu items, then subscribes to grid, column,
        /// tree and form-closed events. Each call adds another set of controls and handlers.
        /// </summary>
        public virtual void GenerateElementSelectionFunction()
        {
            _checkBoxDynamicSectionBox = new CheckBox();
            _checkBoxDynamicSectionBox.Name = "checkBoxDynamicSectionBox";
            _checkBoxDynamicSectionBox.Text = Tallenex.Mui.Localization.GetString("checkBoxDynamicSectionBox");
            _checkBoxDynamicSectionBox.AutoSize = true;

            // In a panel the check box takes the panel's layout. Only on the form is it placed at
            // _x, _y.
            if (_panel != null)
            {
                _panel.Controls.Add(_checkBoxDynamicSectionBox);
            }
            else
            {
                _checkBoxDynamicSectionBox.Location = new System.Drawing.Point(_x, _y);
                _form.Controls.Add(_checkBoxDynamicSectionBox);
            }
            _checkBoxDynamicSectionBox.BringToFront();
            _checkBoxDynamicSectionBox.CheckedChanged += new EventHandler(checkBoxDynamicSectionBox_CheckedChanged);
            ToolStripMenuItem tsi1 = new ToolStripMenuItem();
            tsi1.Name = "miRefreshView";
            tsi1.Tag = "miRefreshView";
            tsi1.Size = new System.Drawing.Size(203, 22);
            tsi1.Text = "Refresh View";
            // The Name given to each item is the key that EnableMenuItems and DisableMenuItems
            // look up, so renaming one breaks them.
            _bidBrowser.GridContextMenu.Items.Add(tsi1);
            tsi1.Click += new EventHandler(miRefreshView_Click);

            ToolStripSeparator tss1 = new ToolStripSeparator();
            tss1.Size = new System.Drawing.Size(203, 6);
            tss1.Name = "miSeparator";
            _bidBrowser.GridContextMenu.Items.Add(tss1);

            ToolStripMenuItem tsi2 = new ToolStripMenuItem();
            tsi2.Name = "miShowElementById";
            tsi2.Tag = "miShowElementById";
            tsi2.Size = new System.Drawing.Size(203, 22);
            tsi2.Text = "Show Element By ID";
            _bidBrowser.GridContextMenu.Items.Add(tsi2);
            tsi2.Click += new EventHandler(miShowElementById_Click);

            ToolStripMenuItem tsi3 = new ToolStripMenuItem();
            tsi3.Name = "miIsolateSelectedElementsInActiveView";
            tsi3.Tag = "miIsolateSelectedElementsInActiveView";
            tsi3.Size = new System.Drawing.Size(203, 22);
            tsi3.Text = "Isolate Selected Elements In Active View";
            _bidBrowser.GridContextMenu.Items.Add(tsi3);
            tsi3.Click += new EventHandler(miIsolateSelectedElementsInActiveView_Click);

            ToolStripMenuItem tsi4 = new ToolStripMenuItem();
            tsi4.Name = "miUnhideHiddenElements";
            tsi4.Tag = "miUnhideHiddenElements";
            tsi4.Size = new System.Drawing.Size(203, 22);
            tsi4.Text = "Unhide Hidden Elements";
            _bidBrowser.GridContextMenu.Items.Add(tsi4);
            tsi4.Click += new EventHandler(miUnhideHiddenElements_Click);


            _bidBrowser.dataGridView.SelectionChanged += new EventHandler(dataGridView_SelectionChanged);

            _bidBrowser.BeforeSelectColumns += new EventHandler(_bidBrowser_BeforeSelectColumns);
            _bidBrowser.AfterSelectColumns += new EventHandler(_bidBrowser_AfterSelectColumns);

            _bidBrowser.TreeAfterSelect += new EventHandler(_bidBrowser_TreeAfterSelect);

            _form.FormClosed += new FormClosedEventHandler(_form_FormClosed);
            // Set last, so no selection sync can run before the menu items exist.
            _isLoaded = true;
        }
        private void _bidBrowser_AfterSelectColumns(object sender, EventArgs e)
        {
            // Column selection has finished, so syncing resumes and runs at once for the current
            // grid selection.
            _isLoaded = true;
            SelectElementsInProject();
        }

        private void _bidBrowser_BeforeSelectColumns(object sender, EventArgs e)
        {
            _isLoaded = false;
        }

        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            SelectElementsInProject();
        }

        /// <summary>
        /// Sets the menu items' state from the linked-file flag, then copies the grid selection
        /// into Revit. RetrieveSelectedRows enables the items again and decides their final state.
        /// </summary>
        private void SelectElementsInProject()
        {
            if (_isLoaded)
            {
                if (_linkedFile == true)
                {
                    DisableMenuItems();
                }
                else
                {
                    EnableMenuItems();
                }

                RetrieveSelectedRows();
            }
        }

        private void RetrieveSelectedRows()
        {
            _selectedElements = new System.Collections.Generic.List<Element>();

            // The Revit selection is cleared first, so it ends up holding only elements from the
            // currently selected rows.
            _uidoc.Selection.Elements.Clear();
            EnableMenuItems();
            // Selected cells are reduced to their distinct owning rows: selecting three cells in
            // one row gives that row once.
            foreach (DataGridViewRow row in _bidBrowser.dataGridView.SelectedCells
                                                       .Cast<DataGridViewCell>()
                                                       .Select(cell => cell.OwningRow)
                                                       .Distinct())
            {
                // Rows are skipped when the grid has no column with the configured name, and
                // values of any other type are ignored.
                if (row.DataGridView.Columns.Contains(_objectColumnName))
                {
                    if (row.Cells[_objectColumnName].Value is Element)
                    {
                        _selectedElements.Add(row.Cells[_objectColumnName].Value as Element);
                    }
                    if (row.Cells[_objectColumnName].Value is ElementInfoCS)
                    {
                        _selectedElements.Add(((ElementInfoCS)row.Cells[_objectColumnName].Value).Element);
                    }
                }
            }
            // The first null element, or any element while a linked file is flagged, disables the
            // menu items and stops the loop. With rows giving [A, null, B], only A is selected.
            // With no elements, the items stay enabled.
            foreach (Element ele in _selectedElements)
            {
                if (ele == null || _linkedFile == true)
                {
                    DisableMenuItems();
                    break;
                }
                if (ele != null && _linkedFile == false)
                {
                    _uidoc.Selection.Elements.Add(ele);
                }
            }
        }

        /// <summary>
        /// Checking the box creates a new section-box creator. If it reports cantCreate, unchecking
        /// the box here re-enters this handler in its else branch, which resets that creator's box
        /// and refreshes the view before the status is set to false.
        /// </summary>
        private void checkBoxDynamicSectionBox_CheckedChanged(object sender, EventArgs e)
        {
            if (_checkBoxDynamicSectionBox != null)
            {
                if (_checkBoxDynamicSectionBox.Checked == true)
                {
                    _dynamicSectionBox = new BidBrowserDynamicSectionBoxCreator(_uidoc);
                    if (_dynamicSectionBox.cantCreate == true)
                    {
                        _checkBoxDynamicSectionBox.Checked = false;
                    }
                    _dynamicSectionBoxStatus = _dynamicSectionBox.cantCreate != true;
                }
                else
                {
                    // Unchecking assumes a creator already exists, which holds because checking
                    // always creates one first.
                    _dynamicSectionBox.ResetSectionBox();
                    _uidoc.RefreshActiveView();
                    _dynamicSectionBoxStatus = false;
                }
            }
        }

        /// <summary>
        /// Runs after each tree selection. While the dynamic box is active, it is fitted to the
        /// levels of the grid's selected elements. Otherwise, any earlier box is reset.
        /// </summary>
        private void _bidBrowser_TreeAfterSelect(object sender, EventArgs e)
        {
            if (_dynamicSectionBoxStatus)
            {
                _dynamicSectionBox.BoxLevelsWithSelectedElements(_bidBrowser.dataGridView, _objectColumnName, _document);
            }
            else
            {
                if (_dynamicSectionBox != null)
                {
                    _dynamicSectionBox.ResetSectionBox();
                    _uidoc.RefreshActiveView();
                }
            }
        }

        private void miUnhideHiddenElements_Click(object sender, EventArgs e)
        {
            if (_hiddenElements.Size > 0)
            {
                UnhideHiddenElements(_hiddenElements);
            }
        }

        /// <summary>
        /// When the form closes, hidden elements are restored and any section box is reset, so the
        /// view is left as it was before isolating.
        /// </summary>
        private void _form_FormClosed(object sender, FormClosedEventArgs e)
        {
            UnhideHiddenElements(_hiddenElements);
            if (_dynamicSectionBox != null)
            {
                _dynamicSectionBox.ResetSectionBox();
                _uidoc.RefreshActiveView();
            }
        }

        /// <summary>
        /// Relies on _selectedElements already existing, which needs an earlier
        /// RetrieveSelectedRows call from a selection change.
        /// </summary>
        private void miIsolateSelectedElementsInActiveView_Click(object sender, EventArgs e)
        {
            _selectedElements.Clear();

            // Re-reads the grid, which also sets the Revit selection and the menu-item state
            // again.
            RetrieveSelectedRows();

            ElementSet elementsToIsolate = new ElementSet();

            foreach (Element ele in _selectedElements)
            {
                // Null elements are left out, and while a linked file is flagged nothing is
                // isolated.
                if (ele != null && _linkedFile == false)
                {
                    elementsToIsolate.Insert(ele);
                }
            }

            InitIsolateElements(elementsToIsolate);
        }

        private void InitIsolateElements(ElementSet elementsToIsolate)
        {
            View view = _document.ActiveView;
            IsolateElements(elementsToIsolate, view);
        }

        /// <summary>
        /// Isolates by hiding everything else. Earlier hidden elements are unhidden first, so
        /// isolations do not build on each other. Then every non-type element the view shows that
        /// is not in the set, can be hidden, and is visible is hidden.
        /// </summary>
        private void IsolateElements(ElementSet elementsToIsolate, View view)
        {
            if (_hiddenElements.Size > 0)
            {
                UnhideHiddenElements(_hiddenElements);
            }
            // If Start does not report Started, nothing is hidden, but the document is still
            // regenerated and the view refreshed.
            SubTransaction trans = new SubTransaction(_document);
            if (trans.Start() == TransactionStatus.Started)
            {
                FilteredElementCollector allElementsInView =
                    new FilteredElementCollector(view.Document, view.Id).WhereElementIsNotElementType();
                foreach (Element ele in allElementsInView.ToElements())
                {
                    if (!elementsToIsolate.Contains(ele))
                    {
                        if (ele.CanBeHidden(view))
                        {
                            if (!ele.IsHidden(view))
                            {
                                _hiddenElements.Insert(ele);
                            }
                        }
                    }
                }

                try
                {
                    // A failed hide is shown in a message box instead of being thrown, and the
                    // sub-transaction is still committed.
                    VisibilityUtilities.HideElements(view, _hiddenElements);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("ERROR: " + ex.Message);
                }

                // The set is copied to a list so elements can be erased while looping. Only
                // elements that really ended up hidden stay in _hiddenElements, so later unhides
                // target just those.
                foreach (Autodesk.Revit.DB.Element ele in _hiddenElements.Cast<Element>().ToList())
                {
                    if (!ele.IsHidden(view))
                    {
                        _hiddenElements.Erase(ele);
                    }
                }
                foreach (Element ele in elementsToIsolate.Cast<Element>().ToList())
                {
                    if (ele != null && !ele.IsHidden(view))
                    {
                        elementsToIsolate.Erase(ele);
                    }
                }
                trans.Commit();
            }

            _document.Regenerate();
            _uidoc.RefreshActiveView();
        }

        /// <summary>
        /// Shows the selected, non-null elements in Revit, and the form is hidden before
        /// ShowElements. Nothing is passed while a linked file is flagged.
        /// </summary>
        private void miShowElementById_Click(object sender, EventArgs e)
        {
            RetrieveSelectedRows();

            ElementSet elementsToShow = new ElementSet();

            foreach (Element ele in _selectedElements)
            {
                if (ele != null && _linkedFile == false)
                {
                    elementsToShow.Insert(ele);
                }
            }

            _form.Hide();

            _commandData.Application.ActiveUIDocument.ShowElements(elementsToShow);
        }

        private void miRefreshView_Click(object sender, EventArgs e)
        {
            _uidoc.RefreshActiveView();
        }

        /// <summary>
        /// Unhides, one at a time, each element of the given set that is still hidden in the active
        /// view, then empties the set. If the sub-transaction does not start, the set is kept, so a
        /// later call can try again.
        /// </summary>
        private void UnhideHiddenElements(ElementSet elements)
        {
            if (elements.Size > 0)
            {
                SubTransaction trans = new SubTransaction(_document);
                if (trans.Start() == TransactionStatus.Started)
                {
                    foreach (Element ele in elements)
                    {
                        if (ele != null)
                        {
                            if (ele.IsHidden(_document.ActiveView))
                            {
                                ElementSet oneElement = new ElementSet();
                                oneElement.Insert(ele);

                                VisibilityUtilities.UnHideElements(_document.ActiveView, oneElement);
                            }
                        }
                    }
                    // The set is cleared inside the started branch, together with the commit, so
                    // it is emptied only when the unhide ran.
                    elements.Clear();
                    trans.Commit();
                    _document.Regenerate();
                    _uidoc.RefreshActiveView();
                }
            }
        }

        /// <summary>
        /// Throws if GenerateElementSelectionFunction has not added the named items, because a
        /// missing key gives a null item.
        /// </summary>
        public void DisableMenuItems()
        {
            _bidBrowser.GridContextMenu.Items["miRefreshView"].Enabled = false;
            _bidBrowser.GridContextMenu.Items["miShowElementById"].Enabled = false;
            _bidBrowser.GridContextMenu.Items["miIsolateSelectedElementsInActiveView"].Enabled = false;
            _bidBrowser.GridContextMenu.Items["miUnhideHiddenElements"].Enabled = false;
        }

        /// <summary>
        /// Only stores the flag. It takes effect on the next grid selection sync or menu action.
        /// </summary>
        public void LinkedFile(bool yes)
        {
            if (yes == true)
            {
                _linkedFile = true;
            }
            else
            {
                _linkedFile = false;
            }
        }

        public void EnableMenuItems()
        {
            _bidBrowser.GridContextMenu.Items["miRefreshView"].Enabled = true;
            _bidBrowser.GridContextMenu.Items["miShowElementById"].Enabled = true;
            _bidBrowser.GridContextMenu.Items["miIsolateSelectedElementsInActiveView"].Enabled = true;
            _bidBrowser.GridContextMenu.Items["miUnhideHiddenElements"].Enabled = true;
        }
    }
}
