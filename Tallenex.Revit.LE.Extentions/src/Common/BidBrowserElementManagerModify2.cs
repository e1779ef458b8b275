using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Panel = System.Windows.Forms.Panel;
using View = Autodesk.Revit.DB.View;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common.Controls;

namespace Tallenex.Revit.LE.Extentions.Common
{
    /// <summary>
    /// Keeps the model in step with the browser's grid: the elements of the selected rows (read
    /// from the column that holds them) are selected in the model, can be shown, isolated, and
    /// boxed by a section box that follows the selection when its check box is on.
    /// </summary>
    public class BidBrowserElementManagerModify2
    {
        protected Document _document;
        protected UIDocument _uidoc;
        protected BidBrowserModify2 _bidBrowser;
        protected BidBrowserDynamicSectionBoxCreator _dynamicSectionBox;
        protected bool _dynamicSectionBoxStatus;
        protected ElementSet _hiddenElements = new ElementSet();
        protected CheckBox _checkBoxDynamicSectionBox;
        protected List<Element> _selectedElements = new List<Element>();
        protected bool _linkedFile;
        protected ExternalCommandData _commandData;
        protected string _objectColumnName;

        /// <summary>
        /// Cleared while rows are deleted or rebuilt, so selection changes then are not followed.
        /// </summary>
        public bool _deleteCompleted = true;
        public bool _isLoaded;

        /// <summary>
        /// The section-box check box is put on panel (when given).
        /// </summary>
        public BidBrowserElementManagerModify2(BidBrowserModify2 formBidBrowser, string elementObjectColumnName, ExternalCommandData commandData, Panel panel)
        {
            _bidBrowser = formBidBrowser;
            _objectColumnName = elementObjectColumnName;
            _commandData = commandData;
            _uidoc = commandData.Application.ActiveUIDocument;
            _document = _uidoc.Document;
            if (panel != null)
            {
                _checkBoxDynamicSectionBox = new CheckBox { Name = "checkBoxDynamicSectionBox", AutoSize = true, Text = Localization.GetString("checkBoxDynamicSectionBox") };
                _checkBoxDynamicSectionBox.CheckedChanged += (s, e) => CreateDynamicSectionBox();
                panel.Controls.Add(_checkBoxDynamicSectionBox);
            }
        }

        public CheckBox CheckBoxDynamicSectionBox
        {
            get { return _checkBoxDynamicSectionBox; }
        }

        /// <summary>
        /// Whether the section box was switched on or off earlier in this session.
        /// </summary>
        public bool IsDynamicSectionBoxSessionValueAvailable()
        {
            return ElementBrowserModify2.dynamicCheckboxCheckedSessionVar;
        }

        /// <summary>
        /// Follows the grid's selection, the tree's choice and the closing of the form.
        /// </summary>
        public void GenerateElementSelectionFunction()
        {
            _bidBrowser.dataGridView.SelectionChanged += (s, e) =>
            {
                if (_deleteCompleted && _isLoaded)
                    SelectElementsInProject(false);
            };
            _bidBrowser.TreeAfterSelect += _bidBrowser_TreeAfterSelect;
            _bidBrowser.ParentChanged += (s, e) => AttachToForm();
            AttachToForm();
            _isLoaded = true;
        }

        private void AttachToForm()
        {
            Form form = _bidBrowser.FindForm();
            if (form != null)
            {
                form.FormClosed -= _form_FormClosed;
                form.FormClosed += _form_FormClosed;
            }
        }

        /// <summary>
        /// Selects the elements of the selected rows in the model, and shows them when asked.
        /// </summary>
        public void SelectElementsInProject(bool showElements)
        {
            RetrieveSelectedRows();
            _uidoc.Selection.SetElementIds(_selectedElements.Where(e => e != null && e.Document == _document).Select(e => e.Id).ToList());
            if (showElements)
                ShowElement();
        }

        /// <summary>
        /// The elements of the grid's selected rows; _linkedFile tells whether one is from a
        /// linked model.
        /// </summary>
        public virtual void RetrieveSelectedRows()
        {
            _selectedElements = new List<Element>();
            HashSet<DataGridViewRow> rows = new HashSet<DataGridViewRow>(_bidBrowser.dataGridView.SelectedRows.Cast<DataGridViewRow>());
            foreach (DataGridViewCell cell in _bidBrowser.dataGridView.SelectedCells)
                rows.Add(cell.OwningRow);
            foreach (DataGridViewRow row in rows)
            {
                if (!row.DataGridView.Columns.Contains(_objectColumnName))
                    continue;
                ElementInfoCS elementInfo = row.Cells[_objectColumnName].Value as ElementInfoCS;
                if (elementInfo != null && elementInfo.Element != null && !_selectedElements.Contains(elementInfo.Element))
                    _selectedElements.Add(elementInfo.Element);
            }
            _linkedFile = _selectedElements.Any(e => e.Document != _document);
        }

        public virtual void ShowElement()
        {
            RetrieveSelectedRows();
            if (!_linkedFile)
                _uidoc.ShowElements(_selectedElements.Select(e => e.Id).ToList());
        }

        /// <summary>
        /// Hides everything else the view shows; the hidden elements are kept to be shown again.
        /// </summary>
        public virtual void IsolateElements(ElementSet elementsToIsolate, View view)
        {
            if (_hiddenElements.Size > 0)
                UnhideHiddenElements(_hiddenElements);
            HashSet<ElementId> keep = new HashSet<ElementId>(elementsToIsolate.Cast<Element>().Select(e => e.Id));
            foreach (Element element in new FilteredElementCollector(view.Document, view.Id).WhereElementIsNotElementType().ToElements())
            {
                if (!keep.Contains(element.Id) && element.CanBeHidden(view) && !element.IsHidden(view))
                    _hiddenElements.Insert(element);
            }
            view.HideElements(_hiddenElements.Cast<Element>().Select(e => e.Id).ToList());
        }

        public virtual void UnhideHiddenElements(ElementSet elements)
        {
            if (elements.Size == 0)
                return;
            _uidoc.ActiveView.UnhideElements(elements.Cast<Element>().Select(e => e.Id).ToList());
            elements.Clear();
        }

        /// <summary>
        /// Isolates the elements of the grid's selected rows in the active view (nothing when one
        /// is of a linked model).
        /// </summary>
        public void IsoleteSelectedElementsInDataGrid()
        {
            RetrieveSelectedRows();
            ElementSet elements = new ElementSet();
            if (!_linkedFile)
                _selectedElements.ForEach(e => elements.Insert(e));
            IsolateElements(elements, _uidoc.ActiveView);
        }

        public void UnhideHiddenElemens()
        {
            UnhideHiddenElements(_hiddenElements);
        }

        public virtual void CreateDynamicSectionBox()
        {
            if (_checkBoxDynamicSectionBox == null)
                return;
            if (_checkBoxDynamicSectionBox.Checked)
            {
                _dynamicSectionBox = new BidBrowserDynamicSectionBoxCreator(_uidoc);
                if (_dynamicSectionBox.cantCreate)
                    _checkBoxDynamicSectionBox.Checked = false;
                _dynamicSectionBoxStatus = !_dynamicSectionBox.cantCreate;
            }
            else
            {
                _dynamicSectionBox?.ResetSectionBox();
                _dynamicSectionBoxStatus = false;
            }
        }

        public virtual void _bidBrowser_TreeAfterSelect(object sender, EventArgs e)
        {
            if (_dynamicSectionBoxStatus)
                _dynamicSectionBox.BoxLevelsWithSelectedElements(_bidBrowser.dataGridView, _objectColumnName, _document);
        }

        public virtual void _form_FormClosed(object sender, FormClosedEventArgs e)
        {
            UnhideHiddenElements(_hiddenElements);
            _dynamicSectionBox?.ResetSectionBox();
        }

        /// <summary>
        /// The columns shown changed: the selection is read again.
        /// </summary>
        public void _bidBrowser_AfterSelectColumns(object sender, EventArgs e)
        {
            RetrieveSelectedRows();
        }

        /// <summary>
        /// The section box closes around the chosen elements.
        /// </summary>
        public void _bidBrowser_ElementAfterSelect(List<Element> elements)
        {
            if (_dynamicSectionBoxStatus)
                _dynamicSectionBox.BoxElements(elements);
        }

        /// <summary>
        /// The section box closes around a linked element's opening at the point given (in this
        /// model's coordinates) and its host.
        /// </summary>
        public void _bidBrowser_ElementAfterSelectCutOpeningLinked(Element element, Element hostElement, XYZ point, Element opening)
        {
            if (_dynamicSectionBoxStatus)
                _dynamicSectionBox.BoxPoint(point, hostElement);
        }

        /// <summary>
        /// The quantities grid has no menu of its own: the manager is only marked loaded.
        /// </summary>
        public void GenerateMenuDl()
        {
            _isLoaded = true;
        }
    }
}
