/*
 * Groups points by an integer index, and each group keeps the plane given with its first point.
 * Each group is then reduced to one point, found from the group's first point and the point
 * farthest from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Utilities;


namespace Tallenex.Revit.LE.Extentions.Common.StorageClasses
{
    public class PlaneData
    {
        public List<PlaneDataItem> Items;

        /// <summary>
        /// A point with a known index joins that group, and the plane passed with it is ignored. A
        /// new index starts a group with this plane and a one-point list.
        /// </summary>
        public void AddItem(int index, Plane plane, XYZ point)
        {
            try
            {
                if (Items == null)
                {

                    Items = new List<PlaneDataItem>();
                }
                foreach (PlaneDataItem itm in Items)
                {
                    if (itm.Index == index)
                    {
                        itm.Points.Add(point);
                        return;
                    }
                }
                PlaneDataItem item = new PlaneDataItem() { Index = index, Plane = plane, Points = new List<XYZ>() { point } };

                Items.Add(item);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
        }

        /// <summary>
        /// Walks the groups in insertion order and sorts each group's points by distance from its
        /// first point, largest first. It then passes the first point and the farthest point to
        /// MyGeometry.GetMiddlePoint. For example, points (0,0,0), (2,0,0) and (4,0,0) give (4,0,0)
        /// as the end.
        /// </summary>
        public List<XYZ> GetMidlePoints()
        {
            try
            {
                List<XYZ> points = new List<XYZ>();
                foreach (PlaneDataItem item in this.Items)
                {
                    var start = item.Points[0];
                    var nears = item.Points.Select(itm => new { itm = itm, dist = start.DistanceTo(itm) }).OrderByDescending(itm => itm.dist).Select(itm => itm.itm);
                    var end = nears.First();

                    XYZ p = MyGeometry.GetMiddlePoint(start, end);
                    points.Add(p);
                }

                return points;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }

    }

    public class PlaneDataItem
    {
        public int Index;
        public Plane Plane;
        public List<XYZ> Points;
    }
}
