using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Geometry
{
    public static class FaceUtils
    {
        /// <summary>
        /// The faces of the element's solids, instance geometry placed in the model.
        /// </summary>
        public static List<Face> GetFacesAll(Element element)
        {
            List<Face> faces = new List<Face>();
            foreach (GeometryObject geometryObject in element.get_Geometry(new Options { ComputeReferences = true }))
            {
                IEnumerable<GeometryObject> objects = geometryObject is GeometryInstance instance ? instance.GetInstanceGeometry() : new[] { geometryObject };
                faces.AddRange(objects.OfType<Solid>().SelectMany(s => s.Faces.Cast<Face>()));
            }
            return faces;
        }

        /// <summary>
        /// The faces of the element's solids; those of an instance are given in the family's own
        /// coordinates, and t is the transform of the (last) instance (null when there is none).
        /// </summary>
        public static List<Face> GetFacesAll(Element element, out Transform t)
        {
            t = null;
            List<Face> faces = new List<Face>();
            foreach (GeometryObject geometryObject in element.get_Geometry(new Options { ComputeReferences = true }))
            {
                IEnumerable<GeometryObject> objects = new[] { geometryObject };
                if (geometryObject is GeometryInstance instance)
                {
                    t = instance.Transform;
                    objects = instance.GetSymbolGeometry();
                }
                faces.AddRange(objects.OfType<Solid>().SelectMany(s => s.Faces.Cast<Face>()));
            }
            return faces;
        }

        public static List<Edge> GetEdges(this Face face)
        {
            return face.EdgeLoops.Cast<EdgeArray>().SelectMany(loop => loop.Cast<Edge>()).ToList();
        }

        public static List<Edge> GetEdges(this List<Face> faces)
        {
            return faces.SelectMany(GetEdges).ToList();
        }

        public static List<Curve> GetEdgesAsCurves(this Face face)
        {
            return GetEdges(face).Select(e => e.AsCurve()).ToList();
        }

        /// <summary>
        /// The curves of the edges of the element's faces.
        /// </summary>
        public static List<Curve> GetEdgesAsCurves(this Element element, Options options = null)
        {
            return GetFacesAll(element).SelectMany(GetEdgesAsCurves).ToList();
        }

        /// <summary>
        /// The largest flat face facing the direction (its normal within 0.0001 of it); curved
        /// faces have no one normal and are never taken. Null when none faces that way.
        /// </summary>
        public static Face GetBiggestFaceByDirection(Element element, XYZ direction, bool planarOnly)
        {
            XYZ d = direction.Normalize();
            return GetFacesAll(element)
                .Where(f => f is PlanarFace p && p.FaceNormal.IsAlmostEqualTo(d, CurveUtils.Tolerance))
                .OrderByDescending(f => f.Area)
                .FirstOrDefault();
        }

        /// <summary>
        /// Of the faces the line meets, the one nearest each end of the line (start first); empty
        /// when the line meets none.
        /// </summary>
        public static List<Face> FindNearestFacesToLineEndPoints(Line line, List<Face> faces)
        {
            List<Tuple<Face, XYZ>> hits = IntersectionUtils.GetIntersectingFaces(line, faces);
            return FindNearestFacesToLineEndPoints(line, hits).Select(h => h.Item1).ToList();
        }

        /// <summary>
        /// Of the faces with their points on the line, the one nearest the line's start and the one
        /// nearest its end (one entry when they are the same).
        /// </summary>
        public static List<Tuple<Face, XYZ>> FindNearestFacesToLineEndPoints(Line line, List<Tuple<Face, XYZ>> facesAndPoints)
        {
            List<Tuple<Face, XYZ>> result = new List<Tuple<Face, XYZ>>();
            if (facesAndPoints == null || facesAndPoints.Count == 0)
            {
                return result;
            }
            foreach (XYZ end in line.GetEndPoints())
            {
                Tuple<Face, XYZ> nearest = facesAndPoints.OrderBy(fp => fp.Item2.DistanceTo(end)).First();
                if (!result.Contains(nearest))
                {
                    result.Add(nearest);
                }
            }
            return result;
        }

        /// <summary>
        /// The face a reference points at, with the transform of the link it lies in (null in the
        /// document itself); null when the reference points at no face.
        /// </summary>
        public static FaceAndTransfom GetFaceFromReference(Reference reference, Document doc)
        {
            Element element = doc.GetElement(reference.ElementId);
            if (element is RevitLinkInstance link && reference.LinkedElementId != ElementId.InvalidElementId)
            {
                Element linked = link.GetLinkDocument()?.GetElement(reference.LinkedElementId);
                return linked?.GetGeometryObjectFromReference(reference.CreateReferenceInLink()) is Face linkedFace ? new FaceAndTransfom(linkedFace, link.GetTransform()) : null;
            }
            return element?.GetGeometryObjectFromReference(reference) is Face face ? new FaceAndTransfom(face, null) : null;
        }

        /// <summary>
        /// The same face, or flat faces on one plane with the same normal and area.
        /// </summary>
        public static bool IsFacesEqual(Face face1, Face face2)
        {
            if (ReferenceEquals(face1, face2))
            {
                return true;
            }
            return face1 is PlanarFace p1 && face2 is PlanarFace p2
                   && p1.FaceNormal.IsAlmostEqualTo(p2.FaceNormal, CurveUtils.Tolerance)
                   && Math.Abs((p2.Origin - p1.Origin).DotProduct(p1.FaceNormal)) < CurveUtils.Tolerance
                   && Math.Abs(p1.Area - p2.Area) < CurveUtils.Tolerance;
        }
    }
}
