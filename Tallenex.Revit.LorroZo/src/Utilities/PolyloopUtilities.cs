/*
 * Splits a Revit Polyloop's closed vertex list into straight edges and sorts those edges into an
 * upper set and the rest. It can also draw the loop as model lines and measure its perimeter.
 * GetLines builds the edges and GetPolyloopData groups them. Each edge longer than 1 is a group of
 * its own, while consecutive edges of length 1 or less share one group. The group holding the
 * highest, flattest edge becomes UpperCurves. Edges are identified by their position in the
 * GetLines list, so every index stored in a group or CurveData points back into that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.Common;

namespace Tallenex.Revit.LorroZo.Utilities
{
    public class PolyloopUtilities
    {
        /// <summary>
        /// Result of GetPolyloopData: the edges of the top group, and every other edge, each with a
        /// null point.
        /// </summary>
        public class PolyloopData
        {
            public List<CurveData> UpperCurves;
            public List<CurveData> OtherCurves;
        }

        public class PolyloopCombinedLinesArray
        {
            public List<PolyloopCombinedLine> CombinedLines;

            /// <summary>
            /// Scans the groups in order and returns the first one holding an edge with this index,
            /// or null if none does.
            /// </summary>
            public PolyloopCombinedLine GetCombinedLine(int index)
            {
                foreach (var item in CombinedLines)
                {
                    foreach (var polyloopLine in item.PolyloopLines)
                    {
                        if (polyloopLine.Index == index)
                        {
                            return item;
                        }
                    }
                }

                return null;
            }
        }

        public class PolyloopCombinedLine
        {
            public List<PolyloopLine> PolyloopLines;
        }

        /// <summary>
        /// Pairs an edge with its position in the GetLines list.
        /// </summary>
        public class PolyloopLine
        {
            public int Index;
            public Line Line;

            public PolyloopLine(int Index, Line Line)
            {
                this.Index = Index;
                this.Line = Line;
            }
        }



        public static PolyloopData GetPolyloopData(Application app, Polyloop polyloop)
        {
            var polyloopData = new PolyloopData();
            polyloopData.UpperCurves = new List<CurveData>();
            polyloopData.OtherCurves = new List<CurveData>();

            var lines = GetLines(app, polyloop);
            var polyloopLines = new PolyloopCombinedLinesArray();
            polyloopLines.CombinedLines = new List<PolyloopCombinedLine>();

            // True while the current group is a run of short edges, so the next short edge joins
            // it rather than opening a group of its own.
            bool lookForVertLine = false;
            PolyloopCombinedLine polyloopFreeLines = null;
            for (int i = 0; i < lines.Count; i++)
            {
                var line = lines[i];
                double dist = line.Length;
                // Example with edge lengths 0.5, 3, 0.2, 0.4, 2, 0.3 gives the groups {0}, {1},
                // {2,3}, {4} and {5}.
                if (dist > 1)
                {
                    // 新的 
                    polyloopFreeLines = new PolyloopCombinedLine();
                    polyloopLines.CombinedLines.Add(polyloopFreeLines);
                    polyloopFreeLines.PolyloopLines = new List<PolyloopLine>();
                    var polyloopLine = new PolyloopLine(i, line);
                    polyloopFreeLines.PolyloopLines.Add(polyloopLine);
                    lookForVertLine = false;
                }
                else if (lookForVertLine == true)
                {
                    // 增加自由线
                    var polyloopLine = new PolyloopLine(i, line);
                    polyloopFreeLines.PolyloopLines.Add(polyloopLine);
                }
                else
                {
                    // 新的集合
                    polyloopFreeLines = new PolyloopCombinedLine();
                    polyloopLines.CombinedLines.Add(polyloopFreeLines);
                    polyloopFreeLines.PolyloopLines = new List<PolyloopLine>();
                    var polyloopLine = new PolyloopLine(i, line);
                    polyloopFreeLines.PolyloopLines.Add(polyloopLine);
                    lookForVertLine = true;
                }
            }

            // A chain of short edges running across the loop's start joins the first group.
            if (lookForVertLine && polyloopLines.CombinedLines.Count > 1 && lines[0].Length <= 1)
            {
                // The run at the loop's end is put ahead of the first group's edges, keeping loop
                // order: {5} and {0} become {5,0}.
                polyloopLines.CombinedLines[0].PolyloopLines.InsertRange(0, polyloopFreeLines.PolyloopLines);
                polyloopLines.CombinedLines.Remove(polyloopFreeLines);
            }

            // Each edge appears twice, once per endpoint, so the sort below can rank an edge by
            // whichever end is higher.
            var allCurves = new List<CurveData>();
            for (int i = 0; i < lines.Count; i++)
            {
                var curveDataPoint0 = new CurveData(i, MyGeometry.GetEndPoint(lines[i], 0), lines[i]);
                allCurves.Add(curveDataPoint0);
                var curveDataPoint1 = new CurveData(i, MyGeometry.GetEndPoint(lines[i], 1), lines[i]);
                allCurves.Add(curveDataPoint1);
            }
           // Z is rounded to 5 places as a decimal so that endpoints differing only by
           // floating-point noise tie. Ties then go to the edge with the smallest vertical rise,
           // then to the lower index. For example, if edges 1 (rise 0) and 2 (rise 3) both reach Z
           // 10, edge 1 comes first.
           var result = (from item in allCurves
                         let p = item.Point
                         let curve = item.Curve
                         let p0 = MyGeometry.GetEndPoint(curve, 0)
                         let p1 = MyGeometry.GetEndPoint(curve, 1)
                         let distance = p0.DistanceTo(p1)
                         let distanceZ = Math.Abs(p0.Z - p1.Z)
                         let z = Convert.ToDecimal(Math.Round(p.Z, 5))
                         orderby z descending, distanceZ, item.Index
                         select new
                         {
                             index = item.Index,
                             z,
                             distanceZ,
                             distance,
                             top = p,
                             all = item
                         })
                .ToList();


            // Every edge sits in exactly one group, so this lookup finds the group of the
            // top-ranked edge.
            var topCurves = polyloopLines.GetCombinedLine(result[0].index);
            for (int i = 0; i < topCurves.PolyloopLines.Count; i++)
            {
                var line = topCurves.PolyloopLines[i];
                polyloopData.UpperCurves.Add(new CurveData(line.Index, null, lines[line.Index]));
            }

            for (int i = 0; i < lines.Count; i++)
            {
                var curveData = new CurveData(i, null, lines[i]);
                // Membership is tested with CurveDataIndexComparer, since these CurveData objects
                // are new instances.
                if(polyloopData.UpperCurves.Contains(curveData, new CurveDataIndexComparer()) == false)
                polyloopData.OtherCurves.Add(curveData);
            }


            return polyloopData;
        }

        /// <summary>
        /// Builds one bound line per consecutive point pair, plus a closing line from the last
        /// point back to the first, so n points give n lines. Needs at least one point, because the
        /// closing step reads index Count - 1.
        /// </summary>
        public static List<Line> GetLines(Application app, Polyloop polyloop)
        {
            //https://forums.autodesk.com/t5/revit-api-forum/getting-edges-of-a-solid-face/td-p/5760616

            var lines = new List<Line>();

            var polyloopPoints = polyloop.GetPoints().ToList();
            for (int i = 0; i < polyloopPoints.Count - 1; i++)
            {
                var line = MyGeometry.NewLineBound(app.Create, polyloopPoints[i], polyloopPoints[i + 1]);
                lines.Add(line);
            }
            var lastLine = MyGeometry.NewLineBound(app.Create, polyloopPoints[polyloopPoints.Count - 1], polyloopPoints[0]);
            lines.Add(lastLine);

            return lines;
        }

        /// <summary>
        /// Creates one model line per edge through MyGeometry.DrawLine, including the closing edge,
        /// and returns them in loop order.
        /// </summary>
        public static List<ModelLine> DrawPolyline(Document document, Polyloop pl)
        {
            var result = new List<ModelLine>();

            var polyloopPoints = pl.GetPoints().ToList();
            for (int i = 0; i < polyloopPoints.Count - 1; i++)
            {
                var first = polyloopPoints[i];
                var second = polyloopPoints[i + 1];

                var line = MyGeometry.DrawLine(document, first, second);
                result.Add(line);
            }
            var lastLine = MyGeometry.DrawLine(document, polyloopPoints[polyloopPoints.Count - 1], polyloopPoints[0]);
            result.Add(lastLine);

            return result;
        }

        /// <summary>
        /// Sums the distances between consecutive points, then adds the closing segment from the
        /// last point back to the first.
        /// </summary>
        public static double GetPerimeter(Polyloop polyloop)
        {
            double length = 0;

            var polyloopPoints = polyloop.GetPoints().ToList();
            for (int i = 0; i < polyloopPoints.Count - 1; i++)
            {
                var dist = polyloopPoints[i].DistanceTo(polyloopPoints[i + 1]);
                length += dist;
            }
            length += polyloopPoints[polyloopPoints.Count - 1].DistanceTo(polyloopPoints[0]);

            return length;
        }
    }
}
