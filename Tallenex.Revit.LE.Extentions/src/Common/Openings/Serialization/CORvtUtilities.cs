/*
 * Builds an offset copy of a four-edge closed outline. CheckRectangleLines makes two unbound guide
 * lines through opposite corners, then calls GetOffsetLine once per edge, pairing each edge with
 * the edge that follows it. GetOffsetLine checks that the pair meets end to start at a right
 * angle, shifts the first edge sideways by the offset, and clips it where it crosses both guide
 * lines. Any failed check or exception becomes a false return instead of propagating.
 */
namespace Tallenex.Revit.LE.Extentions.Common.Openings.Serialization
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;

    /// <summary>
    /// Stateless holder; both methods are static and use the command data only to reach the
    /// application's geometry factory.
    /// </summary>
    public class CORvtUtilities
    {

        /// <summary>
        /// Checking rectangle for offset.
        /// </summary>
        /// <param name="lines">Rectangle.</param>
        /// <param name="offset">Offset value.</param>
        /// <param name="curveArray">Offset rectangle.</param>
        /// <returns>Offset lines.</returns>
        public static bool CheckRectangleLines( ExternalCommandData commandData, List<Line> lines, double offset, ref CurveArray curveArray )
        {
            // Any exception while building or offsetting lines is swallowed and reported as false;
            // lines appended to curveArray before the failure stay there.
            try
            {
                XYZ normal = new XYZ( 0.0, 0.0, -1.0 );

                // Only exactly four edges are accepted; any other count returns false without
                // touching curveArray.
                if ( lines.Count != 4 )
                {
                    return false;
                }

                // Building a temporary rectangle from 4 points
                Line tmpLine0 = commandData.Application.Application.Create.NewLineUnbound( MyGeometry.GetEndPoint( lines[0], 0 ), ( MyGeometry.GetEndPoint( lines[0], 0 ) - MyGeometry.GetEndPoint( lines[1], 1 ) ).Normalize() );
                // With edges A→B, B→C, C→D and D→A, tmpLine0 runs through A along A−C and tmpLine1
                // runs through B along B−D, so the two guide lines are the outline's diagonals.
                Line tmpLine1 = commandData.Application.Application.Create.NewLineUnbound( MyGeometry.GetEndPoint( lines[0], 1 ), ( MyGeometry.GetEndPoint( lines[0], 1 ) - MyGeometry.GetEndPoint( lines[2], 1 ) ).Normalize() );
                Line offsetLine = null;

                // 1. Calculating offsetLine
                if ( !GetOffsetLine( commandData, normal, lines[lines.Count - 1], lines[0], offset, tmpLine0, tmpLine1, out offsetLine ) )
                {
                    return false;
                }

                // The closing edge lines[3] is offset first, paired with lines[0] as its
                // successor, so curveArray receives the edges in the order 3, 0, 1, 2.
                curveArray.Append( offsetLine as Curve );

                // Each remaining edge i is paired with edge i+1; because each pairing checks that
                // the edges connect, the whole loop must be closed and right-angled.
                for ( int i = 0; i < lines.Count - 1; i++ )
                {
                    offsetLine = null;

                    if ( !GetOffsetLine( commandData, normal, lines[i], lines[i + 1], offset, tmpLine0, tmpLine1, out offsetLine ) )
                    {
                        return false;
                    }

                    curveArray.Append( offsetLine as Curve );
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Method for offset two lines.
        /// </summary>
        /// <param name="normal">Normal for PLane</param>
        /// <param name="line0">Line for offset.</param>
        /// <param name="line1">Line for offset.</param>
        /// <param name="offset">Offset value.</param>
        /// <param name="offsetLine">Ofseted line (out).</param>
        /// <returns>Checking.</returns>
        private static bool GetOffsetLine( ExternalCommandData commandData, XYZ normal, Line line0, Line line1, double offset, Line line10, Line line11, out Line offsetLine )
        {
            try
            {
                // Assigned first so the out parameter has a value on every early return.
                offsetLine = null;

                XYZ startPoint0 = MyGeometry.GetEndPoint( line0, 0 );
                XYZ endPoint0 = MyGeometry.GetEndPoint( line0, 1 );
                XYZ startPoint1 = MyGeometry.GetEndPoint( line1, 0 );
                XYZ endPoint1 = MyGeometry.GetEndPoint( line1, 1 );

                XYZ lineVec0 = ( endPoint0 - startPoint0 ).Normalize();
                XYZ lineVec1 = ( endPoint1 - startPoint1 ).Normalize();

                // The second edge must start where the first ends, within 0.001 on each
                // coordinate; otherwise the pair is rejected.
                if ( Math.Abs( startPoint1.X - endPoint0.X ) > 0.001 ||
                     Math.Abs( startPoint1.Y - endPoint0.Y ) > 0.001 ||
                     Math.Abs( startPoint1.Z - endPoint0.Z ) > 0.001 )
                {
                    return false;
                }

                // Checking angle
                if ( Math.Abs( lineVec0.AngleTo( lineVec1 ) - Math.PI/2.0 ) > 0.001 )
                {
                    // Reached when the two edge directions differ from a right angle by more than
                    // 0.001 radians.
                    return false;
                }

                // Offset original line to only one side
                Line lineWithOffset = commandData.Application.Application.Create.NewLineUnbound( startPoint0 + lineVec1 * ( -1 ) * offset, lineVec0 );

                // The shifted line keeps the first edge's direction and is moved by offset
                // opposite to the next edge's direction, so a positive offset moves it away from
                // the side the next edge runs toward.
                XYZ intersectionPoint = null;
                // Calculating intersection of offsetting line with first opposite line
                IntersectionResultArray interResArray;
                // For the outline (0,0)→(4,0)→(4,2)→(0,2) with offset 1, the shifted first edge is
                // y = −1, which meets the diagonal through (0,0) and (4,2) at (−2,−1).
                lineWithOffset.Intersect( line10, out interResArray );

                // Exactly one crossing is required; a guide line that is parallel to the shifted
                // line or lies on it fails here.
                if ( interResArray.Size != 1 )
                {
                    return false;
                }
                
                // The array holds one result at this point, so the loop just takes that point.
                foreach ( IntersectionResult result in interResArray )
                {
                    intersectionPoint = result.XYZPoint;
                }

                XYZ intersectionPoint2 = null;
                // Calculating intersection of offsetting line with second opposite line
                interResArray =null;
                // In the same example the shifted edge meets the diagonal through (4,0) and (0,2)
                // at (6,−1).
                lineWithOffset.Intersect( line11, out interResArray );

                if ( interResArray.Size != 1 )
                {
                    return false;
                }

                foreach ( IntersectionResult result in interResArray )
                {
                    intersectionPoint2 = result.XYZPoint;
                }                

                XYZ newLineVector = ( intersectionPoint2 - intersectionPoint ).Normalize();

                // Calculating result offseted line
                if ( lineVec0.IsAlmostEqualTo( newLineVector ) )
                {
                    // The ends are ordered so that the offset edge runs the same way as the
                    // original edge, giving (−2,−1) to (6,−1) in the example.
                    offsetLine = MyGeometry.NewLineBound( commandData.Application.Application.Create, intersectionPoint, intersectionPoint2 );
                }
                else if ( lineVec0.IsAlmostEqualTo( newLineVector * (-1) ) )
                {
                    // Crossings found in reverse order are swapped to keep the original edge
                    // direction.
                    offsetLine = MyGeometry.NewLineBound( commandData.Application.Application.Create, intersectionPoint2, intersectionPoint );
                }
                else
                {
                    // Reached when the two crossings do not lie along the edge's direction either
                    // way.
                    offsetLine = null;
                    return false;
                }
            }
            catch
            {
                offsetLine = null;
                return false;
            }


            return true;
        }
        
    }
}
