/*
 * Picks, for each room served by a set of placed radiators, a type from the radiator's own family
 * whose power can cover that radiator's share of the room load, and returns one InserRadiatorData
 * per radiator it could match. Elements are grouped by room number. Per room, radiators that
 * GetAdditionalHeatingElements marks for inclusion in the power calculation add a recalculated
 * power, which is subtracted from the load, and are then taken out of the group. The rest of the
 * load is split across the remaining radiators by width, and candidate types are tried through
 * FindRecalculatedPower until one accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI.Selection;
using Tallenex.Revit.UnitUtilitiesLD;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Calculate.Heating;
using Tallenex.Revit.LorroZo.Load.Heating;
using Tallenex.Revit.LorroZo.Room.Heating;
using Tallenex.Revit.LorroZo.Common.Log;
namespace Tallenex.Revit.LorroZo.Calculate.Heating
{
    public partial class RadiatorParameters
    {
        /// <summary>
        /// Both flags only matter together: filterByWidth100 is read only inside the
        /// filterByWidth75 branch. An error on one radiator skips just that radiator, but an error
        /// anywhere else returns an empty list and drops any matches already found.
        /// </summary>
        public List<InserRadiatorData> GetData(FamilySymbol familySymbol, List<Element> relatedElements, 
              bool filterByWidth75 = false, bool filterByWidth100 = false)
        {
            var result = new List<InserRadiatorData>();
            try
            {
                bool checkElementsAreWithTheSameNumber = true;
                {
                    // Candidate types always come from the same family as the given symbol, so a
                    // radiator is never switched to another family.
                    Family radiatorFamily = null;
                    if (familySymbol.Family != null)
                    {
                        radiatorFamily = familySymbol.Family;
                    }


                    if (radiatorFamily == null)
                        return result;

                    var familySymbols = new List<FamilySymbol>();
                    // Collects every type of the family, not only the passed symbol, as the set of
                    // candidates.
                    foreach (FamilySymbol symbol in radiatorFamily.Symbols)
                    {
                        familySymbols.Add(symbol);
                    }

                    

                    // Each type is paired with its GetRadiatorPower value and ordered by it
                    // ascending. The unfiltered search below therefore tries weaker types first
                    // and keeps the first one FindRecalculatedPower accepts.
                    var symbolsInfo = familySymbols.Select(x => new { symbol = x, power = x.GetRadiatorPower() })
                                                   .Select(x => new { info = x, maxPower = x.power })
                                                   .Select(x => new { info = x, symbolInfo = new RadiatorSymbolInfo(x.info.symbol, x.maxPower) })
                                                   .OrderBy(x => x.info.maxPower)                                                   
                                                   .Select(x => x.symbolInfo).ToList();

                    // Distinct room numbers of related elements that resolve to a spatial element;
                    // elements with no room or space never start a group.
                    var roomNumbers = relatedElements.Select(x => new { element = x, info = new ElementInfoCS(x, true) })
                                                     .Select(x => new { data = x, room = ElementInfoCS.GetSpatialElement(x.info, true) })
                                                     .Select(x => new { roomData = x, roomNumber = x.data.info.GetRoomNumber() })
                                                     .Where(x => x.roomData.room != null)
                                                     .Select(x => x.roomNumber).Distinct();

                    // Spaces of the whole document are gathered once and reused for every room's
                    // load lookup.
                    FilteredElementCollector spatialElements = new FilteredElementCollector(familySymbol.Document);
                    List<Element> spatialElementList = spatialElements.OfClass(typeof(SpatialElement)).WhereElementIsNotElementType().ToList();
                    List<Space> spaceList = new List<Space>();
                    foreach(Element elem in spatialElements)
                    {
                        Space space = elem as Space;
                        if(null != space)
                        {
                            spaceList.Add(space);
                        }
                    }
                    foreach (var roomNumber in roomNumbers)
                    {
                        var roomNumber1 = roomNumber;
                            

                        // Regroups the related elements by the current room number, keeping each
                        // element with its ElementInfoCS so later steps need not rebuild it.
                        var relatedInfoGroup = relatedElements.Select(x => new { element = x, info = new ElementInfoCS(x, true) })
                                                              .Select(x => new { elementData = x, spatial = ElementInfoCS.GetSpatialElement(x.info, true) })
                                                              .Select(x => new { spatialData = x, number = x.elementData.info.GetRoomNumber() })
                                                              .Where(x => x.number == roomNumber1)
                                                              .Select(x => new { roomNumber = x.number, element = x.spatialData.elementData.element, elementInfo = x.spatialData.elementData.info })
                                                              .ToList();

                        var count = relatedInfoGroup.Count();
                        if (count == 0)
                            continue;

                        // The room is taken from the group's first element, on the basis that all
                        // members share its number.
                        var room = ElementInfoCS.GetSpatialElement(relatedInfoGroup[0].elementInfo, true);
                        if (room == null)
                            continue;

                        //дополнительные элементы которые систают непосредственно в помещении и могут влять на мочность системы
                        var additionalHeatingElements = new List<ElementInfoCS>();
                        foreach (var record in relatedInfoGroup)
                        {
                            additionalHeatingElements.Add(record.elementInfo);
                        }                

                        // Running total of the recalculated power of radiators included in the
                        // power calculation; it is later subtracted from every remaining
                        // radiator's load.
                        double firstPower = 0.0;
                        var foundAdditionalHeatingElements = GetAdditionalHeatingElements(room, ref additionalHeatingElements);
                        if (foundAdditionalHeatingElements != null)
                            foundAdditionalHeatingElements.CheckBehavior(radiatorFamily);
                                                 
                        if (foundAdditionalHeatingElements != null)
                        {
                            var includeInPowerCalculation = foundAdditionalHeatingElements.GetIncludeInPowerCalculation();
                            if (includeInPowerCalculation != null)
                            {
                                foreach (var findedIncludeInPowerCalculation in includeInPowerCalculation)
                                {
                                    var inel = findedIncludeInPowerCalculation.Radiator;

                                    var info = inel;
                                    var familyInstance = info.Element as FamilyInstance;

                                    FamilySymbol oldSymbol = null;

                                    double kfForHeating = 0.0;
                                    double? d = 0.0;

                                    // Reads the Power parameter from the type of the included
                                    // radiator, not from the instance.
                                    var qPower = Tallenex.Revit.LorroZo.Common.ElementInfoCS.GetParameterValueAsDoubleNotNullable
                                                (Tallenex.Revit.LorroZo.Common.ElementInfoCS.GetObjectTypeAsElement(findedIncludeInPowerCalculation.Radiator.Element)
                                                , Power_ParameterName);
                                    double? minTemperature = null;
                                    double load = 0.0;
                                    // Load data is taken from the group's first element, so every
                                    // included radiator in the room is recalculated against the
                                    // same value.
                                    GetData_LoadAndTemperature(spaceList, relatedInfoGroup[0].elementInfo, out minTemperature, out load);                    

                                    // The fifth argument receives the value that is summed into
                                    // firstPower; a null there adds nothing.
                                    FindRecalculatedPower(familyInstance.Symbol, ref oldSymbol, load, qPower, out d, out kfForHeating);
                                    if (d != null)
                                    {
                                        firstPower += d.Value;
                                    }
                                }
                            }

                            // Indices of radiators that are already included in the power
                            // calculation, so they are not also given a new type below.
                            var include_or_skip_count = new List<int>();

                            foreach (var rec in foundAdditionalHeatingElements.Radiators)
                            {
                                for (var i = 0; i < relatedInfoGroup.Count; i++)
                                {
                                    if (relatedInfoGroup[i].elementInfo.Element.UniqueId == rec.WindowsUid && rec.Action == RadiatorAction.IncludeInPowerCalculation)
                                    {
                                        include_or_skip_count.Add(i);
                                    }
                                }
                                count = relatedInfoGroup.Count();
                            }

                            // Removing from the highest index down keeps the lower indices valid;
                            // with indices 1 and 3, removing 3 first leaves 1 still pointing at
                            // the same element.
                            var toRemoveList = include_or_skip_count.OrderByDescending(x => x);
                            foreach (var toRemove in toRemoveList)
                            {
                                relatedInfoGroup.RemoveAt(toRemove);
                            }
                        }

                        double itogs = 0;
                        int iBattery = -1;
                        var wDatas = new List<WidthDtata>();
                        // The local flag is set to true and never changed, so the width-based
                        // split below is the one used.
                        if (checkElementsAreWithTheSameNumber)
                        {
                            foreach (var data in relatedInfoGroup)
                            {
                                iBattery++;
                                double width = 0;
                                double height = 0;
                                FamilyInstance battery = data.element as FamilyInstance;
                                Tallenex.Revit.LorroZo.InsertBeam.Util.GetWidthAndHeight(battery, out width, out height);
                                itogs += width;
                                wDatas.Add(new WidthDtata(iBattery, width));
                            }
                            foreach (var wd in wDatas)
                            {
                                // Each radiator's share of the total width. For example, widths
                                // 600 and 400 give factors 0.6 and 0.4. If all widths are zero,
                                // the factors become NaN under double division.
                                wd.WidthFactor = wd.Width / itogs;
                            }
                        }

                        // The index is reset so that it again matches wDatas positions in the
                        // second pass over the same list.
                        iBattery = -1;

                        foreach (var data in relatedInfoGroup)
                        {
                            try
                            {
                                double power = 0;
                                // Incremented before any continue, so wDatas[iBattery] stays
                                // aligned even when an element is skipped.
                                iBattery++;

                                double? requirePower = null;
                                double? requireLoad = null;
                                double? load = null;
                                var dataInfo = data.elementInfo;
                                GetData_LoadAndTemperature(spaceList, dataInfo, out load, out power);
                                if(load.HasValue)
                                {
                                    var iload = load.Value;
                                    // Loads within 0.001 of zero count as no load and cause the
                                    // radiator to be skipped.
                                    if(Math.Abs(iload) > 0.001)
                                    {
                                        requireLoad = iload;
                                    }
                                }
                                // Unless JustPower is set, a second output below 1 skips the
                                // radiator.
                                if (!JustPower && power < 1)
                                    continue;
                                if (!requireLoad.HasValue)
                                    continue;

                                // Loads below 101 W, after conversion to API units, are skipped
                                // before any share is computed.
                                double min = MyUnit.CovertToAPI(101.0, DisplayUnitType.DUT_WATTS);
                                if(requireLoad.HasValue)
                                {
                                    if (requireLoad.Value < min)
                                        continue;
                                }                                
                                // The included radiators' power is taken off before splitting. For
                                // example, a load of 1500 with firstPower 300 and factor 0.6 gives
                                // a required power of 720.
                                requireLoad = requireLoad - firstPower;

                                if (!checkElementsAreWithTheSameNumber)
                                {
                                    requirePower = requireLoad / count;
                                }
                                else
                                {
                                    requirePower = requireLoad * wDatas[iBattery].WidthFactor;
                                }

                                if (requirePower == null)
                                    continue;
                                
                                double? kfForHeating = null;
                                FamilySymbol symbToReturn = null;

                                double powerToReturn = -1.0;

                                if(filterByWidth75)
                                {
                                    double ww = 0;
                                    double hh = 0;
                                    FamilyInstance fiInstance = dataInfo.Element as FamilyInstance;
                                    Tallenex.Revit.LorroZo.InsertBeam.Util.GetWidthAndHeight(fiInstance, out ww, out hh);

                                    // Only types at least this fraction of the current instance's
                                    // width are candidates, tried from narrowest up.
                                    var minValue = ww * MinimalRadiatorWidthPercent;

                                    var resymbols = symbolsInfo.Select(p => new { symbol = p, width = p.Width }).Select(p => new { info = p, widthDiff = p.width })
                                                               .OrderBy(p => p.widthDiff).ThenBy(p => p.info.width).Where(p => p.info.width >= minValue).Select(p => p.info.symbol).ToList();

                                    var reSym75 = resymbols;

                                    if (filterByWidth100)
                                    {
                                        // Raises the width threshold by a further 1.25 times, so a
                                        // threshold of 750 becomes 937.5, and keeps
                                        // narrowest-first order.
                                        reSym75 = resymbols.Where(p => p.Width >= ww * MinimalRadiatorWidthPercent * 1.25).OrderBy(p => p.Width).ToList();
                                    }

                                    foreach (var symbInfo in reSym75)
                                    {
                                        // The first candidate for which FindRecalculatedPower
                                        // returns true stops the search; symbToReturn,
                                        // kfForHeating and powerToReturn then hold that result.
                                        var result2 = FindRecalculatedPower(symbInfo.symbol, ref symbToReturn, power, requirePower, out kfForHeating, out powerToReturn);
                                        if (result2 == true)
                                            break;
                                    }
                                }
                                else
                                {
                                    foreach (var symbInfo in symbolsInfo)
                                    {
                                        var result2 = FindRecalculatedPower(symbInfo.symbol, ref symbToReturn, power, requirePower, out kfForHeating, out powerToReturn);
                                        if (result2 == true)
                                            break;
                                    }
                                }

                                // If no candidate set a coefficient or a symbol, the radiator gets
                                // no entry in the result.
                                if (kfForHeating == null)
                                    continue;
                                if (symbToReturn == null)
                                    continue;

                                    // Each entry carries the room's additional-heating data, which
                                    // may be null, alongside the chosen type and power.
                                    result.Add(new InserRadiatorData(data.element, symbToReturn, powerToReturn, kfForHeating.Value, foundAdditionalHeatingElements, true));
                            }                            
                            catch (Exception)
                            {                                
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure outside a single radiator's processing yields an empty list rather
                // than a partial result.
                return new List<InserRadiatorData>();
            }
            return result;
        }
    }
}
