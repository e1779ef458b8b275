/*
 * Opens a modeless category and family browser inside Revit and keeps its document list in step
 * with the open documents until the form closes. ShowModlesProjecBrowser builds and configures the
 * form and subscribes to Idling, ViewActivated and three document events. It then sets a flag so
 * the form is shown on the next Idling pass instead of at once. The view and document handlers
 * add, rename or remove document entries, or close the form when no documents remain. A later
 * Idling pass that finds the form hidden with the flag cleared drops the form, unsubscribes every
 * handler and calls the end callback.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Utilities;
using System.Text;
using Autodesk.Revit.DB;
using MB = Tallenex.Mui;

namespace Tallenex.Revit.LE.Extentions.Forms.Moddles
{
    public class ModlessProjectBrowserManager
    {
        ExternalCommandData _commandData = null;
        /// <summary>
        /// Stored at show time and invoked with the form name only when teardown runs in the Idling
        /// handler.
        /// </summary>
        Action<string> _onModlessEnd = null;
        public ModlessProjectBrowserManager(ExternalCommandData commandData)
        {
            _commandData = commandData;
            revitApp = _commandData.Application;
            
        }

        MCategoryBrowserForm catBrowserForm = null;
        /// <summary>
        /// Set true at the end of ShowModlesProjecBrowser. The first Idling pass clears it and
        /// shows the form, so any later pass that finds the form not visible means it has been
        /// closed and triggers cleanup.
        /// </summary>
        bool CanShowForm = false;
        UIApplication revitApp = null;
        public void ShowModlesProjecBrowser(Action<string> onModlessStart = null, Action<string> onModlessEnd = null)
        {
            _onModlessEnd = onModlessEnd;
            catBrowserForm = new MCategoryBrowserForm();

            catBrowserForm.EnableDragDropWithSymbolPlace = true;
            
            catBrowserForm.EnableMultiSelction();
            catBrowserForm.ShowKeepOldDimensionsCheckBox(false);
            catBrowserForm.ReplaceKeepOdlDimensionsWithDocumentCombobox();
            catBrowserForm.buttonEditFamilySetVisible(true);
            catBrowserForm.buttonCloseVisible(true); 
            catBrowserForm.buttonOkVisible(false);


            // Starts null and is passed by ref so FillCategories can assign it from the active
            // document before Initialize uses it.
            HashSet<ElementId> vissbleCategories = null;
            MCategoryBrowserForm.FillCategories(_commandData.Application.ActiveUIDocument.Document, ref vissbleCategories);
            catBrowserForm.Initialize(_commandData, vissbleCategories);
            catBrowserForm.Text = MB.Localization.GetString("formProjectFamilyBrowser");

            // This name is the same string handed to both the start and end callbacks.
            catBrowserForm.Name = "MCategoryBrowserFormElementType";
            // The form is not shown here; the Idling handler shows it once CanShowForm is set at
            // the end of this method.
            revitApp.Idling += new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(revitApp_Idling);
            if (onModlessStart != null)
            {
                onModlessStart("MCategoryBrowserFormElementType");
            }
            

            //// view activated
            revitApp.ViewActivated += new EventHandler<ViewActivatedEventArgs>(revitApp_ViewActivated);

            // document events
            revitApp.Application.DocumentClosing += new EventHandler<DocumentClosingEventArgs>(Application_DocumentClosing);
            revitApp.Application.DocumentClosed += new EventHandler<DocumentClosedEventArgs>(Application_DocumentClosed);
            revitApp.Application.DocumentSavedAs += new EventHandler<DocumentSavedAsEventArgs>(Application_DocumentSavedAs);
            CanShowForm = true;
        }

        void Application_DocumentSavedAs(object sender, DocumentSavedAsEventArgs e)
        {
            // When the last document is gone the form closes; otherwise the entry keyed by the
            // document's hash code takes the new title.
            if (catBrowserForm != null && _commandData.Application.Application.Documents.Size == 0)
            {
                catBrowserForm.Close();
                return;
            }
            if (catBrowserForm != null)
            {
                catBrowserForm.RenameDocumentInDTApplicationDocumentsTable(e.Document.Title, e.Document.GetHashCode());
            }
        }
        void Application_DocumentClosed(object sender, DocumentClosedEventArgs e)
        {
            // Any exception from the check or from closing is swallowed, so this handler never
            // throws back into the event.
            try
            {
                if (catBrowserForm != null && _commandData.Application.Application.Documents.Size == 0)
                {
                    catBrowserForm.Close();
                }
            }
            catch { }
        }

        void Application_DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            try
            {
                if (catBrowserForm != null && _commandData.Application.Application.Documents.Size == 0)
                {
                    catBrowserForm.Close();
                }
                else
                {
                    // The Document object's hash code is the key for the combo box entry, the same
                    // key used when a view activation adds a document.
                    int id = e.Document.GetHashCode();
                    // remove document
                    if (catBrowserForm != null)
                    {
                        catBrowserForm.RemoveDocumentFromComboBoxDocuments(e.Document.Title, id);
                    }
                }
            }
            catch { }
        }

        void revitApp_ViewActivated(object sender, ViewActivatedEventArgs e)
        {
            Autodesk.Revit.DB.View oldView = e.PreviousActiveView;
            Autodesk.Revit.DB.View newView = e.CurrentActiveView;

            // A view activation with no previous view adds nothing; only a switch between two
            // views registers the new view's document.
            if (oldView != null && newView != null)
            {
                int id = newView.Document.GetHashCode();

                if (catBrowserForm != null)
                {
                    try
                    {
                        catBrowserForm.AddNewDocumentToComboxDocuments(newView.Document.Title, id);
                    }
                    catch { }
                }
            }
        }
        void revitApp_Idling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            if (catBrowserForm != null && !catBrowserForm.Visible)
            {
                if (CanShowForm)
                {
                    CanShowForm = false;
                    // Show, rather than ShowDialog, keeps the form modeless so Revit stays usable
                    // while it is open.
                    catBrowserForm.Show(new FormWrapper());
                }
                else
                {
                    // This branch runs when the form is hidden after having been shown, whether
                    // the user closed it or a document handler did. Nulling the reference turns
                    // the remaining handlers into no-ops before all five subscriptions, including
                    // this one, are removed.
                    catBrowserForm = null;
                    revitApp.ViewActivated -= revitApp_ViewActivated;
                    revitApp.Application.DocumentClosing -= Application_DocumentClosing;
                    revitApp.Application.DocumentClosed -= Application_DocumentClosed;
                    revitApp.Application.DocumentSavedAs -= Application_DocumentSavedAs;
                    revitApp.Idling -= revitApp_Idling;

                    if (_onModlessEnd != null)
                    {
                        _onModlessEnd("MCategoryBrowserFormElementType");
                    }
                }
            }
        }


    }
}
