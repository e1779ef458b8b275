using System.Collections.Generic;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.MELVOTOR.Revit.UnitUtilities;

namespace Tallenex.Revit.LE.Extentions.Calculate.Heating
{
    public partial class RadiatorParameters
    {
        public static string DTC_ParameterName = "DTC";
        public static string Width_ParameterName = "Width";

        /// <summary>
        /// The documents the radiators' rooms may be in: the project and its linked models.
        /// </summary>
        public List<Document> AllDocuments
        {
            get { return DocumentManager.GetAllDocuments(_document); }
        }

        /// <summary>
        /// The width a radiator type's name gives as its last number (in millimetres, as in
        /// "22 600x1000"), in internal units; 0 when the name has no number.
        /// </summary>
        public static double GetRadiatorWidthFromTypeName(string typeName)
        {
            MatchCollection numbers = Regex.Matches(typeName ?? "", @"\d+");
            return numbers.Count == 0 ? 0 : MyUnit.CovertToAPI(double.Parse(numbers[numbers.Count - 1].Value), DisplayUnitType.DUT_MILLIMETERS);
        }

        /// <summary>
        /// A radiator type with its width (as its name or Width parameter shows it), its width in
        /// internal units and its DTC value.
        /// </summary>
        public class RadiatorSymbolInfo
        {
            public FamilySymbol symbol;
            public double width;
            public double electronicWidth;
            public double dtc;

            public RadiatorSymbolInfo()
            {
            }

            public RadiatorSymbolInfo(FamilySymbol symbol, double width, double dtc)
            {
                this.symbol = symbol;
                this.width = width;
                this.dtc = dtc;
                electronicWidth = symbol.ReadDoubleParameter(Width_ParameterName, MyUnit.CovertToAPI(width, DisplayUnitType.DUT_MILLIMETERS));
            }
        }
    }
}
