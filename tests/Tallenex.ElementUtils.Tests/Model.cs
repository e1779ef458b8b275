/*
 * Builds in-memory documents for the element utility tests: each Model owns a document with one
 * level at elevation 0, and static helpers give elements extrusion geometry with a matching
 * bounding box, or built-in parameters. Box reduces to Solid, which builds the side lines of a
 * closed loop, extrudes them and sets the box from the loop and its shifted copy, so an element's
 * geometry and box always agree.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace Tallenex.ElementUtils.Tests
{
    /// <summary>
    /// A document on a level, and helpers that place elements with real box geometry.
    /// </summary>
    internal class Model
    {
        public Model(string path = "Model.rvt")
        {
            // Each Model has its own application and document, so elements from two Models belong
            // to different documents.
            Doc = new Document(new Application(), path);
            Level = new Level(Doc, "Level 0", 0);
        }

        public Document Doc { get; }
        public Level Level { get; }

        /// <summary>
        /// Gives the element the extrusion of the loop along the direction, and its box.
        /// </summary>
        public static T Solid<T>(T element, XYZ[] loop, XYZ direction, double distance) where T : Element
        {
            // The modulo joins the last point back to the first, closing the loop.
            List<Curve> sides = loop.Select((p, i) => (Curve)Line.CreateBound(p, loop[(i + 1) % loop.Length])).ToList();
            element.SetGeometry(GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { CurveLoop.Create(sides) }, direction, distance));
            // The box corners are the loop points plus the same points moved by the normalised
            // direction times the distance; for a box from (1, 1, 0) to (5, 3, 3) this gives z 0
            // and z 3.
            List<XYZ> all = loop.Concat(loop.Select(p => p + direction.Normalize() * distance)).ToList();
            element.SetBoundingBox(new BoundingBoxXYZ
            {
                Min = new XYZ(all.Min(p => p.X), all.Min(p => p.Y), all.Min(p => p.Z)),
                Max = new XYZ(all.Max(p => p.X), all.Max(p => p.Y), all.Max(p => p.Z)),
            });
            return element;
        }

        /// <summary>
        /// An axis-aligned box from min to max.
        /// </summary>
        public static T Box<T>(T element, XYZ min, XYZ max) where T : Element
        {
            // The loop is the bottom rectangle at min.Z, wound round the corners, then extruded
            // straight up by the height.
            XYZ[] loop = { min, new XYZ(max.X, min.Y, min.Z), new XYZ(max.X, max.Y, min.Z), new XYZ(min.X, max.Y, min.Z) };
            return Solid(element, loop, XYZ.BasisZ, max.Z - min.Z);
        }

        public static Parameter BuiltIn(Element element, BuiltInParameter parameter, object value)
        {
            // The parameter is named after the enum member and carries the built-in id, with an
            // empty GUID.
            return new Parameter(element, parameter.ToString(), value, new ForgeTypeId(), parameter, System.Guid.Empty, false);
        }

        public FamilyInstance Instance(string name, BuiltInCategory category, Curve location = null)
        {
            // A location is only set when a curve is given, and every instance sits on the model's
            // level.
            return new FamilyInstance(Doc, name, category) { Location = location == null ? null : new LocationCurve(location), LevelId = Level.Id };
        }
    }
}
