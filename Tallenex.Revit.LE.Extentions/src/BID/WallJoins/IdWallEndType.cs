using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.BID.WallJoins.Enums;

namespace Tallenex.Revit.LE.Extentions.BID.WallJoins
{
    /// <summary>
    /// A joined wall's id and the end of it that takes part in the join; kept as XML with the
    /// wall-end record.
    /// </summary>
    public class IdWallEndType
    {
        public int IdInt = -1;
        public WallEndType EndType = WallEndType.Invalid;

        public IdWallEndType()
        {
        }

        public IdWallEndType(ElementId id, WallEndType endType)
        {
            IdInt = id.IntegerValue;
            EndType = endType;
        }

        /// <summary>
        /// The wall of the id, null when it is gone or is no wall.
        /// </summary>
        public Wall GetWall(Document doc)
        {
            return WallUtilities.GetWall(new ElementId(IdInt), doc);
        }
    }
}
