/*
 * Computes two layer sums for a host type's compound structure, one walking from the last layer
 * and one from the first. A readable trace of the arithmetic is appended to the type's Type
 * Comments. CalculateType picks a search depth from the total width in metres and passes it to
 * GetInternalKValue and GetExternalKValue. Each of those adds Csph × scaled density × thickness
 * per layer until it reaches insulation or the depth. debugDouble formats the numbers in the
 * trace.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;
using System.Windows.Forms;
using Tallenex.MELVOTOR.Revit.UnitUtilities;

namespace Tallenex.Revit.LE.Extentions.Calculate.KValue
{
    public class Calculator
    {
        /// <summary>
        /// Returns false only when the type is not HostObjAttributes or has no compound structure.
        /// It returns true even when a missing material stopped a sum early, leaving a partial
        /// value in the out. Wider structures search a fixed depth from each face; narrower ones
        /// search half their width, so the two walks meet instead of overlapping.
        /// </summary>
        public static bool CalculateType(ElementType elementType ,out double Cexternal, out double Cinternal, Document document) 
        {
            Cinternal = 0;
            Cexternal = 0;
            string debug = "";
            if (!(elementType is HostObjAttributes)) return false;
            HostObjAttributes oHostType = elementType as HostObjAttributes; if (oHostType == null)return false;

            CompoundStructure oStructure = oHostType.GetCompoundStructure(); if (oStructure == null) return false;

            /////////////////////////////////////
            double width = oStructure.GetWidth();
            // Converted the same way as the layer widths, so all thickness comparisons use metres.
            width = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, width);
            double width0_1 = Constants.element_max_width_to_search;
            

            if (width > Constants.element_width_for_both_side_counting)
            {
                GetInternalKValue(oStructure, width0_1, document,ref debug, out Cinternal);
                debug = debug + " = " + Cinternal.ToString();
                GetExternalKValue(oStructure, width0_1, document, ref debug, out Cexternal);
                debug = debug + " = " + Cexternal.ToString();
            }
            else
            {
                double searchDepth = width / 2;
                GetInternalKValue(oStructure, searchDepth, document,ref debug, out Cinternal);
                debug = debug + " = " + Cinternal.ToString();
                GetExternalKValue(oStructure, searchDepth, document, ref debug, out Cexternal);
                debug = debug + " = " + Cexternal.ToString();
            }
            //////////////////////////////////////
            Parameter param = elementType.get_Parameter("Type Comments");
            if (param != null)
            {
                try
                {
                    string content = param.AsString();
                    param.Set(content + debug);
                }
                catch (Exception) { }
            }
            return true;

        }

        /// <summary>
        /// Walks the layers from last to first, adding whole layers while the running thickness
        /// dim_x stays within searchDepth. The layer that crosses the depth counts only up to it,
        /// and the walk then stops. Example with searchDepth 0.1: layers 0.05 and 0.08 m add the
        /// first in full, then 0.1 − 0.05 = 0.05 of the second. A missing material, Csph or density
        /// returns false, with C holding the sum so far.
        /// </summary>
        private static bool GetInternalKValue(CompoundStructure oStructure, double searchDepth, Document document, ref string debug, out double C)
        {
            debug = debug + "\n Search Depth = " + debugDouble(searchDepth) + " ki = ( ";

            double dim_x = 0;//xp
            C = 0;
            if (oStructure == null)
            {
                debug = debug + " [no compound structure - exit]; "; return false; 
            }

            IList<CompoundStructureLayer> layers = oStructure.GetLayers();
            for (int i = layers.Count - 1; i >= 0; i--)
            {
                CompoundStructureLayer oLayer_btm = layers[i];

                if (oLayer_btm.MaterialId == null) { debug = debug + " [no material - exit]; "; return false; }
                if (oLayer_btm.Function == MaterialFunctionAssignment.Insulation) { debug = debug + " )"; break; }
                double width = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, oLayer_btm.Width);
                double dim_l = 0;
                double dim_r = 0;

                Material material = ElementInfoCS.GetElement(document, oLayer_btm.MaterialId) as Material;
                if (material == null) { debug = debug + " [no such material - exit]; "; return false; }
                Parameter parCsph = material.get_Parameter("Csph");
                if (parCsph == null) { debug = debug + " [no Csph - exit]; "; return false; }
                Parameter parDensity = material.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_MATERIAL_DENSITY);
                if (parDensity == null) { debug = debug + " [no density - exit]; "; return false; }
                // A density or Csph without a stored double value stays 0. That layer still uses
                // up depth but adds nothing to C.
                if (parDensity != null && parDensity.StorageType == StorageType.Double && parDensity.HasValue)
                {
                    dim_l = parDensity.AsDouble();
                    dim_l = MyUnit.CovertFromAPI(DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER, dim_l);
                    dim_l = dim_l / 0.01;
                }
                if (parCsph != null && parCsph.StorageType == StorageType.Double && parCsph.HasValue)
                {
                    dim_r = parCsph.AsDouble();
                }
                if (width + dim_x <= searchDepth)
                {
                    dim_x = dim_x + width;
                    C = C + dim_r * dim_l * width;
                    debug = debug + "(" + debugDouble(dim_r) + " * " + debugDouble(dim_l) + "*" + debugDouble(width) + ") + ";
                }else
                {
                    double wdh = searchDepth - dim_x;
                    C = C + dim_r * dim_l * wdh;
                    debug = debug + "(" + debugDouble(dim_r) + " * " + debugDouble(dim_l) + "*" + debugDouble(wdh) + ") )";

                    break;
                }
            }
            return true;

        }
        /// <summary>
        /// Same rules as GetInternalKValue, but walking from the first layer onward.
        /// </summary>
        private static bool GetExternalKValue(CompoundStructure oStructure, double searchDepth, Document document, ref string debug, out double C)
        {
            debug = debug + "\n Search Depth = " + debugDouble(searchDepth) + " ke = ( ";

            double dim_x = 0;//xp
            C = 0;
            if (oStructure == null)
            {
                debug = debug + " [no compound structure - exit]; "; return false;
            }
            IList<CompoundStructureLayer> layers = oStructure.GetLayers();
            for (int i = 0; i < layers.Count; ++i)
            {

                CompoundStructureLayer oLayer_btm = layers[i];

                if (oLayer_btm.MaterialId == null) { debug = debug + " [no material - exit]; "; return false; }
                if (oLayer_btm.Function == MaterialFunctionAssignment.Insulation) { debug = debug + " )"; break; }
                double width = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, oLayer_btm.Width);
                double dim_l = 0;
                double dim_r = 0;

                Material material = ElementInfoCS.GetElement(document, oLayer_btm.MaterialId) as Material;
                if (material == null) { debug = debug + " [no such material - exit]; "; return false; }
                Parameter parCsph = material.get_Parameter("Csph");
                if (parCsph == null) { debug = debug + " [no Csph - exit]; "; return false; }
                Parameter parDensity = material.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_MATERIAL_DENSITY);
                if (parDensity == null) { debug = debug + " [no density - exit]; "; return false; }
                if (parDensity != null && parDensity.StorageType == StorageType.Double && parDensity.HasValue)
                {
                    dim_l = parDensity.AsDouble();
                    dim_l = MyUnit.CovertFromAPI(DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER, dim_l);
                    dim_l = dim_l / 0.01;
                }
                if (parCsph != null && parCsph.StorageType == StorageType.Double && parCsph.HasValue)
                {
                    dim_r = parCsph.AsDouble();
                }
                if (width + dim_x <= searchDepth)
                {
                    dim_x = dim_x + width;
                    C = C + dim_r * dim_l * width;
                    debug = debug + "(" + debugDouble(dim_r) + " * " + debugDouble(dim_l) + "*" + debugDouble(width) + ") + ";
                }
                else
                {
                    double wdh = searchDepth - dim_x;
                    C = C + dim_r * dim_l * wdh;
                    debug = debug + "(" + debugDouble(dim_r) + " * " + debugDouble(dim_l) + "*" + debugDouble(wdh) + ") )";

                    break;
                }

            }
            return true;

        }
        /// <summary>
        /// Rounds to 10 decimal places and prints through decimal, so small values show without
        /// exponent notation. NaN, infinity or values outside decimal's range make the cast throw
        /// OverflowException.
        /// </summary>
        public static string debugDouble(double dbl)
        {
            decimal rounded = (decimal)Math.Round(dbl, 10);
            return rounded.ToString();
        }
    }
}
