/*
 * Finds hanger family instances on MEP curves (ducts and pipes), turns and moves them relative to
 * a wall the user picks, and writes the distance and angle to that wall into the hangers'
 * parameters. ProceedPick uses the current selection, passing it to ProceedBatch, or else loops
 * over interactive picks; both paths gather hangers and their host curves, ask for a wall and call
 * RotateRound. RotateRound handles one hanger at a time, each inside its own sub-transaction that
 * is committed or rolled back alone: non-vertical curves go to ProceedHorizontal, and round
 * vertical curves are rotated step by step about the axis until the measured angle stops changing.
 * MoveHanger and SetWidthHeigth carry the rectangular-profile branch, which snaps a hanger to a
 * side face, may replace it with a new instance on another face and copies the section size into
 * it. The document and command data are set once in the constructor and shared by every method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.StorageClasses;
using Tallenex.Revit.LE.Extentions.InsertElements.InsertElements;
using Tallenex.Revit.LE.Extentions.MEP.Utilities;
using Tallenex.Revit.LE.Extentions.Resources.ML;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Gui.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace Tallenex.Revit.LE.Extentions.MEP.Common
{
        ///проверка и исправление прокладок (хомутов)вдоль воздуховодов
    public class HangersManager
    {
        #region parameters
        /// <summary>
        /// These names are matched as strings against family parameters, so they must equal the
        /// names defined in the hanger families exactly; being public static non-readonly fields,
        /// any code can reassign them and the change applies to every instance of the class.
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

        private string _transactionName;
        private ExternalCommandData _commandData;
        /// <summary>
        /// Taken once from the active UI document at construction; every geometry query, element
        /// creation and regeneration in this class acts on this document.
        /// </summary>
        private Document _document;
               
        /// <summary>
        /// Определяем часть схемы для перемещения построений
        /// </summary>
        public enum ChangeMode
        {
            /// <summary>
            /// MoveHanger receives this by ref and only ever assigns it, setting NewInstance when
            /// it deleted the original hanger and created a replacement; RotateRound passes First,
            /// and after NewInstance calls MoveHanger again with Second on the replacement.
            /// </summary>
            Undefined,
            First,
            Second,
            NewInstance
        }
        /// <summary>
        /// GetHangers uses this category to narrow its bounding-box collector, so there only
        /// structural connection elements are treated as hangers.
        /// </summary>
        private BuiltInCategory catStructConnections = BuiltInCategory.OST_StructConnections;

        public HangersManager(
            ExternalCommandData commandData,
            string transactionName)
        {
            _transactionName = transactionName;
            _commandData = commandData;
            // Requires an open active document: if ActiveUIDocument is null, this line throws a
            // NullReferenceException and the manager is never built.
            _document = _commandData.Application.ActiveUIDocument.Document;
        }

        /// <summary>
        /// Перемещение коннекторов вдоль фасадных поверхностей воздуховодов
        /// по селектированному или указанному объекту.
        /// если указаны сами воздуховоды, то либо исправление всех коннекторов каждого
        /// либо исправление выбранных коннекторов
        /// </summary>
        /// <param name="els"></param>
        /// <returns></returns>
        public Result ProceedBatch(List<Element> els)
        {
            Wall wall = null;
            List<MEPCurve> mepCurves = new List<MEPCurve>();
            List<FamilyInstance> hangers = new List<FamilyInstance>();
            // Once a second wall is seen, wall is reset to null and this flag stops any later wall
            // from being taken; the user's wall pick below overwrites wall in every case.
            bool moreThenOneWall = false;

            //Получаем данные
            foreach (Element e in els)
            {
                Wall w = e as Wall;
                if (w != null && !moreThenOneWall)
                {
                    if (wall == null)
                    {
                        wall = w;
                    }
                    else
                    {
                        wall = null;
                        moreThenOneWall = true;
                    }
                }
                MEPCurve m = e as MEPCurve;
                if (m != null)
                {
                    mepCurves.Add(m);
                }
                // A family instance counts as a hanger when its host is an MEPCurve or when it has
                // no host at all; instances hosted by anything else, such as a floor, are ignored.
                FamilyInstance fi = e as FamilyInstance;
                if (fi != null)
                {
                    var host = fi.GetHost();
                    if (host != null)
                    {
                        MEPCurve m2 = host as MEPCurve;
                        if (m2 != null)
                            hangers.Add(fi);
                    }
                    else
                        hangers.Add(fi);
                }
            }
            //Если не был указан мэп объект, то пытаемся получить его
            if (mepCurves.Count == 0)
                GetMepCurves(ref mepCurves, hangers);

            //Если не удалось определить хомуты для всех мэп объектов, то пытаемся получить их
            if (hangers.Count == 0)
            {
                // Hangers of each curve are gathered only when the selection held none, so if the
                // user picked some hangers, just those are processed, even on curves that were
                // also selected directly.
                foreach (MEPCurve mepCurve in mepCurves)
                {
                    GetHangers(ref hangers, mepCurve);
                }
            }

            // Prompt the user for reference plane
            ISelectionFilter catFilter = new Tallenex.Revit.LE.Extentions.Common.SelectionFilter.ElementCategoryFilter(
                new BuiltInCategory[] { BuiltInCategory.OST_Walls }, false);
            string plMessage = ML.GetString(Tallenex.Revit.LE.Extentions.Resources.ML.HangersManager.messageSelectWall) + ". " + 
                ML.GetString(Tallenex.Revit.LE.Extentions.Resources.ML.HangersManager.messageESC2Finish) + ".";

            //ищем пересечения с поверхностями стен
            XYZ pickedPoint = null;
            // Picking is limited to walls and the clicked point comes back through pickedPoint,
            // which MoveHanger later uses to choose between wall hits; a null result (Esc) ends
            // the command as Succeeded, while a non-wall result cancels it.
            Element refer = SelectionUtils.PromptUserToSelectInModel(_commandData,
                ObjectType.Element, catFilter, plMessage, out pickedPoint, true);
            if (refer == null)
            {
                return Result.Succeeded;
            }
            wall = refer as Wall;
            if (wall == null)
            {
                return Result.Cancelled;
            }
            ProgressUtilities.ShowByCode("messgeUpdatingProject");

            //Основная программа
            string countStr = mepCurves.Count.ToString();
            int currentElementIndex = 0;
            // The progress bar is sized by the number of curves, and each loop pass below advances
            // it once and shows "n / total".
            Progress.ProgressInit(mepCurves.Count);
            // This covers a selection that held only hangers whose hosts are not MEPCurves, or
            // unhosted hangers: RotateRound is called once with a null curve for the whole hanger
            // list.
            if (mepCurves == null || mepCurves.Count <= 0)
            {
                if (hangers == null || hangers.Count == 0)
                {
                    return Result.Cancelled;
                }
                RotateRound(wall, null, hangers, pickedPoint);
            }
            foreach (MEPCurve mepCurve in mepCurves)
            {
                currentElementIndex++;
                Progress.ProgressNext();
                Progress.SetComment(currentElementIndex.ToString() +
                    " / " + countStr);
                string uid = mepCurve.UniqueId;
                // Keeps the hangers whose host UniqueId equals this curve's; an unhosted hanger
                // maps to an empty id and never matches. Example: with two hangers on duct A and
                // one unhosted, duct A's pass gets the two hosted ones.
                List<FamilyInstance> newHangers = hangers.Select(item =>
                    new { item, host = item.GetHost() })
                    .Select(a => new
                    {
                        a.item,
                        id = a.host == null ? "" : a.host.UniqueId
                    })
                    .Where(a => a.id == uid)
                    .Select(a => a.item).ToList();

                RotateRound(wall, mepCurve, newHangers, pickedPoint);
            }
            Progress.SetComment("");
            // Switches the progress display once all curves are done.
            Progress.ProgressMargue();

            return Result.Succeeded;
        }
        /// <summary>
        /// поворот и перемещение хомутов вокруг воздуховодов
        /// </summary>
        /// <param name="wall"></param>
        /// <param name="mepCurve"></param>
        /// <param name="hangers"></param>
        /// <param name="pickedPoint"></param>
        private void RotateRound(Wall wall, MEPCurve mepCurve, List<FamilyInstance> hangers, XYZ pickedPoint)
        {
            // With no location curve, each hanger goes through ProceedHorizontal whatever it
            // returns, followed by one regeneration; no sub-transaction is opened on this path.
            Curve lc = mepCurve.GetLocationCurveCurve();
            if (lc == null)
            {
                //выборка не для воздуховодов
                foreach (FamilyInstance hanger in hangers)
                    ProceedHorizontal(hanger, wall);

                DocumentManager.RegenerateDocument(_document);
                return;
            }
            XYZ lcVector = lc.GetVectorOfCurve();
            // Makes the axis direction point downward: an angle to +Z below 90° means the
            // direction climbs, so it is negated. Example: (0,0,1) has angle 0 and becomes
            // (0,0,-1); a level curve has an angle of exactly π/2 and keeps its direction.
            if (XYZ.BasisZ.AngleTo(lcVector) < Math.PI / 2)
            {
                lcVector = lcVector * -1;
            }

            XYZ faceVector = wall.Orientation;
            // The vector from a hanger to the wall, computed from the first hanger that reaches
            // the probe below and then reused for every later hanger in this call.
            XYZ pp = null;

            ConnectorProfileType shape = mepCurve.GetShape();
            // Only round and rectangular profiles go on; a rectangular curve running vertically
            // returns here without touching any hanger.
            if (shape != ConnectorProfileType.Round &&
            shape != ConnectorProfileType.Rectangular ||
            shape == ConnectorProfileType.Rectangular && lcVector.IsVertical())
            {
                return;
            }
            foreach (var fi1 in hangers)
            {
                var hnc = new RotatedFamilyAndConnection(fi1);

                // A separate sub-transaction per hanger means a failure rolls back only that
                // hanger's changes and leaves the ones already committed in place.
                SubTransaction subTransaction = SubTransactionUtilities.Start(_document);
                // Holds the angle measured on the previous pass; the loop stops once a new angle
                // matches it within 0.0001. On the first pass it holds this starting value
                // instead.
                double angl2 = 18.84955592153876;
                try
                {
                    // Counts passes for this hanger; the round-profile half-turn rule below
                    // applies only while k is 20 or less.
                    int k = 0;
                    while (true)
                    {
                        k++;
                        var lp = fi1.GetLocationPointPoint();
                        // tp is the hanger location projected onto the curve axis: the centre of
                        // rotation and the point the distance is measured from.
                        var tp = lc.GetPointProjected(lp);
                        if (pp == null)
                        {
                            // An unbound line through the hanger along the wall normal is
                            // intersected with the wall; the hit nearest the hanger defines pp as
                            // the hanger-to-wall vector.
                            Line probeLine = MyGeometry.NewLineUnbound(
                                _commandData.Application.Application.Create,
                                lp, faceVector);

                            List<Face> faces = null;
                            var pps = probeLine.GetIntersections(wall, ref faces);
                            var point = pps
                                .Select(item => new { item, dist = lp.DistanceTo(item) })
                                .OrderBy(a => a.dist)
                                .Select(item => item.item).FirstOrDefault();
                            pp = lp.GetVector(point);
                        }

                        // Non-vertical curves are handled in one pass: ProceedHorizontal's result
                        // decides between commit and rollback, then the loop exits.
                        if (!lcVector.IsVertical())
                        {

                            if (ProceedHorizontal(fi1, wall))
                            {
                                SubTransactionUtilities.Commit(subTransaction);
                            }
                            else
                            {
                                SubTransactionUtilities.RollBack(subTransaction);
                            }
                            break;
                        }
                        // A null connection orientation rolls back and skips this hanger, leaving
                        // it untouched.
                        XYZ hangerLocation = hnc.GetConnectionOrientation();

                        if (hangerLocation == null)
                        {
                            SubTransactionUtilities.RollBack(subTransaction);
                            break;
                        }

                        // Angle from the wall direction to the hanger's connection direction,
                        // measured in the plane normal to the downward axis; it is the amount the
                        // hanger still has to turn.
                        double angle = pp.AngleOnPlaneTo(hangerLocation, lcVector);
                        // For round sections, an angle within 0.0001 of π becomes π/2 during the
                        // first 20 passes, so a hanger facing exactly away turns a quarter turn
                        // per pass instead of a half turn; after 20 passes π is used as measured.
                        if (shape == ConnectorProfileType.Round &&
                            Math.Abs(Math.PI - angle) < 0.0001
                            && k <= 20)
                            angle = Math.PI / 2;

                        //соблюдение порогового значения
                        if (Math.Abs(angl2 - angle) < 0.0001)
                        {
                            // Two passes in a row gave the same angle, so the position is taken as
                            // settled: the wall distance is written from the axis point and the
                            // hanger's changes are committed.
                            SetDistanceTo(wall, faceVector, fi1, tp);
                            DocumentManager.RegenerateDocument(_document);
                            SubTransactionUtilities.Commit(subTransaction);
                            break;
                        }
                        angl2 = angle;
                        XYZ aftRotationsPoint = null;
                        bool isFinished = false;

                        switch (shape)
                        {
                            case ConnectorProfileType.Round:
                                // Only vertical curves reach this point, so rotating the location
                                // about global Z through tp turns the hanger around the duct axis
                                // by the measured angle.
                                aftRotationsPoint = lp.GetPointRotated(tp, XYZ.BasisZ,
                                    angle);
                                break;

                            case ConnectorProfileType.Rectangular:
                                // The rectangular case always ends the loop after one pass: a
                                // hanger returned by MoveHanger gets the section size and is
                                // committed, possibly after a second MoveHanger call on a
                                // replacement instance, and a null result rolls back.
                                var chMode = ChangeMode.First;
                                var famInstNEW = MoveHanger(mepCurve, wall, fi1, tp,
                                                    lcVector, pickedPoint, ref chMode);


                                if (famInstNEW != null)
                                {
                                    SetWidthHeigth(mepCurve, tp, famInstNEW);

                                    DocumentManager.RegenerateDocument(_document);

                                    if (chMode == ChangeMode.NewInstance)
                                    {
                                        chMode = ChangeMode.Second;
                                        famInstNEW = MoveHanger(mepCurve, wall, famInstNEW, tp,
                                          lcVector, pickedPoint, ref chMode);
                                    }
                                    SubTransactionUtilities.Commit(subTransaction);
                                }
                                else
                                {
                                    SubTransactionUtilities.RollBack(subTransaction);
                                }
                                isFinished = true;
                                break;
                        }
                        if (isFinished)
                            break;

                        // Moves the hanger by the offset between its old and rotated positions;
                        // the next pass measures the angle again from the new position.
                        XYZ vect = aftRotationsPoint - lp;
                        ElementTransformUtilities.MoveElement(fi1, vect, true);
                    }
                }
                catch 
                {
                    // Any exception rolls back this hanger's sub-transaction, and processing goes
                    // on with the next hanger.
                    SubTransactionUtilities.RollBack(subTransaction);
                }
            }
        }

        /// <summary>
        /// Установка расстояния
        /// </summary>
        /// <param name="wall"></param>
        /// <param name="vector"></param>
        /// <param name="fi1"></param>
        /// <param name="ponll"></param>
        private void SetDistanceTo(
            Element wall,
            XYZ vector,
            FamilyInstance fi1,
            XYZ ponll)
        {
            // Shoots an unbound line from the axis point ponll along vector into the wall and
            // stores the distance to the nearest hit in the "Distance to Wall" parameter. Example:
            // hits at 2.5 and 3.0 internal units (feet) from ponll store 2.5. Any exception is
            // swallowed, and the document is regenerated both before and after.
            try
            {

                DocumentManager.RegenerateDocument(_document);
                //поиск расстояния до плоскостей смежных с воздуховодом
                var probeLine = MyGeometry.NewLineUnbound(_commandData.Application.Application.Create,
                                                ponll, vector);
                List<Face> faces2 = null;
                var pp = probeLine.GetIntersections(wall, ref faces2);
                var point2 = pp
                    .Select(item => new { item, dist = ponll.DistanceTo(item) })
                    .OrderBy(a => a.dist)
                    .Select(item => item.item).FirstOrDefault();

                // With no intersection the parameter keeps its current value.
                if (point2 != null)
                {
                    double dist = ponll.DistanceTo(point2);
                    Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.SetParameterValue(
                        fi1, DistanceToWall_ParameterName, dist);
                }
            }
            catch { }
            DocumentManager.RegenerateDocument(_document);
        }
        /// <summary>
        /// Перемещение объекта в плоскости и 
        /// Поворот объекта
        /// </summary>
        /// <param name="mepCurve"></param>
        /// <param name="wall"></param>
        /// <param name="familyInstance"></param>
        /// <returns></returns>
        private FamilyInstance MoveHanger(MEPCurve mepCurve,
            Wall wall,
            FamilyInstance familyInstance,
            XYZ pointOnLocationLine,
            XYZ lcVector,
            XYZ pickedPoint,
            ref ChangeMode changeMode)
        {
            try
            {
                // Snaps the hanger to the middle of the nearest side face at the axis point's
                // height, picks the wall side nearest the user's click, and either writes the wall
                // data when the hanger already faces it or recreates the hanger on the face that
                // does. Returns null when any step fails.
                var lp = familyInstance.GetLocationPointPoint();
                var faces = mepCurve.GetFacesAll();

                // Расстояние до нижней плоскости
                double midL = pointOnLocationLine.Z;

                // The axis point's Z (midL) is the height every face edge is flattened to below,
                // so the stored lines lie in the horizontal plane through the axis point.
                Curve curveLocation
                    = mepCurve.GetLocationCurveCurve();
                // Tessellates every face of the curve into lines, drops lines collinear with the
                // axis, non-planar faces and faces whose normal is parallel to the axis (the end
                // caps), and orders the rest by length rounded to 5 places, keeping each face's
                // endpoints and normal.
                var res = faces
                    .Select(face => new { face, planar = face as PlanarFace })
                    .Select(a => new
                    {
                        a.face,
                        a.planar,
                        lines = MyGeometry.GetLinesTessellated(_document.Application, a.face)
                    })
                    .SelectMany(a => a.lines, (a, lin) => new { a.face, a.planar, lin })
                    .Select(a => new
                    {
                        a.face,
                        a.planar,
                        a.lin,
                        col = a.lin.IsCollinearCurves(curveLocation),
                        leng = Math.Round(a.lin.Length, 5)
                    })
                    .Select(a => new
                    {
                        a.face,
                        a.planar,
                        a.lin,
                        a.col,
                        a.leng,
                        vectCol = a.planar == null || lcVector.IsCollinearVectors(a.planar.Normal, 0.001),
                        faceNormal = a.planar == null ? null : a.planar.Normal
                    })
                    .OrderBy(a => a.leng)
                    .Where(a => !a.col && a.planar != null && !a.vectCol)
                    .Select(a => new
                    {
                        a.leng,
                        lenseg = a.lin.Length,
                        line = a.lin,
                        a.face,
                        p0 = MyGeometry.GetEndPoint(a.lin, 0),
                        p1 = MyGeometry.GetEndPoint(a.lin, 1),
                        a.faceNormal
                    })
                    .ToList();

                // The face the hanger is hosted on; a missing or non-planar face makes the method
                // return null, which the caller treats as a rollback.
                PlanarFace hostFace = MyGeometry.GetGeometryObjectFromFamilyInstanceHostFace(familyInstance) as PlanarFace;
                if (hostFace == null)
                {
                    return null;
                }
                XYZ faceVector = hostFace.Normal;

                //средние линии граней в плоскости точки на оси воздуховода
                Dictionary<Line, PlanarFace> fff = new Dictionary<Line, PlanarFace>();
                // Each edge is dropped to height midL and projected onto a line through its own
                // midpoint, giving a segment at axis height; a segment that IsOnCurve places on an
                // already stored one is skipped, so the dictionary maps one segment per side to
                // its face.
                foreach (var item in res)
                {
                    XYZ sp = new XYZ(item.p0.X, item.p0.Y, midL);
                    XYZ ep = new XYZ(item.p1.X, item.p1.Y, midL);
                    XYZ middlePoint = MyGeometry.GetMiddlePoint(sp, ep);
                    XYZ direction = item.p0.GetVector(item.p1);
                    Line unboundLine = MyGeometry.NewLineUnbound(
                        _commandData.Application.Application.Create, middlePoint, direction);
                    XYZ projectedStart = unboundLine.GetPointProjected(sp);
                    XYZ projectedEnd = unboundLine.GetPointProjected(ep);
                    Line curveMiddle = MyGeometry.NewLineBound(
                        _commandData.Application.Application.Create, projectedStart, projectedEnd);

                    bool isFind = false;
                    foreach (var keyValuePair in fff)
                    {
                        if (curveMiddle.IsOnCurve(keyValuePair.Key))
                        {
                            isFind = true;
                            break;
                        }
                    }
                    if (isFind) continue;
                    PlanarFace planarFace = item.face as PlanarFace;
                    if (planarFace != null)
                        fff.Add(curveMiddle, planarFace);
                }
                // For each stored face, an unbound line from the axis point along the face normal
                // is intersected with that face; only faces hit exactly once are kept, sorted by
                // the hit's distance from the hanger, nearest first.
                var neww = fff
                    .Select(item => new { item, normal = item.Value.Normal })
                    .Select(a => new
                    {
                        a.item,
                        a.normal,
                        l5 = MyGeometry.NewLineUnbound(_commandData.Application.Application.Create,
                            pointOnLocationLine, a.normal)
                    })
                    .Select(a => new { a.item, a.normal, pointsInt = a.l5.GetIntersections(a.item.Value) })
                    .Select(a => new
                    {
                        a.item,
                        a.normal,
                        mp = a.pointsInt != null && a.pointsInt.Count == 1 ? a.pointsInt[0] : null
                    })
                    .Select(a => new
                    {
                        a.item,
                        a.normal,
                        a.mp,
                        dist = a.mp != null ? lp.DistanceTo(a.mp) : -100.0
                    })
                    .Where(a => a.mp != null && a.dist > -0.001)
                    .OrderBy(a => a.dist)
                    .Select(a => new { a.dist, a.normal, a.mp, a.item })
                    .ToList();

                // First throws when no face qualified; the catch below logs that and returns null.
                XYZ midPoint = neww.First().mp;
                // смещаем объект точку midPoint
                if (lp.DistanceTo(midPoint) > 0.01)
                {
                    //Ищем нормаль лоинии, наиболее коллинеарную нормали объекта
                    var alignedCandidates = neww
                        .Select(item => new { item, angleq = faceVector.AngleTo(item.normal) })
                        .Where(a => a.angleq < 0.001)
                        .Select(a => new { a.angleq, a.item })
                        .ToList();
                    // If any face normal lies within 0.001 rad of the hanger's host-face normal,
                    // the nearest such face wins over the nearest face overall, so the hanger
                    // stays on its own side; it is moved only when more than 0.01 away.
                    if (alignedCandidates.Count != 0)
                    {
                        midPoint = alignedCandidates[0].item.mp;
                    }

                    ElementTransformUtilities.MoveElement(
                        familyInstance, midPoint - lp, true);

                    DocumentManager.RegenerateDocument(_document);
                    // The location is read again after the move, because the rotation step below
                    // uses the new position.
                    lp = familyInstance.GetLocationPointPoint();
                }

                // Gathers one face per normal direction, treating normals as the same when
                // IsCollinearVectors matches them within 0.001.
                var longness = new Dictionary<XYZ, PlanarFace>();
                foreach (var pair in fff)
                {
                    bool isFind = false;
                    foreach (var auditoriesLongness in longness)
                    {
                        if (pair.Value.Normal.IsCollinearVectors(auditoriesLongness.Key, 0.001))
                        {
                            isFind = true;
                            break;
                        }
                    }
                    if (!isFind)
                        longness.Add(pair.Value.Normal, pair.Value);
                }

                // Exactly two distinct normal directions are required; any other count returns
                // null, leaving the hanger as moved above.
                if (longness.Count != 2)
                {
                    return null;
                }
                // Lines from the axis point along both normals hit the wall; AddNearest keeps the
                // nearest hit of each, and of those the one nearest the user's click gives the
                // wall direction.
                Line l2 = MyGeometry.NewLineUnbound(_commandData.Application.Application.Create,
                        pointOnLocationLine, longness.ElementAt(0).Value.Normal);
                Line l21 = MyGeometry.NewLineUnbound(_commandData.Application.Application.Create,
                        pointOnLocationLine, longness.ElementAt(1).Value.Normal);
                var point11 = l2.GetIntersections(wall);
                var point22 = l21.GetIntersections(wall);
                var array33 = new List<PointAndFace>();
                AddNearest(ref array33, point11, pointOnLocationLine);
                AddNearest(ref array33, point22, pointOnLocationLine);
                var point = array33.OrderBy(a => pickedPoint.DistanceTo(a.Point))
                                        .FirstOrDefault();
                var vector = pointOnLocationLine.GetVector(point.Point);
                double distance = pointOnLocationLine.DistanceTo(point.Point);
                // Angle from the axis-to-wall vector to the hanger's facing, measured around the
                // downward axis, with the distance taken along that vector.
                var angle = vector.AngleOnPlaneTo(familyInstance.FacingOrientation,
                                                lcVector);

                // When the hanger already faces the wall, only the distance and angle parameters
                // are written and the same instance is returned; changeMode is left unchanged.
                if (MyGeometry.IsAngle0(angle))
                {
                    SetDistance2WallData(wall, familyInstance, mepCurve, distance);

                    return familyInstance;
                }
                double delt = 0.001;
                // Only quarter, half and three-quarter turns (within 0.001 rad) lead to
                // re-placement; any other angle falls through to return null.
                if (Math.Abs(Math.PI / 2 - angle) < delt ||
                   Math.Abs(Math.PI - angle) < delt ||
                   Math.Abs(Math.PI * 1.5 - angle) < delt)
                {
                    // делаем поворот и изменения
                    var dp = lp.GetPointRotated(
                                            pointOnLocationLine,
                                            lcVector,
                                       angle);
                    // The hanger location rotated about the axis by the angle gives the direction
                    // of the target side. Example: at π/2 it points to the adjacent side of the
                    // rectangle.
                    XYZ direct = pointOnLocationLine.GetVector(dp);

                    Line probeLine = MyGeometry.NewLineBound(_commandData.Application.Application.Create,
                                          pointOnLocationLine,
                                          pointOnLocationLine + direct * 3000);
                    List<Face> faces2 = null;
                    var pp = probeLine.GetIntersections(mepCurve, ref faces2);

                    // A bound ray 3000 units long from the axis must cross the curve's surface
                    // exactly once, on one face; otherwise nothing is created and null is
                    // returned.
                    if (pp.Count == 1 && faces2.Count == 1)
                    {
                        // The replacement is built from the same symbol on the hit face and point,
                        // takes all instance parameters from the old hanger, and the old hanger is
                        // then deleted, so the caller must go on with the returned instance.
                        var newFamilyInstance = _document.Create
                                    .NewFamilyInstance(faces2[0],
                                       pp[0],
                                       new XYZ(),
                                       familyInstance.Symbol);
                        DocumentManager.RegenerateDocument(_document);
                        ElementInfoCS.CopyAllInstanceParameters(familyInstance, newFamilyInstance);

                        ElementInfoCS.DeleteElement(familyInstance);
                        DocumentManager.RegenerateDocument(_document);
                        SetDistance2WallData(wall, newFamilyInstance, mepCurve, distance);
                        changeMode = ChangeMode.NewInstance;
                        return newFamilyInstance;
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and the method returns null, which leads the caller to
                // roll back.
                DebugUtilities.WriteLine(
                    " MoveHanger(MEPCurve mepCurve, Wall wall, FamilyInstance familyInstance  ",
                    ex);
            }
            return null;
        }


        /// <summary>
        /// Writes the distance from the axis to the wall into "Distance To" and the facing's angle
        /// to the wall normal into "Angle", measured around the reversed curve direction.
        /// </summary>
        private void SetDistance2WallData(Wall wall, 
                            FamilyInstance familyInstance, 
                            MEPCurve mepCurve,
                            double dist2Wall)
        {
            DocumentManager.RegenerateDocument(_document);
            familyInstance.SetParameterValue(DistanceTo_ParameterName, dist2Wall);

            var wallOrientation = wall.Orientation;
          
            // When the facing and the wall normal are more than about a right angle apart (π/2 −
            // angle below 0.001), the wall normal is reversed. Example: a facing exactly opposite
            // the normal gives angle π, so the normal flips and the stored Angle becomes 0.
            if (Math.PI / 2 - familyInstance.FacingOrientation.AngleTo(wallOrientation) < 0.001)
            {
                wallOrientation = wall.Orientation * -1;
            }
            var mepCurveLine = mepCurve.GetLocationCurveCurve();
            var vectorMepCurve = (mepCurveLine.GetVectorOfCurve()) * -1;

            double angle4Facing = familyInstance.FacingOrientation.
                                        AngleOnPlaneTo(wallOrientation, vectorMepCurve);

            familyInstance.SetParameterValue(Angle_ParameterName, angle4Facing);

            DocumentManager.RegenerateDocument(_document);
        }
        private void AddNearest(
       ref List<PointAndFace> nearest,
       List<PointAndFace> pointsData,
       XYZ point)
        {
            try
            {
                // Appends the entry of pointsData nearest to point; an empty list adds nothing,
                // and a null list makes LINQ throw, which is caught and logged.
                var d = pointsData
                    .OrderBy(a => point.DistanceTo(a.Point))
                    .FirstOrDefault();
                if (d != null)
                {
                    nearest.Add(d);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(
                   " AddNearest(ref List<PointAndFace> nearest, List<PointAndFace> pointsData, XYZ point)  ",
                      ex);
            }
        }
        /// <summary>
        /// простановка размеров  ConnectorProfileType.Rectangular)
        /// </summary>
        /// <param name="mepCurve"></param>
        /// <param name="pointOnLocationLine"></param>
        /// <param name="fi"></param>
        private void SetWidthHeigth(MEPCurve mepCurve, XYZ pointOnLocationLine, FamilyInstance fi)
        {
            // The parameter labels of the duct's height and width serve as the hanger parameter
            // names, so the hanger family's parameters must carry the same names as these labels.
            string h_length = LabelUtils.GetLabelFor(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
            string w_length = LabelUtils.GetLabelFor(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);

            var faces = mepCurve.GetFacesAll();
            var lc = mepCurve.GetLocationCurveCurve();

            // Tessellated face edges that are not collinear with the axis, with lengths rounded to
            // 5 places; the number of distinct lengths tells a square section (one) from a
            // rectangular one (two).
            var segments = faces
                            .Select(face => new { face, lines = MyGeometry.GetLinesTessellated(_document.Application, face) })
                            .SelectMany(a => a.lines, (a, lin) => new { a.face, lin })
                            .Select(a => new { a.face, a.lin, coll = a.lin.IsCollinearCurves(lc) })
                            .Select(a => new { a.face, a.lin, a.coll, leng = Math.Round(a.lin.Length, 5) })
                            .OrderBy(a => a.leng)
                            .Where(a => !a.coll)
                            .Select(a => new
                            {
                                a.leng,
                                lenseg = a.lin.Length,
                                line = a.lin,
                                a.face
                            })
                            .ToList();

            var result = segments
                            .Select(a => a.leng)
                            .Distinct().ToList();


            // Square section: both hanger parameters get the duct height. Example: a 0.5 by 0.5
            // duct yields one distinct length, so Height and Width are both 0.5.
            if (result.Count == 1)
            {
                double sideLength
                    = mepCurve.GetParameterValueAsDoubleNotNullable(
                        BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
                Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.SetParameterValue(
                    fi, h_length,
                    sideLength);


                Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.SetParameterValue(
                    fi, w_length,
                    sideLength);


                return;
            }

            // Any count other than one or two distinct lengths sets nothing.
            if (result.Count == 2)
            {
                try
                {
                    // A ray of 3000 units from the axis along the hanger's facing finds the face
                    // it crosses; First throws when none is crossed, and the empty catch then
                    // leaves both parameters unset.
                    Line l1 = MyGeometry.NewLineBound(_commandData.Application.Application.Create,
                                     pointOnLocationLine,
                                     pointOnLocationLine + fi.FacingOrientation * 3000);

                    double dimH = mepCurve.GetParameterValueAsDoubleNotNullable(
                        BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
                    double dimW = mepCurve.GetParameterValueAsDoubleNotNullable(
                        BuiltInParameter.RBS_CURVE_WIDTH_PARAM);

                    var hitSegment = segments
                            .Select(item => new { item, lin2 = l1.GetIntersections(item.face) })
                            .Where(a => a.lin2 != null ? a.lin2.Count > 0 : false)
                            .Select(item => item.item).First();

                    // When the crossed face's edge length equals the duct height, the hanger's
                    // values are swapped. Example: on a duct 2 wide and 1 high, a hit edge of
                    // length 1 gives the hanger Height 2 and Width 1.
                    if (Math.Abs(hitSegment.leng - dimH) < 0.001)
                    {
                        Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.SetParameterValue(
                            fi, h_length, dimW);

                        Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.SetParameterValue(
                            fi, w_length,
                            dimH);
                    }
                    else

                    {
                        Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.SetParameterValue(
                            fi, h_length, dimH);

                        Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.SetParameterValue(
                            fi, w_length, dimW);
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// Получение всех мэплайнов по set хомутов
        /// </summary>
        /// <param name="mepCurves"></param>
        /// <param name="fis"></param>
        private void GetMepCurves(ref List<MEPCurve> mepCurves, List<FamilyInstance> fis)
        {
            try
            {
                //Получаем все уникальные id хоста
                if (mepCurves == null)
                {
                    mepCurves = new List<MEPCurve>();
                }

                // Collects the distinct host UniqueIds of the given instances, skipping unhosted
                // ones; each is looked up in the document, and only MEPCurve hosts are appended to
                // the caller's list.
                var ids = fis
                    .Select(item => new { item, host = item.GetHost() })
                    .Select(a => new { a.item, id = a.host != null ? a.host.UniqueId : null })
                    .Where(a => a.id != null)
                    .Select(a => a.id)
                    .Distinct().ToList();

                foreach (string idStr in ids)
                {
                    var el = ElementInfoCS.GetElement(_document, idStr);
                    MEPCurve item = el as MEPCurve;
                    if (item != null)
                        mepCurves.Add(item);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(
                   " GetMepCurves(ref List<MEPCurve> mepCurves, List<FamilyInstance> fis)  ",
                      ex);
            }
        }
        /// <summary>
        /// получение всех хомутов хоста
        /// </summary>
        /// <param name="hangers"></param>
        /// <param name="mepCurve"></param>
        private void GetHangers(
            ref List<FamilyInstance> hangers,
            MEPCurve mepCurve)
        {
            try
            {
                if (hangers == null)
                {
                    hangers = new List<FamilyInstance>();
                }

                // Candidates come from a bounding-box collector around the curve, limited to
                // structural connections; an instance is added only when its Host has the curve's
                // UniqueId and it is not already in the list.
                var hostId = mepCurve.UniqueId;
                var collector = mepCurve.GetFilteredElementCollectorByBoundingBoxXYZ(true);
                collector.OfCategory(catStructConnections);
                foreach (Element e in collector)
                {
                    FamilyInstance fi = e as FamilyInstance;
                    if (fi != null)
                    {
                        if (fi.Host != null && fi.Host.UniqueId == hostId
                            && !Tallenex.Revit.LE.Extentions.Common.ElementInfoCS
                            .ContainsElementByUniqueId(hangers.Cast<Element>().ToList(), e))
                        {
                            hangers.Add(fi);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(
                   " GetHangers(ref List<FamilyInstance> hangers, MEPCurve mepCurve)  ",
                      ex);
            }
        }
        public Result ProceedPick()
        {
            //если pick set
            var fagis = ElementInfoCS.GetElementsSelected(_commandData);
            // A non-empty selection is processed as one batch and the method returns; otherwise
            // the interactive loop runs until the user presses Esc at either prompt.
            if (fagis != null && fagis.Count > 0)
            {
                return ProceedBatch(fagis);
            }
            try
            {
                while (true)
                {
                    List<FamilyInstance> hangers = new List<FamilyInstance>();
                    Wall wall = null;
                    MEPCurve mepCurve = null;

                    // Prompt the user для выбора соединения хомута или воздуховода
                    ISelectionFilter classFilter2 = new ConnectionRotatedFilter();
                    string plMessage = ML.GetString(Tallenex.Revit.LE.Extentions.Resources.ML.HangersManager.message001) + ". " + 
                        ML.GetString(Tallenex.Revit.LE.Extentions.Resources.ML.HangersManager.messageESC2Finish) + ".";
                    var refer = SelectionUtils.PromptUserToSelectInModel(_commandData,
                        ObjectType.Element,
                        classFilter2, plMessage, true);
                    if (refer == null)
                    {
                        return Result.Succeeded;
                    }
                    //Если коннектор
                    FamilyInstance famInst = refer as FamilyInstance;
                    // For a picked hanger, its host curve is used only when exactly one MEPCurve
                    // is found; otherwise mepCurve stays null for RotateRound.
                    if (famInst != null)
                    {
                        hangers.Add(famInst);
                        List<MEPCurve> lm = new List<MEPCurve>();
                        this.GetMepCurves(ref lm, hangers);
                        if (lm.Count == 1)
                        {
                            mepCurve = lm[0];
                        }
                    }
                    //Если воздуховод
                    MEPCurve mepCurve2 = refer as MEPCurve;
                    // A picked curve brings in all the hangers that GetHangers finds hosted on it.
                    if (mepCurve2 != null)
                    {
                        mepCurve = mepCurve2;
                        List<FamilyInstance> lF = new List<FamilyInstance>();
                        this.GetHangers(ref lF, mepCurve2);

                        foreach (var element in lF)
                        {
                            hangers.Add(element);
                        }
                    }
                    // Prompt the user for reference plane
                    ISelectionFilter catFilter = new Tallenex.Revit.LE.Extentions.Common.SelectionFilter.ElementCategoryFilter(
                        new BuiltInCategory[] { BuiltInCategory.OST_Walls }, false);
                    string plMessage2 = ML.GetString(Tallenex.Revit.LE.Extentions.Resources.ML.HangersManager.messageSelectWall) + ". " 
                        + ML.GetString(Tallenex.Revit.LE.Extentions.Resources.ML.HangersManager.messageESC2Finish) + ".";
                    XYZ pickedPoint = null;
                    Element refer2 = SelectionUtils.PromptUserToSelectInModel(_commandData,
                        ObjectType.Element, catFilter, plMessage2, out pickedPoint, true);
                    if (refer2 == null)
                    {
                        return Result.Succeeded;
                    }

                    wall = refer2 as Wall;
                    
                
                    // Each round uses the wall and click from this pick; the refresh shows the
                    // result before the next prompt.
                    RotateRound(wall, mepCurve, hangers, pickedPoint);
                    DocumentManager.RegenerateWithRefreshActiveView(_commandData);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(
                   " ProceedPick()  ",
                      ex);
            }
            return Result.Succeeded;
        }
        /// <summary>
        /// Ориентация коннекторов хомута
        /// </summary>
        /// <param name="familyInstance"></param>
        /// <returns></returns>
        private XYZ GetOrientation(FamilyInstance familyInstance)
        {
            try
            {
                // Returns the vector from the hanger's location, first turned about the axis by
                // its "Connection Rotated" angle, toward its projection on the host curve; any
                // missing location, host, curve or projection gives null. Example: an angle of 0
                // gives the vector from the hanger straight to the axis.
                var lp = familyInstance.GetLocationPointPoint();
                if (lp == null) return null;

                XYZ ptHanger = lp.XYZDuplicate();

                var host = familyInstance.Host;
                if (host == null) return null;

                Curve curveMEP = host.GetLocationCurveCurve();
                if (curveMEP == null) return null;

                var pointOnHost = curveMEP.GetPointProjected(lp);
                if (pointOnHost == null) return null;

                bool isFound = false;
                var connectionRotatedParameter = familyInstance.GetParameter_InstanceOrType(
                    ConnectionRotated_ParameterName, ref isFound);

                // The rotation is applied only when the parameter stores a double of angle type,
                // with the reversed curve direction as the rotation axis.
                if (connectionRotatedParameter != null
                    && connectionRotatedParameter.StorageType == StorageType.Double && connectionRotatedParameter.Definition.ParameterType == ParameterType.Angle)
                {
                    double val1 = connectionRotatedParameter.AsDouble();
                    var vect1 = (curveMEP.GetVectorOfCurve()) * -1;
                    {
                        ptHanger = lp.GetPointRotated(pointOnHost,
                            vect1, val1);
                    }
                }

                return ptHanger.GetVector(pointOnHost);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(
                   " aaaa  ",
                      ex);
            }
            return null;
        }

        /// <summary>
        /// Поворот и смещение объекта относительно 
        /// возможного направления обжекта в горизонтальной плоскости 
        /// Потолок или стена
        /// </summary>
        /// <param name="familyInstance">хомут</param>
        /// <param name="wall">Потолок или стена</param>
        /// <returns></returns>
        public bool ProceedHorizontal(FamilyInstance familyInstance, Element wall)
        {
            try
            {
                // Measures along the hanger's facing: an unbound line through the hanger is
                // intersected with the wall, and the hit nearest the axis point gives the
                // direction to the wall; no hit returns false.
                var lp = familyInstance.GetLocationPointPoint();
                if (lp == null) return false;

                XYZ ptHanger = lp.XYZDuplicate();

                var host = familyInstance.Host;
                XYZ pp;
                if (host != null)
                {
                    Curve curveMEP = host.GetLocationCurveCurve();
                    if (curveMEP == null) return false;
                    pp = curveMEP.GetPointProjected(lp);
                }
                else
                {
                    // An unhosted hanger uses its own location as the reference point in place of
                    // an axis projection.
                    pp = ptHanger;
                }
                if (pp == null) return false;
                RotatedFamilyAndConnection rFC
                   = new RotatedFamilyAndConnection(familyInstance);

                Line probeLine = MyGeometry.NewLineUnbound(
                                _commandData.Application.Application.Create,
                                lp,
                                familyInstance.FacingOrientation);

                List<Face> faces = null;
                var pps = probeLine.GetIntersections(wall, ref faces);
                var point5 = pps
                    .Select(item => new { item, dist = pp.DistanceTo(item) })
                    .OrderBy(a => a.dist)
                    .Select(a => new { a.dist, a.item })
                    .FirstOrDefault();
                if (point5 == null)
                    return false;
                XYZ point2 = point5.item;
                XYZ vect2 = lp.GetVector(point2);

                bool isFound = false;
                var connectionRotatedParameter = familyInstance.GetParameter_InstanceOrType(
                    ConnectionRotated_ParameterName, ref isFound);
                // When the "Connection Rotated" parameter is an angle-type double, the connector
                // is turned to point along the hanger-to-wall vector; the hanger's location itself
                // is not moved.
                if (connectionRotatedParameter != null
                    && connectionRotatedParameter.StorageType == StorageType.Double && connectionRotatedParameter.Definition.ParameterType == ParameterType.Angle)
                {
                    rFC.PointConnectorToDirection(vect2);
                }

                // The wall distance is measured from the axis point along that vector, and true is
                // returned; any exception is logged and false returned, which RotateRound turns
                // into a rollback.
                SetDistanceTo(wall, vect2, familyInstance, pp);

                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(
                   " aaaa  ",
                      ex);
            }
            return false;
        }
    }
}
