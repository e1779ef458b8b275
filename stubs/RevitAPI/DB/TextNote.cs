// Stand-in for the CAD host's API type TextNote.
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>A text in a view; its lines wrap at its width (one character is 1/100 ft wide and
    /// each line 1/50 ft high here).</summary>
    public class TextNote : Element
    {
        /// <summary>Stand-in only: makes the note inside the document.</summary>
        public TextNote(Document document, string text, double width) : base(document, "Text", BuiltInCategory.INVALID)
        {
            Text = text;
            Width = width;
        }

        public string Text { get; set; }
        public double Width { get; set; }
        public double Height => Math.Max(1, Math.Ceiling(Text.Length * 0.01 / Width)) * 0.02;

        public TextNoteType TextNoteType
        {
            get { return Document.GetElement(GetTypeId()) as TextNoteType; }
            set { ChangeTypeId(value == null ? ElementId.InvalidElementId : value.Id); }
        }
    }
}
