/*
 * Implements IGroupingManager for the virtual grid. It passes the space and group ID unchanged to
 * the static RvtGroup.GetGroupElementsVG and returns that list of family instances as it is.
 */
#region

using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.InsertElements.Grouping;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Grouping;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

#endregion

namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid
{
    public class VirtualGridGroupingManager:IGroupingManager
    {
        #region Public Methods

        public List<FamilyInstance> GetGroupElementsVG(Space space, string groupID)
        {
            return RvtGroup.GetGroupElementsVG(space, groupID);
        }

        #endregion
    }
}
