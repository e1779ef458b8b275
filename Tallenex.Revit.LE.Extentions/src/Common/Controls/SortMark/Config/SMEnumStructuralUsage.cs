using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.HellperClasses;
using Tallenex.Mui;
using System;
using Tallenex.Revit.LE.Extentions.Common.FormSettings;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config
{
    /// <summary>
    /// Values of prefixes and sufixes of Structurual Usage enum
    /// </summary>
    [Serializable]
    public class SMEnumStructuralUsage : SMEnum
    {
        // http://adndevblog.typepad.com/aec/2013/03/using-structuralinstanceusage-to-distinguish-beams.html
        /// <summary>
        /// Values from StructuralInstanceUsage
        /// </summary>
        public enum Values
        {
            /// <summary>
            /// Not defined
            /// </summary>
            Undefined = 0,
            /// <summary>
            /// Element is a wall
            /// </summary>
            Wall = 1,
            /// <summary>
            /// Element is a column
            /// </summary>
            Column = 2,
            /// <summary>
            /// Element is a girder in a beam system
            /// </summary>
            Girder = 3,
            /// <summary>
            /// Element is a joist in a beam system.
            /// </summary>
            Joist = 4,
            /// <summary>
            /// Element is a purlin in a beam system.
            /// </summary>
            Purlin = 5,
            /// <summary>
            /// Element is not generally part of a beam system.
            /// </summary>
            Other = 6,
            /// <summary>
            /// Element is a brace in a beam system.
            /// </summary>
            Brace = 7,
            /// <summary>
            /// Element is a horizontal bracing set in a braced frame system.
            /// </summary>
            HorizontalBracing = 8,
            /// <summary>
            /// Element is a kicker bracing set in a braced frame system.
            /// </summary>
            KickerBracing = 9,
            /// <summary>
            /// Usage is determined automatically
            /// </summary>
            Automatic = 10,
            /// <summary>
            /// Element is a truss chord in a truss system
            /// </summary>
            TrussChord = 11,
            /// <summary>
            /// Element is a truss web in a truss system
            /// </summary>
            TrussWeb = 12
        }

        private SerializableDictionary<int, string> _marks;
        private SerializableDictionary<int, string> _names;

        /// <summary>
        /// Fills the marks and names with localized text, falling back to the given defaults. The
        /// keys are the integer values of Values.
        /// </summary>
        public SMEnumStructuralUsage()
        {
            _marks = new SerializableDictionary<int, string>();
            // Undefined gets a fixed, unlocalized mark and has no entry in Names, so looking up
            // its name will not find a key.
            _marks[(int)Values.Undefined] = "NA";
            _marks[(int)Values.Wall] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Wall", "W");
            _marks[(int)Values.Column] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Column", "C");
            _marks[(int)Values.Girder] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Girder", "G");
            _marks[(int)Values.Joist] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Joist", "J");
            _marks[(int)Values.Purlin] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Purlin", "P");
            _marks[(int)Values.Other] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Other", "O");
            _marks[(int)Values.Brace] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Brace", "B");
            _marks[(int)Values.HorizontalBracing] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_HorizontalBracing", "HB");
            _marks[(int)Values.KickerBracing] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_KickerBracing", "KB");
            _marks[(int)Values.Automatic] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Automatic", "A");
            _marks[(int)Values.TrussChord] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_TrussChord", "TC");
            _marks[(int)Values.TrussWeb] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_TrussWeb", "TW");
            // Other is assigned a second time with the same key and default; the indexer
            // overwrites the value, so this has no further effect.
            _marks[(int)Values.Other] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Other", "O");

            _names = new SerializableDictionary<int, string>();
            _names[(int)Values.Wall] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Wall", "Wall");
            _names[(int)Values.Column] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Column", "Column");
            _names[(int)Values.Girder] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Girder", "Girder");
            _names[(int)Values.Joist] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Joist", "Joist");
            _names[(int)Values.Purlin] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Purlin", "Purlin");
            _names[(int)Values.Other] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Other", "Other");
            _names[(int)Values.Brace] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Brace", "Brace");
            _names[(int)Values.HorizontalBracing] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_HorizontalBracing", "Horizontal Bracing");
            _names[(int)Values.KickerBracing] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_KickerBracing", "Kicker Bracing");
            _names[(int)Values.Automatic] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Automatic", "Automatic");
            _names[(int)Values.TrussChord] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_TrussChord", "Truss Chord");
            _names[(int)Values.TrussWeb] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_TrussWeb", "Truss Web");
            // This repeats the earlier Other entry and only overwrites it with the same value.
            _names[(int)Values.Other] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Other", "Other");
        }

        /// <summary>
        /// Mark of the specified value
        /// </summary>
        public override SerializableDictionary<int, string> Marks { get { return _marks; } set { _marks = value; } }

        /// <summary>
        /// Name of the specified value
        /// </summary>
        public override SerializableDictionary<int, string> Names { get { return _names; } }
    }
}
