/*
 * Holds one keyboard shortcut entry, filled by XmlSerializer from the CommandId and Shortcuts
 * attributes of an XML element.
 */
using System.Xml;
using System.Xml.Serialization;

using Autodesk.Revit.UI;

namespace Tallenex.Revit.LorroZo.Common.Serializations.KeyboardShortcuts {
    public class ShortcutItem {
        [XmlAttribute ("CommandId")]
        public string CommandId;

        /// <summary>
        /// Kept as the raw attribute string, not split into individual key combinations.
        /// </summary>
        [XmlAttribute ("Shortcuts")]
        public string Shortcuts;
    }
}
