/*
 * Maps each structural-usage value, by its integer, to a short mark and to a display name, both
 * taken from localization lookups with English defaults passed alongside. The constructor fills
 * both dictionaries. Marks can be replaced through its setter, while Names stays as the
 * constructor built it. Undefined has a fixed mark and no name.
 */
using Tallenex.Mui;
using Tallenex.Revit.LorroZo.Common.Controls.SortMark.HellperClasses;

namespace Tallenex.Revit.LorroZo.Common.Controls.SortMark.Config
{
    [System.Serializable]
    public class SMEnumStructuralUsage : SMEnum
    {
        #region Enums

        /// <summary>
        /// Undefined is 0 and the rest count up from 1 in declaration order. For example, Column is
        /// 2, so its mark is stored under key 2. Reordering or inserting members shifts every later
        /// key in both dictionaries.
        /// </summary>
        public enum Values
        {
            Undefined = 0,
            Wall,
            Column,
            Girder,
            Joist,
            Purlin,
            Other,
            Brace,
            HorizontalBracing,
            KickerBracing,
            Automatic,
            TrussChord,
            TrussWeb
        }

        #endregion

        #region Constructors

        public SMEnumStructuralUsage()
        {
            //Marks
            _marks = new SerializableDictionary<int, string>();
            // Undefined gets a literal mark that does not go through localization. It also gets no
            // entry in _names, so key 0 exists only in _marks.
            _marks[(int) Values.Undefined] = "NA";
            _marks[(int) Values.Wall] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Wall", "W");
            _marks[(int) Values.Column] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Column", "C");
            _marks[(int) Values.Girder] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Girder", "G");
            _marks[(int) Values.Joist] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Joist", "J");
            _marks[(int) Values.Purlin] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Purlin", "P");
            _marks[(int) Values.Other] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Other", "O");
            _marks[(int) Values.Brace] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Brace", "B");
            _marks[(int) Values.HorizontalBracing] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_HorizontalBracing", "HB");
            _marks[(int) Values.KickerBracing] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_KickerBracing", "KB");
            _marks[(int) Values.Automatic] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Automatic", "A");
            _marks[(int) Values.TrussChord] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_TrussChord", "TC");
            _marks[(int) Values.TrussWeb] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_TrussWeb", "TW");
            _marks[(int) Values.Other] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Other", "O");

            //Names
            _names = new SerializableDictionary<int, string>();
            // Names cover the same keys as marks except Undefined.
            _names[(int) Values.Wall] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Wall", "Wall");
            _names[(int) Values.Column] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Column", "Column");
            _names[(int) Values.Girder] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Girder", "Girder");
            _names[(int) Values.Joist] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Joist", "Joist");
            _names[(int) Values.Purlin] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Purlin", "Purlin");
            _names[(int) Values.Other] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Other", "Other");
            _names[(int) Values.Brace] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Brace", "Brace");
            _names[(int) Values.HorizontalBracing] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_HorizontalBracing", "Horizontal Bracing");
            _names[(int) Values.KickerBracing] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_KickerBracing", "Kicker Bracing");
            _names[(int) Values.Automatic] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Automatic", "Automatic");
            _names[(int) Values.TrussChord] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_TrussChord", "Truss Chord");
            _names[(int) Values.TrussWeb] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_TrussWeb", "Truss Web");
            _names[(int) Values.Other] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Other", "Other");
        }

        #endregion

        //Attributes
        private SerializableDictionary<int, string> _marks;

        private SerializableDictionary<int, string> _names;

        /// <summary>
        /// The setter lets a caller swap in a whole new dictionary, which discards the localized
        /// marks built by the constructor.
        /// </summary>
        public override SerializableDictionary<int, string> Marks
        {
            get => _marks;
            set => _marks = value;
        }

        /// <summary>
        /// Read-only and without key 0, so a name lookup for Undefined finds no entry.
        /// </summary>
        public override SerializableDictionary<int, string> Names => _names;
    }
}
