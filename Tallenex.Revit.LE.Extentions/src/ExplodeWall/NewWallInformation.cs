/*
 * Captures what is needed to rebuild one wall from a layer of an existing wall: the matching
 * compound layer, the target curve, an outline profile, Z offsets and snapshots of parameter
 * values. The constructor matches the layer, records the curve and its kind, then calls
 * CalculateProfile and SaveParameters in that order. CalculateProfile strips inserts and sweeps
 * inside a sub-transaction, reads the exterior side face outline, rolls back, and turns the
 * outline's Z range into base and top offsets and a height. RestoreParameters later writes the
 * saved values and these offsets onto a created wall. Static helpers match faces by edge endpoints
 * so that faces carrying references can be recovered.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tallenex.Revit.LE.Extentions.ExplodeWall
{
   public  class NewWallInformation
    {
        /// <summary>
        /// Writable instance parameters of the source wall, captured by SaveParameters and replayed
        /// by RestoreParameters.
        /// </summary>
        List<Common.ParameterInformation> parameters;
        /// <summary>
        /// Writable type parameters of the source wall's type, replayed onto the new wall's type
        /// before any instance values.
        /// </summary>
        List<Common.ParameterInformation> parametersType;
        #region Properties
        /// <summary>
        /// Vertical extent of the profile, from its lowest Z to its highest Z, set by
        /// CalculateProfile.
        /// </summary>
        double unConnectedHeight;

        public double UnConnectedHeight
        {
            get { return unConnectedHeight; }
            set { unConnectedHeight = value; }
        }
        /// <summary>
        /// Outline curves of the source wall's exterior side face, merged to four lines when they
        /// form a rectangle.
        /// </summary>
        Autodesk.Revit.DB.CurveArray profile;
        /// <summary>
        /// Highest profile Z, made relative to the top constraint level, or to the location curve
        /// start when the wall has no top level.
        /// </summary>
        double profileZTopOffset;

        public double ProfileZTopOffset
        {
            get { return profileZTopOffset; }
            set { profileZTopOffset = value; }
        }
        /// <summary>
        /// Lowest profile Z minus the Z of the source wall's location curve start point.
        /// </summary>
        double profileZBaseOffset;

        public double ProfileZBaseOffset
        {
            get { return profileZBaseOffset; }
            set { profileZBaseOffset = value; }
        }
        public Autodesk.Revit.DB.CurveArray Profile
        {
            get { return profile; }
            set { profile = value; }
        }

        /// <summary>
        /// Layer of the source wall whose generated wall type has the same id as newWallType; stays
        /// null when no layer matches.
        /// </summary>
        Autodesk.Revit.DB.CompoundStructureLayer wallCSL;

        public Autodesk.Revit.DB.CompoundStructureLayer WallCSL
        {
            get { return wallCSL; }
            set { wallCSL = value; }
        }

        WallInformation originalWall;

        public WallInformation OriginalWall
        {
            get { return originalWall; }
        }

        Autodesk.Revit.DB.Curve curve;

        public Autodesk.Revit.DB.Curve Curve
        {
            get { return curve; }
            set { curve = value; }
        }
        Autodesk.Revit.DB.WallType newWallType;

        public Autodesk.Revit.DB.WallType NewWallType
        {
            get { return newWallType; }
        }
        /// <summary>
        /// Set only in the constructor; isArc and isLine are both false for any other curve kind.
        /// </summary>
        bool isArc;

        public bool IsArc
        {
            get { return isArc; }
        }
        bool isLine;

        public bool IsLine
        {
            get { return isLine; }
        }

        bool wasConnected;

        public bool WasConnected
        {
            get { return wasConnected; }
            set { wasConnected = value; }
        }


        #endregion 
        /// <summary>
        /// Needs the active document to have an open transaction, because CalculateProfile starts a
        /// SubTransaction there. The layer match runs first, and the profile is then computed
        /// before SaveParameters, so the parameter snapshot is taken after the rollback has brought
        /// back the inserts and sweeps.
        /// </summary>
        public NewWallInformation(Autodesk.Revit.DB.WallType newWallType, WallInformation originalWall, Autodesk.Revit.DB.Curve curve, CommandRunner commandRunner)
        {

            this.newWallType = newWallType;
            Autodesk.Revit.DB.CompoundStructure cs1 = originalWall.Wall.WallType.GetCompoundStructure();

            if (cs1 != null)
            {
                // Failures while clearing sweeps and reveals are ignored, so the layer matching
                // still runs.
                try
                {
                    cs1.ClearWallSweeps(Autodesk.Revit.DB.WallSweepType.Reveal);
                    cs1.ClearWallSweeps(Autodesk.Revit.DB.WallSweepType.Sweep);
                }
                catch { }
                // Each layer with a material is turned into a name made of the material name, the
                // converted width and " mm", and commandRunner supplies a wall type for that layer
                // and name. The loop stops at the first layer whose type has newWallType's id, and
                // it also stops when no type is returned.
                IList<Autodesk.Revit.DB.CompoundStructureLayer> list = cs1.GetLayers();
                if (list != null)
                {
                    foreach (Autodesk.Revit.DB.CompoundStructureLayer csl in list)
                    {
                        // Layers whose material id does not resolve to a Material are skipped and
                        // take no part in the match.
                        Autodesk.Revit.DB.Material mt = (Common.ElementInfoCS.GetElement(originalWall.Wall.Document, csl.MaterialId)) as Autodesk.Revit.DB.Material;
                        if (mt != null)
                        {
                            Autodesk.Revit.DB.Units dp = commandRunner.Document.GetUnits();
                            Autodesk.Revit.DB.FormatOptions mct = dp.GetFormatOptions(Autodesk.Revit.DB.UnitType.UT_Length);
                            string csn = mt.Name + " " + Tallenex.MELVOTOR.Revit.UnitUtilities.MyUnit.CovertFromAPI(commandRunner.Document, Autodesk.Revit.DB.UnitType.UT_Length, csl.Width) + " mm";
                            Autodesk.Revit.DB.WallType wt = commandRunner.GetNewWallType(csl, csn);
                            if (wt == null) { break; }
                            if (newWallType.Id == wt.Id) { this.wallCSL = csl; break; }
                        }
                    }
                }
            }
            // These are stored before CalculateProfile runs, but that method receives the wall as
            // an argument rather than reading the field.
            this.originalWall = originalWall;
            this.curve = curve;

            if (curve is Autodesk.Revit.DB.Arc) { isArc = true; }
            if (curve is Autodesk.Revit.DB.Line) { isLine = true; }

            CalculateProfile(originalWall, commandRunner);
            SaveParameters( originalWall.Wall);
        }
        /// <summary>
        /// Changes to the document are made inside a sub-transaction and then rolled back, so only
        /// the curves gathered from the face are kept. After that, the profile offsets and the
        /// height are derived from the curves' Z range.
        /// </summary>
        public void  CalculateProfile(WallInformation originalWall, CommandRunner commandRunner)
        {
            // Remove all inserts from the wall temporarily
            IList<Autodesk.Revit.DB.ElementId> deleteIds = originalWall.Wall.FindInserts(true, true, true, true);
            // Holds the same edge curves as profile so that they can go through the rectangle test
            // without touching profile itself.
            Autodesk.Revit.DB.CurveArray cArrayOutOfBoundes = new Autodesk.Revit.DB.CurveArray();
            // A SubTransaction can only be started while a Transaction is open on the document, so
            // callers must already be inside one.
            Autodesk.Revit.DB.SubTransaction subTransaction = new Autodesk.Revit.DB.SubTransaction(commandRunner.CommandData.Application.ActiveUIDocument.Document);
            subTransaction.Start();
            try
            {
                foreach (Autodesk.Revit.DB.ElementId id in deleteIds)
                {
                Autodesk.Revit.DB.Element elem = Common.ElementInfoCS.GetElement(commandRunner.CommandData.Application.ActiveUIDocument.Document, id);
                Common.ElementInfoCS.DeleteElement(commandRunner.CommandData.Application.ActiveUIDocument.Document, elem);
                }
                // Sweeps and reveals are cleared on the type's compound structure and written
                // back, so they do not add edges to the side face. Any error here is ignored.
                try
                {
                    Autodesk.Revit.DB.CompoundStructure cs1 = originalWall.WallType.GetCompoundStructure();
                    cs1.ClearWallSweeps(Autodesk.Revit.DB.WallSweepType.Sweep);
                    cs1.ClearWallSweeps(Autodesk.Revit.DB.WallSweepType.Reveal);
                    originalWall.WallType.SetCompoundStructure(cs1);
                }
                catch { }
                // Regenerating makes the wall geometry reflect the deleted inserts and the changed
                // type before its faces are read.
                commandRunner.CommandData.Application.ActiveUIDocument.Document.Regenerate();
                // The wall is fetched again by id so that the side faces are taken from the
                // regenerated element.
                Autodesk.Revit.DB.Element hw = Common.ElementInfoCS.GetElement(commandRunner.CommandData.Application.ActiveUIDocument.Document, originalWall.Wall.Id);
                IList<Autodesk.Revit.DB.Reference> outFaqces = Autodesk.Revit.DB.HostObjectUtils.GetSideFaces(hw as Autodesk.Revit.DB.Wall, Autodesk.Revit.DB.ShellLayerType.Exterior);
                IList<Autodesk.Revit.DB.Reference> inFaces = Autodesk.Revit.DB.HostObjectUtils.GetSideFaces(hw as Autodesk.Revit.DB.Wall, Autodesk.Revit.DB.ShellLayerType.Interior);
                // goInFace takes the first exterior side face reference and goOutFace the first
                // interior one. The profile is traced from goInFace only. Both lists are indexed
                // at 0, so an empty result throws and goes to the rollback below.
                Autodesk.Revit.DB.GeometryObject goInFace = originalWall.Wall.GetGeometryObjectFromReference(outFaqces[0]);
                Autodesk.Revit.DB.GeometryObject goOutFace = originalWall.Wall.GetGeometryObjectFromReference(inFaces[0]);
                profile = new Autodesk.Revit.DB.CurveArray();
                // Planar and cylindrical faces are handled the same way. For any other face type
                // the profile stays empty, and the Z searches below then return their starting
                // extremes.
                if (goInFace is Autodesk.Revit.DB.PlanarFace)
                {
                    Autodesk.Revit.DB.PlanarFace pf = (goInFace) as Autodesk.Revit.DB.PlanarFace;

                    if (pf.EdgeLoops != null && !pf.EdgeLoops.IsEmpty)
                    {
                        Autodesk.Revit.DB.EdgeArray outFaceLongestEdgeArray = Common.MyGeometry.GetLongestEdgeLoop(pf.EdgeLoops);
                        foreach (Autodesk.Revit.DB.Edge e in outFaceLongestEdgeArray)
                        {
                            profile.Append(e.AsCurve());
                            cArrayOutOfBoundes.Append(e.AsCurve());
                        }
                    }

                }
                if (goInFace is Autodesk.Revit.DB.CylindricalFace)
                {
                    Autodesk.Revit.DB.CylindricalFace pf = (goInFace) as Autodesk.Revit.DB.CylindricalFace;

                    if (pf.EdgeLoops != null && !pf.EdgeLoops.IsEmpty)
                    {
                        Autodesk.Revit.DB.EdgeArray outFaceLongestEdgeArray = Common.MyGeometry.GetLongestEdgeLoop(pf.EdgeLoops);
                        foreach (Autodesk.Revit.DB.Edge e in outFaceLongestEdgeArray)
                        {
                            profile.Append(e.AsCurve());
                            cArrayOutOfBoundes.Append(e.AsCurve());
                        }
                    }
                }
                // Rolling back brings back the deleted inserts and the original sweeps. The status
                // check avoids rolling back a sub-transaction that has already ended.
                if (subTransaction.GetStatus() == Autodesk.Revit.DB.TransactionStatus.Started)
                {
                    subTransaction.RollBack();
                }
                commandRunner.CommandData.Application.ActiveUIDocument.Document.Regenerate();
            }
            catch (Exception)
            {
                // On any failure the changes are rolled back and the error is passed on, since an
                // empty or partial profile cannot give valid Z offsets.
                subTransaction.RollBack();
                commandRunner.CommandData.Application.ActiveUIDocument.Document.Regenerate();
                throw;
            }
            // When the edges merge into exactly four lines, those merged lines become the profile;
            // otherwise the raw edge curves are kept.
            Autodesk.Revit.DB.CurveArray smallerProfile_possibly = new Autodesk.Revit.DB.CurveArray();

            if (IsCurveArrayRectangleAndJoinSegments(ref cArrayOutOfBoundes, commandRunner, out smallerProfile_possibly))
            {
                profile = smallerProfile_possibly;
            }


            profileZBaseOffset = FindSmallestZ(profile);
            // Example: if the lowest profile point is at Z 10.5 and the location curve starts at Z
            // 10.0, the base offset is 0.5.
            profileZBaseOffset = profileZBaseOffset - Common.MyGeometry.GetEndPoint(((originalWall.Wall.Location) as Autodesk.Revit.DB.LocationCurve).Curve, 0).Z;
            profileZTopOffset = FindBiggestZ(profile);

            //retrieve top constraint level
            Autodesk.Revit.DB.Parameter bp_level = originalWall.Wall.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_HEIGHT_TYPE);
            Autodesk.Revit.DB.ElementId levelid = bp_level.AsElementId();
            if (levelid != Autodesk.Revit.DB.ElementId.InvalidElementId)
            {



                Autodesk.Revit.DB.Element ell = Common.ElementInfoCS.GetElement(commandRunner.Document, levelid);
                if (ell is Autodesk.Revit.DB.Level)
                {
                    Autodesk.Revit.DB.Level level = ell as Autodesk.Revit.DB.Level;

                    // Example: a highest profile Z of 22.0 with a top level at project elevation
                    // 20.0 gives a top offset of 2.0.
                    profileZTopOffset = profileZTopOffset - level.ProjectElevation;
                }
            }
             // InvalidElementId has the integer value -1, so this branch covers exactly the walls
             // that the level branch above skipped. Here the top is measured from the location
             // curve start, the same reference used for the base.
             if (levelid.IntegerValue == -1)
            {
               Autodesk.Revit.DB.Parameter bp_level_offset =originalWall.Wall.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_USER_HEIGHT_PARAM);
                double baseoffset = bp_level_offset.AsDouble();
                 profileZTopOffset = profileZTopOffset - Common.MyGeometry.GetEndPoint(((originalWall.Wall.Location) as Autodesk.Revit.DB.LocationCurve).Curve, 0).Z;
            }


            // Uses the final profile, so for a profile spanning Z 10.5 to 19.5 the height is 9.0.
            unConnectedHeight = FindBiggestZ(profile) - FindSmallestZ(profile);




        }
        /// <summary>
        /// Returns true only when the continuous line groups collapse into exactly four segments.
        /// Any arc, or fewer than four lines, always gives false.
        /// </summary>
        private bool IsCurveArrayRectangleAndJoinSegments(ref Autodesk.Revit.DB.CurveArray posssibleCurveArray, CommandRunner commandRunner, out Autodesk.Revit.DB.CurveArray rectangularCurveArr)
        {
            // The out array is always created, so callers get a non-null value even when the
            // method returns false.
            rectangularCurveArr = new Autodesk.Revit.DB.CurveArray();
            // With fewer than three curves the input is not examined at all, and the empty result
            // leads to false.
            if (posssibleCurveArray != null && posssibleCurveArray.Size > 2)
            {

                List<Autodesk.Revit.DB.Line> listLines = new List<Autodesk.Revit.DB.Line>();

                foreach (Autodesk.Revit.DB.Curve cur in posssibleCurveArray)
                {
                    if (cur != null)
                    {
                        Autodesk.Revit.DB.Line castedCurve = null;
                        try
                        {
                            // A curve that is not a Line makes the cast throw; the exception is
                            // swallowed and the curve is left out of listLines.
                            castedCurve = (Autodesk.Revit.DB.Line)cur;
                        }
                        catch { }
                        if (castedCurve != null)
                        {
                            listLines.Add(castedCurve);
                        }

                    }

                }


                // The count check makes sure that every curve was a line, so a single arc anywhere
                // stops the merge.
                if (listLines.Count >= 4 && listLines.Count == posssibleCurveArray.Size)
                {
                    Common.MyGeometry.ProceedLinesData pld = new Tallenex.Revit.LE.Extentions.Common.MyGeometry.ProceedLinesData(commandRunner.CommandData.Application.Application, listLines);
                    // Merging is done only within each group returned by GetLinesContinuos, never
                    // across groups.
                    List<List<Autodesk.Revit.DB.Curve>> inGroups = pld.GetLinesContinuos();

                    foreach (List<Autodesk.Revit.DB.Curve> cEl in inGroups)
                    {
                        Autodesk.Revit.DB.Curve toAppend = null;
                        foreach (Autodesk.Revit.DB.Curve curl in cEl)
                        {
                            // The first curve of a group becomes the running segment. A later
                            // curve whose start meets the running end and whose direction vector
                            // is almost equal to it extends the segment; any other curve ends the
                            // segment and starts a new one.
                            if (toAppend == null) { toAppend = curl; continue; }
                            else if (Common.MyGeometry.GetEndPoint(toAppend, 1).IsAlmostEqualTo(Common.MyGeometry.GetEndPoint(curl, 0)))
                            {
                                Autodesk.Revit.DB.XYZ vectorCurl = Common.MyGeometry.GetVectorOfCurve(curl);
                                Autodesk.Revit.DB.XYZ vectorToAppend = Common.MyGeometry.GetVectorOfCurve(toAppend);

                                if (vectorCurl != null && vectorToAppend != null && vectorCurl.IsAlmostEqualTo(vectorToAppend))
                                {
                                    // Example: the segments (0,0)-(2,0) and (2,0)-(5,0) join head
                                    // to tail with the same direction and become (0,0)-(5,0).
                                    Autodesk.Revit.DB.Line updatedToAppend = Common.MyGeometry.NewLine(commandRunner.CommandData.Application.Application.Create, Common.MyGeometry.GetEndPoint(toAppend, 0), Common.MyGeometry.GetEndPoint(curl, 1), true);
                                    toAppend = updatedToAppend;
                                }
                                else
                                {
                                    rectangularCurveArr.Append(toAppend);
                                    toAppend = curl;
                                }
                            }
                            else
                            {
                                rectangularCurveArr.Append(toAppend);
                                toAppend = curl;
                            }


                        }
                        // The last running segment of each group is emitted here. A group holding
                        // a single curve therefore passes through unchanged.
                        if (toAppend != null)
                        {
                            rectangularCurveArr.Append(toAppend);
                        }



                    }

                }
            }



            // For instance, a face outline of five lines, where the bottom edge is split into two
            // collinear pieces, merges to four and passes this test.
            if (rectangularCurveArr.Size == 4)
            {

                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Keeps pf unless its longest edge loop has more edges than pff's longest loop, in which
        /// case pf is replaced by pff. Ties keep pf, and nothing changes when either face or its
        /// loops are null.
        /// </summary>
        private void PickOneFaceFromTwo(ref Autodesk.Revit.DB.PlanarFace pf, ref Autodesk.Revit.DB.PlanarFace pff)
        {
            if (pf != null && pff != null && pf.EdgeLoops != null && pff.EdgeLoops != null && pf.EdgeLoops.Size == pf.EdgeLoops.Size)
            {
                Autodesk.Revit.DB.EdgeArray ea = Common.MyGeometry.GetLongestEdgeLoop(pf.EdgeLoops);
                Autodesk.Revit.DB.EdgeArray eaa = Common.MyGeometry.GetLongestEdgeLoop(pff.EdgeLoops);
                if (ea != null && eaa != null)
                {
                    if (ea.Size > eaa.Size)
                    {
                        pf = pff;
                    }
                }

            }
        }
        /// <summary>
        /// Same choice as the planar overload, applied to cylindrical faces.
        /// </summary>
        private void PickOneFaceFromTwo(ref Autodesk.Revit.DB.CylindricalFace pf, ref Autodesk.Revit.DB.CylindricalFace pff)
        {
            if (pf != null && pff != null && pf.EdgeLoops != null && pff.EdgeLoops != null && pf.EdgeLoops.Size == pf.EdgeLoops.Size)
            {
                Autodesk.Revit.DB.EdgeArray ea = Common.MyGeometry.GetLongestEdgeLoop(pf.EdgeLoops);
                Autodesk.Revit.DB.EdgeArray eaa = Common.MyGeometry.GetLongestEdgeLoop(pff.EdgeLoops);
                if (ea != null && eaa != null)
                {
                    if (ea.Size > eaa.Size)
                    {
                        pf = pff;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the loop with the largest sum of approximate edge lengths; among equal sums the
        /// earlier loop is kept. The array must contain at least one loop, because the starting
        /// result is read from index 0.
        /// </summary>
        private Autodesk.Revit.DB.EdgeArray GetLongestEdgeLoop(Autodesk.Revit.DB.EdgeArrayArray edgeArrayArray)
        {
            // Starting at -1 ensures that the first loop is taken even when its total length is 0.
            double maxLength = -1;
            Autodesk.Revit.DB.EdgeArray resultArray = edgeArrayArray[0];

            foreach (Autodesk.Revit.DB.EdgeArray edgeArray in edgeArrayArray)
            {
                double length = 0;

                foreach (Autodesk.Revit.DB.Edge e in edgeArray)
                {
                    length += e.ApproximateLength;
                }

                if (length > maxLength)
                {
                    maxLength = length;
                    resultArray = edgeArray;
                }
            }
            return resultArray;
        }
        /// <summary>
        /// Returns double.MaxValue for an empty array.
        /// </summary>
        double FindSmallestZ(Autodesk.Revit.DB.CurveArray cArrWall)
        {
            double retVal = double.MaxValue;
            foreach (Autodesk.Revit.DB.Curve c_ in cArrWall)
            {
                // A non-cyclic curve is checked only at its two ends, at normalized parameters 0
                // and 1. A cyclic curve is tessellated, so a low point that lies between its ends
                // is also found.
                if (!c_.IsCyclic)
                {


                    if ((c_.Evaluate(0, true).Z) < retVal) { retVal = c_.Evaluate(0, true).Z; }
                    if ((c_.Evaluate(1, true).Z) < retVal) { retVal = c_.Evaluate(1, true).Z; }
                }
                else
                {
                    IList<Autodesk.Revit.DB.XYZ> xs_ = c_.Tessellate();
                    foreach (Autodesk.Revit.DB.XYZ xs in xs_)
                    {

                        if (xs.Z < retVal) { retVal = xs.Z; }
                    }
                }
            }
            return retVal;
        }
        /// <summary>
        /// Builds fine-detail options with references turned on when none are given, so that the
        /// returned faces carry references. Each solid face that matches a given face by
        /// IsFacesEqual is collected, from both top-level solids and instance symbol geometry. One
        /// given face can add several matches.
        /// </summary>
        public static List<Autodesk.Revit.DB.Face> GetFacesWithReferences(Autodesk.Revit.DB.Element element, List<Autodesk.Revit.DB.Face> faces, Autodesk.Revit.DB.Options geometryOptions = null)
        {

            if (geometryOptions == null)
            {
                geometryOptions = element.Document.Application.Create.NewGeometryOptions();
                geometryOptions.IncludeNonVisibleObjects = false;
                geometryOptions.ComputeReferences = true;
                geometryOptions.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Fine;
            }

            // Get a list of all faces in the element
            List<Autodesk.Revit.DB.Face> topFacesWithReferences = new List<Autodesk.Revit.DB.Face>();

            Autodesk.Revit.DB.GeometryElement geometryElement = element.get_Geometry(geometryOptions);
            foreach (Autodesk.Revit.DB.GeometryObject go in geometryElement)
            {
                if (go is Autodesk.Revit.DB.Solid)
                {
                    Autodesk.Revit.DB.Solid solid = go as Autodesk.Revit.DB.Solid;
                    foreach (Autodesk.Revit.DB.Face face in faces)
                    {

                        foreach (Autodesk.Revit.DB.Face f in solid.Faces)
                        {
                            if (IsFacesEqual(face, f))
                            {
                                topFacesWithReferences.Add(f);
                            }
                        }

                    }
                    continue;

                }
                if (go is Autodesk.Revit.DB.GeometryInstance)
                {
                    Autodesk.Revit.DB.GeometryInstance instance = go as Autodesk.Revit.DB.GeometryInstance;
                    // Symbol geometry is compared as GetSymbolGeometry returns it, in the symbol's
                    // own coordinates.
                    Autodesk.Revit.DB.GeometryElement instanceGeo = instance.GetSymbolGeometry();

                    foreach (Autodesk.Revit.DB.GeometryObject goinstance in instanceGeo)
                    {
                        if (goinstance is Autodesk.Revit.DB.Solid)
                        {
                            Autodesk.Revit.DB.Solid solid = goinstance as Autodesk.Revit.DB.Solid;
                            foreach (Autodesk.Revit.DB.Face face in faces)
                            {

                                foreach (Autodesk.Revit.DB.Face f in solid.Faces)
                                {
                                    if (IsFacesEqual(face, f))
                                    {
                                        topFacesWithReferences.Add(f);
                                    }
                                }
                            }
                        }
                    }

                }

            }

            return topFacesWithReferences;
        }

        /// <summary>
        /// Two faces match when they have the same number of loops and their first loops have the
        /// same number of edges with matching endpoints at every index. The comparison depends on
        /// order, so the same edges starting at a different index give false.
        /// </summary>
        public static bool IsFacesEqual(Autodesk.Revit.DB.Face face, Autodesk.Revit.DB.Face f)
        {
            if (face.EdgeLoops != null && f.EdgeLoops != null && face.EdgeLoops.Size == f.EdgeLoops.Size && !face.EdgeLoops.IsEmpty)
            {
                Autodesk.Revit.DB.EdgeArray ea1 = face.EdgeLoops[0];
                Autodesk.Revit.DB.EdgeArray ea2 = f.EdgeLoops[0];
                if (ea1.Size != ea2.Size) { return false; }
                for (int i = 0; i < ea1.Size; i++)
                {
                    if (!IsCurvesEqual(ea1[i].AsCurve(), ea2[i].AsCurve())) { return false; }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Start is compared with start and end with end, each at the default tolerance of
        /// IsAlmostEqualTo, so a reversed copy of a curve does not match.
        /// </summary>
        private static bool IsCurvesEqual(Autodesk.Revit.DB.Curve curve, Autodesk.Revit.DB.Curve curve_2)
        {
            if (Common.MyGeometry.GetEndPoint(curve, 0).IsAlmostEqualTo(Common.MyGeometry.GetEndPoint(curve_2, 0)) && Common.MyGeometry.GetEndPoint(curve, 1).IsAlmostEqualTo(Common.MyGeometry.GetEndPoint(curve_2, 1)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirror of FindSmallestZ; returns double.MinValue for an empty array.
        /// </summary>
        double FindBiggestZ(Autodesk.Revit.DB.CurveArray cArrWall)
        {
            double retVal = double.MinValue;
            foreach (Autodesk.Revit.DB.Curve c_ in cArrWall)
            {
                if (!c_.IsCyclic)
                {
                    if ((c_.Evaluate(0, true).Z) > retVal) { retVal = c_.Evaluate(0, true).Z; }
                    if ((c_.Evaluate(1, true).Z) > retVal) { retVal = c_.Evaluate(1, true).Z; }
                }
                else
                {
                    IList<Autodesk.Revit.DB.XYZ> xs_ = c_.Tessellate();
                    foreach (Autodesk.Revit.DB.XYZ xs in xs_)
                    {

                        if (xs.Z > retVal) { retVal = xs.Z; }
                    }
                }
            }
            return retVal;
        }
        /// <summary>
        /// Only writable parameters are captured, because they are the only ones that can be
        /// written back. A wall with no type leaves parametersType empty but not null.
        /// </summary>
        private void SaveParameters(Autodesk.Revit.DB.Wall fi)
        {
            parameters = new List<Common.ParameterInformation>();
            foreach (Autodesk.Revit.DB.Parameter par in fi.Parameters)
            {
                if (!par.IsReadOnly)
                {
                    Common.ParameterInformation pi = new Common.ParameterInformation(par);
                    parameters.Add(pi);
                }
            }
            parametersType = new List<Common.ParameterInformation>();
            if (fi.WallType != null)
            {


                foreach (Autodesk.Revit.DB.Parameter par in fi.WallType.Parameters)
                {
                    if (!par.IsReadOnly)
                    {

                        Common.ParameterInformation pi = new Common.ParameterInformation(par);
                        parametersType.Add(pi);
                    }
                }
            }

        }
        /// <summary>
        /// Type values are written first, then the top and base constraints, then every instance
        /// value, and finally the computed offsets. Each later step overwrites what the earlier
        /// steps set.
        /// </summary>
        public void RestoreParameters(Autodesk.Revit.DB.Wall fi)
        {
            if (fi.WallType != null)
            {
                foreach (Common.ParameterInformation typeParameter in parametersType)
                {
                    typeParameter.RestoreParameterType(fi.WallType);
                }
            }
            if (parameters != null)
            {
                try
                {
                    // The two constraints are found by their display labels and restored before
                    // the full pass, so the levels are in place when the other values are written.
                    // Any error here is ignored.
                    string topOffset = Autodesk.Revit.DB.LabelUtils.GetLabelFor(Autodesk.Revit.DB.BuiltInParameter.WALL_HEIGHT_TYPE);
                    Common.ParameterInformation topOffsetpp = parameters.Find(x => x.definition.Name == topOffset);
                    if (topOffsetpp != null)
                    {
                        topOffsetpp.RestoreParameter(fi);
                    }
                    string bottomOffset = Autodesk.Revit.DB.LabelUtils.GetLabelFor(Autodesk.Revit.DB.BuiltInParameter.WALL_BASE_CONSTRAINT);
                    Common.ParameterInformation bottomOffsetpp = parameters.Find(x => x.definition.Name == bottomOffset);
                    if (bottomOffsetpp != null)
                    {
                        bottomOffsetpp.RestoreParameter(fi);
                    }
                }
                catch { }
            }
            // This pass writes the two constraints a second time along with all the other saved
            // instance values.
            foreach (Common.ParameterInformation pp in parameters)
            {
                pp.RestoreParameter(fi);
            }
            // The computed offsets and height are written only when the new wall's location curve
            // is not cyclic. Parameters that are read-only or absent are skipped, and errors are
            // swallowed.
            if (!(fi.Location as Autodesk.Revit.DB.LocationCurve).Curve.IsCyclic)
            {
                try
                {
                    Autodesk.Revit.DB.Parameter bp1 = fi.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_BASE_OFFSET);
                    if (bp1 != null)
                    {

                        if (!bp1.IsReadOnly) { bp1.Set(profileZBaseOffset); }
                    }
                    Autodesk.Revit.DB.Parameter bp2 = fi.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_TOP_OFFSET);
                    if (bp2 != null)
                    {
                        if (!bp2.IsReadOnly) { bp2.Set(profileZTopOffset); }
                    }

                    Autodesk.Revit.DB.Parameter bp3 = fi.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_USER_HEIGHT_PARAM);
                    if (bp3 != null)
                    {
                        // The height is computed as the top offset minus the base offset. For
                        // example, 8.5 and -0.5 give 9.0.
                        if (!bp3.IsReadOnly) { bp3.Set(profileZTopOffset - profileZBaseOffset); }
                    }
                }
                catch { }
            }
        }

    }
}
