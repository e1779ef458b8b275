/*
 * Keeps, in two XML files, the list of parameters shown for elements and the parameter names used
 * to group them, and builds an ElementFilter from both. Each constructor that takes file names
 * runs GetFilter once. GetFilter loads the saved parameter list; when none is saved or the list is
 * empty, it builds a default list, saves it and saves a default grouping. It then turns each
 * parameter into a filter Field and reads the saved grouping, falling back to the default one. The
 * default list comes from fixed names or from the first element, in an element list or a DataTable
 * column, that has every requested built-in parameter.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Data;
using System.Linq;

using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.UI;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using ElementFilter = Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.ElementFilter;
using ElementFilterSelected = Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.ElementFilterSelected;
using Field = Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.Field;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
public class ElementInfoControler4SelectedParameters : ElementInfoControler{

        /// <summary>
        /// File name for the saved ParameterInfo list; Init overwrites this default, while the
        /// parameterless constructor keeps it.
        /// </summary>
        public string ParametersFileName = "_ElementInfoControler4SelectedParameters_SelectedParameters.xml";
        /// <summary>
        /// Filled by GetFilter with the loaded or default parameters; the three-output GetFilter
        /// hands it out.
        /// </summary>
        List<ParameterInfo> _listParameters;

        public string FilterSerializationName = "_ElementInfoControler4SelectedParameters_Grouping.xml";
        /// <summary>
        /// Built-in parameters for the default list; when null, GetSelectedParameters uses
        /// Category, Family and a type parameter instead.
        /// </summary>
        BuiltInParameter[] _defaultParameters;
        /// <summary>
        /// Built-in parameters whose labels form the default grouping; when null, Category, Family
        /// and Type are used.
        /// </summary>
        BuiltInParameter[] _defaultGrouping;
        /// <summary>
        /// First source of sample elements for the default list; it is checked before _dataTable.
        /// </summary>
        List<ElementInfoCS> _allElementsInfo;
        DataTable _dataTable; 
        /// <summary>
        /// Name of the _dataTable column that holds the Element of each row.
        /// </summary>
        string _elementColumnName; 


        /// <summary>
        /// Leaves the file names at their defaults and all default sources null, and loads nothing
        /// until GetFilter is called.
        /// </summary>
        public ElementInfoControler4SelectedParameters(){

        }

        public ElementInfoControler4SelectedParameters(string ParametersFileName, string GroupingsFileName, BuiltInParameter[] defaultParameters, BuiltInParameter[] defaultGrouping, List<ElementInfoCS> allElements){
            _defaultParameters = defaultParameters;
            _allElementsInfo = allElements;
            _defaultGrouping = defaultGrouping;
            Init(ParametersFileName, GroupingsFileName);
        }

        public ElementInfoControler4SelectedParameters(string ParametersFileName, string GroupingsFileName, BuiltInParameter[] defaultParameters, BuiltInParameter[] defaultGrouping, DataTable dataTable, string elementColumnName) {
            _defaultParameters = defaultParameters;
            _dataTable = dataTable;
            _elementColumnName = elementColumnName;
            _defaultGrouping = defaultGrouping; 
            Init(ParametersFileName, GroupingsFileName);
        }
        public ElementInfoControler4SelectedParameters(string ParametersFileName, string GroupingsFileName)
        {
            this.Init(ParametersFileName, GroupingsFileName);
        }

        private void Init(string ParametersFileName, string GroupingsFileName){
            this.ParametersFileName = ParametersFileName;
            FilterSerializationName = GroupingsFileName;
            ElementFilter firstFilter;
            ElementFilterSelected filterSelected;

            // The outputs are discarded; the call fills _listParameters and writes the default
            // files when they are needed.
            GetFilter(out firstFilter, out filterSelected);
        }


        public void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected, out List<ParameterInfo> listParameters) {

            this.GetFilter(out filter, out filterSelected);

            // Reads the field just set by the other GetFilter, so the call above must come first.
            listParameters = _listParameters;
        }

        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected) {

            filter = new ElementFilter();
            filter.Fields = new List<Field>();
            // Set before GetSelectedParameters, which may already serialize the default grouping
            // through this filter.
            filter.SerializationName = FilterSerializationName;
            filterSelected = null;

            //First get finds all parameters,also make and serialize filter, and filterSelected. 
            _listParameters = this.GetSelectedParameters(ref filter, ref filterSelected);

            // One Field per parameter, in list order, carrying its name and mlCode.
            foreach (ParameterInfo pInfo in _listParameters) {
                Field field = new Field() { Name = pInfo.Name, mlCode = pInfo.mlCode };
                filter.Fields.Add(field);

            }
            // filterSelected is still null only when the parameter list came from the file; the
            // grouping is then read back, and rebuilt from the defaults if none can be read.
            if (filterSelected == null) {
                filterSelected = filter.DeserializeSelected();
                if (filterSelected == null) {
                    SetDefaultFilterSelected(ref filter, ref filterSelected);
                }
            }

        }
        /// <summary>
        /// Uses a controller made by the parameterless constructor, so it reads and writes the
        /// default file names and, having no default sources, builds the Category, Family and Type
        /// defaults. The given names then replace the grouping fields before they are saved.
        /// </summary>
        public static void SerializeSelected(List<string> groupingFields) {
            ElementInfoControler4SelectedParameters elComtroler = new ElementInfoControler4SelectedParameters();
            ElementFilter filter = null;
            ElementFilterSelected filterSelected = null;

            elComtroler.GetFilter(out filter, out filterSelected);
            if (filterSelected == null)
                filterSelected = new ElementFilterSelected();

            filterSelected.Fields = groupingFields;
            filter.SerializeSelected(filterSelected);

        }

        /// <summary>
        /// Removes only the parameter list file; the grouping file stays.
        /// </summary>
        public void DeleteFile() {
            ApplicationData.DeleteFile(this.ParametersFileName);
        }

        private List<ParameterInfo> GetSelectedParameters(ref ElementFilter filter, ref ElementFilterSelected filterSelected) {

            //Deserialize list of parameters, or create a new one (with defaults parameters).
            List<ParameterInfo> selectedParameters = (List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), this.ParametersFileName);
            // An empty saved list counts as missing, so the defaults are rebuilt and saved again.
            if (selectedParameters != null && selectedParameters.Count > 0) {
                return selectedParameters;
            }


            selectedParameters = new List<ParameterInfo>();

            if (_defaultParameters == null) {
                selectedParameters.Add(new ParameterInfo("Category", Autodesk.Revit.DB.StorageType.String, "globalCaptionCategory"));
                selectedParameters.Add(new ParameterInfo("Family", Autodesk.Revit.DB.StorageType.String, "globalCaptionFamily"));
                selectedParameters.Add(GlobalValuesBID.GetTypeParameterInfo());
            }
            else {
            	// When _defaultParameters is set but neither element source is given, the list
            	// stays empty and an empty list is saved.
            	if(_allElementsInfo != null){
                foreach(ElementInfoCS elInfo in _allElementsInfo){
                    try{
                        List<Parameter> parameters = new List<Parameter>();
                        foreach(BuiltInParameter bParameter in _defaultParameters) {
                            Parameter parameter = ElementInfoCS.GetParameter(elInfo.Element,bParameter);
                            if(parameter != null)
                                parameters.Add(parameter);
                        }
                        // An element is taken only if it yields every requested parameter; with
                        // three requested and one not found, the count is 2, not 3, and the next
                        // element is tried.
                        if(parameters.Count == _defaultParameters.Count()){
                            foreach(Parameter parameter in parameters){
                                selectedParameters.Add(new ParameterInfo(parameter, true));
                            }
                            // Only the first matching element supplies the list, so it has one
                            // entry per requested parameter; if no element matches, the list stays
                            // empty.
                            break;
                        }
                    }catch{
                        // An element whose lookup throws is skipped.
                        continue;
                    }

                }
            	}
            	else if(_dataTable != null && _elementColumnName != null) {
            		foreach(DataRow row in _dataTable.Rows){
                    try{
						// as yields null when the cell does not hold an Element.
						Element _element = row[_elementColumnName] as Element; 
                        List<Parameter> parameters = new List<Parameter>();
                        foreach(BuiltInParameter bParameter in _defaultParameters) {
							Parameter parameter = ElementInfoCS.GetParameter(_element,bParameter);
                            if(parameter != null)
                                parameters.Add(parameter);
                        }
                        if(parameters.Count == _defaultParameters.Count()){
                            foreach(Parameter parameter in parameters){
                                selectedParameters.Add(new ParameterInfo(parameter, true));
                            }
                            break;
                        }
                    }catch{
                        continue;
                    }

                }
            		
            	}
            }

            // Once saved, later calls read the defaults from the file instead of rebuilding them.
            this.SaveSelectedParameters(selectedParameters);

            // A new default list also resets the grouping to its defaults and saves it, which
            // leaves filterSelected non-null for GetFilter.
            this.SetDefaultFilterSelected(ref filter, ref filterSelected);

            return selectedParameters;
        }
        private void SaveSelectedParameters(List<ParameterInfo> selectedParameters){
            ApplicationData.SerializeXml(selectedParameters, this.ParametersFileName);
        }

        private void SetDefaultFilterSelected(ref ElementFilter filter, ref ElementFilterSelected filterSelected) {
            filterSelected = new ElementFilterSelected();
            filterSelected.Fields = new List<string>();

            if (_defaultGrouping == null) {
                filterSelected.Fields.Add("Category");
                filterSelected.Fields.Add("Family");
                filterSelected.Fields.Add("Type");
            }
            else {
                foreach (BuiltInParameter builtGroup in _defaultGrouping) {
                    // The grouping stores the label Revit gives the built-in parameter, not its
                    // enum name.
                    string name = LabelUtils.GetLabelFor(builtGroup);
                    filterSelected.Fields.Add(name);
                }
            }
            // The given filter writes the selection; the filter itself is not replaced.
            filter.SerializeSelected(filterSelected);

        }

    }
}
