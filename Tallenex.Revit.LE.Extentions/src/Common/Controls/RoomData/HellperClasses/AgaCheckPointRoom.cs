/*
 * Holds a point and a spatial element together as a pair in two public fields, set by the
 * constructor or assigned later.
 */
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.RoomData.HellperClasses
{
  public class AgaCheckPointRoom
  {
    public XYZ CheckPoint;
    public SpatialElement Room;

    public AgaCheckPointRoom(XYZ CheckPoint, SpatialElement Room)
    {
      this.CheckPoint = CheckPoint;
      this.Room = Room;
    }

    public AgaCheckPointRoom() { }
  }
}
