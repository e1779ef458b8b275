namespace Tallenex.Revit.LE.Extentions.Common.Openings.Serialization
{
    /// <summary>
    /// One element of a cut pair, by its id, with the id of the host it was cut in.
    /// </summary>
    public class PelreLiaCutElement
    {
        public int Id;
        public int originalHostId;

        public PelreLiaCutElement()
        {
        }

        public PelreLiaCutElement(int id)
        {
            Id = id;
        }
    }
}
