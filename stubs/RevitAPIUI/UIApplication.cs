// Stand-in for the CAD host's API type UIApplication.
using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public class UIApplication
    {
        private UIDocument activeUIDocument;

        public UIApplication(Application application) { Application = application; }

        public Application Application { get; }

        /// <summary>The document on screen; the stand-in host sets it.</summary>
        public UIDocument ActiveUIDocument
        {
            get { return activeUIDocument; }
            set { activeUIDocument = value; value.Application = this; }
        }

        /// <summary>Opens the file and makes it the document on screen.</summary>
        public UIDocument OpenAndActivateDocument(string fileName)
        {
            ActiveUIDocument = new UIDocument(Application.OpenDocumentFile(fileName));
            return ActiveUIDocument;
        }

        public event EventHandler<IdlingEventArgs> Idling;
        public event EventHandler<DialogBoxShowingEventArgs> DialogBoxShowing;
        /// <summary>No view is switched here: never raised.</summary>
        public event EventHandler<ViewActivatedEventArgs> ViewActivated;

        /// <summary>Stand-in only: the host raises Idling when it waits between commands.</summary>
        public void RaiseIdling() => Idling?.Invoke(this, new IdlingEventArgs());

        /// <summary>The add-in whose command runs (the application's).</summary>
        public Autodesk.Revit.DB.AddInId ActiveAddInId => Application.ActiveAddInId;
    }
}
