namespace Tallenex.Revit.LorroZo.ExplodeWall
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Structure;
    using Autodesk.Revit.Exceptions;
    using Autodesk.Revit.UI;
    using Tallenex.Revit.LorroZo.BID.WallJoins;
    using Tallenex.Revit.LorroZo.BID.WallJoins.Enums;
    using Tallenex.Revit.LorroZo.Common;
    using Autodesk.Revit;
    using Tallenex.Revit.LorroZo.BID;

    /// <summary>
    /// Holds the command data, the active document and a per-run cache of wall types.
    /// WallInformation and NewWallInformation objects are handed this runner when they are built,
    /// so one runner serves one split run.
    /// </summary>
    public class CommandRunner
    {
        /// <summary>
        /// Wall types by name. Only GetNewWallType fills it, with types it found in the document or
        /// created, so repeated requests for a name within one runner return the same WallType
        /// object.
        /// </summary>
        private Dictionary<string, WallType> wallTypes = null;

        /// <summary>
        /// Set once by the constructor. Its Application.Create factory builds every temporary line,
        /// arc and plane used here, and its active document is read again each time a sub
        /// transaction is opened.
        /// </summary>
        private ExternalCommandData commandData = null;

        public ExternalCommandData CommandData
        {
            get { return this.commandData; }
        }

        /// <summary>
        /// Active document, taken once by the constructor. Element creation and deletion in the
        /// split go through it.
        /// </summary>
        private Document document = null;

        public Document Document
        {
            get { return this.document; }
        }

        /// <summary>
        /// Read by ConnectWallTType and ConnectWallTType2. When true, a connector's original wall
        /// that has just been moved onto its new line is also moved 0.0001 along that line's
        /// direction. It is false unless set.
        /// </summary>
        public bool useMove;

        public bool enableJoinOnRuntime = true;

        /// <summary>
        /// Reads the active UI document at once, so a runner can be made only while a document is
        /// open in the UI.
        /// </summary>
        public CommandRunner(ExternalCommandData commandData)
        {
            this.commandData = commandData;
            this.document = commandData.Application.ActiveUIDocument.Document;
            this.wallTypes = new Dictionary<string, WallType>();
        }

        /// <summary>
        /// Splits the given elements in this order: corner joins on the layer curves, then all T
        /// joins in one sub transaction, then deletion of the multi-layer originals, then creation
        /// of the layer walls with their parameters and openings. Elements that are not suitable
        /// walls are skipped without notice. Nothing is created for them, and they are not
        /// reported.
        /// </summary>
        public void Explode(IList<Element> elements)
        {
            // Walls accepted for splitting, in the order the elements were given.
            List<WallInformation> explodeWalls = new List<WallInformation>();
            // Joins between two accepted walls, one entry per pair of walls.
            List<WallsToConnect> listWallsToConnect = new List<WallsToConnect>();
            // Layer entries per original wall, keyed by the wall's integer id. Each list follows
            // the order of that wall's NewWallTypeList, and index i there is what the corner joins
            // pair by.
            Dictionary<int, List<NewWallInformation>> newWallsDictionary = new Dictionary<int, List<NewWallInformation>>();

            FormProgressThread.Start("Explode wall");
            FormProgressThread.ProgressStatus("Collecting walls");
            FormProgressThread.ProgressMargue();

            // A wall is kept only when its type has a compound structure with a layer list, its
            // location curve is a line or an arc, and WallInformation reports new wall types.
            // Every other element, including non-walls, is dropped here and left untouched in the
            // model.
            foreach (Element element in elements)
            {
                Wall wall = element as Wall;
                if (wall != null)
                {
                    CompoundStructure cs = wall.WallType.GetCompoundStructure();
                    if (cs != null)
                    {
                        var layers = cs.GetLayers();
                        if (layers != null)
                        {
                            WallInformation wallInformation = new WallInformation(this, wall);
                            if (wallInformation.IsArc || wallInformation.IsLine)
                            {
                                if (wallInformation.NewWallTypeFound)
                                {
                                    explodeWalls.Add(wallInformation);
                                }
                            }
                        }
                    }
                }
            }

            // Joins are read from the model before any curve or wall changes. Only pairs in which
            // both walls were accepted are recorded, because explodeWalls is passed as the filter.
            foreach (WallInformation wallInformation in explodeWalls)
            {
                this.InvestigateWallsConnections(listWallsToConnect, wallInformation.Wall, explodeWalls);
            }

            // Clears any comment text left over from the collection step before the next stage.
            FormProgressThread.ProgressComment("");
            FormProgressThread.ProgressStatus("Calculating new walls");
            FormProgressThread.ProgressMargue();
            foreach (WallInformation wallInformation in explodeWalls)
            {
                List<NewWallInformation> newWallInformationList = new List<NewWallInformation>();
                // The list is registered before it is filled, so an accepted wall whose types
                // yield no layers still gets an entry, just an empty one.
                newWallsDictionary.Add(wallInformation.WallId, newWallInformationList);

                #region Creation of the new walls

                // Sum of the widths of the layers already placed for this wall. Each next layer
                // starts this far from the wall's first face.
                double totalWidthStart = 0.0;
                foreach (WallType wallType in wallInformation.NewWallTypeList)
                {
                    CompoundStructure cs = wallType.GetCompoundStructure();
                    if (cs != null)
                    {
                        IList<CompoundStructureLayer> layers = cs.GetLayers();
                        if (layers != null)
                        {
                            // Only the new type's first layer is read. Its width is taken as this
                            // layer's thickness.
                            double width = layers[0].Width;
                            // Offset from the original wall's centre line to this layer's centre
                            // line, measured along the orientation. Layers are taken in list
                            // order, each starting where the previous one ended. For layers 0.1,
                            // 0.2 and 0.1 (total 0.4) the offsets are 0.15, 0 and -0.15.
                            double toMove = -.5 * width - totalWidthStart + wallInformation.TotalThickness / 2;

                            Curve curveToAdd = null;

                            // An arc cannot be shifted by a single vector. Both end points and the
                            // mid point are pushed radially by the same distance, and a new arc is
                            // rebuilt through them.
                            if (wallInformation.IsArc)
                            {
                                // Normalized parameter 0.5 gives the arc's mid point by parameter,
                                // which becomes the third point of the rebuilt arc.
                                XYZ arcMiddlePoint = wallInformation.Curve.Evaluate(.5, true);

                                XYZ arcCenter = ((Arc)wallInformation.Curve).Center;
                                double arcRadius = ((Arc)wallInformation.Curve).Radius;
                                XYZ moveVector, moveVectorT;

                                XYZ moveVectorMiddle;
                                // If stepping from the start point along the orientation lands
                                // outside the radius, the orientation points away from the centre.
                                // The sign of the move is flipped so that positive offsets go
                                // outward in both cases.
                                if ((MyGeometry.GetEndPoint(wallInformation.Curve, 0) + wallInformation.Orientation).DistanceTo(arcCenter) > arcRadius)
                                {

                                    moveVector = (arcCenter - MyGeometry.GetEndPoint(wallInformation.Curve, 0)).Normalize() * -toMove;
                                    moveVectorT = (arcCenter - MyGeometry.GetEndPoint(wallInformation.Curve, 1)).Normalize() * -toMove;

                                    moveVectorMiddle = (arcCenter - arcMiddlePoint).Normalize() * -toMove;
                                }
                                else
                                {
                                    // Here the step along the orientation stays inside the radius,
                                    // so the orientation points toward the centre. A positive
                                    // toMove moves each point toward the centre, which is again
                                    // along the orientation.
                                    moveVector = (arcCenter - MyGeometry.GetEndPoint(wallInformation.Curve, 0)).Normalize() * toMove;
                                    moveVectorT = (arcCenter - MyGeometry.GetEndPoint(wallInformation.Curve, 1)).Normalize() * toMove;

                                    moveVectorMiddle = (arcCenter - arcMiddlePoint).Normalize() * toMove;
                                }

                                // All three points move the same radial distance, so the new arc
                                // is concentric with the original. With radius 5 and a move of
                                // 0.15 away from the centre, the layer arc has radius 5.15.
                                curveToAdd = MyGeometry.NewArc(commandData.Application.Application.Create,
                                    MyGeometry.GetEndPoint(wallInformation.Curve, 0) + moveVector,
                                    MyGeometry.GetEndPoint(wallInformation.Curve, 1) + moveVectorT,
                                    arcMiddlePoint + moveVectorMiddle);

                            }
                            // This is a separate test rather than an else, but one curve cannot be
                            // both kinds. Walls with neither kind were already dropped during
                            // collection, so curveToAdd is set for every accepted wall.
                            if (wallInformation.IsLine)
                            {
                                // Every point of a line moves by the same vector. With orientation
                                // (0, 1, 0) and toMove 0.15, both end points shift 0.15 along +Y.
                                XYZ moveVector = wallInformation.Orientation * toMove;
                                curveToAdd = MyGeometry.NewLineBound(commandData.Application.Application.Create,
                                    MyGeometry.GetEndPoint(wallInformation.Curve, 0) + moveVector,
                                    MyGeometry.GetEndPoint(wallInformation.Curve, 1) + moveVector);
                            }

                            // One entry per layer, in the order of NewWallTypeList. Later join
                            // matching relies on this order to pair layers by index.
                            newWallInformationList.Add(new NewWallInformation(wallType, wallInformation, curveToAdd, this));

                            // Width is added only after a layer entry was made, so new types
                            // without a compound structure or layer list leave no gap in the
                            // stack.
                            totalWidthStart += width;
                        }
                    }
                }
                #endregion
            }

            // Only corner (non-T) joins are trimmed here. T joins are resolved just after them.
            foreach (WallsToConnect wallsToConnect in listWallsToConnect)
            {
                if (wallsToConnect.WallConenctionType != WallConnectionType.TType)
                {
                    var walls0List = newWallsDictionary[wallsToConnect.Wall0Id];
                    var walls1List = newWallsDictionary[wallsToConnect.Wall1Id];

                    // After the reset, the first ConnectWall call for each layer in this join
                    // stores its curve whatever earlier joins did to it. Later calls in the same
                    // join need a longer curve.
                    this.ClearWasConnected(walls0List);
                    this.ClearWasConnected(walls1List);

                    // ToList makes a new list, so the Reverse, swap and null padding below do not
                    // change the lists stored in newWallsDictionary. The items are shared, so
                    // curve changes still reach the stored entries.
                    walls0List = walls0List.ToList();
                    walls1List = walls1List.ToList();

                    double angle = wallsToConnect.Orientation0.AngleTo(wallsToConnect.Orientation1);

                    // When the two straight walls meet "wrapped", the layer order of one side runs
                    // opposite to the other. Reversing it pairs the outer layer with the outer
                    // layer.
                    if (wallsToConnect.IsLine0 && wallsToConnect.IsLine1 && IsWrapped(wallsToConnect))
                    {
                        // The reversal works on the copy. For example, [outer, core, inner]
                        // becomes [inner, core, outer] before being paired with the other wall.
                        walls0List.Reverse();
                    }

                    // Same layer count on both sides: layer i of one wall joins layer i of the
                    // other.
                    if (!wallsToConnect.Different)
                    {
                        // walls1List is read at every index of walls0List, so this branch needs
                        // walls1List to have at least as many entries as walls0List.
                        for (int count = 0; count < walls0List.Count; count++)
                        {
                            // For two lines the join point plays no part. It only decides between
                            // two circle hits when an arc is involved.
                            ConnectWall(walls0List[count], walls1List[count], wallsToConnect.OriginalPoint);
                        }
                    }

                    else
                    {
                        // The longer list always becomes walls0List, so padding only ever adds to
                        // the shorter one.
                        if (walls0List.Count < walls1List.Count)
                        {
                            var t = walls0List;
                            walls0List = walls1List;
                            walls1List = t;
                        }

                        // With 5 layers against 3, diff is 2, and the shorter list becomes [a, b,
                        // c, null, null].
                        var diff = walls0List.Count - walls1List.Count;

                        // Nulls stand for layers with no partner. They let every combination have
                        // the same length as walls0List.
                        for (int i = 0; i < diff; i++)
                            walls1List.Add(null);

                        // walls0Array keeps the layer order of the longer wall. walls1Array is the
                        // padded list whose arrangements are generated and scored against it.
                        var walls0Array = walls0List.ToArray();
                        var walls1Array = walls1List.ToArray();
                        List<NewWallInformation[]> result = new List<NewWallInformation[]>();
                        // Every arrangement of the padded partner list is scored, and the one with
                        // the highest score wins. Ties keep the first arrangement found, because
                        // the test is strictly greater.
                        CombinationGenerator<NewWallInformation>.Generate(result, walls1Array, walls1Array.Length - 1);

                        // Starting below any possible score makes the first arrangement win even
                        // at score 0, so assingsFound is set whenever the generator yields
                        // anything.
                        int max = -1;
                        NewWallInformation[] assingsFound = null;
                        foreach (NewWallInformation[] newWallInformationItem in result)
                        {
                            // For example, with 3 layers where an arrangement gives a structure
                            // layer and a finish 1 layer of walls0Array real partners, the score
                            // is 3*6 + 3*3 = 27.
                            int val = this.ValuateCombination(walls0Array, newWallInformationItem);
                            if (val > max)
                            {
                                max = val;
                                assingsFound = newWallInformationItem;
                            }
                        }

                        // Declared outside the loop so that the last real partner carries over to
                        // later layers. For [null, x, null, y], layers 0, 1 and 2 join x, and
                        // layer 3 joins y.
                        NewWallInformation wallInformationTO = null;
                        // A layer whose chosen partner is null reuses the last real partner. If no
                        // partner has been seen yet, it takes the next non-null one further on. It
                        // is skipped only when none exists.
                        for (int i = 0; i < walls0Array.Length; i++)
                        {
                            if (assingsFound[i] != null)
                            {
                                wallInformationTO = assingsFound[i];
                            }

                            if (wallInformationTO == null)
                            {
                                for (int a = i; a < assingsFound.Length; a++)
                                {
                                    if (assingsFound[a] != null)
                                    {
                                        wallInformationTO = assingsFound[a];
                                        break;
                                    }
                                }
                            }

                            if (wallInformationTO != null)
                            {
                                // ConnectWall applies the WasConnected length rule to both sides.
                                // When several layers share one partner, that partner's curve
                                // changes again only when a later call makes it longer.
                                this.ConnectWall(walls0Array[i], wallInformationTO, wallsToConnect.OriginalPoint);
                            }
                        }
                    }
                }
            }

            // T joins are trimmed before the originals are deleted and the layer walls created. All
            // of them share one sub transaction, which is committed even if a join throws.
            SubTransaction joinTransaction = new SubTransaction(this.commandData.Application.ActiveUIDocument.Document);
            // The sub transaction needs the caller's transaction to be open. ConnectWallTType
            // opens further nested sub transactions inside it when it moves original walls.
            joinTransaction.Start();
            try
            {
                foreach (WallsToConnect wallsToConnect in listWallsToConnect)
                {
                    if (wallsToConnect.WallConenctionType == WallConnectionType.TType)
                    {
                        var walls0List = newWallsDictionary[wallsToConnect.Wall0Id];
                        var walls1List = newWallsDictionary[wallsToConnect.Wall1Id];

                        try
                        {
                            // When both sides are single-layer walls there is nothing new to join.
                            // The try guards against an empty layer list.
                            if (walls0List[0].OriginalWall.OneLayerWall && walls1List[0].OriginalWall.OneLayerWall)
                            {
                                // Nothing is trimmed for a pair of single-layer walls; both keep
                                // their model walls and curves.
                                continue;
                            }
                        }
                        catch
                        { }

                        // Reset so the first trim of each connector layer in this join is stored
                        // regardless of earlier joins.
                        this.ClearWasConnected(walls0List);
                        this.ClearWasConnected(walls1List);

                        walls0List = walls0List.ToList();
                        walls1List = walls1List.ToList();

                        // Reset for every join. Because min starts at MaxValue, the first
                        // candidate layer always becomes the target until a nearer one is found.
                        NewWallInformation wallInformationTO = null;
                        double min = double.MaxValue;
                        XYZ intersectPoint = null;
                        // connectorId names the wall whose end touches the other wall's side.
                        // Every layer of that wall is trimmed or extended to the nearest layer of
                        // the wall it meets.
                        if (wallsToConnect.connectorId == wallsToConnect.Wall0Id)
                        {
                            foreach (NewWallInformation newWallInformation in walls1List)
                            {
                                XYZ temporalIntersectPoint = null;
                                // Only the connector's first layer supplies p1 and p2 for every
                                // candidate. All of its layers are therefore trimmed to one shared
                                // target layer at one shared point.
                                XYZ p1 = MyGeometry.GetEndPoint(walls0List[0].Curve, 0);
                                // The candidate point takes the Z of the target layer curve, so
                                // Curve.Distance measures in plan.
                                p1 = new XYZ(p1.X, p1.Y, MyGeometry.GetEndPoint(newWallInformation.Curve, 0).Z);

                                XYZ p2 = MyGeometry.GetEndPoint(walls0List[0].Curve, 1);
                                p2 = new XYZ(p2.X, p2.Y, MyGeometry.GetEndPoint(newWallInformation.Curve, 0).Z);

                                // Of the connector's two end points, the one farther from the
                                // target is taken.
                                if (newWallInformation.Curve.Distance(p1) > newWallInformation.Curve.Distance(p2))
                                {
                                    temporalIntersectPoint = p1;
                                }
                                else
                                {
                                    temporalIntersectPoint = p2;
                                }

                                // The comparison is strict, so when distances are equal the
                                // earlier layer in the list stays the target.
                                if (newWallInformation.Curve.Distance(temporalIntersectPoint) < min)
                                {
                                    min = newWallInformation.Curve.Distance(temporalIntersectPoint);
                                    wallInformationTO = newWallInformation;

                                    // For an arc connector, the end point is swapped to the other
                                    // one before it is projected.
                                    if (walls0List[0].IsArc)
                                    {
                                        if (temporalIntersectPoint.IsAlmostEqualTo(p1))
                                        {
                                            temporalIntersectPoint = p2;
                                        }
                                        else if (temporalIntersectPoint.IsAlmostEqualTo(p2))
                                        {
                                            temporalIntersectPoint = p1;
                                        }
                                    }

                                    // The intersection is the candidate point projected onto the
                                    // nearest target layer.
                                    intersectPoint = MyGeometry.GetPointProjected(wallInformationTO.Curve, temporalIntersectPoint);
                                }
                            }

                            // intersectPoint goes in as ConnectWallTType's third argument. There
                            // it is used only to pick between two circle hits when an arc is
                            // involved.
                            for (int i = 0; i < walls0List.Count; i++)
                            {
                                ConnectWallTType(walls0List[i], wallInformationTO, intersectPoint);
                            }
                        }
                        else if (wallsToConnect.connectorId == wallsToConnect.Wall1Id)
                        {
                            // Same search with the roles exchanged: wall1's first layer gives the
                            // end points, and the layers of wall0 are the candidates.
                            foreach (NewWallInformation newWallInformation in walls0List)
                            {
                                XYZ temporalIntersectPoint = null;
                                XYZ p1 = MyGeometry.GetEndPoint(walls1List[0].Curve, 0);
                                p1 = new XYZ(p1.X, p1.Y, MyGeometry.GetEndPoint(newWallInformation.Curve, 0).Z);

                                XYZ p2 = MyGeometry.GetEndPoint(walls1List[0].Curve, 1);
                                p2 = new XYZ(p2.X, p2.Y, MyGeometry.GetEndPoint(newWallInformation.Curve, 0).Z);

                                if (newWallInformation.Curve.Distance(p1) > newWallInformation.Curve.Distance(p2))
                                {
                                    temporalIntersectPoint = p1;
                                }
                                else
                                {
                                    temporalIntersectPoint = p2;
                                }

                                if (newWallInformation.Curve.Distance(temporalIntersectPoint) < min)
                                {
                                    min = newWallInformation.Curve.Distance(temporalIntersectPoint);
                                    wallInformationTO = newWallInformation;
                                    // The projection is taken straight from the farther end point
                                    // of the connector's first layer.
                                    intersectPoint = MyGeometry.GetPointProjected(wallInformationTO.Curve, temporalIntersectPoint);
                                }
                            }

                            for (int i = 0; i < walls1List.Count; i++)
                            {
                                ConnectWallTType(walls1List[i], wallInformationTO, intersectPoint);
                            }
                        }
                    }
                }
            }
            finally
            {
                joinTransaction.Commit();
            }

            FormProgressThread.ProgressStatus("Deleting walls");
            FormProgressThread.ProgressInit(explodeWalls.Count);
            int delCount = 0;
            // Originals are deleted before the new layer walls are created. Single-layer walls are
            // kept as they are and never replaced.
            foreach (WallInformation wallInformation in explodeWalls)
            {
                if (!wallInformation.OneLayerWall)
                {
                    // The WallInformation outlives the deleted wall. Creation below still reads
                    // Level, Height, Orientation and FamilyInstances through it.
                    ElementInfoCS.DeleteElement(this.document, wallInformation.Wall);
                }

                FormProgressThread.ProgressNext();
                // The counter is increased before it is printed, so the first message reads "1 out
                // of" the total.
                FormProgressThread.ProgressComment("Deleting wall " + ++delCount + " out of " + explodeWalls.Count);
            }

            FormProgressThread.ProgressStatus("Creating walls");
            // Progress counts original walls, not created layer walls.
            FormProgressThread.ProgressInit(newWallsDictionary.Values.Count);

            int count2 = 0;
            // Read once per run. It decides which layer wall receives the doors and windows in
            // AllowAddOpeningToLayerByConfiguration.
            DecomposeWallsConfiguration decomposeWallsConfiguration = DecomposeWallsConfiguration.GetConfiguration();
            foreach (List<NewWallInformation> newWallsInformationList in newWallsDictionary.Values)
            {
                // Set once a door or window has been placed for this original wall. This stops the
                // same openings from being copied onto a second layer.
                bool joined = false;

                foreach (NewWallInformation newWallInformation in newWallsInformationList)
                {
                    // Entries of single-layer originals are skipped because the original wall
                    // stays in the model.
                    if (newWallInformation != null && !newWallInformation.OriginalWall.OneLayerWall)
                    {

                        #region Create the new wall

                        // One sub transaction per layer wall. It is committed after creation and
                        // orientation repair, then started again for the parameter copy.
                        SubTransaction tx = new SubTransaction(this.commandData.Application.ActiveUIDocument.Document);
                        tx.Start();

                        // The original wall's data supplies the level, height and orientation the
                        // layer wall is built with.
                        WallInformation oldWallInformation = newWallInformation.OriginalWall;

                        Wall newWall = null;

                        // Open curves use the profile overload. A cyclic curve takes the curve and
                        // height overload instead.
                        if (!newWallInformation.Curve.IsCyclic)
                        {
                            // Profile overload of NewWall: not structural, with the original
                            // wall's orientation given as the normal.
                            newWall = this.document.Create.NewWall(newWallInformation.Profile, newWallInformation.NewWallType, oldWallInformation.Level, false, oldWallInformation.Orientation);
                        }
                        else
                        {
                            // Curve overload of NewWall: the original wall's height, a base offset
                            // of 1, not flipped and not structural.
                            newWall = this.document.Create.NewWall(newWallInformation.Curve, newWallInformation.NewWallType, oldWallInformation.Level, oldWallInformation.Height, 1, false, false);
                        }

                        // Joins are switched off at both ends while the location curve is
                        // replaced, then switched back on. Without this, the curve set could be
                        // joined or trimmed during the change.
                        WallUtils.DisallowWallJoinAtEnd(newWall, 0);
                        WallUtils.DisallowWallJoinAtEnd(newWall, 1);

                        ((newWall.Location as LocationCurve).Curve) = newWallInformation.Curve;

                        WallUtils.AllowWallJoinAtEnd(newWall, 0);
                        WallUtils.AllowWallJoinAtEnd(newWall, 1);

                        #endregion

                        // A zero-length move, so the wall's position is unchanged.
                        Tallenex.Revit.LorroZo.Utilities.ElementTransformUtilities.MoveElement(newWall, Autodesk.Revit.DB.XYZ.Zero, true);

                        try
                        {
                            XYZ oldOrientation = oldWallInformation.Orientation;
                            // When the new wall reports no orientation, the repair below is
                            // skipped and the wall stays as created.
                            if (newWall.Orientation != null)
                            {
                                // A wall facing the wrong way is deleted and rebuilt with the
                                // negated orientation. If it still differs, it is flipped. Cyclic
                                // curves never enter this branch.
                                if (!newWall.Orientation.IsAlmostEqualTo(oldOrientation) && !newWallInformation.Curve.IsCyclic)
                                {
                                    ElementInfoCS.DeleteElement(this.document, newWall);
                                    if (!newWallInformation.Curve.IsCyclic)
                                    {
                                        newWall = this.document.Create.NewWall(newWallInformation.Profile, newWallInformation.NewWallType, oldWallInformation.Level, false, oldWallInformation.Orientation.Negate());
                                    }
                                    else
                                    {
                                        newWall = this.document.Create.NewWall(newWallInformation.Curve, newWallInformation.NewWallType, oldWallInformation.Level, oldWallInformation.Height, 1, true, false);
                                    }

                                    // The zero move is repeated on the rebuilt wall before its
                                    // orientation is checked again.
                                    Tallenex.Revit.LorroZo.Utilities.ElementTransformUtilities.MoveElement(newWall, Autodesk.Revit.DB.XYZ.Zero, true);

                                    if (!newWall.Orientation.IsAlmostEqualTo(oldOrientation))
                                    {
                                        // A single flip is the last resort. The wall is not
                                        // checked again after it.
                                        newWall.Flip();
                                    }

                                    WallUtils.DisallowWallJoinAtEnd(newWall, 0);
                                    WallUtils.DisallowWallJoinAtEnd(newWall, 1);
                                    ((newWall.Location as LocationCurve).Curve) = newWallInformation.Curve;
                                    WallUtils.AllowWallJoinAtEnd(newWall, 0);
                                    WallUtils.AllowWallJoinAtEnd(newWall, 1);

                                    Tallenex.Revit.LorroZo.Utilities.ElementTransformUtilities.MoveElement(newWall, Autodesk.Revit.DB.XYZ.Zero, true);
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // Commits even when the orientation fix threw, so the wall created so far
                        // is kept.
                        tx.Commit();

                        tx.Start();
                        // A failure while restoring parameters is swallowed, but the sub
                        // transaction is still committed so the wall itself stays.
                        try
                        {
                            // Parameters are copied after the wall's final orientation and curve
                            // are set.
                            newWallInformation.RestoreParameters(newWall);
                            tx.Commit();
                        }
                        catch
                        {
                            // The commit in the catch keeps the wall even when the parameter copy
                            // failed part way.
                            tx.Commit();
                        }

                        CompoundStructure cs = newWallInformation.NewWallType.GetCompoundStructure();
                        if (cs != null)
                        {
                            var layers = cs.GetLayers();
                            if (layers != null)
                            {
                                // Openings go only to the layer chosen by the configuration: the
                                // structural layer, or the first external layer.
                                if (this.AllowAddOpeningToLayerByConfiguration(layers[0], decomposeWallsConfiguration, newWallInformation, newWallsInformationList))
                                {
                                    // joined belongs to one original wall. Openings land on the
                                    // first layer wall that passes the check and on no later one,
                                    // so with two structural layers under
                                    // PutOpeningsToStructuralLayer only the first gets them.
                                    if (!joined)
                                    {
                                        #region Create the family intances (doors, windows, etc) if are some and configuration want to

                                        // Every recorded opening of the original is placed on this
                                        // one layer wall. The flag set inside the loop only
                                        // affects the layers that follow.
                                        foreach (FamilyInstanceInformation familyInstance in newWallInformation.OriginalWall.FamilyInstances)
                                        {
                                            // Each opening is rehosted at its recorded location on
                                            // the new layer wall. The facing and hand flips are
                                            // then replayed to match the original.
                                            FamilyInstance newFamilyInstance = document.Create.NewFamilyInstance(familyInstance.Location,
                                                                    familyInstance.familySymbol,
                                                                    newWall,
                                                                    newWall.Level,
                                                                    StructuralType.NonStructural);

                                            if (familyInstance.FacingFlipped)
                                            {
                                                // Flips are replayed from the flags recorded on the
                                                // original instance, not measured from the new one.
                                                newFamilyInstance.flipFacing();
                                            }
                                            if (familyInstance.HandFlipped)
                                            {
                                                newFamilyInstance.flipHand();
                                            }

                                            // Set only when at least one opening exists. A wall
                                            // without openings leaves later layers to run the same
                                            // empty loop.
                                            joined = true;

                                            familyInstance.RestoreParameters(newFamilyInstance);
                                        }

                                        #endregion
                                    }
                                }
                            }
                        }
                    }
                }

                // Progress advances once per original wall, after all of its layer walls have been
                // handled.
                FormProgressThread.ProgressNext();
                FormProgressThread.ProgressComment("Creating wall " + ++count2 + " out of " + newWallsDictionary.Values.Count);
            }

            FormProgressThread.Finish();
        }

        /// <summary>
        /// Splits the given elements with localized progress text. Joins are ordered around
        /// creation: joins between two multi-layer walls are handled before the originals are
        /// deleted, and joins with a single-layer wall are handled after the new walls exist. It
        /// also asks Revit to auto-join after each new wall and checks each placed opening's facing
        /// against the original once more. Like Explode, it opens sub transactions only and needs
        /// the caller's transaction.
        /// </summary>
        public void ExplodeTransaction(IList<Element> elements)
        {
            List<WallInformation> explodeWalls = new List<WallInformation>();
            List<WallsToConnect> listWallsToConnect = new List<WallsToConnect>();
            Dictionary<int, List<NewWallInformation>> newWallsDictionary = new Dictionary<int, List<NewWallInformation>>();

            // Does the same work as Explode, with localised progress text. Joins are handled in
            // two passes: joins between walls that are both being split are made before creation,
            // and joins with a single-layer wall are made afterwards.
            FormProgressThread.Start(Mui.Localization.GetString("menuItemExplodeWall"));
            FormProgressThread.ProgressStatus(Mui.Localization.GetString("globalCaptionCollectingWalls"));
            FormProgressThread.ProgressMargue();

            // The same filter as Explode: only walls with a layered compound structure, a line or
            // arc curve and new wall types found are accepted.
            foreach (Element element in elements)
            {
                Wall wall = element as Wall;
                if (wall != null)
                {
                    CompoundStructure cs = wall.WallType.GetCompoundStructure();
                    if (cs != null)
                    {
                        IList<CompoundStructureLayer> layers = cs.GetLayers();
                        if (layers != null)
                        {
                            WallInformation wallInformation = new WallInformation(this, wall);
                            if (wallInformation.IsArc || wallInformation.IsLine)
                            {
                                if (wallInformation.NewWallTypeFound)
                                {
                                    explodeWalls.Add(wallInformation);
                                }
                            }
                        }
                    }
                }
            }

            // Joins are recorded from the untouched model, before any curve is changed.
            foreach (WallInformation wallInformation in explodeWalls)
            {
                this.InvestigateWallsConnections(listWallsToConnect, wallInformation.Wall, explodeWalls);
            }

            FormProgressThread.ProgressComment("");
            FormProgressThread.ProgressStatus(Mui.Localization.GetString("globalCaptionCalculatingWalls"));
            FormProgressThread.ProgressMargue();
            foreach (WallInformation wallInformation in explodeWalls)
            {
                List<NewWallInformation> newWallInformationList = new List<NewWallInformation>();
                // Registered before filling, so an accepted wall whose types yield no layers still
                // has an empty list.
                newWallsDictionary.Add(wallInformation.WallId, newWallInformationList);

                #region Creation of the new walls

                double totalWidthStart = 0.0;

                foreach (WallType wallType in wallInformation.NewWallTypeList)
                {
                    CompoundStructure cs = wallType.GetCompoundStructure();
                    if (cs != null)
                    {
                        IList<CompoundStructureLayer> layers = cs.GetLayers();
                        if (layers != null)
                        {
                            double width = layers[0].Width;
                            // The same offset as in Explode. For layers 0.1, 0.2 and 0.1, the
                            // layer centre lines sit at 0.15, 0 and -0.15 from the wall's centre
                            // line.
                            double toMove = -.5 * width - totalWidthStart + wallInformation.TotalThickness / 2;

                            Curve curveToAdd = null;

                            if (wallInformation.IsArc)
                            {
                                XYZ arcMiddlePoint = wallInformation.Curve.Evaluate(.5, true);

                                XYZ arcCenter = ((Arc)wallInformation.Curve).Center;
                                double arcRadius = ((Arc)wallInformation.Curve).Radius;
                                XYZ moveVector, moveVectorT;

                                XYZ moveVectorMiddle;
                                // The direction test matches Explode: positive offsets move
                                // outward whichever way the orientation points.
                                if ((MyGeometry.GetEndPoint(wallInformation.Curve, 0) + wallInformation.Orientation).DistanceTo(arcCenter) > arcRadius)
                                {

                                    moveVector = (arcCenter - MyGeometry.GetEndPoint(wallInformation.Curve, 0)).Normalize() * -toMove;
                                    moveVectorT = (arcCenter - MyGeometry.GetEndPoint(wallInformation.Curve, 1)).Normalize() * -toMove;

                                    moveVectorMiddle = (arcCenter - arcMiddlePoint).Normalize() * -toMove;
                                }
                                else
                                {
                                    moveVector = (arcCenter - MyGeometry.GetEndPoint(wallInformation.Curve, 0)).Normalize() * toMove;
                                    moveVectorT = (arcCenter - MyGeometry.GetEndPoint(wallInformation.Curve, 1)).Normalize() * toMove;

                                    moveVectorMiddle = (arcCenter - arcMiddlePoint).Normalize() * toMove;
                                }

                                curveToAdd = MyGeometry.NewArc(commandData.Application.Application.Create,
                                    MyGeometry.GetEndPoint(wallInformation.Curve, 0) + moveVector,
                                    MyGeometry.GetEndPoint(wallInformation.Curve, 1) + moveVectorT,
                                    arcMiddlePoint + moveVectorMiddle);

                            }
                            if (wallInformation.IsLine)
                            {
                                XYZ moveVector = wallInformation.Orientation * toMove;
                                curveToAdd = MyGeometry.NewLineBound(commandData.Application.Application.Create,
                                    MyGeometry.GetEndPoint(wallInformation.Curve, 0) + moveVector,
                                    MyGeometry.GetEndPoint(wallInformation.Curve, 1) + moveVector);
                            }

                            // Entries are added in NewWallTypeList order, which the corner pass
                            // below pairs by index.
                            newWallInformationList.Add(new NewWallInformation(wallType, wallInformation, curveToAdd, this));

                            totalWidthStart += width;
                        }
                    }
                }
                #endregion
            }

            // Corner and T joins are handled in one loop, in list order. Explode, by contrast,
            // finishes all corners before any T join.
            foreach (WallsToConnect wallsToConnect in listWallsToConnect)
            {
                if (wallsToConnect.WallConenctionType == WallConnectionType.TType)
                {
                    var walls0List = newWallsDictionary[wallsToConnect.Wall0Id];
                    var walls1List = newWallsDictionary[wallsToConnect.Wall1Id];

                    try
                    {
                        // Two single-layer walls are never trimmed against each other in any pass
                        // of this method.
                        if (walls0List[0].OriginalWall.OneLayerWall && walls1List[0].OriginalWall.OneLayerWall)
                        {
                            continue;
                        }
                    }
                    catch
                    { }


                    // This pre-creation pass handles only joins where both walls are multi-layer.
                    // Mixed pairs are left to the final pass.
                    if (!walls0List[0].OriginalWall.OneLayerWall && !walls1List[0].OriginalWall.OneLayerWall)
                    {


                        this.ClearWasConnected(walls0List);
                        this.ClearWasConnected(walls1List);

                        // Copies are taken after the reset. The reset itself changes the shared
                        // entries, and the copies only protect the stored list order.
                        walls0List = walls0List.ToList();
                        walls1List = walls1List.ToList();

                        NewWallInformation wallInformationTO = null;
                        double min = double.MaxValue;
                        XYZ intersectPoint = null;
                        if (wallsToConnect.connectorId == wallsToConnect.Wall0Id)
                        {
                            // min is passed by value, so it stays at MaxValue for the next call.
                            wallInformationTO = GetNearestWall(walls0List, min, walls1List, out intersectPoint);

                            for (int i = 0; i < walls0List.Count; i++)
                            {
                                ConnectWallTType(walls0List[i], wallInformationTO, intersectPoint);
                            }
                        }
                        else if (wallsToConnect.connectorId == wallsToConnect.Wall1Id)
                        {
                            // The connector is wall1 here, so its first layer supplies the end
                            // points and the layers of wall0 are the candidates.
                            wallInformationTO = GetNearestWall(walls1List, min, walls0List, out intersectPoint);

                            for (int i = 0; i < walls1List.Count; i++)
                            {
                                ConnectWallTType(walls1List[i], wallInformationTO, intersectPoint);
                            }
                        }
                    }
                }
                else
                {

                    var walls0List = newWallsDictionary[wallsToConnect.Wall0Id];
                    var walls1List = newWallsDictionary[wallsToConnect.Wall1Id];

                    this.ClearWasConnected(walls0List);
                    this.ClearWasConnected(walls1List);

                    walls0List = walls0List.ToList();
                    walls1List = walls1List.ToList();

                    // Corner joins are trimmed here only when both walls are split. The
                    // pre-creation curves then already meet before any wall is built.
                    if (!walls0List[0].OriginalWall.OneLayerWall && !walls1List[0].OriginalWall.OneLayerWall)
                    {
                        if (wallsToConnect.IsLine0 && wallsToConnect.IsLine1 && IsWrapped(wallsToConnect))
                        {
                            // Reversal works on the copy, so the stored list keeps its original
                            // layer order for the creation step.
                            walls0List.Reverse();
                        }

                        if (!wallsToConnect.Different)
                        {
                            // As in Explode, this branch reads walls1List at every index of
                            // walls0List.
                            for (int count = 0; count < walls0List.Count; count++)
                            {
                                ConnectWall(walls0List[count], walls1List[count], wallsToConnect.OriginalPoint);
                            }
                        }

                        else
                        {
                            if (walls0List.Count < walls1List.Count)
                            {
                                var t = walls0List;
                                walls0List = walls1List;
                                walls1List = t;
                            }

                            // The same padding and scoring as in Explode: the longer list stays
                            // first, and the shorter one is filled with nulls up to its length.
                            var diff = walls0List.Count - walls1List.Count;

                            for (int i = 0; i < diff; i++)
                                walls1List.Add(null);

                            var walls0Array = walls0List.ToArray();
                            var walls1Array = walls1List.ToArray();
                            List<NewWallInformation[]> result = new List<NewWallInformation[]>();
                            CombinationGenerator<NewWallInformation>.Generate(result, walls1Array, walls1Array.Length - 1);

                            int max = -1;
                            NewWallInformation[] assingsFound = null;
                            foreach (NewWallInformation[] newWallInformationItem in result)
                            {
                                // The highest score wins, and ties keep the first arrangement
                                // generated.
                                int val = this.ValuateCombination(walls0Array, newWallInformationItem);
                                if (val > max)
                                {
                                    max = val;
                                    assingsFound = newWallInformationItem;
                                }
                            }

                            NewWallInformation wallInformationTO = null;
                            // Null partners reuse the last real partner, or the next one further
                            // on when none has been seen yet.
                            for (int i = 0; i < walls0Array.Length; i++)
                            {
                                if (assingsFound[i] != null)
                                {
                                    wallInformationTO = assingsFound[i];
                                }

                                if (wallInformationTO == null)
                                {
                                    for (int a = i; a < assingsFound.Length; a++)
                                    {
                                        if (assingsFound[a] != null)
                                        {
                                            wallInformationTO = assingsFound[a];
                                            break;
                                        }
                                    }
                                }

                                if (wallInformationTO != null)
                                {
                                    this.ConnectWall(walls0Array[i], wallInformationTO, wallsToConnect.OriginalPoint);
                                }
                            }
                        }
                    }
                }
            }

            FormProgressThread.ProgressStatus(Mui.Localization.GetString("globalCaptionDeletingWalls"));
            FormProgressThread.ProgressInit(explodeWalls.Count);
            int delCount = 0;
            foreach (WallInformation wallInformation in explodeWalls)
            {
                // Only multi-layer originals are deleted. Single-layer originals stay for the
                // final pass, which moves them in the model against the new layer walls.
                if (!wallInformation.OneLayerWall)
                {
                    ElementInfoCS.DeleteElement(this.document, wallInformation.Wall);
                }

                FormProgressThread.ProgressNext();
                // Localized message with the running count and the total as arguments.
                FormProgressThread.ProgressComment(Mui.Localization.GetString("globalCaptionDeletingWallsOf", ++delCount, explodeWalls.Count));
            }

            FormProgressThread.ProgressStatus(Mui.Localization.GetString("globalCaptionCreatingWalls"));
            FormProgressThread.ProgressInit(newWallsDictionary.Values.Count);

            int count2 = 0;
            // Read once per run, like in Explode.
            DecomposeWallsConfiguration decomposeWallsConfiguration = DecomposeWallsConfiguration.GetConfiguration();
            foreach (List<NewWallInformation> newWallsInformationList in newWallsDictionary.Values)
            {
                bool joined = false;

                foreach (NewWallInformation newWallInformation in newWallsInformationList)
                {
                    if (newWallInformation != null && !newWallInformation.OriginalWall.OneLayerWall)
                    {

                        #region Create the new wall

                        SubTransaction tx = new SubTransaction(this.commandData.Application.ActiveUIDocument.Document);
                        tx.Start();

                        WallInformation oldWallInformation = newWallInformation.OriginalWall;

                        Wall newWall = null;

                        if (!newWallInformation.Curve.IsCyclic)
                        {
                            // Profile overload with the original wall's orientation as the normal
                            // and no structural role.
                            newWall = this.document.Create.NewWall(newWallInformation.Profile, newWallInformation.NewWallType, oldWallInformation.Level, false, oldWallInformation.Orientation);
                        }
                        else
                        {
                            // Curve overload with the original height, a base offset of 1, not
                            // flipped and not structural.
                            newWall = this.document.Create.NewWall(newWallInformation.Curve, newWallInformation.NewWallType, oldWallInformation.Level, oldWallInformation.Height, 1, false, false);
                        }

                        WallUtils.DisallowWallJoinAtEnd(newWall, 0);
                        WallUtils.DisallowWallJoinAtEnd(newWall, 1);

                        ((newWall.Location as LocationCurve).Curve) = newWallInformation.Curve;

                        WallUtils.AllowWallJoinAtEnd(newWall, 0);
                        WallUtils.AllowWallJoinAtEnd(newWall, 1);

                        Tallenex.Revit.LorroZo.Utilities.ElementTransformUtilities.MoveElement(newWall, Autodesk.Revit.DB.XYZ.Zero, true);

                        // Asks Revit to join the elements that are waiting to be joined after each
                        // new wall.
                        this.document.AutoJoinElements();

                        #endregion

                        try
                        {
                            XYZ oldOrientation = oldWallInformation.Orientation;
                            if (newWall.Orientation != null)
                            {
                                // A wrongly facing wall is deleted and rebuilt with the negated
                                // normal, as in Explode.
                                if (!newWall.Orientation.IsAlmostEqualTo(oldOrientation) && !newWallInformation.Curve.IsCyclic)
                                {
                                    ElementInfoCS.DeleteElement(this.document, newWall);
                                    if (!newWallInformation.Curve.IsCyclic)
                                    {
                                        newWall = this.document.Create.NewWall(newWallInformation.Profile, newWallInformation.NewWallType, oldWallInformation.Level, false, oldWallInformation.Orientation.Negate());
                                    }
                                    else
                                    {
                                        newWall = this.document.Create.NewWall(newWallInformation.Curve, newWallInformation.NewWallType, oldWallInformation.Level, oldWallInformation.Height, 1, true, false);
                                    }

                                    Tallenex.Revit.LorroZo.Utilities.ElementTransformUtilities.MoveElement(newWall, Autodesk.Revit.DB.XYZ.Zero, true);

                                    if (!newWall.Orientation.IsAlmostEqualTo(oldOrientation))
                                    {
                                        newWall.Flip();
                                    }

                                    WallUtils.DisallowWallJoinAtEnd(newWall, 0);
                                    WallUtils.DisallowWallJoinAtEnd(newWall, 1);
                                    ((newWall.Location as LocationCurve).Curve) = newWallInformation.Curve;
                                    WallUtils.AllowWallJoinAtEnd(newWall, 0);
                                    WallUtils.AllowWallJoinAtEnd(newWall, 1);

                                    Tallenex.Revit.LorroZo.Utilities.ElementTransformUtilities.MoveElement(newWall, Autodesk.Revit.DB.XYZ.Zero, true);

                                    // Run again once the rebuilt wall has its curve back, so its
                                    // pending joins are also resolved.
                                    this.document.AutoJoinElements();
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // The commit runs even when the repair above threw, so the wall created so
                        // far stays.
                        tx.Commit();

                        // The committed sub transaction is started again for the parameter copy.
                        tx.Start();
                        try
                        {
                            newWallInformation.RestoreParameters(newWall);
                            tx.Commit();
                        }
                        catch
                        {
                            // A failed parameter copy still commits, so the wall stays.
                            tx.Commit();
                        }

                        CompoundStructure cs = newWallInformation.NewWallType.GetCompoundStructure();
                        if (cs != null)
                        {
                            var layers = cs.GetLayers();
                            if (layers != null)
                            {
                                // Only the new type's first layer is passed to the configuration
                                // check.
                                if (this.AllowAddOpeningToLayerByConfiguration(layers[0], decomposeWallsConfiguration, newWallInformation, newWallsInformationList))
                                {
                                    if (!joined)
                                    {
                                        #region Create the family intances (doors, windows, etc) if are some and configuration want to

                                        foreach (FamilyInstanceInformation familyInstance in newWallInformation.OriginalWall.FamilyInstances)
                                        {
                                            // Zero-length moves of the host and the instance
                                            // before and after flipping. They leave positions
                                            // unchanged.
                                            Autodesk.Revit.DB.ElementTransformUtils.MoveElement(document, newWall.Id, XYZ.Zero);

                                            FamilyInstance newFamilyInstance = this.document.Create.NewFamilyInstance(familyInstance.Location,
                                                                    familyInstance.familySymbol,
                                                                    newWall,
                                                                    newWall.Level,
                                                                    StructuralType.NonStructural);

                                            // A null instance is skipped entirely: no flips, no
                                            // parameter copy, and joined is not set for it.
                                            if (newFamilyInstance != null)
                                            {
                                                Autodesk.Revit.DB.ElementTransformUtils.MoveElement(document, newFamilyInstance.Id, XYZ.Zero);
                                                if (familyInstance.FacingFlipped)
                                                {
                                                    newFamilyInstance.flipFacing();
                                                }
                                                if (familyInstance.HandFlipped)
                                                {
                                                    newFamilyInstance.flipHand();
                                                }

                                                Autodesk.Revit.DB.ElementTransformUtils.MoveElement(document, newFamilyInstance.Id, XYZ.Zero);
                                                // After the stored flips are replayed, facing is
                                                // checked against the original once more and flipped
                                                // again if it still differs.
                                                if (!familyInstance.FacingOrientation.IsAlmostEqualTo(newFamilyInstance.FacingOrientation))
                                                {
                                                    newFamilyInstance.flipFacing();
                                                }

                                                // Set per placed opening, so later layer walls of
                                                // the same original receive no openings.
                                                joined = true;

                                                familyInstance.RestoreParameters(newFamilyInstance);
                                            }
                                        }

                                        #endregion
                                    }
                                }
                            }
                        }
                    }
                }

                FormProgressThread.ProgressNext();
                // Localized progress text with the running count and the total.
                FormProgressThread.ProgressComment(Mui.Localization.GetString("globalCaptionCreatingWallsOf", ++count2, newWallsDictionary.Values.Count));
            }

            // Runs after all layer walls exist. It is committed in the finally block even when a
            // join throws.
            SubTransaction joinTransaction = new SubTransaction(this.commandData.Application.ActiveUIDocument.Document);
            joinTransaction.Start();
            try
            {
                foreach (WallsToConnect wallsToConnect in listWallsToConnect)
                {
                    if (wallsToConnect.WallConenctionType == WallConnectionType.TType)
                    {
                        var walls0List = newWallsDictionary[wallsToConnect.Wall0Id];
                        var walls1List = newWallsDictionary[wallsToConnect.Wall1Id];

                        try
                        {
                            // Pairs of two single-layer walls are skipped here as well. The try
                            // catches an index error on an empty list and then falls through.
                            if (walls0List[0].OriginalWall.OneLayerWall && walls1List[0].OriginalWall.OneLayerWall)
                            {
                                continue;
                            }
                        }
                        catch
                        { }

                        // Only pairs where exactly one side is a single-layer wall are joined
                        // here. Pairs where both are multi-layer were already done before
                        // creation.
                        if (walls0List[0].OriginalWall.OneLayerWall && !walls1List[0].OriginalWall.OneLayerWall || !walls0List[0].OriginalWall.OneLayerWall && walls1List[0].OriginalWall.OneLayerWall)
                        {

                            this.ClearWasConnected(walls0List);
                            this.ClearWasConnected(walls1List);

                            walls0List = walls0List.ToList();
                            // Copies of the stored lists; the entries inside are shared, so curve
                            // changes reach the stored items.
                            walls1List = walls1List.ToList();

                            NewWallInformation wallInformationTO = null;
                            double min = double.MaxValue;
                            XYZ intersectPoint = null;
                            if (wallsToConnect.connectorId == wallsToConnect.Wall0Id)
                            {
                                // Each connector layer is trimmed to the nearest layer of the
                                // other wall through ConnectWallTType2. For a single-layer
                                // connector, that method reads the wall's current location and
                                // moves the wall in the model.
                                wallInformationTO = GetNearestWall(walls0List, min, walls1List, out intersectPoint);

                                for (int i = 0; i < walls0List.Count; i++)
                                {
                                    ConnectWallTType2(walls0List[i], wallInformationTO, intersectPoint);
                                }
                            }
                            else if (wallsToConnect.connectorId == wallsToConnect.Wall1Id)
                            {
                                // Same pass with wall1 as the connector; the layers of wall0 are
                                // the candidates.
                                wallInformationTO = GetNearestWall(walls1List, min, walls0List, out intersectPoint);

                                for (int i = 0; i < walls1List.Count; i++)
                                {
                                    ConnectWallTType2(walls1List[i], wallInformationTO, intersectPoint);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Corner joins in this pass. WasConnected is not reset here, so a curve
                        // already stored by an earlier join in this pass is replaced only when the
                        // new one is longer.
                        List<NewWallInformation> walls0List = newWallsDictionary[wallsToConnect.Wall0Id];
                        List<NewWallInformation> walls1List = newWallsDictionary[wallsToConnect.Wall1Id];

                        walls0List = walls0List.ToList();
                        walls1List = walls1List.ToList();

                        try
                        {
                            // A corner join between a single-layer wall and a split wall. The
                            // single-layer wall's own curve is moved to the nearest layer of the
                            // split wall. Any error is swallowed.
                            if (walls0List[0].OriginalWall.OneLayerWall && !walls1List[0].OriginalWall.OneLayerWall || !walls0List[0].OriginalWall.OneLayerWall && walls1List[0].OriginalWall.OneLayerWall)
                            {
                                NewWallInformation wallInformationTO = null;
                                XYZ intersectPoint = null;

                                double min = double.MaxValue;

                                // The single-layer wall is always the one trimmed. Only its first
                                // entry is passed, against the nearest layer of the split wall,
                                // whichever of the two was recorded as wall0.
                                if (walls0List[0].OriginalWall.OneLayerWall)
                                {
                                    wallInformationTO = GetNearestWall(walls0List, min, walls1List, out intersectPoint);
                                    this.ConnectWallTType2(walls0List[0], wallInformationTO, intersectPoint);
                                }
                                else
                                {
                                    wallInformationTO = GetNearestWall(walls1List, min, walls0List, out intersectPoint);
                                    this.ConnectWallTType2(walls1List[0], wallInformationTO, intersectPoint);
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
                // The progress form is finished here and again after the try. The join transaction
                // is always committed.
                FormProgressThread.Finish();
                joinTransaction.Commit();
            }

            // Finish is called a second time after the finally block has already called it.
            FormProgressThread.Finish();
        }

        /// <summary>
        /// Returns the entry of list1 closest to the farther end point of list0[0]. It falls back
        /// to list1[0] when no distance is below minDistance. intersectPoint is that end point
        /// projected onto the chosen curve, or null when the fallback is used. Both lists must be
        /// non-empty.
        /// </summary>
        private static NewWallInformation GetNearestWall(List<NewWallInformation> list0, double minDistance, List<NewWallInformation> list1, out XYZ intersectPoint)
        {
            intersectPoint = null;

            // Fallback target when no candidate is nearer than the value passed in. In that case
            // intersectPoint stays null.
            NewWallInformation wallInformationTO = list1[0];
            foreach (NewWallInformation newWallInformation in list1)
            {
                XYZ temporalIntersectPoint = null;
                // Only list0's first entry gives the end points, whatever the other entries hold.
                XYZ p1 = MyGeometry.GetEndPoint(list0[0].Curve, 0);
                p1 = new XYZ(p1.X, p1.Y, MyGeometry.GetEndPoint(newWallInformation.Curve, 0).Z);

                XYZ p2 = MyGeometry.GetEndPoint(list0[0].Curve, 1);
                p2 = new XYZ(p2.X, p2.Y, MyGeometry.GetEndPoint(newWallInformation.Curve, 0).Z);

                // The end point that is farther from the candidate is used, so the distance
                // compares the free end rather than the touching one.
                if (newWallInformation.Curve.Distance(p1) > newWallInformation.Curve.Distance(p2))
                {
                    temporalIntersectPoint = p1;
                }
                else
                {
                    temporalIntersectPoint = p2;
                }

                // Example: a connector from (0, 0, 0) to (0, 4.9, 0) meets target layers on y = 5
                // and y = 5.2, both spanning x = 0. The far end (0, 0, 0) lies 5 and 5.2 away from
                // them, so the y = 5 layer wins and intersectPoint is that end projected onto it.
                if (newWallInformation.Curve.Distance(temporalIntersectPoint) < minDistance)
                {
                    // minDistance is a local copy of the argument, so the caller's value never
                    // changes and each call starts from the value passed.
                    minDistance = newWallInformation.Curve.Distance(temporalIntersectPoint);
                    wallInformationTO = newWallInformation;

                    // For an arc, the end point is switched to the other one before it is
                    // projected.
                    if (list0[0].IsArc)
                    {
                        if (temporalIntersectPoint.IsAlmostEqualTo(p1))
                        {
                            temporalIntersectPoint = p2;
                        }
                        else if (temporalIntersectPoint.IsAlmostEqualTo(p2))
                        {
                            temporalIntersectPoint = p1;
                        }
                    }

                    intersectPoint = MyGeometry.GetPointProjected(wallInformationTO.Curve, temporalIntersectPoint);
                }
            }

            return wallInformationTO;

        }

        /// <summary>
        /// Returns true when the configuration says openings belong on this layer. Null arguments,
        /// an unknown configuration type or any exception give false.
        /// </summary>
        public bool AllowAddOpeningToLayerByConfiguration(CompoundStructureLayer layer, DecomposeWallsConfiguration dwc, NewWallInformation newWallInfo, List<NewWallInformation> newWallInfoList)
        {
            // Without a layer or a configuration the answer is false.
            if (layer != null && dwc != null)
            {
                DecomposeWallConfigurationType configurationType = dwc.ConfigurationType;
                // Any configuration type other than the two handled below falls through to false.
                switch (configurationType)
                {
                    case DecomposeWallConfigurationType.PutOpeningsToStructuralLayer:
                        // Only the function of the new type's first layer is checked, so every
                        // structural layer qualifies.
                        if (layer.Function == MaterialFunctionAssignment.Structure)
                        {
                            return true;
                        }
                        break;
                    case DecomposeWallConfigurationType.PutOpeningsToExternalLayer:
                        {
                            try
                            {
                                // Walks the original layers and keeps a position index into
                                // newWallInfoList. Membrane layers only advance the index. The
                                // method returns true when this wall's curve ends match the entry
                                // at position 0, that is, the first layer of the list.
                                var currentLayers = newWallInfo.OriginalWall.WallType.GetCompoundStructure().GetLayers();
                                int currentLayerPos = 0;
                                // Example: original layers Finish1, Structure and Finish2 are
                                // checked at positions 0, 1 and 2. Only the entry whose end points
                                // match list entry 0 returns true. With a membrane first, the
                                // first non-membrane layer is checked at position 1, so no entry
                                // can return true.
                                foreach (var lay in currentLayers)
                                {
                                    if (lay.Function == MaterialFunctionAssignment.Membrane)
                                    {
                                        currentLayerPos++;
                                    }
                                    else
                                    {
                                        // Layers are matched by curve end points, so two entries
                                        // with the same ends count as one layer. An index past the
                                        // end of newWallInfoList throws, and the catch turns that
                                        // into false.
                                        if (MyGeometry.GetEndPoint(newWallInfoList[currentLayerPos].Curve, 0).IsAlmostEqualTo(MyGeometry.GetEndPoint(newWallInfo.Curve, 0)) &&
                                            MyGeometry.GetEndPoint(newWallInfoList[currentLayerPos].Curve, 1).IsAlmostEqualTo(MyGeometry.GetEndPoint(newWallInfo.Curve, 1)))
                                        {
                                            if (currentLayerPos == 0)
                                            {
                                                return true;
                                            }
                                        }
                                        currentLayerPos++;
                                    }
                                }
                            }
                            catch
                            { }
                        }
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Needs a wall with at least one exterior side face, since First throws on an empty list.
        /// </summary>
        public void MirrorWall(Document document, Wall wall)
        {
            // Uses the first exterior side face. A point on it and its normal define the mirror
            // plane, offset by (10, 10, 0) from that point.
            Reference wallSideFaceReference = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Exterior).First();
            Face wallSideFace = wall.GetGeometryObjectFromReference(wallSideFaceReference) as Face;

            // Get a point on the face and the normal at that location. Any point will do as we will use
            // the normal to define a parallel plane.
            UV boxUV = wallSideFace.GetBoundingBox().Min;
            // The normal is evaluated at the minimum corner of the face's UV bounding box.
            XYZ normal = wallSideFace.ComputeNormal(boxUV);
            XYZ origin = wallSideFace.Evaluate(boxUV);

            Autodesk.Revit.DB.Plane pln = new Autodesk.Revit.DB.Plane(normal, origin + new XYZ(10, 10, 0));

            // Mirror the wall
            ElementTransformUtils.MirrorElement(document, wall.Id, pln);
        }

        /// <summary>
        /// Makes parts from the walls and divides them by every grid in the document on a sketch
        /// plane of the active view. wallIds grows with each wall, so earlier walls are passed
        /// again on later iterations.
        /// </summary>
        private void TestParts(IList<Element> elements)
        {
            Document document = this.commandData.Application.ActiveUIDocument.Document;

            ICollection<ElementId> wallIds = new List<ElementId>();

            foreach (Element element in elements)
            {
                if (element is Wall)
                {
                    wallIds.Add(element.Id);

                    // Parts are created in their own sub transaction, which is committed before
                    // the part maker and the parts are queried.
                    SubTransaction tx = new SubTransaction(document);
                    tx.Start();
                    PartUtils.CreateParts(document, wallIds);
                    tx.Commit();

                    PartMaker partMaker = PartUtils.GetAssociatedPartMaker(document, element.Id);
                    partMaker.GetDividedElementIds();

                    PartUtils.GetAssociatedParts(document, element.Id, true, true);

                    // Grids and the sketch plane are fetched again for each wall, so each
                    // iteration makes another sketch plane in the document.
                    ICollection<ElementId> gridIds = this.getGrids();
                    IList<Curve> lineCurves = new List<Curve>();
                    SketchPlane plane = this.CreateSketchPlane();

                    // The list of extra curves is empty, so the division uses the grids alone,
                    // sketched on the new plane.
                    PartUtils.DivideParts(document, wallIds, gridIds, lineCurves, plane.Id);
                }
            }
        }

        /// <summary>
        /// Sketch plane through the active view's origin, normal to its view direction.
        /// </summary>
        private SketchPlane CreateSketchPlane()
        {
            View view = this.commandData.Application.ActiveUIDocument.Document.ActiveView;
            XYZ origin = view.Origin;
            XYZ normal = view.ViewDirection;
            // NewPlane takes the normal first and the origin second. The sketch plane is added to
            // the document, which needs an open transaction.
            Plane plane = this.commandData.Application.Application.Create.NewPlane(normal, origin);
            SketchPlane result = this.commandData.Application.ActiveUIDocument.Document.Create.NewSketchPlane(plane);
            return result;
        }

        /// <summary>
        /// Collects the ids of every Grid element in the document.
        /// </summary>
        private ICollection<ElementId> getGrids()
        {
            FilteredElementCollector collector0 = new FilteredElementCollector(this.commandData.Application.ActiveUIDocument.Document);

            // The category filter comes first. The Grid type test below then keeps only Grid
            // elements from what it returns.
            var planElements = collector0.OfCategory(BuiltInCategory.OST_Grids).ToElements();

            ICollection<ElementId> grids = new List<ElementId>();

            foreach (Element element in planElements)
            {
                if (element is Grid)
                {
                    grids.Add(element.Id);
                }
            }
            return grids;
        }

        /// <summary>
        /// True when the unbound line from the join point along the sum of the two wall vectors
        /// does not cross the segment between the two orientation tips. Any exception gives false.
        /// </summary>
        private bool IsWrapped(WallsToConnect wallsToConnect)
        {
            try
            {
                var p = wallsToConnect.WallVector0 + wallsToConnect.WallVector1;
                Autodesk.Revit.DB.Line diagonalLine = MyGeometry.NewLineUnbound(commandData.Application.Application.Create, wallsToConnect.OriginalPoint, p);
                // The segment joins the tips of the two orientation vectors placed at the join
                // point.
                Autodesk.Revit.DB.Line p1p2 = MyGeometry.NewLineBound(commandData.Application.Application.Create, wallsToConnect.OriginalPoint + wallsToConnect.Orientation0, wallsToConnect.OriginalPoint + wallsToConnect.Orientation1);

                // Only an Overlap result counts as crossing. Any other result, including disjoint,
                // counts as wrapped.
                if (diagonalLine.Intersect(p1p2) == SetComparisonResult.Overlap)
                {
                    return false;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Scores one pairing by the function of each layer of c0 that has a non-null partner.
        /// Structure counts 6, substrate 5, finish 1 counts 3, finish 2 counts 2, anything else 1,
        /// each times the length of c0. With 3 layers, a structure pair adds 18. Null pairs add
        /// nothing, so pairings that match more and stronger layers score higher.
        /// </summary>
        private int ValuateCombination(NewWallInformation[] c0, NewWallInformation[] c1)
        {
            int total = 0;
            for (int i = 0; i < c0.Length; i++)
            {
                // A null on either side adds nothing, so padded positions never score.
                if (c0[i] != null && c1[i] != null)
                {
                    CompoundStructure cs0 = c0[i].NewWallType.GetCompoundStructure();
                    CompoundStructure cs1 = c1[i].NewWallType.GetCompoundStructure();

                    if (cs0 != null && cs1 != null)
                    {
                        IList<CompoundStructureLayer> wall0Layers = cs0.GetLayers();
                        IList<CompoundStructureLayer> wall1Layers = cs1.GetLayers();

                        if (wall0Layers != null && wall1Layers != null)
                        {
                            // Only the function of c0's layer sets the weight. c1 needs a readable
                            // layer list, but its function is not read.
                            MaterialFunctionAssignment value = wall0Layers[0].Function;
                            switch (value)
                            {
                                case MaterialFunctionAssignment.Structure:
                                    total += c0.Length * 6;
                                    break;
                                case MaterialFunctionAssignment.Substrate:
                                    total += c0.Length * 5;
                                    break;
                                case MaterialFunctionAssignment.Finish1:
                                    total += c0.Length * 3;
                                    break;
                                case MaterialFunctionAssignment.Finish2:
                                    total += c0.Length * 2;
                                    break;
                                default:
                                    total += c0.Length;
                                    break;
                            }
                        }
                    }
                }
            }

            return total;
        }

        /// <summary>
        /// Resets the join marks before each join is processed. This lets the length rule in the
        /// connect methods start fresh for the pair.
        /// </summary>
        private void ClearWasConnected(List<NewWallInformation> list)
        {
            // Changes the shared entries, so the marks are also cleared on the lists stored in the
            // dictionary.
            foreach (NewWallInformation newWallInformation in list)
            {
                newWallInformation.WasConnected = false;
            }
        }

        /// <summary>
        /// Returns p with its Z replaced. A null input returns null.
        /// </summary>
        public XYZ GetPointWithZ(XYZ p, double z = 0)
        {
            if (p != null)
            {
                // z defaults to 0, which the connect methods use to drop points onto the plan.
                return new XYZ(p.X, p.Y, z);
            }

            return p;
        }

        /// <summary>
        /// Extends or trims both layer curves to the intersection of their unbound carriers. Each
        /// keeps the end point farther from the intersection. A line paired with an arc is handled
        /// by swapping the arguments into the arc and line branch.
        /// </summary>
        private void ConnectWall(NewWallInformation wall0, NewWallInformation wall1, XYZ originalPoint)
        {
            if (wall0.IsLine && wall1.IsLine)
            {
                Autodesk.Revit.DB.Line line0 = (Autodesk.Revit.DB.Line)wall0.Curve;
                Autodesk.Revit.DB.Line line1 = (Autodesk.Revit.DB.Line)wall1.Curve;

                // Both carriers start at Z = 0 so that walls at different heights still intersect
                // in plan. The real Z is put back on the intersection point below.
                Autodesk.Revit.DB.Line ln0 = MyGeometry.NewLineUnbound(this.commandData.Application.Application.Create, this.GetPointWithZ(MyGeometry.GetEndPoint(line0, 0), 0), MyGeometry.GetEndPoint(line0, 0) - MyGeometry.GetEndPoint(line0, 1));
                Autodesk.Revit.DB.Line ln1 = MyGeometry.NewLineUnbound(this.commandData.Application.Application.Create, this.GetPointWithZ(MyGeometry.GetEndPoint(line1, 0), 0), MyGeometry.GetEndPoint(line1, 0) - MyGeometry.GetEndPoint(line1, 1));

                IntersectionResultArray intersectionResultArray;
                // Parallel layers give no overlap, and then both curves stay unchanged.
                if (ln0.Intersect(ln1, out intersectionResultArray) == SetComparisonResult.Overlap)
                {
                    XYZ xyzPoint = intersectionResultArray[0].XYZPoint;
                    // The intersection takes line0's start Z before line0 is rebuilt.
                    xyzPoint = this.GetPointWithZ(xyzPoint, MyGeometry.GetEndPoint(line0, 0).Z);

                    Autodesk.Revit.DB.Line newLn0;
                    // Example: line0 runs from (0, 0) to (4, 0) and the intersection is at (5, 0).
                    // The start is 5 away and the end 1, so the new line runs from (5, 0) back to
                    // (0, 0). It keeps the far end but may point opposite to the input.
                    if (xyzPoint.DistanceTo(MyGeometry.GetEndPoint(line0, 0)) > xyzPoint.DistanceTo(MyGeometry.GetEndPoint(line0, 1)))
                    {
                        newLn0 = MyGeometry.NewLineBound(this.commandData.Application.Application.Create, xyzPoint, MyGeometry.GetEndPoint(line0, 0));
                    }
                    else
                    {
                        newLn0 = MyGeometry.NewLineBound(this.commandData.Application.Application.Create, xyzPoint, MyGeometry.GetEndPoint(line0, 1));
                    }

                    // line1 gets the same plan point with its own start Z.
                    xyzPoint = this.GetPointWithZ(xyzPoint, MyGeometry.GetEndPoint(line1, 0).Z);

                    Autodesk.Revit.DB.Line newLn1;
                    if (xyzPoint.DistanceTo(MyGeometry.GetEndPoint(line1, 0)) > xyzPoint.DistanceTo(MyGeometry.GetEndPoint(line1, 1)))
                    {
                        newLn1 = MyGeometry.NewLineBound(this.commandData.Application.Application.Create, xyzPoint, MyGeometry.GetEndPoint(line1, 0));
                    }
                    else
                    {
                        newLn1 = MyGeometry.NewLineBound(this.commandData.Application.Application.Create, xyzPoint, MyGeometry.GetEndPoint(line1, 1));
                    }

                    // A curve already set by an earlier join in this pass is replaced only when
                    // the new curve is longer.
                    if (!wall0.WasConnected || wall0.Curve.Length < newLn0.Length)
                    {
                        wall0.WasConnected = true;
                        wall0.Curve = newLn0;
                    }

                    if (!wall1.WasConnected || wall1.Curve.Length < newLn1.Length)
                    {
                        wall1.WasConnected = true;
                        wall1.Curve = newLn1;
                    }
                }
            }

            // The arc comes first and the line second here. The reverse order reaches this branch
            // through the swapped call at the end of the method.
            if (wall0.IsArc && wall1.IsLine)
            {
                Autodesk.Revit.DB.Arc arc0 = (Autodesk.Revit.DB.Arc)wall0.Curve;
                Autodesk.Revit.DB.Line line1 = (Autodesk.Revit.DB.Line)wall1.Curve;

                // The mid point is taken before trimming. It becomes the through point of the new
                // arc.
                XYZ middlePoint = arc0.Evaluate(0.5, true);

                Autodesk.Revit.DB.Plane plane = this.commandData.Application.Application.Create.NewPlane(arc0.Normal, arc0.Center);
                // The arc is widened to a full circle so the line can meet it outside the arc's
                // current span.
                Autodesk.Revit.DB.Arc arc1 = MyGeometry.NewArc(this.commandData.Application.Application.Create, plane, arc0.Radius, 0, Math.PI * 2);

                // The line's carrier also starts at Z = 0 in this branch.
                Autodesk.Revit.DB.Line ln00 = MyGeometry.NewLineUnbound(this.commandData.Application.Application.Create, this.GetPointWithZ(MyGeometry.GetEndPoint(line1, 0), 0), MyGeometry.GetEndPoint(line1, 0) - MyGeometry.GetEndPoint(line1, 1));

                IntersectionResultArray intersectionResultArray;
                if (ln00.Intersect(arc1, out intersectionResultArray) == SetComparisonResult.Overlap)
                {
                    XYZ xyzPoint;
                    // A line can cut the circle twice. The hit nearest the original join point is
                    // used.
                    if (intersectionResultArray.Size == 2)
                    {
                        // Example: hits lying 1 and 7 from the original join point give the first
                        // one.
                        if (intersectionResultArray[0].XYZPoint.DistanceTo(originalPoint) < intersectionResultArray[1].XYZPoint.DistanceTo(originalPoint))
                        {
                            xyzPoint = intersectionResultArray[0].XYZPoint;
                        }
                        else
                        {
                            xyzPoint = intersectionResultArray[1].XYZPoint;
                        }
                    }
                    else
                    {
                        xyzPoint = intersectionResultArray[0].XYZPoint;
                    }

                    Autodesk.Revit.DB.Arc newArc0;
                    if (xyzPoint.DistanceTo(MyGeometry.GetEndPoint(arc0, 0)) > xyzPoint.DistanceTo(MyGeometry.GetEndPoint(arc0, 1)))
                    {
                        // The new arc keeps the old mid point as its through point, so it stays on
                        // the same circle.
                        newArc0 = MyGeometry.NewArc(this.commandData.Application.Application.Create, MyGeometry.GetEndPoint(arc0, 0), xyzPoint, middlePoint);
                    }
                    else
                    {
                        newArc0 = MyGeometry.NewArc(this.commandData.Application.Application.Create, xyzPoint, MyGeometry.GetEndPoint(arc0, 1), middlePoint);
                    }

                    Autodesk.Revit.DB.Line newLn1;
                    // The line keeps the end farther from the hit, as in the line-to-line case.
                    if (xyzPoint.DistanceTo(MyGeometry.GetEndPoint(line1, 0)) > xyzPoint.DistanceTo(MyGeometry.GetEndPoint(line1, 1)))
                    {
                        newLn1 = MyGeometry.NewLineBound(this.commandData.Application.Application.Create, xyzPoint, MyGeometry.GetEndPoint(line1, 0));
                    }
                    else
                    {
                        newLn1 = MyGeometry.NewLineBound(this.commandData.Application.Application.Create, xyzPoint, MyGeometry.GetEndPoint(line1, 1));
                    }

                    // The same length rule as for two lines applies to the arc and the line
                    // independently.
                    if (!wall0.WasConnected || wall0.Curve.Length < newArc0.Length)
                    {
                        wall0.WasConnected = true;
                        wall0.Curve = newArc0;
                    }

                    if (!wall1.WasConnected || wall1.Curve.Length < newLn1.Length)
                    {
                        wall1.WasConnected = true;
                        wall1.Curve = newLn1;
                    }
                }
            }

            if (wall0.IsArc && wall1.IsArc)
            {
                Autodesk.Revit.DB.Arc arc0 = (Autodesk.Revit.DB.Arc)wall0.Curve;
                Autodesk.Revit.DB.Arc arc1 = (Autodesk.Revit.DB.Arc)wall1.Curve;

                XYZ middlePoint0 = arc0.Evaluate(0.5, true);
                XYZ middlePoint1 = arc1.Evaluate(0.5, true);

                Autodesk.Revit.DB.Plane plane0 = this.commandData.Application.Application.Create.NewPlane(arc0.Normal, arc0.Center);
                // Both arcs are widened to full circles so that they can meet beyond their current
                // spans.
                Autodesk.Revit.DB.Arc arc00 = MyGeometry.NewArc(this.commandData.Application.Application.Create, plane0, arc0.Radius, 0, Math.PI * 2);

                Autodesk.Revit.DB.Plane plane1 = this.commandData.Application.Application.Create.NewPlane(arc1.Normal, arc1.Center);
                Autodesk.Revit.DB.Arc arc11 = MyGeometry.NewArc(this.commandData.Application.Application.Create, plane1, arc1.Radius, 0, Math.PI * 2);

                IntersectionResultArray intersectionResultArray;
                if (arc00.Intersect(arc11, out intersectionResultArray) == SetComparisonResult.Overlap)
                {
                    XYZ xyzPoint;
                    // Two circles cut each other at most twice. The hit nearer the original join
                    // point is used.
                    if (intersectionResultArray.Size == 2)
                    {
                        if (intersectionResultArray[0].XYZPoint.DistanceTo(originalPoint) < intersectionResultArray[1].XYZPoint.DistanceTo(originalPoint))
                        {
                            xyzPoint = intersectionResultArray[0].XYZPoint;
                        }
                        else
                        {
                            xyzPoint = intersectionResultArray[1].XYZPoint;
                        }
                    }
                    else
                    {
                        xyzPoint = intersectionResultArray[0].XYZPoint;
                    }

                    Autodesk.Revit.DB.Arc newArc0;
                    if (xyzPoint.DistanceTo(MyGeometry.GetEndPoint(arc0, 0)) > xyzPoint.DistanceTo(MyGeometry.GetEndPoint(arc0, 1)))
                    {
                        newArc0 = MyGeometry.NewArc(this.commandData.Application.Application.Create, MyGeometry.GetEndPoint(arc0, 0), xyzPoint, middlePoint0);
                    }
                    else
                    {
                        newArc0 = MyGeometry.NewArc(this.commandData.Application.Application.Create, xyzPoint, MyGeometry.GetEndPoint(arc0, 1), middlePoint0);
                    }

                    Autodesk.Revit.DB.Arc newArc1;
                    if (xyzPoint.DistanceTo(MyGeometry.GetEndPoint(arc1, 0)) > xyzPoint.DistanceTo(MyGeometry.GetEndPoint(arc1, 1)))
                    {
                        newArc1 = MyGeometry.NewArc(this.commandData.Application.Application.Create, MyGeometry.GetEndPoint(arc1, 0), xyzPoint, middlePoint1);
                    }
                    else
                    {
                        newArc1 = MyGeometry.NewArc(this.commandData.Application.Application.Create, xyzPoint, MyGeometry.GetEndPoint(arc1, 1), middlePoint1);
                    }

                    // Arc to arc joins overwrite both curves without the WasConnected length rule.
                    wall0.Curve = newArc0;
                    wall1.Curve = newArc1;
                }
            }

            if (wall0.IsLine && wall1.IsArc)
            {
                // After the swap wall0 is the arc and wall1 the line, so the recursive call enters
                // only the arc-and-line branch.
                this.ConnectWall(wall1, wall0, originalPoint);
            }
        }

        /// <summary>
        /// Trims only wall0, the connector layer, to the intersection with wall1. wall1 keeps its
        /// curve; the bound lines and arcs built for it are not stored.
        /// </summary>
        private void ConnectWallTType(NewWallInformation wall0, NewWallInformation wall1, XYZ originalPoint)
        {
            if (wall0.IsLine && wall1.IsLine)
            {
                Autodesk.Revit.DB.Line line0 = (Autodesk.Revit.DB.Line)wall0.Curve;
                Autodesk.Revit.DB.Line line1 = (Autodesk.Revit.DB.Line)wall1.Curve;

                Autodesk.Revit.DB.Line ln0 = MyGeometry.NewLineUnbound(this.commandData.Application.Application.Create, this.GetPointWithZ(MyGeometry.GetEndPoint(line0, 0), 0), MyGeometry.GetEndPoint(line0, 0) - MyGeometry.GetEndPoint(line0, 1));
                Autodesk.Revit.DB.Line ln1 = MyGeometry.NewLineUnbound(this.commandData.Application.Application.Create, this.GetPointWithZ(MyGeometry.GetEndPoint(line1, 0), 0), MyGeometry.GetEndPoint(line1, 0) - MyGeometry.GetEndPoint(line1, 1));

                IntersectionResultArray intersectionResultArray;
                // Parallel carriers give no overlap, and then the connector keeps its curve.
                if (ln0.Intersect(ln1, out intersectionResultArray) == SetComparisonResult.Overlap)
                {
                    Autodesk.Revit.DB.XYZ xyzPoint = intersectionResultArray[0].XYZPoint;
                    xyzPoint = this.GetPointWithZ(xyzPoint, MyGeometry.GetEndPoint(line0, 0).Z);

                    Autodesk.Revit.DB.Line newLn0;
                    // Example: the connector runs from (0, 0) to (0, 4.9) and the target lies on y
                    // = 5. The start is 5 away and the end 0.1, so the new line runs from (0, 0)
                    // to (0, 5) and keeps its direction.
                    if (xyzPoint.DistanceTo(MyGeometry.GetEndPoint(line0, 0)) > xyzPoint.DistanceTo(MyGeometry.GetEndPoint(line0, 1)))
                    {
                        newLn0 = MyGeometry.NewLineBound(this.commandData.Application.Application.Create, MyGeometry.GetEndPoint(line0, 0), xyzPoint);
                    }
                    else
                    {
                        newLn0 = MyGeometry.NewLineBound(this.commandData.Application.Application.Create, xyzPoint, MyGeometry.GetEndPoint(line0, 1));
                    }

                    xyzPoint = this.GetPointWithZ(xyzPoint, MyGeometry.GetEndPoint(line1, 0).Z);

                    if (xyzPoint.DistanceTo(MyGeometry.GetEndPoint(line1, 0)) > xyzPoint.DistanceTo(MyGeometry.GetEndPoint(line1, 1)))
                    {
                        MyGeometry.NewLineBound(this.commandData.Application.Application.Create, xyzPoint, MyGeometry.GetEndPoint(line1, 0));
                    }
                    else
                    {
                        MyGeometry.NewLineBound(this.commandData.Application.Application.Create, xyzPoint, MyGeometry.GetEndPoint(line1, 1));
                    }

                    // After ClearWasConnected, the first call for each connector layer in a join
                    // always stores its line.
                    if (!wall0.WasConnected || wall0.Curve.Length < newLn0.Length)
                    {
                        wall0.WasConnected = true;

                        // The original Revit wall behind wall0 is also moved onto the new line,
                        // with joins disallowed while the curve is set. Errors are swallowed so
                        // the layer curve is still updated.
                        try
                        {
                            SubTransaction tx = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
                            tx.Start();
                            try
                            {
                                WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                                WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                                (wall0.OriginalWall.Wall.Location as LocationCurve).Curve = ((Autodesk.Revit.DB.Curve)newLn0);
                                WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                                WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                            }
                            finally
                            {
                                // The commit runs in the finally block, so the sub transaction is
                                // closed even when setting the curve throws.
                                tx.Commit();
                            }

                            try
                            {
                                // The optional nudge of 0.0001 along the wall direction runs only
                                // when useMove is set.
                                if (useMove)
                                {
                                    // The current location is cast to a line. For a non-line
                                    // location the cast gives null, and the resulting exception is
                                    // dropped by the catch.
                                    wall0.OriginalWall.Wall.Location.Move((MyGeometry.GetLocationCurveCurve(wall0.OriginalWall.Wall) as Autodesk.Revit.DB.Line).Direction * 0.0001);
                                }
                            }
                            catch { }
                        }
                        catch { }

                        // Set even when the model update failed, because the catch blocks above
                        // swallow every exception.
                        wall0.Curve = newLn0;
                    }
                }
            }

            // For an arc connector only the layer curve is trimmed. The model wall is not moved in
            // this branch.
            if (wall0.IsArc && wall1.IsLine)
            {
                Autodesk.Revit.DB.Arc arc0 = (Autodesk.Revit.DB.Arc)wall0.Curve;
                Autodesk.Revit.DB.Line line1 = (Autodesk.Revit.DB.Line)wall1.Curve;

                XYZ middlePoint = arc0.Evaluate(0.5, true);

                Autodesk.Revit.DB.Plane plane = this.commandData.Application.Application.Create.NewPlane(arc0.Normal, arc0.Center);
                Autodesk.Revit.DB.Arc arc1 = MyGeometry.NewArc(this.commandData.Application.Application.Create, plane, arc0.Radius, 0, Math.PI * 2);

                Autodesk.Revit.DB.Line ln00 = MyGeometry.NewLineUnbound(this.commandData.Application.Application.Create, this.GetPointWithZ(MyGeometry.GetEndPoint(line1, 0), 0), MyGeometry.GetEndPoint(line1, 0) - MyGeometry.GetEndPoint(line1, 1));

                IntersectionResultArray intersectionResultArray;
                if (ln00.Intersect(arc1, out intersectionResultArray) == SetComparisonResult.Overlap)
                {
                    XYZ xyzPoint;
                    if (intersectionResultArray.Size == 2)
                    {
                        // Of two circle hits, the one nearer the passed point is used.
                        if (intersectionResultArray[0].XYZPoint.DistanceTo(originalPoint) < intersectionResultArray[1].XYZPoint.DistanceTo(originalPoint))
                        {
                            xyzPoint = intersectionResultArray[0].XYZPoint;
                        }
                        else
                        {
                            xyzPoint = intersectionResultArray[1].XYZPoint;
                        }
                    }
                    else
                    {
                        xyzPoint = intersectionResultArray[0].XYZPoint;
                    }

                    Autodesk.Revit.DB.Arc newArc0;
                    // The arc keeps the end farther from the hit and the old mid point as its
                    // through point.
                    if (xyzPoint.DistanceTo(MyGeometry.GetEndPoint(arc0, 0)) > xyzPoint.DistanceTo(MyGeometry.GetEndPoint(arc0, 1)))
                    {
                        newArc0 = MyGeometry.NewArc(this.commandData.Application.Application.Create, MyGeometry.GetEndPoint(arc0, 0), xyzPoint, middlePoint);
                    }
                    else
                    {
                        newArc0 = MyGeometry.NewArc(this.commandData.Application.Application.Create, xyzPoint, MyGeometry.GetEndPoint(arc0, 1), middlePoint);
                    }

                    if (xyzPoint.DistanceTo(MyGeometry.GetEndPoint(line1, 0)) > xyzPoint.DistanceTo(MyGeometry.GetEndPoint(line1, 1)))
                    {
                        MyGeometry.NewLineBound(this.commandData.Application.Application.Create, xyzPoint, MyGeometry.GetEndPoint(line1, 0));
                    }
                    else
                    {
                        MyGeometry.NewLineBound(this.commandData.Application.Application.Create, xyzPoint, MyGeometry.GetEndPoint(line1, 1));
                    }

                    // The same length rule as for straight connectors.
                    if (!wall0.WasConnected || wall0.Curve.Length < newArc0.Length)
                    {
                        wall0.WasConnected = true;
                        wall0.Curve = newArc0;
                    }
                }
            }

            // For an arc connector meeting an arc, the connector is replaced without the length
            // rule.
            if (wall0.IsArc && wall1.IsArc)
            {
                Autodesk.Revit.DB.Arc arc0 = (Autodesk.Revit.DB.Arc)wall0.Curve;
                Autodesk.Revit.DB.Arc arc1 = (Autodesk.Revit.DB.Arc)wall1.Curve;

                XYZ middlePoint0 = arc0.Evaluate(0.5, true);
                XYZ middlePoint1 = arc1.Evaluate(0.5, true);

                Autodesk.Revit.DB.Plane plane0 = this.commandData.Application.Application.Create.NewPlane(arc0.Normal, arc0.Center);
                Autodesk.Revit.DB.Arc arc00 = MyGeometry.NewArc(this.commandData.Application.Application.Create, plane0, arc0.Radius, 0, Math.PI * 2);

                Autodesk.Revit.DB.Plane plane1 = this.commandData.Application.Application.Create.NewPlane(arc1.Normal, arc1.Center);
                Autodesk.Revit.DB.Arc arc11 = MyGeometry.NewArc(this.commandData.Application.Application.Create, plane1, arc1.Radius, 0, Math.PI * 2);

                IntersectionResultArray intersectionResultArray;
                if (arc00.Intersect(arc11, out intersectionResultArray) == SetComparisonResult.Overlap)
                {
                    XYZ xyzPoint;
                    if (intersectionResultArray.Size == 2)
                    {
                        if (intersectionResultArray[0].XYZPoint.DistanceTo(originalPoint) < intersectionResultArray[1].XYZPoint.DistanceTo(originalPoint))
                        {
                            xyzPoint = intersectionResultArray[0].XYZPoint;
                        }
                        else
                        {
                            xyzPoint = intersectionResultArray[1].XYZPoint;
                        }
                    }
                    else
                    {
                        xyzPoint = intersectionResultArray[0].XYZPoint;
                    }

                    Autodesk.Revit.DB.Arc newArc0;
                    if (xyzPoint.DistanceTo(MyGeometry.GetEndPoint(arc0, 0)) > xyzPoint.DistanceTo(MyGeometry.GetEndPoint(arc0, 1)))
                    {
                        newArc0 = MyGeometry.NewArc(this.commandData.Application.Application.Create, MyGeometry.GetEndPoint(arc0, 0), xyzPoint, middlePoint0);
                    }
                    else
                    {
                        newArc0 = MyGeometry.NewArc(this.commandData.Application.Application.Create, xyzPoint, MyGeometry.GetEndPoint(arc0, 1), middlePoint0);
                    }

                    if (xyzPoint.DistanceTo(MyGeometry.GetEndPoint(arc1, 0)) > xyzPoint.DistanceTo(MyGeometry.GetEndPoint(arc1, 1)))
                    {
                        MyGeometry.NewArc(this.commandData.Application.Application.Create, MyGeometry.GetEndPoint(arc1, 0), xyzPoint, middlePoint1);
                    }
                    else
                    {
                        MyGeometry.NewArc(this.commandData.Application.Application.Create, xyzPoint, MyGeometry.GetEndPoint(arc1, 1), middlePoint1);
                    }

                    wall0.Curve = newArc0;
                }
            }

            // The line is trimmed to the circle of the arc wall, and the original wall's location
            // is updated in its own sub transaction.
            if (wall1.IsArc && wall0.IsLine)
            {
                Autodesk.Revit.DB.Arc arc1 = (Autodesk.Revit.DB.Arc)wall1.Curve;
                Autodesk.Revit.DB.Line line0 = (Autodesk.Revit.DB.Line)wall0.Curve;

                XYZ middlePoint = arc1.Evaluate(0.5, true);

                Autodesk.Revit.DB.Plane plane = this.commandData.Application.Application.Create.NewPlane(arc1.Normal, arc1.Center);
                Autodesk.Revit.DB.Arc arc2 = MyGeometry.NewArc(this.commandData.Application.Application.Create, plane, arc1.Radius, 0, Math.PI * 2);

                Autodesk.Revit.DB.Line ln00 = MyGeometry.NewLineUnbound(this.commandData.Application.Application.Create, this.GetPointWithZ(MyGeometry.GetEndPoint(line0, 0), 0), MyGeometry.GetEndPoint(line0, 0) - MyGeometry.GetEndPoint(line0, 1));

                IntersectionResultArray intersectionResultArray;
                // Without an overlap the connector layer and its model wall stay unchanged.
                if (ln00.Intersect(arc2, out intersectionResultArray) == SetComparisonResult.Overlap)
                {
                    XYZ xyzPoint;
                    if (intersectionResultArray.Size == 2)
                    {
                        if (intersectionResultArray[0].XYZPoint.DistanceTo(originalPoint) < intersectionResultArray[1].XYZPoint.DistanceTo(originalPoint))
                        {
                            xyzPoint = intersectionResultArray[0].XYZPoint;
                        }
                        else
                        {
                            xyzPoint = intersectionResultArray[1].XYZPoint;
                        }
                    }
                    else
                    {
                        xyzPoint = intersectionResultArray[0].XYZPoint;
                    }

                    if (xyzPoint.DistanceTo(MyGeometry.GetEndPoint(arc1, 0)) > xyzPoint.DistanceTo(MyGeometry.GetEndPoint(arc1, 1)))
                    {
                        MyGeometry.NewArc(this.commandData.Application.Application.Create, MyGeometry.GetEndPoint(arc1, 0), xyzPoint, middlePoint);
                    }
                    else
                    {
                        MyGeometry.NewArc(this.commandData.Application.Application.Create, xyzPoint, MyGeometry.GetEndPoint(arc1, 1), middlePoint);
                    }

                    Autodesk.Revit.DB.Line newLn0;
                    // The connector line keeps its end farther from the circle hit.
                    if (xyzPoint.DistanceTo(MyGeometry.GetEndPoint(line0, 0)) > xyzPoint.DistanceTo(MyGeometry.GetEndPoint(line0, 1)))
                    {
                        newLn0 = MyGeometry.NewLineBound(this.commandData.Application.Application.Create, xyzPoint, MyGeometry.GetEndPoint(line0, 0));
                    }
                    else
                    {
                        newLn0 = MyGeometry.NewLineBound(this.commandData.Application.Application.Create, xyzPoint, MyGeometry.GetEndPoint(line0, 1));
                    }

                    if (!wall0.WasConnected || wall0.Curve.Length < newLn0.Length)
                    {
                        wall0.WasConnected = true;
                        // The layer curve is set before the model update here, and this branch has
                        // no useMove nudge.
                        wall0.Curve = newLn0;

                        try
                        {
                            SubTransaction tx = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
                            tx.Start();
                            try
                            {
                                WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                                WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                                (wall0.OriginalWall.Wall.Location as LocationCurve).Curve = ((Autodesk.Revit.DB.Curve)newLn0);
                                WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                                WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                            }
                            finally
                            {
                                tx.Commit();
                            }
                        }
                        catch { }

                    }
                }
            }
        }

        /// <summary>
        /// Like ConnectWallTType, but used after creation. For a single-layer original, the straight
        /// connector is read from that wall's current location rather than from the stored layer
        /// curve. The end point
        /// carries the Z of the line's end points.
        /// </summary>
        private void ConnectWallTType2(NewWallInformation wall0, NewWallInformation wall1, XYZ originalPoint)
        {
            if (wall0.IsLine && wall1.IsLine)
            {
                // Already originals
                Autodesk.Revit.DB.Line line0 = (Autodesk.Revit.DB.Line)(wall0.OriginalWall.OneLayerWall ? (wall0.OriginalWall.Wall.Location as LocationCurve).Curve : wall0.Curve);
                // The target is always read from its stored layer curve.
                Autodesk.Revit.DB.Line line1 = (Autodesk.Revit.DB.Line)wall1.Curve;

                Autodesk.Revit.DB.Line ln0 = MyGeometry.NewLineUnbound(this.commandData.Application.Application.Create, this.GetPointWithZ(MyGeometry.GetEndPoint(line0, 0), 0), MyGeometry.GetEndPoint(line0, 0) - MyGeometry.GetEndPoint(line0, 1));
                Autodesk.Revit.DB.Line ln1 = MyGeometry.NewLineUnbound(this.commandData.Application.Application.Create, this.GetPointWithZ(MyGeometry.GetEndPoint(line1, 0), 0), MyGeometry.GetEndPoint(line1, 0) - MyGeometry.GetEndPoint(line1, 1));

                IntersectionResultArray intersectionResultArray;
                // Parallel carriers give no overlap, and then nothing is trimmed.
                if (ln0.Intersect(ln1, out intersectionResultArray) == SetComparisonResult.Overlap)
                {
                    Autodesk.Revit.DB.XYZ xyzPoint = intersectionResultArray[0].XYZPoint;
                    xyzPoint = this.GetPointWithZ(xyzPoint, MyGeometry.GetEndPoint(line0, 0).Z);

                    Autodesk.Revit.DB.Line newLn0;
                    if (xyzPoint.DistanceTo(MyGeometry.GetEndPoint(line0, 0)) > xyzPoint.DistanceTo(MyGeometry.GetEndPoint(line0, 1)))
                    {
                        // The new end point takes the Z of the end it replaces, so each end keeps
                        // its height.
                        newLn0 = MyGeometry.NewLineBound(this.commandData.Application.Application.Create, MyGeometry.GetEndPoint(line0, 0), this.GetPointWithZ(xyzPoint, MyGeometry.GetEndPoint(line0, 1).Z));
                    }
                    else
                    {
                        newLn0 = MyGeometry.NewLineBound(this.commandData.Application.Application.Create, this.GetPointWithZ(xyzPoint, MyGeometry.GetEndPoint(line0, 0).Z), MyGeometry.GetEndPoint(line0, 1));
                    }


                    // With WasConnected reset by the caller, the first trim in each T join is
                    // always stored.
                    if (!wall0.WasConnected || wall0.Curve.Length < newLn0.Length)
                    {
                        wall0.WasConnected = true;

                        // For a single-layer original, this moves that wall in the model onto the
                        // trimmed line, in its own sub transaction inside the caller's.
                        try
                        {
                            SubTransaction tx = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
                            tx.Start();
                            try
                            {
                                WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                                WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                                (wall0.OriginalWall.Wall.Location as LocationCurve).Curve = ((Autodesk.Revit.DB.Curve)newLn0);
                                WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                                WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                            }
                            finally
                            {
                                tx.Commit();
                            }

                            try
                            {
                                if (useMove)
                                {
                                    // Runs only when useMove is set. A non-line location makes the
                                    // cast null, and the exception is swallowed.
                                    wall0.OriginalWall.Wall.Location.Move((MyGeometry.GetLocationCurveCurve(wall0.OriginalWall.Wall) as Autodesk.Revit.DB.Line).Direction * 0.0001);
                                }
                            }
                            catch { }
                        }
                        catch { }

                        // The layer curve is updated whether or not the model update succeeded.
                        wall0.Curve = newLn0;
                    }
                }
            }

            if (wall0.IsArc && wall1.IsLine)
            {
                Autodesk.Revit.DB.Arc arc0 = (Autodesk.Revit.DB.Arc)wall0.Curve;
                Autodesk.Revit.DB.Line line1 = (Autodesk.Revit.DB.Line)wall1.Curve;

                XYZ middlePoint = arc0.Evaluate(0.5, true);

                Autodesk.Revit.DB.Plane plane = this.commandData.Application.Application.Create.NewPlane(arc0.Normal, arc0.Center);
                Autodesk.Revit.DB.Arc arc1 = MyGeometry.NewArc(this.commandData.Application.Application.Create, plane, arc0.Radius, 0, Math.PI * 2);

                Autodesk.Revit.DB.Line ln00 = MyGeometry.NewLineUnbound(this.commandData.Application.Application.Create, this.GetPointWithZ(MyGeometry.GetEndPoint(line1, 0), 0), MyGeometry.GetEndPoint(line1, 0) - MyGeometry.GetEndPoint(line1, 1));

                IntersectionResultArray intersectionResultArray;
                if (ln00.Intersect(arc1, out intersectionResultArray) == SetComparisonResult.Overlap)
                {
                    XYZ xyzPoint;
                    if (intersectionResultArray.Size == 2)
                    {
                        if (intersectionResultArray[0].XYZPoint.DistanceTo(originalPoint) < intersectionResultArray[1].XYZPoint.DistanceTo(originalPoint))
                        {
                            xyzPoint = intersectionResultArray[0].XYZPoint;
                        }
                        else
                        {
                            xyzPoint = intersectionResultArray[1].XYZPoint;
                        }
                    }
                    else
                    {
                        xyzPoint = intersectionResultArray[0].XYZPoint;
                    }

                    Autodesk.Revit.DB.Arc newArc0;
                    if (xyzPoint.DistanceTo(MyGeometry.GetEndPoint(arc0, 0)) > xyzPoint.DistanceTo(MyGeometry.GetEndPoint(arc0, 1)))
                    {
                        // The same Z rule applies with the arc's ends: the new end takes the Z of
                        // the end it replaces.
                        newArc0 = MyGeometry.NewArc(this.commandData.Application.Application.Create, MyGeometry.GetEndPoint(arc0, 0), this.GetPointWithZ(xyzPoint, MyGeometry.GetEndPoint(arc0, 1).Z), middlePoint);
                    }
                    else
                    {
                        newArc0 = MyGeometry.NewArc(this.commandData.Application.Application.Create, this.GetPointWithZ(xyzPoint, MyGeometry.GetEndPoint(arc0, 0).Z), MyGeometry.GetEndPoint(arc0, 1), middlePoint);
                    }

                    // The length rule compares the stored layer curve with the new arc.
                    if (!wall0.WasConnected || wall0.Curve.Length < newArc0.Length)
                    {
                        wall0.WasConnected = true;
                        wall0.Curve = newArc0;
                    }
                }
            }

            if (wall0.IsArc && wall1.IsArc)
            {
                Autodesk.Revit.DB.Arc arc0 = (Autodesk.Revit.DB.Arc)wall0.Curve;
                Autodesk.Revit.DB.Arc arc1 = (Autodesk.Revit.DB.Arc)wall1.Curve;

                XYZ middlePoint0 = arc0.Evaluate(0.5, true);
                XYZ middlePoint1 = arc1.Evaluate(0.5, true);

                Autodesk.Revit.DB.Plane plane0 = this.commandData.Application.Application.Create.NewPlane(arc0.Normal, arc0.Center);
                Autodesk.Revit.DB.Arc arc00 = MyGeometry.NewArc(this.commandData.Application.Application.Create, plane0, arc0.Radius, 0, Math.PI * 2);

                Autodesk.Revit.DB.Plane plane1 = this.commandData.Application.Application.Create.NewPlane(arc1.Normal, arc1.Center);
                Autodesk.Revit.DB.Arc arc11 = MyGeometry.NewArc(this.commandData.Application.Application.Create, plane1, arc1.Radius, 0, Math.PI * 2);

                IntersectionResultArray intersectionResultArray;
                if (arc00.Intersect(arc11, out intersectionResultArray) == SetComparisonResult.Overlap)
                {
                    XYZ xyzPoint;
                    if (intersectionResultArray.Size == 2)
                    {
                        if (intersectionResultArray[0].XYZPoint.DistanceTo(originalPoint) < intersectionResultArray[1].XYZPoint.DistanceTo(originalPoint))
                        {
                            xyzPoint = intersectionResultArray[0].XYZPoint;
                        }
                        else
                        {
                            xyzPoint = intersectionResultArray[1].XYZPoint;
                        }
                    }
                    else
                    {
                        xyzPoint = intersectionResultArray[0].XYZPoint;
                    }

                    Autodesk.Revit.DB.Arc newArc0;
                    if (xyzPoint.DistanceTo(MyGeometry.GetEndPoint(arc0, 0)) > xyzPoint.DistanceTo(MyGeometry.GetEndPoint(arc0, 1)))
                    {
                        newArc0 = MyGeometry.NewArc(this.commandData.Application.Application.Create, MyGeometry.GetEndPoint(arc0, 0), xyzPoint, middlePoint0);
                    }
                    else
                    {
                        newArc0 = MyGeometry.NewArc(this.commandData.Application.Application.Create, xyzPoint, MyGeometry.GetEndPoint(arc0, 1), middlePoint0);
                    }

                    if (xyzPoint.DistanceTo(MyGeometry.GetEndPoint(arc1, 0)) > xyzPoint.DistanceTo(MyGeometry.GetEndPoint(arc1, 1)))
                    {
                        MyGeometry.NewArc(this.commandData.Application.Application.Create, MyGeometry.GetEndPoint(arc1, 0), xyzPoint, middlePoint1);
                    }
                    else
                    {
                        MyGeometry.NewArc(this.commandData.Application.Application.Create, xyzPoint, MyGeometry.GetEndPoint(arc1, 1), middlePoint1);
                    }

                    // The connector arc is replaced without the length rule; the target arc is not
                    // stored.
                    wall0.Curve = newArc0;
                }
            }

            if (wall1.IsArc && wall0.IsLine)
            {
                Autodesk.Revit.DB.Arc arc1 = (Autodesk.Revit.DB.Arc)wall1.Curve;
                Autodesk.Revit.DB.Line line0 = (Autodesk.Revit.DB.Line)wall0.Curve;

                XYZ middlePoint = arc1.Evaluate(0.5, true);

                Autodesk.Revit.DB.Plane plane = this.commandData.Application.Application.Create.NewPlane(arc1.Normal, arc1.Center);
                Autodesk.Revit.DB.Arc arc2 = MyGeometry.NewArc(this.commandData.Application.Application.Create, plane, arc1.Radius, 0, Math.PI * 2);

                Autodesk.Revit.DB.Line ln00 = MyGeometry.NewLineUnbound(this.commandData.Application.Application.Create, this.GetPointWithZ(MyGeometry.GetEndPoint(line0, 0), 0), MyGeometry.GetEndPoint(line0, 0) - MyGeometry.GetEndPoint(line0, 1));

                IntersectionResultArray intersectionResultArray;
                if (ln00.Intersect(arc2, out intersectionResultArray) == SetComparisonResult.Overlap)
                {
                    XYZ xyzPoint;
                    if (intersectionResultArray.Size == 2)
                    {
                        if (intersectionResultArray[0].XYZPoint.DistanceTo(originalPoint) < intersectionResultArray[1].XYZPoint.DistanceTo(originalPoint))
                        {
                            xyzPoint = intersectionResultArray[0].XYZPoint;
                        }
                        else
                        {
                            xyzPoint = intersectionResultArray[1].XYZPoint;
                        }
                    }
                    else
                    {
                        xyzPoint = intersectionResultArray[0].XYZPoint;
                    }

                    Autodesk.Revit.DB.Line newLn0;
                    if (xyzPoint.DistanceTo(MyGeometry.GetEndPoint(line0, 0)) > xyzPoint.DistanceTo(MyGeometry.GetEndPoint(line0, 1)))
                    {
                        // Here the new end's Z comes from the target arc's end points rather than
                        // from line0.
                        newLn0 = MyGeometry.NewLineBound(this.commandData.Application.Application.Create, this.GetPointWithZ(xyzPoint, MyGeometry.GetEndPoint(arc1, 1).Z), MyGeometry.GetEndPoint(line0, 0));
                    }
                    else
                    {
                        newLn0 = MyGeometry.NewLineBound(this.commandData.Application.Application.Create, this.GetPointWithZ(xyzPoint, MyGeometry.GetEndPoint(arc1, 0).Z), MyGeometry.GetEndPoint(line0, 1));
                    }

                    if (!wall0.WasConnected || wall0.Curve.Length < newLn0.Length)
                    {
                        wall0.WasConnected = true;

                        // The layer curve is set before the model wall is moved. No useMove nudge
                        // runs in this branch.
                        wall0.Curve = newLn0;

                        try
                        {
                            SubTransaction tx = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
                            tx.Start();
                            try
                            {
                                WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                                WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                                (wall0.OriginalWall.Wall.Location as LocationCurve).Curve = ((Autodesk.Revit.DB.Curve)newLn0);
                                WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                                WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                            }
                            finally
                            {
                                tx.Commit();
                            }
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Records each pair of walls being split that are joined at either end of wallInQuestion.
        /// A pair is listed once, whichever wall comes first. Walls that are not being split are
        /// ignored.
        /// </summary>
        private void InvestigateWallsConnections(List<WallsToConnect> listWallsToConnect, Autodesk.Revit.DB.Wall wallInQuestion, List<WallInformation> explodeWalls)
        {
            // The cast needs a curve location, which every accepted wall has, since its curve is a
            // line or an arc.
            LocationCurve locationCurve = (LocationCurve)wallInQuestion.Location;

            // Both ends, 0 and 1, are searched for walls joined there.
            for (int i = 0; i < 2; i++)
            {
                ElementArray elementArray = locationCurve.get_ElementsAtJoin(i);
                foreach (Element element in elementArray)
                {
                    Autodesk.Revit.DB.Wall connectedWall = element as Autodesk.Revit.DB.Wall;
                    if (connectedWall != null)
                    {
                        // Wall must be part of the walls we are exploding. We do not want to check walls we are not exploding (that is the other part of the explosion).
                        foreach (var wallInformation in explodeWalls)
                        {
                            // A wall is never paired with itself, and only accepted walls qualify
                            // as partners.
                            if (wallInformation.WallId == connectedWall.Id.IntegerValue && wallInQuestion.Id.IntegerValue != wallInformation.WallId)
                            {
                                bool cont = false;
                                // Example: when walls A and B share a corner, (A, B) is added
                                // while A is processed. When B is processed the scan finds it and
                                // adds nothing, so one join point is recorded for that pair.
                                foreach (var ls in listWallsToConnect)
                                {
                                    if (ls.Wall0Id == wallInQuestion.Id.IntegerValue && ls.Wall1Id == wallInformation.Wall.Id.IntegerValue ||
                                        ls.Wall1Id == wallInQuestion.Id.IntegerValue && ls.Wall0Id == wallInformation.Wall.Id.IntegerValue)
                                    {
                                        cont = true;
                                    }
                                }

                                int wall0location = 0;
                                int wall1location = 0;

                                Autodesk.Revit.DB.Wall wallConnector = null;
                                Autodesk.Revit.DB.Wall wallConnectTo = null;
                                Tallenex.Revit.LorroZo.BID.WallJoins.Enums.WallConnectionType outWallConnectionType;

                                // The shared ConnectingByEnds reports the join type and, for T
                                // joins, which wall is the connector and which it meets.
                                if (!cont && Tallenex.Revit.LorroZo.BID.WallJoins.WallConnections.ConnectingByEnds(wallInQuestion, wallInformation.Wall, out wall0location, out wall1location, out outWallConnectionType, out wallConnector, out wallConnectTo))
                                {
                                    // The join point stored is the end i of wallInQuestion at
                                    // which the neighbour was found.
                                    WallsToConnect wallsToConnect = new WallsToConnect(wallInQuestion, wallInformation.Wall, MyGeometry.GetEndPoint(locationCurve.Curve, i), outWallConnectionType);

                                    if (outWallConnectionType == WallConnectionType.TType)
                                    {
                                        if (wallConnector != null)
                                        {
                                            // connectorId is set here only for T joins that report
                                            // a connector. For other joins it is not assigned by
                                            // this method.
                                            wallsToConnect.connectorId = wallConnector.Id.IntegerValue;
                                        }

                                        if (wallConnector != null)
                                        {
                                            // This is guarded by the connector check, not by
                                            // wallConnectTo.
                                            wallsToConnect.connectsToId = wallConnectTo.Id.IntegerValue;
                                        }
                                    }

                                    // The entry carries the wall in question as wall0 and its
                                    // neighbour as wall1.
                                    listWallsToConnect.Add(wallsToConnect);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// EndToEnd when each wall lists the other at one of its ends. TType when only one does.
        /// False when neither does. wtc defaults to EndToEnd.
        /// </summary>
        public static bool ConnectingByEnds(Autodesk.Revit.DB.Wall wall0, Autodesk.Revit.DB.Wall wall1, out WallConnectionType wtc)
        {
            wtc = WallConnectionType.EndToEnd;

            LocationCurve wall0Location = (LocationCurve)wall0.Location;
            LocationCurve wall1Location = (LocationCurve)wall1.Location;

            // oneStart records whether wall1 sits at either end of wall0; twoStart records the
            // reverse.
            bool oneStart = false;
            bool twoStart = false;

            for (int i = 0; i < 2; i++)
            {
                ElementArray elementArray = wall0Location.get_ElementsAtJoin(i);
                foreach (Element element in elementArray)
                {
                    if (element.Id == wall1.Id)
                    {
                        oneStart = true;
                        // The break leaves only the inner loop; the other end is still scanned,
                        // but the flag is already set.
                        break;
                    }
                }
            }
            for (int i = 0; i < 2; i++)
            {
                ElementArray elementArray = wall1Location.get_ElementsAtJoin(i);
                foreach (Element element in elementArray)
                {
                    if (element.Id == wall0.Id)
                    {
                        twoStart = true;
                        break;
                    }
                }
            }

            // Example: when wall0 lists wall1 at an end but wall1 lists wall0 at neither end, the
            // result is TType.
            if (oneStart && twoStart)
            {
                wtc = WallConnectionType.EndToEnd;
                return true;
            }
            else if (oneStart || twoStart)
            {
                wtc = WallConnectionType.TType;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the wall type named newWallTypeName, creating it when missing. A new type is
        /// duplicated from a one-layer type with the same function, else from any one-layer type.
        /// Failing both, it is built from any compound type by replacing its structure with this
        /// single layer. It returns null when no compound type exists or the layer is a membrane.
        /// </summary>
        public WallType GetNewWallType(
            CompoundStructureLayer currentLayer,
            string newWallTypeName)
        {
            // Types created or found earlier in this run are served from the cache.
            if (this.wallTypes.ContainsKey(newWallTypeName))
            {
                // A cached name returns at once, without scanning the document again.
                return this.wallTypes[newWallTypeName];
            }

            foreach (WallType wt in this.document.WallTypes)
            {
                if (wt.Name == newWallTypeName)
                {
                    // A type already in the document under this name is cached and reused, not
                    // duplicated.
                    this.wallTypes.Add(newWallTypeName, wt);
                    return wt;
                }
            }

            WallType wallTypeRecommended = null;
            WallType wallTypeRecommendedForLayer = null;
            WallType wallTypeRecommendedForLayer1Layer = null;
            // Example for a Finish1 layer: if one-layer Structure and Finish1 types exist, the
            // Finish1 type is duplicated. If only a one-layer Structure type exists, that one is
            // duplicated and its layer is rewritten. If several qualify, the last one listed wins.
            foreach (WallType wt in this.document.WallTypes)
            {
                CompoundStructure cs0 = wt.GetCompoundStructure();
                if (cs0 != null)
                {
                    // Ends up as the last compound type listed, whatever its layer count.
                    wallTypeRecommendedForLayer1Layer = wt;

                    IList<CompoundStructureLayer> wall0Layers = cs0.GetLayers();
                    if (wall0Layers != null && cs0 != null && wall0Layers != null && wall0Layers.Count == 1)
                    {
                        // The last one-layer type listed, whatever its function.
                        wallTypeRecommendedForLayer = wt;
                        if (wall0Layers[0].Function == currentLayer.Function)
                        {
                            wallTypeRecommended = wt;
                        }
                    }
                }
            }

            if (wallTypeRecommended == null)
            {
                if (wallTypeRecommendedForLayer != null)
                {
                    wallTypeRecommended = wallTypeRecommendedForLayer;
                }
                else if (wallTypeRecommendedForLayer1Layer == null)
                {
                    // No compound type exists at all, so there is nothing to duplicate.
                    return null;
                }
            }

            // Created unstarted. Each path below starts and commits it separately.
            SubTransaction tx = new SubTransaction(this.commandData.Application.ActiveUIDocument.Document);
            WallType wt1 = null;
            if (wallTypeRecommended != null)
            {
                tx.Start();
                // The duplicate gets the requested name, which the scans above showed to be
                // unused.
                wt1 = (WallType)wallTypeRecommended.Duplicate(newWallTypeName);
                tx.Commit();
            }
            else
            {
                // A membrane layer gets no type. Nor does a layer when no compound type exists to
                // duplicate.
                if (currentLayer.Function == MaterialFunctionAssignment.Membrane || wallTypeRecommendedForLayer1Layer == null)
                {
                    wt1 = null;
                }
                else
                {
                    try
                    {
                        tx.Start();

                        // Here no one-layer type exists, so the duplicate starts with the source's
                        // full structure until it is replaced below.
                        wt1 = (WallType)wallTypeRecommendedForLayer1Layer.Duplicate(newWallTypeName);

                        tx.Commit();

                        // The copy gets a fresh one-layer structure with this layer's width,
                        // function and material. An exception returns whatever was duplicated so
                        // far.
                        CompoundStructureLayer cs0 = new CompoundStructureLayer(currentLayer.Width, currentLayer.Function, currentLayer.MaterialId);
                        List<CompoundStructureLayer> l = new List<CompoundStructureLayer>();
                        l.Add(cs0);

                        var cs = CompoundStructure.CreateSimpleCompoundStructure(l);

                        wt1.SetCompoundStructure(cs);

                        // The type is cached only on success. An exception after Duplicate returns
                        // the duplicate uncached, and a later call finds it by name.
                        wallTypes.Add(newWallTypeName, wt1);
                    }
                    catch
                    {
                    }
                }

                return wt1;
            }

            // The same sub transaction object is started again to edit the duplicated type's
            // layer.
            tx.Start();

            if (wt1 != null)
            {
                CompoundStructure cs1 = wt1.GetCompoundStructure();
                if (cs1 != null)
                {
                    IList<CompoundStructureLayer> wall1Layers = cs1.GetLayers();
                    if (wall1Layers != null)
                    {
                        // The duplicated one-layer type's only layer is rewritten to this layer's
                        // width, material and function. For a membrane, the duplicate is deleted
                        // again and null is returned.
                        if (currentLayer.Function != MaterialFunctionAssignment.Membrane)
                        {
                            // Index 0 is the only layer, since the source was a one-layer type.
                            cs1.SetLayerWidth(0, currentLayer.Width);
                            cs1.SetMaterialId(0, currentLayer.MaterialId);
                            cs1.SetLayerFunction(0, currentLayer.Function);

                            wt1.SetCompoundStructure(cs1);

                            wallTypes.Add(newWallTypeName, wt1);
                        }
                        else
                        {
                            // Nothing is cached for a membrane, so a later call for the same name
                            // repeats the duplicate-and-delete.
                            this.document.Delete(wt1.Id);
                            wt1 = null;
                        }
                    }
                }
            }

            tx.Commit();

            return wt1;
        }
    }
}
