/*
 * Geometry helpers for Revit curves. They chain line segments end to end into one path, find the
 * lines touching a given line's ends, and measure the angle between two lines meeting at a shared
 * endpoint on a plane. They also test parallelism and matching bounds, extend two lines to their
 * intersection, and intersect a curve with a face under a transform. Endpoint matching uses a 0.01
 * tolerance and chaining uses 0.0001. Many helpers catch exceptions and return null, false or 0
 * instead of throwing, so callers must check results. Passing a Document to the angle helpers
 * turns on debug drawing and a message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Utilities;

using Microsoft.VisualBasic;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Events;
using Tallenex.Revit.LE.Extentions.Common.StorageClasses;
using Tallenex.MELVOTOR.Revit.UnitUtilities;


namespace Tallenex.Revit.LE.Extentions.Common
{
    public partial class MyGeometry
    {
        public partial class ProceedLinesData
        {
            private Autodesk.Revit.ApplicationServices.Application _application = null;
            private List<Line> _lines = null;

            /// <summary>
            /// One entry per input line, in input order, each carrying a Proceeded flag that
            /// GetLinesContinuos sets once a line has been used in a chain.
            /// </summary>
            public List<ProceedLinesDataItem> Data = null;

            /// <summary>
            /// The item list is filled at construction, so its order matches the order of lines.
            /// </summary>
            public ProceedLinesData(Autodesk.Revit.ApplicationServices.Application application, List<Line> lines)
            {
                _application = application;
                _lines = lines;

                Data = new List<ProceedLinesDataItem>();

                foreach (Line line in lines)
                {
                    Data.Add(new ProceedLinesDataItem(line));
                }
            }
            
            /// <summary>
            /// Builds a chain starting at the first item and growing only from its end point 1, so
            /// lines attached at its start point 0 are never reached. It needs at least one line,
            /// because Data[0] is read unguarded. Items already flagged stay flagged on this
            /// instance.
            /// </summary>
            public List<List<Curve>> GetLinesContinuos()
            {
                List<List<Curve>> continuos = new List<List<Curve>>();
                List<Curve> continuo = new List<Curve>();

                // The seed is cloned, so the caller's line is not part of the result.
                Line tmpLine = (Data[0].Line as Curve).Clone() as Line;
                XYZ endPoint = GetEndPoint(tmpLine, 1);
                continuo.Add(tmpLine);
                Data[0].Proceeded = true;

                // Each pass adds at most one line. The 9999 cap bounds the loop even if the break
                // below is never reached.
                for (int i = 0; i < 9999; i++ )
                {
                    // For every item, the distance from each of its two ends to the current chain
                    // end is measured. The smaller distance decides whether the item touches the
                    // chain.
                    var q1 = from item in Data
                             select new
                             {
                                 item = item,
                                 dist0 = GetEndPoint(item.Line, 0).DistanceTo(endPoint)
                             };

                    var q2 = from item in q1
                             select new
                             {
                                 evq = item,
                                 dist1 = GetEndPoint(item.item.Line, 1).DistanceTo(endPoint)
                             };

                    var q3 = from item in q2
                             select new
                             {
                                 evp = item,
                                 dist = (item.evq.dist0 < item.dist1) ? item.evq.dist0 : item.dist1
                             };

                    // nextPoint is the end opposite the touching one. Example: chain end (10,0,0)
                    // and item (20,0,0)->(10,0,0) give dist0=10, dist1=0 and dist=0, so nextPoint
                    // is (20,0,0).
                    var q4 = from item in q3
                             select new
                             {
                                 evr = item,
                                 nextPoint = (item.evp.evq.dist0 <= item.dist) ?
                                 GetEndPoint(item.evp.evq.item.Line, 1) : GetEndPoint(item.evp.evq.item.Line, 0)
                             };

                    // Only unused items within 0.0001 of the chain end are kept, nearest first.
                    // With several candidates, OrderBy is stable, so ties fall back to list order,
                    // and the others wait for a later pass.
                    var q5 = from item in q4
                             orderby
                             item.evr.dist
                             where (item.evr.dist <= 0.0001) && (item.evr.evp.evq.item.Proceeded == false)
                             select new
                             {
                                 dist = item.evr.dist,
                                 nextPoint = item.nextPoint,
                                 dist0 = item.evr.evp.evq.dist0,
                                 dist1 = item.evr.evp.dist1,
                                 item = item.evr.evp.evq.item
                             };

                    int count = q5.Count();

                    if (count == 0)
                        break;

                    // Each pass re-runs the whole query, so a full chain costs roughly n² distance
                    // checks.
                    var first = q5.First();
                    if (first.dist > 0.0001)
                    {
                        continuos.Add(continuo);
                        continuo = new List<Curve>();
                        tmpLine = (first.item.Line as Curve).Clone() as Line;
                        continuo.Add(tmpLine);
                        endPoint = GetEndPoint(tmpLine, 1);
                        first.item.Proceeded = true;
                    }
                    else
                    {
                        // The matched line is rebuilt from the chain end to its far end, so every
                        // segment in the chain points the same way. Continuing the example, the
                        // new segment is (10,0,0)->(20,0,0) and the chain end moves to (20,0,0).
                        tmpLine = NewLineBound(_application.Create, endPoint, first.nextPoint);
                        continuo.Add(tmpLine);
                        endPoint = GetEndPoint(tmpLine, 1);
                        first.item.Proceeded = true;
                    }
                }

                // The chain being built is added here after the loop stops.
                continuos.Add(continuo);

                return continuos;
            }
        }

        /// <summary>
        /// Sets oLineAtStart and oLineAtEnd to curves in oLines whose endpoint lies within 0.01 of
        /// oLine's start or end. It returns true if either was found.
        /// </summary>
        public static bool GetConnectedLines(Curve oLine, CurveArray oLines, ref Curve oLineAtStart, ref Curve oLineAtEnd)
        {
            oLineAtStart = null;
            oLineAtEnd = null;
            bool olineStart = false;
            bool olineEnd = false;
            foreach (Curve l in oLines)
            {
                olineStart = false;
                olineEnd = false;
                // The far end of the candidate must lie more than 0.01 off oLine. This rejects
                // oLine itself and curves lying along it, whose far end falls on it.
                if (GetEndPoint(oLine, 0).DistanceTo(GetEndPoint(l, 0)) < 0.01 & oLine.Distance(GetEndPoint(l, 1)) > 0.01)
                {
                    olineStart = true;
                }
                else if (GetEndPoint(oLine, 0).DistanceTo(GetEndPoint(l, 1)) < 0.01 & oLine.Distance(GetEndPoint(l, 0)) > 0.01)
                {
                    olineStart = true;
                }

                if (GetEndPoint(oLine, 1).DistanceTo(GetEndPoint(l, 0)) < 0.01 & oLine.Distance(GetEndPoint(l, 1)) > 0.01)
                {
                    olineEnd = true;
                }
                else if (GetEndPoint(oLine, 1).DistanceTo(GetEndPoint(l, 1)) < 0.01 & oLine.Distance(GetEndPoint(l, 0)) > 0.01)
                {
                    olineEnd = true;
                }

                // Later matches in oLines overwrite earlier ones, so with several neighbours at
                // one end the last one wins.
                if (olineStart)
                {
                    oLineAtStart = l;
                }
                if (olineEnd)
                {
                    oLineAtEnd = l;
                }
            }

            if (oLineAtStart != null | oLineAtEnd != null)
                return true;
            else
                return false;
        }

        public static double ConnectedLinesHorAngle(Curve oLineMain, Curve oLineOther, Document oDocument = null)
        {
            return ConnectedLinesHorAngleOnPlane(oLineMain, oLineOther, new XYZ(0, 0, 1), oDocument);
        }

        /// <summary>
        /// Returns the angle in radians at the endpoint the two curves share. It returns 0 if
        /// either curve is null or no endpoints coincide within 0.01, which cannot be told apart
        /// from a true 0.
        /// </summary>
        public static double ConnectedLinesHorAngleOnPlane(Curve oLineMain, Curve oLineOther, XYZ normal, Document oDocument = null)
        {
            if (oLineMain == null | oLineOther == null)
                return 0;

            bool oLineMainStart = false;
            bool oLineMainEnd = false;
            bool oLineOtherStart = false;
            bool oLineOtherEnd = false;

            // Pairs are tried start-start, start-end, end-start, then end-end, and only the first
            // match counts. Each branch sets one flag on each curve, so the test below rejects
            // only the no-match case.
            if (GetEndPoint(oLineMain, 0).DistanceTo(GetEndPoint(oLineOther, 0)) < 0.01)
            {
                oLineMainStart = true;
                oLineOtherStart = true;
            }
            else if (GetEndPoint(oLineMain, 0).DistanceTo(GetEndPoint(oLineOther, 1)) < 0.01)
            {
                oLineMainStart = true;
                oLineOtherEnd = true;
            }
            else if (GetEndPoint(oLineMain, 1).DistanceTo(GetEndPoint(oLineOther, 0)) < 0.01)
            {
                oLineMainEnd = true;
                oLineOtherStart = true;
            }
            else if (GetEndPoint(oLineMain, 1).DistanceTo(GetEndPoint(oLineOther, 1)) < 0.01)
            {
                oLineMainEnd = true;
                oLineOtherEnd = true;
            }

            if ((!oLineMainStart & !oLineMainEnd) | (!oLineOtherStart & !oLineOtherEnd))
                return 0;

            XYZ pointMain = null;

            // Both vectors are built to point away from the shared point along their curve, so the
            // angle compares directions leaving the joint.
            if (oLineMainStart)
            {
                pointMain = GetEndPoint(oLineMain, 1)- GetEndPoint(oLineMain, 0);
            }
            else
            {
                pointMain = GetEndPoint(oLineMain, 0)- GetEndPoint(oLineMain, 1);
            }

            XYZ pointOther = null;

            if (oLineOtherStart)
            {
                pointOther = GetEndPoint(oLineOther, 1) - GetEndPoint(oLineOther, 0);
            }
            else
            {
                pointOther = GetEndPoint(oLineOther, 0) - GetEndPoint(oLineOther, 1);
            }

            double radians = 0;

            // The order of the two vectors depends on which end of the main curve is shared.
            // Because the measured angle runs counterclockwise about the normal, swapping them
            // turns an angle a into 2π − a.
            if (oLineMainStart)
            {
                radians = HorAngleOnPlane(pointOther, pointMain, normal, GetEndPoint(oLineMain, 0), oDocument);
            }
            else
            {
                radians = HorAngleOnPlane(pointMain, pointOther, normal, GetEndPoint(oLineMain, 1), oDocument);
            }

            // Debug output only: the vectors and the normal are drawn from the main curve's start,
            // and the angle in degrees, rounded to 5 places, is shown in a blocking message box.
            if (oDocument != null)
            {
                if (oLineMainStart)
                {
                    DrawVector(oDocument, GetEndPoint(oLineMain, 0), pointMain);
                    DrawVector(oDocument, GetEndPoint(oLineMain, 0), pointOther);
                }
                else
                {
                    DrawVector(oDocument, GetEndPoint(oLineMain, 0), pointMain);
                    DrawVector(oDocument, GetEndPoint(oLineMain, 0), pointOther);
                }

                DrawVector(oDocument, GetEndPoint(oLineMain, 0), normal);

                Microsoft.VisualBasic.Interaction.MsgBox(Math.Round(MyUnit.RadiansToDegrees(radians),5), MsgBoxStyle.OkOnly);
            }

            return radians;
        }

        /// <summary>
        /// Returns the counterclockwise angle from vectorFrom to vectorTo about normal, in [0, 2π),
        /// as Revit's AngleOnPlaneTo gives it. Example: (1,0,0) to (0,1,0) with normal Z gives π/2,
        /// and the reverse gives 3π/2. The vertical checks below read Z before normalization, so
        /// they match (0,0,1) or (1,0,1) but not (0,0,3) or (0,0,-1).
        /// </summary>
        public static double HorAngleOnPlane(XYZ vectorFrom, XYZ vectorTo, XYZ normal, XYZ point = null, Document oDocument = null)
        {
            // Element is vertical
            if (Math.Abs(vectorFrom.Z - 1) < 0.01)
                return 0;


            // Other is vertical
            if (Math.Abs(vectorTo.Z - 1) < 0.01)
                return 0;

            XYZ vector1 = vectorFrom.Normalize();
            XYZ vector2 = vectorTo.Normalize();
            XYZ normalVect = normal.Normalize();

            double radians = vector1.AngleOnPlaneTo(vector2, normalVect);

            // Drawing and the message box happen only when both point and oDocument are given. The
            // vectors are drawn three units long.
            if ((point != null) & (oDocument != null))
            {

                    DrawVector(oDocument, point, vector1*3);
                    DrawVector(oDocument, point, vector2*3);

                DrawVector(oDocument, point, normalVect*3);

                Microsoft.VisualBasic.Interaction.MsgBox(Math.Round(MyUnit.RadiansToDegrees(radians), 5), MsgBoxStyle.OkOnly);
            }

            return radians;
        }

        /// <summary>
        /// Returns true when the angle from CurveAngle is within 0.01 rad of 0 or π, so both
        /// same-direction and opposite-direction curves count.
        /// </summary>
        public static bool AreParallel(Curve oCurve1, Curve oCurve2)
        {
            double elemToPipeAngle = CurveAngle(oCurve1, oCurve2);
            if ((Math.Abs(elemToPipeAngle) < 0.01) || (Math.Abs(elemToPipeAngle - Math.PI) < 0.01))
                return true;
            return false;
        }

        public static bool IsTheSameLineBounds(Curve line1, Line line2)
        {
            return IsTheSameLineBounds(GetEndPoint(line1, 0), GetEndPoint(line1, 1), GetEndPoint(line2, 0), GetEndPoint(line2, 1));
        }

        /// <summary>
        /// True when the endpoints match within 0.01 in either orientation, so a line and its
        /// reverse count as the same.
        /// </summary>
        public static bool IsTheSameLineBounds(XYZ line1EndPoint0, XYZ line1EndPoint1, XYZ line2EndPoint0, XYZ line2EndPoint1)
        {
            if (line1EndPoint0.DistanceTo(line2EndPoint0) < 0.01 & line1EndPoint1.DistanceTo(line2EndPoint1) < 0.01)
            {
                return true;
            }
            else if (line1EndPoint0.DistanceTo(line2EndPoint1) < 0.01 & line1EndPoint1.DistanceTo(line2EndPoint0) < 0.01)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Extends or trims both lines so they meet at the intersection of their unbound versions,
        /// and replaces them through the ref parameters. If the unbound lines do not intersect at a
        /// single point, such as parallel lines, both lines are left unchanged.
        /// </summary>
        public static void ConnectLines(Autodesk.Revit.ApplicationServices.Application oApplication, ref Line oLine1, ref Line oLine2)
        {
            Line oLine1Unb = MakeLineUnbound(ref oApplication, oLine1);
            Line oLine2Unb = MakeLineUnbound(ref oApplication, oLine2);
            IntersectionResultArray results = null;
            SetComparisonResult result = oLine1Unb.Intersect(oLine2Unb, out results);
            if (result == SetComparisonResult.Overlap)
            {
                XYZ oPoint = results[0].XYZPoint;
                oLine1 = LengthenLineToPoint(oApplication, oLine1, oPoint);
                oLine2 = LengthenLineToPoint(oApplication, oLine2, oPoint);
            }
        }

        /// <summary>
        /// Moves whichever endpoint is nearer to oPoint onto it, and on a tie moves end point 1.
        /// Example: (0,0,0)-(10,0,0) with point (12,0,0) gives 12 vs 2, so the line becomes
        /// (0,0,0)-(12,0,0). A point between the ends shortens the line instead.
        /// </summary>
        public static Line LengthenLineToPoint(Autodesk.Revit.ApplicationServices.Application oApplication, Line oLine, XYZ oPoint)
        {
            XYZ start = GetEndPoint(oLine, 0);
            XYZ end = GetEndPoint(oLine, 1);
            double dist1 = start.DistanceTo(oPoint);
            double dist2 = end.DistanceTo(oPoint);
            if (dist1 < dist2)
            {
                start = oPoint;
            }
            else
            {
                end = oPoint;
            }
            // The result is null if the new endpoints are too close for Line.CreateBound, because
            // NewLine catches the exception.
            return NewLineBound(oApplication.Create, start, end);
        }

        /// <summary>
        /// The three NewArc overloads wrap Arc.Create and return null instead of throwing on
        /// invalid input, such as collinear points or a zero radius.
        /// </summary>
        public static Arc NewArc(Autodesk.Revit.Creation.Application objCreationApplication, XYZ end0, XYZ end1, XYZ pointOnCurve)
        {
            Arc arc = null;
            try
            {
                arc = Arc.Create(end0, end1, pointOnCurve);
            }
            catch
            {
            }
            return arc;
        }

        public static Arc NewArc(Autodesk.Revit.Creation.Application objCreationApplication, Plane plane, double radius, double startAngle, double endAngle)
        {
            Arc arc = null;
            try
            {
                arc = Arc.Create(plane, radius, startAngle, endAngle);
            }
            catch
            {
            }
            return arc;
        }

        public static Arc NewArc(Autodesk.Revit.Creation.Application objCreationApplication, XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            Arc arc = null;
            try
            {
                arc = Arc.Create(center, radius, startAngle, endAngle, xAxis, yAxis);
            }
            catch
            {
            }
            return arc;
        }

        /// <summary>
        /// bound selects the meaning of endOrDirection: the second endpoint for CreateBound or a
        /// direction for CreateUnbound. Any exception from Revit yields null.
        /// </summary>
        public static Line NewLine(Autodesk.Revit.Creation.Application objCreationApplication, XYZ point, XYZ endOrDirection, bool bound)
        {
            Line line = null;
            try
            {
                if (bound == true)
                {
                    line = Line.CreateBound(point, endOrDirection);
                }
                else
                {
                    line = Line.CreateUnbound(point, endOrDirection);
                }
            }
            catch
            {
            }
            return line;
        }

        public static Line NewLineBound(Autodesk.Revit.Creation.Application objCreationApplication, XYZ start, XYZ end)
        {
            return NewLine(objCreationApplication, start, end, true);
        }

        public static Line NewLineUnbound(Autodesk.Revit.Creation.Application objCreationApplication, XYZ point, XYZ direction)
        {
            return NewLine(objCreationApplication, point, direction, false);
        }

        /// <summary>
        /// Returns null instead of throwing if Revit rejects the call on this view.
        /// </summary>
        public static BoundingBoxXYZ GetSectionBox(View3D view3d)
        {
            BoundingBoxXYZ boundingBoxXYZ;
            try
            {
                boundingBoxXYZ = view3d.GetSectionBox();
            }
            catch
            {
                boundingBoxXYZ = null;
            }
            return boundingBoxXYZ;
        }

        /// <summary>
        /// Reports failure as false rather than throwing, so the caller must check the result to
        /// know whether the box was applied.
        /// </summary>
        public static bool SetSectionBox(ref View3D view3d, BoundingBoxXYZ boundingBoxXYZ)
        {
            bool res;
            try
            {
                view3d.SetSectionBox(boundingBoxXYZ);
                res = true;
            }
            catch
            {
                res = false;
            }
            return res;
        }

        /// <summary>
        /// Returns the points where oCurve crosses oFace, in model coordinates. It returns an empty
        /// list when there is no overlap and null after logging an exception. transform, when
        /// given, maps the face's local coordinates to the model.
        /// </summary>
        public static List<XYZ> GetIntersections(Document doc, Transform transform, Curve oCurve, Face oFace)
        {
            try
            {
                List<XYZ> pts = new List<XYZ>();
                // The curve is taken into the face's local space with the inverse transform,
                // because the face geometry is stored in that space.
                if (transform != null)
                {
                    if (oCurve.IsBound)
                    {
                        oCurve = CreateLine(doc, transform.Inverse.OfPoint(GetEndPoint(oCurve, 0)), transform.Inverse.OfPoint(GetEndPoint(oCurve, 1)));
                    }
                    else
                    {
                        // An unbound curve is rebuilt from its point at raw parameter 0 and its
                        // direction, which is read through a cast to Line. Any other curve type
                        // ends in the catch below.
                        oCurve = CreateLineUnbound(doc, transform.Inverse.OfPoint(oCurve.Evaluate(0, false)), transform.Inverse.OfVector((oCurve as Line).Direction));
                    }
                }
                IntersectionResultArray resultArray = null;
                SetComparisonResult result = oFace.Intersect(oCurve, out resultArray);
                if (result == SetComparisonResult.Overlap)
                {
                    foreach (Object actFace in resultArray)
                    {
                        if (actFace is IntersectionResult)
                        {
                            IntersectionResult oResult = (IntersectionResult)actFace;
                            if (oResult.XYZPoint != null)
                            {
                                XYZ tmpPoint = oResult.XYZPoint;
                                // Hit points come back in the face's space and are mapped forward
                                // again with the transform.
                                if (transform != null)
                                {
                                    pts.Add(transform.OfPoint(tmpPoint));
                                }
                                else
                                {
                                    pts.Add(tmpPoint);
                                }
                            }
                        }
                    }
                }
                return pts;
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and the method falls through to return
                // null.
                Utilities.DebugUtilities.WriteLine(" GetIntersections(Autodesk.Revit.DB.Curve oCurve, Face oFace)  ", ex);
            }
            return null;
        }
    }
}
