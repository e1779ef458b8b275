/*
 * Tests for the geometry and parameter helpers used by autofill and by the calculated columns: the
 * middle point of an element's location, the centre of its bounding box, and a parameter lookup
 * that falls back from the instance to its type.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Tallenex.MELVOTOR.ElementUtils;
using Tallenex.MELVOTOR.Geometry;
using Xunit;

namespace Tallenex.RevitCore.Tests
{
    /// <summary>
    /// The geometry (031) and element (011) rules that autofill and the calculated columns use.
    /// </summary>
    public class GeometryAndElementUtilsTests
    {
        [Fact]
        public void MiddlePoint_OfAPointACurveAndABar_AndTheBoxCentre()
        {
            Document doc = new Document(new Application(), "Geometry.rvt");
            FamilyInstance desk = new FamilyInstance(doc, "Desk", BuiltInCategory.OST_Furniture) { Location = new LocationPoint(new XYZ(1, 2, 3)) };
            Wall wall = new Wall(doc, "Wall") { Location = new LocationCurve(Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0))) };
            Rebar bar = new Rebar(doc, "Bar", new Curve[] { Line.CreateBound(XYZ.Zero, new XYZ(0, 0, 4)) });
            desk.SetBoundingBox(new BoundingBoxXYZ { Min = XYZ.Zero, Max = new XYZ(10, 4, 6) });

            // A location point is returned as it is; a wall curve from (0,0,0) to (10,0,0) gives
            // its midpoint (5,0,0).
            Assert.True(new XYZ(1, 2, 3).IsAlmostEqualTo(desk.GelLocationMiddlePoint()));
            Assert.True(new XYZ(5, 0, 0).IsAlmostEqualTo(wall.GelLocationMiddlePoint()));
            // The bar has no location set, yet its curve from 0 to 4 on z gives (0,0,2).
            Assert.True(new XYZ(0, 0, 2).IsAlmostEqualTo(bar.GelLocationMiddlePoint()));
            // A wall with no location gives null.
            Assert.Null(new Wall(doc, "Unplaced").GelLocationMiddlePoint());
            // The box from (0,0,0) to (10,4,6) has its centre at (5,2,3); the wall has no box set,
            // so it gives null.
            Assert.True(new XYZ(5, 2, 3).IsAlmostEqualTo(BoundingBoxUtils.GetBoundingBoxMidPoint(desk)));
            Assert.Null(BoundingBoxUtils.GetBoundingBoxMidPoint(wall));
        }

        [Fact]
        public void InstanceOrType_PrefersTheInstance_ThenTheType()
        {
            Sample s = new Sample();
            // Wall1 now has its own Type Comments, which wins over the type's Concrete.
            new Parameter(s.Wall1, "Type Comments", "Own");
            bool isType = false;

            Assert.Equal("Own", s.Wall1.GetParameter_InstanceOrType("Type Comments").AsString());
            // Wall2 has no such parameter of its own, so the value comes from its type and isType
            // is set to true.
            Assert.Equal("Concrete", ParameterUtilsAc.GetParameter_InstanceOrType(s.Wall2, "Type Comments", ref isType).AsString());
            Assert.True(isType);
            // A name found on neither the instance nor the type gives null.
            Assert.Null(s.Wall2.GetParameter_InstanceOrType("No such parameter"));
        }
    }
}
