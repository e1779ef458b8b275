namespace Tallenex.Revit.LE.Extentions.Common
{
    public partial class ElementInfoCS
    {
        /// <summary>
        /// The element's id with its document's path, so elements of linked models stay apart.
        /// </summary>
        public string FullId
        {
            get { return (elementDocument != null ? elementDocument.PathName : "") + ":" + Id; }
        }

        /// <summary>
        /// The same element: the same id, and of the same document when sameDocument is set.
        /// </summary>
        public bool Equals(ElementInfoCS other, bool sameDocument)
        {
            return other != null && other.Id == Id && (!sameDocument || Equals(other.elementDocument, elementDocument));
        }
    }
}
