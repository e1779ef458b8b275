namespace Tallenex.FENNOTOR.ElementUtils.Properties
{
    /// <summary>
    /// The resources the part reads. mlWidth and mlHeight are the ';'-separated names of the width
    /// and height parameters looked for by name; the part's text gives none, so they are empty.
    /// </summary>
    internal static class Resources
    {
        internal static string mlWidth => "";

        internal static string mlHeight => "";
    }
}
