/*
 * Turns a Revit Polyloop into its closed chain of lines, groups neighbouring lines and splits them
 * into the group reaching the highest point and everything else. GetPolyloopData gets its lines
 * from GetLines, so its indices match that method's order. Lines longer than 1.0 each stand alone,
 * while consecutive shorter lines form one group. DrawPolyline and GetPerimeter walk the loop's
 * points the same way, ending with the edge from the last point back to the first.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
	public class PolyloopUtilities
	{
		/// <summary>
		/// The two lists split every line index from GetLines between them, with no index in both.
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
			/// Linear search that returns the group holding the line with this index, or null if no
			/// group has it.
			/// </summary>
			public PolyloopCombinedLine GetCombinedLine(int index)
			{
				foreach (PolyloopCombinedLine combinedLine in CombinedLines)
				{
					foreach (PolyloopLine polyloopLine in combinedLine.PolyloopLines)
					{
						if (polyloopLine.Index == index)
						{
							return combinedLine;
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
			PolyloopData polyloopData = new PolyloopData();
			polyloopData.UpperCurves = new List<CurveData>();
			polyloopData.OtherCurves = new List<CurveData>();
			List<Line> lines = GetLines(app, polyloop);

			PolyloopCombinedLinesArray polyloopCombinedLinesArray = new PolyloopCombinedLinesArray();
			polyloopCombinedLinesArray.CombinedLines = new List<PolyloopCombinedLine>();
			// True while the current group is a run of short lines, so the next short line extends
			// it instead of starting a new group.
			bool flag = false;
			PolyloopCombinedLine polyloopCombinedLine = null;
			for (int i = 0; i < lines.Count; i++)
			{
				Line combinedLine = lines[i];
				// Example: lengths 3, 0.5, 0.4, 2 give groups [0], [1,2], [3].
				if (combinedLine.Length > 1.0)
				{
					polyloopCombinedLine = new PolyloopCombinedLine();
					polyloopCombinedLinesArray.CombinedLines.Add(polyloopCombinedLine);
					polyloopCombinedLine.PolyloopLines = new List<PolyloopLine>();
					polyloopCombinedLine.PolyloopLines.Add(new PolyloopLine(i, combinedLine));
					flag = false;
					continue;
				}
				if (flag)
				{
					polyloopCombinedLine.PolyloopLines.Add(new PolyloopLine(i, combinedLine));
					continue;
				}
				polyloopCombinedLine = new PolyloopCombinedLine();
				polyloopCombinedLinesArray.CombinedLines.Add(polyloopCombinedLine);
				polyloopCombinedLine.PolyloopLines = new List<PolyloopLine>();
				polyloopCombinedLine.PolyloopLines.Add(new PolyloopLine(i, combinedLine));
				flag = true;
			}

			// A chain of short lines running across the loop's start joins the first group.
			if (flag && polyloopCombinedLinesArray.CombinedLines.Count > 1 && lines[0].Length <= 1.0)
			{
				polyloopCombinedLinesArray.CombinedLines[0].PolyloopLines.InsertRange(0, polyloopCombinedLine.PolyloopLines);
				polyloopCombinedLinesArray.CombinedLines.Remove(polyloopCombinedLine);
			}

			// Both endpoints of every line are listed, so the highest point is found whichever way
			// a line runs.
			List<CurveData> list = new List<CurveData>();
			for (int j = 0; j < lines.Count; j++)
			{
				CurveData item = new CurveData(j, MyGeometry.GetEndPoint(lines[j], 0), lines[j]);
				list.Add(item);
				item = new CurveData(j, MyGeometry.GetEndPoint(lines[j], 1), lines[j]);
				list.Add(item);
			}

			// Rounding Z to 5 decimals lets nearly equal heights tie, so among them the line with
			// the smaller vertical change wins, then the lower index.
			var sorted = (from item in list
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
					item.Index,
					z,
					distanceZ,
					distance,
					p,
					item
				}).ToList();

			// Every index was placed in some group above, so a group is found here.
			PolyloopCombinedLine combinedLine2 = polyloopCombinedLinesArray.GetCombinedLine(sorted[0].Index);
			for (int k = 0; k < combinedLine2.PolyloopLines.Count; k++)
			{
				PolyloopLine polyloopLine = combinedLine2.PolyloopLines[k];
				polyloopData.UpperCurves.Add(new CurveData(polyloopLine.Index, null, lines[polyloopLine.Index]));
			}

			for (int l = 0; l < lines.Count; l++)
			{
				CurveData item2 = new CurveData(l, null, lines[l]);
				// The CurveData is newly built, so membership is tested through
				// CurveDataIndexComparer.
				if (!polyloopData.UpperCurves.Contains(item2, new CurveDataIndexComparer()))
				{
					polyloopData.OtherCurves.Add(item2);
				}
			}

			return polyloopData;
		}

		/// <summary>
		/// Line i joins point i to point i+1, and the last line closes the loop, so n points give n
		/// lines.
		/// </summary>
		public static List<Line> GetLines(Application app, Polyloop polyloop)
		{
			List<Line> list = new List<Line>();
			List<XYZ> list2 = polyloop.GetPoints().ToList();
			for (int i = 0; i < list2.Count - 1; i++)
			{
				Line item = MyGeometry.NewLineBound(app.Create, list2[i], list2[i + 1]);
				list.Add(item);
			}
			Line item2 = MyGeometry.NewLineBound(app.Create, list2[list2.Count - 1], list2[0]);
			list.Add(item2);
			return list;
		}

		/// <summary>
		/// Draws one model line per edge, in the same order and with the same closing edge as
		/// GetLines.
		/// </summary>
		public static List<ModelLine> DrawPolyline(Document document, Polyloop pl)
		{
			List<ModelLine> list = new List<ModelLine>();
			List<XYZ> list2 = pl.GetPoints().ToList();
			for (int i = 0; i < list2.Count - 1; i++)
			{
				XYZ p = list2[i];
				XYZ p2 = list2[i + 1];
				ModelLine item = MyGeometry.DrawLine(document, p, p2);
				list.Add(item);
			}
			ModelLine item2 = MyGeometry.DrawLine(document, list2[list2.Count - 1], list2[0]);
			list.Add(item2);
			return list;
		}

		/// <summary>
		/// Sums the edge lengths, including the closing edge; a unit square's four corners give 4.
		/// </summary>
		public static double GetPerimeter(Polyloop polyloop)
		{
			double num = 0.0;
			List<XYZ> list = polyloop.GetPoints().ToList();
			for (int i = 0; i < list.Count - 1; i++)
			{
				num += list[i].DistanceTo(list[i + 1]);
			}
			num += list[list.Count - 1].DistanceTo(list[0]);
			return num;
		}
	}
}
