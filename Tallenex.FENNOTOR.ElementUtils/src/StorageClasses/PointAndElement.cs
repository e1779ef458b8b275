/*
 * Records where a Revit curve meets an element's solid faces, keeping each hit as a point together
 * with the element and the face that produced it. FindIntersectionsMethod walks the element's
 * geometry for the given Options and intersects every face of each solid. Each hit fills three
 * outputs in step: the returned point list, the face list and the PointAndElement list. Geometry
 * instances are searched either through their instance geometry or through their symbol geometry,
 * with the curve moved into symbol space. The remaining members pick the record nearest a point,
 * wrap bare points as records, and order records along a direction.
 */
using Tallenex.MELVOTOR.CollectionExtensions;
using Autodesk.Revit.DB;
using Geometry = Tallenex.MELVOTOR.Geometry;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    public class PointAndElement
    {
        public XYZ Point;
        public Element Element;
        /// <summary>
        /// FindIntersectionsMethod fills this with the face a hit came from. SetNormal reads it
        /// only in the three-argument constructor, so assigning it later leaves
        /// AdditionalDataNormal unchanged.
        /// </summary>
        public object AdditionalData;
        /// <summary>
        /// Stays XYZ.Zero unless the three-argument constructor receives a PlanarFace.
        /// </summary>
        public XYZ AdditionalDataNormal = XYZ.Zero;

        public PointAndElement() { }

        /// <summary>
        /// Leaves AdditionalData null and AdditionalDataNormal at zero.
        /// </summary>
        public PointAndElement(XYZ point, Element element)
        {
            Point = point;   
            Element = element;
        }
        public PointAndElement(XYZ point, Element element, object additionalData)
        {
            Point = point;
            Element = element;
            AdditionalData = additionalData;
            SetNormal();
        }

        /// <summary>
        /// Copies FaceNormal when AdditionalData is a PlanarFace. For any other object the normal
        /// keeps its zero value, and any exception from reading the face is swallowed.
        /// </summary>
        private void SetNormal()
        {
            try
            {
                if (AdditionalData != null)
                {
                    if (AdditionalData is PlanarFace)
                    {
                        PlanarFace pf = AdditionalData as PlanarFace;
                        AdditionalDataNormal = pf.FaceNormal;                        
                    }
                    else if (AdditionalData is Plane)
                    {
                        Plane pl = AdditionalData as Plane;
                        XYZ norm = pl.Normal;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Orders the candidates by straight-line distance to point and returns the first one. For
        /// example, with point (0,0,0) and candidates at (3,0,0) and (0,2,0), the distances 3 and 2
        /// pick the second. OrderBy is stable, so on equal distances the earlier list entry wins.
        /// An empty list gives null through FirstOrDefault, and a null list or any exception during
        /// the query also ends in null.
        /// </summary>
        public static PointAndElement GetNearestPoint(XYZ point, List< PointAndElement > pointAndElements)
        {
            try
            {
                return pointAndElements.Select(item => new { item, dist = point.DistanceTo(item.Point) }).OrderBy(b => b.dist).Select(b => b.item).FirstOrDefault();
            }
            catch (Exception){}

            return null;
        }

        /// <summary>
        /// Delegates with symbol geometry used for instances. The faces come back through oFaces,
        /// and the PointAndElement records are discarded.
        /// </summary>
        public static List<XYZ> FindIntersectionsMethod(Curve oCurve, Element oElement, ref List<Face> oFaces, UIApplication uiApp, Autodesk.Revit.DB.Options opt)
        {
            List<PointAndElement> pointAndElementList = null;
            Transform t;
            return FindIntersectionsMethod(oCurve, oElement, ref oFaces, opt, ref pointAndElementList, true, out t);
        }

        /// <summary>
        /// Uses default Options and discards both the face list and the transform. It returns the
        /// hit points while appending records to pointAndElementList.
        /// </summary>
        public static List<XYZ> FindIntersectionsMethod(Curve oCurve, Element oElement, ref List<PointAndElement> pointAndElementList, bool useSymbolGeometryInInstance = true)
        {
            List<Face> oFaces = null;
            Autodesk.Revit.DB.Options opt = new Options();
            Transform t;
            return FindIntersectionsMethod(oCurve, oElement, ref oFaces, opt, ref pointAndElementList, useSymbolGeometryInInstance, out t);           
        }
        /// <summary>
        /// Differs from the overload above in two ways: it turns on ComputeReferences, so faces
        /// taken from the geometry carry references, and it hands back the instance transform
        /// through t.
        /// </summary>
        public static List<XYZ> FindIntersectionsMethod(Curve oCurve, Element oElement, ref List<PointAndElement> pointAndElementList, out Transform t, bool useSymbolGeometryInInstance = true)
        {
            List<Face> oFaces = null;
            Autodesk.Revit.DB.Options opt = new Options();
            opt.ComputeReferences = true;
            t = null;
            return FindIntersectionsMethod(oCurve, oElement, ref oFaces, opt, ref pointAndElementList, useSymbolGeometryInInstance, out t);
        }

        /// <summary>
        /// A face counts only when Face.Intersect reports Overlap. Each IntersectionResult with a
        /// point adds one entry to all three outputs at once, so the returned points and oFaces
        /// share indexes. pointAndElementList is appended to rather than replaced, so its indexes
        /// match the points only when it starts null or empty. Null geometry returns an empty point
        /// list.
        /// </summary>
        public static List<XYZ> FindIntersectionsMethod(Curve oCurve, Element oElement, ref List<Face> oFaces, Autodesk.Revit.DB.Options opt, ref List<PointAndElement> pointAndElementList, bool useSymbolGeometryInInstance, out Transform t)
        {
            // t is reset here and again for every plain solid face. On return it holds what the
            // last processed item left: null after a plain solid face, or the instance transform
            // after a symbol-geometry instance.
            t = null;
            
            // Null ref lists are created here, so callers may pass null and still receive a list
            // back.
            if (pointAndElementList == null)
                pointAndElementList = new List<PointAndElement>();
            if (oFaces == null)
                oFaces = new List<Face>();

            List<XYZ> oXYZ = new List<XYZ>();
            oFaces = new List<Autodesk.Revit.DB.Face>();
            // With default Options the returned faces carry no references; the ComputeReferences
            // overload changes that.
            GeometryElement oGeometryElement = oElement.get_Geometry(opt);

            if (oGeometryElement != null)
            {
                foreach (GeometryObject oInstanceGeoObjA in oGeometryElement)
                {
                    // Top-level solids are already in model coordinates, so their hits are stored
                    // exactly as returned.
                    if (oInstanceGeoObjA != null && oInstanceGeoObjA is Solid)
                    {
                        Solid oSolid = oInstanceGeoObjA as Solid;

                        if (oSolid != null && oSolid.Faces != null)
                        {
                            FaceArrayIterator oFaceArrayIterator = oSolid.Faces.ForwardIterator();
                            while (oFaceArrayIterator.MoveNext())
                            {
                                t = null;

                                if (oFaceArrayIterator.Current is Face)
                                {
                                    Face oFace = (Face)oFaceArrayIterator.Current;
                                    IntersectionResultArray results = null;
                                    // Intersect fills results only for an Overlap outcome; any
                                    // other outcome skips the face.
                                    if (oFace.Intersect(oCurve, out results) == SetComparisonResult.Overlap)
                                    {
                                        System.Collections.IEnumerator oEnumer = results.GetEnumerator();
                                        while (oEnumer.MoveNext())
                                            if (oEnumer.Current is IntersectionResult)
                                            {
                                                IntersectionResult oIntersectionResult = (IntersectionResult)oEnumer.Current;
                                                if (oIntersectionResult.XYZPoint != null)
                                                {
                                                    XYZ hit = oIntersectionResult.XYZPoint;
                                                    oXYZ.Add(hit);
                                                    oFaces.Add(oFace);
                                                    // The face goes in as AdditionalData, so a
                                                    // PlanarFace also sets the record's
                                                    // AdditionalDataNormal.
                                                    pointAndElementList.Add(new PointAndElement(hit, oElement, oFace));
                                                }
                                            }
                                    }
                                }
                            }
                        }
                    }

                    if (oInstanceGeoObjA != null && oInstanceGeoObjA is GeometryInstance)
                    {
                        // When false, the instance geometry is searched. It is already placed in
                        // the model, so the curve is used unchanged and the hits need no
                        // transform.
                        if (!useSymbolGeometryInInstance)
                        {
                            GeometryElement gElement = Geometry.GeometryObjectUtils.GetInstanceGeometryElementFromGeometryInstance(oInstanceGeoObjA);
                            if (gElement != null)
                            {
                                foreach (GeometryObject oInstanceGeoObjA2 in gElement)
                                {
                                    if (oInstanceGeoObjA2 != null && oInstanceGeoObjA2 is Solid)
                                    {
                                        Solid oSolid = oInstanceGeoObjA2 as Solid;

                                        if (oSolid != null && oSolid.Faces != null)
                                        {
                                            FaceArrayIterator oFaceArrayIterator = oSolid.Faces.ForwardIterator();
                                            while (oFaceArrayIterator.MoveNext())
                                            {
                                                if (oFaceArrayIterator.Current is Face)
                                                {
                                                    Face oFace = (Face)oFaceArrayIterator.Current;
                                                    IntersectionResultArray results = null;
                                                    if (oFace.Intersect(oCurve, out results) == SetComparisonResult.Overlap)
                                                    {
                                                        System.Collections.IEnumerator oEnumer = results.GetEnumerator();
                                                        while (oEnumer.MoveNext())
                                                            if (oEnumer.Current is IntersectionResult)
                                                            {
                                                                IntersectionResult oIntersectionResult = (IntersectionResult)oEnumer.Current;
                                                                if (oIntersectionResult.XYZPoint != null)
                                                                {
                                                                    XYZ hit = oIntersectionResult.XYZPoint;
                                                                    oXYZ.Add(hit);
                                                                    oFaces.Add(oFace);
                                                                    pointAndElementList.Add(new PointAndElement(hit, oElement, oFace));
                                                                }
                                                            }
                                                    }
}
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            t = null;

                            // Symbol geometry sits in the family's own coordinates. t receives the
                            // instance transform by ref, so the curve can be moved in with
                            // t.Inverse and the hits moved back out with t.
                            GeometryElement gElement = Geometry.GeometryObjectUtils.GetSymbolGeometryElementFromGeometryInstance(oInstanceGeoObjA, ref t);
                            // An unbound curve is rebuilt as an unbound line through its point at
                            // raw parameter 0. Its direction is mapped with OfVector, which
                            // applies rotation but not translation.
                            Curve localCurve = null;

                            // Bound curves are transformed whole, so arcs and splines keep their
                            // shape in symbol space.
                            if (oCurve.IsBound)
                                localCurve = oCurve.CreateTransformed(t.Inverse);
                            else
                                localCurve = Geometry.LineUtils.NewLineUnbound(t.Inverse.OfPoint(oCurve.Evaluate(0, false)), t.Inverse.OfVector((oCurve as Line).Direction));

                            if (gElement != null)
                            {
                                foreach (GeometryObject oInstanceGeoObjA2 in gElement)
                                {
                                    if (oInstanceGeoObjA2 is Solid)
                                    {
                                        Solid oSolid = (Solid)oInstanceGeoObjA2;

                                        if (oSolid != null && oSolid.Faces != null)
                                        {
                                            FaceArrayIterator oFaceArrayIterator = oSolid.Faces.ForwardIterator();
                                            while (oFaceArrayIterator.MoveNext())
                                            {
                                                if (oFaceArrayIterator.Current is Face)
                                                {
                                                    Face oFace = (Face)oFaceArrayIterator.Current;
                                                    IntersectionResultArray results = null;
                                                    if (oFace.Intersect(localCurve, out results) == SetComparisonResult.Overlap)
                                                    {
                                                        System.Collections.IEnumerator oEnumer = results.GetEnumerator();
                                                        while (oEnumer.MoveNext())
                                                            if (oEnumer.Current is IntersectionResult)
                                                            {
                                                                IntersectionResult oIntersectionResult = (IntersectionResult)oEnumer.Current;
                                                                if (oIntersectionResult.XYZPoint != null)
                                                                {
                                                                    XYZ hit = oIntersectionResult.XYZPoint;
                                                                    // Hits come back in symbol coordinates and are
                                                                    // mapped to model coordinates with t. For example,
                                                                    // if t translates by (10,0,0), a symbol hit at
                                                                    // (1,2,0) is stored as (11,2,0). oFaces and the
                                                                    // record's face stay the symbol faces, so
                                                                    // AdditionalDataNormal is a symbol-space normal.
                                                                    oXYZ.Add(t.OfPoint(hit));
                                                                    oFaces.Add(oFace);
                                                                    pointAndElementList.Add(new PointAndElement(t.OfPoint(hit), oElement, oFace));
                                                                }
                                                            }
                                                    }
                                                }
                                            }
                                        }
                                    }
}
                            }
                        }
                    }
                }              
            }

            return oXYZ;
        }

        /// <summary>
        /// Wraps each point in a record with no element. A null or empty input returns null rather
        /// than an empty list, and so does any exception.
        /// </summary>
        public static List<PointAndElement> ConvertToList(List<XYZ> points)
        {
            try
            {
                if (!CollectionUtils.IsNullOrEmptyIList(points))
                {
                    List<PointAndElement> pointsAndElement = new List<PointAndElement>();
                    points.ForEach(p => { pointsAndElement.Add(new PointAndElement(p, null)); });
                    return pointsAndElement;
                }
            }
            catch { }
            return null;
        }
    }

    /// <summary>
    /// Orders records by comparing only their Point values, using an XYZ_ByDirectionComparer built
    /// from direction.
    /// </summary>
    public class PointAndElementByDirectionComparer : IComparer<PointAndElement>
    {
        Geometry.Comparers.XYZ_ByDirectionComparer _xyzComparer;
        public PointAndElementByDirectionComparer(XYZ direction, Document doc = null)
        {
            _xyzComparer = new Geometry.Comparers.XYZ_ByDirectionComparer(direction);
        }

        /// <summary>
        /// Any exception, such as one from a null record, makes the pair compare as equal (0). This
        /// keeps List.Sort from failing, but leaves such entries in unspecified positions.
        /// </summary>
        public int Compare(PointAndElement x, PointAndElement y)
        {
            try
            {
                return _xyzComparer.Compare(x.Point, y.Point);
            }
            catch { }
            return 0;
        }
    }
}
