using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions.UniformatClasificationReader
{
    /// <summary>
    /// An entry of the space function classification tree: a class, subclass or synonym with
    /// the entries under it.
    /// </summary>
    public class CCSSEntry
    {
        public string Code;
        public string Description;
        public string GUID;
        public Definition definition;
        public List<CCSSEntry> Childs = new List<CCSSEntry>();
    }
}
