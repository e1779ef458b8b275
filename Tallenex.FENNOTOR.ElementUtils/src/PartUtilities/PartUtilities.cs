namespace Tallenex.FENNOTOR.ElementUtils.PartUtilities
{
    public static class PartUtilities
    {
        /// <summary>
        /// The element the part was divided from (its first source in its own document); null when
        /// there is none.
        /// </summary>
        public static Element GetPartParent(Part part)
        {
            foreach (LinkElementId source in part.GetSourceElementIds())
            {
                Element parent = part.Document.GetElement(source.HostElementId);
                if (parent != null)
                {
                    return parent;
                }
            }
            return null;
        }
    }
}
