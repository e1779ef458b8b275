/*
 * Turns hanger family instances on ducts or pipes so they face a picked wall, and writes distance
 * and angle parameters onto them. ProceedPick either hands the current selection to ProceedBatch
 * or loops: it asks for a hanger or curve and then a wall. ProceedBatch sorts the selection into
 * curves and hosted instances, fills in whichever side is empty from the other, asks for the wall,
 * then calls RotateRound once per curve with that curve's hangers. RotateRound sends
 * non-horizontal-aligned work to ProceedHorizontal or to an iterative rotation loop, and handles
 * each hanger in its own sub-transaction. Many steps regenerate the document so that later
 * geometry reads see earlier moves.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Tallenex.Gui.Forms;
using Tallenex.Revit.LorroZo.Application;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Common.GeometryCheker;
using Tallenex.Revit.LorroZo.Common.SelectionFilter;
using Tallenex.Revit.LorroZo.Common.StorageClasses;
using Tallenex.Revit.LorroZo.InsertElements.InsertElements;
using Tallenex.Revit.LorroZo.MEP.Utilities;
using Tallenex.Revit.LorroZo.Resources.ML;
using Tallenex.Revit.LorroZo.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using static Tallenex.Revit.LorroZo.Resources.ML.HangersManager;

namespace Tallenex.Revit.LorroZo.MEP.Common
{
    /// <summary>
    /// Works on the document captured at construction; every public entry point prompts through the
    /// stored command data, so an active UI document must exist.
    /// </summary>
    public class HangersManager
    {
        #region Namespaces

        #endregion
        #region Class Fields

        private string _transactionName;
        private ExternalCommandData _commandData;
        private Document _document;
        /// <summary>
        /// Category used by GetHangers to limit the bounding-box search to structural connection
        /// elements.
        /// </summary>
        private readonly BuiltInCategory catStructConnections = Autodesk.Revit.DB.BuiltInCategory.OST_StructConnections;
        /// <summary>
        /// Parameter names looked up on hanger instances: Distance To and Angle are written by
        /// SetDistance2WallData, and Distance to Wall by SetDistanceTo. Connection Rotated decides
        /// whether a connector is rotated or an orientation is adjusted.
        /// </summary>
        public static string DistanceTo_ParameterName = "Distance To";
        public static string DistanceToWall_ParameterName = "Distance to Wall";
        public static string DistanceToDeck_ParameterName = "Distance to Deck";
        public static string DeckSlope_ParameterName = "Deck Slope";
        public static string Angle_ParameterName = "Angle";
        public static string ConnectionRotated_ParameterName = "Connection Rotated";
        public static string FamilyRotated_ParameterName = "Family Rotated";
        public static string FlipWorkPlaneParameterName = "Flip Work Plane";

        #endregion
        #region Constructors

        /// <summary>
        /// Reads the document once from the active UI document; later changes of the active
        /// document are not followed by this instance.
        /// </summary>
        public HangersManager(ExternalCommandData commandData, string transactionName)
        {
            _transactionName = transactionName;
            _commandData = commandData;
            _document = _commandData.Application.ActiveUIDocument.Document;

        }//HangersManager(ExternalCommandData commandData,
        #endregion
        #region Properties

        /// <summary>
        /// Passed by reference to MoveHanger. It is set to NewInstance when MoveHanger replaces the
        /// hanger with a new instance, which makes RotateRound run MoveHanger a second time on the
        /// replacement with Second.
        /// </summary>
        public enum ChangeMode { Undefined, First, Second, NewInstance }

        #endregion
        #region Methods

        /// <summary>
        /// Returns Succeeded when the wall prompt is ended with Esc, and Cancelled when the pick is
        /// not a wall or when there are neither curves nor hangers to process.
        /// </summary>
        public Result ProceedBatch(List<Element> els)
        {
            #region Select Wall, Fill fis and mepCurves

            Wall wall = null;
            List<MEPCurve> mepCurves = new List<MEPCurve>();
            List<FamilyInstance> fis = new List<FamilyInstance>();
            bool severalWalls = false;

            // Each selected element is tested independently against Wall, MEPCurve and
            // FamilyInstance, so one element can land in more than one bucket only if it matches
            // more than one type.
            foreach (var selectedElement in els)
            {
                var wallElement = selectedElement as Wall;
                // The first wall found is kept; a second wall clears it and sets severalWalls, so
                // later walls are ignored. The wall prompt below replaces this value in any case.
                if (wallElement != null && !severalWalls)
                {
                    if (wall == null)
                    {
                        wall = wallElement;
                    }
                    else
                    {
                        wall = null;
                        severalWalls = true;
                    }
                }
                var mepCurveElement = selectedElement as MEPCurve;
                if (mepCurveElement != null)
                {
                    mepCurves.Add(mepCurveElement);
                }

                // Keeps an instance when its host is an MEPCurve or when it has no host at all;
                // instances hosted by anything else are dropped.
                var familyInstanceElement = selectedElement as FamilyInstance;
                if (familyInstanceElement != null)
                {
                    var host = ElementInfoCS.GetHost(familyInstanceElement);
                    if (host != null)
                    {
                        var mepHost = host as MEPCurve;
                        if (mepHost != null)
                        {
                            fis.Add(familyInstanceElement);
                        }
                    }
                    else
                    {
                        fis.Add(familyInstanceElement);
                    }
                }
            }
            // With no curves selected, the curves are derived from the hosts of the selected
            // instances.
            if (mepCurves.Count == 0)
            {
                GetMepCurves(ref mepCurves, fis);
            }

            // With no instances selected, hangers are collected from every curve; GetHangers skips
            // duplicates, so curves sharing a bounding box do not add the same hanger twice.
            if (fis.Count == 0)
            {
                foreach (var mepCurve in mepCurves)
                {
                    GetHangers(ref fis, mepCurve);
                }
            }

            #endregion
            #region Select Wall

            // The wall prompt also returns the picked point, which MoveHanger later uses to choose
            // between the two candidate wall directions.
            ISelectionFilter selfilter =
                        new Tallenex.Revit.LorroZo.Common.SelectionFilter.ElementCategoryFilter(new BuiltInCategory[] { BuiltInCategory.OST_Walls }, false);

            string message = ML.GetString(messageSelectWall) + ". " + ML.GetString(messageESC2Finish) + ".";
            XYZ point = null;
            var element
                = SelectionUtils.PromptUserToSelectInModel(_commandData, ObjectType.Element,
                selfilter, message, out point, true);
            // A null pick means the user pressed Esc and ends the command as a success; any
            // non-wall pick cancels it.
            if (element == null) { return Result.Succeeded; }
            wall = element as Wall;
            if (wall == null) { return Result.Cancelled; }

            #endregion
            #region Rotate round ...

            ProgressUtilities.ShowByCode("messgeUpdatingProject");

            // Progress counts curves, not hangers; when only unhosted instances were selected the
            // count is zero and the loop below does not run.
            var countAll = mepCurves.Count;
            var countAllStr = countAll.ToString();
            int count = 0;
            Progress.ProgressInit(countAll);

            // Without curves, every collected instance goes through RotateRound with a null curve,
            // which relies on its no-location-curve branch.
            if (mepCurves == null || mepCurves.Count <= 0)
            {
                if (fis == null || fis.Count == 0) { return Result.Cancelled; }
                RotateRound(wall, null, fis, point);
            }

            // Each curve is processed with only the instances whose host UniqueId matches it, so
            // unhosted instances are not handled in this loop.
            foreach (MEPCurve mepCurve in mepCurves)
            {
                count += 1;
                Progress.ProgressNext();
                Progress.SetComment(count.ToString() + " / " + countAllStr);
                #region Get Hangers

                string uid = mepCurve.UniqueId;

                // GetHost is called once per instance per curve, so the cost grows with curves
                // times instances.
                var hangers = fis.Select(item => new { item, host = ElementInfoCS.GetHost(item) })
                        .Where(a => a.host != null && a.host.UniqueId == uid).Select(a => a.item).ToList();
                #endregion

                RotateRound(wall, mepCurve, hangers, point);
            }

            #endregion
            Progress.SetComment("");
            Progress.ProgressMargue();
            return Result.Succeeded;
        }
        /// <summary>
        /// Strategy by geometry. With no location curve, each hanger goes to ProceedHorizontal and
        /// the document is regenerated. Otherwise, for each hanger, a non-vertical curve goes to
        /// ProceedHorizontal, and a vertical round curve is rotated step by step until the measured
        /// angle repeats. Every hanger gets its own sub-transaction, which is committed on success
        /// and rolled back on failure or exception.
        /// </summary>
        private void RotateRound(Wall wall, MEPCurve mepCurve, List<FamilyInstance> hangers, XYZ pickedPoint)
        {
            // Both the null-curve branch and the curve-direction math below depend on this curve;
            // the shape query after it receives the curve unchanged.
            var sourceCurve = MyGeometry.GetLocationCurveCurve(mepCurve);
            if (sourceCurve == null)
            {
                foreach (var hanger in hangers) { ProceedHorizontal(hanger, wall); }
                Tallenex.Revit.LorroZo.Common.DocumentManager.RegenerateDocument(_document);
                return;
            }
            var vectorSource = MyGeometry.GetVectorOfCurve(sourceCurve);
            // Makes the curve direction point downward or sideways. For example, (0,0,1) has angle
            // 0 to Z and becomes (0,0,-1), while a horizontal direction has exactly π/2 and is
            // kept.
            if (XYZ.BasisZ.AngleTo(vectorSource) < Math.PI / 2) { vectorSource = vectorSource * -1; }
            var vectorWall = wall.Orientation;
            XYZ wallVector = null;

            // Only round and rectangular profiles continue; a rectangular curve that is vertical
            // also stops here before any hanger is touched.
            var shape = MEPSystemUtilities.GetShape(mepCurve);

            if ((shape != ConnectorProfileType.Round) &&
                (shape != ConnectorProfileType.Rectangular) ||
                (shape == ConnectorProfileType.Rectangular &&
                    MyGeometry.IsVertical(vectorSource)))
            { return; }

            // wallVector is declared outside this loop, so it is computed from the first hanger's
            // location and then reused for every later hanger in the list.
            foreach (var fi1 in hangers)
            {
                RotatedFamilyAndConnection fCon
                    = new RotatedFamilyAndConnection(fi1);
                // Each hanger gets its own sub-transaction, so a rollback for one hanger leaves
                // the changes already committed for earlier hangers.
                var st = SubTransactionUtilities.Start(_document);
                // Set to 6π, which no angle from AngleOnPlaneTo (range 0 to 2π) can equal, so the
                // first pass never counts as converged.
                double angle1 = Math.PI * 6;

                try
                {
                    int count1 = 0;
                    bool proceeding = true;

                    // Each pass reads the current location, measures the angle and either stops or
                    // moves the instance, then re-reads on the next pass.
                    while (proceeding)
                    {
                        count1 += 1;
                        var po1 = MyGeometry.GetLocationPointPoint(fi1);
                        var poProjected = MyGeometry.GetPointProjected(sourceCurve, po1);
                        // The wall line passes through the hanger location along the wall
                        // orientation; the intersection nearest to that location defines the
                        // direction to the wall.
                        if (wallVector == null)
                        {
                            var line = MyGeometry.NewLineUnbound(_commandData.Application.Application.Create, po1, vectorWall);
                            List<Face> intFaces = null;
                            var ints = MyGeometry.GetIntersections(line, wall, ref intFaces);
                            // Intersections are sorted by distance from the hanger; FirstOrDefault
                            // gives null when the line misses the wall.
                            var dists = ints.Select(a => new { item = a, dist = po1.DistanceTo(a) })
                                .OrderBy(a => a.dist).Select(a => a.item);

                            var wallPoint = dists.FirstOrDefault();

                            wallVector = MyGeometry.GetVector(po1, wallPoint);
                        }
                        // Non-vertical curves are handled in one step by ProceedHorizontal. Its
                        // result alone decides commit or rollback, and the loop ends.
                        if (!MyGeometry.IsVertical(vectorSource))
                        {
                            if (ProceedHorizontal(fi1, wall))
                            {
                                SubTransactionUtilities.Commit(st);
                            }
                            else
                            {
                                SubTransactionUtilities.RollBack(st);
                            }
                            proceeding = false;
                            continue;
                        }
                        // A null connection orientation means the rotation cannot be measured, so
                        // this hanger is rolled back and skipped.
                        XYZ connectionOrientation = fCon.GetConnectionOrientation();
                        if (connectionOrientation == null) { SubTransactionUtilities.RollBack(st); proceeding = false; continue; }
                        // Signed angle from the wall direction to the connection orientation,
                        // measured around the curve direction; AngleOnPlaneTo gives a value from 0
                        // up to 2π.
                        var angle = wallVector.AngleOnPlaneTo(connectionOrientation, vectorSource);
                        // For round profiles, a reading of almost exactly π is replaced by a
                        // quarter turn during the first 20 passes, so the instance moves through
                        // an intermediate position. From pass 21 on, π is used as measured.
                        if (shape == ConnectorProfileType.Round &&
                            Math.Abs(Math.PI - angle) < 0.0001 &&
                            count1 <= 20)
                        {
                            angle = Math.PI / 2;
                        }
                        // Converged when two passes in a row read the same angle within 0.0001;
                        // for example, readings 1.2, 0, 0 rotate once, rotate by zero, then commit
                        // on the third pass after writing Distance to Wall.
                        if (Math.Abs(angle1 - angle) < 0.0001)
                        {
                            SetDistanceTo(wall, vectorWall, fi1, poProjected);
                            DocumentManager.RegenerateDocument(_document);
                            SubTransactionUtilities.Commit(st);
                            proceeding = false;
                            continue;
                        }
                        angle1 = angle;
                        XYZ poNew = null;
                        // Only the round case yields poNew; the rectangular case always leaves the
                        // loop through continue before the move below.
                        switch (shape)
                        {
                            case ConnectorProfileType.Round:
                                {
                                    poNew = MyGeometry.GetPointRotated(po1, poProjected, XYZ.BasisZ, angle);
                                    break;
                                }
                            case ConnectorProfileType.Rectangular:
                                {
                                    // The hanger may be replaced by a new instance inside
                                    // MoveHanger, so width, height and any second pass work on the
                                    // returned fi2, not on fi1.
                                    var changeMode = ChangeMode.First;
                                    var fi2 = MoveHanger(mepCurve, wall, fi1, poProjected, vectorSource, pickedPoint,
                                        ref changeMode);
                                    if (fi2 != null)
                                    {
                                        SetWidthHeigth(mepCurve, poProjected, fi2);
                                        DocumentManager.RegenerateDocument(_document);
                                        // After a replacement, the new instance is aligned again;
                                        // the return of this second call is kept in fi2 but not
                                        // checked before committing.
                                        if (changeMode == ChangeMode.NewInstance)
                                        {
                                            changeMode = ChangeMode.Second;
                                            fi2 = MoveHanger(mepCurve, wall, fi2, poProjected, vectorSource, pickedPoint,
                                            ref changeMode);
                                        }
                                        SubTransactionUtilities.Commit(st);
                                    }
                                    else
                                    {
                                        SubTransactionUtilities.RollBack(st);
                                    }
                                    proceeding = false;
                                    continue;
                                }
                        }

                        // The hanger is moved rather than rotated: the translation carries its
                        // location point onto the point rotated about the projected curve point.
                        var vecMove = poNew - po1;
                        ElementTransformUtilities.MoveElement(fi1, vecMove, true);
                    }
                }
                catch
                {
                    // Any exception rolls back this hanger's sub-transaction, and processing
                    // continues with the next hanger.
                    SubTransactionUtilities.RollBack(st);
                }
            }
        }
        /// <summary>
        /// Writes Distance to Wall as the distance from ponll to the nearest wall intersection
        /// along an unbound line in the given direction; nothing is written if the line misses the
        /// wall. Exceptions are swallowed, and the document is regenerated whether or not the write
        /// happened.
        /// </summary>
        private void SetDistanceTo(Element wall, XYZ vector, FamilyInstance fi1, XYZ ponll)
        {
            try
            {
                // Regenerates first so the wall intersection sees moves made just before this
                // call.
                DocumentManager.RegenerateDocument(_document);
                var lineWall = MyGeometry.NewLineUnbound(
                    _commandData.Application.Application.Create, ponll, vector);
                List<Face> intfaces = null;
                var intPoints = MyGeometry.GetIntersections(lineWall, wall, ref intfaces);
                // The nearest hit is taken because an unbound line can cross both wall faces.
                var dists = intPoints.Select(a => new { item = a, dist = ponll.DistanceTo(a) })
                                .OrderBy(a => a.dist).Select(a => a.item);
                var ponlWall = dists.FirstOrDefault();//wallPoint
                if (ponlWall != null)
                {
                    var distTo = ponll.DistanceTo(ponlWall);
                    ElementInfoCS.SetParameterValue(fi1, DistanceToWall_ParameterName, distTo);
                }
            }
            catch { }
            DocumentManager.RegenerateDocument(_document);
        }
        /// <summary>
        /// Centres the hanger on the nearest side face of the curve, then checks whether its facing
        /// matches the side nearest the picked wall point. It returns the same instance when
        /// already aligned, returns a new instance placed on the rotated face when the offset is a
        /// quarter, half or three-quarter turn, and returns null otherwise or on any exception.
        /// changeMode becomes NewInstance only when a replacement was made.
        /// </summary>
        private FamilyInstance MoveHanger(MEPCurve mepCurve, Wall wall,
    FamilyInstance familyInstance, XYZ pointOnLocationLine,
    XYZ lcVector, XYZ pickedPoint, ref ChangeMode changeMode)
        {
            try
            {
                #region Move ConnectorFamily to midlle

                var locationPoint = MyGeometry.GetLocationPointPoint(familyInstance);
                var facesMEPCurve = MyGeometry.GetFacesAll(mepCurve);

                // Every face edge is flattened to the height of the location-line point, so edges
                // from opposite ends of a side face collapse onto one line.
                var heightMEPCurve = pointOnLocationLine.Z;
                var lc = MyGeometry.GetLocationCurveCurve(mepCurve);

                // Tessellated face edges are kept only when they are not collinear with the
                // location curve and belong to a planar face whose normal is not along the curve.
                // This drops the end caps and the long edges, and the survivors are ordered by
                // length rounded to five decimals.
                var lines = facesMEPCurve.Select(face => new
                {
                    face,
                    pf = (face as PlanarFace),
                })
                    .Select(a => new { a.face, a.pf, faceLines = MyGeometry.GetLinesTessellated(_document.Application, a.face) })
                    .SelectMany(a => a.faceLines, (a, lin) => new { a.face, a.pf, lin })
                     .Select(a => new
                     {
                         a.face,
                         a.pf,
                         a.lin,
                         coll = MyGeometry.IsCollinearCurves(a.lin, lc),
                         leng = Math.Round(a.lin.Length, 5),
                         vectCol = (a.pf != null) ? MyGeometry.IsCollinearVectors(lcVector, a.pf.Normal, 0.001) : true,
                         faceNormal = (a.pf != null) ? a.pf.Normal : null,
                     })
                     .OrderBy(a => a.leng)
                     .Where(a => !a.coll &&
                         a.pf != null &&
                         !a.vectCol);

                // The query is materialized here so the enumeration runs once.
                var linesData = lines.Select(a => new
                {
                    a.leng,
                    len = a.lin.Length,
                    a.lin,
                    a.face,
                    p0 = MyGeometry.GetEndPoint(a.lin, 0),
                    p1 = MyGeometry.GetEndPoint(a.lin, 1),
                    a.faceNormal

                })
                    .ToList();

                // The face the hanger is hosted on; a non-planar or missing host face aborts with
                // null.
                var epfs = MyGeometry.GetGeometryObjectFromFamilyInstanceHostFace(familyInstance) as PlanarFace;
                if (epfs == null)
                { return null; }

                var faceVector = epfs.Normal;

                // Maps one flattened edge line to its planar face; an edge lying on an already
                // stored line is skipped, so each side face appears once even when several of its
                // edges survive.
                var planes
                    = new Dictionary<Line, PlanarFace>();
                foreach (var linesDatum in linesData)
                {
                    #region ...

                    // Endpoints are dropped to the curve height, then projected onto a line
                    // through their midpoint in the original edge direction, giving a bound line
                    // at that height.
                    var ppp0 = new XYZ(linesDatum.p0.X, linesDatum.p0.Y, heightMEPCurve);
                    var ppp1 = new XYZ(linesDatum.p1.X, linesDatum.p1.Y, heightMEPCurve);

                    var mp = MyGeometry.GetMiddlePoint(ppp0, ppp1);

                    var v = MyGeometry.GetVector(linesDatum.p0, linesDatum.p1);
                    var l1 = MyGeometry.NewLineUnbound(_commandData.Application.Application.Create, mp, v);
                    var ppp00 = MyGeometry.GetPointProjected(l1, ppp0);
                    var ppp11 = MyGeometry.GetPointProjected(l1, ppp1);

                    var lll = MyGeometry.NewLineBound(_commandData.Application.Application.Create, ppp00, ppp11);

                    var coll = false;
                    // Linear scan over stored lines; cost grows with the square of the edge count.
                    foreach (var lll1 in planes)
                    {
                        if (MyGeometry.IsOnCurve(lll, lll1.Key))
                        { coll = true; break; }
                    }

                    if (!coll)
                    {
                        if (linesDatum.face is PlanarFace pf)
                        {
                            planes.Add(lll, pf);
                        }
                    }

                    #endregion                    
                }
                // For each side face, a line from the location-line point along the face normal
                // must hit that face exactly once. Hits are sorted by distance from the hanger's
                // current location, so the first entry is the face point closest to where the
                // hanger sits.
                var nearestPlanes = planes.Select(item => new { item, normal = item.Value.Normal })
                    .Select(a => new
                    {
                        a.item,
                        a.normal,
                        lin = MyGeometry.NewLineUnbound(_commandData.Application.Application.Create,
                            pointOnLocationLine, a.normal)
                    })
                    .Select(a => new
                    {
                        a.item,
                        a.normal,
                        pointsInt = MyGeometry.GetIntersections(a.lin, a.item.Value)
                    })
                    .Select(b => new
                    {
                        b.item,
                        b.normal,
                        mp = (b.pointsInt != null && b.pointsInt.Count == 1)
                            ? b.pointsInt[0] : null,
                    })
                    .Select(a => new
                    {
                        a.item,
                        a.normal,
                        a.mp,
                        dist = (a.mp != null) ? locationPoint.DistanceTo(a.mp) : -100d,
                    })
                    .Where(a => a.mp != null && a.dist > -0.001)
                    .OrderBy(a => a.dist)
                    .Select(a => new
                    {
                        a.dist,
                        a.normal,
                        a.mp,
                        a.item,
                    }).ToList();

                // First throws when no face qualified; the catch below then logs and the method
                // returns null.
                var movePoint = nearestPlanes.First().mp;
                // The hanger is moved only when it is more than 0.01 from that face point, and a
                // face parallel to its own host face is preferred so it stays on the same side.
                if (locationPoint.DistanceTo(movePoint) > 0.01)
                {
                    // Parallel means the angle between the host face normal and the candidate
                    // normal is below 0.001, so opposite faces are not matched.
                    var parallelPlanes = nearestPlanes.Select(item => new { item, angleq = faceVector.AngleTo(item.normal) })
                        .Where(a => a.angleq < 0.001)
                        .Select(a => new { a.angleq, a.item })
                        .ToList();
                    if (parallelPlanes.Count != 0)
                    {
                        movePoint = parallelPlanes[0].item.mp;
                    }
                    ElementTransformUtilities.MoveElement(familyInstance, movePoint - locationPoint, true);
                    DocumentManager.RegenerateDocument(_document);
                    locationPoint = MyGeometry.GetLocationPointPoint(familyInstance);
                }

                #endregion
                #region Check is need another orientation

                // Collapses face normals that are collinear (same or opposite direction) into one
                // entry; a rectangular section yields two directions, and any other count aborts
                // with null.
                var planes2
                    = new Dictionary<XYZ, PlanarFace>();
                foreach (var planes1 in planes)
                {
                    var coll = false;
                    foreach (var pl1 in planes2)
                    {
                        if (MyGeometry.IsCollinearVectors(planes1.Value.Normal, pl1.Key, 0.001))
                        { coll = true; break; }
                    }
                    if (!coll) { planes2.Add(planes1.Value.Normal, planes1.Value); }
                }

                if (planes2.Count != 2)
                {
                    return null;
                }

                // Both section axes are cast from the location-line point toward the wall;
                // AddNearest keeps the closest hit per axis, and the axis hit nearest the picked
                // point wins.
                var l11 = MyGeometry.NewLineUnbound(_commandData.Application.Application.Create, pointOnLocationLine,
                    planes2.ElementAt(0).Value.Normal);
                var l22 = MyGeometry.NewLineUnbound(_commandData.Application.Application.Create, pointOnLocationLine,
                    planes2.ElementAt(1).Value.Normal);

                var faster1 = MyGeometry.GetIntersections(l11, wall);

                var faster2 = MyGeometry.GetIntersections(l22, wall);

                var pointsFaster = new List<PointAndFace>();

                AddNearest(ref pointsFaster, faster1, pointOnLocationLine);
                AddNearest(ref pointsFaster, faster2, pointOnLocationLine);
                // Null when neither axis line reaches the wall; the dereference below then throws
                // and the method returns null through the catch.
                var pointsFaster1 = pointsFaster.OrderBy(a => pickedPoint.DistanceTo(a.Point)).FirstOrDefault();

                var vectorToWall = MyGeometry.GetVector(pointOnLocationLine, pointsFaster1.Point);
                var distToWall = pointOnLocationLine.DistanceTo(pointsFaster1.Point);
                // Angle from the wall direction to the hanger's facing, measured around the curve
                // direction; it decides whether the hanger is already aligned or must be moved by
                // a quarter turn.
                var angleToWall = vectorToWall.AngleOnPlaneTo(familyInstance.FacingOrientation, lcVector);

                // Already facing the wall: only the distance and angle parameters are written, and
                // the same instance is returned.
                if (MyGeometry.IsAngle0(angleToWall))
                {
                    SetDistance2WallData(wall, familyInstance, mepCurve, distToWall);
                    return familyInstance;
                }
                // Only offsets of π/2, π or 3π/2 within 0.001 are handled; any other angle returns
                // null and leaves the hanger unchanged.
                if (!(Math.Abs(Math.PI / 2 - angleToWall) < 0.001) &&
                    !(Math.Abs(Math.PI - angleToWall) < 0.001) &&
                    !(Math.Abs(Math.PI * 3 / 2 - angleToWall) < 0.001))
                {
                    return null;
                }

                // The hanger location is rotated about the curve axis by the offset angle, and a
                // long segment from the location-line point through that rotated point finds the
                // face that now faces the wall.
                var rotatedPoint = MyGeometry.GetPointRotated(locationPoint, pointOnLocationLine, lcVector, angleToWall);
                var rotatedVector = MyGeometry.GetVector(pointOnLocationLine, rotatedPoint);
                var rotatedLine = MyGeometry.NewLineBound(_commandData.Application.Application.Create,
                    pointOnLocationLine, pointOnLocationLine + rotatedVector * 3000);
                List<Face> intFaces = null;
                var intPoints = MyGeometry.GetIntersections(rotatedLine, mepCurve, ref intFaces);

                // Replacement proceeds only when the segment hits the curve exactly once on
                // exactly one face; otherwise the method falls through to null.
                if (intPoints.Count == 1 && intFaces.Count == 1)
                {

                    // The new instance uses the same symbol, is placed at the hit point on that
                    // face, and gets a zero reference direction.
                    var fi2 = _document.Create.NewFamilyInstance(intFaces[0], intPoints[0],
                            new XYZ(), familyInstance.Symbol);

                    DocumentManager.RegenerateDocument(_document);
                    // Parameters are copied before the original is deleted; the caller must use
                    // the returned instance, since the passed one no longer exists.
                    ElementInfoCS.CopyAllInstanceParameters(familyInstance, fi2);

                    ElementInfoCS.DeleteElement(familyInstance);
                    DocumentManager.RegenerateDocument(_document);

                    SetDistance2WallData(wall, fi2, mepCurve, distToWall);
                    changeMode = ChangeMode.NewInstance;
                    return fi2;
                }

                #endregion
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" MoveHanger(MEPCurve mepCurve, Wall wall, FamilyInstance familyInstance  ", exc);
            }

            return null;
        }
        /// <summary>
        /// Writes Distance To and an Angle parameter. The wall orientation is reversed whenever its
        /// angle to the hanger facing exceeds about π/2 − 0.001. For example, with an angle of π,
        /// π/2 − π is negative, so it flips and the angle is then measured against the reversed
        /// direction around the reversed curve direction.
        /// </summary>
        private void SetDistance2WallData(Wall wall, FamilyInstance familyInstance, MEPCurve mepCurve, double dist2Wall)
        {
            DocumentManager.RegenerateDocument(_document);
            ElementInfoCS.SetParameterValue(familyInstance, DistanceTo_ParameterName, dist2Wall);
            var vectorWall1 = wall.Orientation;
            if (Math.PI / 2 - familyInstance.FacingOrientation.AngleTo(vectorWall1) < 0.001)
            {
                vectorWall1 = wall.Orientation * -1;
            }
            var sourceCurve = MyGeometry.GetLocationCurveCurve(mepCurve);
            var vectorSource = (MyGeometry.GetVectorOfCurve(sourceCurve) * -1);
            var angle6 = familyInstance.FacingOrientation.AngleOnPlaneTo(vectorWall1, vectorSource);
            ElementInfoCS.SetParameterValue(familyInstance, Angle_ParameterName, angle6);
            DocumentManager.RegenerateDocument(_document);
        }
    /// <summary>
    /// Appends only the single entry of pointsData closest to point; an empty list adds nothing,
    /// and an exception such as a null list is logged instead of thrown.
    /// </summary>
    private void AddNearest(ref List<PointAndFace> nearest, List<PointAndFace> pointsData, XYZ point)
        {
            try
            {
                var pointsFasters = pointsData.OrderBy(a => point.DistanceTo(a.Point)).FirstOrDefault();
                if (pointsFasters != null)
                {
                    nearest.Add(pointsFasters);
                }
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" AddNearest(ref List<PointAndFace> nearest, List<PointAndFace> pointsData, XYZ point)  ", exc);
            }
        }
        /// <summary>
        /// Copies the curve's width and height onto the hanger's parameters carrying the same
        /// display labels. A square section (one distinct edge length) gets the width for both. A
        /// rectangle (two lengths) swaps width and height when the face hit along the hanger's
        /// facing has an edge equal to the curve width. Three or more lengths leave the parameters
        /// unchanged.
        /// </summary>
        private void SetWidthHeigth(MEPCurve mepCurve, XYZ pointOnLocationLine, FamilyInstance fi)
        {
            // LabelUtils gives the display label of the built-in parameters, and the instance
            // parameters are found by that label.
            var wName = LabelUtils.GetLabelFor(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
            var hName = LabelUtils.GetLabelFor(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);

            var facesMEPCurve = MyGeometry.GetFacesAll(mepCurve);

            var lc = MyGeometry.GetLocationCurveCurve(mepCurve);
            // Same edge filtering as in MoveHanger but without the planar-face and normal checks;
            // only edges collinear with the location curve are removed.
            var lines = facesMEPCurve.Select(face => new { face, faceLines = MyGeometry.GetLinesTessellated(_document.Application, face) })
                .SelectMany(a => a.faceLines, (a, lin) => new { a.face, lin })
                .Select(a => new { a.face, a.lin, coll = MyGeometry.IsCollinearCurves(a.lin, lc) });

            var lines5 = lines.Select(a => new
            {
                a.face,
                a.lin,
                a.coll,
                leng = Math.Round(a.lin.Length, 5),
            })
                .OrderBy(a => a.leng)
                .Where(a => !a.coll)
                .Select(a => new
                {
                    a.leng,
                    len = a.lin.Length,
                    a.lin,
                    a.face,
                }).ToList();

            // Distinct rounded lengths: a square duct gives one value, a rectangular duct two.
            var lengths = lines5.Select(item => item.leng).Distinct().ToList();

            if (lengths.Count == 1)
            {
                var h = ElementInfoCS.GetParameterValueAsDoubleNotNullable(mepCurve, BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
                ElementInfoCS.SetParameterValue(fi, wName, h);
                ElementInfoCS.SetParameterValue(fi, hName, h);
            }
            else if (lengths.Count == 2)
            {
                try
                {
                    // A bound segment between the location-line point and the point at
                    // FacingOrientation × 3000; faces it crosses determine which dimension the
                    // hanger faces.
                    var l1 = MyGeometry.NewLineBound(_commandData.Application.Application.Create,
                    pointOnLocationLine, fi.FacingOrientation * 3000);

                    var wid = ElementInfoCS.GetParameterValueAsDoubleNotNullable(mepCurve, BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
                    var hei = ElementInfoCS.GetParameterValueAsDoubleNotNullable(mepCurve, BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);

                    // Edges stay in ascending length order, so First picks the shortest edge of a
                    // face the segment crosses; First throws when none is crossed, and the empty
                    // catch skips the update.
                    var pp = lines5.Select(item => new
                    {
                        item,
                        points1 = MyGeometry.GetIntersections(l1, item.face)
                    })
                        .Where(a => a.points1 != null && a.points1.Count > 0)
                        .Select(a => a.item);

                    // The rounded edge length is compared with the width within 0.001; a match
                    // means the facing side spans the width, so width and height are exchanged on
                    // the hanger.
                    if (Math.Abs(pp.First().leng - wid) < 0.001)
                    {
                        ElementInfoCS.SetParameterValue(fi, wName, hei);
                        ElementInfoCS.SetParameterValue(fi, hName, wid);
                    }
                    else
                    {
                        ElementInfoCS.SetParameterValue(fi, wName, wid);
                        ElementInfoCS.SetParameterValue(fi, hName, hei);
                    }
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// Adds the distinct host curves of the given instances; an instance without a host, or
        /// whose host is not an MEPCurve, contributes nothing. Curves already in the list are not
        /// checked, so calling it on a non-empty list can add duplicates.
        /// </summary>
        private void GetMepCurves(ref List<MEPCurve> mepCurves, List<FamilyInstance> fis)
        {
            try
            {
                if (mepCurves == null) { mepCurves = new List<MEPCurve>(); }
                var uids = fis.Select(item => new { item, host = ElementInfoCS.GetHost(item) })
                .Select(item => new
                {
                    item,
                    id = (item.host != null) ? item.host.UniqueId : null,
                })
                .Where(a => a.id != null)
                .Select(a => a.id).ToList();

                // Distinct on UniqueId, so several hangers on one curve add the curve once.
                var uniqnmeps = uids.Distinct();

                foreach (var uniqnme in uniqnmeps)
                {
                    if ((ElementInfoCS.GetElement(_document, uniqnme)
                         is MEPCurve mepCurve))
                    {
                        mepCurves.Add(mepCurve);
                    }
                }
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" GetMepCurves(ref List<MEPCurve> mepCurves, List<FamilyInstance> fis)  ", exc);
            }
        }
        /// <summary>
        /// Appends the structural connection instances found near the curve whose host is that
        /// curve, skipping any already in the list by UniqueId; failures are logged and leave the
        /// list as filled so far.
        /// </summary>
        private void GetHangers(ref List<FamilyInstance> hangers, MEPCurve mepCurve)
        {
            try
            {
                if (hangers == null) { hangers = new List<FamilyInstance>(); }
                // Candidates come from a bounding-box search around the curve, and OfCategory is
                // called with the structural connection category. The host UniqueId check below is
                // what ties each kept instance to this curve.
                var hangersIds = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(mepCurve, true);
                hangersIds.OfCategory(catStructConnections);

                var uid = mepCurve.UniqueId;
                foreach (var a1 in hangersIds)
                {
                    // The Cast and ToList run for every candidate, so cost grows with candidates
                    // times hangers already found.
                    if (a1 is FamilyInstance aa1
                        && (aa1.Host != null)
                        && (aa1.Host.UniqueId == uid) && (!ElementInfoCS
                        .ContainsElementByUniqueId(hangers.Cast<Element>().ToList(), a1)))
                    {
                        hangers.Add(aa1);
                    }
                }
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" GetHangers(ref List<FamilyInstance> hangers, MEPCurve mepCurve)  ", exc);
            }
        }
        /// <summary>
        /// A non-empty pre-selection is handled as a batch; otherwise the user picks element and
        /// wall repeatedly until Esc at either prompt, which ends with Succeeded, as does any
        /// logged exception.
        /// </summary>
        public Result ProceedPick()
        {
            #region ProceedBatch

            var els = ElementInfoCS.GetElementsSelected(_commandData);


            if (els != null && els.Count > 0)
            {
                return ProceedBatch(els);
            }

            #endregion

            try
            {
                // Each pass starts with empty hangers and a null curve and wall, so nothing
                // carries over between picks.
                while (true)
                {
                    #region Declare

                    var hangers = new List<FamilyInstance>();
                    Wall wall = null;
                    MEPCurve mepCurve = null;

                    #endregion
                    #region Select first 

                    ISelectionFilter selfilter1 =
                        new ConnectionRotatedFilter();

                    string message1 = ML.GetString(message001) + ". " + ML.GetString(messageESC2Finish) + ".";
                    var element1 = SelectionUtils.PromptUserToSelectInModel(_commandData, ObjectType.Element,
                        selfilter1, message1, true);
                    if (element1 == null) { return Result.Succeeded; }

                    // For a picked hanger, its host curve is used only when exactly one curve
                    // resolves; otherwise mepCurve stays null and RotateRound takes its no-curve
                    // branch.
                    if (element1 is FamilyInstance fi1)
                    {
                        hangers.Add(fi1);

                        var mepCurves = new List<MEPCurve>();
                        GetMepCurves(ref mepCurves, hangers);

                        if (mepCurves.Count == 1)
                        { mepCurve = mepCurves[0]; }
                    }

                    // For a picked curve, all hangers hosted on it are processed together.
                    if (element1 is MEPCurve mepCurve1)
                    {
                        mepCurve = mepCurve1;

                        var fis = new List<FamilyInstance>();
                        GetHangers(ref fis, mepCurve1);

                        foreach (var fi in fis)
                        {
                            hangers.Add(fi);
                        }
                    }
                    #endregion
                    #region Select Wall

                    ISelectionFilter selfilter =
                        new Tallenex.Revit.LorroZo.Common.SelectionFilter.ElementCategoryFilter(new BuiltInCategory[] { BuiltInCategory.OST_Walls }, false);

                    string message = ML.GetString(messageSelectWall) + ". " + ML.GetString(messageESC2Finish) + ".";
                    XYZ point = null;
                    var element
                        = SelectionUtils.PromptUserToSelectInModel(_commandData, ObjectType.Element,
                        selfilter, message, out point, true);
                    // Esc at the wall prompt ends the command; a pick that is not a Wall leaves
                    // wall null.
                    if (element == null) { return Result.Succeeded; }
                    wall = element as Wall;
                    #endregion

                    // The active view is refreshed after each pair of picks so the user sees the
                    // result before the next prompt.
                    RotateRound(wall, mepCurve, hangers, point);
                    DocumentManager.RegenerateWithRefreshActiveView(_commandData);
                }
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" ProceedPick()  ", exc);
            }

            return Result.Succeeded;
        }
        /// <summary>
        /// Returns the vector from the hanger location to its projection on the host's location
        /// curve. When Connection Rotated is a double parameter of angle type, the location is
        /// first rotated about the reversed host curve direction by that angle. Any missing host,
        /// curve or projection gives null, and exceptions are logged and also give null.
        /// </summary>
        private XYZ GetOrientation(FamilyInstance familyInstance)
        {
            try
            {
                var doc1 = familyInstance.Document;
                var lp = MyGeometry.GetLocationPointPoint(familyInstance);
                if (lp == null) { return null; }
                var point10 = MyGeometry.XYZDuplicate(lp);
                var column = familyInstance.Host;
                if (column == null) { return null; }

                var hc = MyGeometry.GetLocationCurveCurve(column);

                if (hc == null) { return null; }
                var po = MyGeometry.GetPointProjected(hc, lp);
                if (po == null) { return null; }
                var angle = false;
                // The parameter is looked up on the instance or its type; the boolean passed by
                // reference is set by that lookup and not read here.
                var angleP = ElementInfoCS.GetParameter_InstanceOrType(familyInstance, ConnectionRotated_ParameterName,
                    ref angle);
                if (angleP != null && (angleP.StorageType == StorageType.Double) &&
                    (angleP.Definition.ParameterType == ParameterType.Angle))
                {
                    var angle1 = angleP.AsDouble();
                    var vectorColumn = MyGeometry.GetVectorOfCurve(hc) * -1;
                    point10 = MyGeometry.GetPointRotated(lp, po, vectorColumn, angle1);
                }

                // The vector points from the (possibly rotated) location toward the host axis.
                return MyGeometry.GetVector(point10, po);
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" aaaa  ", exc);
            }
            return null;
        }
        /// <summary>
        /// Positions a Face hanger perpendicular to a wall.
        /// </summary>
        /// <param name="familyInstance">Selected FamilyInstance.</param>
        /// <param name="wall"></param>
        /// <returns>True if wall connection successful.</returns>
        public bool ProceedHorizontal(FamilyInstance familyInstance, Element wall)
        {
            try
            {
                var doc1 = familyInstance.Document;
                // A missing location point fails at once; later failures before the write also
                // return false.
                var lp = MyGeometry.GetLocationPointPoint(familyInstance);
                if (lp == null) { return false; }
                var point10 = MyGeometry.XYZDuplicate(lp);
                XYZ ponWallLine;
                // A hosted hanger measures from the projection of its location onto the host's
                // location curve, and an unhosted one from its own location; a host without a
                // location curve fails.
                var colummn = familyInstance.Host;
                if (colummn != null)
                {
                    var locationCurveColumn1 = MyGeometry.GetLocationCurveCurve(colummn);
                    if (locationCurveColumn1 == null) { return false; }

                    ponWallLine = MyGeometry.GetPointProjected(locationCurveColumn1, lp);
                }
                else
                {
                    ponWallLine = point10;
                }

                if (ponWallLine == null) { return false; }

                RotatedFamilyAndConnection fCon
                  = new RotatedFamilyAndConnection(familyInstance);
                // The wall is hit along the hanger's facing direction through its location, and
                // the hit nearest the measuring point is used.
                var walllineFI = MyGeometry.NewLineUnbound(
                    _commandData.Application.Application.Create, lp, familyInstance.FacingOrientation);
                List<Face> intFaces = null;
                var intPoints0 = MyGeometry.GetIntersections(walllineFI, wall, ref intFaces);
                var ponll = intPoints0.Select(point => new
                {
                    point,
                    dist = ponWallLine.DistanceTo(point)
                })
                    .OrderBy(aa => aa.dist).Select(a => a.point).FirstOrDefault();//wallPoint
                if (ponll == null) { return false; }

                var vector = MyGeometry.GetVector(lp, ponll);

                vector.AngleTo(familyInstance.FacingOrientation);
                var angle1 = false;
                var angleP = ElementInfoCS.GetParameter_InstanceOrType(familyInstance, ConnectionRotated_ParameterName,
                    ref angle1);

                // The connector is pointed toward the wall only when Connection Rotated is a
                // double angle parameter; otherwise only the distance is written.
                if (angleP != null && (angleP.StorageType == StorageType.Double) &&
                    (angleP.Definition.ParameterType == ParameterType.Angle))
                { fCon.PointConnectorToDirection(vector); }
                // The distance is measured from the measuring point along the hanger-to-wall
                // vector; SetDistanceTo swallows its own errors, so true is returned even if that
                // write fails.
                SetDistanceTo(wall, vector, familyInstance, ponWallLine);

                return true;
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" aaaa  ", exc);
            }
            return false;
        }

        #endregion

    }
}
