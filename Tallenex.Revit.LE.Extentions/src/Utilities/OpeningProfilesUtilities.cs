/*
 * Collects the inner edge loops (holes) of a wall's exterior side face as Outline boxes, and in
 * two variants also the curves of each loop. Each public method opens a SubTransaction and strips
 * the wall type's sweeps and reveals. All except GetAllWallOpeningsOutlinesAndEdges also delete
 * the wall's inserts. Each then regenerates, reads the edge loops of the first exterior face, and
 * rolls its edits back before returning. GetOpeningsEdgeArrays drops the first loop and GetOutline
 * boxes each remaining one. The caller needs an open transaction, and failures end in a possibly
 * empty list rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using Tallenex.Revit.LE.Extentions.Common;
using static Tallenex.Revit.LE.Extentions.Common.MyGeometry;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public static class OpeningProfilesUtilities
    {

        /// <summary>
        /// Boxes one edge loop. An outline with both corners at the origin marks "not yet started":
        /// the first edge replaces it with a box spanning that edge's two end points, and later
        /// edges only grow it. Any exception stops the loop, and the box built so far is returned.
        /// </summary>
        private static Outline GetOutline(EdgeArray ea)
        {
            var outline = new Outline(XYZ.Zero, XYZ.Zero);
            try
            {
                foreach (Edge currentEdge in ea)
                {
                    var currentCurve = currentEdge.AsCurve();

                    if (outline.MaximumPoint.IsAlmostEqualTo(XYZ.Zero) && outline.MinimumPoint.IsAlmostEqualTo(XYZ.Zero))
                    {
                        var a = GetEndPoint(currentCurve, 0);
                        var b = GetEndPoint(currentCurve, 1);

                        // The Outline constructor takes these points as minimum and maximum
                        // corners, so they pass through FixBBoxMinMax first.
                        BoundingBoxUtilities.FixBBoxMinMax(ref a, ref b);

                        outline = new Outline(a, b);
                    }
                    else
                    {
                        outline.AddPoint(GetEndPoint(currentCurve, 0));
                        outline.AddPoint(GetEndPoint(currentCurve, 1));
                    }

                    // End points alone can miss the bulge of a curved edge. For an arc, the point
                    // halfway along its normalized parameter range is added; for an ellipse, every
                    // tessellation point is added. For example, a half-circle from (0,0,0) to
                    // (2,0,0) through (1,1,0) lifts the box's top to y = 1. Other curve types add
                    // nothing beyond their end points.
                    if (currentCurve.IsCyclic)
                    {
                        if (currentCurve is Autodesk.Revit.DB.Arc)
                        {
                            var currentArc = currentCurve as Autodesk.Revit.DB.Arc;

                            if (currentArc != null)
                            {
                                outline.AddPoint(currentArc.Evaluate(0.5, true));
                            }
                        }
                        else if (currentCurve is Autodesk.Revit.DB.Ellipse)
                        {
                            var pts = currentCurve.Tessellate();

                            foreach (var item in pts)
                            {
                                outline.AddPoint(item);
                            }
                        }
                    }

                }
            }
            catch { }
            return outline;
        }

        /// <summary>
        /// Returns the boxes of the inner loops left on the exterior face after the wall's inserts
        /// are deleted and its sweeps and reveals removed. All of these edits are undone before
        /// returning.
        /// </summary>
        public static List<Outline> GetWallOpeningsOutlines(Wall wall)
        {
            var eaa = new List<EdgeArray>();
            var outlines = new List<Outline>();

            try
            {

                // With all four flags true, FindInserts also returns rectangular openings,
                // shadows, embedded walls and shared embedded inserts.
                var openingIds = wall.FindInserts(true, true, true, true);
                CurveArray curveArray = new CurveArray();

                // The deletions and the type edit below happen inside this SubTransaction and are
                // rolled back afterwards. If Start throws, for example with no open transaction,
                // the outer catch returns the empty list.
                SubTransaction todo = new SubTransaction(wall.Document);

                todo.Start();

                try
                {
                    // Deleting the inserts removes the holes they cut, so the face keeps only the
                    // loops that come from something else.
                    foreach (var item in openingIds)
                    {
                        Element ele = ElementInfoCS.GetElement(wall.Document, item);
                        ElementInfoCS.DeleteElement(ele);
                    }

                    try
                    {
                        // Sweeps and reveals add their own edges to the wall's faces, so they are
                        // cleared on the type and the structure is written back. The change
                        // applies to the wall type and so affects every wall of that type until
                        // the rollback. A type without a compound structure throws here, and this
                        // step is then skipped.
                        var cs = wall.WallType.GetCompoundStructure();
                        cs.ClearWallSweeps(WallSweepType.Sweep);
                        cs.ClearWallSweeps(WallSweepType.Reveal);
                        wall.WallType.SetCompoundStructure(cs);

                    }
                    catch { }

                    // Regeneration pushes the deletions and the type change into the wall's
                    // geometry before that geometry is read.
                    wall.Document.Regenerate();

                    // The wall is fetched again by id, and its exterior side faces are taken. Only
                    // the first reference is used; an empty result throws into the inner catch.
                    Element cWall = ElementInfoCS.GetElement(wall.Document, wall.Id);

                    var wallFaces = HostObjectUtils.GetSideFaces((cWall as Wall), ShellLayerType.Exterior);

                    // Only planar and cylindrical faces are handled; any other face type yields no
                    // outlines.
                    var geo = wall.GetGeometryObjectFromReference(wallFaces[0]);

                    if (geo is PlanarFace)
                    {
                        PlanarFace pf = geo as PlanarFace;

                        if (pf.EdgeLoops != null && !pf.EdgeLoops.IsEmpty)
                        {
                            // Each loop after the first is boxed, and empty boxes are left out.
                            eaa = GetOpeningsEdgeArrays(pf.EdgeLoops);

                            foreach (var ea in eaa)
                            {
                                var o = GetOutline(ea);
                                if (o != null && !o.IsEmpty)
                                {
                                    outlines.Add(o);

                                }
                            }
                        }
                    }
                    else if (geo is CylindricalFace)
                    {
                        CylindricalFace cf = geo as CylindricalFace;

                        if (cf.EdgeLoops != null && !cf.EdgeLoops.IsEmpty)
                        {
                            eaa = GetOpeningsEdgeArrays(cf.EdgeLoops);

                            foreach (var ea in eaa)
                            {

                                var o = GetOutline(ea);
                                if (o != null && !o.IsEmpty)
                                {
                                    outlines.Add(o);

                                }


                            }
                        }

                    }

                    // Rolling back restores the inserts and the wall type. The regeneration after
                    // it brings the geometry back in line with the restored model.
                    if (todo.GetStatus() == TransactionStatus.Started)
                    {
                        todo.RollBack();
                    }

                    wall.Document.Regenerate();
                }
                catch (Exception)
                {
                    // On any failure the edits are undone the same way, and any outlines already
                    // collected are still returned.
                    todo.RollBack();
                    wall.Document.Regenerate();
                }
            }
            catch
            {

            }

            return outlines;
        }

        /// <summary>
        /// Follows the same steps as GetWallOpeningsOutlines, but pairs each box with the curves of
        /// the loop it came from.
        /// </summary>
        public static List<Tuple<Outline, CurveArray>> GetWallOpeningsOutlinesAndEdges(Wall wall)
        {
            var eaa = new List<EdgeArray>();
            var outlines = new List<Tuple<Outline, CurveArray>>();


            try
            {

                var openingIds = wall.FindInserts(true, true, true, true);
                CurveArray curveArray = new CurveArray();

                SubTransaction todo = new SubTransaction(wall.Document);

                todo.Start();

                try
                {
                    foreach (var item in openingIds)
                    {
                        Element ele = ElementInfoCS.GetElement(wall.Document, item);
                        ElementInfoCS.DeleteElement(ele);
                    }

                    try
                    {
                        var cs = wall.WallType.GetCompoundStructure();
                        cs.ClearWallSweeps(WallSweepType.Sweep);
                        cs.ClearWallSweeps(WallSweepType.Reveal);
                        wall.WallType.SetCompoundStructure(cs);

                    }
                    catch { }

                    wall.Document.Regenerate();

                    Element cWall = ElementInfoCS.GetElement(wall.Document, wall.Id);

                    var wallFaces = HostObjectUtils.GetSideFaces((cWall as Wall), ShellLayerType.Exterior);

                    var geo = wall.GetGeometryObjectFromReference(wallFaces[0]);

                    if (geo is PlanarFace)
                    {
                        PlanarFace pf = geo as PlanarFace;

                        if (pf.EdgeLoops != null && !pf.EdgeLoops.IsEmpty)
                        {
                            eaa = GetOpeningsEdgeArrays(pf.EdgeLoops);

                            foreach (var ea in eaa)
                            {
                                var o = GetOutline(ea);
                                if (o != null && !o.IsEmpty)
                                {

                                    // The curves are read from the loop's edges before the
                                    // rollback, in the order the edge array gives them.
                                    var curvesArray = new CurveArray();

                                    foreach (Edge item in ea)
                                    {
                                        curvesArray.Append(item.AsCurve());
                                    }

                                    outlines.Add(new Tuple<Outline, CurveArray>(o, curvesArray));

                                }
                            }
                        }
                    }
                    else if (geo is CylindricalFace)
                    {
                        CylindricalFace cf = geo as CylindricalFace;

                        if (cf.EdgeLoops != null && !cf.EdgeLoops.IsEmpty)
                        {
                            eaa = GetOpeningsEdgeArrays(cf.EdgeLoops);

                            foreach (var ea in eaa)
                            {

                                var o = GetOutline(ea);
                                if (o != null && !o.IsEmpty)
                                {

                                    var curvesArray = new CurveArray();

                                    foreach (Edge item in ea)
                                    {
                                        curvesArray.Append(item.AsCurve());
                                    }

                                    outlines.Add(new Tuple<Outline, CurveArray>(o, curvesArray));

                                }


                            }
                        }

                    }

                    if (todo.GetStatus() == TransactionStatus.Started)
                    {
                        todo.RollBack();
                    }
                    wall.Document.Regenerate();
                }
                catch (Exception)
                {
                    todo.RollBack();
                    wall.Document.Regenerate();
                }
            }
            catch
            {

            }


            return outlines;


        }

        /// <summary>
        /// Same as GetWallOpeningsOutlinesAndEdges, except that the inserts are not deleted, so the
        /// holes they cut in the exterior face are returned too. Only sweeps and reveals are
        /// removed.
        /// </summary>
        public static List<Tuple<Outline, CurveArray>> GetAllWallOpeningsOutlinesAndEdges(Wall wall)
        {
            var eaa = new List<EdgeArray>();
            var outlines = new List<Tuple<Outline, CurveArray>>();


            try
            {

                var openingIds = wall.FindInserts(true, true, true, true);
                CurveArray curveArray = new CurveArray();

                SubTransaction todo = new SubTransaction(wall.Document);

                todo.Start();
                try
                {
                    // Sweeps and reveals are still cleared so that their edges do not add loops to
                    // the face.
                    try
                    {
                        var cs = wall.WallType.GetCompoundStructure();
                        cs.ClearWallSweeps(WallSweepType.Sweep);
                        cs.ClearWallSweeps(WallSweepType.Reveal);
                        wall.WallType.SetCompoundStructure(cs);

                    }
                    catch { }

                    wall.Document.Regenerate();

                    Element cWall = ElementInfoCS.GetElement(wall.Document, wall.Id);

                    var wallFaces = HostObjectUtils.GetSideFaces((cWall as Wall), ShellLayerType.Exterior);

                    var geo = wall.GetGeometryObjectFromReference(wallFaces[0]);

                    if (geo is PlanarFace)
                    {
                        PlanarFace pf = geo as PlanarFace;

                        if (pf.EdgeLoops != null && !pf.EdgeLoops.IsEmpty)
                        {
                            eaa = GetOpeningsEdgeArrays(pf.EdgeLoops);

                            foreach (var ea in eaa)
                            {
                                var o = GetOutline(ea);
                                if (o != null && !o.IsEmpty)
                                {

                                    var curvesArray = new CurveArray();

                                    foreach (Edge item in ea)
                                    {
                                        curvesArray.Append(item.AsCurve());
                                    }

                                    outlines.Add(new Tuple<Outline, CurveArray>(o, curvesArray));

                                }
                            }
                        }
                    }
                    else if (geo is CylindricalFace)
                    {
                        CylindricalFace cf = geo as CylindricalFace;

                        if (cf.EdgeLoops != null && !cf.EdgeLoops.IsEmpty)
                        {
                            eaa = GetOpeningsEdgeArrays(cf.EdgeLoops);

                            foreach (var ea in eaa)
                            {

                                var o = GetOutline(ea);
                                if (o != null && !o.IsEmpty)
                                {

                                    var curvesArray = new CurveArray();

                                    foreach (Edge item in ea)
                                    {
                                        curvesArray.Append(item.AsCurve());
                                    }

                                    outlines.Add(new Tuple<Outline, CurveArray>(o, curvesArray));

                                }


                            }
                        }

                    }

                    if (todo.GetStatus() == TransactionStatus.Started)
                    {
                        todo.RollBack();
                    }
                    wall.Document.Regenerate();
                }
                catch (Exception)
                {
                    todo.RollBack();
                    wall.Document.Regenerate();
                }
            }
            catch
            {

            }


            return outlines;


        }

        /// <summary>
        /// Returns every loop except the one at index 0, which is skipped as the face's outer
        /// boundary. For three loops it returns the loops at indexes 1 and 2. For a single loop,
        /// none, or a null argument it returns an empty list.
        /// </summary>
        private static List<EdgeArray> GetOpeningsEdgeArrays(EdgeArrayArray eaa)
        {
            var eaList = new List<EdgeArray>();

            try
            {
                if (eaa != null && eaa.Size > 1)
                {
                    for (int i = 1; i < eaa.Size; i++)
                    {
                        eaList.Add(eaa[i]);
                    }
                }
            }
            catch { }


            return eaList;

        }

    
    }
}
