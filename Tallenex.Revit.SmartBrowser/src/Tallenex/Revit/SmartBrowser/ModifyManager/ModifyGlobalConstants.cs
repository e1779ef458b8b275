/*
 * Shared names and colours for the family grid and its saved jobs. The const strings and the
 * prefixes are compiled into the code that uses them. The colours are static readonly because
 * Color is a struct that can't be const. The two current-folder fields are mutable statics that
 * start at the base folder names and are shared by every user of this class.
 */
using System;
using System.Drawing;

namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
    /// <summary>
    /// The names the family grid and its saved jobs share: grid columns, cell colours, the
    /// folders and files of a job, and the prefixes of its saved setups.
    /// </summary>
    public static class ModifyGlobalConstants
    {
        /// <summary>
        /// Each value is the text after "column_" in its name, spelling included, so a value and
        /// its name always read the same.
        /// </summary>
        public const string column_AGACurrentFamilyTypeInfo = "AGACurrentFamilyTypeInfo";
        public const string column_AGAOriginalFamily = "AGAOriginalFamily";
        public const string column_AGAoType = "AGAoType";
        public const string column_Category = "Category";
        public const string column_Date = "Date";
        public const string column_DwfxPath = "DwfxPath";
        public const string column_FamilyName = "FamilyName";
        public const string column_FilesSort = "FilesSort";
        public const string column_FullPath = "FullPath";
        public const string column_FullPathSort = "FullPathSort";
        public const string column_GUID = "GUID";
        public const string column_InsertType = "InsertType";
        public const string column_JobFolder = "JobFolder";
        public const string column_JobName = "JobName";
        public const string column_ModificationRunDate = "ModificationRunDate";
        public const string column_Name = "Name";
        public const string column_OmniClassTitle = "OmniClassTitle";
        public const string column_OriginailFilePath = "OriginailFilePath";
        public const string column_OriginalFileName = "OriginalFileName";
        public const string column_ParametrName = "ParametrName";
        public const string column_Path = "Path";
        public const string column_PngPath = "PngPath";
        public const string column_SavedJob = "SavedJob";
        public const string column_Select = "Select";
        public const string column_TypeName = "TypeName";
        public const string column_UnitSystem = "UnitSystem";
        public const string column_ValueSort = "ValueSort";
        /// <summary>
        /// Both ZALTEZA names are aliases of the AGA constants, so changing an AGA value changes
        /// its alias too.
        /// </summary>
        public const string column_ZALTEZACurrentFamilyTypeInfo = column_AGACurrentFamilyTypeInfo; // the same column under its other name
        public const string column_ZALTEZAOriginalFamily = column_AGAOriginalFamily;

        /// <summary>
        /// All five "changed" states share Khaki, and changed value and modified parameter share
        /// LightGreen, so a cell's colour alone can't tell which of them applies.
        /// </summary>
        public static readonly Color color_changedBuiltInParameter = Color.Khaki;
        public static readonly Color color_changedGroup = Color.Khaki;
        public static readonly Color color_changedInstanceType = Color.Khaki;
        public static readonly Color color_changedIsShared = Color.Khaki;
        public static readonly Color color_changedParameterType = Color.Khaki;
        public static readonly Color color_changedValue = Color.LightGreen;
        public static readonly Color color_definedByFormula = Color.LightGray;
        public static readonly Color color_instanceParameter = Color.LightYellow;
        public static readonly Color color_missingParameter = Color.LightCoral;
        public static readonly Color color_modifiedParameter = Color.LightGreen;
        public static readonly Color color_newParameter = Color.LightSkyBlue;
        public static readonly Color color_newSharedParameter = Color.LightSteelBlue;
        public static readonly Color color_noParameter = Color.Gainsboro;
        public static readonly Color color_readOnlyValue = Color.WhiteSmoke;
        public static readonly Color color_sharedParameter = Color.Lavender;
        public static readonly Color color_typeParameter = Color.White;

        public const string variable_IsDefault = "IsDefault";
        public const string prefix_sp_ = "sp_";
        public const string prefix_sg_ = "sg_";
        public const string prefix_grouping_ = "grouping_";
        /// <summary>
        /// Aliases of the two prefixes above, with the same strings.
        /// </summary>
        public const string _prefix_sp = prefix_sp_;
        public const string _prefix_sg = prefix_sg_;

        public const string Folder_MultiConfig = "MultiConfig";
        public const string Folder_SortFilter = "SortFilter";
        public const string Folder_History = "History";
        /// <summary>The setups of the job open in the grid (set when a job is opened).</summary>
        public static string Folder_CurrentMultiConfig = Folder_MultiConfig;
        /// <summary>
        /// Like Folder_CurrentMultiConfig, this starts at the base folder name and can be
        /// reassigned at run time; the new value is seen by every later reader.
        /// </summary>
        public static string Folder_CurrentSortFilter = Folder_SortFilter;

        /// <summary>
        /// Bare file names with no folder part.
        /// </summary>
        public const string File_SavedJobs = "SavedJobs.xml";
        public const string File_SelectedParametersTMP = "SelectedParametersTMP.xml";
        public const string File_temporarySharedParametersFile = "TemporarySharedParameters.txt";
        public const string File_ModifyFamiliesLog = "ModifyFamiliesLog.txt";

        /// <summary>Where the job folders are looked for first.</summary>
        public static readonly string InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
    }
}
