/*
 * Drives the Revit view from the interference-check table: it isolates elements by hiding
 * everything else in the view, unhides them again, zooms to the selected rows, and builds or
 * resets a dynamic section box when the checkbox or the tree selection changes. Each view change
 * runs inside the shared trIsolate transaction, which is committed or rolled back and then set
 * back to null. UnhideHiddenElements reads that field to decide its role: when a caller such as
 * IsolateElements or the form-closed handler already holds an open transaction, it only nests a
 * SubTransaction. Otherwise it opens and commits its own. The _hiddenElements set records what
 * this class hid, so it can be restored before the next isolation and when the window closes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Tallenex.Revit.LorroZo.Common.InterferenceCheck.WithTable
{
   // This class is managing elements in the table and elements selected in Active view
    public class InterFerenceCheck_BidBrowserElementManager : Controls.BidBrowserElementManagerModify2
    {
        /// <summary>
        /// Null whenever no operation is in progress; a non-null value tells UnhideHiddenElements
        /// that an outer transaction is already open.
        /// </summary>
        private Transaction trIsolate = default(Transaction);
        // class constructor
        public InterFerenceCheck_BidBrowserElementManager(Controls.BidBrowserModify2 formBidBrowser, string elementObjectColumnName, ExternalCommandData commandData, Panel panel)
            : base(formBidBrowser, elementObjectColumnName, commandData, panel)
        {

        }

        /// <summary>
        /// Isolate elements and hide everything else.
        /// </summary>
        /// <param name="elementsToIsolate">ElementSet: collection of elements to isolate</param>
        /// <param name="view">View: current view</param>
        public override void IsolateElements(ElementSet elementsToIsolate, Autodesk.Revit.DB.View view)
        {
            //check if there are still hidden elements from last unlock.
             trIsolate = default(Transaction);
            
            try
            {
                // All hiding and unhiding for one isolation goes into this single transaction, so
                // any exception below rolls it back as a whole.
                trIsolate = new Transaction(_document);
                trIsolate.Start(Mui.Localization.GetString("commandInterferenceCheck"));
                // Earlier hidden elements are restored first; because trIsolate is already
                // started, the unhide runs as a SubTransaction and also empties _hiddenElements.
                if (_hiddenElements.Size > 0)
                {
                    UnhideHiddenElements(_hiddenElements);
                }
                // The collector is scoped to the view, and element types are excluded, so only
                // instances in this view are candidates.
                FilteredElementCollector collector = new FilteredElementCollector(view.Document, view.Id);
                ICollection<Element> els = collector.WhereElementIsNotElementType().ToElements();
                foreach (Element e in els)
                {
                    //not to hide elementsnd linked elements                        
                    if (!elementsToIsolate.Contains(e) && e.CanBeHidden(view) && !e.IsHidden(view))
                    {
                        // Only elements that are not being isolated, that the view allows to hide
                        // and that are not already hidden are recorded, so elements hidden
                        // beforehand are never unhidden later by this class.
                        _hiddenElements.Insert(e);
                    }

                }
                try
                {
                    // A hide failure only shows a message; the transaction continues, and the
                    // pruning below removes anything that did not get hidden.
                    Utilities.VisibilityUtilities.HideElements(view, _hiddenElements);

                }
                catch (Exception e)
                {
                    MessageBox.Show("ERROR: " + e.Message);
                }

                //remove visible elements from _hiddenelements
                foreach (Element e in _hiddenElements.Cast<Element>().ToList())
                {
                    // Iterating a copied list lets entries be erased from the set during the loop;
                    // afterwards the set holds only elements really hidden in the view.
                    if (!e.IsHidden(view))
                    {
                        _hiddenElements.Erase(e);
                    }
                }

                //remove visible elements from _isolatedelements
                foreach (Element e in elementsToIsolate.Cast<Element>().ToList())
                {
                    // The caller's set is changed in place: each non-null element still visible in
                    // the view is erased from it.
                    if (e != null && !e.IsHidden(view))
                    {
                        elementsToIsolate.Erase(e);
                    }
                }
               
                // Regenerating before the commit lets the refreshed view show the new visibility.
                _document.Regenerate();
                _uidoc.RefreshActiveView();
                trIsolate.Commit();
                trIsolate = default(Transaction);
            }
            catch
            {
                //do nothing: usually failed (not supported element)
                if (trIsolate != null && trIsolate.GetStatus() == TransactionStatus.Started)
                {
                    // The rollback runs only if the transaction is still open, and the field is
                    // cleared so the next call starts fresh.
                    trIsolate.RollBack();
                    trIsolate = default(Transaction);
                }
            }
        }

        // Unhide temporarily hidden elements.
        /// <summary>
        ///  Unhice elements provided in the list
        /// </summary>
        /// <param name="elements">Elementset</param>
        public override void UnhideHiddenElements(ElementSet elements)
        {
            // controlTrStarted records whether this call opened trIsolate itself, and so must also
            // commit it.
            SubTransaction subTr = null;
            bool controlTrStarted = false;
            try
            {
                // An empty set opens no transaction at all.
                if (elements.Size > 0)
                {
                    //Starting INT Transaction
                    if (trIsolate == null)
                    {
                        // No outer transaction is open, so this method opens one and owns it.
                        trIsolate = new Transaction(_document);
                        trIsolate.Start(Mui.Localization.GetString("commandInterferenceCheck"));
                        controlTrStarted = true;
                    }

                    subTr = new SubTransaction(_document);
                    if (subTr.Start() == TransactionStatus.Started)
                    {
                        foreach (Element e in elements)
                        {
                            // Each hidden element is unhidden on its own in the active view; null
                            // entries and elements that are already visible are skipped.
                            if (e != null && e.IsHidden(_document.ActiveView))
                            {
                                ElementSet elU = new ElementSet();
                                elU.Insert(e);
                                Utilities.VisibilityUtilities.UnHideElements(_document.ActiveView, elU);
                            }
                        }

                        // The passed set is cleared; when it is _hiddenElements, this resets the
                        // record of what this class hid.
                        elements.Clear();
                        subTr.Commit();
                        _document.Regenerate();
                        _uidoc.RefreshActiveView();

                        // The outer transaction is committed only when this call started it;
                        // otherwise the caller commits it.
                        if (controlTrStarted)
                        {
                            if (trIsolate != null && trIsolate.GetStatus() == TransactionStatus.Started)
                            {
                                trIsolate.Commit();
                                trIsolate = default(Transaction);
                            }
                        }
                    }
                }
            }
            catch
            {
                // On failure the unhides in the sub-transaction are undone, but an outer
                // transaction owned by this call is still committed and cleared.
                if (subTr != null && subTr.GetStatus() == TransactionStatus.Started)
                {
                    subTr.RollBack();
                }
                if (controlTrStarted)
                {
                    if (trIsolate != null && trIsolate.GetStatus() == TransactionStatus.Started)
                    {
                        trIsolate.Commit();
                        trIsolate = default(Transaction);
                    }
                }
            }

        }

        // Bring elements into view and select them
        /// <summary>
        /// Function to zoom to element and select element defined in a list
        /// </summary>       
        public override void ShowElement()
        {
            try
            {
                // The base call refills _selectedElements from the rows selected in the table.
                base.RetrieveSelectedRows();

                ElementSet els = new ElementSet();
                foreach (Element e in _selectedElements)
                {
                    // When _linkedFile is true nothing is inserted, so ShowElements receives an
                    // empty set.
                    if (e != null && !_linkedFile)
                    {
                        els.Insert(e);
                    }
                }

                _commandData.Application.ActiveUIDocument.ShowElements(els);
            }
            catch
            {
                // do nothing
            }
        }

        // Create section box around selected elements
        /// <summary>
        /// Function to dynamic creation of parallel section box around selected elements
        /// </summary>
        public override void CreateDynamicSectionBox()
        {
            
             // Same pattern as IsolateElements: a fresh transaction that is committed on success
             // or rolled back on an exception.
             trIsolate = default(Transaction);
            
            try
            {
                trIsolate = new Transaction(_document);
                trIsolate.Start(Mui.Localization.GetString("commandInterferenceCheck"));
                if (_checkBoxDynamicSectionBox != null)
                {
                    if (_checkBoxDynamicSectionBox.Checked)
                    {
                        // Ticking the checkbox builds a new section box creator; the box is
                        // unticked again if the creator reports cantCreate or the tree has no
                        // nodes.
                        _dynamicSectionBox = new Controls.BidBrowserDynamicSectionBoxCreator(_uidoc);
                        if (_dynamicSectionBox.cantCreate)
                        {
                            _checkBoxDynamicSectionBox.Checked = false;
                        }

                        try
                        {
                            if (_bidBrowser != null && _bidBrowser.TreeView != null && _bidBrowser.TreeView.Nodes != null && _bidBrowser.TreeView.Nodes.Count == 0)
                            {
                                _checkBoxDynamicSectionBox.Checked = false;
                            }
                        }
                        catch { }


                        // The flag is set whenever the checkbox was ticked on entry, even if it
                        // was just unticked above; the tree selection handler reads this flag.
                        _dynamicSectionBoxStatus = true;
                    }
                    else
                    {
                        // Unticking resets the section box already created and clears the flag.
                        _dynamicSectionBox.ResetSectionBox();
                        _uidoc.RefreshActiveView();
                        _dynamicSectionBoxStatus = false;
                    }
                }
                if (trIsolate != null && trIsolate.GetStatus() == TransactionStatus.Started)
                {
                    trIsolate.Commit();
                    trIsolate = default(Transaction);
                }
            }
            catch
            {
                if (trIsolate != null && trIsolate.GetStatus() == TransactionStatus.Started)
                {
                    trIsolate.RollBack();
                    trIsolate = default(Transaction);
                }
            }
        }

        /// <summary>
        /// Function to re-create section box after selection changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void _bidBrowser_TreeAfterSelect(object sender, EventArgs e)
        {            
           trIsolate = default(Transaction);
            
            try
            {
                trIsolate = new Transaction(_document);
                trIsolate.Start(Mui.Localization.GetString("commandInterferenceCheck"));
                // While the flag is set, each selection change fits the box to the elements in the
                // data grid's selected rows, read through the object column; otherwise any
                // existing box is reset.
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
                if (trIsolate != null && trIsolate.GetStatus() == TransactionStatus.Started)
                {
                    trIsolate.Commit();
                    trIsolate = default(Transaction);
                }
            }
            catch
            {
                if (trIsolate != null && trIsolate.GetStatus() == TransactionStatus.Started)
                {
                    trIsolate.RollBack();
                    trIsolate = default(Transaction);
                }
            }

        }

        /// <summary>
        /// Function for actions to perform when the window is closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void _form_FormClosed(object sender, FormClosedEventArgs e)
        {
            // A transaction is opened here when none is open, so the unhide below nests as a
            // SubTransaction inside it.
            if (trIsolate == null)
            {
                try
                {
                    trIsolate = new Transaction(_document);
                    trIsolate.Start(Mui.Localization.GetString("commandInterferenceCheck"));
                }
                catch { }
            }
            try
            {
                //unhide all
                UnhideHiddenElements(_hiddenElements);
                // Closing the window also removes any dynamic section box, leaving the view as it
                // was before isolation.
                if (_dynamicSectionBox != null)
                {
                    _dynamicSectionBox.ResetSectionBox();
                    _uidoc.RefreshActiveView();
                }

                if (trIsolate != null && trIsolate.GetStatus() == TransactionStatus.Started)
                {
                    trIsolate.Commit();
                    trIsolate = default(Transaction);
                }
            }
            catch
            {
                if (trIsolate != null && trIsolate.GetStatus() == TransactionStatus.Started)
                {
                    trIsolate.RollBack();
                    trIsolate = default(Transaction);
                }
            }
        }

        /// <summary>
        /// Adds a refresh of the active view after the base row retrieval; a refresh failure is
        /// ignored.
        /// </summary>
        public override void RetrieveSelectedRows()
        {
            base.RetrieveSelectedRows();
            try
            {
                _uidoc.RefreshActiveView();

            }
            catch { }

        }
    }
}
