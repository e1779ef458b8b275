/*
 * Static helpers for Revit plumbing work: they connect pipe placeholders at tees and crosses,
 * choose and insert a fitting from the connectors that meet at a point, list the pipe sizes a pipe
 * type offers, and stretch or split pipes by rewriting their location curve. The connect methods
 * first sort the pipes so that a collinear pair sits together, because the Revit connect calls
 * take the run and the branch in fixed positions. The methods share no state, and each one takes
 * its Document from the element or type passed in. Methods that change the model run inside the
 * caller's open transaction, as Revit requires. Most methods catch every exception, log it through
 * DebugUtilities, and return false or null.
 */
using System; 
using System.Collections.Generic; 
using System.Linq; 
using System.Windows; 
using System.Windows.Controls; 
using System.Windows.Documents; 
using System.Data; 

using Autodesk.Revit.DB; 
using Autodesk.Revit.Exceptions; 
using Autodesk.Revit.DB.Plumbing; 

using Tallenex.Revit.LorroZo.Common; 
using Tallenex.Revit.LorroZo.Utilities;

using Tallenex.Revit.UnitUtilitiesLD;
using Autodesk.Revit.UI.Selection;

namespace Tallenex.Revit.LorroZo.MEP.Utilities
{
    public  class PlumbingUtilities
    {
        /// <summary>
        /// Builds pipeCurves with the collinear pair first and the branch last. It then tests
        /// whether all three pipes have an end within 0.001 of pipe1's start point, and if not, of
        /// pipe1's end point. If one of those points is shared by all three, it passes the
        /// connectors found there to Revit's tee call. It returns false when no pair is collinear,
        /// when no shared point is found, or on any exception.
        /// </summary>
        public static bool ConnectPipePlaceholdersAtTee(Pipe pipe1, Pipe pipe2, Pipe pipe3)
        {
            List<MEPCurve> pipeCurves = new List<MEPCurve>();
            try
            {
                
                // Only the first collinear pair found sets the order. If no pair is collinear,
                // pipeCurves stays empty, both counts below are 0, and the method returns false.
                if (MyGeometry.IsCollinearLocationCurveCurves(pipe1, pipe2))
                {
                    pipeCurves.Add(pipe1);
                    pipeCurves.Add(pipe2);
                    pipeCurves.Add(pipe3);
                   
                }
                else if (MyGeometry.IsCollinearLocationCurveCurves(pipe1, pipe3))
                {
                    pipeCurves.Add(pipe1);
                    pipeCurves.Add(pipe3);
                    pipeCurves.Add(pipe2);
                   
                }
                else if (MyGeometry.IsCollinearLocationCurveCurves(pipe2, pipe3))
                {
                    pipeCurves.Add(pipe2);
                    pipeCurves.Add(pipe3);
                    pipeCurves.Add(pipe1);
                  
                }
            
                // pipe1 supplies both the document and the two candidate junction points. It is in
                // pipeCurves in every ordering, so it always matches its own endpoint at distance
                // 0.
                Element pipe0 = pipe1;
                Document document = pipe0.Document;
              
                Line line = MyGeometry.GetLocationCurveCurve(pipe0) as Line;
                XYZ p0 = MyGeometry.GetEndPoint(line, 0);
                // For each pipe, keeps the distance from p0 to whichever of its two ends is
                // nearer. For example, a pipe from (0,0,5) to (0,0,0) gives 0 when p0 is (0,0,0).
                var cc = from item in pipeCurves
                         let l1 = MyGeometry.GetLocationCurveCurve(item) as Line
                         let p10 = MyGeometry.GetEndPoint(l1, 0)
                         let p11 = MyGeometry.GetEndPoint(l1, 1)
                         let dist0 = p0.DistanceTo(p10)
                         let dist1 = p0.DistanceTo(p11)
                         let dist = dist0 <= dist1 ? dist0 : dist1
                         select new
                         {
                             item=item,
                             l1 = l1,
                             dist=dist
                         };
                var ccc = from item in cc
                          where item .dist <0.001
                          select item.item ;



                // A count of 3 means every pipe touches p0 within 0.001 internal units. Example:
                // pipe1 from (0,0,0) to (10,0,0), and pipe2 and pipe3 each have an end at (0,0,0),
                // so all three pass and the tee is built there.
                if (ccc.Count() == 3)
                {
                    var connectors = MEPSystemUtilities.GetConnectorsAtPoint(pipeCurves, p0);
                    bool ccccc = Autodesk.Revit.DB.Plumbing.PlumbingUtils.ConnectPipePlaceholdersAtTee(document, connectors[0], connectors[1], connectors[2]);
                    return ccccc;
                }

                // Otherwise it repeats the same test at pipe1's end point, which covers a junction
                // at the far end of pipe1.
                XYZ p1 = MyGeometry.GetEndPoint(line, 1);
                var cc1 = from item in pipeCurves
                          let l1 = MyGeometry.GetLocationCurveCurve(item) as Line
                          let p10 = MyGeometry.GetEndPoint(l1, 0)
                          let p11 = MyGeometry.GetEndPoint(l1, 1)
                          let dist0 = p1.DistanceTo(p10)
                          let dist1 = p1.DistanceTo(p11)
                          let dist = dist0 <= dist1 ? dist0 : dist1
                          select new
                          {
                              item=item,
                              l1 = l1,
                              dist=dist
                          };
                var ccc1 = from item in cc1
                          where item .dist < 0.001
                          select item.item;
                if (ccc1.Count() == 3)
                {
                    var connectors = MEPSystemUtilities.GetConnectorsAtPoint(pipeCurves, p1);
                    bool ccccc = Autodesk.Revit.DB.Plumbing.PlumbingUtils.ConnectPipePlaceholdersAtTee(document, connectors[0], connectors[1], connectors[2]);
                    return ccccc;
                }
              
             

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return false;
        }

     

        /// <summary>
        /// Puts the branch first and the collinear pair after it, then passes the element ids to
        /// Revit's id-based cross overload. If no pair is collinear, the list is empty and indexing
        /// it throws. The exception is caught and the method returns false.
        /// </summary>
        public static bool ConnectPipePlaceholdersAtCross(Pipe pipe1, Pipe pipe2, Pipe pipe3)
        {
            try
            {
                Element pipe0 = pipe1;
                Document document = pipe0.Document;
                List<MEPCurve> pipeCurves = new List<MEPCurve>();
                
                if (MyGeometry.IsCollinearLocationCurveCurves(pipe1, pipe2))
                {
                    pipeCurves.Add(pipe3);
                    pipeCurves.Add(pipe1);
                    pipeCurves.Add(pipe2);
                   
                }
                else if (MyGeometry.IsCollinearLocationCurveCurves(pipe1, pipe3))
                {
                    pipeCurves.Add(pipe2);
                    pipeCurves.Add(pipe1);
                    pipeCurves.Add(pipe3);
                   
                }
                else if (MyGeometry.IsCollinearLocationCurveCurves(pipe2, pipe3))
                {
                    pipeCurves.Add(pipe1);
                    pipeCurves.Add(pipe2);
                    pipeCurves.Add(pipe3);
                   
                }



                var ccccc = Autodesk.Revit.DB.Plumbing.PlumbingUtils.ConnectPipePlaceholdersAtCross(document, 
                                    pipeCurves[0].Id, 
                                    pipeCurves[1].Id, 
                                    pipeCurves[2].Id
                                    );
              
                return ccccc;


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Passes the two pipes' ids straight to Revit's two-placeholder cross overload without
        /// checking order or geometry, and returns its result, or false on exception.
        /// </summary>
        public static bool ConnectPipePlaceholdersAtCross(Pipe pipe1, Pipe pipe2)
        {
            try
            {
                Element pipe0 = pipe1;
                Document document = pipe0.Document;

                var ccccc = Autodesk.Revit.DB.Plumbing.PlumbingUtils.ConnectPipePlaceholdersAtCross(document,
                                    pipe1.Id,
                                    pipe2.Id
                                    );

                return ccccc;


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Pairs pipe1 with whichever of pipe2, pipe3 or pipe4 is collinear with it, and sets the
        /// other two pipes aside as the second pair. The overload with the ref argument also fills
        /// startPoint, which is used as the junction where connectors are gathered.
        /// </summary>
        public static bool ConnectPipePlaceholdersAtCross(Pipe pipe1, Pipe pipe2, Pipe pipe3, Pipe pipe4)
        {
            XYZ startPoint = null;
            List<MEPCurve> pipeCurves1 = new List<MEPCurve>();
            List<MEPCurve> pipeCurves = new List<MEPCurve>();

            try
            {
                // Only pairs that include pipe1 are tested. If none is collinear, startPoint stays
                // null, both lists stay empty, and the failure goes through the catch to return
                // false.
                if (MyGeometry.IsCollinearLocationCurveCurves(pipe1, pipe2, ref startPoint))
                {
                    pipeCurves1.Add(pipe1);
                    pipeCurves1.Add(pipe2);

                    pipeCurves.Add(pipe3);
                    pipeCurves.Add(pipe4);

                }
                else if (MyGeometry.IsCollinearLocationCurveCurves(pipe1, pipe3, ref startPoint))
                {
                    pipeCurves1.Add(pipe1);
                    pipeCurves1.Add(pipe3);

                    pipeCurves.Add(pipe2);
                    pipeCurves.Add(pipe4);

                }
                else if (MyGeometry.IsCollinearLocationCurveCurves(pipe1, pipe4, ref startPoint))
                {
                    pipeCurves1.Add(pipe1);
                    pipeCurves1.Add(pipe4);

                    pipeCurves.Add(pipe2);
                    pipeCurves.Add(pipe3);

                }

                // The collinear pair's two connectors go first in the cross call and the other
                // pair's two connectors follow, so the call gets one run and then the other.
                List<Connector> connectors1 = MEPSystemUtilities.GetConnectorsAtPoint(pipeCurves1, startPoint);
                List<Connector> connectors = MEPSystemUtilities.GetConnectorsAtPoint(pipeCurves, startPoint);

                Document document = pipe1.Document;
                var ccccc = Autodesk.Revit.DB.Plumbing.PlumbingUtils.ConnectPipePlaceholdersAtCross(document,
                                                            connectors1[0],
                                                            connectors1[1],
                                                            connectors[0],
                                                            connectors[1]

                                                            );

                return ccccc;


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Creates a placeholder from p1 to p2 with the same pipe type and level as p. There is no
        /// try block, so failures reach the caller.
        /// </summary>
        public static Pipe CreatePlaceholder(Pipe p, XYZ p1, XYZ p2)
        {
            ElementId typeId = p.PipeType.Id;
            ElementId levelId = p.GetLevel().Id;
        
            Curve cline = MyGeometry.GetLocationCurveCurve(p);
            XYZ p0 = MyGeometry.GetEndPoint(cline, 0);
            Pipe pPlaceholder = Pipe.CreatePlaceholder(p.Document, typeId, levelId, p1, p2);
             // The placeholder is created from type and level only, so the diameter of p is copied
             // onto it afterwards.
             double f01 = p.GetParameterValueAsDoubleNotNullable(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
            pPlaceholder.SetParameterValue(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, f01);
            return pPlaceholder;
        
        }

       
        /// <summary>
        /// Finds every connector at pdPoint and picks a fitting from their count. With 3 connectors
        /// it adds a tee. With 4 it adds a cross once they form two collinear pairs. With 2 it adds
        /// a transition, or an elbow, depending on what owns them and how the pipes meet. Any other
        /// count adds nothing. fi returns the new fitting, or null.
        /// </summary>
        public  static void AddFittings(Document _document,XYZ pdPoint,ref FamilyInstance fi, XYZ mainVector=null)
        {
            try
            {
                // fi is cleared first, so when no case applies, or an exception is caught, the
                // caller gets null rather than a stale value.
                fi = null;
               
                List<Connector> connectors = MEPSystemUtilities.GetConnectorsAtPoint(_document, pdPoint);
                if (connectors != null)
                {
                    if (connectors.Count == 3)
                    {

                      
                       fi= MEPSystemUtilities.NewTeeFitting(_document, connectors[0], connectors[1], connectors[2]);
                       DocumentManager.RegenerateDocument(_document);
                      
                    }
                    else if (connectors.Count == 4)
                    {
                        bool f = false;
                        // Reorders the four connectors so that 0 and 1 sit on one collinear pair
                        // and 2 and 3 on the other. Example: if owners 0 and 2 and owners 1 and 3
                        // are collinear, swapping slots 1 and 2 gives the pairs (0,1) and (2,3).
                        if (MyGeometry.IsCollinearLocationCurveCurves(connectors[0].Owner, connectors[1].Owner)
                            && MyGeometry.IsCollinearLocationCurveCurves(connectors[2].Owner, connectors[3].Owner)
                            )
                        {
                            f = true;
                        }
                        else if (MyGeometry.IsCollinearLocationCurveCurves(connectors[0].Owner, connectors[2].Owner)
                            && MyGeometry.IsCollinearLocationCurveCurves(connectors[1].Owner, connectors[3].Owner)
                            )
                        {
                            f = true;
                            Connector cTemp = connectors[1];
                            connectors[1] = connectors[2];
                            connectors[2] = cTemp;
                        }
                        else if (MyGeometry.IsCollinearLocationCurveCurves(connectors[0].Owner, connectors[3].Owner)
                            && MyGeometry.IsCollinearLocationCurveCurves(connectors[1].Owner, connectors[2].Owner)
                            )
                        {
                            f = true;
                            Connector cTemp = connectors[1];
                            connectors[1] = connectors[3];
                            connectors[3] = cTemp;
                        }

                        // f stays false when no pairing is collinear, and then no cross is made
                        // and no regeneration happens.
                        if (f==true)
                        {
                            bool f1 = false;
                            if (mainVector!=null)
                            {
                               
                                // When a main direction is given and it is not collinear with
                                // connector 0's BasisZ within 0.001, pair 2–3 is treated as the
                                // main run and passed first. Otherwise pair 0–1 goes first.
                                if (!MyGeometry.IsCollinearVectors(mainVector, connectors[0].CoordinateSystem.BasisZ, 0.001))
                                {
                                    fi = MEPSystemUtilities.NewCrossFitting(_document, connectors[2], connectors[3], connectors[0], connectors[1]);
                                    f1 = true;
                                }
                            }
                            if (!f1)
                            {
                                fi = MEPSystemUtilities.NewCrossFitting(_document, connectors[0], connectors[1], connectors[2], connectors[3]);
                            }

                            DocumentManager.RegenerateDocument(_document);
                        }
                      
                    }
                    else if (connectors.Count == 2)
                    {
                        List<FamilyInstance> fiList = new List<FamilyInstance>();
                        List<Pipe> pipeList = new List<Pipe>();
                        // Sorts both owners into family instances and pipes. An owner of any other
                        // kind lands in neither list, so it matches none of the cases below.
                        QualifyElement(connectors[0].Owner,ref fiList,ref pipeList);
                        QualifyElement(connectors[1].Owner,ref fiList,ref pipeList);
                        // One fitting plus one pipe gives a transition between them.
                        if (fiList.Count==1 && pipeList.Count==1)
	                    {
		                        fi = MEPSystemUtilities.NewTransitionFitting(_document, connectors[0], connectors[1]);
                                 DocumentManager.RegenerateDocument(_document);
	                    }
                        else if ( pipeList.Count==2)
	                    {
		                    Curve l1= MyGeometry.GetLocationCurveCurve(pipeList[0]);
                            Curve l2= MyGeometry.GetLocationCurveCurve(pipeList[1]);

                            XYZ v1 = MyGeometry.GetVectorOfCurve(l1);
                            XYZ v2 = MyGeometry.GetVectorOfCurve(l2);

                            // AngleTo gives a value from 0 to π. If it lies within 0.01 of π/2
                            // (for example 1.565, off by about 0.006), the fitting is an elbow.
                            double angle = v1.AngleTo(v2);
                            if (Math.Abs(Math.PI / 2   - angle) < 0.01)
                            {
                                fi = MEPSystemUtilities.NewElbowFitting(_document, connectors[0], connectors[1]);
                                   DocumentManager.RegenerateDocument(_document);
                            }
                            else
                            {
                            double dia1 =pipeList[0].GetParameterValueAsDoubleNotNullable(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                            double dia2 = pipeList[1].GetParameterValueAsDoubleNotNullable(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                            // A transition is added only for pipes pointing the same way (angle
                            // under 0.001) whose diameters differ by more than 0.001. An angle
                            // near π, or an equal diameter, adds nothing.
                            if (Math.Abs(angle) < 0.001 && Math.Abs( dia1-dia2) > 0.001 )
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
        /// Adds element to whichever list matches its runtime type. A Pipe is not a FamilyInstance,
        /// so an element lands in at most one list, and a null element adds nothing.
        /// </summary>
        public static void QualifyElement(Element element, ref List<FamilyInstance> fiList, ref List<Pipe> pipeList)
        {
            var pipe = element as Pipe;
            if (pipe!=null)
            {

                pipeList.Add(pipe);

            }

            var Fi = element as FamilyInstance;
            if (Fi != null)
            {
                fiList.Add(Fi);
            }
        }
       

        /// <summary>
        /// Turns the sizes from GetMepSizes into a two-column table. The value column holds each
        /// nominal diameter as the raw internal number in text, and the display column holds the
        /// text MyUnit formats for the document. If GetMepSizes returns null, the loop throws and
        /// the method returns null.
        /// </summary>
        public static DataTable GetMepSizesData(PipeType pipeType)
        {
            try
            {
                List<MEPSize> result = PlumbingUtilities.GetMepSizes(pipeType);
                Document document = pipeType.Document;

                DataTable table = new DataTable();

                table.Columns.Add(GlobalConstantsBid.Value_ColumnName);
                table.Columns.Add(GlobalConstantsBid.Display_ColumnName);

                foreach (var item in result)
                {
                    var v = MyUnit.CovertFromAPI_Fractional(document, UnitType.UT_PipeSize, item.NominalDiameter, true, 3);
                    table.Rows.Add(item.NominalDiameter.ToString(), v);
                }


                return table;

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Walks every segment rule in the pipe type's routing preferences and gathers each
        /// segment's sizes. The sizes are keyed by nominal diameter rounded to 6 places, so the
        /// list comes back in ascending diameter order without duplicates.
        /// </summary>
        public static List<MEPSize> GetMepSizes(PipeType pipeType)
        {
            try
            {
                SortedDictionary<double, MEPSize> dictionary = new SortedDictionary<double, MEPSize>();

                RoutingPreferenceManager routingPreferenceManager = pipeType.RoutingPreferenceManager;

                int num = routingPreferenceManager.GetNumberOfRules(RoutingPreferenceRuleGroupType.Segments);

                for (int i = 0; i != num; i++)
                {
                    RoutingPreferenceRule rule = routingPreferenceManager.GetRule(RoutingPreferenceRuleGroupType.Segments, i);
                    // If a rule's part is not a Segment, the cast gives null, GetSizes throws, and
                    // the whole method returns null rather than a partial list.
                    Segment segment = pipeType.Document.GetElement(rule.MEPPartId) as Segment;

                    ICollection<MEPSize> sizes = segment.GetSizes();

                    foreach (MEPSize size in sizes)
                    {
                        // Rounding merges near-equal diameters. For example, 0.0833333 and
                        // 0.08333334 both become 0.083333, and only the size seen first is kept.
                        double diameter = Math.Round(size.NominalDiameter, 6);

                        if (!dictionary.ContainsKey(diameter))
                        {
                            dictionary.Add(diameter, size);
                        }
                    }
                }
                List<MEPSize> list = new List<MEPSize>();
                if (dictionary.Count > 0)
                {
                    foreach (var item in dictionary)
                    {
                        list.Add(item.Value);
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetMepSizes(PipeType pipeType)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Gathers sizes by scanning every PipeSegment in the document instead of the routing
        /// rules. Sizes from segments whose ScheduleTypeId equals the pipe type's Class id go into
        /// dictionary1. Sizes inside the Min–Max range of the first segment rule's primary size
        /// criterion go into dictionary2. dictionary1 wins when it holds anything, dictionary2 is
        /// the fallback, and otherwise the list is empty.
        /// </summary>
        public static List<MEPSize> GetMepSizes__0000(PipeType pipeType)
        {
            try
            {

                Document document = pipeType.Document;

                string mat01 = pipeType.Material.Name;

                int ptId = pipeType.Class.Id.IntegerValue;

                RoutingPreferenceManager routingPreferenceManager0 = pipeType.RoutingPreferenceManager;

                // -1 marks a range that could not be read. If the inner try fails, for example
                // because there are no rules or the first criterion is not a PrimarySizeCriterion,
                // both stay -1 and the range filter below is skipped.
                double Min = -1;
                double Max = -1;
                try
                {
                    int num = routingPreferenceManager0.GetNumberOfRules(RoutingPreferenceRuleGroupType.Segments);

                    RoutingPreferenceRule rule = routingPreferenceManager0.GetRule(RoutingPreferenceRuleGroupType.Segments, 0);

                    PrimarySizeCriterion primarySizeCriterion = rule.GetCriterion(0) as PrimarySizeCriterion;
                    Min = Math.Round(primarySizeCriterion.MinimumSize, 6);
                    Max = Math.Round(primarySizeCriterion.MaximumSize, 6);
                }
                catch
                {
                    
                }

               

                RoutingConditions routingConditions = new RoutingConditions(RoutingPreferenceErrorLevel.Unknown);
                ElementId mEPPartId = routingPreferenceManager0.GetMEPPartId(RoutingPreferenceRuleGroupType.Segments, routingConditions);
                int int02 = mEPPartId.IntegerValue;
                SortedDictionary<double, MEPSize> dictionary1 = new SortedDictionary<double, MEPSize>();
                SortedDictionary<double, MEPSize> dictionary2 = new SortedDictionary<double, MEPSize>();
                var v = new FilteredElementCollector(pipeType.Document);
                v.OfClass(typeof(PipeSegment));
                List<PipeSegment> segments = v.Cast<PipeSegment>().ToList();
                foreach (Element item in v)
                {
                    PipeSegment ps = item as PipeSegment;
                    if (ps != null)
                    {



                        ICollection<MEPSize> sizes = ps.GetSizes();


                        // Only segments matched to the pipe type's Class id, and that also resolve
                        // to a PipeScheduleType, add to dictionary1.
                        if (ps.ScheduleTypeId.IntegerValue == ptId)
                        {


                            Element filterElement0 = ElementInfoCS.GetElement(document, ps.ScheduleTypeId);
                            PipeScheduleType pst = filterElement0 as PipeScheduleType;
                            if (pst != null)
                            {

                                foreach (MEPSize size in sizes)
                                {
                                    double diameter = Math.Round(size.NominalDiameter, 6);

                                    if (!dictionary1.ContainsKey(diameter))
                                    {
                                        dictionary1.Add(diameter, size);
                                    }
                                }
                            }

                        }

                        // Bounds are inclusive after rounding. With Min 0.5 and Max 1.0, sizes of
                        // 0.5 and 1.0 are kept and 1.000001 is not.
                        if (Min>0 && Max >0)
                        { 
                            foreach (MEPSize size in sizes)
                            {
                  

                                double diameter = Math.Round(size.NominalDiameter, 6);
                                if (diameter >= Min && diameter <=Max)
                                {
                                    if (!dictionary2.ContainsKey(diameter))
                                    {
                                        dictionary2.Add(diameter, size);
                                    }
                                }
                               
                               
                                
                              
                            }
                        }
                       
                    }

                }
                List<MEPSize> list = new List<MEPSize>();
                if (dictionary1.Count > 0)
                {
                    foreach (var item in dictionary1)
                    {
                        list.Add(item.Value);
                    }
                }
                else if (dictionary2.Count > 0)
                {
                    foreach (var item in dictionary2)
                    {
                        list.Add(item.Value);
                    }
                }

                return list;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Replaces the pipe's location with a new bound line from startPoint to endPoint. It acts
        /// only when the current curve is a Line and returns quietly for a null pipe. No
        /// regeneration is done here.
        /// </summary>
        public static void StrechPipe(Pipe pipe, XYZ startPoint,XYZ endPoint)
        {
            try
            {
                if (pipe==null)
                {
                    return;
                }
              
               

                Document document = pipe.Document;





                Line line01 = MyGeometry.GetLocationCurveCurve(pipe) as Line;
                if (line01==null)
                {
                    return;
                }
              
                Line line11 = MyGeometry.NewLineBound(document.Application.Create, startPoint, endPoint);
                LocationCurve lc = MyGeometry.GetLocationCurve(pipe);
                lc.Curve = line11;
               
            }
            catch (Exception ex)
            {

                DebugUtilities.WriteLine("  StrechPipe(Pipe pipe, XYZ startPoint, XYZ endPoint)  ", ex);
            }
        }

        /// <summary>
        /// Moves whichever end of the pipe is nearer to point onto point and keeps the other end.
        /// Example: a pipe from (0,0,0) to (10,0,0) with point (12,0,0) gives dist00=12 and
        /// dist01=2, so the end at (10,0,0) is replaced and the pipe runs from (0,0,0) to (12,0,0).
        /// </summary>
        public static void StrechPipe(Pipe pipe, XYZ point)
        {

            try
            {
                if (pipe == null)
                {
                    return;
                }
                Document document = pipe.Document;

                Line line01 = MyGeometry.GetLocationCurveCurve(pipe) as Line;
                if (line01 == null)
                {
                    return;
                }
                XYZ point00 = MyGeometry.GetEndPoint(line01, 0);
                XYZ point01 = MyGeometry.GetEndPoint(line01, 1);
                double dist00=point.DistanceTo(point00);
                double dist01=point.DistanceTo(point01);


                Line line11=null;

                LocationCurve lc = MyGeometry.GetLocationCurve(pipe);
                // On a tie the second branch runs, so the end point is the one replaced.
                if (dist01 > dist00)
                {
                     line11 = MyGeometry.NewLineBound(document.Application.Create, point, point01);
                }
                else
                {
                     line11 = MyGeometry.NewLineBound(document.Application.Create, point00, point);
                }
                lc.Curve = line11;

            }
            catch (Exception ex)
            {

                DebugUtilities.WriteLine(" StrechPipe(Pipe pipe, XYZ point)  ", ex);
            }
           
        }

        /// <summary>
        /// Splits the pipe at point only if point lies on the curve within 0.001 and is more than
        /// 0.001 from both ends. The original is cut back to run from its start to the split point.
        /// A copy is then set to run from the split point to the old end, and the copy is returned.
        /// In every other case it returns null.
        /// </summary>
        public static Pipe SplitPipe(Pipe pipe, XYZ point)
        {
            try
            {

                Pipe pipe01 = null;
                Document document = pipe.Document;

                Curve curve01 = MyGeometry.GetLocationCurveCurve(pipe);
                XYZ point0 = MyGeometry.GetEndPoint(curve01, 0);
                XYZ point1 = MyGeometry.GetEndPoint(curve01, 1);

                XYZ pointProjected = MyGeometry.GetPointProjected(curve01, point);
                // Example: a pipe from (0,0,0) to (10,0,0) split at (4,0,0) keeps 0–4. The copy is
                // offset by (4,0,0) and then given the curve 4–10. A point at (0,0,0.5) projects
                // away from itself, so nothing happens.
                if (pointProjected.DistanceTo(point) < 0.001 && pointProjected.DistanceTo(point0) > 0.001 && pointProjected.DistanceTo(point1) > 0.001)
                {
                    Line line01 = MyGeometry.GetLocationCurveCurve(pipe) as Line;
                    LocationCurve lc = MyGeometry.GetLocationCurve(pipe);
                    if (line01 != null)
                    {
                        Line line11 = MyGeometry.NewLineBound(document.Application.Create, point0, pointProjected);
                        lc.Curve = line11;
                        // Regenerates after shortening and before copying, then again once the
                        // copy's curve is set.
                        DocumentManager.RegenerateWithRefreshActiveView(document);
                        XYZ point01 = MyGeometry.GetEndPoint(line11, 1) - MyGeometry.GetEndPoint(line11, 0);
                       
                       
                        
                        pipe01 = ElementTransformUtilities.CopyElement(pipe, point01) as Pipe;
                        if (pipe01!=null)
                        {
                            LocationCurve lc1 = MyGeometry.GetLocationCurve(pipe01);
                            Line line12 = MyGeometry.NewLineBound(document.Application.Create, pointProjected, point1);
                            lc1.Curve = line12;
                          
                        }
                        DocumentManager.RegenerateWithRefreshActiveView(document);

                    }
                }
                return pipe01;

            }
            catch (Exception ex)
            {

                DebugUtilities.WriteLine(" SplitPipe(Pipe pipe, XYZ point)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// When disconect is true, the pipe is first disconnected and points is passed on by
        /// reference to DisconnectElement. The split then follows the same rules as the
        /// two-argument overload.
        /// </summary>
        public static Pipe SplitPipe(Pipe pipe, XYZ point, bool disconect, ref List<XYZ>points)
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
        /// <summary>
        /// Creates a pipe of pipeType between the two points, regenerates, and then sets the given
        /// diameter in internal units. It returns the pipe, or null if creation or setting the
        /// parameter throws.
        /// </summary>
        public static Pipe NewPipe(PipeType pipeType, XYZ point0, XYZ point1, double diameter)
        {
            try
            {



                Document document = pipeType.Document;
                Pipe pipe= document.Create.NewPipe(point0, point1, pipeType);
                DocumentManager.RegenerateDocument(document);

              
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
