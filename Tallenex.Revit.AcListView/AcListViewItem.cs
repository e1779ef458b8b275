using System.Collections.Generic;

namespace Tallenex.Revit.AcListView
{
    /// <summary>
    /// One item of the list: its text and the file its thumbnail comes from. A file name may carry
    /// a label before "++&amp;&amp;&amp;++" (a price), shown on the thumbnail.
    /// </summary>
    public class AcListViewItem
    {
        public const string LabelSeparator = "++&&&++";

        public string FileName;
        public string Text;
        /// <summary>The texts of the text columns, by column text.</summary>
        public Dictionary<string, string> subItemsTexts = new Dictionary<string, string>();

        public AcListViewItem(string fileName, string text)
        {
            FileName = fileName;
            Text = text;
        }

        /// <summary>The item's text first, then the texts of its sub-items.</summary>
        public List<SubItem> SubItems
        {
            get
            {
                List<SubItem> items = new List<SubItem> { new SubItem(Text) };
                foreach (string value in subItemsTexts.Values)
                    items.Add(new SubItem(value));
                return items;
            }
        }

        internal string ImagePath
        {
            get
            {
                int i = FileName == null ? -1 : FileName.IndexOf(LabelSeparator);
                return i < 0 ? FileName : FileName.Substring(i + LabelSeparator.Length);
            }
        }

        internal string Label
        {
            get
            {
                int i = FileName == null ? -1 : FileName.IndexOf(LabelSeparator);
                return i < 0 ? null : FileName.Substring(0, i);
            }
        }

        public class SubItem
        {
            public string Text;
            public SubItem(string text) { Text = text; }
        }
    }
}
