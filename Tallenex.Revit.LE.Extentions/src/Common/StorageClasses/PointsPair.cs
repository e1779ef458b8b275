/*
 * Holds two Revit points and derives their distance, a bound Line and a vector from them. Both
 * line methods build the line through MyGeometry.NewLineBound with the document's creation
 * application, log any exception and return null.
 */
#region

using System;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Utilities;

#endregion

namespace Tallenex.Revit.LE.Extentions.Common.StorageClasses
{
    public class PointsPair
    {
        public XYZ Point0;

        public XYZ Point1;

        public PointsPair()
        {
        }

        public PointsPair(XYZ point0, XYZ point1)
        {
            this.Point0 = point0;
            this.Point1 = point1;
        }

        /// <summary>
        /// A negative round skips rounding; round 2 turns 1.23456 into 1.23, and Math.Round without
        /// a MidpointRounding argument rounds ties to even. Null points throw, because this call is
        /// outside any try.
        /// </summary>
        public double GetDistance(int round = -1)
        {
            var ret = this.Point0.DistanceTo(this.Point1);
            if (round >= 0)
            {
                ret = Math.Round(ret, round);
            }

            return ret;
        }

        public Line ToLine(Document document)
        {
            try
            {
                var ret = MyGeometry.NewLineBound(document.Application.Create, this.Point0, this.Point1);
                return ret;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaaaa  ", ex, this);
            }

            return null;
        }

        /// <summary>
        /// Starts the line at the point with the greater Z: Point0 at Z 0 and Point1 at Z 3 give a
        /// line from Point1 to Point0. Equal Z keeps Point0 first.
        /// </summary>
        public Line ToLinePositiveZ(Document document)
        {
            try
            {
                if (this.Point0.Z < this.Point1.Z)
                {
                    var ret = MyGeometry.NewLineBound(document.Application.Create, this.Point1, this.Point0);
                    return ret;
                }
                else
                {
                    var ret = MyGeometry.NewLineBound(document.Application.Create, this.Point0, this.Point1);
                    return ret;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaaaa  ", ex, this);
            }

            return null;
        }

        public XYZ GetVector()
        {
            return MyGeometry.GetVector(this.Point0, this.Point1);
        }
    }
}
