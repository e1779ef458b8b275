/*
 * Classifies how two Revit walls are joined by reading the elements each wall's location curve
 * reports at its two ends (indices 0 and 1), and gathers such joins into lists of
 * WallsToConnectJoin. The pairwise checks call a join end-to-end when each wall lists the other at
 * one of its ends, and T-type when only one of them does. The Investigate methods walk the joins
 * at a wall's ends and skip the wall itself and any pair already in the caller's list, in either
 * order. They append one record for each new joined pair, so calling them for every wall against
 * the same list records each pair once. All methods are static and share no state beyond that
 * list.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Tallenex.Revit.LE.Extentions.Common;
using Document = Autodesk.Revit.DB.Document;
using System.Linq;

namespace Tallenex.Revit.LE.Extentions.BID.WallJoins
{
    using Revit = Tallenex.Revit.LE.Extentions.BID.WallJoins.Enums;

    public class WallConnections
    {
        /// <summary>
        /// Convenience overload for callers that only need a yes/no answer; the connection type is
        /// computed and discarded.
        /// </summary>
        public static bool IsConnecting(Wall wall0, Wall wall1)
        {
            Revit.WallConnectionType wtc;
            return IsConnecting(wall0, wall1, out wtc);
        }

        /// <summary>
        /// The out type is preset to EndToEnd, so it still reads EndToEnd when the method returns
        /// false; callers should look at the type only after a true result.
        /// </summary>
        public static bool IsConnecting(Wall wall0, Wall wall1, out Revit.WallConnectionType wtc)
        {
            wtc = Revit.WallConnectionType.EndToEnd;
            // Both walls must have a LocationCurve: the explicit casts throw for any other
            // Location type, and a null Location fails at the first get_ElementsAtJoin call.
            var ls0 = (LocationCurve)wall0.Location;
            var ls1 = (LocationCurve)wall1.Location;

            bool foundWall0End = false;
            bool foundWall1End = false;

            // find whether wall1 is connected to either end of wall0
            for (int i = 0; i < 2; i++)
            {
                // Index 0 and 1 are the two ends of the location curve; the break below leaves
                // only the inner foreach, so end 1 is still checked after a match at end 0.
                ElementArray wallsJoined = ls0.get_ElementsAtJoin(i);

                foreach (Element element in wallsJoined)
                {
                    if (element.Id == wall1.Id)
                    {
                        foundWall0End = true;
                        break;
                    }
                }
            }

            // find whether wall0 is connected to either end of wall1
            for (int i = 0; i < 2; i++)
            {
                ElementArray wallsJoined = ls1.get_ElementsAtJoin(i);
                foreach (Element element in wallsJoined)
                {
                    if (element.Id == wall0.Id)
                    {
                        foundWall1End = true;
                        break;
                    }
                }
            }

            // Example: if A's end 1 touches B's end 0, each wall lists the other, so the result is
            // EndToEnd. If A's end meets the middle of B, only A lists B, so the result is TType.
            if (foundWall0End && foundWall1End)
            {
                // wall ends are adjacent
                wtc = Revit.WallConnectionType.EndToEnd;
                return true;
            }

            if (foundWall0End || foundWall1End)
            {
                wtc = Revit.WallConnectionType.TType;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Investigates walls' connections given a wallInQuestion wall
        /// </summary>
        /// <param name="listWallsToConnect">Retuned list of walls to connect</param>
        /// <param name="wallInQuestion">Wall in question</param>
        /// <param name="explodeWalls">list of walls to search through (this may already be exploded walls)</param>
        public static void InvestigateWallsConnections(List<WallsToConnectJoin> listWallsToConnect,
            Wall wallInQuestion, List<Wall> explodeWalls)
        {
            // Each end of wallInQuestion is scanned in turn, and i is later used to take that
            // end's point for the record.
            var locationCurve = (LocationCurve)wallInQuestion.Location;
            for (int i = 0; i < 2; i++)
            {
                var connectingJoin = locationCurve.get_ElementsAtJoin(i);
                foreach (Element element in connectingJoin)
                {
                    var connectingWall = element as Wall;
                    if (connectingWall != null)
                    {
                        // Only joined walls that are also in explodeWalls are kept, matched by
                        // integer id. A duplicate id in that list is harmless, because the first
                        // match adds the pair and the duplicate check then rejects the repeat.
                        foreach (var wall in explodeWalls)
                        {

                            if ((wall.Id.IntegerValue == connectingWall.Id.IntegerValue) &&
                                (wallInQuestion.Id.IntegerValue != wall.Id.IntegerValue))
                            {

                                // The scan runs over the whole list without stopping early and
                                // treats (A,B) and (B,A) as the same pair. This lets a pair added
                                // while B was the wall in question suppress it again when A is
                                // examined.
                                bool alreadyInLst = false;
                                // ensures that both walls were not evalualted for a Connection EVER
                                foreach (var item in listWallsToConnect)
                                {
                                    if ((item.Wall0Id == wallInQuestion.Id.IntegerValue &&
                                         item.Wall1Id == wall.Id.IntegerValue) ||
                                        (item.Wall1Id == wallInQuestion.Id.IntegerValue &&
                                         item.Wall0Id == wall.Id.IntegerValue))
                                    {
                                        alreadyInLst = true;
                                    }
                                }

                                // define wall ends
                                int wall0End;
                                int wall1End;

                                Revit.WallConnectionType wtc;
                                Wall connector, connectsTo;

                                // ConnectingByEnds runs only for pairs not yet listed. A wall
                                // joined at both ends of wallInQuestion is therefore recorded
                                // once, at the first end found (i = 0).
                                if (!alreadyInLst && ConnectingByEnds(wallInQuestion, wall, out wall0End, out wall1End, out wtc, out connector, out connectsTo))
                                {
                                    // The join point is the end of wallInQuestion being scanned.
                                    // connectsTo goes before connector, matching the order
                                    // ConnectingByEnds2 uses for the last two constructor
                                    // arguments.
                                    listWallsToConnect.Add(new WallsToConnectJoin(
                                        wallInQuestion, wall, wall0End, wall1End,
                                        Tallenex.Revit.LE.Extentions.Common.MyGeometry.GetEndPoint(locationCurve.Curve, i), wtc, connectsTo, connector));
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Investigates walls' connections given a wallInQuestion wall
        /// </summary>
        /// <param name="listWallsToConnect">Retuned list of walls to connect</param>
        /// <param name="wallInQuestion">Wall in question</param>
        /// <param name="explodeWalls">list of walls to search through (this may already be exploded walls)</param>
        public static void InvestigateWallsConnections2(List<WallsToConnectJoin> listWallsToConnect,
            Wall wallInQuestion, List<Wall> explodeWalls)
        {
            // Same walk as InvestigateWallsConnections, except that every wall joined at either
            // end is considered, whether or not it appears in explodeWalls.
            var locationCurve = (LocationCurve)wallInQuestion.Location;
            for (int i = 0; i < 2; i++)
            {
                var connectingJoin = locationCurve.get_ElementsAtJoin(i);
                foreach (Element element in connectingJoin)
                {
                    var connectingWall = element as Wall;
                    // The self-check is done here on the joined element, since there is no second
                    // list to filter against.
                    if (connectingWall != null &&
                        wallInQuestion.Id.IntegerValue != connectingWall.Id.IntegerValue)
                    {

                        bool alreadyInLst = false;
                        // ensures that both walls were not evalualted for a Connection EVER
                        foreach (var item in listWallsToConnect)
                        {
                            if ((item.Wall0Id == wallInQuestion.Id.IntegerValue &&
                                 item.Wall1Id == connectingWall.Id.IntegerValue) ||
                                (item.Wall1Id == wallInQuestion.Id.IntegerValue &&
                                 item.Wall0Id == connectingWall.Id.IntegerValue))
                            {
                                alreadyInLst = true;
                            }
                        }

                        // define wall ends
                        int wall0End;
                        int wall1End;
                        Revit.WallConnectionType wtc;
                        Wall connector, connectsTo;

                        if (!alreadyInLst && ConnectingByEnds(wallInQuestion, connectingWall, out wall0End, out wall1End, out wtc, out connector, out connectsTo))
                        {
                            listWallsToConnect.Add(new WallsToConnectJoin(
                                wallInQuestion, connectingWall, wall0End, wall1End,
                                Tallenex.Revit.LE.Extentions.Common.MyGeometry.GetEndPoint(locationCurve.Curve, i), wtc, connectsTo, connector));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Investigates walls' connections given a wallInQuestion wall
        /// </summary>
        /// <param name="connectingWalls">Retuned list of walls to connect</param>
        /// <param name="wallInQuestion">Wall in question</param>
        /// <param name="allWalls">list of walls to search through (this may already be exploded walls)</param>
        public static void InvestigateWallsConnections22(ref List<WallsToConnectJoin> connectingWalls,
            Wall wallInQuestion, List<Wall> allWalls)
        {
            // The location curve comes from MyGeometry.GetLocationCurve instead of a direct cast
            // of Location.
            var locationCurve = Tallenex.Revit.LE.Extentions.Common.MyGeometry.GetLocationCurve(wallInQuestion);
            for (int i = 0; i < 2; i++)
            {
                var connectingJoin = locationCurve.get_ElementsAtJoin(i);
                foreach (Element element in connectingJoin)
                {
                    var connectingWall = element as Wall;
                    
                    if (connectingWall != null && connectingWall.Id.IntegerValue != wallInQuestion.Id.IntegerValue)
                    {
                        // Pair matching is delegated to IsConnectionEqualTo on each existing
                        // record, in place of the manual id comparison used in the older variants.
                        if(connectingWalls.Any(x => x.IsConnectionEqualTo(wallInQuestion, connectingWall)))
                            continue;

                        WallsToConnectJoin wtcj = null;
                        // Records built by ConnectingByEnds2 carry XYZ.Zero as their point, so
                        // unlike the older variants this list holds no join location.
                        if (ConnectingByEnds2(wallInQuestion, connectingWall, out wtcj))
                        {
                            connectingWalls.Add(wtcj);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans only the one end of wallInQuestion named by endType, with the same filtering and
        /// duplicate check as InvestigateWallsConnections22.
        /// </summary>
        public static void InvestigateWallsConnectionsOneEnd(ref List<WallsToConnectJoin> connectingWalls,
            Wall wallInQuestion, Revit.WallEndType endType)
        {
            var locationCurve = Tallenex.Revit.LE.Extentions.Common.MyGeometry.GetLocationCurve(wallInQuestion);
            // The enum value is cast straight to the join index, so endType must map to 0 or 1 for
            // get_ElementsAtJoin.
            var connectingJoin = locationCurve.get_ElementsAtJoin((int)endType);
            foreach (Element element in connectingJoin)
            {
                var connectingWall = element as Wall;

                if (connectingWall != null && connectingWall.Id.IntegerValue != wallInQuestion.Id.IntegerValue)
                {
                    if (connectingWalls.Any(x => x.IsConnectionEqualTo(wallInQuestion, connectingWall)))
                       continue;

                    WallsToConnectJoin wtcj = null;
                    if (ConnectingByEnds2(wallInQuestion, connectingWall, out wtcj))
                    {
                        connectingWalls.Add(wtcj);
                    }
                }
            }
        }

        /// <summary>
        /// Is wall0 connecting connecting to wall1 and which end connects (end:0 or end:1)
        /// </summary>
        /// <param name="wall0">Wall0</param>
        /// <param name="wall1">Wall1</param>
        /// <param name="wall0End">Wall 0 End (-1 does mean missing)</param>
        /// <param name="wall1End">Wall 1 End (-1 does mean missing)</param>
        /// <returns>Returns true if the walls are joined</returns>
        public static bool ConnectingByEnds(Wall wall0, Wall wall1, out int wall0End, out int wall1End, out Revit.WallConnectionType wtc,
            out Wall connector, out Wall connectsTo)
        {
            // All outputs are preset so that every path assigns them: ends are -1 and the
            // connector walls null unless a T-type join is found.
            connector = null; 
            connectsTo = null;
            wtc = Revit.WallConnectionType.EndToEnd;

            wall0End = -1;
            wall1End = -1;
            var ls0 = (LocationCurve)wall0.Location;
            var ls1 = (LocationCurve)wall1.Location;

            bool foundWall0End = false;
            bool foundWall1End = false;

            // find whether wall1 is connected to either end of wall0
            for (int i = 0; i < 2; i++)
            {
                ElementArray wallsJoined = ls0.get_ElementsAtJoin(i);

                foreach (Element element in wallsJoined)
                {
                    if (element.Id == wall1.Id)
                    {
                        // If wall1 is joined at both ends of wall0, end 1 overwrites end 0, so the
                        // reported end is the last one found.
                        wall0End = i;
                        foundWall0End = true;
                        break;
                    }
                }
            }

            // find whether wall0 is connected to either end of wall1
            for (int i = 0; i < 2; i++)
            {
                ElementArray wallsJoined = ls1.get_ElementsAtJoin(i);
                foreach (Element element in wallsJoined)
                {
                    if (element.Id == wall0.Id)
                    {
                        wall1End = i;
                        foundWall1End = true;
                        break;
                    }
                }
            }

            if (foundWall0End && foundWall1End)
            {
                // wall ends are adjacent
                wtc = Revit.WallConnectionType.EndToEnd;
                return true;
            }

            // Example: wall0's end 1 meets the side of wall1. Only wall0 lists wall1, giving
            // wall0End = 1, wall1End = -1, TType, connector = wall0 and connectsTo = wall1.
            if (foundWall0End || foundWall1End)
            {
                wtc = Revit.WallConnectionType.TType;
                if (foundWall0End)
                {
                    connector = wall0;
                    connectsTo = wall1;
                }
                else
                {
                    connector = wall1;
                    connectsTo = wall0;
                }
                return true;
            }
            return false;
        }

        public static bool ConnectingByEnds2(Wall wall0, Wall wall1, out WallsToConnectJoin wtcj)
        {
            // Both end types start as Invalid and stay Invalid unless the other wall is found at
            // one of this wall's ends.
            wtcj = null;

            var wallEndType0 = Revit.WallEndType.Invalid;
            var wallEndType1 = Revit.WallEndType.Invalid;

            // Find whether wall0's ends are connected to wall1
            for (int i = 0; i < 2; i++)
            {
                // The loop does not stop on a match, so when the other wall is listed at both
                // ends, index 1 overwrites index 0.
                var wallsJoined = ((LocationCurve)wall0.Location).get_ElementsAtJoin(i);
                if (wallsJoined.Cast<Element>().Any(e0 => e0.Id == wall1.Id))
                    wallEndType0 = (Revit.WallEndType)i;
            }

            // Find whether wall1's ends are connected to wall0
            for (int i = 0; i < 2; i++)
            {
                var wallsJoined = ((LocationCurve)wall1.Location).get_ElementsAtJoin(i);
                if (wallsJoined.Cast<Element>().Any(e1 => e1.Id == wall0.Id))
                    wallEndType1 = (Revit.WallEndType) i;
            }

            // An end counts as found when its value does not carry the Invalid flag. If both walls
            // found each other, the join is end-to-end and has no connector walls.
            if (!wallEndType0.HasFlag(Revit.WallEndType.Invalid) && !wallEndType1.HasFlag(Revit.WallEndType.Invalid))
            {
                // wall ends are adjacent
                wtcj = new WallsToConnectJoin(wall0, wall1, wallEndType0, wallEndType1, XYZ.Zero, Revit.WallConnectionType.EndToEnd, null, null);
                return true;
            }

            if (!wallEndType0.HasFlag(Revit.WallEndType.Invalid) || !wallEndType1.HasFlag(Revit.WallEndType.Invalid))
            {
                // The wall whose end touches the other is passed last: wall0 when its end found
                // wall1, otherwise wall1. The wall it joins into comes just before it.
                if(!wallEndType0.HasFlag(Revit.WallEndType.Invalid))
                    wtcj = new WallsToConnectJoin(wall0, wall1, wallEndType0, wallEndType1, XYZ.Zero, Revit.WallConnectionType.TType, wall1, wall0);
                else
                    wtcj = new WallsToConnectJoin(wall0, wall1, wallEndType0, wallEndType1, XYZ.Zero, Revit.WallConnectionType.TType, wall0, wall1);
                return true;
            }

            return false;
        }
    }
}
