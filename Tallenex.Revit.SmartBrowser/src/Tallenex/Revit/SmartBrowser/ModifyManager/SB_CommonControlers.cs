/*
 * Builds the column definition for an element browser and loads or creates the saved choice of
 * visible columns. GetFilter puts seven fixed fields in a "Common" group and adds a "Selected
 * Parameters" group filled from the parameter XML file. When that file can't be read,
 * SetDefaultSelectedParameters fills the group instead. The default selection of visible fields is
 * set up the same way: DefaultConfiguration handles it when set, otherwise built-in values are
 * used and written to disk. Both file names are static, so they are shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
	/// <summary>
	/// Sits between ElementInfoControler and the XML files that keep the parameter list and the
	/// field selection.
	/// </summary>
	public class SB_CommonControlers: ElementInfoControler
	{
		/// <summary>
		/// When not null, this supplies both the default parameter columns and the default
		/// selection in place of the built-in fallbacks below.
		/// </summary>
		public DefaultConfigurationControler DefaultConfiguration;
		/// <summary>
		/// Used as the parameter columns only when no parameter file can be read; null or empty
		/// means no such columns.
		/// </summary>
		public List<ParameterInfo> FormDefaultParameters;
		
		/// <summary>
		/// Leaves the static file names as they currently are and FormDefaultParameters null.
		/// </summary>
		public SB_CommonControlers()
		{
		}
		/// <summary>
		/// Static, so setting it through the other constructor also changes it for existing
		/// instances and for later GetFilter calls.
		/// </summary>
		public static string selectedParametersFileName = "P_Families.xml"; 
		public static string groupingFileName = "G_Families.xml"; 
		
		/// <summary>
		/// Appends ".xml" when missing, so "P_Walls" becomes "P_Walls.xml". The check is
		/// case-sensitive, so "data.XML" becomes "data.XML.xml". A null name throws at EndsWith
		/// before any field is set.
		/// </summary>
		public SB_CommonControlers(string groupingFileName
		                           , string selectedParametersFileName
		                           ,List<ParameterInfo> defaultParameters = null
		                          ) 
		{
			SB_CommonControlers.groupingFileName = groupingFileName;
			if (!SB_CommonControlers.groupingFileName.EndsWith(".xml")) SB_CommonControlers.groupingFileName = SB_CommonControlers.groupingFileName + ".xml";
			
			SB_CommonControlers.selectedParametersFileName = selectedParametersFileName;
			if (!SB_CommonControlers.selectedParametersFileName.EndsWith(".xml")) SB_CommonControlers.selectedParametersFileName = SB_CommonControlers.selectedParametersFileName + ".xml";
			
			FormDefaultParameters = defaultParameters;
		}
		
		
		/// <summary>
		/// Assembles the field and group definition, then finds or creates the saved selection. Any
		/// exception is swallowed, so a failure before filter is assigned leaves both outputs null.
		/// </summary>
		public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            // Out parameters must be assigned before the try block, and these nulls are what
            // callers see on failure.
            filter = null;
            filterSelected = null;
            try
            {
                ElementFilter ef = new ElementFilter();

                ef.Fields = new List<Field>();
                ef.Groups = new List<Group>();

                ef.SerializationName = groupingFileName;
                
                // Fields refer to a group by its Name string through GroupCollection, so a group's
                // Name and the strings added to its fields must stay identical.
                Group groupingCommon = new Group {Name = "Common", mlCode="globalCaptionCommon"};
                ef.Groups.Add(groupingCommon);
                
                Group groupingSelectedParameters = new Group {Name = "Selected Parameters", mlCode="globalCaptionSelectedParemeters"};
                ef.Groups.Add(groupingSelectedParameters);

                // The fixed fields go into Fields in the order added, and each belongs to the
                // Common group only.
                Field fieldPath = new Field();
                fieldPath.Name = "Path";
                fieldPath.mlCode = "globalCaptionPath";
                fieldPath.GroupCollection = new List<string>();
                fieldPath.GroupCollection.Add(groupingCommon.Name);

                ef.Fields.Add(fieldPath);
                
                Field fieldCategory = new Field();
                fieldCategory.Name = "Category";
                fieldCategory.mlCode = "globalCaptionCategory";
                fieldCategory.GroupCollection = new List<string>();
                fieldCategory.GroupCollection.Add(groupingCommon.Name);
                
                ef.Fields.Add(fieldCategory);

                Field fieldFamily = new Field();
                fieldFamily.Name = ModifyGlobalConstants.column_FamilyName;
                fieldFamily.mlCode = "globalCaptionfieldFamily";
                fieldFamily.GroupCollection = new List<string>();
                fieldFamily.GroupCollection.Add(groupingCommon.Name);
                
                ef.Fields.Add(fieldFamily);

                Field fieldType = new Field();
                fieldType.Name = "Type";
                fieldType.mlCode = "globalCaptionType";
                fieldType.GroupCollection = new List<string>();
                fieldType.GroupCollection.Add(groupingCommon.Name);
                
                ef.Fields.Add(fieldType);

                Field fieldInsertType = new Field();
                fieldInsertType.Name = "InsertType";
                fieldInsertType.mlCode = "globalCaptionInsertType";
                fieldInsertType.GroupCollection = new List<string>();
                fieldInsertType.GroupCollection.Add(groupingCommon.Name);
                
                ef.Fields.Add(fieldInsertType);

                Field fieldUnitSystem = new Field();
                fieldUnitSystem.Name = "UnitSystem";
                fieldUnitSystem.mlCode = "globalCaptionUnitSystem";
                fieldUnitSystem.GroupCollection = new List<string>();
                fieldUnitSystem.GroupCollection.Add(groupingCommon.Name);
                
                ef.Fields.Add(fieldUnitSystem);

                Field fieldOmniClassTitle = new Field();
                fieldOmniClassTitle.Name = ModifyGlobalConstants.column_OmniClassTitle;
                fieldOmniClassTitle.mlCode = "globalCaptionOmniClassTitle";
                fieldOmniClassTitle.GroupCollection = new List<string>();
                fieldOmniClassTitle.GroupCollection.Add(groupingCommon.Name);

                ef.Fields.Add(fieldOmniClassTitle);

                // A missing or unreadable parameter file is swallowed here, so defaultList stays
                // null and the default path below runs.
                List<ParameterInfo> defaultList = null;
                try
                {
                    defaultList =
                        (List<ParameterInfo>) ApplicationData.DeserializeXml(typeof(List<ParameterInfo>),
                                                                             selectedParametersFileName);
                }
                catch
                {
                }
                if (defaultList != null)
                {
                    // Each saved ParameterInfo becomes one field in the Selected Parameters group.
                    // An empty saved list therefore adds no fields, and the defaults are not used.
                    foreach (ParameterInfo parameterInfo in defaultList)
                    {
                        Field field = new Field();
                        field.Name = parameterInfo.Name;
                        field.mlCode = parameterInfo.mlCode;
                        field.GroupCollection = new List<string>();
                        field.GroupCollection.Add(groupingSelectedParameters.Name);

                        ef.Fields.Add(field);
                    }
                }
                else
                {
					// This path runs only when no list could be read. The built-in fallback writes
					// a list to the file, so the next call takes the branch above.
					SetDefaultSelectedParameters(groupingSelectedParameters, ref ef);
                    if (FormDefaultParameters != null) defaultList = FormDefaultParameters;
                }
                
                
                filter = ef;
                
                // Reads the saved selection of visible fields; null means none is stored yet.
                filterSelected = filter.DeserializeSelected();
                if (filterSelected == null)
                {
					SetDefaultFilterSelected(filter, ref filterSelected);
                }
                else
                {
                    // A stored selection with no fields is treated as unusable. It is replaced
                    // with Category, family name and Type in the Common group, and that
                    // replacement is saved.
                    if (filterSelected.Fields.Count == 0)
                    {
                        filterSelected = new ElementFilterSelected();
                        filterSelected.Fields = new List<string>();
                        filterSelected.Groups = new List<string>();
                        filterSelected.Fields.Add("Category");
                        filterSelected.Fields.Add(ModifyGlobalConstants.column_FamilyName);
                        filterSelected.Fields.Add("Type");
                        
                        if (!filterSelected.Groups.Any(x => x == "Common"))
                            filterSelected.Groups.Add("Common");
                        filter.SerializeSelected(filterSelected);
                    }
                }
                
                
            }
            catch
            {
            }
        }
		
		        
        /// <summary>
        /// Goes to DefaultConfiguration when set; otherwise it falls back to FormDefaultParameters.
        /// </summary>
        public virtual void SetDefaultSelectedParameters(Group groupingSelectedParameters, ref ElementFilter elementFilter)
        {
        	if (DefaultConfiguration != null)
	        {
	            DefaultConfiguration.SetDefaultSelectedParameters(groupingSelectedParameters, ref elementFilter);
	        }
	        else
	        {
	        	DefaultColumnsInitialization(groupingSelectedParameters, ref elementFilter);
	        }
        }
        
        /// <summary>
        /// Adds one Selected Parameters field per entry in FormDefaultParameters, then writes the
        /// list used to the parameter file. When FormDefaultParameters is null or empty, no fields
        /// are added and an empty list is written. GetFilter will then read that empty list on
        /// later calls and show no parameter columns.
        /// </summary>
        public virtual void DefaultColumnsInitialization(Group groupingSelectedParameters, ref ElementFilter elementFilter)
        {
        	
        	List<ParameterInfo> defaultList = new List<ParameterInfo>();
            if (FormDefaultParameters != null)
            {
                if (FormDefaultParameters != null && FormDefaultParameters.Count != 0)
                {
                    defaultList = FormDefaultParameters;
                    foreach (ParameterInfo parameterInfo in defaultList)
                    {
                        Field field = new Field();
                        field.Name = parameterInfo.Name;
                        field.mlCode = parameterInfo.mlCode;
                        field.GroupCollection = new List<string>();
                        field.GroupCollection.Add(groupingSelectedParameters.Name);

                        elementFilter.Fields.Add(field);
                    }
                }
            }
            
            // Writes even when the list is empty, which keeps later calls from running the
            // defaults again.
            ApplicationData.SerializeXml(defaultList, selectedParametersFileName);
        }
        
        /// <summary>
        /// Produces the selection used when none is stored: either DefaultConfiguration's choice or
        /// Category, family name and Type in the Common group.
        /// </summary>
        public virtual void SetDefaultFilterSelected(ElementFilter filter, ref ElementFilterSelected filterSelected)
        {
        	if (DefaultConfiguration != null)
	        {
	            DefaultConfiguration.SetDefaultFilterSelected(filter, ref filterSelected);
	        }
	        else
	        {
	        	filterSelected = new ElementFilterSelected();
	            filterSelected.Fields = new List<string>();
	            filterSelected.Groups = new List<string>();
	            filterSelected.Fields.Add("Category");
	            filterSelected.Fields.Add(ModifyGlobalConstants.column_FamilyName);
	            filterSelected.Fields.Add("Type");
	            filterSelected.Groups.Add("Common");
	            // Saving the built selection means the next DeserializeSelected call can return it
	            // instead of null.
	            filter.SerializeSelected(filterSelected);
	        }
        	
        }
        
	}
}
