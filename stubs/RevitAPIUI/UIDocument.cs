// Stand-in for the CAD host's API type UIDocument.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
        /// <summary>The session's application; a document opened on its own gets one with it in front.</summary>
        public UIApplication Application
        {
            get { return application ?? new UIApplication(Document.Application) { ActiveUIDocument = this }; }
            internal set { application = value; }
        }
        private UIApplication application;
        /// <summary>The document's selection: every UIDocument of the document shares it.</summary>
        public Selection.Selection Selection => selections.GetValue(Document, d => new Selection.Selection { document = d });
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Document, Selection.Selection> selections = new System.Runtime.CompilerServices.ConditionalWeakTable<Document, Selection.Selection>();
        public View ActiveView => Document.ActiveView;

        /// <summary>Nothing is drawn here, so there is nothing to refresh.</summary>
        public void RefreshActiveView() { }

        /// <summary>Zooming to elements is a matter of the screen: nothing happens here.</summary>
        public void ShowElements(System.Collections.Generic.ICollection<ElementId> elementIds) { }
        public void ShowElements(ElementId elementId) { }
        public void ShowElements(ElementSet elements) { }

        /// <summary>The user places instances of the type in the host's view: nothing to place here.</summary>
        public void PromptForFamilyInstancePlacement(FamilySymbol familySymbol) { }
    }
}
