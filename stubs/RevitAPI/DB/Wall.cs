// Stand-in for the CAD host's API type Wall.
namespace Autodesk.Revit.DB
{
    public class Wall : HostObject
    {
        public double Width => WallType?.Width ?? 0;

        /// <summary>Stand-in only: makes the wall inside the document.</summary>
        public Wall(Document document, string name) : base(document, name, BuiltInCategory.OST_Walls) { }

        public WallType WallType => Document.GetElement(GetTypeId()) as WallType;

        /// <summary>Stand-in only: settable, whether the wall is turned round.</summary>
        public bool Flipped { get; set; }

        public void Flip()
        {
            Flipped = !Flipped;
            Document.Changed(() => Flipped = !Flipped);
        }

        /// <summary>The exterior side: to the left of the location line (Z x direction), the other
        /// way when flipped.</summary>
        public XYZ Orientation
        {
            get
            {
                Curve curve = ((LocationCurve)Location).Curve;
                XYZ normal = XYZ.BasisZ.CrossProduct((curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize());
                return Flipped ? normal.Negate() : normal;
            }
        }

        /// <summary>A straight wall given no solids is a block on its location line, its type's
        /// width thick, its unconnected height (else 10 feet) high.</summary>
        internal override Solid OwnSolid()
        {
            if (!(Location is LocationCurve location) || !(location.Curve is Line line) || Width <= 0)
                return null;
            XYZ side = Orientation * (Width / 2), p0 = line.GetEndPoint(0), p1 = line.GetEndPoint(1);
            XYZ[] corners = { p0 - side, p1 - side, p1 + side, p0 + side };
            CurveLoop loop = new CurveLoop();
            for (int i = 0; i < 4; i++)
                loop.Append(Line.CreateBound(corners[i], corners[(i + 1) % 4]));
            double height = get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM)?.AsDouble() ?? 10;
            return GeometryCreationUtilities.CreateExtrusionGeometry(new System.Collections.Generic.List<CurveLoop> { loop }, XYZ.BasisZ, height);
        }

        /// <summary>Walls here are no curtain walls.</summary>
        public CurtainGrid CurtainGrid => null;

        /// <summary>A wall of the type on the level along the curve (its height, offset and
        /// structural use are not kept here).</summary>
        public static Wall Create(Document document, Curve curve, ElementId wallTypeId, ElementId levelId, double height, double offset, bool flip, bool structural)
        {
            Wall wall = Create(document, new System.Collections.Generic.List<Curve> { curve }, wallTypeId, levelId, structural, null);
            wall.Flipped = flip;
            return wall;
        }

        /// <summary>A wall of the type on the level along the first curve of the profile.</summary>
        public static Wall Create(Document document, System.Collections.Generic.IList<Curve> profile, ElementId wallTypeId, ElementId levelId, bool structural, XYZ normal)
        {
            Wall wall = new Wall(document, "Wall") { Location = new LocationCurve(profile[0]), LevelId = levelId };
            wall.ChangeTypeId(wallTypeId);
            return wall;
        }
    }
}
