/*
 * Splits selected layered walls into one new wall per replacement wall type and reconnects the
 * pieces where the walls met. Explode and ExplodeTransaction each build a WallInformation for
 * every usable wall and record its joins with other selected walls as WallsToConnect. They then
 * offset the wall's curve once per replacement type into NewWallInformation plans, keyed by wall
 * id, and trim the plans against each other. Finally they delete the originals and create,
 * reparameterize and re-host the new walls. ConnectWall, ConnectWallTType and ConnectWallTType2
 * edit the shared plan objects in place, guided by each plan's WasConnected flag. Single-layer
 * originals are kept and extended rather than rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.BID.WallJoins;
using Tallenex.Revit.LE.Extentions.BID.WallJoins.Enums;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.ExplodeWall
{
    public class CommandRunner
    {
        /// <summary>
        /// Name-to-type cache used by GetNewWallType. A name found here is returned at once. Each
        /// type that method finds by exact name or builds successfully is added under the requested
        /// name. Membrane requests are never cached, because their duplicate is deleted again and
        /// null is returned, so each such request repeats the full scan.
        /// </summary>
        private Dictionary<string, WallType> wallTypes;
        /// <summary>
        /// Set once by the constructor. Every geometry factory call (Application.Create) and every
        /// SubTransaction below reaches the application and active document through it.
        /// </summary>
        private ExternalCommandData commandData;
        public ExternalCommandData CommandData
        {
            get { return commandData; }
        }

        /// <summary>
        /// Taken from the active UI document at construction. Element edits use this field, while
        /// SubTransactions are opened on commandData's current active document, so the active
        /// document must stay the same for a whole run.
        /// </summary>
        private Document document;
        public Document Document
        {
            get { return document; }
        }

        /// <summary>
        /// When true, ConnectWallTType and ConnectWallTType2 shift an original wall by 0.0001 along
        /// its line direction after its location curve is replaced. Nothing here sets it, so it
        /// stays false unless a caller sets it; exceptions from the shift are swallowed.
        /// </summary>
        public bool useMove;

        public bool enableJoinOnRuntime = true;
        
        /// <summary>
        /// Requires an open active UI document, since the document is read through ActiveUIDocument
        /// immediately. Each runner starts with an empty wall type cache, so types built by one
        /// runner are not remembered by another, apart from the exact-name lookup in
        /// GetNewWallType.
        /// </summary>
        public CommandRunner(ExternalCommandData commandData)
        {
            this.commandData = commandData;
            this.document = commandData.Application.ActiveUIDocument.Document;
            wallTypes = new Dictionary<string, WallType>();
        }

        /// <summary>
        /// Runs the whole split with no localized captions. Step order matters: read every wall's
        /// geometry and joins first, then plan the new curves, then trim the corners and the
        /// T-junctions, then delete the originals, and finally create the new walls. The joins
        /// and the trimming read the original walls, so they must run before those walls are
        /// deleted. The caller must already have a transaction open, because only SubTransactions
        /// are started here.
        /// </summary>
        public void Explode(IList<Element> elements)
        {
            // Walls that will be split, in selection order; this order also drives deletion.
            List<WallInformation> list = new List<WallInformation>();
            // Junctions between pairs of walls in list, filled by InvestigateWallsConnections with
            // each unordered pair at most once.
            List<WallsToConnect> list0 = new List<WallsToConnect>();
            // Per original wall id, the planned layer walls in the order of that wall's
            // NewWallTypeList. The lists are shared with the connect steps, which replace each
            // plan's Curve in place.
            Dictionary<int, List<NewWallInformation>> dictNewWallInformation = new Dictionary<int, List<NewWallInformation>>();

            // The marquee style runs while walls are collected and junctions found, since no count
            // is known yet.
            FormProgressThread.Start("Explode wall");
            FormProgressThread.ProgressStatus("Collecting walls");
            FormProgressThread.ProgressMargue();
            // A wall is kept only when its type has a compound structure with a layer list, its
            // WallInformation reports a line or arc location, and replacement types were found.
            // Any other element, including non-walls, is skipped without notice.
            foreach (Element element in elements)
            {
                if (element is Wall)
                {
                    Wall wall = element as Wall;
                    CompoundStructure compoundStructure = wall.WallType.GetCompoundStructure();
                    if (compoundStructure != null)
                    {
                        IList<CompoundStructureLayer> layers = compoundStructure.GetLayers();
                        if (layers != null)
                        {
                            WallInformation wi = new WallInformation(this, wall);
                            if (wi.IsArc || wi.IsLine)
                                if (wi.NewWallTypeFound)
                                    list.Add(wi);
                        }
                    }
                }
            }

            // Only joins with other walls in list are recorded, so a wall joined to an unselected
            // wall is split without trimming against it.
            foreach (var wi in list)
            {
                InvestigateWallsConnections(list0, wi.Wall, list);
            }
            FormProgressThread.ProgressComment("");
            FormProgressThread.ProgressStatus("Calculating new walls");
            FormProgressThread.ProgressMargue();
            foreach (WallInformation wi in list)
            {
                // The empty list is registered before planning so a wall whose types yield no
                // layers still has an entry for the junction lookups below. The same wall must not
                // be passed twice, or Add throws on the repeated id.
                List<NewWallInformation> listNWI = new List<NewWallInformation>();
                dictNewWallInformation.Add(wi.WallId, listNWI);

                // Running sum of the widths already placed, so each layer is stacked next to the
                // previous one across the total thickness.
                double incXYZ = 0.0;
                foreach (WallType nwt in wi.NewWallTypeList)
                {
                    CompoundStructure cs = nwt.GetCompoundStructure();
                    if (cs != null)
                    {
                        IList<CompoundStructureLayer> layers = cs.GetLayers();
                        if (layers != null)
                        {
                            // Only the first layer of each replacement type is read, so each type
                            // is expected to hold one layer, and an empty layer list would throw
                            // here.
                            double width = layers[0].Width;
                            // Signed offset of this layer's centre from wi.Curve along
                            // wi.Orientation. With a total of 0.9 and widths 0.3, 0.4 and 0.2, the
                            // offsets are 0.3 (−0.15−0+0.45), −0.05 (−0.2−0.3+0.45) and −0.35
                            // (−0.1−0.7+0.45). The first type in the list therefore lands furthest
                            // toward the Orientation side.
                            double centerFromBottom = (-0.5 * width) - incXYZ + (wi.TotalThickness / 2.0);

                            Curve curve = null;
                            if (wi.IsArc)
                            {

                                // The new arc is rebuilt through three shifted points: the two
                                // ends and the midpoint at normalized parameter 0.5.
                                Autodesk.Revit.DB.XYZ middle = (wi.Curve as Arc).Evaluate(0.5, true);
                                Autodesk.Revit.DB.XYZ center = (wi.Curve as Arc).Center;
                                double radius = (wi.Curve as Arc).Radius;
                                Autodesk.Revit.DB.XYZ pEnd = MyGeometry.GetEndPoint(wi.Curve, 0) + wi.Orientation;
                                XYZ o, a0, a1;

                                // Stepping one unit along Orientation from the start and landing
                                // outside the radius means Orientation points away from the
                                // centre. The sign is flipped then, so a positive offset always
                                // moves toward the Orientation side. For example, with radius 10,
                                // outward Orientation and an offset of 0.3, each point moves 0.3
                                // outward and the new arc has radius 10.3.
                                if (pEnd.DistanceTo(center) > radius)
                                {
                                    a0 = (center - MyGeometry.GetEndPoint(wi.Curve, 0)).Normalize() * -centerFromBottom;
                                    a1 = (center - MyGeometry.GetEndPoint(wi.Curve, 1)).Normalize() * -centerFromBottom;
                                    o = (center - middle).Normalize() * -centerFromBottom;
                                }
                                else
                                {
                                    a0 = (center - MyGeometry.GetEndPoint(wi.Curve, 0)).Normalize() * centerFromBottom;
                                    a1 = (center - MyGeometry.GetEndPoint(wi.Curve, 1)).Normalize() * centerFromBottom;
                                    o = (center - middle).Normalize() * centerFromBottom;
                                }

                                // The three points are shifted radially by the same amount, so the
                                // result is concentric with the original arc and keeps its sweep.
                                curve = MyGeometry.NewArc(commandData.Application.Application.Create,
                                    MyGeometry.GetEndPoint(wi.Curve, 0) + a0, MyGeometry.GetEndPoint(wi.Curve, 1) + a1, middle + o);
                            }

                            if (wi.IsLine)
                            {
                                XYZ d = wi.Orientation * centerFromBottom;
                                curve = MyGeometry.NewLineBound(commandData.Application.Application.Create,
                                    MyGeometry.GetEndPoint(wi.Curve, 0) + d, MyGeometry.GetEndPoint(wi.Curve, 1) + d);
                            }

                            // incXYZ grows only after the plan is stored, so the current layer's
                            // own width is not counted in its own offset.
                            listNWI.Add(new NewWallInformation(nwt, wi, curve, this));
                            incXYZ += width;
                        }
                    }
                }
            }

            // First pass: every junction that is not a T (corners and end-to-end joins) pairs
            // layers of the two walls and trims them to a shared point. Both ids are always
            // present in the dictionary because junctions are only recorded between walls in list.
            foreach (WallsToConnect wallsToConnect in list0)
            {
                if (wallsToConnect.WallConenctionType != WallConnectionType.TType)
                {
                    List<NewWallInformation> listNWI = dictNewWallInformation[wallsToConnect.Wall0Id];
                    List<NewWallInformation> listNWI2 = dictNewWallInformation[wallsToConnect.Wall1Id];

                    // Resetting WasConnected makes the first trim at this junction always replace
                    // each layer's curve. Later trims of the same layer at this junction only take
                    // effect when they lengthen it.
                    ClearWasConnected(listNWI);
                    ClearWasConnected(listNWI2);

                    // Creating copies
                    listNWI = listNWI.ToList();
                    // The copies let the Reverse, swap and null padding below reorder freely
                    // without changing the stored lists. The NewWallInformation objects are still
                    // shared, so curve edits made through the copies persist.
                    listNWI2 = listNWI2.ToList();

                    // For two straight walls whose orientations face opposite sides of the corner
                    // (see IsWrapped), one wall's order is reversed so that layer i on each wall
                    // lies on the same side.
                    if (wallsToConnect.IsLine0 && wallsToConnect.IsLine1 && IsWrapped(wallsToConnect))
                        listNWI.Reverse();

                    // With equal layer sets the layers pair by index. This relies on both walls
                    // having the same number of plans, since listNWI2[i] is indexed directly.
                    if (!wallsToConnect.Different)
                    {
                        for (int i = 0; i < listNWI.Count; ++i)
                        {
                            NewWallInformation w0 = listNWI[i];
                            NewWallInformation w1 = listNWI2[i];

                            ConnectWall(w0, w1, wallsToConnect.OriginalPoint);
                        }
                    }
                    else
                    {
                        // The longer list becomes arr1, and the shorter one is padded with nulls
                        // to the same length, so every layer of the longer wall has a slot to
                        // match against.
                        if (listNWI.Count < listNWI2.Count)
                        {
                            List<NewWallInformation> auxList = listNWI;
                            listNWI = listNWI2;
                            listNWI2 = auxList;
                        }

                        int newCount = listNWI.Count - listNWI2.Count;
                        for (int i = 0; i < newCount; ++i)
                            listNWI2.Add(null);

                        NewWallInformation[] arr1 = listNWI.ToArray();
                        NewWallInformation[] arr2 = listNWI2.ToArray();

                        List<NewWallInformation[]> combinations = new List<NewWallInformation[]>();
                        // Every candidate arrangement of the padded list is scored against arr1,
                        // and the best one decides which layer each arr1 layer is trimmed against.
                        CombinationGenerator<NewWallInformation>.Generate(combinations, arr2, arr2.Length - 1);

                        // Starting at −1 makes the first combination win even with a score of 0.
                        // Later ones replace it only on a strictly higher score, so ties keep the
                        // earlier arrangement.
                        int c0BestMatch = -1;
                        NewWallInformation[] c0 = null;

                        foreach (NewWallInformation[] combination in combinations)
                        {
                            int score = ValuateCombination(arr1, combination);
                            if (score > c0BestMatch)
                            {
                                c0BestMatch = score;
                                c0 = combination;
                            }
                        }

                        // n carries the last non-null partner forward, and before any is seen it
                        // looks ahead to the next one. With c0 = [null, B, null], layer 0 looks
                        // ahead to B, layer 1 takes B and layer 2 keeps B, so all three meet B.
                        NewWallInformation n = null;
                        for (int i = 0; i < arr1.Length; ++i)
                        {
                            if (c0[i] != null)
                                n = c0[i];

                            if (n == null)
                                for (int j = i; j < c0.Length; ++j)
                                    if (c0[j] != null)
                                    {
                                        n = c0[j];
                                        break;
                                    }

                            if (n != null)
                                ConnectWall(arr1[i], n, wallsToConnect.OriginalPoint);
                        }
                    }
                }
            }

            // T-junctions are trimmed before the originals are deleted. Every edit inside runs in
            // one SubTransaction that is committed even if an exception escapes.
            SubTransaction connectTransaction = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
            connectTransaction.Start();
            try
            {
                foreach (WallsToConnect wallsToConnect in list0)
                {
                    if (wallsToConnect.WallConenctionType == WallConnectionType.TType)
                    {
                        List<NewWallInformation> listNWI = dictNewWallInformation[wallsToConnect.Wall0Id];
                        List<NewWallInformation> listNWI2 = dictNewWallInformation[wallsToConnect.Wall1Id];

                        try
                        {
                            // Junctions between two single-layer walls are left alone, since
                            // neither wall is rebuilt. If a plan list is empty, the index error is
                            // swallowed and the check is simply skipped.
                            if (listNWI[0].OriginalWall.OneLayerWall && listNWI2[0].OriginalWall.OneLayerWall)
                                continue;
                        }
                        catch
                        {
                        }

                        // Same reset-and-copy as the corner pass, so each layer of the connecting
                        // wall is trimmed fresh for this T.
                        ClearWasConnected(listNWI);
                        ClearWasConnected(listNWI2);

                        // Creating copies
                        listNWI = listNWI.ToList();
                        listNWI2 = listNWI2.ToList();

                        // connectorId names the wall whose end meets the other wall's side. Only
                        // that wall's layers are trimmed, all against a single layer of the other
                        // wall.
                        if (wallsToConnect.connectorId == wallsToConnect.Wall0Id)
                        {
                            NewWallInformation w1 = null;
                            double minDistance = double.MaxValue;
                            XYZ originWall0, originNwi, intersectPoint = null;
                            foreach (NewWallInformation nwi in listNWI2)
                            {
                                // The connector's first-layer endpoints are moved to the Z of the
                                // candidate layer's start, so distances are compared in plan at
                                // that layer's height.
                                originWall0 = MyGeometry.GetEndPoint(listNWI[0].Curve, 0);
                                originWall0 = new XYZ(originWall0.X, originWall0.Y, MyGeometry.GetEndPoint(nwi.Curve, 0).Z);
                                originNwi = MyGeometry.GetEndPoint(listNWI[0].Curve, 1);
                                originNwi = new XYZ(originNwi.X, originNwi.Y, MyGeometry.GetEndPoint(nwi.Curve, 0).Z);

                                XYZ pointOnWall = null;
                                // The connector endpoint farther from the candidate layer is
                                // taken, and the candidate with the smallest such distance wins.
                                // For a 5-long connector ending at a wall whose layers lie 0 and
                                // 0.3 beyond its end, the far-end distances are 5 and 5.3, so the
                                // layer facing the connector is picked.
                                if (nwi.Curve.Distance(originWall0) > nwi.Curve.Distance(originNwi))
                                    pointOnWall = originWall0;
                                else
                                    pointOnWall = originNwi;

                                if (nwi.Curve.Distance(pointOnWall) < minDistance)
                                {
                                    minDistance = nwi.Curve.Distance(pointOnWall);
                                    w1 = nwi;
                                    // For a curved connector, the endpoint is switched to the
                                    // other one before projecting, so the projection is taken from
                                    // the near end.
                                    if (listNWI[0].IsArc)
                                    {
                                        if (pointOnWall.IsAlmostEqualTo(originWall0))
                                            pointOnWall = originNwi;
                                        else if (pointOnWall.IsAlmostEqualTo(originNwi))
                                            pointOnWall = originWall0;
                                    }
                                    // intersectPoint is only used inside ConnectWallTType to
                                    // choose between two intersections with an arc.
                                    // Straight-to-straight trims ignore it.
                                    intersectPoint = MyGeometry.GetPointProjected(w1.Curve, pointOnWall);
                                }
                            }

                            // Every layer of the connector is extended or shortened to the same
                            // chosen layer, so all of them stop at the face nearest the connector.
                            for (int i = 0; i < listNWI.Count; ++i)
                            {
                                NewWallInformation w0 = listNWI[i];
                                ConnectWallTType(w0, w1, intersectPoint);
                            }
                        }
                        else if (wallsToConnect.connectorId == wallsToConnect.Wall1Id)
                        {

                            // Mirror of the branch above with the connector as wall 1. It has no
                            // arc endpoint switch.
                            NewWallInformation w0 = null;
                            double minDistance = double.MaxValue;
                            XYZ originWall0, originNwi, intersectPoint = null;
                            foreach (NewWallInformation nwi in listNWI)
                            {
                                originWall0 = MyGeometry.GetEndPoint(listNWI2[0].Curve, 0);
                                originWall0 = new XYZ(originWall0.X, originWall0.Y, MyGeometry.GetEndPoint(nwi.Curve, 0).Z);
                                originNwi = MyGeometry.GetEndPoint(listNWI2[0].Curve, 1);
                                originNwi = new XYZ(originNwi.X, originNwi.Y, MyGeometry.GetEndPoint(nwi.Curve, 0).Z);

                                XYZ pointOnWall = null;
                                if (nwi.Curve.Distance(originWall0) > nwi.Curve.Distance(originNwi))
                                    pointOnWall = originWall0;
                                else
                                    pointOnWall = originNwi;

                                if (nwi.Curve.Distance(pointOnWall) < minDistance)
                                {
                                    minDistance = nwi.Curve.Distance(pointOnWall);
                                    w0 = nwi;
                                    intersectPoint = MyGeometry.GetPointProjected(w0.Curve, pointOnWall);
                                }
                            }

                            for (int i = 0; i < listNWI2.Count; ++i)
                            {
                                NewWallInformation w1 = listNWI2[i];
                                ConnectWallTType(w1, w0, intersectPoint);
                            }
                        }
                    }
                }
            }
            finally
            {
                connectTransaction.Commit();
            }

            // Originals that are single-layer are kept, because their plans are skipped at
            // creation and the T trims have already moved their location curves.
            FormProgressThread.ProgressStatus("Deleting walls");
            FormProgressThread.ProgressInit(list.Count);
            int j2 = 0;
            foreach (WallInformation wi in list)
            {
                if (!wi.OneLayerWall)
                    Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.DeleteElement(document, wi.Wall);
                FormProgressThread.ProgressNext();
                FormProgressThread.ProgressComment("Deleting wall " + ++j2 + " out of " + list.Count);
            }

            FormProgressThread.ProgressStatus("Creating walls");
            FormProgressThread.ProgressInit(dictNewWallInformation.Values.Count);
            int j3 = 0;
            // The opening placement rule is read once per run and applied to every new wall.
            DecomposeWallsConfiguration dwc = DecomposeWallsConfiguration.GetConfiguration();

            // One iteration per original wall. hostedElementAdded limits copying of that wall's
            // doors and windows to the first layer wall that qualifies and actually receives an
            // instance.
            foreach (List<NewWallInformation> listNWi in dictNewWallInformation.Values)
            {
                bool hostedElementAdded = false;

                foreach (NewWallInformation newWallInformation in listNWi)
                {
                    if (newWallInformation != null)
                    {
                        // Plans of single-layer originals are not built, because the original wall
                        // stays in place.
                        if (!newWallInformation.OriginalWall.OneLayerWall)
                        {
                            // Each new wall gets its own SubTransaction, committed after creation
                            // and again after the parameters are restored.
                            SubTransaction subTransaction = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
                            subTransaction.Start();

                            WallInformation wi = newWallInformation.OriginalWall;
                            Autodesk.Revit.DB.Wall wall = null;

                            // Non-cyclic curves are built from the plan's profile with the
                            // original orientation. Cyclic curves use the curve overload with the
                            // original height.
                            if (!newWallInformation.Curve.IsCyclic)
                                wall = Tallenex.Revit.LE.Extentions.Common.ElementUtil.NewWall(document, newWallInformation.Profile,
                                    newWallInformation.NewWallType, wi.Level, false, wi.Orientation);
                            else
                                wall = Tallenex.Revit.LE.Extentions.Common.ElementUtil.NewWall(document, newWallInformation.Curve,
                                    newWallInformation.NewWallType, wi.Level, wi.Height, 1.0, false, false);
                            
                            // Joins are turned off at both ends while the planned curve is
                            // written, then turned back on, so the trimmed curve is applied with
                            // no end joins in force.
                            WallUtils.DisallowWallJoinAtEnd(wall, 0);
                            WallUtils.DisallowWallJoinAtEnd(wall, 1);
                            (wall.Location as LocationCurve).Curve = newWallInformation.Curve;
                            WallUtils.AllowWallJoinAtEnd(wall, 0);
                            WallUtils.AllowWallJoinAtEnd(wall, 1);
                            ElementTransformUtilities.MoveElement(wall, XYZ.Zero, true);
                            
                            XYZ orientation = wi.Orientation;
                            try
                            {
                                // If the new wall faces the other way from the original, it is
                                // deleted and rebuilt with the negated orientation, then flipped
                                // if it still differs. Any exception during this check leaves the
                                // wall as first built.
                                if (wall.Orientation != null)
                                    if (!wall.Orientation.IsAlmostEqualTo(orientation) && !newWallInformation.Curve.IsCyclic)
                                    {
                                        Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.DeleteElement(document, wall);
                                        if (!newWallInformation.Curve.IsCyclic)
                                            wall = Tallenex.Revit.LE.Extentions.Common.ElementUtil.NewWall(document, newWallInformation.Profile,
                                                newWallInformation.NewWallType, wi.Level, false, wi.Orientation.Negate());
                                        else
                                            wall = Tallenex.Revit.LE.Extentions.Common.ElementUtil.NewWall(document, newWallInformation.Curve,
                                                newWallInformation.NewWallType, wi.Level, wi.Height, 1.0, true, false);
                                        ElementTransformUtilities.MoveElement(wall, XYZ.Zero, true);

                                        if (!wall.Orientation.IsAlmostEqualTo(orientation))
                                            wall.Flip();

                                        WallUtils.DisallowWallJoinAtEnd(wall, 0);
                                        WallUtils.DisallowWallJoinAtEnd(wall, 1);
                                        (wall.Location as LocationCurve).Curve = newWallInformation.Curve;
                                        WallUtils.AllowWallJoinAtEnd(wall, 0);
                                        WallUtils.AllowWallJoinAtEnd(wall, 1);
                                        ElementTransformUtilities.MoveElement(wall, XYZ.Zero, true);
                                    }
                            }
                            catch (Exception)
                            {
                            }

                            // Creation is committed before parameters are restored, so a failing
                            // parameter restore still leaves the wall in place. The catch commits
                            // whatever was set.
                            subTransaction.Commit();
                            subTransaction.Start();
                            try
                            {
                                newWallInformation.RestoreParameters(wall);
                                subTransaction.Commit();
                            }
                            catch
                            {
                                subTransaction.Commit();
                            }

                            CompoundStructure compoundStructure = newWallInformation.NewWallType.GetCompoundStructure();
                            if (compoundStructure != null)
                            {
                                IList<CompoundStructureLayer> layers = compoundStructure.GetLayers();
                                if (layers != null)
                                {
                                    // Whether this layer wall gets the hosted instances depends on
                                    // its own first layer and the configured rule. See
                                    // AllowAddOpeningToLayerByConfiguration.
                                    if (AllowAddOpeningToLayerByConfiguration(layers[0], dwc, newWallInformation, listNWi))
                                    {
                                        if (!hostedElementAdded)
                                        {
                                            foreach (FamilyInstanceInformation fii in newWallInformation.OriginalWall.FamilyInstances)
                                            {
                                                // Each instance is recreated at its recorded
                                                // location on the new wall and its level, then
                                                // flipped to match the original's recorded facing
                                                // and hand flips before its parameters are restored.
                                                FamilyInstance fi = document.Create.NewFamilyInstance(fii.Location, fii.familySymbol, wall, wall.Level, StructuralType.NonStructural);
                                                if (fii.FacingFlipped)
                                                {
                                                    fi.flipFacing();
                                                }
                                                if (fii.HandFlipped)
                                                {
                                                    fi.flipHand();
                                                }

                                                hostedElementAdded = true;
                                                fii.RestoreParameters(fi);
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }

                FormProgressThread.ProgressNext();
                FormProgressThread.ProgressComment("Creating wall " + ++j3 + " out of " + dictNewWallInformation.Values.Count);
            }

            // Closes the progress window. It is not reached if an earlier step throws outside the
            // inner try blocks.
            FormProgressThread.Finish();
        }

        /// <summary>
        /// Localized variant of Explode. It differs in the order of trimming: T-junctions between
        /// two multi-layer walls are planned together with corners, before anything is deleted.
        /// After the new walls are built and geometry-joined, a final SubTransaction handles every
        /// junction where exactly one wall is single-layer, extending that kept wall with
        /// ConnectWallTType2. It also calls AutoJoinElements after each curve change and checks the
        /// facing of re-hosted instances.
        /// </summary>
        public void ExplodeTransaction(IList<Element> elements)
        {
            List<WallInformation> list = new List<WallInformation>();
            List<WallsToConnect> list0 = new List<WallsToConnect>();
            Dictionary<int, List<NewWallInformation>> dictNewWallInformation = new Dictionary<int, List<NewWallInformation>>();

            // Captions come from Localization keys. The collection and planning steps below match
            // Explode.
            FormProgressThread.Start(Localization.GetString("menuItemExplodeWall"));
            FormProgressThread.ProgressStatus(Localization.GetString("globalCaptionCollectingWalls"));
            FormProgressThread.ProgressMargue();
            foreach (Element element in elements)
            {
                if (element is Wall)
                {
                    Wall wall = element as Wall;
                    CompoundStructure compoundStructure = wall.WallType.GetCompoundStructure();
                    if (compoundStructure != null)
                    {
                        IList<CompoundStructureLayer> layers = compoundStructure.GetLayers();
                        if (layers != null)
                        {
                            WallInformation wi = new WallInformation(this, wall);
                            if (wi.IsArc || wi.IsLine)
                                if (wi.NewWallTypeFound)
                                    list.Add(wi);
                        }
                    }
                }
            }

            foreach (var wi in list)
            {
                InvestigateWallsConnections(list0, wi.Wall, list);
            }
            FormProgressThread.ProgressComment("");
            FormProgressThread.ProgressStatus(Localization.GetString("globalCaptionCalculatingWalls"));
            FormProgressThread.ProgressMargue();
            foreach (WallInformation wi in list)
            {
                List<NewWallInformation> listNWI = new List<NewWallInformation>();
                dictNewWallInformation.Add(wi.WallId, listNWI);

                double incXYZ = 0.0;
                foreach (WallType nwt in wi.NewWallTypeList)
                {
                    CompoundStructure cs = nwt.GetCompoundStructure();
                    if (cs != null)
                    {
                        IList<CompoundStructureLayer> layers = cs.GetLayers();
                        if (layers != null)
                        {
                            double width = layers[0].Width;
                            double centerFromBottom = (-0.5 * width) - incXYZ + (wi.TotalThickness / 2.0);

                            Curve curve = null;
                            if (wi.IsArc)
                            {
                                Autodesk.Revit.DB.XYZ middle = (wi.Curve as Arc).Evaluate(0.5, true);
                                Autodesk.Revit.DB.XYZ center = (wi.Curve as Arc).Center;
                                double radius = (wi.Curve as Arc).Radius;
                                Autodesk.Revit.DB.XYZ pEnd = MyGeometry.GetEndPoint(wi.Curve, 0) + wi.Orientation;
                                XYZ o, a0, a1;

                                if (pEnd.DistanceTo(center) > radius)
                                {
                                    a0 = (center - MyGeometry.GetEndPoint(wi.Curve, 0)).Normalize() * -centerFromBottom;
                                    a1 = (center - MyGeometry.GetEndPoint(wi.Curve, 1)).Normalize() * -centerFromBottom;
                                    o = (center - middle).Normalize() * -centerFromBottom;
                                }
                                else
                                {
                                    a0 = (center - MyGeometry.GetEndPoint(wi.Curve, 0)).Normalize() * centerFromBottom;
                                    a1 = (center - MyGeometry.GetEndPoint(wi.Curve, 1)).Normalize() * centerFromBottom;
                                    o = (center - middle).Normalize() * centerFromBottom;
                                }

                                curve = MyGeometry.NewArc(commandData.Application.Application.Create,
                                    MyGeometry.GetEndPoint(wi.Curve, 0) + a0, MyGeometry.GetEndPoint(wi.Curve, 1) + a1, middle + o);
                            }

                            if (wi.IsLine)
                            {
                                XYZ d = wi.Orientation * centerFromBottom;
                                curve = MyGeometry.NewLineBound(commandData.Application.Application.Create,
                                    MyGeometry.GetEndPoint(wi.Curve, 0) + d, MyGeometry.GetEndPoint(wi.Curve, 1) + d);
                            }

                            listNWI.Add(new NewWallInformation(nwt, wi, curve, this));
                            incXYZ += width;
                        }
                    }
                }
            }

            // Single planning pass over all junctions: T-junctions first check the single-layer
            // state, and the other junction types fall to the else branch.
            foreach (WallsToConnect wallsToConnect in list0)
            {
                if (wallsToConnect.WallConenctionType == WallConnectionType.TType)
                {
                    List<NewWallInformation> listNWI = dictNewWallInformation[wallsToConnect.Wall0Id];
                    List<NewWallInformation> listNWI2 = dictNewWallInformation[wallsToConnect.Wall1Id];

                    try
                    {
                        // Both walls single-layer: nothing is rebuilt, so there is nothing to
                        // trim.
                        if (listNWI[0].OriginalWall.OneLayerWall && listNWI2[0].OriginalWall.OneLayerWall)
                            continue;
                    }
                    catch
                    {
                    }

                    // Only T-junctions between two multi-layer walls are trimmed here. Mixed ones
                    // wait for the final pass, when the kept wall's live location can be extended.
                    if (!listNWI[0].OriginalWall.OneLayerWall && !listNWI2[0].OriginalWall.OneLayerWall)
                    {
                        ClearWasConnected(listNWI);
                        ClearWasConnected(listNWI2);

                        // Creating copies
                        listNWI = listNWI.ToList();
                        listNWI2 = listNWI2.ToList();

                        NewWallInformation nearestWall = null;
                        double minDistance = double.MaxValue;
                        XYZ intersectPoint = null;

                        if (wallsToConnect.connectorId == wallsToConnect.Wall0Id)
                        {
                            // minDistance is still double.MaxValue here, so any finite distance
                            // counts. GetNearestWall returns the through-wall layer facing the
                            // connector and the projected point on it.
                            nearestWall = GetNearestWall(listNWI, minDistance, listNWI2, out intersectPoint);

                            for (int i = 0; i < listNWI.Count; ++i)
                                ConnectWallTType(listNWI[i], nearestWall, intersectPoint);
                        }
                        else if (wallsToConnect.connectorId == wallsToConnect.Wall1Id)
                        {
                            nearestWall = GetNearestWall(listNWI2, minDistance, listNWI, out intersectPoint);

                            for (int i = 0; i < listNWI2.Count; ++i)
                                ConnectWallTType(listNWI2[i], nearestWall, intersectPoint);
                        }
                    }
                }
                else
                {
                    // Corner and end-to-end junctions follow the Explode logic, but only when both
                    // walls are multi-layer.
                    List<NewWallInformation> listNWI = dictNewWallInformation[wallsToConnect.Wall0Id];
                    List<NewWallInformation> listNWI2 = dictNewWallInformation[wallsToConnect.Wall1Id];

                    ClearWasConnected(listNWI);
                    ClearWasConnected(listNWI2);

                    // Creating copies
                    listNWI = listNWI.ToList();
                    listNWI2 = listNWI2.ToList();

                    if (!listNWI[0].OriginalWall.OneLayerWall && !listNWI2[0].OriginalWall.OneLayerWall)
                    {
                        // Same reversal and layer pairing as in Explode. The mixed single-layer
                        // case is handled in the final pass.
                        if (wallsToConnect.IsLine0 && wallsToConnect.IsLine1 && IsWrapped(wallsToConnect))
                            listNWI.Reverse();

                        if (!wallsToConnect.Different)
                        {
                            for (int i = 0; i < listNWI.Count; ++i)
                            {
                                NewWallInformation w0 = listNWI[i];
                                NewWallInformation w1 = listNWI2[i];

                                ConnectWall(w0, w1, wallsToConnect.OriginalPoint);
                            }
                        }
                        else
                        {
                            if (listNWI.Count < listNWI2.Count)
                            {
                                List<NewWallInformation> auxList = listNWI;
                                listNWI = listNWI2;
                                listNWI2 = auxList;
                            }

                            int newCount = listNWI.Count - listNWI2.Count;
                            for (int i = 0; i < newCount; ++i)
                                listNWI2.Add(null);

                            NewWallInformation[] arr1 = listNWI.ToArray();
                            NewWallInformation[] arr2 = listNWI2.ToArray();

                            List<NewWallInformation[]> combinations = new List<NewWallInformation[]>();
                            CombinationGenerator<NewWallInformation>.Generate(combinations, arr2, arr2.Length - 1);

                            int c0BestMatch = -1;
                            NewWallInformation[] c0 = null;

                            foreach (NewWallInformation[] combination in combinations)
                            {
                                int score = ValuateCombination(arr1, combination);
                                if (score > c0BestMatch)
                                {
                                    c0BestMatch = score;
                                    c0 = combination;
                                }
                            }

                            NewWallInformation n = null;
                            for (int i = 0; i < arr1.Length; ++i)
                            {
                                if (c0[i] != null)
                                    n = c0[i];

                                if (n == null)
                                    for (int j = i; j < c0.Length; ++j)
                                        if (c0[j] != null)
                                        {
                                            n = c0[j];
                                            break;
                                        }

                                if (n != null)
                                    ConnectWall(arr1[i], n, wallsToConnect.OriginalPoint);
                            }
                        }

                    }
                }
            }

            // Deletion matches Explode: single-layer originals stay.
            FormProgressThread.ProgressStatus(Localization.GetString("globalCaptionDeletingWalls"));
            FormProgressThread.ProgressInit(list.Count);
            int j2 = 0;
            foreach (WallInformation wi in list)
            {
                if (!wi.OneLayerWall)
                    Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.DeleteElement(document, wi.Wall);
                FormProgressThread.ProgressNext();
                FormProgressThread.ProgressComment(Localization.GetString("globalCaptionDeletingWallsOf", new object[] { ++j2, list.Count }));
            }

            FormProgressThread.ProgressStatus(Localization.GetString("globalCaptionCreatingWalls"));
            FormProgressThread.ProgressInit(dictNewWallInformation.Values.Count);
            int j3 = 0;
            DecomposeWallsConfiguration dwc = DecomposeWallsConfiguration.GetConfiguration();

            // Declared outside the per-wall loop, so it collects the walls of every original
            // processed so far.
            List<Wall> createdWalls = new List<Wall>();

            foreach (List<NewWallInformation> listNWi in dictNewWallInformation.Values)
            {
                bool hostedElementAdded = false;

                foreach (NewWallInformation newWallInformation in listNWi)
                {
                    if (newWallInformation != null)
                    {
                        if (!newWallInformation.OriginalWall.OneLayerWall)
                        {
                            SubTransaction subTransaction = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
                            subTransaction.Start();

                            WallInformation wi = newWallInformation.OriginalWall;
                            Autodesk.Revit.DB.Wall wall = null;

                            if (!newWallInformation.Curve.IsCyclic)
                                wall = Tallenex.Revit.LE.Extentions.Common.ElementUtil.NewWall(document, newWallInformation.Profile,
                                    newWallInformation.NewWallType, wi.Level, false, wi.Orientation);
                            else
                                wall = Tallenex.Revit.LE.Extentions.Common.ElementUtil.NewWall(document, newWallInformation.Curve,
                                    newWallInformation.NewWallType, wi.Level, wi.Height, 1.0, false, false);
                                
                            WallUtils.DisallowWallJoinAtEnd(wall, 0);
                            WallUtils.DisallowWallJoinAtEnd(wall, 1);
                            (wall.Location as LocationCurve).Curve = newWallInformation.Curve;
                            WallUtils.AllowWallJoinAtEnd(wall, 0);
                            WallUtils.AllowWallJoinAtEnd(wall, 1);
                            ElementTransformUtilities.MoveElement(wall, XYZ.Zero, true);
                            // Lets Revit form joins right after the curve is set, before the
                            // orientation check.
                            document.AutoJoinElements();

                            XYZ orientation = wi.Orientation;
                            try
                            {
                                // Same delete-and-rebuild on an orientation mismatch as in
                                // Explode, with an AutoJoinElements call after the final curve is
                                // set.
                                if (wall.Orientation != null)
                                    if (!wall.Orientation.IsAlmostEqualTo(orientation) && !newWallInformation.Curve.IsCyclic)
                                    {
                                        Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.DeleteElement(document, wall);
                                        if (!newWallInformation.Curve.IsCyclic)
                                            wall = Tallenex.Revit.LE.Extentions.Common.ElementUtil.NewWall(document, newWallInformation.Profile,
                                                newWallInformation.NewWallType, wi.Level, false, wi.Orientation.Negate());
                                        else
                                            wall = Tallenex.Revit.LE.Extentions.Common.ElementUtil.NewWall(document, newWallInformation.Curve,
                                                newWallInformation.NewWallType, wi.Level, wi.Height, 1.0, true, false);
                                        ElementTransformUtilities.MoveElement(wall, XYZ.Zero, true);

                                        if (!wall.Orientation.IsAlmostEqualTo(orientation))
                                            wall.Flip();

                                        WallUtils.DisallowWallJoinAtEnd(wall, 0);
                                        WallUtils.DisallowWallJoinAtEnd(wall, 1);
                                        (wall.Location as LocationCurve).Curve = newWallInformation.Curve;
                                        WallUtils.AllowWallJoinAtEnd(wall, 0);
                                        WallUtils.AllowWallJoinAtEnd(wall, 1);
                                        ElementTransformUtilities.MoveElement(wall, XYZ.Zero, true);
                                        document.AutoJoinElements();
                                    }
                            }
                            catch (Exception)
                            {
                            }

                            subTransaction.Commit();
                            subTransaction.Start();
                            try
                            {
                                newWallInformation.RestoreParameters(wall);
                                subTransaction.Commit();
                            }
                            catch
                            {
                                subTransaction.Commit();
                            }

                            // Only walls that exist after creation are kept for the geometry joins
                            // below.
                            if (wall != null)
                                createdWalls.Add(wall);

                            CompoundStructure compoundStructure = newWallInformation.NewWallType.GetCompoundStructure();
                            if (compoundStructure != null)
                            {
                                IList<CompoundStructureLayer> layers = compoundStructure.GetLayers();
                                if (layers != null)
                                {
                                    if (AllowAddOpeningToLayerByConfiguration(layers[0], dwc, newWallInformation, listNWi))
                                    {
                                        if (!hostedElementAdded)
                                        {
                                            foreach (FamilyInstanceInformation fii in newWallInformation.OriginalWall.FamilyInstances)
                                            {

                                                // Zero-distance moves of the host and the instance
                                                // bracket the flips. The later comparison then reads
                                                // the instance's facing after these edits.
                                                ElementTransformUtils.MoveElement(document, wall.Id, XYZ.Zero);
                                                FamilyInstance fi = document.Create.NewFamilyInstance(fii.Location, fii.familySymbol, wall, wall.Level, StructuralType.NonStructural);
                                                if (fi != null)
                                                {
                                                    ElementTransformUtils.MoveElement(document, fi.Id, XYZ.Zero);
                                                    if (fii.FacingFlipped)
                                                    {
                                                        fi.flipFacing();
                                                    }
                                                    if (fii.HandFlipped)
                                                    {
                                                        fi.flipHand();
                                                    }
                                                    ElementTransformUtils.MoveElement(document, fi.Id, XYZ.Zero);

                                                    // Beyond the recorded flip flags, the facing is
                                                    // flipped again whenever it still differs from the
                                                    // original instance's stored facing.
                                                    if (!fii.FacingOrientation.IsAlmostEqualTo(fi.FacingOrientation))
                                                        fi.flipFacing();

                                                    hostedElementAdded = true;
                                                    fii.RestoreParameters(fi);
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }

                // Each wall k is tried only against k+1, because both the success and the catch
                // branch break. The loop reruns after every original wall, so earlier pairs are
                // tried again. Any exception from a pair is swallowed.
                for (int k = 0; k < createdWalls.Count; ++k)
                    for (int k1 = k + 1; k1 < createdWalls.Count; ++k1)
                    {
                        try
                        {
                            JoinGeometryUtils.JoinGeometry(document, createdWalls[k], createdWalls[k1]);
                            break;
                        }
                        catch
                        {
                            break;
                        }
                    }

                FormProgressThread.ProgressNext();
                FormProgressThread.ProgressComment(Localization.GetString("globalCaptionCreatingWallsOf", new object[] { ++j3, dictNewWallInformation.Values.Count }));
            }

            {
                // Final pass, after the new walls exist: junctions where exactly one wall is
                // single-layer. The kept wall's own location is extended to the nearest layer of
                // the rebuilt wall.
                SubTransaction subTransaction = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
                subTransaction.Start();

                try
                {
                    foreach (WallsToConnect wallsToConnect in list0)
                    {
                        if (wallsToConnect.WallConenctionType == WallConnectionType.TType)
                        {
                            List<NewWallInformation> listNWI = dictNewWallInformation[wallsToConnect.Wall0Id];
                            List<NewWallInformation> listNWI2 = dictNewWallInformation[wallsToConnect.Wall1Id];

                            try
                            {
                                if (listNWI[0].OriginalWall.OneLayerWall && listNWI2[0].OriginalWall.OneLayerWall)
                                    continue;
                            }
                            catch
                            {
                            }

                            // Exactly one of the two walls is single-layer. Both-single and
                            // both-multi cases were handled or skipped earlier.
                            if (listNWI[0].OriginalWall.OneLayerWall && !listNWI2[0].OriginalWall.OneLayerWall ||
                                !listNWI[0].OriginalWall.OneLayerWall && listNWI2[0].OriginalWall.OneLayerWall)
                            {
                                ClearWasConnected(listNWI);
                                ClearWasConnected(listNWI2);

                                // Creating copies
                                listNWI = listNWI.ToList();
                                listNWI2 = listNWI2.ToList();

                                // When the connector is wall 0, its layers are trimmed to the
                                // nearest layer of wall 1. ConnectWallTType2 reads a single-layer
                                // wall's current location instead of its plan.
                                if (wallsToConnect.connectorId == wallsToConnect.Wall0Id)
                                {
                                    NewWallInformation w1 = null;
                                    double minDistance = double.MaxValue;
                                    XYZ intersectPoint = null;

                                    w1 = GetNearestWall(listNWI, minDistance, listNWI2, out intersectPoint);

                                    for (int i = 0; i < listNWI.Count; ++i)
                                    {
                                        NewWallInformation w0 = listNWI[i];
                                        ConnectWallTType2(w0, w1, intersectPoint);
                                    }
                                }
                                else if (wallsToConnect.connectorId == wallsToConnect.Wall1Id)
                                {
                                    NewWallInformation w0 = null;
                                    double minDistance = double.MaxValue;
                                    XYZ intersectPoint = null;

                                    // Mirror case, with wall 1 as connector.
                                    w0 = GetNearestWall(listNWI2, minDistance, listNWI, out intersectPoint);

                                    for (int i = 0; i < listNWI2.Count; ++i)
                                    {
                                        NewWallInformation w1 = listNWI2[i];
                                        ConnectWallTType2(w1, w0, intersectPoint);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Corner or end-to-end junctions with one single-layer wall: that
                            // wall's first plan is run to the nearest layer of the other wall
                            // through T-junction logic, extending only the kept wall.
                            List<NewWallInformation> listNWI = dictNewWallInformation[wallsToConnect.Wall0Id];
                            List<NewWallInformation> listNWI2 = dictNewWallInformation[wallsToConnect.Wall1Id];

                            // Creating copies
                            listNWI = listNWI.ToList();
                            listNWI2 = listNWI2.ToList();

                            try
                            {
                                // Any exception for this junction, including index errors on an
                                // empty plan list, is swallowed, and the junction is left as it
                                // is.
                                if (listNWI[0].OriginalWall.OneLayerWall && !listNWI2[0].OriginalWall.OneLayerWall ||
                                    !listNWI[0].OriginalWall.OneLayerWall && listNWI2[0].OriginalWall.OneLayerWall)
                                {
                                    XYZ intersectPoint = null;
                                    double minDistance = double.MaxValue;

                                    // GetNearestWall's first list is the kept wall, whose
                                    // first-plan endpoints choose the other wall's layer.
                                    if (listNWI[0].OriginalWall.OneLayerWall)
                                    {
                                        NewWallInformation newWall1 = GetNearestWall(listNWI, minDistance, listNWI2, out intersectPoint);
                                        ConnectWallTType2(listNWI[0], newWall1, intersectPoint);
                                    }
                                    else
                                    {
                                        NewWallInformation newWall0 = GetNearestWall(listNWI2, minDistance, listNWI, out intersectPoint);
                                        ConnectWallTType2(listNWI2[0], newWall0, intersectPoint);
                                    }
                                }
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
                finally
                {
                    // The progress window closes before the commit, so it is gone even if the
                    // commit throws.
                    FormProgressThread.Finish();
                    subTransaction.Commit();
                }
            }


            FormProgressThread.Finish();
        }

        /// <summary>
        /// Finds the layer in list11 that list00's first plan should meet, and the point on it. For
        /// each candidate, it takes the endpoint of list00[0] farther from that candidate, moved to
        /// the candidate's start Z, and keeps the candidate where that distance is smallest.
        /// minDistance is a plain input that callers pass as double.MaxValue. list11 must be
        /// non-empty, and the first entry is returned if no candidate beats minDistance, with
        /// intersectPoint left null.
        /// </summary>
        private static NewWallInformation GetNearestWall(List<NewWallInformation> list00, double minDistance, 
            List<NewWallInformation> list11, out XYZ intersectPoint)
        {
            intersectPoint = null;
            NewWallInformation w1 = list11[0];
            foreach (NewWallInformation nwi in list11)
            {
                XYZ originWall0 = null;
                // Only list00's first plan is measured. Its layers are parallel offsets, so one of
                // them stands for the whole wall.
                XYZ originNwi = MyGeometry.GetEndPoint(list00[0].Curve, 0);
                originNwi = new XYZ(originNwi.X, originNwi.Y, MyGeometry.GetEndPoint(nwi.Curve, 0).Z);
                XYZ originWall1 = MyGeometry.GetEndPoint(list00[0].Curve, 1);
                originWall1 = new XYZ(originWall1.X, originWall1.Y, MyGeometry.GetEndPoint(nwi.Curve, 0).Z);

                XYZ pointOnWall = null;
                // The farther endpoint is taken. Near the junction all layers are close to the
                // near end, while the far end's distance still grows with each layer's spacing,
                // which separates them.
                if (nwi.Curve.Distance(originNwi) > nwi.Curve.Distance(originWall1))
                    pointOnWall = originNwi;
                else
                    pointOnWall = originWall1;

                // Strict less-than, so on equal distances the earlier layer in list11 wins.
                if (nwi.Curve.Distance(pointOnWall) < minDistance)
                {
                    minDistance = nwi.Curve.Distance(pointOnWall);
                    w1 = nwi;
                    // For an arc, the projection uses the other endpoint, the one nearer the
                    // chosen layer.
                    if (list00[0].IsArc)
                    {
                        if (pointOnWall.IsAlmostEqualTo(originNwi))
                            pointOnWall = originWall1;
                        else if (pointOnWall.IsAlmostEqualTo(originWall1))
                            pointOnWall = originNwi;
                    }
                    // The point is recomputed only when a new best is found, so it always belongs
                    // to the returned layer.
                    intersectPoint = MyGeometry.GetPointProjected(w1.Curve, pointOnWall);
                }
            }

            return w1;
        }

        /// <summary>
        /// Decides whether newWallInfo's wall receives the original's hosted instances. It returns
        /// false for a null layer or configuration, for any other configuration type, and when the
        /// rule is not met. The caller's hostedElementAdded flag then limits hosting to the first
        /// qualifying wall.
        /// </summary>
        public bool AllowAddOpeningToLayerByConfiguration(CompoundStructureLayer layer, DecomposeWallsConfiguration dwc, NewWallInformation newWallInfo, List<NewWallInformation> newWallInfoList)
        {
            if (layer != null && dwc != null)
            {
                switch (dwc.ConfigurationType)
                {
                    // Any layer wall whose first layer has the Structure function qualifies. The
                    // caller's flag keeps only the first of them.
                    case DecomposeWallConfigurationType.PutOpeningsToStructuralLayer:
                        if (layer.Function == MaterialFunctionAssignment.Structure)
                            return true;
                        break;
                    // The original type's layers are walked with nLayer as an index into
                    // newWallInfoList. A membrane advances the index without comparing, and any
                    // other layer compares the plan at that index with newWallInfo by both
                    // endpoints.
                    case DecomposeWallConfigurationType.PutOpeningsToExternalLayer:
                        try
                        {
                            IList<CompoundStructureLayer> layers0 = newWallInfo.OriginalWall.WallType.GetCompoundStructure().GetLayers();
                            int nLayer = 0;
                            foreach (CompoundStructureLayer layer0 in layers0)
                            {
                                if (layer0.Function == MaterialFunctionAssignment.Membrane)
                                {
                                    nLayer += 1;
                                    continue;
                                }

                                NewWallInformation nwi0 = newWallInfoList[nLayer];
                                if (MyGeometry.GetEndPoint(nwi0.Curve, 0).IsAlmostEqualTo(MyGeometry.GetEndPoint(newWallInfo.Curve, 0)) && 
                                    MyGeometry.GetEndPoint(nwi0.Curve, 1).IsAlmostEqualTo(MyGeometry.GetEndPoint(newWallInfo.Curve, 1)))
                                {
                                    // Only a match at index 0 returns true. The result is true
                                    // only when the original's first layer is not a membrane and
                                    // newWallInfo shares both endpoints with the first plan. With
                                    // layers [Membrane, Structure], the first comparison happens
                                    // at nLayer 1, so the result is false.
                                    if (nLayer == 0)
                                        return true;
                                }
                                nLayer += 1;
                            }
                        }
                        catch
                        {
                        }
                        // Errors such as an index past the end of newWallInfoList are swallowed
                        // and give false.
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Mirrors the wall about a plane whose normal is the exterior side face normal at that
        /// face's minimum UV corner. The plane passes through the point evaluated there, shifted by
        /// (10, 10, 0). It needs at least one exterior side face, since First() throws otherwise.
        /// </summary>
        public void MirrorWall(Document document, Wall wall)
        {
            Reference rf = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Exterior).First();

            Face face = wall.GetGeometryObjectFromReference(rf) as Face;
            UV centerboudbingbox = face.GetBoundingBox().Min;
            Plane p = new Plane(face.ComputeNormal(centerboudbingbox), face.Evaluate(centerboudbingbox).Add(new XYZ(10, 10, 0)));
            ElementTransformUtils.MirrorElement(document, wall.Id, p);
        }

        /// <summary>
        /// Turns each selected wall into parts inside its own SubTransaction, reads back its part
        /// maker and parts, then divides the parts by every grid in the document on a sketch plane
        /// built from the active view. elementIds keeps growing, so each division call also
        /// includes the walls of earlier iterations.
        /// </summary>
        private void TestParts(IList<Element> elements)
        {
            Document document = commandData.Application.ActiveUIDocument.Document;

            ICollection<ElementId> elementIds = new List<ElementId>();
            foreach (Element element in elements)
                if (element is Wall)
                {
                    elementIds.Add(element.Id);

                    // Create Parts subtransaction
                    SubTransaction st = new SubTransaction(document);
                    st.Start();
                    PartUtils.CreateParts(document, elementIds);
                    st.Commit();

                    PartMaker partMaker = PartUtils.GetAssociatedPartMaker(document, element.Id);
                    partMaker.GetSourceElementIds();
                    PartUtils.GetAssociatedParts(document, element.Id, true, true);

                    // Dividing the Parts using Grids
                    ICollection<ElementId> gridIds = getGrids();

                    IList<Curve> curves = new List<Curve>();
                    Autodesk.Revit.DB.SketchPlane sketchPlane = CreateSketchPlane();
                    PartUtils.DivideParts(document, elementIds, gridIds, curves, sketchPlane.Id);
                }
        }

        /// <summary>
        /// Builds a sketch plane through the active view's origin with the view direction as its
        /// normal, so it faces the viewer.
        /// </summary>
        private SketchPlane CreateSketchPlane()
        { 
            Autodesk.Revit.DB.View view = commandData.Application.ActiveUIDocument.Document.ActiveView;
            Autodesk.Revit.DB.XYZ o = view.Origin;
            Autodesk.Revit.DB.XYZ d = view.ViewDirection;
            Plane plane = commandData.Application.Application.Create.NewPlane(d, o);
            SketchPlane sketchPlane = commandData.Application.ActiveUIDocument.Document.Create.NewSketchPlane(plane);

            return sketchPlane;
        }

        /// <summary>
        /// Gathers the ids of all grids in the document. The type check leaves out any element in
        /// the grid category that is not a Grid.
        /// </summary>
        private ICollection<ElementId> getGrids()
        {
            FilteredElementCollector collector = new FilteredElementCollector(commandData.Application.ActiveUIDocument.Document);
            IList<Element> originalElements = collector.OfCategory(BuiltInCategory.OST_Grids).ToElements();
            ICollection<ElementId> elementIds = new List<ElementId>();
            foreach (Element element in originalElements)
                if (element is Grid)
                    elementIds.Add(element.Id);
            return elementIds;
        }
        /// <summary>
        /// Reports whether the two walls' orientations face opposite sides of the corner. A line is
        /// drawn through the corner along WallVector0 + WallVector1, and the segment between the
        /// tips of the two orientation vectors is tested against it. With corner vectors (1,0,0)
        /// and (0,1,0) and orientations (0,−1,0) and (−1,0,0), the segment crosses that line at
        /// (−0.5,−0.5), so the result is false. With (1,0,0) as the second orientation, the segment
        /// runs parallel to the line and the result is true.
        /// </summary>
        private bool IsWrapped(WallsToConnect wallsToConnect)
        {
            try
            {
                XYZ pC = wallsToConnect.WallVector0 + wallsToConnect.WallVector1;
                Line line = MyGeometry.NewLineUnbound(commandData.Application.Application.Create,
                    wallsToConnect.OriginalPoint, pC);
                Line line0 = MyGeometry.NewLineBound(commandData.Application.Application.Create,
                    wallsToConnect.OriginalPoint + wallsToConnect.Orientation0, wallsToConnect.OriginalPoint + wallsToConnect.Orientation1);

                // Any overlap means the tips straddle the line, so the layers already pair by
                // index.
                if (line.Intersect(line0) == SetComparisonResult.Overlap)
                    return false;
                return true;
            }
            catch 
            {
                // Any failure, such as the two vectors summing to zero for walls in a straight
                // run, gives false, which leaves the layer order unchanged.
                return false;
            }
        }

        /// <summary>
        /// Scores one arrangement: each position where both arrays hold a plan adds a weight from
        /// c0's first-layer function times the array length. The weights are Structure 6, Substrate
        /// 5, Finish1 3, Finish2 2 and any other function 1. c1's function is not weighed, so the
        /// best arrangement puts real partners opposite c0's heaviest layers. For length 3 with c0
        /// functions [Finish1, Structure, Finish2] and c1 = [B, null, C], the score is 9 + 6 = 15.
        /// </summary>
        private int ValuateCombination(NewWallInformation[] c0, NewWallInformation[] c1)
        {
            // Higher the score the better the match 

            int score = 0;
            for (int i = 0; i < c0.Length; ++i)
            {
                if (c0[i] != null && c1[i] != null)
                {
                    CompoundStructure cs0 = c0[i].NewWallType.GetCompoundStructure();
                    CompoundStructure cs1 = c1[i].NewWallType.GetCompoundStructure();
                    if (cs0 != null && cs1 != null)
                    {
                        IList<CompoundStructureLayer> layers0 = cs0.GetLayers();
                        IList<CompoundStructureLayer> layers1 = cs1.GetLayers();
                        if (layers0 != null && layers1 != null)
                        {
                            MaterialFunctionAssignment layer = layers0[0].Function;
                            switch (layer)
                            {
                                case MaterialFunctionAssignment.Structure:
                                    score += c0.Length * 6;
                                    break;
                                case MaterialFunctionAssignment.Substrate:
                                    score += c0.Length * 5;
                                    break;
                                case MaterialFunctionAssignment.Finish1:
                                    score += c0.Length * 3;
                                    break;
                                case MaterialFunctionAssignment.Finish2:
                                    score += c0.Length * 2;
                                    break;
                                default:
                                    score += c0.Length;
                                    break;
                            }
                        }
                    }
                }
            }
            return score;
        }

        /// <summary>
        /// Resets the flag that lets the next connect step always replace a plan's curve.
        /// </summary>
        private void ClearWasConnected(List<NewWallInformation> list)
        {
            foreach (NewWallInformation nwi in list)
                nwi.WasConnected = false;
        }

        /// <summary>
        /// Returns the point with its Z replaced, 0 by default. Null passes through unchanged.
        /// </summary>
        public XYZ GetPointWithZ(XYZ p, double z = 0)
        {
            if (p != null)
                return new XYZ(p.X, p.Y, z);
            else
                return p;
        }
        /// <summary>
        /// Trims or extends two plans so they meet at a corner, replacing each plan's Curve in
        /// place. For two lines, their infinite extensions are intersected and each line keeps the
        /// end farther from that point. For line (0,0)–(5,0) against (5.2,−3)–(5.2,3), the meeting
        /// point is (5.2,0), so the first becomes (5.2,0)–(0,0). The second is a tie, since both
        /// ends are 3 away, so it keeps its end 1 and becomes (5.2,0)–(5.2,3).
        /// </summary>
        private void ConnectWall(NewWallInformation wall0, NewWallInformation wall1, XYZ originalPoint)
        {
            // Make wall0 and wall1 connected
            if (wall0.IsLine && wall1.IsLine)
            {
                Line line0 = wall0.Curve as Line;
                Line line1 = wall1.Curve as Line;
                // Each line is extended infinitely through its start point, flattened to Z 0,
                // along start minus end, so the intersection works even when the ends do not yet
                // touch.
                Line unbound00 = MyGeometry.NewLineUnbound(commandData.Application.Application.Create,
                    GetPointWithZ(MyGeometry.GetEndPoint(line0, 0)), MyGeometry.GetEndPoint(line0, 0) - MyGeometry.GetEndPoint(line0, 1));
                Line unbound01 = MyGeometry.NewLineUnbound(commandData.Application.Application.Create,
                    GetPointWithZ(MyGeometry.GetEndPoint(line1, 0)), MyGeometry.GetEndPoint(line1, 0) - MyGeometry.GetEndPoint(line1, 1));
                IntersectionResultArray results;
                // Parallel or collinear lines give no Overlap, and both plans keep their curves.
                if (unbound00.Intersect(unbound01, out results) == SetComparisonResult.Overlap)
                {
                    XYZ ip = results[0].XYZPoint;
                    // The meeting point takes each line's own start Z before that line is rebuilt,
                    // so each wall keeps its height.
                    ip = GetPointWithZ(ip, MyGeometry.GetEndPoint(line0, 0).Z);

                    Line line0final;
                    // The end nearer the meeting point is dropped. The new line runs from the
                    // meeting point to the kept end, so its direction may be reversed.
                    if (ip.DistanceTo(MyGeometry.GetEndPoint(line0, 0)) > ip.DistanceTo(MyGeometry.GetEndPoint(line0, 1)))
                        line0final = MyGeometry.NewLineBound(commandData.Application.Application.Create, ip, MyGeometry.GetEndPoint(line0, 0));
                    else
                        line0final = MyGeometry.NewLineBound(commandData.Application.Application.Create, ip, MyGeometry.GetEndPoint(line0, 1));

                    ip = GetPointWithZ(ip, MyGeometry.GetEndPoint(line1, 0).Z);

                    Line line1final;
                    if (ip.DistanceTo(MyGeometry.GetEndPoint(line1, 0)) > ip.DistanceTo(MyGeometry.GetEndPoint(line1, 1)))
                        line1final = MyGeometry.NewLineBound(commandData.Application.Application.Create, ip, MyGeometry.GetEndPoint(line1, 0));
                    else
                        line1final = MyGeometry.NewLineBound(commandData.Application.Application.Create, ip, MyGeometry.GetEndPoint(line1, 1));

                    // A plan already trimmed at this junction is replaced only by a longer line,
                    // so when several partners act on one layer, the longest result wins.
                    if (wall0.WasConnected == false || wall0.Curve.Length < line0final.Length)
                    {
                        wall0.WasConnected = true;
                        wall0.Curve = line0final;
                    }

                    if (wall1.WasConnected == false || wall1.Curve.Length < line1final.Length)
                    {
                        wall1.WasConnected = true;
                        wall1.Curve = line1final;
                    }
                }
            }

            // Arc against line: the arc is widened to its full circle so the line can meet it
            // outside the current sweep.
            if (wall0.IsArc && wall1.IsLine)
            {
                Arc arc = wall0.Curve as Arc;
                Line line = wall1.Curve as Line;

                Autodesk.Revit.DB.XYZ middle = arc.Evaluate(0.5, true);
                Plane plane = commandData.Application.Application.Create.NewPlane(arc.Normal, arc.Center);
                Arc arcbound = MyGeometry.NewArc(commandData.Application.Application.Create, plane, arc.Radius, 0, Math.PI * 2);
                Line unbound1 = MyGeometry.NewLineUnbound(commandData.Application.Application.Create,
                    GetPointWithZ(MyGeometry.GetEndPoint(line, 0)), MyGeometry.GetEndPoint(line, 0) - MyGeometry.GetEndPoint(line, 1));
                IntersectionResultArray results;
                if (unbound1.Intersect(arcbound, out results) == SetComparisonResult.Overlap)
                {
                    Autodesk.Revit.DB.XYZ ip;
                    // A line can cut the circle twice. The crossing nearer the junction point is
                    // taken.
                    if (results.Size == 2)
                    {
                        if (results[0].XYZPoint.DistanceTo(originalPoint) < results[1].XYZPoint.DistanceTo(originalPoint))
                            ip = results[0].XYZPoint;
                        else
                            ip = results[1].XYZPoint;
                    }
                    else
                        ip = results[0].XYZPoint;

                    Arc arcfinal;
                    // The arc is rebuilt through the kept end, the meeting point and its old
                    // midpoint. All three lie on the same circle, so the radius is unchanged.
                    if (ip.DistanceTo(MyGeometry.GetEndPoint(arc, 0)) > ip.DistanceTo(MyGeometry.GetEndPoint(arc, 1)))
                        arcfinal = MyGeometry.NewArc(commandData.Application.Application.Create, MyGeometry.GetEndPoint(arc, 0),
                            ip, middle);
                    else
                        arcfinal = MyGeometry.NewArc(commandData.Application.Application.Create, ip,
                            MyGeometry.GetEndPoint(arc, 1), middle);

                    Line lineFinal;
                    if (ip.DistanceTo(MyGeometry.GetEndPoint(line, 0)) > ip.DistanceTo(MyGeometry.GetEndPoint(line, 1)))
                        lineFinal = MyGeometry.NewLineBound(commandData.Application.Application.Create, ip,
                            MyGeometry.GetEndPoint(line, 0));
                    else
                        lineFinal = MyGeometry.NewLineBound(commandData.Application.Application.Create, ip,
                            MyGeometry.GetEndPoint(line, 1));

                    // Same longest-wins rule as for two lines, applied to each wall separately.
                    if (wall0.WasConnected == false || wall0.Curve.Length < arcfinal.Length)
                    {
                        wall0.WasConnected = true;
                        wall0.Curve = arcfinal;
                    }

                    if (wall1.WasConnected == false || wall1.Curve.Length < lineFinal.Length)
                    {
                        wall1.WasConnected = true;
                        wall1.Curve = lineFinal;
                    }
                }
            }

            // Two arcs: both full circles are intersected and the crossing nearer the junction
            // point is used.
            if (wall0.IsArc && wall1.IsArc)
            {
                Arc arc0 = wall0.Curve as Arc;
                Arc arc1 = wall1.Curve as Arc;

                Autodesk.Revit.DB.XYZ middle0 = arc0.Evaluate(0.5, true);
                Autodesk.Revit.DB.XYZ middle1 = arc1.Evaluate(0.5, true);
                Plane plane = commandData.Application.Application.Create.NewPlane(arc0.Normal, arc0.Center);
                Arc arcbound = MyGeometry.NewArc(commandData.Application.Application.Create, plane, arc0.Radius, 0, Math.PI * 2);
                Plane plane1 = commandData.Application.Application.Create.NewPlane(arc1.Normal, arc1.Center);
                Arc arcbound1 = MyGeometry.NewArc(commandData.Application.Application.Create, plane1, arc1.Radius, 0, Math.PI * 2);
                IntersectionResultArray results;
                if (arcbound.Intersect(arcbound1, out results) == SetComparisonResult.Overlap)
                {
                    Autodesk.Revit.DB.XYZ ip;
                    if (results.Size == 2)
                    {
                        if (results[0].XYZPoint.DistanceTo(originalPoint) < results[1].XYZPoint.DistanceTo(originalPoint))
                            ip = results[0].XYZPoint;
                        else
                            ip = results[1].XYZPoint;
                    }
                    else
                        ip = results[0].XYZPoint;

                    Arc arcfinal;
                    if (ip.DistanceTo(MyGeometry.GetEndPoint(arc0, 0)) > ip.DistanceTo(MyGeometry.GetEndPoint(arc0, 1)))
                        arcfinal = MyGeometry.NewArc(commandData.Application.Application.Create, MyGeometry.GetEndPoint(arc0, 0),
                            ip, middle0);
                    else
                        arcfinal = MyGeometry.NewArc(commandData.Application.Application.Create, ip,
                            MyGeometry.GetEndPoint(arc0, 1), middle0);

                    Arc arc1final;
                    if (ip.DistanceTo(MyGeometry.GetEndPoint(arc1, 0)) > ip.DistanceTo(MyGeometry.GetEndPoint(arc1, 1)))
                        arc1final = MyGeometry.NewArc(commandData.Application.Application.Create, MyGeometry.GetEndPoint(arc1, 0),
                            ip, middle1);
                    else
                        arc1final = MyGeometry.NewArc(commandData.Application.Application.Create, ip,
                            MyGeometry.GetEndPoint(arc1, 1), middle1);

                    // Both arcs are replaced without checking WasConnected, unlike the line cases.
                    wall0.Curve = arcfinal;
                    wall1.Curve = arc1final;
                }
            }
            // A line with an arc swaps the arguments so the arc-and-line branch above handles it.
            if (wall0.IsLine && wall1.IsArc)
            {
                ConnectWall(wall1, wall0, originalPoint);
            }
        }
        /// <summary>
        /// Trims only wall0, the connecting wall, to the line or arc of wall1, the wall it runs
        /// into, and for straight connectors also moves the original wall's location. Unlike
        /// ConnectWall, a straight connector keeps its direction. For (0,0)–(5,0) meeting a wall at
        /// x = 5.2, the result is (0,0)–(5.2,0).
        /// </summary>
        private void ConnectWallTType(NewWallInformation wall0, NewWallInformation wall1, XYZ originalPoint)
        {
            // Make wall0 and wall1 connected
            if (wall0.IsLine && wall1.IsLine)
            {
                Line line0 = wall0.Curve as Line;
                Line line1 = wall1.Curve as Line;
                Line unbound00 = MyGeometry.NewLineUnbound(commandData.Application.Application.Create,
                    GetPointWithZ(MyGeometry.GetEndPoint(line0, 0)), MyGeometry.GetEndPoint(line0, 0) - MyGeometry.GetEndPoint(line0, 1));
                Line unbound01 = MyGeometry.NewLineUnbound(commandData.Application.Application.Create,
                    GetPointWithZ(MyGeometry.GetEndPoint(line1, 0)), MyGeometry.GetEndPoint(line1, 0) - MyGeometry.GetEndPoint(line1, 1));
                IntersectionResultArray results;
                if (unbound00.Intersect(unbound01, out results) == SetComparisonResult.Overlap)
                {
                    XYZ ip = results[0].XYZPoint;
                    ip = GetPointWithZ(ip, MyGeometry.GetEndPoint(line0, 0).Z);

                    Line line0final;
                    // If the meeting point is farther from the start, end 1 is replaced; otherwise
                    // end 0 is.
                    if (ip.DistanceTo(MyGeometry.GetEndPoint(line0, 0)) > ip.DistanceTo(MyGeometry.GetEndPoint(line0, 1)))
                        line0final = MyGeometry.NewLineBound(commandData.Application.Application.Create, MyGeometry.GetEndPoint(line0, 0), ip);
                    else
                        line0final = MyGeometry.NewLineBound(commandData.Application.Application.Create, ip, MyGeometry.GetEndPoint(line0, 1));

                    ip = GetPointWithZ(ip, MyGeometry.GetEndPoint(line1, 0).Z);

                    Line line1final;
                    if (ip.DistanceTo(MyGeometry.GetEndPoint(line1, 0)) > ip.DistanceTo(MyGeometry.GetEndPoint(line1, 1)))
                        line1final = MyGeometry.NewLineBound(commandData.Application.Application.Create, ip, MyGeometry.GetEndPoint(line1, 0));
                    else
                        line1final = MyGeometry.NewLineBound(commandData.Application.Application.Create, ip, MyGeometry.GetEndPoint(line1, 1));

                    // Longest-wins rule as in ConnectWall, applied only to the connector.
                    if (wall0.WasConnected == false || wall0.Curve.Length < line0final.Length)
                    {
                        wall0.WasConnected = true;
                        try
                        {
                            // The original wall's location is moved to the new line in its own
                            // SubTransaction. For a kept single-layer wall, this is the only way
                            // it changes, since it is not recreated. Failures are swallowed, but
                            // the plan curve below is still updated.
                            SubTransaction st = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
                            st.Start();
                            try
                            {
                                WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                                WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                                (wall0.OriginalWall.Wall.Location as LocationCurve).Curve = line0final;
                                WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                                WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                            }
                            finally
                            {
                                st.Commit();
                            }

                            try
                            {
                                // The optional shift uses the original wall's current location
                                // line. It only works for straight walls, and any error is
                                // ignored.
                                if (useMove)
                                {
                                    wall0.OriginalWall.Wall.Location.Move(((MyGeometry.GetLocationCurveCurve(wall0.OriginalWall.Wall) as Line).Direction * 0.0001));
                                }
                            }
                            catch
                            {
                            }
                        }
                        catch
                        {

                        }

                        wall0.Curve = line0final;
                    }
                }
            }

            // Curved connector against a straight wall: only the arc is trimmed to the crossing
            // nearest the given point.
            if (wall0.IsArc && wall1.IsLine)
            {
                Arc arc = wall0.Curve as Arc;
                Line line = wall1.Curve as Line;

                Autodesk.Revit.DB.XYZ middle = arc.Evaluate(0.5, true);
                Plane plane = commandData.Application.Application.Create.NewPlane(arc.Normal, arc.Center);
                Arc arcbound = MyGeometry.NewArc(commandData.Application.Application.Create, plane, arc.Radius, 0, Math.PI * 2);
                Line unbound1 = MyGeometry.NewLineUnbound(commandData.Application.Application.Create,
                    GetPointWithZ(MyGeometry.GetEndPoint(line, 0)), MyGeometry.GetEndPoint(line, 0) - MyGeometry.GetEndPoint(line, 1));
                IntersectionResultArray results;
                if (unbound1.Intersect(arcbound, out results) == SetComparisonResult.Overlap)
                {
                    Autodesk.Revit.DB.XYZ ip;
                    if (results.Size == 2)
                    {
                        if (results[0].XYZPoint.DistanceTo(originalPoint) < results[1].XYZPoint.DistanceTo(originalPoint))
                            ip = results[0].XYZPoint;
                        else
                            ip = results[1].XYZPoint;
                    }
                    else
                        ip = results[0].XYZPoint;

                    Arc arcfinal;
                    if (ip.DistanceTo(MyGeometry.GetEndPoint(arc, 0)) > ip.DistanceTo(MyGeometry.GetEndPoint(arc, 1)))
                        arcfinal = MyGeometry.NewArc(commandData.Application.Application.Create, MyGeometry.GetEndPoint(arc, 0),
                            ip, middle);
                    else
                        arcfinal = MyGeometry.NewArc(commandData.Application.Application.Create, ip,
                            MyGeometry.GetEndPoint(arc, 1), middle);

                    Line lineFinal;
                    if (ip.DistanceTo(MyGeometry.GetEndPoint(line, 0)) > ip.DistanceTo(MyGeometry.GetEndPoint(line, 1)))
                        lineFinal = MyGeometry.NewLineBound(commandData.Application.Application.Create, ip,
                            MyGeometry.GetEndPoint(line, 0));
                    else
                        lineFinal = MyGeometry.NewLineBound(commandData.Application.Application.Create, ip,
                            MyGeometry.GetEndPoint(line, 1));

                    if (wall0.WasConnected == false || wall0.Curve.Length < arcfinal.Length)
                    {
                        wall0.WasConnected = true;
                        wall0.Curve = arcfinal;
                    }
                }
            }

            // Two arcs: only wall0 is replaced, always, with no WasConnected check.
            if (wall0.IsArc && wall1.IsArc)
            {
                Arc arc0 = wall0.Curve as Arc;
                Arc arc1 = wall1.Curve as Arc;

                Autodesk.Revit.DB.XYZ middle0 = arc0.Evaluate(0.5, true);
                Autodesk.Revit.DB.XYZ middle1 = arc1.Evaluate(0.5, true);
                Plane plane = commandData.Application.Application.Create.NewPlane(arc0.Normal, arc0.Center);
                Arc arcbound = MyGeometry.NewArc(commandData.Application.Application.Create, plane, arc0.Radius, 0, Math.PI * 2);
                Plane plane1 = commandData.Application.Application.Create.NewPlane(arc1.Normal, arc1.Center);
                Arc arcbound1 = MyGeometry.NewArc(commandData.Application.Application.Create, plane1, arc1.Radius, 0, Math.PI * 2);
                IntersectionResultArray results;
                if (arcbound.Intersect(arcbound1, out results) == SetComparisonResult.Overlap)
                {
                    Autodesk.Revit.DB.XYZ ip;
                    if (results.Size == 2)
                    {
                        if (results[0].XYZPoint.DistanceTo(originalPoint) < results[1].XYZPoint.DistanceTo(originalPoint))
                            ip = results[0].XYZPoint;
                        else
                            ip = results[1].XYZPoint;
                    }
                    else
                        ip = results[0].XYZPoint;

                    Arc arcfinal;
                    if (ip.DistanceTo(MyGeometry.GetEndPoint(arc0, 0)) > ip.DistanceTo(MyGeometry.GetEndPoint(arc0, 1)))
                        arcfinal = MyGeometry.NewArc(commandData.Application.Application.Create, MyGeometry.GetEndPoint(arc0, 0),
                            ip, middle0);
                    else
                        arcfinal = MyGeometry.NewArc(commandData.Application.Application.Create, ip,
                            MyGeometry.GetEndPoint(arc0, 1), middle0);

                    if (ip.DistanceTo(MyGeometry.GetEndPoint(arc1, 0)) > ip.DistanceTo(MyGeometry.GetEndPoint(arc1, 1)))
                        MyGeometry.NewArc(commandData.Application.Application.Create, MyGeometry.GetEndPoint(arc1, 0),
                            ip, middle1);
                    else
                        MyGeometry.NewArc(commandData.Application.Application.Create, ip,
                            MyGeometry.GetEndPoint(arc1, 1), middle1);

                    wall0.Curve = arcfinal;
                }
            }
            // Straight connector against a curved wall: the line is run to the crossing of its
            // extension with the wall's full circle nearest the given point.
            if (wall1.IsArc && wall0.IsLine)
            {
                Arc arc = wall1.Curve as Arc;
                Line line = wall0.Curve as Line;

                Autodesk.Revit.DB.XYZ middle = arc.Evaluate(0.5, true);
                Plane plane = commandData.Application.Application.Create.NewPlane(arc.Normal, arc.Center);
                Arc arcbound = MyGeometry.NewArc(commandData.Application.Application.Create, plane, arc.Radius, 0, Math.PI * 2);
                Line unbound1 = MyGeometry.NewLineUnbound(commandData.Application.Application.Create,
                    GetPointWithZ(MyGeometry.GetEndPoint(line, 0)), MyGeometry.GetEndPoint(line, 0) - MyGeometry.GetEndPoint(line, 1));
                IntersectionResultArray results;
                if (unbound1.Intersect(arcbound, out results) == SetComparisonResult.Overlap)
                {
                    Autodesk.Revit.DB.XYZ ip;
                    if (results.Size == 2)
                    {
                        if (results[0].XYZPoint.DistanceTo(originalPoint) < results[1].XYZPoint.DistanceTo(originalPoint))
                            ip = results[0].XYZPoint;
                        else
                            ip = results[1].XYZPoint;
                    }
                    else
                        ip = results[0].XYZPoint;
                    if (ip.DistanceTo(MyGeometry.GetEndPoint(arc, 0)) > ip.DistanceTo(MyGeometry.GetEndPoint(arc, 1)))
                        MyGeometry.NewArc(commandData.Application.Application.Create, MyGeometry.GetEndPoint(arc, 0),
                            ip, middle);
                    else
                        MyGeometry.NewArc(commandData.Application.Application.Create, ip,
                            MyGeometry.GetEndPoint(arc, 1), middle);

                    Line lineFinal;
                    // The new line runs from the meeting point to the connector's far end.
                    if (ip.DistanceTo(MyGeometry.GetEndPoint(line, 0)) > ip.DistanceTo(MyGeometry.GetEndPoint(line, 1)))
                        lineFinal = MyGeometry.NewLineBound(commandData.Application.Application.Create, ip,
                            MyGeometry.GetEndPoint(line, 0));
                    else
                        lineFinal = MyGeometry.NewLineBound(commandData.Application.Application.Create, ip,
                            MyGeometry.GetEndPoint(line, 1));

                    if (wall0.WasConnected == false || wall0.Curve.Length < lineFinal.Length)
                    {
                        wall0.WasConnected = true;
                        wall0.Curve = lineFinal;
                        // The original wall's location is updated as in the straight branch, but
                        // without the optional shift.
                        try
                        {
                            SubTransaction st = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
                            st.Start();
                            try
                            {
                                WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                                WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                                (wall0.OriginalWall.Wall.Location as LocationCurve).Curve = lineFinal;
                                WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                                WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                            }
                            finally
                            {
                                st.Commit();
                            }
                        }
                        catch { }
                    }
                }
            }
        }
        /// <summary>
        /// Version used after creation for junctions with one kept single-layer wall. For that kept
        /// wall, the start line is read from the original wall's location, not from the planned
        /// curve, because that wall still exists and is the one being extended.
        /// </summary>
        private void ConnectWallTType2(NewWallInformation wall0, NewWallInformation wall1, XYZ originalPoint)
        {
            // Make wall0 and wall1 connected
            if (wall0.IsLine && wall1.IsLine)
            {
                // For a kept single-layer wall, the start line is its current model location, so
                // earlier edits to that wall are built on.
                Line line0 = (wall0.OriginalWall.OneLayerWall ? (wall0.OriginalWall.Wall.Location as LocationCurve).Curve : wall0.Curve) as Line;
                Line line1 = wall1.Curve as Line;
                Line unbound00 = MyGeometry.NewLineUnbound(commandData.Application.Application.Create,
                    GetPointWithZ(MyGeometry.GetEndPoint(line0, 0)), MyGeometry.GetEndPoint(line0, 0) - MyGeometry.GetEndPoint(line0, 1));
                Line unbound01 = MyGeometry.NewLineUnbound(commandData.Application.Application.Create,
                    GetPointWithZ(MyGeometry.GetEndPoint(line1, 0)), MyGeometry.GetEndPoint(line1, 0) - MyGeometry.GetEndPoint(line1, 1));
                IntersectionResultArray results;
                if (unbound00.Intersect(unbound01, out results) == SetComparisonResult.Overlap)
                {
                    XYZ ip = results[0].XYZPoint;
                    ip = GetPointWithZ(ip, MyGeometry.GetEndPoint(line0, 0).Z);

                    Line line0final;
                    // The replaced end takes the Z of the end it replaces, so a sloped or raised
                    // line keeps its end heights.
                    if (ip.DistanceTo(MyGeometry.GetEndPoint(line0, 0)) > ip.DistanceTo(MyGeometry.GetEndPoint(line0, 1)))
                        line0final = MyGeometry.NewLineBound(commandData.Application.Application.Create,
                            MyGeometry.GetEndPoint(line0, 0), GetPointWithZ(ip, MyGeometry.GetEndPoint(line0, 1).Z));
                    else
                        line0final = MyGeometry.NewLineBound(commandData.Application.Application.Create,
                            GetPointWithZ(ip, MyGeometry.GetEndPoint(line0, 0).Z), MyGeometry.GetEndPoint(line0, 1));

                    // The length comparison uses the plan curve, even when the line was read from
                    // the model.
                    if (wall0.WasConnected == false || wall0.Curve.Length < line0final.Length)
                    {
                        wall0.WasConnected = true;
                        try
                        {
                            // Same location write and optional shift as in ConnectWallTType. Any
                            // failure leaves the model wall as it was.
                            SubTransaction st = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
                            st.Start();
                            try
                            {
                                WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                                WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                                (wall0.OriginalWall.Wall.Location as LocationCurve).Curve = line0final;
                                WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                                WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                            }
                            finally
                            {
                                st.Commit();
                            }

                            try
                            {
                                if (useMove)
                                {
                                    wall0.OriginalWall.Wall.Location.Move(((MyGeometry.GetLocationCurveCurve(wall0.OriginalWall.Wall) as Line).Direction * 0.0001));
                                }
                            }
                            catch
                            {
                            }
                        }
                        catch
                        {

                        }

                        wall0.Curve = line0final;
                    }
                }
            }

            if (wall0.IsArc && wall1.IsLine)
            {
                Arc arc = wall0.Curve as Arc;
                Line line = wall1.Curve as Line;

                Autodesk.Revit.DB.XYZ middle = arc.Evaluate(0.5, true);
                Plane plane = commandData.Application.Application.Create.NewPlane(arc.Normal, arc.Center);
                Arc arcbound = MyGeometry.NewArc(commandData.Application.Application.Create, plane, arc.Radius, 0, Math.PI * 2);
                Line unbound1 = MyGeometry.NewLineUnbound(commandData.Application.Application.Create,
                    GetPointWithZ(MyGeometry.GetEndPoint(line, 0)), MyGeometry.GetEndPoint(line, 0) - MyGeometry.GetEndPoint(line, 1));
                IntersectionResultArray results;
                if (unbound1.Intersect(arcbound, out results) == SetComparisonResult.Overlap)
                {
                    Autodesk.Revit.DB.XYZ ip;
                    if (results.Size == 2)
                    {
                        if (results[0].XYZPoint.DistanceTo(originalPoint) < results[1].XYZPoint.DistanceTo(originalPoint))
                            ip = results[0].XYZPoint;
                        else
                            ip = results[1].XYZPoint;
                    }
                    else
                        ip = results[0].XYZPoint;

                    Arc arcfinal;
                    // As for lines, the new arc end keeps the Z of the end it replaces.
                    if (ip.DistanceTo(MyGeometry.GetEndPoint(arc, 0)) > ip.DistanceTo(MyGeometry.GetEndPoint(arc, 1)))
                        arcfinal = MyGeometry.NewArc(commandData.Application.Application.Create, MyGeometry.GetEndPoint(arc, 0),
                            GetPointWithZ(ip, MyGeometry.GetEndPoint(arc, 1).Z), middle);
                    else
                        arcfinal = MyGeometry.NewArc(commandData.Application.Application.Create, GetPointWithZ(ip, MyGeometry.GetEndPoint(arc, 0).Z),
                            MyGeometry.GetEndPoint(arc, 1), middle);

                    if (wall0.WasConnected == false || wall0.Curve.Length < arcfinal.Length)
                    {
                        wall0.WasConnected = true;
                        wall0.Curve = arcfinal;
                    }

                }
            }

            // Two arcs: only wall0 is replaced, always.
            if (wall0.IsArc && wall1.IsArc)
            {
                Arc arc0 = wall0.Curve as Arc;
                Arc arc1 = wall1.Curve as Arc;

                Autodesk.Revit.DB.XYZ middle0 = arc0.Evaluate(0.5, true);
                Autodesk.Revit.DB.XYZ middle1 = arc1.Evaluate(0.5, true);
                Plane plane = commandData.Application.Application.Create.NewPlane(arc0.Normal, arc0.Center);
                Arc arcbound = MyGeometry.NewArc(commandData.Application.Application.Create, plane, arc0.Radius, 0, Math.PI * 2);
                Plane plane1 = commandData.Application.Application.Create.NewPlane(arc1.Normal, arc1.Center);
                Arc arcbound1 = MyGeometry.NewArc(commandData.Application.Application.Create, plane1, arc1.Radius, 0, Math.PI * 2);
                IntersectionResultArray results;
                if (arcbound.Intersect(arcbound1, out results) == SetComparisonResult.Overlap)
                {
                    Autodesk.Revit.DB.XYZ ip;
                    if (results.Size == 2)
                    {
                        if (results[0].XYZPoint.DistanceTo(originalPoint) < results[1].XYZPoint.DistanceTo(originalPoint))
                            ip = results[0].XYZPoint;
                        else
                            ip = results[1].XYZPoint;
                    }
                    else
                        ip = results[0].XYZPoint;

                    Arc arcfinal;
                    if (ip.DistanceTo(MyGeometry.GetEndPoint(arc0, 0)) > ip.DistanceTo(MyGeometry.GetEndPoint(arc0, 1)))
                        arcfinal = MyGeometry.NewArc(commandData.Application.Application.Create, MyGeometry.GetEndPoint(arc0, 0),
                            ip, middle0);
                    else
                        arcfinal = MyGeometry.NewArc(commandData.Application.Application.Create, ip,
                            MyGeometry.GetEndPoint(arc0, 1), middle0);

                    if (ip.DistanceTo(MyGeometry.GetEndPoint(arc1, 0)) > ip.DistanceTo(MyGeometry.GetEndPoint(arc1, 1)))
                        MyGeometry.NewArc(commandData.Application.Application.Create, MyGeometry.GetEndPoint(arc1, 0),
                            ip, middle1);
                    else
                        MyGeometry.NewArc(commandData.Application.Application.Create, ip,
                            MyGeometry.GetEndPoint(arc1, 1), middle1);

                    wall0.Curve = arcfinal;
                }
            }
            if (wall1.IsArc && wall0.IsLine)
            {
                Arc arc = wall1.Curve as Arc;
                Line line = wall0.Curve as Line;

                Autodesk.Revit.DB.XYZ middle = arc.Evaluate(0.5, true);
                Plane plane = commandData.Application.Application.Create.NewPlane(arc.Normal, arc.Center);
                Arc arcbound = MyGeometry.NewArc(commandData.Application.Application.Create, plane, arc.Radius, 0, Math.PI * 2);
                Line unbound1 = MyGeometry.NewLineUnbound(commandData.Application.Application.Create,
                    GetPointWithZ(MyGeometry.GetEndPoint(line, 0)), MyGeometry.GetEndPoint(line, 0) - MyGeometry.GetEndPoint(line, 1));
                IntersectionResultArray results;
                if (unbound1.Intersect(arcbound, out results) == SetComparisonResult.Overlap)
                {
                    Autodesk.Revit.DB.XYZ ip;
                    if (results.Size == 2)
                    {
                        if (results[0].XYZPoint.DistanceTo(originalPoint) < results[1].XYZPoint.DistanceTo(originalPoint))
                            ip = results[0].XYZPoint;
                        else
                            ip = results[1].XYZPoint;
                    }
                    else
                        ip = results[0].XYZPoint;

                    Line lineFinal;
                    // The meeting point takes its Z from the arc's endpoint with the same index as
                    // the line end it replaces.
                    if (ip.DistanceTo(MyGeometry.GetEndPoint(line, 0)) > ip.DistanceTo(MyGeometry.GetEndPoint(line, 1)))
                        lineFinal = MyGeometry.NewLineBound(commandData.Application.Application.Create, GetPointWithZ(ip, MyGeometry.GetEndPoint(arc, 1).Z),
                            MyGeometry.GetEndPoint(line, 0));
                    else
                        lineFinal = MyGeometry.NewLineBound(commandData.Application.Application.Create, GetPointWithZ(ip, MyGeometry.GetEndPoint(arc, 0).Z),
                            MyGeometry.GetEndPoint(line, 1));

                    // Longest-wins rule, then the kept model wall's location is written inside a
                    // SubTransaction, with failures ignored.
                    if (wall0.WasConnected == false || wall0.Curve.Length < lineFinal.Length)
                    {
                        wall0.WasConnected = true;
                        wall0.Curve = lineFinal;

                        try
                        {
                            SubTransaction st = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
                            st.Start();
                            try
                            {
                                WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                                WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                                (wall0.OriginalWall.Wall.Location as LocationCurve).Curve = lineFinal;
                                WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                                WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                            }
                            finally
                            {
                                st.Commit();
                            }
                        }
                        catch { }
                    }
                }
            }
        }
        /// <summary>
        /// Records each junction between wallInQuestion and another wall in explodeWalls. Both ends
        /// of its location curve are examined, and a pair already recorded in either order is
        /// skipped, so running this for every selected wall yields each pair at most once. The
        /// junction point stored is the end of wallInQuestion where the join was found.
        /// </summary>
        private void InvestigateWallsConnections(List<WallsToConnect> listWallsToConnect, Wall wallInQuestion, List<WallInformation> explodeWalls)
        {
            LocationCurve lc0 = (wallInQuestion.Location as LocationCurve);
            for (int a = 0; a < 2; ++a)
            {
                // Index 0 and 1 are the two ends of the location curve. get_ElementsAtJoin lists
                // the elements joined at that end.
                ElementArray ea = lc0.get_ElementsAtJoin(a);
                foreach (Element element in ea)
                {
                    Wall wall = element as Wall;

                    if (wall != null)
                    {
                        // A joined wall counts only if it is one of the walls being split and is
                        // not the wall itself.
                        foreach (WallInformation wallInformation in explodeWalls)
                        {
                            if (wallInformation.WallId == wall.Id.IntegerValue)
                                if ((wallInQuestion.Id.IntegerValue != wallInformation.WallId))
                                {
                                    bool alreadyBeenTaken = false;
                                    foreach (WallsToConnect walltc in listWallsToConnect)
                                    {
                                        if ((walltc.Wall0Id == wallInQuestion.Id.IntegerValue) && (walltc.Wall1Id == wallInformation.Wall.Id.IntegerValue) ||
                                            (walltc.Wall1Id == wallInQuestion.Id.IntegerValue) && (walltc.Wall0Id == wallInformation.Wall.Id.IntegerValue))
                                        {
                                            alreadyBeenTaken = true;
                                        }
                                    }

                                    int connectedToA0 = 0;
                                    int connectedToA1 = 0;
                                    Wall wall0 = null;
                                    Wall wall1 = null;
                                    WallConnectionType wtc;
                                    // WallConnections.ConnectingByEnds decides whether the pair
                                    // connects and how, and for a T it reports which wall is which
                                    // through wall0 and wall1.
                                    if ((!alreadyBeenTaken) && (WallConnections.ConnectingByEnds(wallInQuestion, wallInformation.Wall,
                                        out connectedToA0, out connectedToA1, out wtc, out wall0, out wall1)))
                                    {
                                        // The junction point later chooses between two circle
                                        // crossings in ConnectWall and anchors the IsWrapped test.
                                        WallsToConnect newConnectionsToCreate = new WallsToConnect(wallInQuestion, wallInformation.Wall,
                                            MyGeometry.GetEndPoint(lc0.Curve, a), wtc);
                                        // For a T, connectorId and connectsToId are copied from
                                        // that call's wall0 and wall1 ids. The T-junction passes
                                        // compare connectorId with Wall0Id and Wall1Id.
                                        if (wtc == WallConnectionType.TType)
                                        {
                                            if (wall0 != null)
                                                newConnectionsToCreate.connectorId = wall0.Id.IntegerValue;
                                            if (wall0 != null)
                                                newConnectionsToCreate.connectsToId = wall1.Id.IntegerValue;
                                        }

                                        listWallsToConnect.Add(newConnectionsToCreate);
                                    }
                                }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Classifies a pair by whether each wall lists the other among the elements joined at its
        /// ends. InvestigateWallsConnections calls WallConnections.ConnectingByEnds, not this
        /// method.
        /// </summary>
        public static bool ConnectingByEnds(Wall wall0, Wall wall1, out WallConnectionType wtc)
        {
            wtc = WallConnectionType.EndToEnd;

            LocationCurve lc0 = (wall0.Location as LocationCurve);
            LocationCurve lc1 = (wall1.Location as LocationCurve);

            bool wall1FoundForWall0 = false;
            bool wall0FoundForWall1 = false;
            for (int i = 0; i < 2; ++i)
            {
                ElementArray ea = lc0.get_ElementsAtJoin(i);
                foreach (Element element in ea)
                    if (element.Id == wall1.Id)
                    {
                        wall1FoundForWall0 = true;
                        break;
                    }
            }

            for (int i = 0; i < 2; ++i)
            {
                ElementArray ea = lc1.get_ElementsAtJoin(i);
                foreach (Element element in ea)
                    if (element.Id == wall0.Id)
                    {
                        wall0FoundForWall1 = true;
                        break;
                    }
            }

            // Each wall sees the other at one of its ends: an end-to-end join.
            if (wall1FoundForWall0 && wall0FoundForWall1)
            {
                wtc = WallConnectionType.EndToEnd;
                return true;
            }
            // Only one wall sees the other at its end: that wall meets the other's side, a T.
            if (wall1FoundForWall0 || wall0FoundForWall1)
            {
                wtc = WallConnectionType.TType;
                return true;
            }
            // No join either way: false, with wtc left at EndToEnd.
            return false;
        }

        /// <summary>
        /// Returns a one-layer wall type named newWallTypeName that matches currentLayer, building
        /// it if needed. It checks the cache, then an existing type with that exact name, then
        /// duplicates the best single-layer type, or as a fallback a type with any compound
        /// structure. It returns null for membranes and when the document has no type with a
        /// compound structure. It requires an open transaction, since it starts SubTransactions.
        /// </summary>
        public WallType GetNewWallType(CompoundStructureLayer currentLayer, string newWallTypeName)
        {
            // Repeat requests for the same name within one runner are answered from the cache.
            if (wallTypes.ContainsKey(newWallTypeName))
                return wallTypes[newWallTypeName];

            // Searching for an existing wall type with exactly same properties. (Same name)
            foreach (WallType wt in document.WallTypes)
            {
                // A type with the exact name is reused as it is, even if its layers differ from
                // currentLayer.
                if (wt.Name == newWallTypeName)
                {
                    wallTypes.Add(newWallTypeName, wt);
                    return wt;
                }
            }

            // Otherwise, find a wall type that resembles the one
            // create one wall type based on the type.

            WallType mostResemblantWallType = null;
            WallType mostResemblantStructureOnlyWallType = null;
            WallType firstWallTypeFound = null;
            // In this scan, the last single-layer type whose function equals the layer's is
            // preferred, and otherwise the last single-layer type of any function is used.
            foreach (WallType wt in document.WallTypes)
            {
                CompoundStructure cs = wt.GetCompoundStructure();
                if (cs != null)
                {
                    // Reassigned on every type with a compound structure, so it ends up holding
                    // the last such type, not the first.
                    firstWallTypeFound = wt;

                    IList<CompoundStructureLayer> layers = cs.GetLayers();
                    if (layers != null)
                        if (cs != null)
                            if (layers != null)
                                if (layers.Count == 1)
                                {
                                    mostResemblantStructureOnlyWallType = wt;
                                    if (layers[0].Function == currentLayer.Function)
                                        mostResemblantWallType = wt;
                                }
                }
            }

            // With no single-layer type at all, the method falls to the fallback branch, or
            // returns null if no type has a compound structure.
            if (mostResemblantWallType == null)
            {
                if (mostResemblantStructureOnlyWallType != null)
                    mostResemblantWallType = mostResemblantStructureOnlyWallType;
                else if (firstWallTypeFound == null)
                    return null;
            }

            SubTransaction st = new SubTransaction(commandData.Application.ActiveUIDocument.Document);

            WallType newWallType = null;

            // If there is an existing wall type with a compound structure
            // We then create a duplicate to this wall type
            if (mostResemblantWallType != null)
            {
                // Duplicating a single-layer type keeps its other type settings. Its one layer is
                // rewritten below.
                st.Start();
                newWallType = mostResemblantWallType.Duplicate(newWallTypeName) as WallType;
                st.Commit();
            }
            else
            {
                // Otherwise we force only for this branch the creation of walls with that structure ...
                if (currentLayer.Function != MaterialFunctionAssignment.Membrane &&
                            firstWallTypeFound != null)
                {
                    try
                    {
                        // Fallback: a multi-layer type is duplicated and its structure replaced by
                        // a single layer with the requested width, function and material. Any
                        // failure is swallowed and leaves newWallType as it stood, possibly a
                        // duplicate that was not cached.
                        st.Start();
                        newWallType = firstWallTypeFound.Duplicate(newWallTypeName) as WallType;
                        st.Commit();

                        CompoundStructureLayer csl = new CompoundStructureLayer(
                            currentLayer.Width, currentLayer.Function, currentLayer.MaterialId);
                        List<CompoundStructureLayer> listcsl = new List<CompoundStructureLayer>();
                        listcsl.Add(csl);
                        CompoundStructure cs = CompoundStructure.CreateSimpleCompoundStructure(listcsl);
                        newWallType.SetCompoundStructure(cs);
                        wallTypes.Add(newWallTypeName, newWallType);
                    }
                    catch
                    {
                    }
                }
                else
                    newWallType = null;
                // The fallback returns here, so the layer rewrite below only runs for a duplicated
                // single-layer type.
                return newWallType;
            }

            // Writes the layer's properties into layer 0 of the duplicate. Membranes are not
            // turned into walls, and that duplicate is deleted again.
            st.Start();

            if (newWallType != null)
            {
                CompoundStructure cs = newWallType.GetCompoundStructure();
                if (cs != null)
                {
                    IList<CompoundStructureLayer> layers = cs.GetLayers();
                    if (layers != null)
                    {
                        if (currentLayer.Function != MaterialFunctionAssignment.Membrane)
                        {
                            // Layer 0 is the only layer of the duplicate. Width, material and
                            // function are copied from currentLayer, and the result is cached
                            // under the new name.
                            cs.SetLayerWidth(0, currentLayer.Width);
                            cs.SetMaterialId(0, currentLayer.MaterialId);
                            cs.SetLayerFunction(0, currentLayer.Function);
                            newWallType.SetCompoundStructure(cs);
                            wallTypes.Add(newWallTypeName, newWallType);
                        }
                        else
                        {
                            document.Delete(newWallType.Id);
                            newWallType = null;
                        }
                    }

                }
            }

            // One commit covers both the rewrite and the membrane delete.
            st.Commit();
            return newWallType;
        }
    }
}
