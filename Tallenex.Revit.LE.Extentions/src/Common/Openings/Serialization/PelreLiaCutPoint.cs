/*
 * Plain, publicly mutable point of three doubles that converts to and from Revit's XYZ, so
 * coordinates can be held as fields rather than as an XYZ.
 */
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.Openings.Serialization
{
  public class PelreLiaCutPoint
  {
    public double X;
    public double Y;
    public double Z;

    /// <summary>
    /// Leaves X, Y and Z at zero.
    /// </summary>
    public PelreLiaCutPoint()
    {
    }

    public PelreLiaCutPoint(double x, double y, double z)
    {
      this.X = x;
      this.Y = y;
      this.Z = z;
    }

    public PelreLiaCutPoint(XYZ xyz)
    {
      this.X = xyz.X;
      this.Y = xyz.Y;
      this.Z = xyz.Z;
    }

    public XYZ GetXYZ()
    {
      return new XYZ(this.X, this.Y, this.Z);
    }
  }
}
