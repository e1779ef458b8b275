// Stand-in for the CAD host's API type TextNoteType.
namespace Autodesk.Revit.DB
{
    /// <summary>The type of text notes (their font and size).</summary>
    public class TextNoteType : ElementType
    {
        /// <summary>Stand-in only: makes the type inside the document.</summary>
        public TextNoteType(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }
    }
}
