namespace Tallenex.FENNOTOR.ElementUtils
{
    public static class HostUtils
    {
        /// <summary>
        /// The family instances and openings inserted in the host (rectangular openings only when
        /// asked for).
        /// </summary>
        public static List<Element> GetInserts(HostObject host, bool addRectOpenings)
        {
            return host.FindInserts(addRectOpenings, false, false, false).Select(id => host.Document.GetElement(id)).Where(e => e != null).ToList();
        }

        /// <summary>
        /// The family instances in the document whose host is the element.
        /// </summary>
        public static List<Element> FindElementsHostetByElement(HostObject host, Document doc)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Where(e => (e as FamilyInstance).Host?.Id == host.Id).ToList();
        }
    }
}
