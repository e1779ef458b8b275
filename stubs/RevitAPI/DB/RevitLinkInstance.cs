// Stand-in for the CAD host's API type RevitLinkInstance.
namespace Autodesk.Revit.DB
{
    /// <summary>A linked model placed in the document.</summary>
    public class RevitLinkInstance : Instance
    {
        private readonly Document linkDocument;

        /// <summary>Stand-in only: places the linked document in the document.</summary>
        public RevitLinkInstance(Document document, Document linkDocument) : base(document, linkDocument.Title, BuiltInCategory.OST_RvtLinks) { this.linkDocument = linkDocument; }

        public Document GetLinkDocument() => linkDocument;
    }
}
