/*
 * Chooses radiator types for the given elements, grouped by the room number of the spatial element
 * each one resolves to. For each room, heating elements already found there are recalculated first
 * and their power is subtracted from the room load, and elements tied to those radiators are
 * dropped. The remaining load is split among the room's elements by width. Each share is tried
 * against the family's types from narrowest to widest until FindRecalculatedPower accepts one.
 * Each accepted match becomes an InserRadiatorData entry; an error for one element skips only that
 * element, while an error anywhere else returns an empty list.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Mechanical;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.MELVOTOR.Revit.UnitUtilities;

namespace Tallenex.Revit.LE.Extentions.Calculate.Heating
{
    public partial class RadiatorParameters
    {
        /// <summary>
        /// Returns an empty list when the symbol has no family. filterByWidth75 limits candidates
        /// to types wider than MinimalRadiatorWidthPercent of the element's own width, and
        /// filterByWidth100 also requires them to be narrower than that element; filterByWidth100
        /// has no effect unless filterByWidth75 is set.
        /// </summary>
        public List<InserRadiatorData> GetData(FamilySymbol familySymbol, List<Element> relatedElements, bool filterByWidth75 = false, bool filterByWidth100 = false)
        {
            var data = new List<InserRadiatorData>();

            try
            {
                bool isNewType = true;

                Family family = null;

                if (familySymbol.Family != null)
                {
                    family = familySymbol.Family;
                }

                if (family == null)
                {
                    return data;
                }

                List<FamilySymbol> existTypes = new List<FamilySymbol>();

                foreach (FamilySymbol item in family.Symbols)
                {
                    existTypes.Add(item);
                }

                // Pairs every type of the family with the width parsed from its type name and
                // sorts by that width ascending, so later searches try the narrowest types first
                // and stop at the first that fits.
                List<RadiatorSymbolInfo> radiatorSymbolInfos = existTypes
                    .Select(fs => Tuple.Create(fs, GetRadiatorWidthFromTypeName(fs.Name)))
                    .Select(tx => new { width = tx.Item2, tfs = tx.Item1 })
                    .OrderBy(x => x.width)
                    .Select(w => new RadiatorSymbolInfo { symbol = w.tfs, width = w.width }).ToList();

                // Distinct room numbers of placed spatial elements that the related elements
                // resolve to; elements with no spatial element or an empty number produce no room
                // and are never sized.
                var roomNumbers = relatedElements
                    .Select(ElementInfoCS.ParseTostruct)
                    .Select(x => new { elementInfo = x, spatialElement = ElementInfoCS.GetSpatialElement(x, true) })
                    .Where(a => a.spatialElement != null && a.spatialElement.Number != string.Empty && a.spatialElement.IsNotUnplaced())
                    .Select(y => y.spatialElement.Number).Distinct();

                FilteredElementCollector spaces = new FilteredElementCollector(familySymbol.Document);

                ((IEnumerable<Element>)spaces.OfClass(typeof(SpatialElement)).WhereElementIsNotElementType()).ToList();

                // OfClass and WhereElementIsNotElementType narrow the collector itself, so this
                // loop walks spatial element instances and keeps only MEP spaces, which are later
                // handed to GetData_LoadAndTemperature.
                List<Space> roomsByNumber = new List<Space>();

                foreach (Element item in spaces)
                {
                    if (item is Space sp)
                    {
                        roomsByNumber.Add(sp);
                    }
                }

                foreach (string roomNumber in roomNumbers)
                {
                    var data_roomNumber1 = roomNumber;

                    // Resolves each related element again and keeps those in the current room,
                    // holding on to both the element and its parsed info for the sizing steps
                    // below.
                    var roomsByNumber2 = relatedElements
                        .Select(element => new { element = element, elementInfo = ElementInfoCS.ParseTostruct(element) })
                        .Select(x => new { element = x.element, elementInfo = x.elementInfo, spatialElement = ElementInfoCS.GetSpatialElement(x.elementInfo, true) })
                        .Where(a => a.spatialElement != null && a.spatialElement.Number.Equals(data_roomNumber1) && a.spatialElement.IsNotUnplaced())
                        .Select(y => new { roomNumber = y.spatialElement.Number, element = y.element, elementInfo = y.elementInfo }).ToList();

                    int count = roomsByNumber2.Count();

                    if (count == 0)
                    {
                        continue;
                    }

                    // The first element's spatial element stands for the whole room when existing
                    // heating elements are looked up.
                    var space = roomsByNumber2[0].elementInfo.GetSpatialElement(true);
                    
                    if (space == null)
                    {
                        continue;
                    }

                    List<ElementInfoCS> spaceRelatedRadiator = new List<ElementInfoCS>();

                    foreach (var rfSelectQuery in roomsByNumber2)
                    {
                        spaceRelatedRadiator.Add(rfSelectQuery.elementInfo);
                    }

                    double additionalHeatingElementPower = 0;

                    // spaceRelatedRadiator is passed by reference, so GetAdditionalHeatingElements
                    // may change it; CheckBehavior is then run against the target family before
                    // the included radiators are read.
                    FoundRadiatorsData foundRadiatorsData = GetAdditionalHeatingElements(space, ref spaceRelatedRadiator, false);

                    if (foundRadiatorsData != null)
                        foundRadiatorsData.CheckBehavior(family);

                    if (foundRadiatorsData != null)
                    {
                        List<FoundRadiator> foundRadiators = foundRadiatorsData.GetIncludeInPowerCalculation();

                        if (foundRadiators != null)
                        {
                            foreach (FoundRadiator element in foundRadiators)
                            {
                                var radiator = element.Radiator;

                                var familyInstance = radiator.Element as FamilyInstance;

                                FamilySymbol familySymbol_inside_type = null;
                                var power = 0d;

                                double? powerOfElement = 0;

                                // Rated power is read from the existing radiator's type, not from
                                // the instance.
                                powerOfElement = radiator.Element.GetObjectTypeAsElement().GetParameterValueAsDoubleNotNullable(Power_ParameterName);

                                double? roomLoad = null;

                                double temperaturaBalans = 0;

                                // Load and temperature come from the room of the first element in
                                // the group, so every included radiator is recalculated for the
                                // same temperature.
                                GetData_LoadAndTemperature(roomsByNumber, roomsByNumber2[0].elementInfo, ref roomLoad, ref temperaturaBalans);

                                double? result = null;
                                // Only the recalculated result is added to
                                // additionalHeatingElementPower, not the raw power parameter.
                                FindRecalculatedPower(familyInstance.Symbol, ref familySymbol_inside_type, temperaturaBalans, powerOfElement, ref result, ref power);

                                if (result.HasValue)
                                {
                                    additionalHeatingElementPower += result.Value;
                                }
                            }
                        }

                        // Room elements whose UniqueId matches the WindowsUid of an included
                        // radiator get no new radiator; their indexes are collected first, without
                        // duplicates.
                        List<int> indexForRemove = new List<int>();

                        foreach (FoundRadiator item in foundRadiatorsData.Radiators)
                        {
                            for (int i = 0; i < roomsByNumber2.Count(); i++)
                            {
                                if (roomsByNumber2[i].elementInfo.Element.UniqueId == item.WindowsUid && item.Action == RadiatorAction.IncludeInPowerCalculation && !indexForRemove.Contains(i))
                                {
                                    indexForRemove.Add(i);
                                }
                            }
                            count = roomsByNumber2.Count();
                        }

                        // Removal runs from the highest index down so earlier indexes stay valid;
                        // from four items, removing index 1 before 3 would shift the item meant
                        // for 3 to position 2.
                        IOrderedEnumerable<int> descending = indexForRemove.OrderByDescending((int item) => item);

                        foreach (int item in descending)
                        {
                            roomsByNumber2.RemoveAt(item);
                        }
                    }


                    var total_width = 0d;

                    var index = -1;

                    var widthDataList = new List<WidthDtata>();

                    // Each remaining element's share of the room load is its width over the summed
                    // width of all remaining elements; widths 1.0 and 3.0 give factors 0.25 and
                    // 0.75.
                    if (isNewType)
                    {
                        foreach (var tuple in roomsByNumber2)
                        {
                            index++;
                            var width = 0d;
                            var height = 0d;

                            FamilyInstance fi = tuple.element as FamilyInstance;

                            InsertBeam.Util.GetWidthAndHeight(fi, ref width, ref height);

                            total_width = total_width + width;

                            widthDataList.Add(new WidthDtata(index, width));
                        }

                        foreach (WidthDtata item in widthDataList)
                        {
                            item.WidthFactor = item.Width / total_width;
                        }
                    }

                    // Reset so index lines up with widthDataList, which was built in the same
                    // order over roomsByNumber2.
                    index = -1;

                    foreach (var tuple in roomsByNumber2)
                    {
                        try
                        {
                            double tempOfRoom = 0;

                            index++;

                            double? power_finish = null;
                            double? matrixPower = null;

                            double? room_Load = null;

                            // Load and temperature are looked up for this element's own room.
                            GetData_LoadAndTemperature(roomsByNumber, tuple.elementInfo, ref room_Load, ref tempOfRoom);

                            if (room_Load.HasValue)
                            {
                                var roomLoad_t = room_Load.Value;

                                // A load within 0.001 of zero counts as missing, and the element
                                // is skipped below.
                                if (Math.Abs(roomLoad_t) > 0.001)
                                {
                                    matrixPower = roomLoad_t;
                                }
                            }

                            // Unless JustPower is set, a room temperature below 1 skips the
                            // element.
                            if (!JustPower)
                            {
                                if (tempOfRoom < 1)
                                {
                                    continue;
                                }
                            }

                            if (!matrixPower.HasValue)
                            {
                                continue;
                            }

                            // 101 W converted to Revit internal units; an element whose room load
                            // is below this gets no radiator.
                            var minimumPower = MyUnit.CovertToAPI(101d, DisplayUnitType.DUT_WATTS);

                            if (matrixPower < minimumPower) 
                            {  
                                continue;
                            }

                            // Existing radiator power is subtracted before the split; for example,
                            // a load of 1200 with 200 already covered and a width factor of 0.25
                            // requires 250.
                            power_finish = matrixPower - additionalHeatingElementPower;

                            if (!isNewType)
                            {
                                power_finish = power_finish / count;
                            }
                            else
                            {
                                power_finish = power_finish * widthDataList[index].WidthFactor;
                            }

                            if (!power_finish.HasValue)
                            {
                                continue;
                            }

                            double? result = null;

                            FamilySymbol newFamilySymbol = null;

                            double resultWidth = -1;

                            if (filterByWidth75)
                            {
                                double widtOfParent = 0;
                                double height = 0;

                                FamilyInstance fi = tuple.elementInfo.Element as FamilyInstance;

                                InsertBeam.Util.GetWidthAndHeight(fi, ref widtOfParent, ref height);

                                // The lower width bound is a fraction of the element's width; with
                                // a fraction of 0.5 and a width of 2.0, only types wider than 1.0
                                // qualify.
                                double minValue = widtOfParent * (MinimalRadiatorWidthPercent);

                                // Ordering by width minus minValue gives the same ascending order
                                // as width, so the narrowest qualifying type is tried first.
                                var radiatorSymbolInfos2 = radiatorSymbolInfos
                                    .Select(fs => Tuple.Create(fs, fs.width)).
                                    Select(a => new { width = a.Item2, tfs = a.Item1 }).OrderBy(x => x.width).Where(x => x.width > minValue).OrderBy(x => x.width - minValue).Select(y => y.tfs).ToList();

                                var resultradiatorSymbolInfos = radiatorSymbolInfos2;

                                if (filterByWidth100)
                                {
                                    resultradiatorSymbolInfos = radiatorSymbolInfos2.Where(x => x.width < widtOfParent).OrderBy(x => x.width).ToList();
                                }

                                // FindRecalculatedPower fills newFamilySymbol, result and
                                // resultWidth, and the loop stops at the first type for which it
                                // returns true.
                                foreach (var item in resultradiatorSymbolInfos)
                                {
                                    if (FindRecalculatedPower(item.symbol, ref newFamilySymbol, tempOfRoom, power_finish, ref result, ref resultWidth))
                                    {
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // Without the width filter, every family type is a candidate,
                                // tried in the ascending width order set up at the start.
                                foreach (var item in radiatorSymbolInfos)
                                {
                                    if (FindRecalculatedPower(item.symbol, ref newFamilySymbol, tempOfRoom, power_finish, ref result, ref resultWidth))
                                    {
                                        break;
                                    }
                                }
                            }

                            // An element for which no result or no symbol came back is left out of
                            // the output.
                            if (!result.HasValue)
                            {
                                continue;
                            }

                            if (newFamilySymbol == null)
                            {
                                continue;
                            }

                            // Each entry carries the element, the chosen type, its width, the
                            // recalculated power and the room's found radiators data.
                            data.Add(new InserRadiatorData(tuple.element, newFamilySymbol, resultWidth, result.Value, foundRadiatorsData, true));
                        }
                        catch (Exception)
                        {
                            // An error while sizing one element drops only that element, and the
                            // loop moves on.
                            continue;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any other error discards the entries already gathered for earlier rooms and
                // returns an empty list.
                return new List<InserRadiatorData>();
            }

            return data;
        }
    }
}
