/*
 * Holds a radiator's parameter values in a dictionary keyed by parameter name, with a second
 * dictionary flagging whether each value is shared by every radiator merged in, and derives
 * heating and pressure quantities from those values. The element constructors copy parameter
 * values, and with initInstance they also copy the type's values and resolve the Power Calculated
 * and Flow parameters. SetValueFromList merges several radiators and clears the flag on any
 * mismatch, while SetValue overwrites and sets the flag again. Recalculate runs factor, power,
 * flow, pressure drops, total and rounding in order, and each step is skipped unless its inputs
 * are flagged the same.
 */
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.CustomExtensions;
using Tallenex.Revit.LorroZo.Utilities;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;

using System;
using System.Collections.Generic;

using static Tallenex.Revit.LorroZo.Common.ElementInfoCS;
using static Tallenex.Revit.LorroZo.Common.OverallResult;
using static Tallenex.Revit.LorroZo.Utilities.DebugUtilities;
using static Tallenex.Revit.UnitUtilitiesLD.MyUnit;
using static System.Text.RegularExpressions.Regex;

namespace Tallenex.Revit.LorroZo.Calculate.Heating
{
    public partial class RadiatorParameters
    {
        /// <summary>
        /// Set only by the constructor called with initInstance true; otherwise it stays null and
        /// RetrieveParameters does nothing.
        /// </summary>
        Element radiatorElement;
        private Document _document;

        #region Common parameters

        public double MinimalRadiatorWidthPercent = 0.75;
        public double MinimalRadiatorWidthPercent_Delta = 0;

        public string Caption = "";

        public List<LinkedDocumentInformation> LinkedDocumentInformationData;
        public InsertedRadiatorDataPersistence InsertedRadiatorDataPersistenceData;

        public int RadiatorsCount = 0;

        private Schema _schema;

        #endregion

        #region Parameters specific for modification before calculating the radiator selection

        public string Power_ParameterName = "Power";

        /// <summary>
        /// Both thresholds are given in watts and converted with CovertToAPI, so they are held in
        /// the same units as values read from Revit parameters.
        /// </summary>
        public double DesignHeatingLoad_MinimumReductionThreshold = CovertToAPI(700, DisplayUnitType.DUT_WATTS);
        public double DesignHeatingLoad_ReductionPerRoom = CovertToAPI(60, DisplayUnitType.DUT_WATTS);

        #endregion

        #region Parameters specific for modifying using the Show radiator data form or by calculating the radiator selection

        public bool JustPower = false;
        public bool UpdateJustPower = false;

        private Parameter powerCalculatedP;
        private Parameter flowP;

        #endregion

        #region Parameters that are linked to a family instance but which cannot be included in the element or symbol without special treatment

        #region ExtensibleStorage

        private FamilyInstance radiatorInstance;

        #endregion

        #endregion

        /// <summary>
        /// Both dictionaries gain keys only in SetValue and SetValueFromList, which add to both
        /// together, so they always hold the same set of names.
        /// </summary>
        Dictionary<string, object> values;
        Dictionary<string, bool> isValueTheSame;

        public RadiatorParameters()
        {
            values = new Dictionary<string, object>();
            isValueTheSame = new Dictionary<string, bool>();
        }
        public RadiatorParameters(Document document) : this()
        {
            _document = document;
        }

        public RadiatorParameters(Element element) : this(element, false) { }
        /// <summary>
        /// With initInstance false only instance values are copied, and the element, instance and
        /// document fields stay unset. With true, type values come second and SetValue overwrites,
        /// so a type parameter replaces an instance value with the same name.
        /// </summary>
        public RadiatorParameters(Element element, bool initInstance) : this()
        {
            //radiator
            foreach (Parameter p in element.Parameters)
            {
                SetValue(p.Definition.Name, GetParameterValue(p));
            }
            //radiator type
            if (initInstance)
            {
                Element radiatorType = element.GetObjectTypeAsElement();
                foreach (Parameter p in radiatorType.Parameters)
                {
                    // Any exception while reading one type parameter is swallowed, so the
                    // remaining type parameters are still copied.
                    try
                    {
                        SetValue(p.Definition.Name, GetParameterValue(p));
                    }
                    catch { }
                }
                radiatorElement = element;
                // The as-cast gives null for an element that is not a family instance, and
                // RetrieveParameters then looks only at the element itself.
                radiatorInstance = element as FamilyInstance;

                _document = element.Document;

                RetrieveParameters();
            }
        }

        /// <summary>
        /// Fills powerCalculatedP and flowP; when neither the instance nor its symbol has the
        /// parameter, the field is left null.
        /// </summary>
        private void RetrieveParameters()
        {
            if (radiatorElement != null)
            {
                // The symbol's parameter is used only when the instance has none, so the
                // instance-level parameter takes precedence.
                powerCalculatedP = radiatorElement.get_Parameter(PowerCalculated_ParameterName);
                if (powerCalculatedP == null && radiatorInstance != null && radiatorInstance.Symbol != null)
                {
                    powerCalculatedP = radiatorInstance.Symbol.get_Parameter(PowerCalculated_ParameterName);
                }

                flowP = radiatorElement.get_Parameter(Flow_ParameterName);
                if (flowP == null && radiatorInstance != null && radiatorInstance.Symbol != null)
                {
                    flowP = radiatorInstance.Symbol.get_Parameter(Flow_ParameterName);
                }
            }
        }
        /// <summary>
        /// Indexes the dictionary directly, so an unknown name throws KeyNotFoundException rather
        /// than returning false; of the getters below, only GetPressureDropB checks ContainsKey
        /// first.
        /// </summary>
        public bool IsValueTheSame(string parameter)
        {
            return isValueTheSame[parameter];
        }
        public object GetValue(string parameter)
        {
            return values[parameter];
        }
        /// <summary>
        /// The first value for a name is stored and flagged the same; later values are compared
        /// with Equals against that stored value and never replace it. For example, 600.0, 600.0,
        /// 800.0 leaves 600.0 flagged false. Boxed values of different types, such as int 600 and
        /// double 600.0, are not Equal.
        /// </summary>
        public void SetValueFromList(string parameter, object value)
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
        /// Unlike SetValueFromList, this replaces the value and sets the flag back to true, so a
        /// computed result clears an earlier mismatch.
        /// </summary>
        public void SetValue(string parameter, object value)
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
        /// "Temperature-Values" is a semicolon-separated string whose parts 0, 1 and 2 are read by
        /// GetTs, GetTr and GetTroom. For "70;55;20" this returns 70. double.Parse uses the current
        /// culture, and 0 is returned when the radiators disagree.
        /// </summary>
        public double GetTs()
        {
            if (IsValueTheSame("Temperature-Values"))
            {
                string[] splittedList = GetValue("Temperature-Values").ToString().Split(';');
                return double.Parse(splittedList[0]);
            }
            return 0;
        }
        public double GetTr()
        {
            if (IsValueTheSame("Temperature-Values"))
            {
                string[] splittedList = GetValue("Temperature-Values").ToString().Split(';');
                return double.Parse(splittedList[1]);
            }
            return 0;
        }
        public double GetTroom()
        {
            if (IsValueTheSame("Temperature-Values"))
            {
                string[] splittedList = GetValue("Temperature-Values").ToString().Split(';');
                return double.Parse(splittedList[2]);
            }
            return 0;
        }
        /// <summary>
        /// Static form for a raw string: a parse error or fewer than three parts is logged through
        /// WriteLine and gives 0.
        /// </summary>
        public static double GetTroom(string temperatureValues)
        {
            try
            {
                string[] splittedList = temperatureValues.Split(';');
                return double.Parse(splittedList[2]);
            }
            catch (Exception ex)
            {
                WriteLine(" GetTroom(string temperatureValues)  ", ex);
            }
            return 0;
        }
        public double GetFSL()
        {
            if (IsValueTheSame("FSL"))
            {
                // The cast unboxes, so the stored object must be a double or an
                // InvalidCastException is thrown.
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
        public double GetPressureDropB()
        {
            if (values.ContainsKey("Pressure Drop B") && IsValueTheSame("Pressure Drop B"))
            {
                return (double)GetValue("Pressure Drop B");
            }
            return 0;
        }
        public double GetFactorTC()
        {
            if (IsValueTheSame("Temperature-Values") && IsValueTheSame("n"))
            {
                // Computes ((Ts − Tr) / ln((Ts − Troom) / (Tr − Troom)) / Factor FSL) ^ n. For
                // 70;55;20, Factor FSL 50 and n 1.3: 15 / ln(50/35) ≈ 42.05, divided by 50 gives
                // 0.841, and 0.841^1.3 ≈ 0.798.
                double factorTC = Math.Pow((GetTs() - GetTr()) / Math.Log((GetTs() - GetTroom()) / (GetTr() - GetTroom())) / (double)GetValue("Factor FSL"), (double)GetValue("n"));
                return factorTC;
            }
            return 0;
        }
        public double GetFactorTC(double zoneTemp)
        {
            if (IsValueTheSame("Temperature-Values") && IsValueTheSame("n"))
            {
                // zoneTemp arrives in API units and is converted to Celsius, so it can replace
                // Troom in the same formula.
                double temp = CovertFromAPI(DisplayUnitType.DUT_CELSIUS, zoneTemp);
                double factorTC = Math.Pow((GetTs() - GetTr()) / Math.Log((GetTs() - temp) / (GetTr() - temp)) / (double)GetValue("Factor FSL"), (double)GetValue("n"));
                return factorTC;
            }
            return 0;
        }
        public double GetFlow(double powerFinal)
        {
            if (IsValueTheSame("Temperature-Values") && IsValueTheSame("n"))
            {
                double flow = 0.0;
                double valueInPA_IN = CovertFromAPI(DisplayUnitType.DUT_WATTS, powerFinal);

                // Mass flow in kg/s is watts / (1.163 × (Ts − Tr)) / 3600. For 1000 W and 70;55
                // this gives 1000 / 17.445 ≈ 57.32, and / 3600 ≈ 0.0159 kg/s, which is then
                // converted back to API units.
                double result_kgs = valueInPA_IN / (1.163 * (GetTs() - GetTr())) / 3600;
                flow = CovertToAPI(result_kgs, DisplayUnitType.DUT_KILOGRAMS_PER_SECOND);

                return flow;

            }
            return 0;
        }
        public void UpdateFactor()
        {
            if (IsValueTheSame("Temperature-Values") && IsValueTheSame("n"))
            {
                double factor = Math.Pow((GetTs() - GetTr()) / Math.Log((GetTs() - GetTroom()) / (GetTr() - GetTroom())) / (double)GetValue("Factor FSL"), (double)GetValue("n"));
                // Stored through SetValue, so Factor is flagged the same and UpdatePowerCalculated
                // can use it.
                SetValue("Factor", factor);
            }
        }

        /// <summary>
        /// Divisor for FSL × Length: FSL 1500 and Length 800 give 1200, and with Factor 0.798 Power
        /// Calculated is about 957.6.
        /// </summary>
        private double helpLength = 1000;
        public void UpdatePowerCalculated()
        {
            if (IsValueTheSame("Factor") && IsValueTheSame("Length") && IsValueTheSame("FSL"))
            {
                double factor = (double)GetValue("Factor");
                double powerShouldBe = GetFSL() * GetLength() / helpLength;
                SetValue("Power Calculated", powerShouldBe * factor);
            }
        }
        public void UpdatePressureDropR()
        {
            // All six flags are required even though each branch reads only some of these values.
            if (IsValueTheSame("Flow") && IsValueTheSame("Factor a") && IsValueTheSame("Factor b") && IsValueTheSame("kv") && IsValueTheSame("K Coefficient") && IsValueTheSame("Nominal Diameter"))
            {
                double pressureDrop_R;
                double kCor = (double)GetValue("K Coefficient");
                double kvTable = (double)GetValue("kv");
                double waterflowMeter = (double)GetValue("Flow");
                double nominalDiameter = (double)GetValue("Nominal Diameter");

                // When kv is effectively zero and K Coefficient is not, the K-coefficient formula
                // is used. In every other case, including both being zero, the result is
                // 10^(a·log10(Flow·3600) + b).
                if (Math.Abs(kvTable) < 0.00001 && (Math.Abs(kCor)) > 0.00001)
                {
                    pressureDrop_R = Math.Pow(waterflowMeter / 1000, 2) * kCor / 2 * 0.98 / Math.Pow((3.14 * Math.Pow(nominalDiameter * 0.001, 2) / 4), 2) * 1000 / 9.8;
                }
                else
                {
                    double waterflowHour = (double)GetValue("Flow") * 3600;
                    // A Flow of 0 gives log10(0) = negative infinity, so with a positive Factor a
                    // the result is 0.
                    pressureDrop_R = Math.Pow(10, (double)GetValue("Factor a") * Math.Log10(waterflowHour) + (double)GetValue("Factor b"));
                }

                SetValue("Pressure Drop R", pressureDrop_R);
            }
        }
        public void UpdatePressureDropV()
        {
            if (IsValueTheSame("Flow") && IsValueTheSame("kv"))
            {
                double kv = (double)GetValue("kv");
                if (Math.Abs(kv) > 0.00001)
                {
                    // Flow 0.02 gives 72 per hour; with kv 1.0, (72 / 1 / 1000)² × 100000 = 518.4.
                    // When kv is effectively zero, 0 is stored instead of dividing.
                    double pressureDrop_V = Math.Pow(((double)GetValue("Flow") * 3600) / (kv) / 1000, 2) * 100000;

                    SetValue("Pressure Drop V", pressureDrop_V);
                }
                else SetValue("Pressure Drop V", 0d);
            }

        }

        public void UpdatePressureDrop()
        {
            if (IsValueTheSame("Pressure Drop R") && IsValueTheSame("Pressure Drop V"))
            {
                // GetPressureDropB gives 0 when "Pressure Drop B" is missing or differs, so the
                // total is then just R + V.
                double pressureDrop = (GetPressureDropB() + (double)GetValue("Pressure Drop R") + (double)GetValue("Pressure Drop V"));
                SetValue("Pressure Drop", pressureDrop);
            }
        }

        /// <summary>
        /// Runs after all calculations, so intermediate steps use unrounded values. Math.Round
        /// defaults to rounding midpoints to even, and the precisions are Factor 6, Flow 3 and the
        /// rest 2 decimals.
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
        /// The order follows data dependencies: Power Calculated needs Factor, the pressure drops
        /// need Flow, and the total needs R and V. A name that was never set makes IsValueTheSame
        /// throw and stops the chain.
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
