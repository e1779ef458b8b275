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
    }
}
