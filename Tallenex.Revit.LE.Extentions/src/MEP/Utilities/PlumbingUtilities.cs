/*
 * Helpers for Revit plumbing models. They join pipe placeholders at tees and crosses, insert tee,
 * cross, elbow or transition fittings where connectors meet at a point, list a pipe type's
 * available sizes, and stretch, split or create pipes. The placeholder and fitting methods first
 * find which pipes are collinear. They then order the pipes or connectors so that collinear runs
 * are paired before handing them to the Revit API. Most public methods catch every exception, log
 * it through DebugUtilities and return false, null or nothing. Callers therefore see failure only
 * as a missing result. Methods that edit the model change the document, so they have to run inside
 * an open Revit transaction.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using System.Linq;
using System.Data;

namespace Tallenex.Revit.LE.Extentions.MEP.Utilities
{
    public class PlumbingUtilities
    {
        /// <summary>
        /// Joins three placeholders at a tee. It looks for the collinear pair and checks that every
        /// pipe ends at the same point, trying pipe1's start first and then its end. Returns true
        /// only if the Revit call succeeds. If no pair is collinear, the list stays empty, neither
        /// count reaches three, and the method returns false.
        /// </summary>
        public static Boolean ConnectPipePlaceholdersAtTee(Pipe pipe1, Pipe pipe2, Pipe pipe3)
        {
            try
            {
                List<MEPCurve> curves = new List<MEPCurve>();

                // The curves are ordered as run, run, branch. The two collinear pipes come first
                // and the remaining pipe comes last.
                if (MyGeometry.IsCollinearLocationCurveCurves(pipe1, pipe2))
                {
                    curves.Add(pipe1);
                    curves.Add(pipe2);
                    curves.Add(pipe3);
                }
                else if (MyGeometry.IsCollinearLocationCurveCurves(pipe1, pipe3))
                {
                    curves.Add(pipe1);
                    curves.Add(pipe3);
                    curves.Add(pipe2);
                }
                else if (MyGeometry.IsCollinearLocationCurveCurves(pipe2, pipe3))
                {
                    curves.Add(pipe2);
                    curves.Add(pipe3);
                    curves.Add(pipe1);
                }

                // pipe1's endpoints are the candidate junction points. The tee must sit at one end
                // of pipe1, since pipe1 is one of the three pipes that meet.
                Element element = pipe1;
                Document doc = element.Document;
                Line line = MyGeometry.GetLocationCurveCurve(element) as Line;

                XYZ p = MyGeometry.GetEndPoint(line, 0);
                // For each curve, this projects its two endpoints and their distances to p.
                // Example: with p at (0,0,0) and a curve from (0,0,0) to (5,0,0), dist0 is 0 and
                // dist1 is 5.
                var ds1 = curves.Select(item => new { item, l1 = MyGeometry.GetLocationCurveCurve((MEPCurve)item) as Line }).Select(a => new { a, p10 = MyGeometry.GetEndPoint(a.l1, 0) }).Select(b => new { b, p11 = MyGeometry.GetEndPoint(b.a.l1, 1) }).Select(c => new { c, dist0 = p.DistanceTo(c.b.p10) }).Select(d => new { d, dist1 = p.DistanceTo(d.c.p11) });

                // Keeps the nearer of the two endpoint distances. A curve touches p if either of
                // its ends does, whichever way it is drawn.
                var ds2 = ds1.Select(e => new { e, dist = (e.d.dist0 <= e.dist1) ? e.d.dist0 : e.dist1 });

                // The 0.001 tolerance is in the document's internal length units. Curves whose
                // nearest end is farther away are not part of the junction at p.
                var ds3 = ds2.Where(f => f.dist < 0.001);

                var ds4 = ds3.Select(g => g.e.d.c.b.a.item);


                // The tee is formed only when all three curves touch p. Otherwise the same test is
                // repeated at pipe1's other end.
                if (ds4.Count() == 3)
                {
                    // Index access assumes GetConnectorsAtPoint returns at least three connectors
                    // for these curves at p. A shorter list throws, and the catch below turns that
                    // into false.
                    List<Connector> connectors = MEPSystemUtilities.GetConnectorsAtPoint(curves, p);
                    Boolean ret = PlumbingUtils.ConnectPipePlaceholdersAtTee(doc, connectors[0], connectors[1], connectors[2]);
                    return ret;
                }

                // Second attempt: p becomes pipe1's end point, and the same distance filter is
                // rerun against it.
                p = MyGeometry.GetEndPoint(line, 1);

                var ds100 = curves.Select(item => new { item, l1 = MyGeometry.GetLocationCurveCurve((MEPCurve)item) as Line }).Select(a => new { a, p0 = MyGeometry.GetEndPoint(a.l1, 0) }).Select(b => new { b, p1 = MyGeometry.GetEndPoint(b.a.l1, 1) }).Select(c => new { c, dist0 = p.DistanceTo(c.b.p0) }).Select(d => new { d, dist1 = p.DistanceTo(d.c.p1) });

                var ds200 = ds100.Select(e => new { e, dist = (e.d.dist0 <= e.dist1) ? e.d.dist0 : e.dist1 });

                var ds300 = ds200.Where(f => f.dist < 0.001);

                var ds400 = ds300.Select(g => g.e.d.c.b.a.item);

                if (ds400.Count() == 3)
                {
                    List<Connector> connectors = MEPSystemUtilities.GetConnectorsAtPoint(curves, p);
                    Boolean ret = PlumbingUtils.ConnectPipePlaceholdersAtTee(doc, connectors[0], connectors[1], connectors[2]);
                    return ret;
                }

            }
            catch (Exception ex)
            {
                // Every failure, including a missing collinear pair or too few connectors, is
                // logged here, and the method falls through to return false.
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Joins three placeholders into a cross by element id, ordered as branch first and the
        /// collinear run second and third. If no pair is collinear, curves stays empty, curves[0]
        /// throws, and the catch returns false.
        /// </summary>
        public static Boolean ConnectPipePlaceholdersAtCross(Pipe pipe1, Pipe pipe2, Pipe pipe3)
        {
            try
            {
                Document doc = pipe1.Document;

                List<MEPCurve> curves = new List<MEPCurve>();

                // The layout here is the reverse of the tee method: the non-collinear pipe is
                // added first, before the collinear pair.
                if (MyGeometry.IsCollinearLocationCurveCurves(pipe1, pipe2))
                {
                    curves.Add(pipe3);
                    curves.Add(pipe1);
                    curves.Add(pipe2);
                }
                else if (MyGeometry.IsCollinearLocationCurveCurves(pipe1, pipe3))
                {
                    curves.Add(pipe2);
                    curves.Add(pipe1);
                    curves.Add(pipe3);
                }
                else if (MyGeometry.IsCollinearLocationCurveCurves(pipe2, pipe3))
                {
                    curves.Add(pipe1);
                    curves.Add(pipe2);
                    curves.Add(pipe3);
                }

                Boolean ret = PlumbingUtils.ConnectPipePlaceholdersAtCross(doc, curves[0].Id, curves[1].Id, curves[2].Id);

                return ret;

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Two-placeholder overload. It passes both ids straight to the Revit call with no
        /// collinearity check or reordering.
        /// </summary>
        public static Boolean ConnectPipePlaceholdersAtCross(Pipe pipe1, Pipe pipe2)
        {
            try
            {
                Document doc = pipe1.Document;
                Boolean ret = PlumbingUtils.ConnectPipePlaceholdersAtCross(doc, pipe1.Id, pipe2.Id);
                return ret;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Joins four placeholders into a cross. pipe1 is paired with whichever later pipe is
        /// collinear with it, and the other two pipes form the second run. The collinearity test
        /// also returns the intersection point through aPoint, and connectors on both runs are
        /// gathered at that point.
        /// </summary>
        public static Boolean ConnectPipePlaceholdersAtCross(Pipe pipe1, Pipe pipe2, Pipe pipe3,Pipe pipe4)
        {
            try
            {
                XYZ aPoint = null;

                List<MEPCurve> curves1 = new List<MEPCurve>();
                List<MEPCurve> curves2 = new List<MEPCurve>();

                // The checks are tried in order and the first collinear match wins. Only pairs
                // that include pipe1 are tested. If none matches, aPoint stays null, both lists
                // are empty, and indexing throws into the catch.
                if (MyGeometry.IsCollinearLocationCurveCurves(pipe1, pipe2,ref aPoint))
                {
                    curves1.Add(pipe1);
                    curves1.Add(pipe2);

                    curves2.Add(pipe3);
                    curves2.Add(pipe4);
                }
                else if (MyGeometry.IsCollinearLocationCurveCurves(pipe1, pipe3,ref aPoint))
                {
                    curves1.Add(pipe1);
                    curves1.Add(pipe3);

                    curves2.Add(pipe2);
                    curves2.Add(pipe4);
                }
                else if (MyGeometry.IsCollinearLocationCurveCurves(pipe1, pipe4,ref aPoint))
                {
                    curves1.Add(pipe1);
                    curves1.Add(pipe4);

                    curves2.Add(pipe2);
                    curves2.Add(pipe3);
                }

                List<Connector> connectors1 = MEPSystemUtilities.GetConnectorsAtPoint(curves1, aPoint);
                List<Connector> connectors2 = MEPSystemUtilities.GetConnectorsAtPoint(curves2, aPoint);

                Document doc = pipe1.Document;

                // Connectors are passed as the first run's two ends followed by the second run's
                // two ends.
                Boolean ret = PlumbingUtils.ConnectPipePlaceholdersAtCross(doc, connectors1[0], connectors1[1], connectors2[0], connectors2[1]);

                return ret;


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Makes a placeholder from p1 to p2 using the source pipe's type, level and diameter.
        /// Unlike the other methods, it has no catch, so errors reach the caller.
        /// </summary>
        public static Pipe CreatePlaceholder(Pipe p, XYZ p1, XYZ p2)
        {
            ElementId pipeTypeId = p.PipeType.Id;
            ElementId levelId = p.GetLevel().Id;

            Line line = MyGeometry.GetLocationCurveCurve(p) as Line;
            XYZ startPt = MyGeometry.GetEndPoint(line, 0);

            Pipe placeholder = Pipe.CreatePlaceholder(p.Document, pipeTypeId, levelId, p1, p2);

            double diameter0 = p.GetParameterValueAsDoubleNotNullable(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
            // Placeholder creation takes no size, so the diameter is copied afterward from the
            // source pipe's built-in diameter parameter.
            placeholder.SetParameterValue(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, diameter0);

            return placeholder;
        }

        /// <summary>
        /// Inserts a fitting where pipe connectors meet at pdPoint and returns it through fi. The
        /// fitting type is chosen by how many connectors are found there. fi is reset to null
        /// first, so it stays null when no rule matches, the connector lookup returns null, or
        /// creation throws.
        /// </summary>
        public static void AddFittings(Document _document, XYZ pdPoint, ref FamilyInstance fi, XYZ mainVector=null)
        {
            try
            {
                fi = null;

                List<Connector> connectors = MEPSystemUtilities.GetConnectorsAtPoint(_document, pdPoint);

                if (connectors != null)
                {
                    if (connectors.Count == 3)
                    {
                        // Three connectors make a tee. The document is regenerated after every
                        // fitting, so later geometry queries see the new element.
                        fi = MEPSystemUtilities.NewTeeFitting(_document, connectors[0], connectors[1], connectors[2]);
                        DocumentManager.RegenerateDocument(_document);
                    }
                    else if (connectors.Count == 4)
                    {
                        // For a cross, the connectors are reordered so that [0],[1] and [2],[3]
                        // are collinear pairs. Three pairings are tested in turn. If none fits, no
                        // fitting is made.
                        Boolean isInCrossOrder = false;

                        if (MyGeometry.IsCollinearLocationCurveCurves(connectors[0].Owner, connectors[1].Owner) && MyGeometry.IsCollinearLocationCurveCurves(connectors[2].Owner, connectors[3].Owner))
                        {
                            isInCrossOrder = true;
                        }
                        else if (MyGeometry.IsCollinearLocationCurveCurves(connectors[0].Owner, connectors[2].Owner) && MyGeometry.IsCollinearLocationCurveCurves(connectors[1].Owner, connectors[3].Owner))
                        {
                            isInCrossOrder = true;
                            // Example: if 0 is collinear with 2 and 1 with 3, swapping 1 and 2
                            // gives the order 0,2,1,3. Each pair then sits next to the other.
                            Connector cTemp = connectors[1];
                            connectors[1] = connectors[2];
                            connectors[2] = cTemp;
                        }
                        else if (MyGeometry.IsCollinearLocationCurveCurves(connectors[0].Owner, connectors[3].Owner) && MyGeometry.IsCollinearLocationCurveCurves(connectors[1].Owner, connectors[2].Owner))
                        {
                            isInCrossOrder = true;
                            Connector cTemp = connectors[1];
                            connectors[1] = connectors[3];
                            connectors[3] = cTemp;
                        }

                        if (isInCrossOrder)
                        {
                            Boolean isPrependicular = false;
                            // When mainVector is given and is not parallel to connector 0's Z
                            // direction (within 0.001), the pairs are swapped. The run that does
                            // not follow connector 0's direction is then passed first to
                            // NewCrossFitting.
                            if (mainVector != null && !mainVector.IsCollinearVectors(connectors[0].CoordinateSystem.BasisZ, 0.001))
                            {
                                fi = MEPSystemUtilities.NewCrossFitting(_document, connectors[2], connectors[3], connectors[0], connectors[1]);
                                isPrependicular = true;
                            }
                            if (!isPrependicular)
                            {
                                fi = MEPSystemUtilities.NewCrossFitting(_document, connectors[0], connectors[1], connectors[2], connectors[3]);
                            }
                            DocumentManager.RegenerateDocument(_document);
                        }
                    }
                    else if (connectors.Count == 2)
                    {
                        // With two connectors, each owner is sorted by kind. A pipe meeting an
                        // existing fitting gets a transition, and two pipes get an elbow or a
                        // transition.
                        List<FamilyInstance> fiList = new List<FamilyInstance>();
                        List<Pipe> pipeList = new List<Pipe>();
                        QualifyElement(connectors[0].Owner, ref fiList, ref pipeList);
                        QualifyElement(connectors[1].Owner, ref fiList, ref pipeList);

                        // Exactly one fitting and one pipe means a transition is inserted
                        // directly, with no angle or size check.
                        if (fiList.Count == 1 && pipeList.Count == 1)
                        {
                            fi = MEPSystemUtilities.NewTransitionFitting(_document, connectors[0], connectors[1]);
                            DocumentManager.RegenerateDocument(_document);
                        }
                        else if (pipeList.Count == 2)
                        {
                            Curve curve0 = pipeList[0].GetLocationCurveCurve();
                            Curve curve1 = pipeList[1].GetLocationCurveCurve();

                            XYZ v1 = curve0.GetVectorOfCurve();
                            XYZ v2 = curve1.GetVectorOfCurve();
                            // AngleTo gives the unsigned angle in radians, from 0 to pi, between
                            // the two curve directions. Example: pipes along X and Y give pi/2.
                            Double a = v1.AngleTo(v2);


                            // Within 0.01 radians of a right angle, an elbow is used. Any other
                            // angle only gets a fitting in the parallel, different-diameter case
                            // below.
                            if (Math.Abs(Math.PI / 2.0 - a) < 0.01)
                            {
                                fi = MEPSystemUtilities.NewElbowFitting(_document, connectors[0], connectors[1]);
                                DocumentManager.RegenerateDocument(_document);
                            }
                            else
                            {
                                double d0 = pipeList[0].GetParameterValueAsDoubleNotNullable(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                                double d1 = pipeList[1].GetParameterValueAsDoubleNotNullable(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                                // A transition is made only when both curves point the same way
                                // (angle under 0.001) and the diameters differ by more than 0.001.
                                // Equal sizes or any other angle leave fi null.
                                if (Math.Abs(a) < 0.001 && Math.Abs(d0 - d1) > 0.001)
                                {
                                    fi = MEPSystemUtilities.NewTransitionFitting(_document, connectors[0], connectors[1]);
                                    DocumentManager.RegenerateDocument(_document);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Adds the element to pipeList if it is a Pipe, or to fiList if it is a FamilyInstance. A
        /// pipe is not a FamilyInstance, so at most one list grows. Any other element, or null,
        /// adds nothing.
        /// </summary>
        public static void QualifyElement(Element element, ref List<FamilyInstance> fiList, ref List<Pipe> pipeList)
        {
            Pipe pipe = element as Pipe;
            if (pipe != null)
            {
                pipeList.Add(pipe);
            }

            FamilyInstance fi = element as FamilyInstance;
            if (fi != null)
            {
                fiList.Add(fi);
            }
        }

        #region MepSizes

        /// <summary>
        /// Builds a two-column table of the pipe type's sizes in ascending nominal order. The value
        /// column holds the nominal diameter as raw API text, and the display column holds the same
        /// diameter formatted in document units. Returns null if listing or formatting throws,
        /// including when GetMepSizes itself returns null.
        /// </summary>
        public static DataTable GetMepSizesData(PipeType pipeType)
        {
            try
            {
                List<MEPSize> mepSizes = GetMepSizes(pipeType);

                Document doc = pipeType.Document;

                DataTable dataTable = new DataTable();
                dataTable.Columns.Add(GlobalConstantsBid.Value_ColumnName);
                dataTable.Columns.Add(GlobalConstantsBid.Display_ColumnName);

                foreach (MEPSize m in mepSizes)
                {
                    // The nominal diameter is converted from internal units into a fractional
                    // display string using the document's pipe size units.
                    String display_value = MyUnit.CovertFromAPI_Fractional(doc, UnitType.UT_PipeSize, m.NominalDiameter, true, 3);
                    dataTable.Rows.Add(m.NominalDiameter.ToString(), display_value);
                }
                return dataTable;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Collects the sizes of every segment named in the pipe type's segment routing rules.
        /// Sizes are deduplicated by nominal diameter and returned in ascending order. With no
        /// rules the list is empty. If a rule's part is not a Segment, sc is null, GetSizes throws,
        /// and the method returns null.
        /// </summary>
        public static List<MEPSize> GetMepSizes(PipeType pipeType)
        {
            try
            {
                SortedDictionary<Double, MEPSize> dic1 = new SortedDictionary<Double, MEPSize>();

                RoutingPreferenceManager mgr = pipeType.RoutingPreferenceManager;

                int count = mgr.GetNumberOfRules(RoutingPreferenceRuleGroupType.Segments);

                for (int i = 0; i != count; i++)
                {
                    RoutingPreferenceRule rule = mgr.GetRule(RoutingPreferenceRuleGroupType.Segments, i);
                    Segment sc =  pipeType.Document.GetElement(rule.MEPPartId) as Segment;

                    ICollection<MEPSize> mepSizes = sc.GetSizes();

                    foreach (MEPSize m in mepSizes)
                    {
                        // Rounding to 6 decimals merges diameters that differ only by
                        // floating-point noise. Example: 0.08333331 and 0.08333334 both become key
                        // 0.083333. The first size seen for a key is kept.
                        Double nominalDiameter = Math.Round(m.NominalDiameter, 6);
                        if (!dic1.ContainsKey(nominalDiameter))
                        {
                            dic1.Add(nominalDiameter, m);
                        }
                    }
                }

                // SortedDictionary enumerates keys in ascending order, so the list comes out from
                // smallest to largest diameter.
                List<MEPSize> mepSizes1 = new List<MEPSize>();
                if (dic1.Count > 0)
                {
                    foreach (KeyValuePair<Double, MEPSize> keyValue in dic1)
                    {
                        mepSizes1.Add(keyValue.Value);
                    }
                }

                return mepSizes1;

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetMepSizes(PipeType pipeType)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Alternative size lookup. It prefers sizes from segments whose schedule type id equals
        /// the pipe type's Class id. If none match, it falls back to sizes from all segments that
        /// lie within the size range of the first segment rule. Results are deduplicated and sorted
        /// as in GetMepSizes.
        /// </summary>
        public static List<MEPSize> GetMepSizes__0000(PipeType pipeType)
        {
            try
            {
                Document doc = pipeType.Document;

                String name = ElementInfoCS.GetPipeTypeMaterial(pipeType).Name;

                int scheduleTypeIdNumber = pipeType.Class.Id.IntegerValue;

                SortedDictionary<Double, MEPSize> dic1 = new SortedDictionary<Double, MEPSize>();
                SortedDictionary<Double, MEPSize> dic2 = new SortedDictionary<Double, MEPSize>();

                RoutingPreferenceManager mgr = pipeType.RoutingPreferenceManager;

                // The -1 sentinels switch off the range fallback. They remain in place if there is
                // no first rule or its first criterion is not a primary size criterion, because
                // the inner catch swallows that failure.
                Double min = -1, max = -1;
                try
                {
                    int count = mgr.GetNumberOfRules(RoutingPreferenceRuleGroupType.Segments);

                    RoutingPreferenceRule rule = mgr.GetRule(RoutingPreferenceRuleGroupType.Segments, 0);

                    PrimarySizeCriterion pre = rule.GetCriterion(0) as PrimarySizeCriterion;

                    min = Math.Round(pre.MinimumSize, 6);
                    max = Math.Round(pre.MaximumSize, 6);

                }
                catch { }

                RoutingConditions routingConditions = new RoutingConditions(RoutingPreferenceErrorLevel.Error);

                ElementId elementId = mgr.GetMEPPartId(RoutingPreferenceRuleGroupType.Segments, routingConditions);
                int m_iMEPPartId = elementId.IntegerValue;

                FilteredElementCollector collector = new FilteredElementCollector(pipeType.Document);
                collector.OfClass(typeof(PipeSegment));
                List<PipeSegment> pipeSegments = collector.Cast<PipeSegment>().ToList();
                foreach (Element element in collector)
                {
                    PipeSegment segment = element as PipeSegment;

                    if (segment != null)
                    {
                        
                        ICollection<MEPSize> mepSizes = segment.GetSizes();

                        // The primary match compares the segment's schedule type id with the pipe
                        // type's Class id. It also requires that id to resolve to a
                        // PipeScheduleType before the sizes are added to dic1.
                        if (segment.ScheduleTypeId.IntegerValue == scheduleTypeIdNumber)
                        {
                            Element element1 = ElementInfoCS.GetElement(doc, segment.ScheduleTypeId);
                            PipeScheduleType pipeScheduleType = element1 as PipeScheduleType;

                            if (pipeScheduleType != null)
                            {
                                foreach (MEPSize m in mepSizes)
                                {
                                    Double nominalDiameter = Math.Round(m.NominalDiameter, 6);
                                    if (!dic1.ContainsKey(nominalDiameter))
                                    {
                                        dic1.Add(nominalDiameter, m);
                                    }
                                }
                            }
                        }

                        // Every segment contributes to dic2, whatever its schedule type, as long
                        // as a positive range was read. Sizes are kept only when their rounded
                        // diameter lies within min..max inclusive.
                        if (min > 0 && max > 0)
                        {
                            foreach (MEPSize m in mepSizes)
                            {
                                Double nominalDiameter = Math.Round(m.NominalDiameter, 6);

                                if (nominalDiameter >= min && nominalDiameter <= max)
                                {
                                    if (!dic2.ContainsKey(nominalDiameter))
                                    {
                                        dic2.Add(nominalDiameter, m);
                                    }
                                }
                            }
                        }
                    }
                }

                List<MEPSize> mepSizes1 = new List<MEPSize>();
                // dic1 wins whenever it is non-empty. dic2 is used only when no schedule-type
                // match produced any size.
                if (dic1.Count > 0)
                {
                    foreach (KeyValuePair<Double, MEPSize> keyValue in dic1)
                    {
                        mepSizes1.Add(keyValue.Value);
                    }
                }
                else if (dic2.Count > 0)
                {
                    foreach (KeyValuePair<Double, MEPSize> keyValue in dic2)
                    {
                        mepSizes1.Add(keyValue.Value);
                    }
                }

                return mepSizes1;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        #endregion

        #region matching in length

        /// <summary>
        /// Replaces the pipe's location with a straight line from startPoint to endPoint. It does
        /// nothing if the pipe is null or its location curve is not a Line.
        /// </summary>
        public static void StrechPipe(Pipe pipe, XYZ startPoint, XYZ endPoint)
        {
            try
            {
                if (pipe != null)
                {
                    Document doc = pipe.Document;

                    Line line1 = MyGeometry.GetLocationCurveCurve(pipe) as Line;

                    if (line1 != null)
                    {
                        Line line = MyGeometry.NewLineBound(doc.Application.Create, startPoint, endPoint);

                        LocationCurve locationCurve = MyGeometry.GetLocationCurve(pipe);
                        locationCurve.Curve = line;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  StrechPipe(Pipe pipe, XYZ startPoint, XYZ endPoint)  ", ex);
            }
        }

        /// <summary>
        /// Moves whichever end of the pipe is nearer to point onto point and keeps the other end.
        /// Example: for a pipe from (0,0,0) to (10,0,0) and point (-2,0,0), dist1 is 2 and dist2 is
        /// 12, so the new line runs from (-2,0,0) to (10,0,0).
        /// </summary>
        public static void StrechPipe(Pipe pipe, XYZ point)
        {
            try
            {
                if (pipe != null)
                {
                    Document doc = pipe.Document;

                    Line line1 = MyGeometry.GetLocationCurveCurve(pipe) as Line;

                    if (line1 != null)
                    {
                        XYZ aPoint = MyGeometry.GetEndPoint(line1, 0);
                        XYZ bPoint = MyGeometry.GetEndPoint(line1, 1);

                        Double dist1 = point.DistanceTo(aPoint);

                        Double dist2 = point.DistanceTo(bPoint);

                        Line line = null;

                        LocationCurve locationCurve = MyGeometry.GetLocationCurve(pipe);

                        // On a tie the else branch runs, so the end point is the one moved.
                        if (dist2 > dist1)
                        {
                            line = MyGeometry.NewLineBound(doc.Application.Create, point, bPoint);
                        }
                        else
                        {
                            line = MyGeometry.NewLineBound(doc.Application.Create, aPoint, point);
                        }

                        locationCurve.Curve = line;

                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" StrechPipe(Pipe pipe, XYZ point)  ", ex);
            }
        }

        /// <summary>
        /// Splits the pipe at point into two pipes. The original is shortened to start..point, and
        /// the copy runs point..end. The copy is returned. It returns null when point is not on the
        /// curve within 0.001, or lies within 0.001 of either end.
        /// </summary>
        public static Pipe SplitPipe(Pipe pipe, XYZ point)
        {
            try
            {
                Pipe pipe1 = null;

                Document doc = pipe.Document;

                Curve curve = MyGeometry.GetLocationCurveCurve(pipe);

                XYZ start = MyGeometry.GetEndPoint(curve, 0);
                XYZ end = MyGeometry.GetEndPoint(curve, 1);

                // Projecting onto the curve and comparing with the input point confirms the point
                // lies on the pipe. The two end-distance checks rule out zero-length pieces.
                XYZ projected = MyGeometry.GetPointProjected(curve, point);

                if (projected.DistanceTo(point) < 0.001 && projected.DistanceTo(start) > 0.001 && projected.DistanceTo(end) > 0.001)
                {
                    Line line2 = MyGeometry.GetLocationCurveCurve(pipe) as Line;
                    LocationCurve locationCurve2 = MyGeometry.GetLocationCurve(pipe);
                    if (line2 != null)
                    {

                        Line line = MyGeometry.NewLineBound(doc.Application.Create, start, projected);
                        locationCurve2.Curve = line;
                        // Regenerating after shortening means the copy is made from the updated
                        // geometry.
                        doc.RegenerateWithRefreshActiveView();

                        // The copy is offset by the shortened segment's vector (projected minus
                        // start). Its location is then overwritten with projected..end, so the
                        // offset only decides where it first lands.
                        XYZ ss = MyGeometry.GetEndPoint(line, 1) - MyGeometry.GetEndPoint(line, 0);

                        pipe1 = ElementTransformUtilities.CopyElement(pipe, ss) as Pipe;
                        if (pipe1 != null)
                        {
                            LocationCurve locationCurve = MyGeometry.GetLocationCurve(pipe1);

                            Line lineLast = MyGeometry.NewLineBound(doc.Application.Create, projected, end);

                            locationCurve.Curve = lineLast;
                        }
                        doc.RegenerateWithRefreshActiveView();
                    }
                }

                return pipe1;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SplitPipe(Pipe pipe, XYZ point)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// When disconect is true, the pipe's connections are broken first, and their points are
        /// reported through points. The split then follows as in the two-argument overload.
        /// </summary>
        public static Pipe SplitPipe(Pipe pipe, XYZ point, Boolean disconect, ref List<XYZ> points)
        {
            try
            {
                if (disconect)
                {
                    MEPSystemUtilities.DisconnectElement(pipe, ref points);
                }

                return SplitPipe(pipe, point);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SplitPipe(Pipe pipe, XYZ point, bool disconect, ref List<XYZ> points)  ", ex);
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Creates a pipe of the given type between the two points and then sets its diameter.
        /// Regeneration happens before the diameter is set, so the new element is fully built when
        /// its parameter is written. Returns null if any step throws.
        /// </summary>
        public static Pipe NewPipe(PipeType pipeType, XYZ point0, XYZ point1, double diameter)
        {
            try
            {
                Document doc = pipeType.Document;
                Pipe pipe = doc.Create.NewPipe(point0, point1, pipeType);
                doc.RegenerateDocument();

                pipe.SetParameterValue(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, diameter);

                return pipe;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" NewPipe(PipeType pipeType, XYZ point0, XYZ point1, double diameter)  ", ex);
            }
            return null;
        }
    }
}
