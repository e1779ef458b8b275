/*
 * Gathers what is needed to build one new wall from an existing wall and the new wall's type. It
 * records the compound-structure layer that matches the type, the base curve, the outline of the
 * original wall's exterior side face with the Z offsets derived from it, and snapshots of the
 * writable instance and type parameters. The constructor runs the layer lookup, curve
 * classification, CalculateProfile and SaveParameters in that order. CalculateProfile deletes
 * inserts and sweeps inside a sub-transaction to read a clean face outline, then rolls those
 * changes back. RestoreParameters is applied later to the created wall to copy the saved values
 * and set the computed offsets and height. Static helpers match faces across geometry states by
 * comparing edge endpoints.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;



namespace Tallenex.Revit.LorroZo.ExplodeWall
{
    // Klasa sluzaca do przechowywania informacji o tym w jaki sposob tworzymy scianki nadrzedne
    public class NewWallInformation
    {
        // To parametry naszej sciany
        private List<Tallenex.Revit.LorroZo.Common.ParameterInformation> parameters;

        // To parametry naszego typu
        private List<Tallenex.Revit.LorroZo.Common.ParameterInformation> parametersType;

        // Wysokosc sciany bez profilu
        private double unConnectedHeight;

        // Profil sciany
        private CurveArray profile;

        // Z bazowy ofset
        private double profileZBaseOffset;

        // Z topowy offset
        private double profileZTopOffset;

        // Gruboscia 
        private CompoundStructureLayer wallCSL;

        // Originalna informacja o scianie
        private WallInformation originalWall;

        // Wspolna baza sciany
        private Curve curve;

        // Nowy typ sciany
        private WallType newWallType;

        // Czy sciana ma baze w i luku czy w lini
        private bool isArc;
        /// <summary>
        /// isArc and isLine are both false when the curve is neither an Arc nor a Line, for example
        /// an ellipse or a spline.
        /// </summary>
        private bool isLine;

        // Czy scianka byla polaczona czy nie
        private bool wasConnected;

        // Wysokosci bez profilu
        public double UnConnectedHeight
        {
            get { return unConnectedHeight; }
            set { unConnectedHeight = value; }
        }

        // Z topowy offset profilu
        public double ProfileZTopOffset
        {
            get { return profileZTopOffset; }
            set { profileZTopOffset = value; }
        }

        // Z bazowy offset profilu
        public double ProfileZBaseOffset
        {
            get { return profileZBaseOffset; }
            set { profileZBaseOffset = value; }
        }
        
        // Profil
        public CurveArray Profile
        {
            get { return profile; }
            set { profile = value; }
        }

        // Gruboscia
        public CompoundStructureLayer WallCSL
        {
            get { return wallCSL; }
            set { wallCSL = value; }
        }

        // Originalna sciana
        public WallInformation OriginalWall
        {
            // Read-only; it is assigned only by the constructor.
            get { return originalWall; }
        }

        public Curve Curve
        {
            get { return curve; }
            set { curve = value; }
        }

        // Nowy typ sciany
        public WallType NewWallType
        {
            // Read-only; it is set once by the constructor and is the type that the layer search
            // compares Ids against.
            get { return newWallType; }
        }

        // Czy sciana ok\oparta o luk
        public bool IsArc
        {
            // Set by the constructor from the runtime type of the curve passed in.
            get { return isArc; }
        }

        // Czy sciana oparta o linie
        public bool IsLine
        {
            // At most one of IsLine and IsArc is true, because Line and Arc are separate Curve
            // subclasses.
            get { return isLine; }
        }

        // Czy  sciana byla polaczona
        public bool WasConnected
        {
            get { return wasConnected; }
            set { wasConnected = value; }
        }

        /// <summary>
        /// The parameter snapshot is taken only after CalculateProfile has rolled back its
        /// temporary deletions, so it reflects the wall as it stood before this object was built.
        /// </summary>
        public NewWallInformation(WallType newWallType, WallInformation originalWall, Curve curve, CommandRunner commandRunner)
        {
            this.newWallType = newWallType;

            // Get Info about original wal's csl
            CompoundStructure compundStructure = originalWall.Wall.WallType.GetCompoundStructure();

            // GetCompoundStructure returns null for walls without a layered structure, such as
            // curtain walls. In that case the layer search is skipped and wallCSL stays null.
            if (compundStructure != null)
            {
                // Clean sweeps if any
                try
                {
                    // Any failure while clearing sweeps is ignored. Here the structure is only
                    // read for its layers and is not written back to the type.
                    compundStructure.ClearWallSweeps(WallSweepType.Reveal);
                    compundStructure.ClearWallSweeps(WallSweepType.Sweep);
                }
                catch
                {
                }

                IList<CompoundStructureLayer> cList = compundStructure.GetLayers();

                if (cList != null)
                {
                    // Each layer is named as material name, width converted out of internal units,
                    // then " mm". GetNewWallType maps that layer and name to a wall type. The
                    // first layer whose type has the same Id as newWallType is kept as wallCSL.
                    // Layers without a material are passed over.
                    foreach (CompoundStructureLayer c in cList)
                    {
                        Material m = Tallenex.Revit.LorroZo.Common.ElementInfoCS.GetElement(originalWall.Wall.Document, c.MaterialId) as Material;

                        if (m != null)
                        {
                            ProjectUnit projectUnit = commandRunner.Document.ProjectUnit;
                            FormatOptions options = projectUnit.get_FormatOptions(UnitType.UT_Length);

                            string str = m.Name + " " + Tallenex.Revit.UnitUtilitiesLD.MyUnit.CovertFromAPI(commandRunner.Document, UnitType.UT_Length, c.Width) + " mm";
                            WallType wallType2 = commandRunner.GetNewWallType(c, str);

                            if (wallType2 == null)
                            {
                                // A null type ends the whole search, so wallCSL stays null even if
                                // a later layer would have matched.
                                break;
                            }

                            // Example: if newWallType is the type returned for the second layer,
                            // the first layer's type Id differs and the loop moves on, so the
                            // second layer becomes wallCSL.
                            if (newWallType.Id == wallType2.Id)
                            {
                                this.wallCSL = c;
                                break;
                            }
                        }
                    }
                }
            }
        
            // These fields are assigned after the layer search, which reads the constructor
            // parameter rather than the field.
            this.originalWall = originalWall;
            this.curve = curve;

            // Arc and Line are distinct Curve subclasses, so at most one flag is set here.
            if (curve is Arc)
            {
                isArc = true;
            }

            if (curve is Line)
            {
                isLine = true;
            }

            CalculateProfile(originalWall, commandRunner);

            SaveParameters(originalWall.Wall);
        }

        /// <summary>
        /// Reads the outline of the original wall's exterior side face after inserts and sweeps are
        /// temporarily removed, so their cut-outs do not appear in it. It then derives the base
        /// offset, top offset and unconnected height from the outline's Z range. A SubTransaction
        /// can only be started inside an open Transaction, so the caller must already have one
        /// running on the active document.
        /// </summary>
        public void CalculateProfile( WallInformation originalWall, CommandRunner commandRunner)
        {
            // Sciana z przejsciem
            IList<ElementId> innerElements = originalWall.Wall.FindInserts(true, true, true, true);

            // Profil
            CurveArray cWall = new CurveArray();
            
            // SubTransaction transaction
            SubTransaction subTransaction = new SubTransaction(commandRunner.CommandData.Application.ActiveUIDocument.Document);
            // Everything changed between Start and the rollback is temporary. Only the curves
            // copied into profile and cWall are kept afterwards.
            subTransaction.Start();

            try
            {
                // FindInserts with every flag true returns openings, shadows, embedded walls and
                // shared embedded inserts. Each of them is deleted so its cut-out leaves the face
                // after Regenerate.
                foreach (ElementId id in innerElements)
                {
                    Element e = Tallenex.Revit.LorroZo.Common.ElementInfoCS.GetElement(commandRunner.CommandData.Application.ActiveUIDocument.Document, id);
                    Tallenex.Revit.LorroZo.Common.ElementInfoCS.DeleteElement(commandRunner.CommandData.Application.ActiveUIDocument.Document, e);
                }

                // Clean the sweeps
                try
                {
                    // Unlike in the constructor, this structure is written back to the type, so
                    // sweeps and reveals disappear from the geometry until the rollback. Failures
                    // here are ignored.
                    CompoundStructure compoundStructure = originalWall.WallType.GetCompoundStructure();
                    compoundStructure.ClearWallSweeps(WallSweepType.Sweep);
                    compoundStructure.ClearWallSweeps(WallSweepType.Reveal);
                    originalWall.WallType.SetCompoundStructure(compoundStructure);
                }
                catch { }

                // Regenerate makes the deletions and the type change reach the wall geometry
                // before its faces are read below.
                commandRunner.CommandData.Application.ActiveUIDocument.Document.Regenerate();

                // Get the concrete wall from model
                Element originalElement = Tallenex.Revit.LorroZo.Common.ElementInfoCS.GetElement(commandRunner.CommandData.Application.ActiveUIDocument.Document, originalWall.Wall.Id);

                // Get face referneces 
                IList<Reference> pointReference = HostObjectUtils.GetSideFaces(originalElement as Wall, ShellLayerType.Exterior);
                // Two sets of side-face references are collected. Only the first exterior
                // reference feeds the profile.
                IList<Reference> pointreferenceOutside = HostObjectUtils.GetSideFaces(originalElement as Wall, ShellLayerType.Interior);

                // Get the faces form references
                GeometryObject go = originalWall.Wall.GetGeometryObjectFromReference(pointReference[0]);
                GeometryObject gio = originalWall.Wall.GetGeometryObjectFromReference(pointreferenceOutside[0]);

                // Clean the poitns array
                profile = new CurveArray();

                // Sprawdzenie co to za Typ
                if (go is PlanarFace)
                {
                    PlanarFace pf1 = go as PlanarFace;
                    // GetLongestEdgeLoop picks the loop with the largest total length, which is
                    // taken as the outer boundary rather than the frame of any remaining opening.
                    if (pf1.EdgeLoops != null && !pf1.EdgeLoops.IsEmpty)
                    {
                        // Find the longest loop  - aby odfiltrowac ramke otworu
                        EdgeArray inFace1 = Tallenex.Revit.LorroZo.Common.MyGeometry.GetLongestEdgeLoop(pf1.EdgeLoops);

                        foreach (Edge ed in inFace1)
                        {
                            // Each edge is appended to both arrays. profile keeps the raw loop,
                            // and cWall is later offered for merging into a rectangle.
                            profile.Append(ed.AsCurve());
                            cWall.Append(ed.AsCurve());
                        }
                    }
                }

                // Sprawdzenie co to za typ - czy luk
                if (go is CylindricalFace)
                {
                    // Curved walls have a cylindrical side face and follow the same path. Any
                    // other face type leaves profile empty.
                    CylindricalFace pf1 = go as CylindricalFace;
                    if (pf1.EdgeLoops != null && !pf1.EdgeLoops.IsEmpty)
                    {
                        EdgeArray inFace1 = Tallenex.Revit.LorroZo.Common.MyGeometry.GetLongestEdgeLoop(pf1.EdgeLoops);
                        foreach (Edge ed in inFace1)
                        {
                            profile.Append(ed.AsCurve());
                            cWall.Append(ed.AsCurve());
                        }
                    }
                }

                // The rollback restores the deleted inserts and the original sweeps. The curves
                // read before it remain in profile and cWall.
                if (subTransaction.GetStatus() == TransactionStatus.Started)
                {
                    subTransaction.RollBack();
                }

                commandRunner.CommandData.Application.ActiveUIDocument.Document.Regenerate();
            }

            catch (Exception ex)
            {
                // On any failure the sub-transaction is also rolled back, and profile keeps
                // whatever it held when the exception occurred.
                subTransaction.RollBack();
                commandRunner.CommandData.Application.ActiveUIDocument.Document.Regenerate();
            }
            CurveArray newRec = new CurveArray();
            // If the raw loop reduces to exactly four straight sides after collinear pieces are
            // joined, that simpler outline replaces the face loop. Otherwise the raw loop is kept.
            // cWall is not altered by the call.
            if (IsCurveArrayRectangleAndJoinSegments(ref cWall, commandRunner, out newRec))
            {
                profile = newRec;
            }

            profileZBaseOffset = FindSmallestZ(profile);
            // The base offset is the lowest profile Z minus the Z of the location curve's start
            // point. Example: a profile spanning Z 0.5 to 10.0 with the location at Z 0 gives a
            // base offset of 0.5.
            profileZBaseOffset = profileZBaseOffset - Tallenex.Revit.LorroZo.Common.MyGeometry.GetEndPoint((originalWall.Wall.Location as LocationCurve).Curve, 0).Z;

            // The top offset starts as the highest profile Z and is then made relative to the top
            // constraint.
            profileZTopOffset = FindBiggestZ(profile);
   
            // WALL_HEIGHT_TYPE holds the top constraint. When it is a Level, the offset is
            // measured from that level's ProjectElevation. Continuing the example, a top level at
            // 9.0 gives 10.0 - 9.0 = 1.0.
            Parameter ap = originalWall.Wall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE);
            ElementId bId = ap.AsElementId();

            if (bId != null)
            {
                Element bEle = Tallenex.Revit.LorroZo.Common.ElementInfoCS.GetElement(commandRunner.Document, bId);
                if (bEle is Level)
                {
                    Level bLet = bEle as Level;
                    profileZTopOffset = profileZTopOffset - bLet.ProjectElevation;
                }

            }

            // An Id of -1 means the wall has no top level. The offset is then measured from the
            // location curve's start Z, like the base offset, so the example gives 10.0 - 0 =
            // 10.0.
            if (bId.IntegerValue == -1)
            {
                Parameter hp = originalWall.Wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);
                hp.AsDouble();

                profileZTopOffset = profileZTopOffset - Tallenex.Revit.LorroZo.Common.MyGeometry.GetEndPoint((originalWall.Wall.Location as LocationCurve).Curve, 0).Z;
            }

            // The unconnected height is the full Z span of the profile regardless of levels: 10.0
            // - 0.5 = 9.5 in the example above.
            unConnectedHeight = FindBiggestZ(profile) - FindSmallestZ(profile);
        }

        private bool IsCurveArrayRectangleAndJoinSegments(ref CurveArray posssibleCurveArray, CommandRunner commandRunner, out CurveArray rectangularCurveArr)
        {
            // Returns true only when the outline consists solely of straight lines, at least four
            // of them, that reduce to exactly four after collinear neighbours are joined.
            // rectangularCurveArr can still hold curves when false is returned, so the caller uses
            // it only on true.
            rectangularCurveArr = new CurveArray();


            #region Prostokat

            // Arrays of two or fewer curves go straight to the final count check and return false.
            if (posssibleCurveArray != null && posssibleCurveArray.Size > 2)
            {
                List<Line> lineCollection = new List<Line>();
                foreach (Curve c in posssibleCurveArray)
                {
                    if (c != null)
                    {
                        Line l = null;

                        try
                        {
                            l = c as Line;
                        }
                        catch { }

                        if (l != null)
                        {
                            lineCollection.Add(l);
                        }
                    }
                }

                // Fewer than four straight segments, or any non-line curve, can never form a
                // rectangle, so nothing is merged and the method returns false.
                if (lineCollection.Count >= 4 && lineCollection.Count == posssibleCurveArray.Size)
                {
                    // ProceedLinesData groups the lines into continuous chains, and each chain is
                    // walked in the order it is returned.
                    Tallenex.Revit.LorroZo.Common.MyGeometry.ProceedLinesData proceedLinesData = new Tallenex.Revit.LorroZo.Common.MyGeometry.ProceedLinesData(commandRunner.CommandData.Application.Application, lineCollection);
                    List<List<Curve>> curveContinous = proceedLinesData.GetLinesContinuos();

                    foreach (List<Curve> lc in curveContinous)
                    {
                        // nextCurve holds the current run. It keeps growing while each following
                        // line starts where the run ends and points the same way.
                        Curve nextCurve = null;
                        foreach (Curve c in lc)
                        {
                            if (nextCurve == null)
                            {
                                nextCurve = c;
                                continue;
                            }
                            else
                            {
                                // Joining needs both tests: the run's end meets the start of c,
                                // and the direction vectors from GetVectorOfCurve are almost
                                // equal. Example: (0,0)-(1,0) followed by (1,0)-(3,0) becomes the
                                // single line (0,0)-(3,0).
                                if (Tallenex.Revit.LorroZo.Common.MyGeometry.GetEndPoint(nextCurve, 1).IsAlmostEqualTo(Tallenex.Revit.LorroZo.Common.MyGeometry.GetEndPoint(c, 0)))
                                {
                                    XYZ vec_1 = Tallenex.Revit.LorroZo.Common.MyGeometry.GetVectorOfCurve(c);
                                    XYZ vec_2 = Tallenex.Revit.LorroZo.Common.MyGeometry.GetVectorOfCurve(nextCurve);
                                    if (vec_1 != null && vec_2 != null && vec_1.IsAlmostEqualTo(vec_2))
                                    {

                                        Line line = Tallenex.Revit.LorroZo.Common.MyGeometry.NewLine(commandRunner.CommandData.Application.Application.Create, Tallenex.Revit.LorroZo.Common.MyGeometry.GetEndPoint(nextCurve, 0), Tallenex.Revit.LorroZo.Common.MyGeometry.GetEndPoint(c, 1), true);

                                        nextCurve = line;
                                    }
                                    else 
                                    { 
                                        // A change of direction closes the run. The run is emitted
                                        // and c starts a new one.
                                        rectangularCurveArr.Append(nextCurve);
                                        nextCurve = c;
                                    }
                                }
                                else
                                {
                                    // A gap between the run's end and the start of c also closes
                                    // the run.
                                    rectangularCurveArr.Append(nextCurve);
                                    nextCurve = c;
                                }
                            }
                        }
                        // Emits the last run of each chain. The end of a chain is never compared
                        // with its start, so a side split across that point stays in two pieces
                        // and the count exceeds four.
                        if (nextCurve != null)
                        {
                            rectangularCurveArr.Append(nextCurve);
                        }
                    }
                }
            }

            #endregion

            // Example: a loop of six lines whose bottom edge is split into three collinear pieces
            // joins down to four and returns true. An L-shaped outline keeps six sides and returns
            // false.
            if (rectangularCurveArr.Size == 4)
            { 
                return true;
            }

            return false;
        }
        /// <summary>
        /// Replaces pf with pff when pf's longest loop has more edges than pff's longest loop. If
        /// either face is null or has no loops, pf is left unchanged.
        /// </summary>
        private void PickOneFaceFromTwo(ref PlanarFace pf, ref PlanarFace pff)
        {
            if (pf != null && pff != null && pf.EdgeLoops != null && pff.EdgeLoops != null&& pf.EdgeLoops.Size == pf.EdgeLoops.Size)
            {
                EdgeArray longestLoop_1 = Tallenex.Revit.LorroZo.Common.MyGeometry.GetLongestEdgeLoop(pf.EdgeLoops);
                EdgeArray longestLoop_2 = Tallenex.Revit.LorroZo.Common.MyGeometry.GetLongestEdgeLoop(pff.EdgeLoops);
                if (longestLoop_1 != null && longestLoop_2 != null && longestLoop_1.Size > longestLoop_2.Size)
                {
                    pf = pff;
                }
            }
        }
        /// <summary>
        /// The same selection rule as the PlanarFace overload, applied to cylindrical faces.
        /// </summary>
        private void PickOneFaceFromTwo(ref CylindricalFace pf, ref CylindricalFace pff)
        {
            if (pf != null && pff != null && pf.EdgeLoops != null && pff.EdgeLoops != null && pf.EdgeLoops.Size == pf.EdgeLoops.Size)
            {
                EdgeArray longestLoop_1 = Tallenex.Revit.LorroZo.Common.MyGeometry.GetLongestEdgeLoop(pf.EdgeLoops);
                EdgeArray longestLoop_2 = Tallenex.Revit.LorroZo.Common.MyGeometry.GetLongestEdgeLoop(pff.EdgeLoops);
                if (longestLoop_1 != null && longestLoop_2 != null && longestLoop_1.Size > longestLoop_2.Size)
                {
                    pf = pff;
                }
            }
        }

        // Get longest element
        private EdgeArray GetLongestEdgeLoop(EdgeArrayArray edgeArrayArray)
        {
            // "Longest" means the greatest summed ApproximateLength, not the most edges. Index 0
            // is read before the loop, so at least one loop is required. Starting at -1 lets even
            // a zero-length loop be chosen, and ties keep the earlier loop because only a strictly
            // greater total replaces it.
            double length = -1;
            EdgeArray longestArray = edgeArrayArray[0];

            foreach (EdgeArray edgeArrayItem in edgeArrayArray)
            {
                double tempLength = 0;
                foreach (Edge edge in edgeArrayItem)
                {
                    tempLength = tempLength + edge.ApproximateLength;
                }
                if (tempLength > length)
                {
                    length = tempLength;
                    longestArray = edgeArrayItem;
                }
            }

            return longestArray;
        }

        // Find smallest Z
        private double FindSmallestZ(CurveArray cArrWall)
        {
            // Despite its name, maxZ holds the running minimum. An empty array returns
            // double.MaxValue. Non-cyclic curves are checked only at normalized parameters 0 and
            // 1, so a bounded arc is measured only at its ends.
            double maxZ = double.MaxValue;
            foreach (Curve c in cArrWall)
            {
                if (!c.IsCyclic)
                {
                    if (c.Evaluate(0, true).Z < maxZ)
                    {
                        maxZ = c.Evaluate(0, true).Z;
                    }
                    if (c.Evaluate(1, true).Z < maxZ)
                    {
                        maxZ = c.Evaluate(1, true).Z;
                    }
                }
                else
                {
                    // Cyclic curves have no meaningful endpoints, so every tessellated point is
                    // checked instead.
                    IList<XYZ> xyzs = c.Tessellate();
                    foreach (XYZ xyz in xyzs)
                    {
                        if (xyz.Z < maxZ)
                        {
                            maxZ = xyz.Z;
                        }
                    }
                }
            }
            return maxZ;
        }

        /// <summary>
        /// Returns the element faces that match the given list of faces, in a different context or state,
        /// such as if the element was split into multiple elements and the face geometry has been divided.
        /// Note that ComputeReferences is set to true, so any return faces will have valid references.
        /// </summary>
        public static List<Face> GetFacesWithReferences(Element element, List<Face> faces, Options geometryOptions = null)
        {
            // setup geometry options and get this element's geometry
            if (geometryOptions == null)
            {
                // These defaults make every returned face carry a Reference and use fine geometry
                // without invisible objects. Options supplied by the caller are used as they are.
                geometryOptions = element.Document.Application.Create.NewGeometryOptions();
                geometryOptions.IncludeNonVisibleObjects = false;
                geometryOptions.ComputeReferences = true;
                geometryOptions.DetailLevel = ViewDetailLevel.Fine;
            }
            List<Face> foundFaces = new List<Face>();
            GeometryElement geometryElement = element.get_Geometry(geometryOptions);
            GeometryObjectArray geometryObjects = geometryElement.Objects;

            // check each solid's faces for a match
            foreach (GeometryObject geometryObject in geometryObjects)
            {
                //only use when the Geometry's object type is Solid
                if (geometryObject is Solid)
                {
                    var solid = geometryObject as Solid;
                    // Every input face is compared with every face of the solid. A solid face that
                    // matches several input faces is added once per match.
                    foreach (Face f in faces)
                    {
                        foreach (Face face in solid.Faces)
                        {
                            if (IsFacesEqual(f, face))
                            {
                                //we save the face we need to the faces list
                                foundFaces.Add(face);
                            }
                        }
                    }
                }
                // if it is a GeometryInstance, loop it to get the moved faces
                else if (geometryObject is GeometryInstance)
                {
                    var geometryInstance = geometryObject as GeometryInstance;
                    // GetSymbolGeometry returns geometry in the symbol's own coordinates, so the
                    // comparisons here use untransformed points.
                    var instanceGeometry = geometryInstance.GetSymbolGeometry();
                    foreach (GeometryObject geo in instanceGeometry.Objects)
                    {
                        //only use when the Geometry's object type is Solid
                        if (geo is Solid)
                        {
                            var solid = geo as Solid;
                            foreach (Face f in faces)
                            {
                                foreach (Face face in solid.Faces)
                                {
                                    if (IsFacesEqual(f, face))
                                    {
                                        //we save the face we need to the faces list
                                        foundFaces.Add(face);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return foundFaces;
        }
        /// <summary>
        /// Tests whether the face is equal to given face <paramref name="f" /> by checking for all points of EdgeLoops
        /// </summary>
        /// <param name="face">The current face</param>
        /// <param name="f">Given face to compare to</param>
        /// <returns>true/false whether the two faces are the same</returns>
        public static bool IsFacesEqual(Face face, Face f)
        {
            // Faces count as equal only if they have the same number of loops and their first
            // loops match edge by edge in the same order. The same outline started at another
            // edge, or traversed the other way, compares unequal. Faces with empty loops return
            // false.
            if (face.EdgeLoops != null && f.EdgeLoops != null && face.EdgeLoops.Size == f.EdgeLoops.Size && !face.EdgeLoops.IsEmpty)
            {
                EdgeArray curEdgeArray = face.EdgeLoops[0];
                EdgeArray givenEdgeArray = f.EdgeLoops[0];

                if (curEdgeArray.Size != givenEdgeArray.Size)
                {
                    return false;
                }

                for (int i = 0; i < curEdgeArray.Size; i++)
                {
                    // Both first loops have the same number of edges at this point.
                    if (!IsCurvesEqual(curEdgeArray[i].AsCurve(), givenEdgeArray[i].AsCurve()))
                    {
                        return false;
                    }
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Tests whether the curve is equal to given curve <paramref name="curve_2" />, tests for end points
        /// </summary>
        /// <param name="curve">The current curve</param>
        /// <param name="curve_2">Given curve to compare to</param>
        /// <returns>true/false whether the two curves are the same</returns>
        private static bool IsCurvesEqual(Curve curve, Curve curve_2)
        {
            // Only endpoints are compared, within IsAlmostEqualTo's tolerance. An arc and a line
            // with the same ends count as equal, while a reversed copy of a curve does not.
            if (Tallenex.Revit.LorroZo.Common.MyGeometry.GetEndPoint(curve, 0).IsAlmostEqualTo(Tallenex.Revit.LorroZo.Common.MyGeometry.GetEndPoint(curve_2, 0))
                && Tallenex.Revit.LorroZo.Common.MyGeometry.GetEndPoint(curve, 1).IsAlmostEqualTo(Tallenex.Revit.LorroZo.Common.MyGeometry.GetEndPoint(curve_2, 1))
                )
            {
                return true;
            }

            return false;
        }

        //Find biggest Z
        private double FindBiggestZ(CurveArray cArrWall)
        {
            // Mirrors FindSmallestZ as a running maximum. An empty array returns Double.MinValue.
            double maxZ = Double.MinValue;
            foreach (Curve c in cArrWall)
            {
                if (!c.IsCyclic)
                {
                    if (c.Evaluate(0, true).Z > maxZ)
                    {
                        maxZ = c.Evaluate(0, true).Z;
                    }
                    if (c.Evaluate(1, true).Z > maxZ)
                    {
                        maxZ = c.Evaluate(1, true).Z;
                    }
                }
                else
                {
                    IList<XYZ> xyzs = c.Tessellate();
                    foreach (XYZ xyz in xyzs)
                    {
                        if (xyz.Z > maxZ)
                        {
                            maxZ = xyz.Z;
                        }
                    }

                }
            }
            return maxZ;
        }

        // Save parameters to list
        private void SaveParameters(Wall fi)
        {
            // Snapshots every writable instance parameter as it stands now. Read-only parameters
            // are left out because they cannot be set back later.
            parameters = new List<Tallenex.Revit.LorroZo.Common.ParameterInformation>();

            foreach (Parameter p in fi.Parameters)
            {
                if (!p.IsReadOnly)
                {
                    Tallenex.Revit.LorroZo.Common.ParameterInformation parameter = new Common.ParameterInformation(p);
                    parameters.Add(parameter);
                }
            }

            // Type parameters are kept in a separate list so RestoreParameters can apply them to
            // the target wall's type.
            parametersType = new List<Common.ParameterInformation>();

            if (null != fi.WallType)
            {
                foreach (Parameter p in fi.WallType.Parameters)
                {
                    if (!p.IsReadOnly)
                    {
                        Common.ParameterInformation parameter = new Common.ParameterInformation(p);

                        parametersType.Add(parameter);
                    }
                }
            }
        }

        // Restore parameters
        public void RestoreParameters(Wall fi)
        {
            // Type values are applied first, then the top and base constraints, then every saved
            // instance parameter. Last, for a non-cyclic location curve, the base offset, top
            // offset and unconnected height are overwritten with the values from CalculateProfile.
            if (fi.WallType != null)
            {
                foreach (Tallenex.Revit.LorroZo.Common.ParameterInformation p in parametersType)
                {
                    p.RestoreParameterType(fi.WallType);
                }
            }


            // Fix for top offset of the wall
            if (parameters != null)
            {
                try
                {
                
                    // Each constraint is found by matching the built-in parameter's label against
                    // the saved definition name, and it is restored ahead of the general loop. Any
                    // failure in this block is swallowed.
                    var topOffset = LabelUtils.GetLabelFor(BuiltInParameter.WALL_HEIGHT_TYPE);
                    Tallenex.Revit.LorroZo.Common.ParameterInformation topOffsetPI = parameters.Find(x => x.definition.Name == topOffset);
                    if (topOffsetPI != null)
                    {
                        topOffsetPI.RestoreParameter(fi);
                    }

                    var bottomOffset = LabelUtils.GetLabelFor(BuiltInParameter.WALL_BASE_CONSTRAINT);
                    Tallenex.Revit.LorroZo.Common.ParameterInformation bottomOffsetPI = parameters.Find(x => x.definition.Name == bottomOffset);
                    if (bottomOffsetPI != null)
                    {
                        bottomOffsetPI.RestoreParameter(fi);
                    }
                }
                catch { }
            }




            // Restores every saved instance parameter, including the two constraints once more.
            foreach (Tallenex.Revit.LorroZo.Common.ParameterInformation p in parameters)
            {
                p.RestoreParameter(fi);
            }

            // Skipped when the location curve is cyclic. These sets run after the general restore,
            // so they override the offset and height values copied from the original wall.
            if (!(fi.Location as LocationCurve).Curve.IsCyclic)
            {
                try
                {
                    Parameter l = fi.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);

                    if (l != null && !l.IsReadOnly)
                    {
                        l.Set(profileZBaseOffset);
                    }

                    Parameter a = fi.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET);

                    if (a != null && !a.IsReadOnly)
                    {
                        a.Set(profileZTopOffset);
                    }

                    Parameter al = fi.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);

                    if (al != null && !al.IsReadOnly)
                    {
                        // Height is the top offset minus the base offset. For
                        // example, top 3.0 and base -0.5 give 3.5.
                        al.Set(profileZTopOffset - profileZBaseOffset);
                    }

                }
                catch { }
            }
        }
    }
}
