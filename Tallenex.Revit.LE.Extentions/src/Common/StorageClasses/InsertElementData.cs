/*
 * Carries what is needed to insert an element (location points, shape, category and up to two
 * sizes) and turns those sizes into text for a given built-in parameter. GetValue converts each
 * non-zero size into the document's length display units, so a document must be passed whenever a
 * size is set.
 */
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.StorageClasses
{
    public class InsertElementData
    {
        //--- данные для вставки
        public PointsPair LocationPoints = null;
        public Shape Shape = Shape.Undefined;
        public BuiltInCategory Category;
        public double Dimention0 = 0.0;
        public double Dimention1 = 0.0;

        /// <summary>
        /// Returns an empty string for the roof area parameters, for any parameter not listed, when
        /// both sizes are zero, or when any step throws, for example on a null doc.
        /// </summary>
        public string GetValue(BuiltInParameter bip, Document doc = null)
        {
            string Value = "";
            try
            {
                switch (bip)
                {
                    case BuiltInParameter.RBS_ROOF_BUILDING_AREA:
                    case BuiltInParameter.RBS_ROOF_AREA:

                        break;

                    case BuiltInParameter.RBS_CURVE_DIAMETER_PARAM:
                    case BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM:
                    case BuiltInParameter.RECTANGULAR_DUCT_WIDTH:

                    // A non-zero Dimention1 gives a two-part size with Dimention0 first:
                    // Dimention0 = 0.5 and Dimention1 = 0.25 give "(0.5 converted) x (0.25
                    // converted)".
                    if (Dimention1 != 0.0)
                    {
                        UnitType unitType = UnitType.UT_Length;
                        DisplayUnitType displayUnits = doc.ProjectUnit.get_FormatOptions(unitType).Units;
                        double newSize = Tallenex.MELVOTOR.Revit.UnitUtilities.MyUnit.ConvertFromApiWithRounding(Dimention1, displayUnits,
                            unitType, doc);
                        double newSize1 = Tallenex.MELVOTOR.Revit.UnitUtilities.MyUnit.ConvertFromApiWithRounding(Dimention0, displayUnits,
                            unitType, doc);
                        Value = newSize1 + " x " + newSize;
                    }
                    else if (Dimention0 != 0.0)
                    {
                        UnitType unitType = UnitType.UT_Length;
                        DisplayUnitType displayUnits = doc.ProjectUnit.get_FormatOptions(unitType).Units;
                        double newSize = Tallenex.MELVOTOR.Revit.UnitUtilities.MyUnit.ConvertFromApiWithRounding(Dimention0, displayUnits,
                            unitType, doc);
                        Value = newSize.ToString();
                    }
                    break;
                }
            }
            catch { }
            return Value;
        }

    }
}
