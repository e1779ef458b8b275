/*
 * Supports radiator sizing and hydraulics in a Revit model, as one part of the partial
 * RadiatorParameters class. It matches windows to radiators, checks whether a radiator type's
 * power, corrected to the room temperature, covers a required load, and reads each room's
 * temperature and heating load. It also computes water flow and two pressure drops and writes them
 * back onto radiator instances. Temperature lookup goes Room parameter, then the linked Space,
 * then the Space's Zone. The per-instance update has a fixed order: the temperature factor comes
 * first because it yields the power, flow is computed from that power, and both pressure drops are
 * computed from that flow. The methods share the class's _document, radiatorElement,
 * powerCalculatedP and flowP.
 */
namespace Tallenex.Revit.LorroZo.Calculate.Heating
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Mechanical;

    using Tallenex.Revit.LorroZo.Common;
    using Tallenex.Revit.LorroZo.Utilities;
    using Tallenex.Revit.UnitUtilitiesLD;
    #endregion

    public partial class RadiatorParameters
    {
        #region parameters

        /// <summary>
        /// Rebuilds windowsInRoom from the old list. A host window that has subcomponents named
        /// WindowCenter_FamilyName is replaced by each such subcomponent that lines up with a
        /// radiator assigned to the host. That radiator's WindowsUid is moved to the subcomponent.
        /// A host with no aligned subcomponent is kept as it was.
        /// </summary>
        private void CorrectWidth75WindowsInRoom(ref List<ElementInfoCS> windowsInRoom, ref List<FoundRadiator> radiators)
        {
            List<ElementInfoCS> val = windowsInRoom;
            // The ref parameter gets a fresh list, so the caller's variable ends up pointing at
            // the rebuilt list, not the original.
            windowsInRoom = new List<ElementInfoCS>();

            foreach (ElementInfoCS elInfoCS in val)
            {
                var familyInstance = elInfoCS.Element as FamilyInstance;
                if (familyInstance.SubComponents != null && familyInstance.SubComponents.Size > 0)
                {
                    // Set when at least one subcomponent matched. In that case the host window
                    // itself is left out of the new list.
                    bool is9075 = false;

                    foreach (FamilyInstance item in familyInstance.SubComponents)
                    {
                        if (item.Name == WindowCenter_FamilyName)
                        {
                            var winCenter = MyGeometry.GetLocationPointPoint(item);
                            // The query runs again for each subcomponent. A radiator whose
                            // WindowsUid was already moved to an earlier subcomponent no longer
                            // equals the host's UniqueId, so it is not matched a second time.
                            foreach (FoundRadiator foundRadiator in radiators.Select(r => new { Radiator = r, WindowsUid = r.WindowsUid })
                                .Where(r => r.WindowsUid == familyInstance.UniqueId).Select(r => r.Radiator))
                            {
                                var radiator = foundRadiator.Radiator.Element as FamilyInstance;
                                var radiatorPosition = MyGeometry.GetLocationPointPoint(radiator);
                                // An unbounded line through the radiator along its
                                // HandOrientation. Projecting the window center onto it measures
                                // how far apart the two are along that direction.
                                var radiatorLayout = MyGeometry.NewLineUnbound(_document.Application.Create, radiatorPosition, radiator.HandOrientation);

                                var pointOnWin = MyGeometry.GetPointProjected(radiatorLayout, winCenter);

                                double dist = radiatorPosition.DistanceTo(pointOnWin);
                                // A distance under 0.001 internal length units counts as aligned.
                                // For example, a window center whose foot on the line is the
                                // radiator's own location point gives a distance of 0.
                                if (dist < 0.001)
                                {
                                    var newInfo = new ElementInfoCS(item, true);
                                    windowsInRoom.Add(newInfo);
                                    foundRadiator.WindowsUid = item.UniqueId;
                                    is9075 = true;
                                }
                            }
                        }
                    }

                    if (is9075)
                        continue;
                }

                windowsInRoom.Add(elInfoCS);
            }

        }



        /// <summary>
        /// Returns true when the symbol's power, corrected by the temperature factor, reaches ph,
        /// and false when ph is larger. Both branches record newPower and the symbol in the ref
        /// arguments, so the caller always holds the last symbol tested. A null ph makes the
        /// comparison false, so the result is true.
        /// </summary>
        private bool FindRecalculatedPower(FamilySymbol symbol,
            ref FamilySymbol prevSymbol, double spaceTemperature, double? ph, ref double? prevPower, ref double factorTC)
        {
            bool result = false;

            // The factor stays -1 when JustPower is set, because then the rated power is used
            // unchanged.
            factorTC = -1;

            var power = symbol.GetParameterValueAsDoubleNotNullable(Power_ParameterName);
            var newPower = power;
            if (!JustPower)
            {
                var parameters = new RadiatorParameters(symbol);

                var troom = parameters.GetTroom();
                var troom_db = MyUnit.CovertToAPI(troom, DisplayUnitType.DUT_CELSIUS);
                newPower = 0;
                // If the symbol's rated room temperature, converted from Celsius to internal
                // units, equals the space temperature within 0.001, the stored factor parameter is
                // used. Otherwise the factor is computed for the space temperature.
                if (Math.Abs(troom_db - spaceTemperature) < 0.001)
                {
                    factorTC = symbol.GetParameterValueAsDoubleNotNullable(Factor_ParameterName);

                    newPower = power * factorTC;
                }
                else
                {
                    factorTC = parameters.GetFactorTC(spaceTemperature);
                    newPower = power * factorTC;
                }
                
            }

            if (ph > newPower)
            {
                prevPower = newPower;
                prevSymbol = symbol;
                result = false;
            }
            else
            {
                prevPower = newPower;
                prevSymbol = symbol;
                result = true;
            }

            return result;
        }
        
        
        
        #region Additional visitors
        
        /// <summary>
        /// Collects mechanical equipment instances inside the spatial element's bounding box. Only
        /// radiators whose own spatial element has the same UniqueId are kept, so equipment that
        /// falls in the box but belongs to a neighbouring room is excluded. Returns null if no
        /// collector is available or any exception occurs.
        /// </summary>
        FoundRadiatorsData GetAdditionalHeatingElements(SpatialElement spatialElement, ref List<ElementInfoCS> windowsInRoom,
            bool initNew = false)
        {
            try
            {
                FoundRadiatorsData result = new FoundRadiatorsData(windowsInRoom, LinkedDocumentInformationData, this, initNew);
                var elementsCollector = spatialElement.GetFilteredElementCollectorByBoundingBoxXYZ(false);
                if (elementsCollector == null)
                    return null;

                elementsCollector.OfCategory(BuiltInCategory.OST_MechanicalEquipment).WhereElementIsNotElementType();

                foreach (Element el in elementsCollector)
                {
                    ElementInfoCS elInfoCS = new ElementInfoCS(el, true);
                    SpatialElement se = elInfoCS.GetSpatialElement(false);
                    if (se != null &&
                        se.UniqueId == spatialElement.UniqueId &&
                        IsRadiator(el as FamilyInstance))
                    {
                        result.AddRadiator(elInfoCS, spatialElement);

                    }
                }

                // Runs after all radiators are added, so the window list it passes back through
                // the ref argument can take every found radiator into account.
                result.SetWindowsInRoom(ref windowsInRoom);

                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetAdditionalHeatingElements(Autodesk.Revit.DB.Architecture.Room room, ref List<ElementInfoCS> windowsInRoom, bool initNew = false)  ", ex);
            }

            return null;
        }
        
        /// <summary>
        /// Finds a design temperature by trying, in order, the Room's Teta_it parameter, the Space
        /// whose Room has the same UniqueId, that Space's Teta_it parameter, and finally the
        /// Space's Zone design heating temperature. A value that is null or below 1 counts as not
        /// found, and the search moves to the next source. Returns null if no Space can be reached
        /// or an exception occurs.
        /// </summary>
        private static double? GetRoomSpaceZoneTemperature(SpatialElement se, List<Space> allSpaces)
        {
            double? TEMP = null;
            try
            {
                var room = se as Autodesk.Revit.DB.Architecture.Room;
                var space = se as Autodesk.Revit.DB.Mechanical.Space;

                //////////////// Ищем у Room
                if (room != null)
                {
                    // The parameter is accepted only if it has a value and is of HVAC temperature
                    // type. A same-named parameter of another type is ignored.
                    var tempP = room.GetParameter(EnergyParametersConstants.Teta_it_ParameterName);
                    if (tempP != null)
                        if (tempP.HasValue)
                            if (tempP.Definition.ParameterType == ParameterType.HVACTemperature)
                            {
                                TEMP = tempP.GetParameterValueAsDoubleNullable();

                            }

                    if (!(TEMP >= 1))
                    {
                        var roomId = room.UniqueId;
                        // When the caller passes no space list, one is built from the elements in
                        // the room's bounding box, keeping only Space objects.
                        if ((allSpaces == null) && (room != null))
                        {
                            var familyCollector0 = room.GetFilteredElementCollectorByBoundingBoxXYZ(false);
                            familyCollector0.OfClass(typeof(SpatialElement)).WhereElementIsNotElementType();
                            allSpaces = new List<Space>();
                            foreach (Element e0 in familyCollector0)
                            {
                                var s0 = e0 as Autodesk.Revit.DB.Mechanical.Space;
                                if (s0 != null)
                                {
                                    allSpaces.Add(s0);
                                }
                            }
                        }
                        space = allSpaces

                           .Select(n => new { s = n, r = n.Room })
                           .Where(n1 => n1.r != null && n1.r.UniqueId == roomId)
                           .Select(n => n.s).FirstOrDefault();
                    }
                }


                ///////////////// Ищем у Space
                if (!(TEMP >= 1))
                {
                    // For a Room with no matching Space, this cast of the Room gives null, and the
                    // method returns null.
                    if (space == null)
                        space = se as Autodesk.Revit.DB.Mechanical.Space;

                    if (space == null)
                        return null;

                    var temp1P = space.GetParameter(EnergyParametersConstants.Teta_it_ParameterName);
                    if (temp1P != null)
                        if (temp1P.HasValue)
                            if (temp1P.Definition.ParameterType == ParameterType.HVACTemperature)
                            {
                                TEMP = temp1P.GetParameterValueAsDoubleNullable();
                            }
                }

                ///////////////// Ищем у Zone
                if (!(TEMP >= 1))
                {
                    Zone zone = null;
                    // Only reached with a non-null space, because the null case returned just
                    // above.
                    if (space.Zone != null)
                    {
                        zone = space.Zone;
                        TEMP = zone.GetParameterValueAsDoubleNullable(BuiltInParameter.ZONE_DESIGN_HEATING_TEMPERATURE);
                    }
                }

                return TEMP;
            }
                    
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetRoomSpaceZoneTemperature(Autodesk.Revit.DB.SpatialElement se, List<Autodesk.Revit.DB.Mechanical.Space> allSpaces)  ", ex);
            }
            return null;
        }
        
        #endregion
        
        
        
        /// <summary>
        /// Recomputes "Flow" only when both "Temperature-Values" and "Power Calculated" report
        /// IsValueTheSame. The formula is power / (1.163 × (Ts − Tr)) / 3600. For example, 1000
        /// with Ts 70 and Tr 55 gives 1000 / 17.445 ≈ 57.32, and 57.32 / 3600 ≈ 0.0159.
        /// </summary>
        public void UpdateFlow()
        {
            
            if ((IsValueTheSame("Temperature-Values") && IsValueTheSame("Power Calculated")))
            {
                // With no radiator element, the raw values are used with no unit conversion.
                if (radiatorElement == null)
                {
                    var FlowValue1 = GetPowerCalculated() / (1.163 * (GetTs() - GetTr())) / 3600.0;
                    SetValue("Flow", FlowValue1);
                    return;
                }
                var FlowValue = 0.0;

                // Power is first expressed in watts from the parameter's display unit. The result,
                // taken as litres per second, is then converted to the display unit. If either
                // parameter is missing, Flow is set to 0.
                if ((powerCalculatedP != null) && (flowP != null))
                {
                    var powervalue = GetPowerCalculated();
                    powervalue = ConvertToUnits(powerCalculatedP, powervalue, DisplayUnitType.DUT_WATTS);
                    FlowValue = powervalue / (1.163 * (GetTs() - GetTr())) / 3600.0;
                    FlowValue = ConvertFromUnits(flowP, FlowValue, DisplayUnitType.DUT_LITERS_PER_SECOND);
                }

                SetValue("Flow", FlowValue);


            }
        }

        /// <summary>
        /// Reads value in the parameter's display unit, converts it to internal units, then to
        /// displayUnitTypeTo. Returns 0 for a null parameter or when either conversion throws.
        /// </summary>
        private double ConvertToUnits(Parameter parameter, double value, DisplayUnitType displayUnitTypeTo)
        {
            var nomValue = 0.0;
            if (parameter != null)
            {
                try
                {
                    nomValue = MyUnit.CovertToAPI(value, parameter.DisplayUnitType);
                    nomValue = MyUnit.CovertFromAPI(displayUnitTypeTo, nomValue);
                }
                catch (Exception)
                {
                    return 0.0;
                }
            }

            return nomValue;
        }

        /// <summary>
        /// Converts value from displayUnitTypeFrom to internal units, then into flowP's display
        /// unit. The parameter argument only decides whether any conversion happens. A null
        /// parameter or a failed conversion gives 0.
        /// </summary>
        private double ConvertFromUnits(Parameter parameter, double value, DisplayUnitType displayUnitTypeFrom)
        {
            var nomValue = 0.0;
            if (parameter != null)
            {
                try
                {
                    nomValue = MyUnit.CovertToAPI(value, displayUnitTypeFrom);
                    nomValue = MyUnit.CovertFromAPI(flowP.DisplayUnitType, nomValue);
                }
                catch (Exception)
                {
                    return 0.0;
                }
            }

            return nomValue;
        }

        /// <summary>
        /// The pressure drop is ((Q × 3600) / kv / 1000)² × 100000, taken as pascals and returned
        /// in internal units. Here Q is Flow expressed in litres per second. Example: Q 0.05 and kv
        /// 2 give 180 / 2 / 1000 = 0.09, squared 0.0081, giving 810 Pa. A kv with absolute value of
        /// 0.001 or less, or any exception, returns 0.
        /// </summary>
        public double GetPressureDropV(double Flow)
        {
            
            try
            {
                var Flow_M3H = MyUnit.CovertFromAPI(DisplayUnitType.DUT_LITERS_PER_SECOND, Flow);
                var kv_Coefficient = (double)GetValue("kv");
                if (Math.Abs(kv_Coefficient) > 0.001)
                {
                    var result = Math.Pow((Flow_M3H * 3600) / kv_Coefficient / 1000, 2) * 100000;
                    var res = MyUnit.CovertToAPI(result, DisplayUnitType.DUT_PASCALS);//Hydraulic Resistance (Auto) 
                    return res;
                }


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetPressureDropV  ", ex);
            }
            return 0;

        }

        /// <summary>
        /// Chooses between two formulas. When K is not positive or kv is positive, it uses the
        /// power law 10^(a·log10(Q × 3600) + b). Example: a 2, b 1 and Q × 3600 = 100 give 10^5 =
        /// 100000 Pa. Otherwise it uses Q² × K / 2 × 0.98 divided by the square of (3.14 × d² / 4).
        /// Any exception, such as from reading a value, is logged and 0 returned.
        /// </summary>
        public double GetPressureDropR(double Flow)
        {

            try
            {
                var kv_Coefficient = (double)GetValue("kv");
                var K_Coefficient = (double)GetValue("K Coefficient");
                var factor1 = (double)GetValue("Factor a");
                var factor2 = (double)GetValue("Factor b");

                var nominalDiameter = (double)GetValue("Nominal Diameter");
                var helpFlow = (double)GetValue("helpFlow");
                var helpLength = (double)GetValue("helpLength");
                var helpPressure = (double)GetValue("helpPressure");

                var Flow_M3H = MyUnit.CovertFromAPI(DisplayUnitType.DUT_LITERS_PER_SECOND, Flow);
                var nominalDiameterMM = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, nominalDiameter);
                
                var result = 0.0;

                if (!((K_Coefficient > 0)) || kv_Coefficient > 0)
                {
                    result = Math.Pow(10, (factor1 * Math.Log10(Flow_M3H * 3600) + factor2));
                }
                else
                {
                    result = Math.Pow(Flow_M3H, 2) * K_Coefficient / 2 * 0.98 / Math.Pow(3.14 * Math.Pow(nominalDiameterMM, 2) / 4, 2) * 1 ;
                }
                

                var res = MyUnit.CovertToAPI(result, DisplayUnitType.DUT_PASCALS);//Hydraulic Resistance (Auto) 
                return res;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetPressureDropR  ", ex);
            }
            return 0;

        }
        
        
        /// <summary>
        /// A family instance counts as a radiator when it is in the Mechanical Equipment category
        /// and its type either has no family name parameter or has the family name "Radiators".
        /// </summary>
        public static bool IsRadiator1(Element el)
        {
            var fi = el as FamilyInstance;
            if (    fi != null  &&
                    fi.Category != null &&
                    fi.Category.Id.IntegerValue == (int)BuiltInCategory.OST_MechanicalEquipment)
            {
                
                Parameter par = fi.Symbol.get_Parameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM);
                if ((par == null) ||(par.AsString() == "Radiators" ))
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Updates every radiator instance in the document. The calls set parameters and
        /// regenerate, so under the Revit API the caller must hold an open transaction.
        /// </summary>
        public void UpdateParameters1()
        {
            FilteredElementCollector collector = new FilteredElementCollector( _document ) ;
            collector.OfCategory( BuiltInCategory.OST_MechanicalEquipment ).WhereElementIsNotElementType() ;
            foreach( Element e in collector )
            {
                if (IsRadiator1(e))
                {
                    UpdateParameters(e as FamilyInstance);
                }
            }
        }
         
        
        /// <summary>
        /// Writes FactorTC, then Flow, then the two pressure drops. Each step uses the result of
        /// the one before it. Every write has its own try, so a parameter the family lacks does not
        /// stop the later steps. The outer catch swallows anything else.
        /// </summary>
        private void UpdateParameters(FamilyInstance familyInstance)
        {
            try
            {
                var par = new RadiatorParameters(familyInstance, true);
                double power = 0 ;
                // Fills power with the rated power times the factor. Flow is computed from this
                // power even when writing the factor fails.
                var factorTC = par.GetFactorTC(familyInstance.Symbol, ref power);
                try
                {
                    familyInstance.SetParameterValue(FactorTC_ParameterName, factorTC);
                    try
                    {
                        _document.Regenerate();
                    }
                    catch (Exception)
                    {
                    }
                }
                catch (Exception)
                {
                }

                var Flow = par.GetFlow(power);
                try
                {
                    familyInstance.SetParameterValue(Flow_ParameterName, Flow);
                    try
                    {
                        _document.Regenerate();
                    }
                    catch (Exception )
                    {
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    var pressureDropR = par.GetPressureDropR(Flow);
                    familyInstance.SetParameterValue(PressureDropR_ParameterName, pressureDropR);

                }
                catch (Exception)
                {
                }

                try
                {
                    var pressureDropV = par.GetPressureDropV(Flow);
                    familyInstance.SetParameterValue(PressureDropV_ParameterName, pressureDropV);

                }
                catch (Exception)
                {
                }
                try
                {
                    _document.Regenerate();
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Returns the design heating temperature of the Zone holding the radiator's Space, or 0
        /// when the Space has no Zone.
        /// </summary>
        public double GetZoneTemperature1()
        {
            var result = 0.0;
            var elInfoCS = new ElementInfoCS(radiatorElement, true);
            var space = elInfoCS.Space;
            
            Zone zone = null;
            if (space.Zone != null)
            {
                zone = space.Zone;
                result = zone.GetParameterValueAsDoubleNotNullable(BuiltInParameter.ZONE_DESIGN_HEATING_TEMPERATURE);
            }

            return result;

        }
        
        /// <summary>
        /// Returns the temperature correction factor for this radiator's room and sets power to the
        /// rated power times that factor. Returns 0, leaving power untouched, when no room
        /// temperature of at least 1 is found.
        /// </summary>
        public double GetFactorTC(FamilySymbol symbol, ref double power)
        {
            double result = 0;
            double TS = GetRoomSpaceZoneTemperature();
            if (TS < 1)
                return 0;


            double power0 =(double) GetValue(Power_ParameterName);
            double troom = GetTroom(); 

            double Troom_of_symbol_in_the_DB = MyUnit.CovertToAPI(troom, DisplayUnitType.DUT_CELSIUS);

            // The stored factor is read from the symbol only when the symbol's rated room
            // temperature already equals the room temperature within 0.001. The rated power itself
            // comes from this object's values.
            if (Math.Abs(Troom_of_symbol_in_the_DB - TS) < 0.001)
            {
                result = symbol.GetParameterValueAsDoubleNotNullable(Factor_ParameterName);

                power = power0 * result;
            }
            else
            {
                result = GetFactorTC(TS);
                power = power0 * result;
            }


            return result ;
        }
        
        
        
        /// <summary>
        /// Looks up the radiator's spatial element and passes a null space list, so the static
        /// lookup collects spaces from the room's bounding box. Returns 0 when no temperature is
        /// found or an exception is logged.
        /// </summary>
        private double GetRoomSpaceZoneTemperature()
        {
            ElementInfoCS elInfoCS;
            SpatialElement spElement;
            try
            {
                elInfoCS = new ElementInfoCS(radiatorElement, true);
                spElement = elInfoCS.GetSpatialElement(false);

                double? TEMP = null;
                TEMP = GetRoomSpaceZoneTemperature(spElement, null);

                if (TEMP.HasValue)
                    return TEMP.Value;


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }


            return 0;
        }

        /// <summary>
        /// Produces the heating load and the space temperature for one element. Both outputs are
        /// reset first, so a failed lookup leaves a null load and a temperature of 0, never the
        /// caller's previous values.
        /// </summary>
        private void GetData_LoadAndTemperature(List<Space> allSpaces, ElementInfoCS elementInfo,
           ref double? designHeatingLoad, ref double spaceTemperature)
        {
            spaceTemperature = 0;
            designHeatingLoad = null;
            double designHeatingLoad0 = 0;
            var spatialElement = elementInfo.GetSpatialElement(false);
            Autodesk.Revit.DB.Architecture.Room room = spatialElement as Autodesk.Revit.DB.Architecture.Room;

            if (room != null)
            {
                var p = room.GetParameter(DesignHeatingLoad_ParameterName);

                // The Room's load parameter is used only when it has a value of HVAC heating load
                // type. Its value counts only when above 1.
                if (p != null && p.HasValue && (p.Definition.ParameterType == ParameterType.HVACHeatingLoad))
                {
                    designHeatingLoad0 = room.GetParameterValueAsDoubleNotNullable(DesignHeatingLoad_ParameterName);
                }
            }
            if (designHeatingLoad0 > 1)
            {
                designHeatingLoad = designHeatingLoad0;
            }

            // Falls back to the Space's built-in heating load, which must likewise be above 1.
            if (designHeatingLoad == null)
            {
                Space rs = elementInfo.Space;
                designHeatingLoad0 = rs.GetParameterValueAsDoubleNotNullable(BuiltInParameter.ROOM_HEATING_LOAD);
                if (designHeatingLoad0 > 1)
                {
                    designHeatingLoad = designHeatingLoad0;
                }

                if (designHeatingLoad != null)
                {
                    if (Math.Abs(designHeatingLoad.Value) < 0.001)
                    {
                        designHeatingLoad = rs.GetParameterValueAsDoubleNullable(BuiltInParameter.ROOM_HEATING_LOAD_INTENSITY);
                    }
                }
            }

            // Passing allSpaces lets the lookup reuse the caller's list rather than collecting
            // spaces for each element.
            double? TEMP = GetRoomSpaceZoneTemperature(spatialElement, allSpaces);
            if (TEMP.HasValue)
            {
                spaceTemperature = TEMP.Value;
            }

            // Loads above DesignHeatingLoad_MinimumReductionThreshold are reduced by
            // DesignHeatingLoad_ReductionPerRoom. Smaller or missing loads are left unchanged.
            if (designHeatingLoad.HasValue)
            if ((designHeatingLoad > DesignHeatingLoad_MinimumReductionThreshold))
                {
                    designHeatingLoad -= DesignHeatingLoad_ReductionPerRoom;
                }

        }
        
        
        
        #endregion
    }
}
