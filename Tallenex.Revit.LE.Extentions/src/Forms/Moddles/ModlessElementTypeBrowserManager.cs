/*
 * Opens a modeless browser of the active document's element types, leaving out family symbols, and
 * keeps it in step with Revit while it is open. ShowModlesProjecBrowser sets up the form, loads
 * the type and category ids, and subscribes to idling, view and document events. The form is not
 * shown at once but on the next Idling call. Document events add, rename or remove entries in the
 * form's document list, using the document title and hash code, and they close the form when no
 * document is left open. When the form stops being visible after it has been shown, the Idling
 * handler drops it and removes every subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

namespace Tallenex.Revit.LE.Extentions.Forms.Moddles
{
    public class ModlessElementTypeBrowserManager
    {
        private ExternalCommandData _commandData = null;
        private MElementTypeBrowserForm catBrowserForm = null;
        /// <summary>
        /// Set to true once the form is ready and cleared on the first Idling show, so the Idling
        /// handler can tell a form that is still waiting to be shown from one that has been closed.
        /// </summary>
        private bool CanShowForm = false;

        private UIApplication revitApp = null;

        #region Methods (4) 

        public ModlessElementTypeBrowserManager(ExternalCommandData commandData)
        {
            _commandData = commandData;
            revitApp = _commandData.Application;
        }

        public void ShowModlesProjecBrowser()
        {
            // Create family browser form
            catBrowserForm = new MElementTypeBrowserForm();
            // The form is set up for drag-and-drop placement and multi-select, with a document
            // combo box in place of the keep-dimensions check box, the edit-family and close
            // buttons shown, and OK hidden.
            catBrowserForm.EnableDragDropWithSymbolPlace = true;
            catBrowserForm.EnableMultiSelction();
            catBrowserForm.ShowKeepOldDimensionsCheckBox(false);
            catBrowserForm.ReplaceKeepOdlDimensionsWithDocumentCombobox();
            catBrowserForm.buttonEditFamilySetVisible(true);
            catBrowserForm.buttonCloseVisible(true);
            catBrowserForm.buttonOkVisible(false);
            HashSet<ElementId> categories, elTypesHash;
            // For example, two wall types and one floor type give a categories set of {Walls,
            // Floors} and an elTypesHash of three ids.
            RefreshElementTypes(out categories,out elTypesHash);
            catBrowserForm.InitializeForSpecifiedFamilies(_commandData, categories, elTypesHash);
            catBrowserForm.Text = Mui.Localization.GetString("formProjectFamilyBrowser");

            // The handlers are attached only after the form exists, because each one acts on
            // catBrowserForm; the Idling handler is the one that later detaches them all.
            revitApp.Idling += new EventHandler<IdlingEventArgs>(revitApp_Idling);
            revitApp.ViewActivated += new EventHandler<ViewActivatedEventArgs>(revitApp_ViewActivated);
            revitApp.Application.DocumentClosing += new EventHandler<DocumentClosingEventArgs>(Application_DocumentClosing);
            revitApp.Application.DocumentClosed += new EventHandler<DocumentClosedEventArgs>(Application_DocumentClosed);
            revitApp.Application.DocumentSavedAs += new EventHandler<DocumentSavedAsEventArgs>(Application_DocumentSavedAs);


            // Only the Idling handler acts on this flag. The form appears there, outside this
            // command call.
            CanShowForm = true;

        }

        private void RefreshElementTypes(out HashSet<ElementId> categories,out HashSet<ElementId> elTypesHash)
        {
            // Only the active UI document is scanned, so types in other open documents are not
            // listed at start.
            FilteredElementCollector col1 = new FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);
            IList<Element> all = col1.OfClass(typeof(ElementType)).ToElements();
            categories = new HashSet<ElementId>();
            elTypesHash = new HashSet<ElementId>();
            foreach (Element current in all)
            {
                // Family symbols and category-less types are skipped, which leaves system types
                // such as wall or floor types; each kept type adds its id and, once only, its
                // category id.
                if (current != null && current.Category != null && !(current is FamilySymbol))
                {
                    if (!categories.Contains(current.Category.Id))
                    {
                        categories.Add(current.Category.Id);
                    }
                    elTypesHash.Add(current.Id);
                }
            }
        }
        private void Application_DocumentSavedAs(object sender, DocumentSavedAsEventArgs e)
        {
            // With no documents left open, the form is closed and no rename takes place.
            if (catBrowserForm != null && _commandData.Application.Application.Documents.Size == 0)
            {
                catBrowserForm.Close();
                return;
            }

            // Passes the new title together with the hash code that identifies the document's
            // entry in the form's table.
            if (catBrowserForm != null)
                catBrowserForm.RenameDocumentInDTApplicationDocumentsTable(e.Document.Title, e.Document.GetHashCode());
        }

        private void Application_DocumentClosed(object sender, DocumentClosedEventArgs e)
        {
            try
            {
                // Exceptions are swallowed so they do not reach Revit's event dispatch.
                if (catBrowserForm != null && _commandData.Application.Application.Documents.Size == 0)
                    catBrowserForm.Close();
            }
            catch { }
        }

        private void Application_DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            try
            {
                if (catBrowserForm != null && _commandData.Application.Application.Documents.Size == 0)
                {
                    catBrowserForm.Close();
                }
                else
                {
                    // The hash code, not the title alone, identifies the entry, which matches how
                    // entries are added on view activation.
                    int documentHashCode = e.Document.GetHashCode();
                    if (catBrowserForm != null)
                        catBrowserForm.RemoveDocumentFromComboBoxDocuments(e.Document.Title, documentHashCode);
                }
            }
            catch { }
        }

        private void revitApp_ViewActivated(object sender, ViewActivatedEventArgs e)
        {
            View prev = e.PreviousActiveView;
            View curr = e.CurrentActiveView;

            // Both views must exist. An activation that has no previous view adds nothing to the
            // list.
            if (prev != null && curr != null)
            {
                int hashCode = curr.Document.GetHashCode();

                if (catBrowserForm != null)
                {
                    try
                    {
                        // The current view's document is offered to the combo box under its title
                        // and hash code, and any error is swallowed.
                        catBrowserForm.AddNewDocumentToComboxDocuments(curr.Document.Title, hashCode);
                    }
                    catch { }
                }
            }
        }

        private void revitApp_Idling(object sender, IdlingEventArgs e)
        {
            // Reacts only while the form is hidden: first to show it once, and afterwards to tear
            // everything down.
            if (catBrowserForm != null && !catBrowserForm.Visible)
            {
                if (CanShowForm)
                {
                    CanShowForm = false;

                    // FormWrapper is passed as the owner window.
                    catBrowserForm.Show(new Tallenex.Revit.LE.Extentions.Utilities.FormWrapper());

                }
                else
                {
                    // Reaching this branch means the form was shown and is now closed or hidden.
                    // Clearing it and detaching the handlers ends this manager's work. Removing
                    // with new delegate instances works because delegates compare equal by target
                    // and method.
                    catBrowserForm = null;
                    revitApp.ViewActivated -= new EventHandler<ViewActivatedEventArgs>(revitApp_ViewActivated);
                    revitApp.Application.DocumentClosing -= new EventHandler<DocumentClosingEventArgs>(Application_DocumentClosing);
                    revitApp.Application.DocumentClosed -= new EventHandler<DocumentClosedEventArgs>(Application_DocumentClosed);
                    revitApp.Application.DocumentSavedAs -= new EventHandler<DocumentSavedAsEventArgs>(Application_DocumentSavedAs);
                    revitApp.Idling -= new EventHandler<IdlingEventArgs>(revitApp_Idling);
                }
            }
        }

        #endregion Methods 
    }
}
