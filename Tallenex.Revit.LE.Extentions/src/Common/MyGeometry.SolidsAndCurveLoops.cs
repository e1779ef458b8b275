/*
 * Pulls solids, faces and edge geometry out of Revit elements and turns face boundaries into
 * straight-segment polylines and CurveLoops. The loop builders for faces tessellate edges into
 * segments and chain them by matching endpoints within 0.001, flipping a segment whose far end
 * meets the chain. When neither end matches, they close the current loop and start a new one. The
 * line-list variant can also walk the list backward to extend a chain that breaks at its second
 * line. Other helpers offset tessellated curves, pick the largest-area loop, sum face areas, draw
 * model lines, rotate a family instance and collect curve intersections. Several helpers log
 * exceptions and return null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using Tallenex.Revit.LE.Extentions.Utilities;
using Line = Autodesk.Revit.DB.Line;
using Forms = System.Windows.Forms;


namespace Tallenex.Revit.LE.Extentions.Common
{
    public partial class MyGeometry
    {
       


        /// <summary>
        /// Collects the top-level solids plus the solids found one level inside each
        /// GeometryInstance. Solids are added without any volume or face check, so empty solids can
        /// appear. An element with no geometry yields an empty list.
        /// </summary>
        public static List<Solid> GetSolids(Element oElement)
        {
            List<Solid> liSolid = new List<Solid>();

            // ComputeReferences makes the returned faces and edges carry references, and Fine
            // detail requests the most detailed representation.
            Options oOptions = oElement.Document.Application.Create.NewGeometryOptions();
            oOptions.ComputeReferences = true;
            oOptions.DetailLevel = ViewDetailLevel.Fine;

            GeometryElement oGeometryElement = oElement.get_Geometry(oOptions);
            if (oGeometryElement != null && oGeometryElement != null)
            {
                foreach (GeometryObject oGeometryObject in oGeometryElement)
                {
                    if (oGeometryObject!=null && oGeometryObject is Solid)
                    {
                        liSolid.Add(oGeometryObject as Solid);
                    }
                    if (oGeometryObject != null && oGeometryObject is GeometryInstance)
                    {
                        GeometryInstance gi = oGeometryObject as GeometryInstance;
                        // GetInstanceGeometry gives the instance's geometry already placed in
                        // model coordinates, so these solids share a coordinate space with the
                        // top-level ones. Instances nested inside this geometry are not expanded.
                        GeometryElement oGeometryElementInstances = gi.GetInstanceGeometry();

                        if (oGeometryElementInstances != null)
                        {
                            foreach (GeometryObject oGeome in oGeometryElementInstances)
                            {
                                if (oGeome != null && oGeome is Solid)
                                {
                                    Solid so = oGeome as Solid;
                                    if (so != null)
                                    {
                                        liSolid.Add(so);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return liSolid;
        }

        //Полигоны
        public static List<ModelLine> DrawSolid(Document oDocument, Solid solid)
        {
            // Concatenates the model lines that DrawFaceEadges creates for every face. Any
            // exception is logged and null is returned, so callers get null rather than a partial
            // list.
            try
            {
                List<ModelLine> liModelLine = new List<ModelLine>();
                foreach (Face geomFace in solid.Faces)
                {
                    List<ModelLine> liModelLineFace = DrawFaceEadges(oDocument, geomFace, false, 1);
                    foreach (ModelLine modelLine in liModelLineFace)
                    {
                        liModelLine.Add(modelLine);
                    }


                }
                return liModelLine;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DrawSolid(Document oDocument, Solid solid)  ", ex);

            }
            return null;
        }

        /// <summary>
        /// Wraps the single list in an outer list, runs the nested overload and unwraps its only
        /// result.
        /// </summary>
        public static List<Curve> MoveCurvesTessellated(Autodesk.Revit.ApplicationServices.Application app, List<Curve> curveList, XYZ vector, double distance)
        {
            List<List<Curve>> liCurveMove = new List<List<Curve>>();

            liCurveMove.Add(curveList);

            List<List<Curve>> liMove = MoveCurvesTessellated(app, liCurveMove, vector, distance);

            return liMove[0];
        }

        /// <summary>
        /// Replaces every curve with straight segments between consecutive tessellation points,
        /// each shifted by vector * distance, so arcs come back as polylines. With vector (0,0,1),
        /// distance 2 and points (0,0,0),(1,0,0), the result is a line from (0,0,2) to (1,0,2). The
        /// output keeps one inner list per input list.
        /// </summary>
        public static List<List<Curve>> MoveCurvesTessellated(Autodesk.Revit.ApplicationServices.Application app, List<List<Curve>> curveList, XYZ vector, double distance)
        {
            List<List<Curve>> liListCurveNew = new List<List<Curve>>();

            foreach (List<Curve> curves in curveList)
            {
                List<Curve> liCurveNew = new List<Curve>();
                foreach (Curve curve in curves)
                {
                    IList<XYZ> tessellatedCurvePoints = curve.Tessellate();

                    // N tessellation points give N-1 segments. Each segment runs from point j to
                    // point j+1; ptPrevious holds the later point.
                    for (int j = 0; j < tessellatedCurvePoints.Count - 1; j++)
                    {
                        XYZ pt = tessellatedCurvePoints[j] + (vector * distance);
                        XYZ ptPrevious = tessellatedCurvePoints[j + 1] + (vector * distance);
                        Line lineBound = NewLineBound(app.Create, pt, ptPrevious);

                        liCurveNew.Add(lineBound);
                    }
                }

                liListCurveNew.Add(liCurveNew);
            }

            return liListCurveNew;
        }


        /// <summary>
        /// Builds one CurveLoop per curve list and keeps the one with the largest area from
        /// ExporterIFCUtils.ComputeAreaOfCurveLoops, wrapped in a one-element list. Curves must
        /// already be ordered end to start for Append. With equal areas the first list wins because
        /// the test is strict. An empty input returns null.
        /// </summary>
        public static List<CurveLoop> GetCurveLoopListMax(List<List<Curve>> curveList)
        {

            // Starting at double.MinValue lets the first loop win even when its area is zero.
            double dblMax = double.MinValue;
            List<CurveLoop> resluts = null;

            foreach (List<Curve> curves in curveList)
            {
                CurveLoop cl = new CurveLoop();

                foreach (Curve c in curves)
                {
                    cl.Append(c);
                }
                var liCl = new List<CurveLoop>();
                liCl.Add(cl);

                var dbl = ExporterIFCUtils.ComputeAreaOfCurveLoops(liCl);

                if (dbl > dblMax)
                {
                    resluts = liCl;
                    dblMax = dbl;
                }

            }


            return resluts;

        }


        //Полигон

        public static List<Face> GetFacesAll(Solid solid)
        {
            // Returns the solid's faces in iterator order, or an empty list when Faces is null.
            List<Face> liFace = new List<Face>();

            if (solid.Faces != null)
            {
                FaceArrayIterator faIt = solid.Faces.ForwardIterator();
                while (faIt.MoveNext())
                {
                    if (faIt.Current is Face)
                    {
                        Face face = (Face)faIt.Current;
                        liFace.Add(face);
                    }
                }
            }
            return liFace;
        }

        //Полигон
        public static List<CurveLoop> GetCurveLoopList(Document doc, Face face)
        {
            // Tessellates every edge loop of the face into one running sequence of segments, with
            // xyzLast holding the open end of the current chain. A segment whose start meets
            // xyzLast is kept as is. A segment whose end meets it is flipped. A segment touching
            // neither closes the current chain as a CurveLoop, and the next chain starts from that
            // segment. Edge-loop boundaries are not used directly: an inner loop is separated only
            // when its first segment fails to touch the outer loop's end.
            List<CurveLoop> liCurveLoop = new List<CurveLoop>();

            List<Curve> liCurve = new List<Curve>();

            Autodesk.Revit.Creation.Application app = doc.Application.Create;
            XYZ xyzLast = null;
            foreach (EdgeArray edgeData in face.EdgeLoops)
            {
                foreach (Edge edge in edgeData)
                {
                    var tessellatedEdgePoints = edge.Tessellate().ToList();
                    for (int i = 0; i < tessellatedEdgePoints.Count - 1; i++)
                    {
                        XYZ xyzP1 = null;
                        XYZ xyzP2 = null;
                        // A new chain accepts its first segment unchanged, so the retry after
                        // closing a loop always succeeds.
                        if (xyzLast == null)
                        {
                            xyzP1 = GetXyzClone(tessellatedEdgePoints[i]);
                            xyzP2 = GetXyzClone(tessellatedEdgePoints[i + 1]);

                            xyzLast = GetXyzClone(tessellatedEdgePoints[i + 1]);
                        }
                        else if (xyzLast.DistanceTo(tessellatedEdgePoints[i]) < 0.001)
                        {
                            // The segment's start meets the chain end within 0.001 internal units,
                            // so its direction is kept.
                            xyzP1 = GetXyzClone(tessellatedEdgePoints[i]);
                            xyzP2 = GetXyzClone(tessellatedEdgePoints[i + 1]);

                            xyzLast = GetXyzClone(tessellatedEdgePoints[i + 1]);

                        }
                        else if (xyzLast.DistanceTo(tessellatedEdgePoints[i + 1]) < 0.001)
                        {
                            // Only the segment's end meets the chain, so it is added reversed and
                            // its start becomes the new chain end.
                            xyzP1 = GetXyzClone(tessellatedEdgePoints[i + 1]);
                            xyzP2 = GetXyzClone(tessellatedEdgePoints[i]);

                            xyzLast = GetXyzClone(tessellatedEdgePoints[i]);

                        }
                        else
                        {
                            // Neither end matches, so the chain so far becomes a loop.
                            CurveLoop newCurveLoop = CurveLoop.Create(liCurve);
                            liCurveLoop.Add(newCurveLoop);

                            xyzLast = null;
                            liCurve = new List<Curve>();

                            // Together with the continue, this runs the same index again with
                            // xyzLast null, so this segment starts the next chain instead of being
                            // skipped.
                            i--;
                            continue;
                        }
                        Line lineBound = NewLineBound(app, xyzP1, xyzP2);
                        liCurve.Add(lineBound);
                    }
                }

            }

            // Closes whatever chain remains after the last edge.
            CurveLoop cl = CurveLoop.Create(liCurve);
            liCurveLoop.Add(cl);




            return liCurveLoop;
        }


        /// <summary>
        /// Runs the full pipeline and discards the tessellated lines.
        /// </summary>
        public static List<CurveLoop> GetCurveLoopListWithReverse(Document doc, Face face)
        {
            List<Line> linesTeselated = new List<Line>();
            return GetCurveLoopListWithReverse(doc, face, ref linesTeselated);
        }

        /// <summary>
        /// Tessellates the face's edges into lines, hands them back through lines, then builds the
        /// loops from that same list.
        /// </summary>
        public static List<CurveLoop> GetCurveLoopListWithReverse(Document doc, Face face, ref List<Line> lines)
        {
            List<Line> linesTeselated = GetLinesTessellated(doc.Application, face);
            lines = linesTeselated;
            return GetCurveLoopListWithReverse(doc, linesTeselated, ref lines);
        }
        /// <summary>
        /// Chains the lines in list order like the face overload, with one addition: a chain that
        /// breaks on its second line is continued by a backward pass from the end of the list. For
        /// example, take lines [A-B, C-D, C-A, B-C]. A-B starts the chain. C-D fails, so the scan
        /// jumps to index 3, and B-C and C-A join. C-D fails again, closing [A-B,B-C,C-A]. The scan
        /// then restarts at index 1 with iCount 2, and C-D becomes the final loop.
        /// </summary>
        public static List<CurveLoop> GetCurveLoopListWithReverse(Document doc,  List<Line> linesTesselated,ref List<Line> lines)
        {

            List<CurveLoop> liCurveLoop = new List<CurveLoop>();

            List<Curve> liCurve = new List<Curve>();

            Autodesk.Revit.Creation.Application app = doc.Application.Create;
            XYZ xyzLast = null;
            int iStart = 0;
            int iStep = 1;
            int iCount = linesTesselated.Count;
            bool bReversed = false;
            int iReverseCounter = -1;

            // When the second line of a chain fails to connect, the scan restarts at the last line
            // and walks the list backward to extend the chain from its other side. A reversed pass
            // that reaches the first line of its loop ends the scan.
            for (int iLine = iStart; iLine < iCount; iLine= iLine+iStep)
            {

                if (bReversed)
                {
                    if(iLine==iStart-1)
                        break;
                }

                bool bRestartLine = true;
                while (bRestartLine)
                {
                    bRestartLine = false;

                    // Counts line visits in the current chain. It is 0 on the chain's first line
                    // and 1 on its second, which is the only point where the backward pass can
                    // start.
                    iReverseCounter = iReverseCounter + 1;

                    // Each input is a Line, so tessellation gives two points and the inner loop
                    // normally runs once per line.
                    Line line = linesTesselated[iLine];
                    var tessellatedEdgePoints = line.Tessellate().ToList();

                    for (int i = 0; i < tessellatedEdgePoints.Count - 1; i++)
                    {
                        XYZ xyzP1 = null;
                        XYZ xyzP2 = null;
                        if (xyzLast == null)
                        {
                            xyzP1 = GetXyzClone(tessellatedEdgePoints[i]);
                            xyzP2 = GetXyzClone(tessellatedEdgePoints[i + 1]);

                            xyzLast = GetXyzClone(tessellatedEdgePoints[i + 1]);
                        }
                        else if (xyzLast.DistanceTo(tessellatedEdgePoints[i]) < 0.001)
                        {
                            xyzP1 = GetXyzClone(tessellatedEdgePoints[i]);
                            xyzP2 = GetXyzClone(tessellatedEdgePoints[i + 1]);

                            xyzLast = GetXyzClone(tessellatedEdgePoints[i + 1]);

                        }
                        else if (xyzLast.DistanceTo(tessellatedEdgePoints[i + 1]) < 0.001)
                        {
                            xyzP1 = GetXyzClone(tessellatedEdgePoints[i + 1]);
                            xyzP2 = GetXyzClone(tessellatedEdgePoints[i]);

                            xyzLast = GetXyzClone(tessellatedEdgePoints[i]);

                        }
                        else
                        {
                            // The backward pass starts only from a forward scan. A break during
                            // the backward pass closes the loop below instead.
                            if (!bReversed && iReverseCounter==1)
                            {
                                bReversed = true;
                                // The counter is stepped back because the while loop increments it
                                // again, so the first backward line is also counted as 1.
                                iReverseCounter = iReverseCounter - 1;
                                iStep = -1;
                                iStart = iLine;
                                // The outer for loop's decrement is skipped here because
                                // bRestartLine reruns the while loop at this index before the step
                                // applies.
                                iLine = iCount - 1;
                                bRestartLine = true;
                                break;
                            }

                            CurveLoop newCurveLoop = CurveLoop.Create(liCurve);
                            liCurveLoop.Add(newCurveLoop);

                            // Closing a loop returns the scan to forward order. After a reversed
                            // pass it resumes at the line where the forward pass stopped and ends
                            // at the line that broke the reversed pass.
                            iStep = 1;


                            xyzLast = null;
                            liCurve = new List<Curve>();
                            if (bReversed)
                            {
                                bReversed = false;
                                iReverseCounter = -1;
                                // Lines after this index were already used by the backward pass.
                                // In the example above, the backward pass broke at index 1, so
                                // iCount becomes 2 and the resumed forward scan covers only index
                                // 1.
                                iCount = iLine + 1;
                                iLine = iStart;
                                bRestartLine = true;
                                break;
                            }
                            // The failing line is reprocessed as the first line of the new chain,
                            // and its visit is already counted, so the next line counts as 1.
                            iReverseCounter = 0;

                            i--;
                            continue;
                        }

                        Line lineBound = NewLineBound(app, xyzP1, xyzP2);
                        liCurve.Add(lineBound);
                    }
                }
            }

            // Adds the chain still open when the scan ends, including after the early break in a
            // backward pass.
            CurveLoop cl = CurveLoop.Create(liCurve);
            liCurveLoop.Add(cl);


            return liCurveLoop;
        }

        /// <summary>
        /// Returns a new XYZ with the same coordinates, so stored points do not share the
        /// tessellation's instances.
        /// </summary>
        static private XYZ GetXyzClone(XYZ xYZ)
        {
            return new XYZ(xYZ.X, xYZ.Y, xYZ.Z);
        }

        //Полигон

        public static List<ModelLine> DrawPlane(Document oDocument, Plane plane, XYZ origin = null, XYZ normal = null)
        {
            // Draws one model line of length equal to the normal's magnitude (1 for a unit normal)
            // from the origin along the normal. The optional arguments override the plane's
            // values. Origin (0,0,0) with normal (0,0,1) gives a line to (0,0,1). The returned
            // list holds that single line.
            List<ModelLine> liFaceMesh = new List<ModelLine>();


            XYZ xyzOrigin = plane.Origin;
            XYZ xyzNormal = plane.Normal;

            if (origin != null)
            {
                xyzOrigin = origin;
            }

            if (normal != null)
            {
                xyzNormal = normal;
            }

            XYZ xyzEnd = xyzOrigin + xyzNormal * 1;

            ModelLine modelLine = DrawLine(oDocument, xyzOrigin, xyzEnd);
            liFaceMesh.Add(modelLine);

            return liFaceMesh;

        }

        /// <summary>
        /// Flattens every edge loop into one CurveArray of tessellated segments in edge order.
        /// Nothing is reordered or flipped, and loops are not separated.
        /// </summary>
        public static CurveArray GetCurveArray(Document doc, Face face)
        {
            Autodesk.Revit.Creation.Application app = doc.Application.Create;

            CurveArray cc = app.NewCurveArray();

            foreach (EdgeArray edgeData in face.EdgeLoops)
            {
                foreach (Edge edge in edgeData)
                {
                    var tessellatedEdgePoints = edge.Tessellate().ToList();
                    for (int i = 0; i < tessellatedEdgePoints.Count - 1; i++)
                    {
                        XYZ xyzP1 = null;
                        XYZ xyzP2 = null;

                        xyzP1 = GetXyzClone(tessellatedEdgePoints[i]);
                        xyzP2 = GetXyzClone(tessellatedEdgePoints[i + 1]);

                        GetXyzClone(tessellatedEdgePoints[i+1]);

                        Line lineBound = NewLineBound(app, xyzP1, xyzP2);
                        cc.Append(lineBound);
                    }
                }

            }
            return cc;
            
        }

        /// <summary>
        /// Takes two endpoints per curve, so corners shared by adjacent curves appear twice. Three
        /// connected lines give six points.
        /// </summary>
        public static List<XYZ> GetPointsAll(CurveArray curveArray)
        {
            List<XYZ> liXYZPoint = new List<XYZ>();

            foreach (Curve curve in curveArray)
            {
                liXYZPoint.Add(GetEndPoint(curve, 0));
                liXYZPoint.Add(GetEndPoint(curve, 1));

            }
            return liXYZPoint;
        }



        //Полигон
        public static Plane GetPlane(CurveLoop curveLoop)
        {



            // CurveLoop.GetPlane throws for a non-planar loop. That case is logged and returns
            // null.
            try
            {
                return curveLoop.GetPlane();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetPlane(CurveLoop curveLoop)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Tessellates edges the same way as GetCurveArray but returns a list. The lines keep the
        /// tessellation's direction and are not chained or flipped.
        /// </summary>
        public static List<Line> GetLinesTessellated(Autodesk.Revit.ApplicationServices.Application application, Face face)
        {
            List<Line> liLine = new List<Line>();
            Autodesk.Revit.Creation.Application app = application.Create;

            foreach (EdgeArray edgeData in face.EdgeLoops)
            {
                foreach (Edge edge in edgeData)
                {
                    var tessellatedEdgePoints = edge.Tessellate().ToList();
                    for (int i = 0; i < tessellatedEdgePoints.Count - 1; i++)
                    {
                        Line lineBound = NewLineBound(app, tessellatedEdgePoints[i], tessellatedEdgePoints[i + 1]);
                        liLine.Add(lineBound);
                    }
                }

            }
            return liLine;
        }

        /// <summary>
        /// Returns each edge's own curve without tessellation, with all edge loops in one flat
        /// list.
        /// </summary>
        public static List<Curve> GetLinesCurvesFromFace(Autodesk.Revit.ApplicationServices.Application application, Face face)
        {
            List<Curve> LiReturn = new List<Curve>();
            Autodesk.Revit.Creation.Application app = application.Create;

            foreach (EdgeArray edgeData in face.EdgeLoops)
            {
                foreach (Edge edge in edgeData)
                {
                    Curve curve = edge.AsCurve();
                    LiReturn.Add(curve);
                }

            }
            return LiReturn;
        }


        /// <summary>
        /// Sums face areas. A face whose Area throws is skipped, and an empty list gives 0.
        /// </summary>
        public static double GetFacesArea(List <Face> faces)
        {
            double dblArea = 0;
            

            foreach (Face face in faces)
            {
                try
                {
                    dblArea = dblArea + face.Area;
                }
                catch
                {
                }
            }
            return dblArea;

        }


        //Полигон
        public static List<CurveLoop> GetCurveLoopList(Autodesk.Revit.ApplicationServices.Application application, List<Curve> curveList)
        {
            // Each group returned by GetContinuosLines becomes one CurveLoop, in the order the
            // groups are returned.
            List<List<Curve>> liCurveConected = GetContinuosLines(application, curveList);

            List<CurveLoop> liCurveLoop = new List<CurveLoop>();

            foreach (List<Curve> curves in liCurveConected)
            {
                CurveLoop curveLoop = CurveLoop.Create(curves);
                liCurveLoop.Add(curveLoop);
            }

            return liCurveLoop;
        }

        /// <summary>
        /// Tessellates the curves into lines and passes them to ProceedLinesData for grouping.
        /// </summary>
        private static List<List<Curve>> GetContinuosLines(Autodesk.Revit.ApplicationServices.Application application, List<Curve> curveList)
        {
            List<Line> linesTeselated = GetLinesTessellated(application, curveList);

            ProceedLinesData procedureProp = new ProceedLinesData(application, linesTeselated);
            return procedureProp.GetLinesContinuos();
        }

        /// <summary>
        /// Each curve whose tessellation gives N points contributes N-1 lines, in curve order.
        /// </summary>
        public static List<Line> GetLinesTessellated(Autodesk.Revit.ApplicationServices.Application application, List<Curve> curveList)
        {
            List<Line> liLine = new List<Line>();
            Autodesk.Revit.Creation.Application app = application.Create;

            foreach (Curve curve in curveList)
            {
                var tessellatedEdgePoints = curve.Tessellate().ToList();
                for (int i = 0; i < tessellatedEdgePoints.Count - 1; i++)
                {
                    Line lineBound = NewLineBound(app, tessellatedEdgePoints[i], tessellatedEdgePoints[i + 1]);
                    liLine.Add(lineBound);
                }

            }
            return liLine;
        }

        /// <summary>
        /// Rotates the instance about its location point so that the angle from the curve's
        /// horizontal direction to HandOrientation becomes angle, in radians. With a target of pi/2
        /// and a current angle of pi/6, it turns by -pi/3 about the reversed normal.
        /// </summary>
        public static void RotateFamilyInstanceAlongLocationLineAndHandOrientation(ExternalCommandData commandData, Curve curve, 
            FamilyInstance familyInstance, double angle)
        {
            try
            {
                // create a line bound

                Line line = NewLineBound(commandData.Application.Application.Create, GetEndPoint(curve, 0), GetEndPoint(curve, 1));

                // The bound line built from the curve's endpoints is the reference for measuring
                // the current angle.
                if (line != null)
                {


                    XYZ xYZPointOrigin = GetLocationPointPoint(familyInstance);

                    Line lineHorisontal = GetHorizontalLineFromStartPoint(commandData, line);
                    XYZ vectorHorisontal = GetVectorOfCurve(lineHorisontal);
                    XYZ vectorHorisontalNorm = GetFamilyInstanceCrossProduct(familyInstance);
                    // The angle is measured on the plane whose normal comes from the instance's
                    // cross product, so angleX and the rotation axis use the same normal.
                    double angleX = vectorHorisontal.AngleOnPlaneTo(familyInstance.HandOrientation, vectorHorisontalNorm);
                    // The rotation is relative. A turn about the reversed normal lowers angleX by
                    // the turn, so current minus target is applied.
                    double angleRotate = angleX - angle;

                    try
                    {
                        // Turns under 0.001 radians are skipped, so an instance already at the
                        // target angle is left untouched.
                        if (Math.Abs(angleRotate) > 0.001)
                        {
                            // The axis passes through the instance's location point along the
                            // reversed normal, which turns the instance in place.
                            Line lineAxis = NewLineUnbound(commandData.Application.Application.Create, xYZPointOrigin, (vectorHorisontalNorm * -1));
                            ElementTransformUtilities.RotateElement(commandData.Application.ActiveUIDocument.Document, familyInstance.Id,
                              lineAxis, angleRotate, true);
                        }
                    }
                    catch
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" RotateFamilyInstanceAlongLocationLineAndHandOrientation  ", ex);
            }

        }

        /// <summary>
        /// Returns the first intersection point, or null when there is none or when
        /// GetIntersectPoints failed.
        /// </summary>
        public static XYZ GetIntersectPointFirst(Curve curve, Curve curve1)
        {

            try
            {
                List<XYZ> ixyz = GetIntersectPoints(curve, curve1);
                if (ixyz != null)
                {
                    return ixyz.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetIntersectPointFirst(Curve curve, Curve curve1)  ", ex);
            }
            return null;
        }


        /// <summary>
        /// Collects the XYZ point of every intersection result from Curve.Intersect, in result
        /// order. When Intersect gives no results the list is empty, and an exception is logged and
        /// returns null.
        /// </summary>
        public static List<XYZ> GetIntersectPoints(Curve curve, Curve curve1)
        {
            try
            {
                List<XYZ> ixyzPoint = new List<XYZ>();
                var intersects = curve.Intersect(curve1, out var intersectionResults);

                if (intersectionResults != null)
                {
                    foreach (IntersectionResult intersect in intersectionResults)

                    {
                        if (intersect.XYZPoint != null)
                        {
                            ixyzPoint.Add(intersect.XYZPoint);
                        }

                    }
                }
                return ixyzPoint;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetIntersectPoints(Curve curve, Curve curve1)  ", ex);
            }
            return null;
        }

    }

}
