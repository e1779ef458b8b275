/*
 * Builds a list of radiator type changes and target powers, processing the given radiators room by
 * room. It first groups the radiators by their room number. For each room whose spatial element
 * resolves, it gathers the room's radiators and windows and finds the radiators marked for a type
 * change. From the room's required power, minus the power of radiators already counted, it gives
 * each of those radiators a share, either split equally or weighted by window width. For each
 * radiator it then picks the first family type that can deliver that share, trying types in a
 * width-based order. Each radiator that gets a type adds one InserRadiatorData entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Tallenex.Revit.LE.Extentions.InsertBeam;

namespace Tallenex.Revit.LE.Extentions.Calculate.Heating
{
    public partial class RadiatorParameters
    {
        /// <summary>
        /// Both width flags are defaults for every room; a room with no windows turns them off for
        /// itself. The 100 flag only acts where the 75 flag is also on. Any exception outside the
        /// per-radiator loop is logged, and the method then returns an empty list, dropping entries
        /// already collected.
        /// </summary>
        public List<InserRadiatorData> GetData4Update(List<FamilyInstance> allRadiators, bool filterByWidth75_4All = false, bool filterByWidth100_4All = false)
        {
            List<InserRadiatorData> data = new List<InserRadiatorData>();
            try
            {
                //Collector
                FilteredElementCollector spaceCollector = new FilteredElementCollector(_document);
                // The Revit filter calls narrow the collector itself, so the foreach below
                // enumerates only non-type spatial elements; the list returned by ToList is not
                // kept.
                spaceCollector.OfClass(typeof(SpatialElement)).WhereElementIsNotElementType().ToList();
                //Room and Space Info List
                List<Space> spaces = new List<Space>();
                Space spaceTagTemp = null;
                foreach(Element element in spaceCollector)
                {
                    // Only Space instances are kept, so rooms and areas returned by the
                    // SpatialElement filter are skipped; the list is later passed to
                    // GetData_LoadAndTemperature for temperature and load lookups.
                    if((spaceTagTemp = element as Space) != null)
                        spaces.Add(spaceTagTemp);
                }
                //Parse by exist room number
                List<ElementInfoCS> allRadiators_ElementInfoCS = allRadiators.Select(x => new ElementInfoCS(x)).ToList();
                //select distinc roomnumber
                var allPoms_filterElementInfoCS = allRadiators_ElementInfoCS.Select(x => x.GetRoomNumber(AllDocuments, false))
                                                                            .Where(x => x != null && !string.IsNullOrEmpty(x.Item1I)).Select(x => x.Item1I).Distinct();
                // Each distinct, non-empty room number is processed once, however many radiators
                // share it.
                foreach (var roomnumberIMmutable in allPoms_filterElementInfoCS)
                {
                    // Copied into a loop-local variable so the lambda in the Where below captures
                    // this iteration's value.
                    string roomnumberI = roomnumberIMmutable;
                    // Requirements whose absolute value is 0.001 or less are treated as no
                    // requirement at all.
                    const double toleranceCutter = 0.001;
                    // Per-room copies of the flags, so switching them off for a windowless room
                    // leaves the next rooms unaffected.
                    var filter4AllRoom75x = filterByWidth75_4All;
                    var filter4AllRoom100x = filterByWidth100_4All;
                    // Passed into every InserRadiatorData built for this room; false means the
                    // room had no windows.
                    var checkConditionstofilter = true;

                    // Item3 of the room-number tuple gives the elements in this room; the first of
                    // them stands for the whole room in the spatial element lookup and in the
                    // temperature lookup for already-counted radiators.
                    var filterTemp = allRadiators_ElementInfoCS.Select(x => x.GetRoomNumber(AllDocuments, false))
                                                                                      .Where(c => c != null && c.Item1I == roomnumberI)
                                                                                      .Select(x=>x.Item3).ToList();
                    //Var allPomsInRoom               
                    int allPomsInRoomCount = filterTemp.Count();
                    // Defensive skip, since the distinct numbers came from the same tuples; it
                    // also guards filterTemp[0] below.
                    if (allPomsInRoomCount == 0) continue;

                    // Rooms whose spatial element cannot be resolved produce no entries.
                    var space = ElementInfoCS.GetSpatialElement(filterTemp[0],false);

                    if(space != null)
                    {
                        //Get Additinal Heating Elements
                        List<ElementInfoCS> allTakedWindowsInRoom = null;

                        double allPomsInRoomPower = 0;

                        // Fills allTakedWindowsInRoom through ref, and the code below relies on it
                        // being non-null afterwards. The regeneration that follows makes the model
                        // reflect the call's changes before parameters are read.
                        var allValues = GetAdditionalHeatingElements(space, ref allTakedWindowsInRoom, true);
                        DocumentManager.RegenerateDocument(_document);

                        // With no windows there is nothing to match radiators to, so width-based
                        // sizing is disabled. Every radiator that is not size-locked is marked for
                        // a type change, keyed by its own UniqueId.
                        if (allTakedWindowsInRoom.Count == 0)
                        {

                            filter4AllRoom75x = false;
                            filter4AllRoom100x = false;
                            checkConditionstofilter = false;
                            //Parser pomy
                            foreach (var pom in allValues.Radiators)
                            {
                                // A size lock reading as true keeps the radiator's current action
                                // untouched.
                                bool pomSizeLock = ElementInfoCS.GetParameterValueAsBooleanNotNullable(pom.Radiator.Element, SizeLock_ParameterName);
                                if (!pomSizeLock)
                                {
                                    pom.Action = RadiatorAction.ChangeType;
                                    pom.RadiatorUid = pom.Radiator.Element.UniqueId;
                                }
                            }
                        }


                        //pomy k přepočítání
                        var goodPoms = allValues.GetChangeTypeCalculation();
                        // A null result skips the whole room; an empty one yields no entries.
                        if (goodPoms != null)
                        {
                            //Filter - width 75
                            if (filter4AllRoom75x)
                            {
                                // Runs before the windows are counted or measured below, so the
                                // windows and radiators it adjusts are the ones used for the width
                                // split.
                                CorrectWidth75WindowsInRoom(ref allTakedWindowsInRoom, ref goodPoms);
                            }

                            //pomy vliv do TZ
                            var power_by_IncludeInPowerCalculation = allValues.GetIncludeInPowerCalculation();
                            //přepočítání tepelného výkonu pomu
                            if (power_by_IncludeInPowerCalculation != null)
                            {
                                // Radiators that only count toward the room's heating are summed
                                // first. Their recalculated power is later subtracted from the
                                // room requirement before it is shared among the change-type
                                // radiators.
                                foreach (var pom in power_by_IncludeInPowerCalculation)
                                {
                                    // Parameters are refreshed and the document regenerated before
                                    // the type's power is read, so the read sees updated values.
                                    UpdateParameters(pom.Radiator.Element as FamilyInstance);

                                    Utilities.Utilities.RegenerateDocument(_document);
                                    //pom type
                                    var pomElement = pom.Radiator;
                                    //load pom type
                                    var pomyType = pomElement.Element as FamilyInstance;
                                    FamilySymbol powerd_FamilySymbol = null;
                                    double powerd_DTC = 0;
                                    double? newPower_d = 0;
                                    // The rated power comes from the element's type, not the
                                    // instance.
                                    var radiatorPower = ElementInfoCS.GetParameterValueAsDoubleNotNullable(ElementInfoCS.GetObjectTypeAsElement(pomElement.Element, null), Power_ParameterName);
                                    double? requireTemperature_EnteringWater = null;
                                    double requireTemperature_LocalOutdoor = 0;
                                    // These radiators use the first element of the room for the
                                    // temperature lookup, not their own element.
                                    GetData_LoadAndTemperature(spaces, filterTemp[0], ref requireTemperature_EnteringWater, ref requireTemperature_LocalOutdoor);

                                    // Recalculates the current type's rated power for the local
                                    // outdoor temperature. A null result adds nothing to the sum.
                                    FindRecalculatedPower(pomyType.Symbol, ref powerd_FamilySymbol, requireTemperature_LocalOutdoor, radiatorPower, ref newPower_d, ref powerd_DTC);
                                    if (newPower_d.HasValue)
                                        allPomsInRoomPower += newPower_d.Value;
                                }
                                //remove windows
                                List<int> targetIndex = new List<int>();
                                // Collects the indices of windows already served by an
                                // IncludeInPowerCalculation radiator, so they take no part in the
                                // split.
                                foreach (var pom in allValues.Radiators)
                                {
                                    for (int j = 0; j < allTakedWindowsInRoom.Count; j++)
                                    {
                                        if (allTakedWindowsInRoom[j].Element.UniqueId == pom.WindowsUid && pom.Action == RadiatorAction.IncludeInPowerCalculation)
                                            targetIndex.Add(j);
                                    }
                                }

                                // Removing from the highest index down keeps the lower indices
                                // still to be removed valid.
                                foreach (int taIndex in targetIndex.OrderByDescending(x => x))
                                {
                                    allTakedWindowsInRoom.RemoveAt(taIndex);
                                }// end of remov windows
                            }
                            // This divisor for the equal split counts the remaining windows, or
                            // the radiators in goodPoms when no window remains.
                            allPomsInRoomCount = allTakedWindowsInRoom.Count();
                            // Example: 3 windows with 1 removed gives a divisor of 2. With every
                            // window removed and 4 change-type radiators, the divisor is 4.
                            if (allPomsInRoomCount == 0)
                                allPomsInRoomCount = goodPoms.Count();
                            //Width Factors
                            double widthSumTotaly = 0;
                            // Starts at -1 so the first increment yields index 0, matching list
                            // positions.
                            int testingCount = -1;
                            List<WidthDtata> widthData = new List<WidthDtata>();
                            // With the 75 filter on, each remaining window's measured width
                            // becomes a weight. Otherwise each change-type radiator gets a weight
                            // of 1, but the equal branch below divides by the count and does not
                            // read these factors.
                            if (filter4AllRoom75x)
                            {
                                foreach (var win in allTakedWindowsInRoom)
                                {
                                    testingCount++;
                                    double width = 0; double height = 0;
                                    var winParameter = win.Element as FamilyInstance;
                                    InsertBeam.Util.GetWidthAndHeight(winParameter, ref width, ref height);
                                    widthSumTotaly += width;
                                    widthData.Add(new WidthDtata(testingCount, width));
                                }
                            }
                            else
                            {
                                foreach (var win in goodPoms)
                                {
                                    testingCount++;
                                    double width = 1; 
                                    widthSumTotaly += width;
                                    widthData.Add(new WidthDtata(testingCount, width));
                                }
                            }
                            

                            foreach (var wd in widthData)
                            {
                                // Weights are normalised to sum to 1. Example: windows 1.2 and 0.8
                                // wide give factors 0.6 and 0.4. A zero total would make these
                                // factors NaN.
                                wd.WidthFactor = wd.Width / widthSumTotaly;
                            }



                            // Reset so testingCount again counts from 0 as the change-type
                            // radiators are walked. With the 75 filter on, it indexes widthData by
                            // radiator position while widthData holds one entry per remaining
                            // window.
                            testingCount = -1;
                            //Update Pomy
                            foreach (var pom in goodPoms)
                            {
                                testingCount++;
                                // An exception for one radiator, including a failed lookup or
                                // index, skips only that radiator.
                                try
                                {
                                    // A fresh instance only classifies the element. Real radiators
                                    // always get a full type change, while other elements follow
                                    // UpdateJustPower; the result is stored on this instance, on
                                    // the radiator entry and on the output entry.
                                    var updater = new RadiatorParameters(_document);
                                    if (updater.IsRadiator(pom.Radiator.Element as FamilyInstance))
                                    {
                                        JustPower = false;
                                    }
                                    else
                                    {
                                        JustPower = UpdateJustPower;
                                    }
                                    pom.JustPower = JustPower;
                                    double pomyReouireTemperature_LocalOutdoor = 0;
                                    //
                                    double? newPower = null;
                                    FamilySymbol powerd_FamilySymbol = null;

                                    //factors
                                    double? newPower_factor_RoomPower_onOnePom = null;

                                    //search for Values
                                    double? requireTemperature_EnteringWater = null;

                                    ElementInfoCS pomElementInfo = null;
                                    // The element is looked up again in this document by
                                    // RadiatorUid, so a radiator without that id cannot be found
                                    // here.
                                    pomElementInfo = new ElementInfoCS(ElementInfoCS.GetElement(_document, pom.RadiatorUid));
                                    //requiredTemperature
                                    {
                                        // The entering-water value returned here is used as the
                                        // room's required power, not as a temperature.
                                        GetData_LoadAndTemperature(spaces, pomElementInfo, ref requireTemperature_EnteringWater, ref pomyReouireTemperature_LocalOutdoor);
                                        //Heating
                                        if (requireTemperature_EnteringWater.HasValue)
                                        {
                                            var tempewdif = requireTemperature_EnteringWater.Value;
                                            if (Math.Abs(tempewdif) > toleranceCutter)
                                            {
                                                newPower_factor_RoomPower_onOnePom = tempewdif;
                                            }
                                        }
                                    }
                                    //sum of pom Power
                                    if (!JustPower && pomyReouireTemperature_LocalOutdoor < 1)
                                        continue;
                                    if (!newPower_factor_RoomPower_onOnePom.HasValue)
                                        continue; //there is nothing to calculate
                                    // Requirements below 101 W, converted to internal units, are
                                    // not sized. Example: a 90 W room is skipped.
                                    var admissibleMinimumPower = MyUnit.CovertToAPI(101, DisplayUnitType.DUT_WATTS);
                                    if (newPower_factor_RoomPower_onOnePom.HasValue && admissibleMinimumPower > newPower_factor_RoomPower_onOnePom.Value)
                                        continue;

                                    // Example: a 1500 W room whose counted radiators give 500 W
                                    // leaves 1000. Split equally over 2 this gives 500 each; with
                                    // width factor 0.6 it gives 600 for this radiator.
                                    newPower_factor_RoomPower_onOnePom = newPower_factor_RoomPower_onOnePom - allPomsInRoomPower;
                                    //Variomyuj pomem
                                    if (!filter4AllRoom75x)
                                    {
                                        //Equally
                                        newPower_factor_RoomPower_onOnePom = newPower_factor_RoomPower_onOnePom / allPomsInRoomCount;
                                    }
                                    else
                                    {
                                        newPower_factor_RoomPower_onOnePom = newPower_factor_RoomPower_onOnePom * widthData[testingCount].WidthFactor;
                                    }
                                    if (!newPower_factor_RoomPower_onOnePom.HasValue)
                                        continue; //there is nothing to calculate

                                    // Stays -1 unless a successful FindRecalculatedPower writes
                                    // the chosen type's DTC.
                                    double pomyTypeSharedDTC = -1;
                                    //load pom type
                                    var pomyType_1 = pom.Radiator.Element as FamilyInstance;
                                    var symbols = new List<FamilySymbol>();
                                    foreach (FamilySymbol item in pomyType_1.Symbol.Family.Symbols)
                                    {
                                        symbols.Add(item);
                                    }

                                    // Every type in the radiator's family is a candidate. Missing
                                    // DTC reads as -1 and missing width as -1000, which sorts such
                                    // types first by width.
                                    var allValid = symbols.Select(fs => new { fs = fs, dtc = fs.ReadDoubleParameter(DTC_ParameterName, -1) });
                                    var allValidInfo = allValid.Select(x => new
                                    {
                                        info = x,
                                        wdith = x.fs.ReadIntParameter(Width_ParameterName, -1000),
                                    });

                                    List<RadiatorSymbolInfo> allValid_radiatorInfo = allValidInfo.Select(x => new
                                    {
                                        RadiatorSymbolInfo = new RadiatorSymbolInfo(x.info.fs, x.wdith, x.info.dtc),
                                        wdith = x.wdith,
                                    }
                                            )
                                            .OrderBy(w => w.wdith)
                                            .Select(f => f.RadiatorSymbolInfo).ToList();

                                    if (filter4AllRoom75x)
                                    {

                                        var doc = _document;
                                        // A radiator placed in a linked model resolves its window
                                        // in that linked document, and falls back to the host
                                        // document if the link is not found.
                                        if (!string.IsNullOrEmpty(pom.LinkedInstanceUID))
                                        {
                                            var linkedDoc = DocumentManager.GetLinkedDocument(LinkedDocumentInformationData, pom.LinkedInstanceUID);
                                            if (linkedDoc != null && linkedDoc.document != null)
                                            {
                                                doc = linkedDoc.document;
                                            }
                                        }

                                        var window = ElementInfoCS.GetElement(doc, pom.WindowsUid);
                                        var window2Compare = GetWindow(window);
                                        if (window2Compare != null)
                                        {
                                            double windowWidth = 0; double windowHeight = 0;
                                            var winParameter2 = window2Compare as FamilyInstance;
                                            InsertBeam.Util.GetWidthAndHeight(winParameter2, ref windowWidth, ref windowHeight);
                                            double ww = windowWidth;
                                            // Candidates are ordered by closeness to the window
                                            // width, with ties going to the narrower type, and
                                            // types below the minimal percentage of the window
                                            // width are dropped. Example: a 1000 window at 0.75
                                            // allows 750 and up. Types 600, 900, 1100 and 1200
                                            // become 900, 1100, 1200, since 900 and 1100 are both
                                            // 100 away.
                                            double minValue = ww * MinimalRadiatorWidthPercent;

                                            var bestWidth = allValid_radiatorInfo.Select(x => new { info = x, width_distance = Math.Abs(x.electronicWidth - windowWidth) })
                                                                                .OrderBy(c => c.width_distance).ThenBy(v => v.info.electronicWidth)
                                                                                .Where(x => x.info.electronicWidth >= minValue).Select(x => x.info).ToList();

                                            var filteredImprovements = bestWidth;
                                            // The extra filter keeps only types no wider than the
                                            // window, narrowest first. In the example above, only
                                            // 900 remains.
                                            if (filter4AllRoom100x)
                                            {
                                                //filtered
                                                filteredImprovements = bestWidth.Where(f => f.electronicWidth <= ww).OrderBy(x => x.electronicWidth).ToList();
                                            }

                                            foreach (var symbols_info in filteredImprovements)
                                            {
                                                // The first type for which FindRecalculatedPower
                                                // succeeds is used; its outputs fill
                                                // powerd_FamilySymbol, newPower and
                                                // pomyTypeSharedDTC.
                                                if (FindRecalculatedPower(symbols_info.symbol, ref powerd_FamilySymbol, pomyReouireTemperature_LocalOutdoor, newPower_factor_RoomPower_onOnePom, ref newPower, ref pomyTypeSharedDTC))
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without width matching, types are tried from narrowest
                                        // to widest, so the narrowest type that succeeds wins.
                                        foreach (var symbols_info in allValid_radiatorInfo)
                                        {
                                            if (FindRecalculatedPower(symbols_info.symbol, ref powerd_FamilySymbol, pomyReouireTemperature_LocalOutdoor, newPower_factor_RoomPower_onOnePom, ref newPower, ref pomyTypeSharedDTC))
                                            {
                                                break;
                                            }
                                        }
                                    }//end of if(filter4AllRoom)    
                                    // When no type succeeded, or no window was found, no entry is
                                    // added for this radiator.
                                    if (!newPower.HasValue)
                                        continue;

                                    if (powerd_FamilySymbol == null) continue;

                                    // The entry is built from the element re-read by RadiatorUid
                                    // and also carries the whole room's values.
                                    data.Add(new InserRadiatorData(pomElementInfo.Element, powerd_FamilySymbol, pomyTypeSharedDTC, newPower.Value, allValues, checkConditionstofilter) { JustPower = JustPower });
                                }
                                catch (Exception)
                                {
                                    continue;
                                }
                            }//end of each
                        }//not null goods Poms check
                    }//end of null space check
                }//end of each roomnumber
                return data;
            }
            catch (Exception ex)
            {   
                DebugUtilities.WriteLine(" GetData(List<FamilyInstance> allRadiators)  ",ex);
                // Returns an empty list instead of rethrowing, so callers cannot tell a failure
                // from a model with nothing to update.
                return new List<InserRadiatorData>();
            }
        }
    }
}
