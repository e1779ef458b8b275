using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.InsertElements.Grouping;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Binding;

namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// The calls the grid code makes on placed elements as if they were their members: their ids,
    /// their grouping, the groups they belong to.
    /// </summary>
    public static class VirtualGridExtensions
    {
        public static List<int> ToElementIds(this List<InsertedElement> insertedElements)
        {
            return InsertedElement.ToElementIds(insertedElements);
        }

        public static void MakeGroupXY(this List<InsertedElement> insertedElements, SpatialElement spatialElement, string xParameterName,
            GroupToGroupBinding binding, string groupName = "", IVirtualGridManager vgManager = null)
        {
            RvtGroup.MakeGroupXY(insertedElements, spatialElement, xParameterName, binding, groupName, vgManager);
        }

        /// <summary>
        /// The id of the virtual grid the instance belongs to ("--INVALID--" for none).
        /// </summary>
        public static string GetGroupID(this FamilyInstance familyInstance)
        {
            return RvtGroup.GetGroupID(familyInstance);
        }

        /// <summary>
        /// The name of the hidden group the instance belongs to ("-INVALID_GROUP-" for none).
        /// </summary>
        public static string GetGroup(this FamilyInstance familyInstance)
        {
            return RvtGroup.GetGroup(familyInstance);
        }
    }
}
