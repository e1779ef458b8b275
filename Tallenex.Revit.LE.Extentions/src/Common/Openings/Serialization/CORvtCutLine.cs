/*
 * Keeps the two endpoints of a line as six public doubles, so the line can be stored field by
 * field, and rebuilds XYZ points or a Revit Line from them. Each getter builds a new object on
 * every call and turns any exception into null.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.Openings.Serialization
{
    public class CORvtCutLine
    {

        public double X0;
        public double Y0;
        public double Z0;

        public double X1;
        public double Y1;
        public double Z1;



        /// <summary>
        /// The parameterless constructor leaves all coordinates at zero.
        /// </summary>
        public CORvtCutLine() { }


        /// <summary>
        /// Endpoint 0 goes to X0, Y0 and Z0, and endpoint 1 goes to X1, Y1 and Z1.
        /// </summary>
        public CORvtCutLine(Line line)
            : this(MyGeometry.GetEndPoint(line, 0), MyGeometry.GetEndPoint(line, 1))
        {

        }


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
        /// The two overloads differ only in where the application's creation object comes from.
        /// </summary>
        public Line GetGeometryLine(ExternalCommandData commandData)
        {
            try
            {
                Line l = MyGeometry.NewLine(commandData.Application.Application.Create, new XYZ(X0, Y0, Z0), new XYZ(X1, Y1, Z1), true);
                return l;
            }
            catch { }
            return null;
        }


        public Line GetGeometryLine(Document doc)
        {
            try
            {
                Line l = MyGeometry.NewLine(doc.Application.Create, new XYZ(X0, Y0, Z0), new XYZ(X1, Y1, Z1), true);
                return l;
            }
            catch { }
            return null;
        }

        public XYZ GetP0()
        {
            try
            {
                XYZ p0 = new XYZ(X0, Y0, Z0);
                return p0;
            }
            catch { }
            return null;
        }

        public XYZ GetP1()
        {
            try
            {
                XYZ p1 = new XYZ(X1, Y1, Z1);
                return p1;
            }
            catch { }
            return null;
        }
    }
}
