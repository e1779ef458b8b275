/*
 * Holds radiator parameter values by name and derives heating output, water flow and pressure
 * drops from them. Values come from an element's instance parameters and, optionally, its type
 * parameters. They can also be merged from several radiators through SetValueFromList, which marks
 * a name as differing when a later value is unequal. Most numeric getters and update steps use a
 * value only when its flag is set, and otherwise return 0 or leave results unchanged. Recalculate
 * runs the update steps in dependency order, and each step writes its result back through SetValue
 * so that later steps can read it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using System.Windows.Controls;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;

namespace Tallenex.Revit.LE.Extentions.Calculate.Heating
{
    /// <summary>
    /// 
    /// E 442:2003. Modified
    /// 
    /// Input parameters for heating calculation
    /// Calculated and output paramters returns by this classs fields
    /// 
    /// </summary>
    public partial class RadiatorParameters
    {
        public String Power_ParameterName = "Power";

        public bool JustPower = false;
        public bool UpdateJustPower = false;
        /// <summary>
        /// Stored in Revit internal units, converted once from 700 W and 60 W when the object is
        /// created.
        /// </summary>
        public double DesignHeatingLoad_MinimumReductionThreshold = MyUnit.CovertToAPI(700.0, DisplayUnitType.DUT_WATTS);
        public double DesignHeatingLoad_ReductionPerRoom = MyUnit.CovertToAPI(60.0, DisplayUnitType.DUT_WATTS);
        public double MinimalRadiatorWidthPercent = .750;
        public double MinimalRadiatorWidthPercent_Delta;
        public String Caption = "";
        public List<LinkedDocumentInformation> LinkedDocumentInformationData;
        public InsertedRadiatorDataPersistence InsertedRadiatorDataPersistenceData;

        Parameter powerCalculatedP;
        Parameter flowP;

        Element radiatorElement;

        Document _document;

        Schema _schema = null;
        public int RadiatorsCount;
        FamilyInstance radiatorInstance = null;

        /// <summary>
        /// Parameter values keyed by parameter name. A name missing here makes IsValueTheSame and
        /// GetValue throw KeyNotFoundException.
        /// </summary>
        Dictionary<String, Object> values;

        /// <summary>
        /// Per-name flag. It is true after SetValue, or while every value merged through
        /// SetValueFromList equals the first one, and false once any value differs.
        /// </summary>
        Dictionary<String, bool> isValueTheSame;

        /// <summary>
        /// Divisor in UpdatePowerCalculated, so that FSL is scaled by Length over 1000.
        /// </summary>
        double helpLength = 1000.0;

        /// <summary>
        /// Every other constructor chains here, so both dictionaries exist before any value is set.
        /// </summary>
        public RadiatorParameters()
        {
            values = new Dictionary<string, Object>();
            isValueTheSame = new Dictionary<string, bool>();
        }

        public RadiatorParameters(Document document)
            : this()
        {
            _document = document;
        }

        /// <summary>
        /// Initialize from exist instance (from revit database)
        /// </summary>
        /// <param name="element"></param>
        public RadiatorParameters(Element element) : this(element, false) { ;}
        /// <summary>
        /// Copies every instance parameter value by definition name. With initInstance, type
        /// parameters are copied afterwards, so a type value replaces an instance value of the same
        /// name. A failure on a single type parameter is ignored, while a failure on an instance
        /// parameter propagates.
        /// </summary>
        public RadiatorParameters(Element element, bool initInstance):this()
        {
            foreach (Parameter param in element.Parameters)
            {
                SetValue(param.Definition.Name, ElementInfoCS.GetParameterValue(param));
            }

            if (initInstance)
            {
                var type = ElementInfoCS.GetObjectTypeAsElement(element, null);
                foreach (Parameter param in type.Parameters)
                {
                    try
                    {
                        SetValue(param.Definition.Name, ElementInfoCS.GetParameterValue(param));
                    }
                    catch
                    {

                    }

                }


                // The element, its FamilyInstance cast (null for other element kinds) and its
                // document are kept only in this branch, so the other constructors leave
                // powerCalculatedP and flowP null.
                radiatorElement = element;

                radiatorInstance = element as FamilyInstance;

                _document = element.Document;

                RetrieveParameters();
            }
        }

        /// <summary>
        /// When the element is a FamilyInstance with a Symbol, the Symbol's Power Calculated and
        /// Flow parameters are used where the instance has none.
        /// </summary>
        private void RetrieveParameters()
        {
            if (radiatorElement != null)
            {
                powerCalculatedP = radiatorElement.get_Parameter(PowerCalculated_ParameterName);
                /// 2013-11-08 za vec iscrtane - postojece
                if (powerCalculatedP == null && radiatorInstance != null)
                    if (radiatorInstance != null)
                        if (radiatorInstance.Symbol != null)
                            powerCalculatedP = radiatorInstance.Symbol.get_Parameter(PowerCalculated_ParameterName);

                flowP = radiatorElement.get_Parameter(Flow_ParameterName);
                /// 2013-11-08 za vec iscrtane - postojece
                if (flowP == null && radiatorInstance != null)
                    if (radiatorInstance != null)
                        if (radiatorInstance.Symbol != null)
                            flowP = radiatorInstance.Symbol.get_Parameter(Flow_ParameterName);
            }
        }

        /// <summary>
        /// Throws for a name that was never set, so the getters below need their keys present; only
        /// GetPressureDropB checks first.
        /// </summary>
        public bool IsValueTheSame(String parameter)
        {
            return isValueTheSame[parameter];
        }

        public Object GetValue(String parameter)
        {
            return values[parameter];
        }


        /// <summary>
        /// Merges one radiator's value into a multi-selection. The first value for a name is stored
        /// with its flag true, and later values are never stored. Any later value that is unequal
        /// by Equals clears the flag until SetValue resets it. Example: 500, 500, 600 leaves 500
        /// stored and the flag false; a double and a string holding the same digits also count as
        /// unequal.
        /// </summary>
        public void SetValueFromList(String parameter, Object value)
        {
            if (!values.ContainsKey(parameter))
            {
                values.Add(parameter, value);
                isValueTheSame.Add(parameter, true);
            }

            if (!values[parameter].Equals(value))
            {
                isValueTheSame[parameter] = false;
            }
        }


        /// <summary>
        /// Overwrites the value and forces the flag back to true, discarding any earlier mismatch.
        /// </summary>
        public void SetValue(String parameter, Object value)
        {
            if (!values.ContainsKey(parameter))
            {
                values.Add(parameter, value);
                isValueTheSame.Add(parameter, true);
            }
            values[parameter] = value;
            isValueTheSame[parameter] = true;
        }

        /// <summary>
        /// Temperature-Values is a semicolon-separated string whose fields at index 0, 1 and 2 are
        /// read by GetTs, GetTr and GetTroom; for example "75;65;20" gives 75 here. double.Parse
        /// uses the current culture, and a missing field throws.
        /// </summary>
        public double GetTs()
        {
            if (IsValueTheSame("Temperature-Values"))
            {
                String[] parts = GetValue("Temperature-Values").ToString().Split(';');

                return double.Parse(parts[0]);
            }
            return 0;
        }

        public double GetTr()
        {
            if (IsValueTheSame("Temperature-Values"))
            {
                String[] parts = GetValue("Temperature-Values").ToString().Split(';');

                return double.Parse(parts[1]);
            }
            return 0;
        }

        public double GetTroom()
        {
            if (IsValueTheSame("Temperature-Values"))
            {
                String[] parts = GetValue("Temperature-Values").ToString().Split(';');

                return double.Parse(parts[2]);
            }
            return 0;
        }


        /// <summary>
        /// Needs no stored values; any split, index or parse failure is logged and yields 0.
        /// </summary>
        public static double GetTroom(String temperatureValues)
        {

            try
            {
                String[] parts1 = temperatureValues.Split(';');

                return double.Parse(parts1[2]);  

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetTroom(string temperatureValues)  ", ex);
            }

            return 0;
        }

        /// <summary>
        /// The value is cast directly to double, so a stored value of another type throws
        /// InvalidCastException instead of returning 0.
        /// </summary>
        public double GetFSL()
        {
            if (IsValueTheSame("FSL"))
            {
                return (double)GetValue("FSL");
            }

            return 0;
        }

        public double GetLength()
        {
            if (IsValueTheSame("Length"))
            {
                return (double)GetValue("Length");
            }

            return 0;
        }

        public double GetPowerCalculated()
        {
            if (IsValueTheSame("Power Calculated"))
            {
                return (double)GetValue("Power Calculated");
            }

            return 0;
        }

        /// <summary>
        /// Returns 0 when the name was never set, so UpdatePressureDrop still works for radiators
        /// without this parameter.
        /// </summary>
        public double GetPressureDropB()
        {
            if (values.ContainsKey("Pressure Drop B"))
            {
                if (IsValueTheSame("Pressure Drop B"))
                {
                    return (double)GetValue("Pressure Drop B");
                }
            }

            return 0;
        }

        public double GetFactorTC()
        {
            if (IsValueTheSame("Temperature-Values") &&
                IsValueTheSame("n"))
            {
                // Computes (Ts-Tr)/ln((Ts-Troom)/(Tr-Troom)), divides it by Factor FSL and raises
                // the result to n. With 75;65;20, ln(55/45) ≈ 0.2007 and 10/0.2007 ≈ 49.83; with
                // Factor FSL 50 and n 1.3 the result is about 0.9956. Factor FSL is read without a
                // flag check, so it must be present as a double.
                double factorTC = Math.Pow((GetTs() - GetTr()) / Math.Log((GetTs() - GetTroom()) / (GetTr() - GetTroom())) / (double)GetValue("Factor FSL"), (double)GetValue("n"));

                return factorTC;
            }

            return 0;
        }

        public double GetFactorTC(double zoneTemp)
        {
            if (IsValueTheSame("Temperature-Values") &&
                IsValueTheSame("n"))
            {
                // The zone temperature is converted from internal units to Celsius and used in
                // place of the room value from Temperature-Values.
                double zoneTempValue = MyUnit.CovertFromAPI(DisplayUnitType.DUT_CELSIUS, zoneTemp);

                double factorTC = Math.Pow((GetTs() - GetTr()) / Math.Log((GetTs() - zoneTempValue) / (GetTr() - zoneTempValue)) / (double)GetValue("Factor FSL"), (double)GetValue("n"));

                return factorTC;
            }

            return 0;
        }
        public double GetFlow(double powerFinal)
        {
            if (IsValueTheSame("Temperature-Values") &&
                IsValueTheSame("n"))
            {
                double flow = 0;

                double powerFinalValue = MyUnit.CovertFromAPI(DisplayUnitType.DUT_WATTS, powerFinal);
                // Converts powerFinal to watts and divides it by 1.163·(Ts-Tr), then by 3600. The
                // result is converted to internal units as litres per second. Example: 1163 W with
                // 75;65 gives 1163/11.63 = 100, and 100/3600 ≈ 0.0278.
                double m3h = powerFinalValue / (1.163 * (GetTs() - GetTr())) / 3600;

                flow = MyUnit.CovertToAPI(m3h, DisplayUnitType.DUT_LITERS_PER_SECOND);

                return flow;
            }

            return 0;
        }

        public void UpdateFactor()
        {
            if (IsValueTheSame("Temperature-Values") &&
                IsValueTheSame("n"))
            {
                double factorTC = Math.Pow((GetTs() - GetTr()) / Math.Log((GetTs() - GetTroom()) / (GetTr() - GetTroom())) / (double)GetValue("Factor FSL"), (double)GetValue("n"));

                // Stores the same value GetFactorTC returns, under Factor, where
                // UpdatePowerCalculated and Round read it.
                SetValue("Factor", factorTC);
            }
        }

        public void UpdatePowerCalculated()
        {
            if (IsValueTheSame("Factor") &&
                IsValueTheSame("Length") &&
                IsValueTheSame("FSL"))
            {
                double factorTC = (double)GetValue("Factor");
                double fsl = GetFSL();

                // FSL 1500 and Length 800 give 1200; multiplied by Factor 0.9956 the stored power
                // is about 1194.7.
                double powerCalculated = fsl * GetLength() / helpLength;
                SetValue("Power Calculated", powerCalculated * factorTC);
           }
        }

        public void UpdatePressureDropR()
        {
            if (IsValueTheSame("Flow") &&
                IsValueTheSame("Factor a") &&
                IsValueTheSame("Factor b") && 
                IsValueTheSame("kv") &&
                IsValueTheSame("K Coefficient") &&
                IsValueTheSame("Nominal Diameter")
                
                )
            {

                double pressureDropR;

                double k = (double)GetValue("K Coefficient");
                double kv = (double)GetValue("kv");
                double flow = (double)GetValue("Flow");
                double nominalDiameter = (double)GetValue("Nominal Diameter");

            // When kv is effectively zero and K Coefficient is not, the formula uses
            // (Flow/1000)²·K/2·0.98. It divides that by the squared bore area 3.14·(d·0.001)²/4
            // and multiplies by 1000/9.8. Otherwise it uses 10^(a·log10(Flow·3600)+b); for
            // example, a 2, b 1 and Flow 0.001 give 3.6²·10 = 129.6.
            if (Math.Abs(kv) < .00001 && Math.Abs(k) > .00001)
            {
                pressureDropR = Math.Pow(flow / 1000, 2) * k / 2 * 0.98 / Math.Pow((3.14 * Math.Pow(nominalDiameter * .001, 2)) / 4.0, 2) * 1000 / 9.8;
            }
            else
            {
                double m3h = (double)GetValue("Flow") * 3600;
                pressureDropR = Math.Pow(10, (double)GetValue("Factor a") * Math.Log10(m3h) + (double)GetValue("Factor b"));
            }

            SetValue("Pressure Drop R", pressureDropR);
            }
        }

        public void UpdatePressureDropV()
        {
            if (IsValueTheSame("Flow") &&
                IsValueTheSame("kv"))
            {
                double kv = (double)GetValue("kv");

                double pressureDropV;

                // Flow 0.0278 and kv 1 give ((0.0278·3600)/1000)²·100000 ≈ 1000. A kv near zero
                // stores 0 instead of dividing.
                if (Math.Abs(kv) > .00001)
                {
                    pressureDropV = Math.Pow(((double)GetValue("Flow") * 3600 / kv) / 1000, 2) * 100000;
                    SetValue("Pressure Drop V", pressureDropV);
                }
                else
                {
                    SetValue("Pressure Drop V", 0.0);
                }
            }
        }

        public void UpdatePressureDrop()
        {
            if (IsValueTheSame("Pressure Drop R") &&
                IsValueTheSame("Pressure Drop V"))
            {
                // Pressure Drop B counts as 0 when it is absent or differs across radiators.
                double pressureDrop = GetPressureDropB() + (double)GetValue("Pressure Drop R") + (double)GetValue("Pressure Drop V");
                SetValue("Pressure Drop", pressureDrop);
            }
        }

        /// <summary>
        /// Rounds each result whose flag is set: Factor to 6 decimals, Flow to 3, and power and
        /// pressure drops to 2. Every name checked here must already be in values, or
        /// IsValueTheSame throws.
        /// </summary>
        public void Round()
        {
            if (IsValueTheSame("Factor"))
            {
                SetValue("Factor", Math.Round((double)GetValue("Factor"), 6));
            }
            if (IsValueTheSame("Power Calculated"))
            {
                SetValue("Power Calculated", Math.Round(GetPowerCalculated(), 2));
            }
            if (IsValueTheSame("Flow"))
            {
                SetValue("Flow", Math.Round((double)GetValue("Flow"), 3));
            }
            if (IsValueTheSame("Pressure Drop R"))
            {
                SetValue("Pressure Drop R", Math.Round((double)GetValue("Pressure Drop R"), 2));
            }
            if (IsValueTheSame("Pressure Drop V"))
            {
                SetValue("Pressure Drop V", Math.Round((double)GetValue("Pressure Drop V"), 2));
            }
            if (IsValueTheSame("Pressure Drop"))
            {
                SetValue("Pressure Drop", Math.Round((double)GetValue("Pressure Drop"), 2));
            }
        }

        /// <summary>
        /// Order matters: Factor must exist before power is computed, the pressure-drop steps after
        /// UpdateFlow read Flow, the total reads R and V, and rounding comes last so that unrounded
        /// values feed the calculations.
        /// </summary>
        public void Recalculate()
        {
            UpdateFactor();
            UpdatePowerCalculated();
            UpdateFlow();
            UpdatePressureDropR();
            UpdatePressureDropV();
            UpdatePressureDrop();
            Round();
        }
    }
}
