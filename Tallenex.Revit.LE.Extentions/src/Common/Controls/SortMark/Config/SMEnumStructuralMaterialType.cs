/*
 * Supplies the short marks and display names for structural material types, keyed by the integer
 * values of the nested Values enum. The constructor fills both dictionaries, and the base class
 * SMEnum reads them through the overridden Marks and Names properties. Marks can be replaced as a
 * whole through its setter, while Names can only be read.
 */
using System;
using System.Data;
using System.Text;

using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.HellperClasses;
using Tallenex.Revit.LE.Extentions.Common.FormSettings;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config
{
    [Serializable()]
    public class SMEnumStructuralMaterialType : SMEnum
    {
        /// <summary>
        /// The integer values are the dictionary keys used in the constructor, so renumbering a
        /// member would detach it from its mark and name.
        /// </summary>
        public enum Values
        {
            Undefined = 0,
            Steel = 1,
            Concrete = 2,
            Wood = 3,
            Other = 4,
            PrecastConcrete = 5
        }

        public SMEnumStructuralMaterialType()
        {
            _marks = new SerializableDictionary<int, string>();
			// Undefined gets a fixed, non-localized mark "NA" and no entry in _names, so only the
			// five real materials have display names.
			_marks[0] = "NA";
			// Each GetString call passes a default text, here "S", which is used by the
			// localization lookup as the fallback value.
			_marks[1] = Tallenex.Mui.Localization.GetString("SortMark_SMEnumStructuralMaterialType_Mark_Steel", "S");
			_marks[2] = Tallenex.Mui.Localization.GetString("SortMark_SMEnumStructuralMaterialType_Mark_Concrete", "C");
			_marks[3] = Tallenex.Mui.Localization.GetString("SortMark_SMEnumStructuralMaterialType_Mark_Wood", "W");
			_marks[5] = Tallenex.Mui.Localization.GetString("SortMark_SMEnumStructuralMaterialType_Mark_PrecastConcrete", "PC");
			_marks[4] = Tallenex.Mui.Localization.GetString("SortMark_SMEnumStructuralMaterialType_Mark_Other", "O");

			_names = new SerializableDictionary<int, string>();
			_names[1] = Tallenex.Mui.Localization.GetString("SortMark_SMEnumStructuralMaterialType_Name_Steel", "Steel");
			_names[2] = Tallenex.Mui.Localization.GetString("SortMark_SMEnumStructuralMaterialType_Name_Concrete", "Concrete");
			_names[3] = Tallenex.Mui.Localization.GetString("SortMark_SMEnumStructuralMaterialType_Name_Wood", "Wood");
			_names[5] = Tallenex.Mui.Localization.GetString("SortMark_SMEnumStructuralMaterialType_Name_PrecastConcrete", "Precast Concrete");
			_names[4] = Tallenex.Mui.Localization.GetString("SortMark_SMEnumStructuralMaterialType_Name_Other", "Other");
		}
		
		private SerializableDictionary<int, string> _marks;
		/// <summary>
		/// The setter replaces the whole dictionary, so marks built in the constructor are lost if
		/// an assignment supplies a dictionary without some keys.
		/// </summary>
		public override SerializableDictionary<int, string> Marks
		{
			get
			{
				return _marks;
			}
			set
			{
				_marks = value;
			}
		}

		private SerializableDictionary<int, string> _names;
		/// <summary>
		/// Has no setter, so the names built in the constructor are the only ones this type
		/// exposes.
		/// </summary>
		public override SerializableDictionary<int, string> Names
		{
			get
			{
				return _names;
			}
		}

    }
}
