/*
 * Turns parameter definitions into shared parameters that are bound to categories in the active
 * Revit document, and checks which of them the document is missing. The definitions come from an
 * XML file, whose path is the library location joined with the built-in file name. A second route
 * runs a parameter-creator form on each "SP_A_" file in the library. Before any read or create
 * call, InitFolders must set the paths and InitCommandData must set the document. The creating
 * methods write into the shared parameter file named by _fileName, under the group
 * _parametersGroup, and regenerate the document after writing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Tallenex.Revit.LE.Extentions.Utilities;
using Microsoft.VisualBasic;
using Application = Autodesk.Revit.ApplicationServices.Application;

using Definition = Tallenex.Revit.LE.Extentions.Utilities.SharedParameters.Definition;
using Category = Tallenex.Revit.LE.Extentions.Common.Serializations.ParameterDefinitions.Category;

namespace Tallenex.Revit.LE.Extentions.Common.Serializations.ParameterDefinitions
{
    /// <summary>
    /// Holds the list of definitions loaded from XML together with the file paths and the document
    /// that the create and check methods use.
    /// </summary>
    public class ParameterDefinitions
    {
        /// <summary>
        /// Filled by XML deserialization. Each entry supplies a name, its categories, a parameter
        /// type and group, and a value with its display unit.
        /// </summary>
        public List<ParameterDefinition> Parameters;

        private string _builtInParametersFileName;
        /// <summary>
        /// Group name in the shared parameter file that new definitions go under. It stays
        /// "Default" unless the four-argument constructor is given another name.
        /// </summary>
        private string _parametersGroup = "Default";
        private string _fileName;

        private string _libraryLocation;
        /// <summary>
        /// Set only when both the library location and the built-in file name are non-empty.
        /// Otherwise it stays null, and DeserializeXml has no file to read.
        /// </summary>
        private string _normativePath;

        private ExternalCommandData _commandData;

        private Autodesk.Revit.DB.Document _document;


        // Default constructor doesn't really matter
        //  but if you wanted to initialize things, this is where you would do it.
        public ParameterDefinitions()
        {
               }

        public ParameterDefinitions(string libraryLocation, string builtInParametersFileName, string sharedParametersFileName, string parametersGroup)
        {
            // This constructor sets no document, so CheckParameters and CreateParameter can only
            // be used after InitCommandData has run, for example through
            // CreateParametersFromXml(ExternalCommandData).
            InitFolders(libraryLocation, builtInParametersFileName, sharedParametersFileName);
            _parametersGroup = parametersGroup;
        }

        public ParameterDefinitions(ExternalCommandData commandData,
                                    string libraryLocation,
                                    string builtInParametersFileName,
                                    string sharedParametersFileName)
            : this(libraryLocation, builtInParametersFileName, sharedParametersFileName, "Default")
        {
            // Chains to the four-argument constructor with the "Default" group, then takes the
            // document from the command data.
            InitCommandData(commandData);
        }

        private void InitCommandData(ExternalCommandData commandData)
        {
            _commandData = commandData;
            // Needs an open active document: when ActiveUIDocument is null, reading Document
            // throws.
            _document = _commandData.Application.ActiveUIDocument.Document; 
        }

        private void InitFolders(string libraryLocation, 
                                string builtInParametersFileName,
                                string sharedParametersFileName)
        {
            _builtInParametersFileName = builtInParametersFileName;
            _fileName = sharedParametersFileName;
            _libraryLocation = libraryLocation;
            if (!string.IsNullOrEmpty(_libraryLocation) && !string.IsNullOrEmpty(_builtInParametersFileName))
            {

                // For example, a library "lib" and a file "params.xml" give "lib\params.xml".
                _normativePath = System.IO.Path.Combine(_libraryLocation,
                                                        _builtInParametersFileName);
            }
            
            
        }

        #region ReadMethods
        /// <summary>
        /// Builds a reader instance only to reach the private DeserializeXml, which reads the file
        /// at that instance's _normativePath.
        /// </summary>
        public static ParameterDefinitions DeserializeXml(ExternalCommandData commandData,
                                                            string libraryLocation,
                                                            string builtInParametersFileName,
                                                            string sharedParametersFileName)
        {
            var pd = new ParameterDefinitions(commandData, libraryLocation, builtInParametersFileName, sharedParametersFileName);
            pd.InitFolders(libraryLocation, builtInParametersFileName, sharedParametersFileName);
            pd.InitCommandData(commandData);
            // Returns null when the XML cannot be read, and null is then returned to the caller.
            ParameterDefinitions pd2 = pd.DeserializeXml();
            if (pd2 == null)
                return null;
            // pd2 is a separate instance built from the XML, so its paths, file names and document
            // are set on it here, as they were on pd.
            pd2.InitFolders(libraryLocation, builtInParametersFileName, sharedParametersFileName);
            pd2.InitCommandData(commandData);
            return pd2;
        }

        /// <summary>
        /// Runs three steps in order: the definitions from the XML, then the "SP_A_" text files
        /// with their element lists, then a single temperature parameter on MEP spaces. That
        /// parameter's default value is 0 degrees Celsius converted to API units.
        /// </summary>
        public void CreateParameters4BuildingEnergy(ExternalCommandData commandData)
        {

            _document = commandData.Application.ActiveUIDocument.Document; 

            CreateParametersFromXml(commandData);

            CreateParametersFromTxt(commandData, true);

            var vv = UnitUtilities.MyUnit.CovertToAPI(0, DisplayUnitType.DUT_CELSIUS);

            CreateParametersSpecial(BuiltInCategory.OST_MEPSpaces,
                EnergyParametersConstants.Teta_it_ParameterName,
                ParameterType.HVACTemperature,
                BuiltInParameterGroup.PG_TEMPERATURE, vv);


        }

        /// <summary>
        /// Reads the parameter from each element of the category and creates it at most once, when
        /// the first element that lacks it is found. After creating it, the document is regenerated
        /// and the same element is read again. If the parameter is still missing after that, the
        /// loop over elements stops. The value is written only where the parameter has no value, so
        /// existing values are kept. For example, with three spaces and no such parameter, it is
        /// created on the first pass and then each empty space gets the value.
        /// </summary>
        public void CreateParametersSpecial(BuiltInCategory category, string parameterName, 
                                            ParameterType pt, BuiltInParameterGroup pg, object value, 
                                            bool regenerate = false)
        {

            List<Element> el = FilteredElementCollectorUtilities.GetElementsOfCategory(_document, category);

            // A null or empty element list ends the method before any parameter is created.
            if (el == null)
            {
                return;
            }

            if (el.Count == 0)
            {
                return;
            }

            bool pCreated = false;

            foreach (var element in el)
            {
                Parameter prm;
                while (true)
                {
                    prm = ElementInfoCS.GetParameter(element, parameterName);
                    if (!pCreated && prm == null)
                    {
                        CreateParameter(parameterName, category, pt, pg);
                        DocumentManager.RegenerateDocument(_document);
                        pCreated = true;

                        continue;
                    }
                    break;
                }

                if (prm == null)
                {
                    break;
                }

                if (!prm.HasValue)
                {
                    ElementInfoCS.SetParameterValue(prm, value);
                }
            }

            if (regenerate)
            {
                DocumentManager.RegenerateDocument(_document);
            }

        }


        /// <summary>
        /// Builds a one-entry definition map that binds the parameter to the single given category,
        /// and passes it to the same shared-parameter routine that CreateParametersFromXml uses.
        /// </summary>
        public void CreateParameter(string name, BuiltInCategory cat, ParameterType parameterType, BuiltInParameterGroup builtInParameterGroup)
        {
            Categories categories = _document.Settings.Categories;
            Dictionary<string, Definition> newDefs = new Dictionary<string, Definition>();

            CategorySet cs = _document.Application.Create.NewCategorySet();

            // Indexing Categories with a BuiltInCategory that the document does not have gives no
            // usable category, and the failure surfaces here or in the later creation call.
            cs.Insert(categories[cat]);

            Definition def = new Definition(name, parameterType, cs, builtInParameterGroup);

            newDefs.Add(def.Name, def);


			SharedParameters.CreateSharedParametersNew(_document, _fileName, _parametersGroup,newDefs,
												false, true, false);


            Tallenex.Revit.LE.Extentions.Utilities.Utilities.RegenerateDocument(_document);
        }

        /// <summary>
        /// Loads the definitions and compares each name in the list stored under the "vzDebug"
        /// AppDomain key with the definition names.
        /// </summary>
        private void ProceedDebugInfo()
        {
            var parameterDefs = DeserializeXml();

            var debugStrings = AppDomain.CurrentDomain.GetData("vzDebug") as List<string>;
            foreach (var debugString in debugStrings)
            {
                foreach (var pd in parameterDefs.Parameters)
                {
                    if (pd.Name == debugString)
                    {
                    }
                }
            }

        }

        public void CreateParametersFromXml(ExternalCommandData commandData)
        {
            // The document has to be set before the UIDocument overload runs, because that
            // overload writes to the shared parameter file held by this instance.
            InitCommandData(commandData);
            CreateParametersFromXml(commandData.Application.ActiveUIDocument);
        }

        

        /// <summary>
        /// Gets the library's files whose names start with "SP_A_" and feeds each one to a
        /// GeneralParameterCreatorForm opened as a modal dialog. The progress bar advances once for
        /// each file.
        /// </summary>
        public void CreateParametersFromTxt(ExternalCommandData commandData, bool initElements)
        {
            ProgressUtilities.Show(Tallenex.Mui.Localization.GetString("globalCaptionProceedingData"));

            try
            {
                InitCommandData(commandData);

                var nd = new Normatives.NormativeData(_commandData, _libraryLocation, null);
                var dtFiles = nd.GetNormativeFilesDataTable(_libraryLocation, "SP_A_");

                Tallenex.Gui.Forms.Progress.ProgressInit(dtFiles.Rows.Count);

                foreach (DataRow dr in dtFiles.Rows)
                {
                    // Errors on a single file are swallowed, so a bad file does not stop the files
                    // after it.
                    try
                    {
                        Tallenex.Gui.Forms.Progress.ProgressNext();
                        var fullPath = dr["FullPath"].ToString();
                        var fnid = Common.Controls.DataReaderData.FileNameInfoData.Init(fullPath);
                        // Files whose names FileNameInfoData cannot parse are skipped.
                        if (fnid == null)
                        {
                            continue;
                        }

                        List<Element> elements = null;
                        if (initElements)
                        {
                            try
                            {
                                // When the file name maps to no category, the element list stays
                                // null and the form keeps its own element list.
                                if (fnid.Category != BuiltInCategory.INVALID)
                                {
                                    var fec = new FilteredElementCollector(_document);
                                    // Collects only element instances, not types, of the file's
                                    // category.
                                    elements = fec.OfCategory(fnid.Category).WhereElementIsNotElementType().ToList();
                                }
                            }
                            catch
                            {
                            }
                        }

                        // Configures the form to open the file and run without user action:
                        // buttons disabled, tooltips created, and the project-info filter on.
                        var frm = new Controls.DataReader.GeneralParameterCreatorForm(commandData, "", true, 0d);
                        frm.DisableButtons = true;
                        frm.InsertOnlyYellowFieldsToConfigure = true;
                        frm.dataReader.UseProjectInfoFilter = true;
                        frm.CreateParametersToolTips = true;
                        frm.AutoRun = true;
                        if (elements != null)
                        {
                            frm._elementsList = elements;
                        }
                        frm.dataReader.OpenFileFromString(fullPath);
                        frm.ShowDialog();
                        frm.Dispose();
                        frm = null;

                        // Regenerates after each file, so the document reflects each file's
                        // parameters before the next file is handled.
                        Tallenex.Revit.LE.Extentions.Utilities.Utilities.RegenerateDocument(_document);

                        GC.Collect();
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }

            // Reached after both a normal end and a caught outer exception, so the progress window
            // is always hidden.
            Tallenex.Gui.Forms.Progress.ProgressMargue();
            Tallenex.Gui.Forms.Progress.Hide();
        }

        /// <summary>
        /// Builds one definition for each XML entry and creates all of them in a single call to the
        /// shared-parameter routine. An entry that fails is skipped. This happens when one of its
        /// categories cannot be inserted, or when its name repeats an earlier one, because
        /// Dictionary.Add throws on a duplicate key and the first entry with that name wins.
        /// </summary>
        public void CreateParametersFromXml(UIDocument document)
        {
            var parameterDefs = DeserializeXml();

            // A null result means the XML could not be read, and nothing is created.
            if (parameterDefs == null)
            {
                return;
            }
            var categories = document.Document.Settings.Categories;
            var newDefs = new Dictionary<string, Definition>();
            foreach (var pd in parameterDefs.Parameters)
            {
                try
                {
                    var cs = document.Document.Application.Create.NewCategorySet();

                    foreach (var c in pd.Categories)
                    {
                        cs.Insert(categories[c.Id]);
                    }

                    var def = new Definition(pd.Name, pd.ParameterType, cs, pd.ParameterGroup);

                    newDefs.Add(def.Name, def);
                }
                catch (Exception e)
                {
                }
            }
             SharedParameters.CreateSharedParametersNew(document.Document, _fileName, _parametersGroup, newDefs, false, true, false);
            
            Tallenex.Revit.LE.Extentions.Utilities.Utilities.RegenerateDocument(document.Document);

            
        }


        /// <summary>
        /// Lays the data out as one row holding each parameter name, followed by one row for each
        /// of its categories with an empty name cell. A parameter with two categories therefore
        /// takes three rows.
        /// </summary>
        private void Export2Excel(ParameterDefinitions oParameterDefinitions)
        {
            var dt = new DataTable();
            dt.Columns.Add("ParamName");
            dt.Columns.Add("Category");

            foreach (ParameterDefinition p in oParameterDefinitions.Parameters)
            {
                dt.Rows.Add(p.Name);
                foreach (Category cat in p.Categories)
                {
                    dt.Rows.Add("", cat.Id.ToString());
                }
            }

            Export.Excel.ExportToExcel(dt);
        }

        /// <summary>
        /// Takes the distinct categories used across all definitions, and for each category writes
        /// the definition values into the matching parameters of every instance.
        /// </summary>
        private void UpdateParametersValue(Document document, ParameterDefinitions oParameterDefinitions)
        {
            var defs = oParameterDefinitions.Parameters;
            var bics = defs.SelectMany(p => p.Categories, (p, c) => c.Id).Distinct().ToList();

            foreach (var id in bics)
            {


                var fec = new FilteredElementCollector(document);
                // FilteredElementCollector filters apply to the collector itself, so fec is
                // filtered even though the returned value is not used.
                fec.OfCategory(id).WhereElementIsNotElementType();

                // Pairs each definition with each of its categories and keeps the pairs for the
                // current category. The result lists the definitions that apply to these elements.
                var listOfDefsInCurrentCategory = oParameterDefinitions.Parameters.SelectMany(p => p.Categories, (p, c) => new {p, c})
                    .Where(a => a.c.Id == id)
                    .Select(a => new {ParameterName = a.p.Name, Parameter = a.p, cat = a.c}).ToList();

                foreach (var element in fec)
                {
                    foreach (var parameterWithCategory in listOfDefsInCurrentCategory)
                    {
                        try
                        {
                            // If the element lacks the parameter, prm is null, and the exception
                            // from reading StorageType is caught. That element-parameter pair is
                            // then skipped, as are values that fail to convert.
                            var prm = ElementInfoCS.GetParameter(element, parameterWithCategory.Parameter.Name);

                            var strg = prm.StorageType;

                            switch (strg)
                            {
                                case StorageType.Integer:
                                    var intValue = Convert.ToInt32(parameterWithCategory.Parameter.Value);
                                    prm.Set(intValue);
                                    break;
                                // Double values are stored in the definition's display unit and
                                // converted to internal API units before they are set. Parameters
                                // stored as strings or element ids are left unchanged.
                                case StorageType.Double:
                                    double value = Convert.ToDouble(parameterWithCategory.Parameter.Value);
                                    var convertedValue = UnitUtilities.MyUnit.CovertToAPI(value, parameterWithCategory.Parameter.ValueDUT);
                                    prm.Set(convertedValue);
                                    break;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the file at _normativePath. Any exception, including a null path, is logged and
        /// turned into a null return. The new instance is created only to pass its type to the
        /// serializer.
        /// </summary>
        private ParameterDefinitions DeserializeXml()
        {
            try
            {
                var parameterDefinitions = new ParameterDefinitions();
                parameterDefinitions = Serializer.DeserializeXml(parameterDefinitions.GetType(), _normativePath) as ParameterDefinitions;
                return parameterDefinitions;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" DeserializeXml()  ", e);
            }

            return null;
        }

        /// <summary>
        /// Builds one row per definition, with the categories joined by ";" and a trailing
        /// semicolon, for example "OST_Walls;OST_Doors;". It can also store the definition object
        /// itself in a typed column. When Parameters is null, the exception is logged and null is
        /// returned.
        /// </summary>
        public DataTable ToDataTable(bool addParameterDefinitionObject)
        {

            DataTable parameters;

            try
            {
                parameters = new DataTable();
                parameters.Columns.Add("Name");
                parameters.Columns.Add("Categories");

                if (addParameterDefinitionObject)
                {
                    parameters.Columns.Add("ParameterDefinition", typeof(ParameterDefinition));
                }

                foreach (var p in Parameters)
                {
                    var dr = parameters.NewRow();
                    dr["Name"] = p.Name;
                    if (addParameterDefinitionObject)
                    {
                        dr["ParameterDefinition"] = p;
                    }
                    var cat = "";
                    foreach (var c in p.Categories)
                    {
                        cat += c.Id.ToString() + ";";
                    }
                    dr["Categories"] = cat;
                    parameters.Rows.Add(dr);
                }

                return parameters;

            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" ToDataTable()  ", e);
            }

            return null;
            
        }

        /// <summary>
        /// Проверка наличия параметров в проекте
        /// </summary>
        /// <param name="notFoundData"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool CheckParameters(out DataTable notFoundData, ref string message)
        {
            // Both outputs are reset first, so callers never see values from an earlier call.
            message = null;
            notFoundData = null;

            try
            {
                notFoundData = new DataTable();
                notFoundData.Columns.Add("ParameterDefinition", typeof(ParameterDefinition));
                notFoundData.Columns.Add("Name");
                notFoundData.Columns.Add("Categories");
                notFoundData.Columns.Add("NotFoundType");
                notFoundData.Columns.Add("Comments");

                // With no definitions loaded, the table stays empty and the method returns false.
                if (Parameters != null)
                {
                    var map = _document.ParameterBindings;
                    

                    foreach (var pd in Parameters)
                    {
                        CategorySet cats = null;
                        // Looks up the document binding for the name and also returns the
                        // categories it is bound to.
                        var definition = SharedParameters.GetParametersDefinition(map, pd.Name, out cats);

                        if (definition == null)
                        {
                            // A parameter that is not bound at all is reported with every one of
                            // its categories.
                            var categories1 = "";
                            foreach (var cat in pd.Categories)
                            {
                                categories1 += cat.Id.ToString() + ";";
                            }
                            AddRow(ref notFoundData, pd, categories1, "0_NotCreated");
                            continue;
                        }

                        // A bound parameter is reported only with the categories its binding
                        // lacks. If none are missing, it adds no row.
                        var categories = "";
                        foreach (var cat in pd.Categories)
                        {
                            if (!HaveCategory(cat, cats))
                            {
                                categories += cat.Id.ToString() + ";";
                            }
                        }
                        if (!string.IsNullOrEmpty(categories))
                        {
                            AddRow(ref notFoundData, pd, categories, "1_HaveNotCategories");
                        }
                    }

                    // true is returned only when every definition is bound with all of its
                    // categories. Every other path returns false.
                    if (notFoundData.Rows.Count == 0)
                    {
                        return true;
                    }

                    // The two type strings used as filters must match the ones that AddRow is
                    // given above.
                    var dv = new DataView(notFoundData, "NotFoundType = '0_NotCreated'", "", DataViewRowState.CurrentRows);
                    foreach (DataRowView drv in dv)
                    {
                        drv["Comments"] = Tallenex.Mui.Localization.GetString("messageParameterNotCreated");
                    }
                    var dv2 = new DataView(notFoundData, "NotFoundType = '1_HaveNotCategories'", "", DataViewRowState.CurrentRows);
                    foreach (DataRowView drv2 in dv2)
                    {
                        var pd = drv2["ParameterDefinition"] as ParameterDefinition;
                        // Decides whether the partly bound parameter is a project parameter or a
                        // shared parameter, and reports it as unknown when the state cannot be
                        // decided.
                        var state = pd.IsProjectParameter(_document, pd.Name);
                        drv2["Comments"] = state.ToString();
                        if (state == TriState.True)
                        {
                            drv2["Comments"] = Tallenex.Mui.Localization.GetString("globalCaptionProjectParameter");
                        }
                        else if (state == TriState.False)
                        {
                            drv2["Comments"] = Tallenex.Mui.Localization.GetString("globalCaptionSharedParameter");
                        }
                        else
                        {
                            drv2["Comments"] = Tallenex.Mui.Localization.GetString("messageCannotCheck");
                        }

                        // message001 marks that some parameter is a project parameter.
                        if (state == TriState.True)
                        {
                            message = Tallenex.Mui.Localization.GetString("message001");
                        }

                    }
                    // When at least one parameter is not created at all, message002 replaces any
                    // message001 set above.
                    if (dv.Count == 0)
                    {
                        dv = null;
                        GC.Collect();
                    }
                    else
                    {
                        message = Tallenex.Mui.Localization.GetString("message002");
                    }
                    
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" CheckParameters()  ", e);
            }
            return false;
        }

        /// <summary>
        /// Fills every column except Comments, which CheckParameters sets afterwards for each type
        /// of row.
        /// </summary>
        private void AddRow(ref DataTable notFoundData, ParameterDefinition pd, string categories1, string NotFoundType)
        {
            var row = notFoundData.NewRow();
            row["ParameterDefinition"] = pd;
            row["Name"] = pd.Name;
            row["Categories"] = categories1;
            row["NotFoundType"] = NotFoundType;

            notFoundData.Rows.Add(row);
        }

        /// <summary>
        /// Compares the integer id of each bound Revit category with the numeric value of the
        /// definition's BuiltInCategory. An empty set gives false.
        /// </summary>
        private bool HaveCategory(Category category, CategorySet categories)
        {
            foreach (Autodesk.Revit.DB.Category cat in categories)
            {
                if (cat.Id.IntegerValue == (int) category.Id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first definition whose name matches exactly, with case counted. It returns
        /// null when there is no match, and also when Parameters is null, because that exception is
        /// caught and logged.
        /// </summary>
        public ParameterDefinition GetParameter(string name)
        {
            try
            {
                foreach (var pd in Parameters)
                {
                    if (pd.Name == name)
                    {
                        return pd;
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetParameter(string name)  ", e);
            }

            return null;
        }


        #endregion
    }
}
