/*
 * Pairs a point with the face it lies on. GetIntersections builds these pairs from the points and
 * faces that IntersectionUtils.GetIntersections returns together, matching them by index.
 */
using Autodesk.Revit.DB;
using Geometry = Tallenex.MELVOTOR.Geometry;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    public class PointAndFace
    {
        public XYZ Point;
        public Face Face;

        /// <summary>
        /// XmlSerializer skips Normal, Origin and Plane, so they come back unset after XML
        /// deserialization.
        /// </summary>
        [XmlIgnore]
        public XYZ Normal { get; set; }
        [XmlIgnore]
        public XYZ Origin { get; set; }
        [XmlIgnore]
        public Plane Plane { get; set; }



        public PointAndFace()
        {

        }

        public PointAndFace(XYZ point, Face face)
        {
            Point = point;
            Face = face;
        }

        /// <summary>
        /// Returns null, not an empty list, when any step throws, including when faces holds fewer
        /// entries than points.
        /// </summary>
        public static List<PointAndFace> GetIntersections(Curve curve, Element element)
        {
            try
            {
                List<PointAndFace> items = new List<PointAndFace>();
                List<Face> faces = new List<Face>();
                List<XYZ> points = Geometry.IntersectionUtils.GetIntersections(curve, element, ref faces);

                for (int i = 0; i < points.Count; i++)
                {
                    PointAndFace pf = new PointAndFace(points[i], faces[i]);
                    items.Add(pf);
                }

                return items;
            }
            catch (Exception)
            {

            }
            return null;
        }
    }
}
