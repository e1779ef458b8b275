using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using static Tallenex.Revit.LE.Extentions.Common.ElementInfoCS;

namespace Tallenex.Revit.SmartBrowser.ParameterUtils
{
    /// <summary>
    /// Maps a family's hosting behaviour onto HostType values.
    /// </summary>
    public class HostTypeManager
    {
        /// <summary>
        /// Usefull for determination of family host type
        /// </summary>
        public enum HostType
        {
            /// <summary>
            /// Point is negative to mark families that are not hosted.
            /// </summary>
            Point = -1,
            Ceiling = 1,
            Floor = 2,
            Roof = 3,
            Wall = 4,
            Line = 5,
            Face = 6,
            AreaPlan = 7,
        }

        /// <summary>
        /// Determines wheather family is hosted and if so which type of family is host for
        /// </summary>
        /// <param name="oFamilyDocument">Family document</param>
        /// <param name="oFamilyManager">Family manager</param>
        /// <param name="close">Close family document or not</param>
        /// <returns>Point if it is not hosted, Hosted type if it is hosted family</returns> 
        public static HostTypeManager.HostType GetFamilyHostType(Document oFamilyDocument, FamilyManager oFamilyManager, bool close = true)
        {
            // Only the behaviours listed below map to a host type. None and any other behaviour
            // fall back to Point, so Point covers both unhosted and unmapped cases.
            switch (GetFamilyHostingBehavior(oFamilyDocument.OwnerFamily))
            {
                case FamilyHostingBehavior.None:
                    return HostType.Point;
                case FamilyHostingBehavior.Ceiling:
                    return HostType.Ceiling;
                case FamilyHostingBehavior.Face:
                    return HostType.Face;
                case FamilyHostingBehavior.Floor:
                    return HostType.Floor;
                case FamilyHostingBehavior.Roof:
                    return HostType.Roof;
                case FamilyHostingBehavior.Wall:
                    return HostType.Wall;
                default:
                    return HostType.Point;
            }
        }
    }
}
