/*
 * One entry read from XML attributes: a command id and its '#'-separated shortcut string.
 */
namespace Tallenex.Revit.LE.Extentions.Common.Serializations.KeyboardShortcuts
{
    using System.Xml;
    using System.Xml.Serialization;

    public class ShortcutItem
    {
        [XmlAttribute("CommandId")]
        public string CommandId;

        [XmlAttribute("Shortcuts")]
        public string Shortcuts;
    }
}
