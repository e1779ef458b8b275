namespace Tallenex.FENNOTOR.ElementUtils
{
    /// <summary>
    /// Brings the model up to date after changes.
    /// </summary>
    public static class DocumentRefreshUtils
    {
        public static void RegenerateDocument(Document doc)
        {
            doc.Regenerate();
        }

        /// <summary>
        /// The document gives no access to its view on screen, so this regenerates only.
        /// </summary>
        public static void RegenerateWithRefreshActiveView(Document doc)
        {
            doc.Regenerate();
        }
    }
}
