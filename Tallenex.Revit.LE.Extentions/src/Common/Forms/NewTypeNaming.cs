namespace Tallenex.Revit.LE.Extentions.Common.Forms
{
    /// <summary>
    /// How new family types are named: the name, a separator and a running suffix (kept in XML).
    /// </summary>
    public class NewTypeNaming
    {
        public string Name;
        public string Separator;
        public string Suffix;

        public NewTypeNaming()
        {
        }

        public NewTypeNaming(string name, string separator, string suffix)
        {
            Name = name;
            Separator = separator;
            Suffix = suffix;
        }
    }
}
