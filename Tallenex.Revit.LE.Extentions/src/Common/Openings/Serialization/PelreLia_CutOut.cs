namespace Tallenex.Revit.LE.Extentions.Common.Openings.Serialization
{
    /// <summary>
    /// One cut-out record kept in the project data (as XML): its unique id, its element's id and
    /// what changed it.
    /// </summary>
    public class PelreLia_CutOut
    {
        public string UID;
        public int Id;
        public ElementChangeType changeType;

        /// <summary>
        /// Not kept: whether it was changed in this session.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool changedInSession;
    }
}
