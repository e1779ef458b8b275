/*
 * Stores a line segment as six plain coordinate fields so it can be serialized, and turns them
 * back into Revit XYZ points or a Line. The Line constructor takes the endpoints from
 * MyGeometry.GetEndPoint at indices 0 and 1.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LorroZo.Interface;

namespace Tallenex.Revit.LorroZo.Common.Openings.Serialization
{
  public class CORvtCutLine
  {
    public double X0, Y0, Z0, X1, Y1, Z1;

    public CORvtCutLine() { }

    public CORvtCutLine(Line line)
      : this(MyGeometry.GetEndPoint(line, 0), MyGeometry.GetEndPoint(line, 1)) { }

    public CORvtCutLine(XYZ p0, XYZ p1)
    {
      X0 = p0.X;
      Y0 = p0.Y;
      Z0 = p0.Z;
      X1 = p1.X;
      Y1 = p1.Y;
      Z1 = p1.Z;
    }

    /// <summary>
    /// Both overloads build the line through MyGeometry.NewLine from the stored endpoints and
    /// differ only in where the application's creation object comes from. Any exception yields
    /// null, so callers must check the result.
    /// </summary>
    public Line GetGeometryLine(ExternalCommandData commandData)
    {
      try
      {
        Line line = MyGeometry.NewLine(commandData.Application.Application.Create, new XYZ(X0, Y0, Z0), new XYZ(X1, Y1, Z1), true);
        return line;
      }
      catch
      {
      }
      return null;
    }

    public Line GetGeometryLine(Document doc)
    {
      try
      {
        Line line = MyGeometry.NewLine(doc.Application.Create, new XYZ(X0, Y0, Z0), new XYZ(X1, Y1, Z1), true);
        return line;
      }
      catch
      {
      }
      return null;
    }

    public XYZ GetP0()
    {
      try
      {
        return new XYZ(X0, Y0, Z0);
      }
      catch
      {
      }
      return null;
    }

    public XYZ GetP1()
    {
      try
      {
        return new XYZ(X1, Y1, Z1);
      }
      catch
      {
      }
      return null;
    }

  }
}
