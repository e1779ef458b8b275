/*
 * Decides which heating elements serve a room and computes their hydraulic values. For radiators
 * whose family name contains "75", windows are paired with them by centre alignment, and room,
 * space and zone parameters are searched in turn for the room temperature. That temperature
 * selects a power factor: the stored Factor when it matches the type's nominal room temperature,
 * otherwise one computed by GetFactorTC(double). UpdateParameters1 visits every radiator in
 * _document and, through UpdateParameters, writes the factor, the flow derived from the corrected
 * power, and both pressure drops back to the instance. UpdateFlow and the unit helpers use the
 * shared flowP and powerCalculatedP parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Autodesk.Revit.DB.Architecture;

namespace Tallenex.Revit.LE.Extentions.Calculate.Heating
{
    public partial class RadiatorParameters
    {
        /// <summary>
        /// Rebuilds windowsInRoom. A window with a centre sub-component aligned to a radiator whose
        /// family name contains "75" is replaced by that sub-component, and that radiator's
        /// WindowsUid is set. Any other window is copied over unchanged.
        /// </summary>
        private void CorrectWidth75WindowsInRoom(ref List<ElementInfoCS> windowsInRoom, ref List<FoundRadiator> radiators)
        {
            var windows = windowsInRoom;

            // Iteration runs over the old list held in windows, while the caller's reference,
            // passed by ref, is pointed at this new list that the loop fills.
            windowsInRoom = new List<ElementInfoCS>();

            foreach (var window in windows)
            {
                FamilyInstance familyInstance = window.Element as FamilyInstance;
                // When the window has no sub-components (null or empty), the block is skipped and
                // the original window is added at the end.
                var components = SubComponentsUtilities.GetSubComponents(familyInstance);
                if (components != null && components.Count > 0)
                {
                    var isCenter = false;
                    foreach (FamilyInstance fi in components)
                    {
                        // Only sub-components whose Name equals WindowCenter_FamilyName give the
                        // point used for alignment; any others are ignored.
                        if (fi.Name == WindowCenter_FamilyName)
                        {
                            XYZ winCenter = MyGeometry.GetLocationPointPoint(fi);

                            // The filter tests the family name of each radiator's type for the
                            // substring "75", so both "75" and "R750" pass.
                            IEnumerable<FoundRadiator> foundRadiators = radiators.Select(f => new { f, (f.Radiator.Element as FamilyInstance).Symbol.Family.Name })
                                .Where(r => r.Name.Contains("75"))
                                .Select(n => n.f);

                            foreach (var foundRadiator in foundRadiators)
                            {
                                var rad = foundRadiator.Radiator.Element as FamilyInstance;

                                var radPoint = MyGeometry.GetLocationPointPoint(rad);
                                // The line runs through the radiator's location along its
                                // HandOrientation. Projecting the window centre onto it and
                                // measuring back to the radiator point gives the centre's offset
                                // along the radiator's width. Example: radiator at (0,0,0) with
                                // hand (1,0,0) and centre (0,2,1) projects to (0,0,0), a distance
                                // of 0, so they match; centre (0.5,2,1) gives 0.5 and no match.
                                var lineRad = MyGeometry.CreateLine(_document, radPoint, rad.HandOrientation);
                                var pointProjected = MyGeometry.GetPointProjected(lineRad, winCenter);
                                var distanceToPoint = radPoint.DistanceTo(pointProjected);
                                if (distanceToPoint < 0.001)
                                {
                                    // One entry is added for every matching radiator, so a single
                                    // centre aligned with two radiators is added twice.
                                    var elementInfoCs = new ElementInfoCS(fi, true);
                                    windowsInRoom.Add(elementInfoCs);
                                    foundRadiator.WindowsUid = fi.UniqueId;
                                    isCenter = true;

                                }
                            }
                        }
                    }
                    // Once any centre has matched, the original window is not added, so the
                    // sub-component entries take its place.
                    if (isCenter)
                    {
                        continue;
                    }
                }

                windowsInRoom.Add(window);

            }

        }

        /// <summary>
        /// Пересчет номинальной мощности КА в мощность в зависимости от температуры в пространстве
        /// , сравнивание мощностей: новой и прежней из параметра семейства
        /// Если пересчитанная мощность нового экземпляра КА больше ранее найденного, то выбранный КА не обновлять, возвращать true - ОТАКЗ
        /// </summary>
        /// <param name="symbol">новый тип КА</param>
        /// <param name="prevSymbol">предыдущий тип, найденный с большим весом</param>
        /// <param name="spaceTemperature">температура в пространстве</param>
        /// <param name="ph">пересчитанная мощность из нового типа КА по температуре</param>
        /// <param name="prevPower">предыдущая мощность, найденная из предыдущего типа КА</param>
        /// <param name="factorTC">фактор пересчета мощности</param>
        /// <returns>TRUE === ОТКАЗ в замене текущего типа КА</returns>
        private bool FindRecalculatedPower(FamilySymbol symbol, ref FamilySymbol prevSymbol, double spaceTemperature, double? ph, ref double? prevPower, ref double factorTC)
        {
            var result = false;
            // factorTC stays -1 when JustPower is set, because then no factor is computed and the
            // nominal power is compared unchanged.
            factorTC = -1;
            var power = ElementInfoCS.GetParameterValueAsDoubleNotNullable(symbol, Power_ParameterName);
            var newPower = power;
            if (!JustPower)
            {
                // A RadiatorParameters built from the type supplies the nominal room temperature
                // and the factor computation for that type.
                var rp = new RadiatorParameters(symbol);

                var tRoomNominal = rp.GetTroom();
                var t = MyUnit.CovertToAPI(tRoomNominal, DisplayUnitType.DUT_CELSIUS);
                // Both temperatures are compared in API units. When they agree within 0.001, the
                // type's stored Factor parameter is used instead of a computed one.
                if (Math.Abs(t - spaceTemperature) < 0.001)
                {
                    factorTC = ElementInfoCS.GetParameterValueAsDoubleNotNullable(symbol, RadiatorParameters.Factor_ParameterName);
                    newPower = power * factorTC;
                }
                else
                {
                    factorTC = rp.GetFactorTC(spaceTemperature);
                    newPower = power * factorTC;
                }
            }
            // The call always records this type and its power in prevSymbol and prevPower, and
            // only the return value differs. Example: ph 1200 and newPower 1000 return false;
            // newPower 1300 returns true. If ph is null the comparison is false, so the result is
            // true.
            if ((ph > newPower))
            {
                prevPower = newPower; // запоминаем пересчитанную мощность
                prevSymbol = symbol;   //  запоминаем предыдущий тип
                result = false;  // new power было меньше ph
            }
            else
            {
                prevPower = newPower; // запоминаем пересчитанную мощность
                prevSymbol = symbol;   //  запоминаем предыдущий тип
                result = true;  // отказ в замене текущего типа КА
            }
            return result;
        }

        /// <summary>
        /// Получение всех КА радиаторов в заданном помещении
        /// </summary>
        /// <param name="spatialElement">помещение</param>
        /// <param name="windowsInRoom"></param>
        /// <param name="initNew"></param>
        /// <returns></returns>
        private FoundRadiatorsData GetAdditionalHeatingElements(SpatialElement spatialElement, ref List<ElementInfoCS> windowsInRoom, bool initNew = false)
        {
            try
            {
                // The container receives the windows list at creation, and SetWindowsInRoom below
                // can hand back a changed list through the ref parameter.
                FoundRadiatorsData foundRadiatorsData = new FoundRadiatorsData(windowsInRoom, LinkedDocumentInformationData, this, initNew);

                // The bounding-box collector is coarse and can include equipment outside the room,
                // so each element's own spatial element is checked against spatialElement by
                // UniqueId below.
                FilteredElementCollector collector = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(spatialElement
                    , false);
               
                // A null collector makes the method return null instead of an empty result, just
                // as an exception does.
                if (collector == null)
                    return null;
                collector.OfCategory(BuiltInCategory.OST_MechanicalEquipment)
                         .WhereElementIsNotElementType();

                foreach (Element geometryElement in collector)
                {
                    ElementInfoCS elementInfoTmp = new ElementInfoCS(geometryElement);
                    SpatialElement space = elementInfoTmp.GetSpatialElement();
                    if (space != null && space.UniqueId == spatialElement.UniqueId)
                    {

                        if (IsRadiator(geometryElement as FamilyInstance) )
                        {

                           
                            foundRadiatorsData.AddRadiator(elementInfoTmp, spatialElement);
                        }
                    }
                }

                foundRadiatorsData.SetWindowsInRoom(ref windowsInRoom);

                return foundRadiatorsData;
            }
            catch (Exception e)
            {
                // Any exception is logged and the method returns null.
                DebugUtilities.WriteLine(" GetAdditionalHeatingElements(Autodesk.Revit.DB.Architecture.Room room, ref List<ElementInfoCS> windowsInRoom, bool initNew = false)  ", e);
            }
            return null;
        }

        /// <summary>
        /// Определение температуры в зоне для того пространства, которое находится на входе
        /// Если указана комната, то по возможности определить пространство в этой комнате и определить температуру зоны
        /// ,если указано само пространство, то определить температуру в зоне
        /// Если температура не определяется - возвращается null.
        /// </summary>
        /// <param name="se">Пространство или комната</param>
        /// <param name="allSpaces">Если задано, то в этом списке ищется пространство, в противном случае в модели.</param>
        /// <returns>Температура в зоне, или null</returns>
        private static double? GetRoomSpaceZoneTemperature(SpatialElement se, List<Space> allSpaces)
        {
            double? spaceTemperature;
            try
            {
                // Sources are tried in order: the room's Teta_it, then the Teta_it of the space
                // linked to the room (or of se itself), then the zone's built-in temperature. A
                // value below 1 is treated as missing at each step.
                spaceTemperature = null;

                var room = (se as Room);
                var space = (se as Space);

                //
                // На входе может быть указана комната 
                // Пробуем взять значение из параметра Teta_it
                //
                if (room != null)
                {
                    var thetaParameter = ElementInfoCS.GetParameter(room, EnergyParametersConstants.Teta_it_ParameterName);
                    if (thetaParameter != null && thetaParameter.HasValue && thetaParameter.Definition.ParameterType == ParameterType.HVACTemperature)
                    {
                        spaceTemperature = ElementInfoCS.GetParameterValueAsDoubleNullable(thetaParameter);
                    }
                    // A room value that is null or below 1 sends the search on to the space whose
                    // Room is this room.
                    if (spaceTemperature == null || spaceTemperature < 1)
                    {
                        //
                        // Нет в параметре значения, значит ищем пространство
                        //
                        var roomUid = room.UniqueId;
                        // Сначала получить все пространства
                        if (allSpaces == null && room != null)
                        {
                            // Without a supplied list, spaces are gathered only from elements
                            // inside the room's bounding box, and non-Space spatial elements such
                            // as rooms are dropped.
                            var allSpacesCollector = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(room, false);
                            allSpacesCollector.OfClass(typeof(SpatialElement)).WhereElementIsNotElementType();
                            allSpaces = new List<Space>();
                            foreach (var e in allSpacesCollector)
                            {
                                var s = e as Space;
                                if (s != null)
                                {
                                    allSpaces.Add(s);
                                }
                            }
                        }
                        // Найти первое пространство, которое принадлежит комнате
                        var roomSpace = allSpaces
                                .Select(n => new { n, n.Room })
                                .Where(nn => (nn.Room != null && nn.Room.UniqueId == roomUid))
                                .Select(nnn => nnn.n).FirstOrDefault();
                        // space becomes null when no space in the list reports this room. Because
                        // se is a room, the null return below then follows.
                        space = roomSpace;
                    }
                }

                if (spaceTemperature == null || spaceTemperature < 1)
                {
                    // Если необходимое пространство не выделено, или есть значение параметра Teta_it у пространства - пробуем определить температуру зоны пространства
                    if (space == null)
                        space = se as Space;

                    // At this point a space is needed for the remaining steps; a room with no
                    // matching space, or any other kind of spatial element, ends here with null.
                    if (space == null)
                        return null;
                    //
                    // У пространства пробуем найти значение зоны
                    //
                    var zoneTemperatureParameter = ElementInfoCS.GetParameter(space, EnergyParametersConstants.Teta_it_ParameterName);
                    if (zoneTemperatureParameter != null && zoneTemperatureParameter.HasValue && zoneTemperatureParameter.Definition.ParameterType == ParameterType.HVACTemperature)
                    {
                        spaceTemperature = ElementInfoCS.GetParameterValueAsDoubleNullable(zoneTemperatureParameter);
                    }
                }

                // Reaching this check with a missing value means the previous block ran and passed
                // its null guard, so space is non-null. A space without a zone leaves the result
                // null.
                if (spaceTemperature == null || spaceTemperature < 1)
                {
                    //
                    // Определение зоны
                    //
                    Zone zone = null;
                    if (space.Zone != null)
                    {
                        // Есть зона у пространства, получить значение
                        zone = space.Zone;
                        spaceTemperature = ElementInfoCS.GetParameterValueAsDoubleNullable(zone, EnergyParametersConstants.Teta_itBuiltInParameter);
                    }
                }

                return spaceTemperature;
            }
            catch (Exception e)
            {
                // Any exception is logged and null is returned.
                DebugUtilities.WriteLine(" GetRoomSpaceZoneTemperature(Autodesk.Revit.DB.SpatialElement se, List<Autodesk.Revit.DB.Mechanical.Space> allSpaces)  ", e);
            }
            return null;
        }

        public void UpdateFlow()
        {
            // The flow is recomputed only when both IsValueTheSame checks pass; otherwise nothing
            // is written.
            if (IsValueTheSame("Temperature-Values") && IsValueTheSame("Power Calculated"))
            {
                double flow;

                if (radiatorElement == null)
                {
                    // With no radiator element, the formula is applied to the raw getter values.
                    // Example: power 1000 with Ts−Tr = 20 gives 1000 / (1.163·20) / 3600 ≈ 0.0119.
                    flow = GetPowerCalculated() / (1.163 * (GetTs() - GetTr()) ) / 3600;
                    SetValue("Flow", flow);
                    return;
                }

                double flow2 = 0;
                // Both parameters are needed to convert units. If either is missing, flow2 stays 0
                // and 0 is written as the flow.
                if (powerCalculatedP != null && flowP != null)
                {
                    // Для пересчета расчетную мощность привести к W
                    double powerCalculated = this.GetPowerCalculated();
                    // The power is taken as being in the power parameter's display unit and
                    // converted to watts before the formula.
                    powerCalculated = ConvertToUnits(powerCalculatedP, powerCalculated, DisplayUnitType.DUT_WATTS);
                    flow2 = powerCalculated / (1.163 * (GetTs() - GetTr()) ) / 3600;
                    // The result is treated as litres per second and converted into the unit the
                    // flow value is stored in.
                    flow2 = ConvertFromUnits(flowP, flow2, DisplayUnitType.DUT_LITERS_PER_SECOND);
                }
                SetValue("Flow", flow2);

            }
        }

        /// <summary>
        /// Converts value from the parameter's display unit to displayUnitTypeTo by going through
        /// the API unit. Returns 0 when the parameter is null or a conversion throws.
        /// </summary>
        private double ConvertToUnits(Parameter parameter, double value, DisplayUnitType displayUnitTypeTo)
        {
            double result = 0;
            if (parameter != null)
            {
                try
                {
                    result = MyUnit.CovertToAPI(value, parameter.DisplayUnitType);
                    result = MyUnit.CovertFromAPI(displayUnitTypeTo, result);
                }
                catch (Exception e)
                {
                    return 0;
                }
            }
            return result;
        }

        /// <summary>
        /// Converts value from displayUnitTypeFrom into API units and then out to a display unit.
        /// Returns 0 when the parameter is null or a conversion throws.
        /// </summary>
        private double ConvertFromUnits(Parameter parameter, double value, DisplayUnitType displayUnitTypeFrom)
        {
            double result = 0;
            if (parameter != null)
            {
                try
                {
                    result = MyUnit.CovertToAPI(value, displayUnitTypeFrom);
                    result = MyUnit.CovertFromAPI(flowP.DisplayUnitType, result);
                }
                catch (Exception e)
                {
                    return 0;
                }
            }
            return result;
        }

     

        public  double GetPressureDropV(double Flow)
        {
            try
            {
                // Flow arrives in API units and is expressed in litres per second here.
                var Flow1 = MyUnit.CovertFromAPI(DisplayUnitType.DUT_LITERS_PER_SECOND, Flow);
                var kv = (double) GetValue("kv");
                // A kv whose magnitude is 0.001 or less gives 0 instead of dividing by it.
                if (Math.Abs(kv) > 0.001)
                {
                    // Flow in L/s times 3600/1000 is m³/h; dividing by kv and squaring gives bar,
                    // and times 100000 gives pascals. Example: 0.05 L/s is 0.18 m³/h; with kv 0.9
                    // that is 0.2² = 0.04 bar = 4000 Pa.
                    var PressureDropV = Math.Pow((Flow1 * 3600 / kv / 1000), 2) * 100000;
                    PressureDropV = MyUnit.CovertToAPI(PressureDropV, DisplayUnitType.DUT_PASCALS);
                    return PressureDropV;
                }
            }
            catch (Exception e)
            {
                // A failed read or cast of kv lands here, and 0 is returned.
                DebugUtilities.WriteLine(" GetPressureDropV  ", e);
            }
            return 0;
        }

        public double GetPressureDropR(double Flow)
        {

            try
            {
                // Every value is read and cast before any formula runs, so a single value that
                // fails to read or cast sends the method to the catch, which returns 0.
                var kv = (double)GetValue("kv");

                var k = (double)GetValue("K Coefficient");
                var a = (double)GetValue("Factor a");
                var b = (double)GetValue("Factor b");
                var nominalDiameter = (double)GetValue("Nominal Diameter");

                var helpFlow = (double)GetValue("helpFlow");
                var helpLength = (double)GetValue("helpLength");
                var helpPressure = (double)GetValue("helpPressure");

                var Flow1 = MyUnit.CovertFromAPI(DisplayUnitType.DUT_LITERS_PER_SECOND, Flow);
                var nominalDiameter1 = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, nominalDiameter);

                double PressureDropR = 0;
                // The K-coefficient formula is used only when k is positive and kv is not; every
                // other combination uses the power law with a and b.
                if (k>0 && kv<=0)
                {
                    // Squared flow in L/s is multiplied by k/2·0.98 and divided by the
                    // cross-section area π·d²/4 computed from the nominal diameter in metres.
                    PressureDropR = Math.Pow(Flow1, 2) * k / 2 * 0.98 / (3.14 * Math.Pow(nominalDiameter1, 2) / 4) * 1.0;
                }
                else
                {
                    // This equals 10^b · q^a, where q = Flow1·3600. Example: a = 2, b = 1, Flow1 =
                    // 0.05 L/s gives q = 180 and 10·180² = 324000.
                    PressureDropR = Math.Pow(10, (a * Math.Log10(Flow1 * 3600) + b));
                }
                // Both branches produce pascals, which are converted to API units before
                // returning.
                var PressureDropR1 = MyUnit.CovertToAPI(PressureDropR, DisplayUnitType.DUT_PASCALS);
                return PressureDropR1;
            
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetPressureDropR  ", e);
            }
            return 0;
        }




        public static bool IsRadiator1(Element el)
        {
            FamilyInstance radiatorInstance = el as FamilyInstance;
            // An element counts as a radiator only if it is a family instance in the Mechanical
            // Equipment category whose type's OmniClass description equals "Radiators" exactly.
            if (radiatorInstance != null && radiatorInstance.Category != null && radiatorInstance.Category.Id.IntegerValue == (int)BuiltInCategory.OST_MechanicalEquipment)
            {
                var parameter = radiatorInstance.Symbol.get_Parameter(BuiltInParameter.OMNICLASS_DESCRIPTION);
                if (parameter != null)
                {
                    var parameterValue = parameter.AsString();
                    if (parameterValue != null)
                    {
                        if (parameterValue == "Radiators")
                        {
                            
                            return true;
                        }

                    }
                }
            }
            return false;
        }

        public void UpdateParameters1()
        {
            // Scans every mechanical equipment instance in _document, not just one room, and
            // updates each one that IsRadiator1 accepts.
            FilteredElementCollector equipmentCollector = new FilteredElementCollector(_document);
            equipmentCollector.OfCategory(BuiltInCategory.OST_MechanicalEquipment)
                                .WhereElementIsNotElementType();

            foreach (var element in equipmentCollector)
            {

               if(RadiatorParameters.IsRadiator1(element))
                {
                    UpdateParameters(element as FamilyInstance);

                }

            }

             
        }


        private void UpdateParameters(FamilyInstance familyInstance)
        {
            try
            {
                // A RadiatorParameters built for this instance supplies the temperature lookup,
                // factor, flow and pressure-drop calculations used below.
                RadiatorParameters radiatorParameters = new RadiatorParameters(familyInstance, true);


                double power = 0;
                // power is filled through the ref argument with the nominal power times the
                // factor. If no room temperature is found, the factor is 0 and power stays 0.
                double factorTC = radiatorParameters.GetFactorTC(familyInstance.Symbol, ref power);
                try
                {
                    // Each write and each Regenerate has its own try, so a failure in one step
                    // does not stop the later ones from running.
                    ElementInfoCS.SetParameterValue(familyInstance, RadiatorParameters.FactorTC_ParameterName, factorTC);
                    try
                    {
                        _document.Regenerate();
                    }
                    catch (Exception e)
                    {
                    }
                }
                catch(Exception e)
                {
                }
               
                // The flow is derived from the corrected power, and both pressure drops below use
                // this same flow value.
                var flow=radiatorParameters.GetFlow(power);
                try
                {
                    ElementInfoCS.SetParameterValue(familyInstance, RadiatorParameters.Flow_ParameterName, flow);
                    try
                    {
                        _document.Regenerate();
                    }
                    catch (Exception e)
                    {
                    }
                }
                catch
                {
                }
                try
                {
                    // GetPressureDropR and GetPressureDropV return 0 on internal failure, so 0 can
                    // be written as a pressure drop.
                    var PressureDropR = radiatorParameters.GetPressureDropR(flow);
                    ElementInfoCS.SetParameterValue(familyInstance, RadiatorParameters.PressureDropR_ParameterName, PressureDropR);
                }
                catch
                {

                }
                try
                {
                    var PressureDropV = radiatorParameters.GetPressureDropV(flow);
                    ElementInfoCS.SetParameterValue(familyInstance, RadiatorParameters.PressureDropV_ParameterName, PressureDropV);
                }
                catch
                {

                }
                try
                {
                    // A final Regenerate follows the two pressure-drop writes, which have no
                    // Regenerate of their own.
                    _document.Regenerate();
                }
                catch (Exception e)
                {
                }
            }
            catch(Exception e)
            {
            }


        }

        /// <summary>
        /// Определяем температуру помещения, даже если в помещении нет Spase
        /// </summary>
        /// <returns></returns>
        public double GetZoneTemperature1()
        {
            // Returns 0 when the radiator has no space or the space has no zone; only the zone's
            // built-in temperature is read.
            double roomZoneTemperature = 0;
            ElementInfoCS radiatorEic = new ElementInfoCS(radiatorElement);
            Space space = radiatorEic.Space;
            Zone zone = null;
            if (space != null && space.Zone != null)
            {
                // Есть зона у пространства, получить значение
                zone = space.Zone;
                roomZoneTemperature = ElementInfoCS.GetParameterValueAsDoubleNotNullable(zone, EnergyParametersConstants.Teta_itBuiltInParameter);
            
            }
            

            return roomZoneTemperature;
        }

        public double GetFactorTC(FamilySymbol symbol, ref double power)
        {
            double result = 0;
            // The temperature comes from the radiator's own room, space or zone; below 1 the
            // method returns 0 and leaves power unchanged.
            double spaceTemperature = GetRoomSpaceZoneTemperature();
            if (spaceTemperature < 1)
            {
               return 0;
            }
            // The nominal power is cast from GetValue, so a missing value throws to the caller.
            double power2 = (double) GetValue(Power_ParameterName);
            double Troom1 = GetTroom();

            double temp = MyUnit.CovertToAPI(Troom1, DisplayUnitType.DUT_CELSIUS);

            // This is the same rule as in FindRecalculatedPower: if the room matches the nominal
            // room temperature within 0.001 in API units, the stored Factor is used; otherwise the
            // factor is computed for the actual temperature.
            if (Math.Abs(temp - spaceTemperature) < 0.001)
            {
                result = ElementInfoCS.GetParameterValueAsDoubleNotNullable(symbol, RadiatorParameters.Factor_ParameterName);
                power = power2 * result;
            }
            else
            {
                result = GetFactorTC(spaceTemperature);
                power = power2*result;
            }

            return result;
        }
       

        private double GetRoomSpaceZoneTemperature()
        {
            try
            {
                ElementInfoCS radiatorEic = new ElementInfoCS(radiatorElement);
                SpatialElement se = radiatorEic.GetSpatialElement();
                double? roomSpaceTemperature=null;
                // The null spaces list makes the static lookup gather spaces from the room's
                // bounding box when se is a room.
                roomSpaceTemperature = GetRoomSpaceZoneTemperature(se, null);
                if (roomSpaceTemperature != null)
                {
                    var temperature = roomSpaceTemperature.Value;
                    return temperature;
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }

            // Both a failed lookup and an exception give 0, which GetFactorTC treats as no
            // temperature.
            return 0;
        }

        private void GetData_LoadAndTemperature(List<Space> allSpaces, ElementInfoCS elementInfo, ref double? designHeatingLoad, ref double spaceTemperature)
        {
            // Both outputs are reset first, so a room without a load or temperature yields null
            // and 0.
            spaceTemperature = 0;
            designHeatingLoad = null;
            double load = 0;
            SpatialElement se = elementInfo.GetSpatialElement();
            var room = se as Room;
            if (room != null)
            {
                // The room's load is read only when the parameter has a value and is of the
                // heating-load type.
                var loadParameter = ElementInfoCS.GetParameter(room, DesignHeatingLoad_ParameterName);
                if (loadParameter != null && loadParameter.HasValue && loadParameter.Definition.ParameterType == ParameterType.HVACHeatingLoad)
                {
                    load = ElementInfoCS.GetParameterValueAsDoubleNotNullable(room, DesignHeatingLoad_ParameterName);
                }
            }
            // A load of 1 or less counts as missing.
            if (load > 1)
            {
                designHeatingLoad = load;
            }

            // Without a room load, the space's design heating load is tried. If that is 0, the
            // calculated heating load is taken, which may be null. A value between 0.001 and 1
            // leaves the load null.
            if (designHeatingLoad == null)
            {
                // Нет нагрузки у комнаты, берем из пространства
                var space = elementInfo.Space;
                load = ElementInfoCS.GetParameterValueAsDoubleNotNullable(space, BuiltInParameter.ROOM_DESIGN_HEATING_LOAD_PARAM);
                if (load > 1)
                {
                    designHeatingLoad = load;
                }
                if (Math.Abs(load) < 0.001)
                {
                    designHeatingLoad = ElementInfoCS.GetParameterValueAsDoubleNullable(space, BuiltInParameter.ROOM_CALCULATED_HEATING_LOAD_PARAM);
                }
            }

            // The temperature is looked up even when no load was found; if none resolves, it stays
            // 0.
            var temperature = GetRoomSpaceZoneTemperature(se, allSpaces);
            if (temperature != null)
            {
                spaceTemperature = temperature.Value;
            }

            // The per-room reduction is subtracted only when the load exceeds
            // DesignHeatingLoad_MinimumReductionThreshold.
            if (designHeatingLoad != null && designHeatingLoad > DesignHeatingLoad_MinimumReductionThreshold)
            {
                designHeatingLoad = designHeatingLoad - DesignHeatingLoad_ReductionPerRoom;
            }
        }

    }
}
