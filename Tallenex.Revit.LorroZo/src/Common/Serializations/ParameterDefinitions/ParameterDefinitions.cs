/*
 * Reads a list of parameter definitions from an XML file in a library folder and creates them as
 * shared parameters bound to Revit categories. It can also run table-driven parameter setup, check
 * which definitions are missing from the document, and fill values on elements. The library
 * folder, the XML file name and the shared parameter file name are stored first, through the
 * constructors or `InitFolders`. The active document comes from `ExternalCommandData` through
 * `InitCommandData`. Most methods that touch the model need both, so an instance from the
 * parameterless constructor only serves as a deserialization target. Failures are mostly caught,
 * logged through `DebugUtilities` and turned into null, false or a skipped item.
 */
using System;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.UnitUtilitiesLD;
using Microsoft.VisualBasic;
using System.Linq;
using Tallenex.Gui.Forms;
using Tallenex.Revit.LorroZo.Control;
using Tallenex.Revit.LorroZo;
using Tallenex.Revit.LorroZo.Common.Controls.DataReader;
using Tallenex.Revit.LorroZo.Common.Controls.DataReaderData;
using Tallenex.Revit.LorroZo.Common.Normatives;

namespace Tallenex.Revit.LorroZo.Common.Serializations.ParameterDefinitions
{
    public class ParameterDefinitions
    {
        /// <summary>
        /// Definitions filled in by XML deserialization; methods that iterate it throw on null,
        /// except `CheckParameters`, which guards it.
        /// </summary>
        public List<ParameterDefinition> Parameters;

        private string _builtInParametersFileName;

        private string _fileName;

        private string _libraryLocation;

        private string _normativePath;

        /// <summary>
        /// Group name passed to `SharedParameters.CreateSharedParametersNew`; the command-data
        /// constructor always leaves it as "Default".
        /// </summary>
        private string _parametersGroup = "Default";

        private ExternalCommandData _commandData;
        private Document _document;

        public ParameterDefinitions()
        {
        }

        /// <summary>
        /// Stores paths and group only; `_document` stays null, so model-touching methods need
        /// `InitCommandData` or a method that calls it first.
        /// </summary>
        public ParameterDefinitions(string libraryLocation, string builtInParametersFileName,
            string sharedParametersFileName, string parametersGroup)
        {
            InitFolders(libraryLocation, builtInParametersFileName, sharedParametersFileName);
            _parametersGroup = parametersGroup;
        }

        public ParameterDefinitions(ExternalCommandData commandData, string libraryLocation, string builtInParametersFileName,
            string sharedParametersFileName)
            : this(libraryLocation, builtInParametersFileName, sharedParametersFileName, "Default")
        {
            // Runs after the chained constructor, so paths and group are already set when the
            // document is captured.
            InitCommandData(commandData);
        }

        private void InitCommandData(ExternalCommandData commandData)
        {
            _commandData = commandData;
            // Reads the active document, so an open document in the Revit UI is a precondition.
            _document = _commandData.Application.ActiveUIDocument.Document;
        }

        private void InitFolders(string libraryLocation, string builtInParametersFileName,
            string sharedParametersFileName)
        {
            _builtInParametersFileName = builtInParametersFileName;
            _fileName = sharedParametersFileName;
            _libraryLocation = libraryLocation;

            // `_normativePath` is built only when both parts are non-empty; otherwise it stays
            // null and the private `DeserializeXml` fails, logs and returns null.
            if (!string.IsNullOrEmpty(_libraryLocation) && !string.IsNullOrEmpty(_builtInParametersFileName))
                _normativePath = Path.Combine(_libraryLocation, _builtInParametersFileName);
        }

        /// <summary>
        ///     Обертка десериализации
        /// </summary>
        /// <returns></returns>
        public static ParameterDefinitions DeserializeXml(ExternalCommandData commandData, string libraryLocation,
            string builtInParametersFileName, string sharedParametersFileName)
        {
            // The constructor already sets paths and document; the two calls below set them again
            // with the same arguments.
            ParameterDefinitions p = new ParameterDefinitions(commandData, libraryLocation, builtInParametersFileName,
                sharedParametersFileName);

            p.InitFolders(libraryLocation, builtInParametersFileName, sharedParametersFileName);
            p.InitCommandData(commandData);
            // Returns null when the XML file cannot be read, and the wrapper then returns null
            // to the caller.
            ParameterDefinitions pd = p.DeserializeXml();
            if (pd == null)
                return null;
            // The instance returned by the serializer is separate from `p`, so the paths and
            // document are applied to it here, giving the caller an object ready for
            // `CheckParameters` and the create methods.
            pd.InitFolders(libraryLocation, builtInParametersFileName, sharedParametersFileName);
            pd.InitCommandData(commandData);

            return pd;
        }

        public void CreateParameters4BuildingEnergy(ExternalCommandData commandData)
        {
            // Sets the document directly; the two create calls below also call `InitCommandData`
            // with the same command data.
            _document = commandData.Application.ActiveUIDocument.Document;

            //Создание параметров имеющихся в xml   определены  Xml
            CreateParametersFromXml(commandData);

            //Создание параметров имеющихся в txt
            CreateParametersFromTxt(commandData, true);

            // Zero degrees Celsius in the API's internal temperature unit, used as the default for
            // spaces whose parameter has no value yet.
            double val = MyUnit.CovertToAPI(0d, DisplayUnitType.DUT_CELSIUS);


            // Runs after the XML and table passes, so a space parameter created there is found and
            // only filled, not created again.
            CreateParametersSpecial(BuiltInCategory.OST_MEPSpaces, EnergyParametersConstants.Teta_it_ParameterName,
                                    ParameterType.HVACTemperature,
                                    BuiltInParameterGroup.PG_ENERGY_ANALYSIS, val, false);
        }

        /// <summary>
        /// Creates the parameter on demand for a category and writes `value` only into elements
        /// where it has no value, so existing values are never overwritten.
        /// </summary>
        public void CreateParametersSpecial(BuiltInCategory category, string parameterName,
            ParameterType pt, BuiltInParameterGroup pg
            , object value, bool regenerate = false
            )
        {
            List<Element> els = _document.GetElementsOfCategory(category);

            if (els == null)
                return;

            if (els.Count == 0)
                return;

            // Allows creation at most once per call: after one creation attempt, later elements
            // missing the parameter are not retried.
            bool first = false;
            foreach (Element el in els)
            {
                Parameter param;
                // Example with three spaces where the first lacks the parameter: it is read as
                // null, so the parameter is created, the document regenerated and the loop
                // re-reads it. `first` is now true, so the loop exits after the next read for
                // every later element.
                while (true)
                {
                    param = el.GetParameter(parameterName);
                    if (first || param != null)
                        break;

                    CreateParameter(parameterName, category, pt, pg);
                    DocumentManager.RegenerateDocument(_document);

                    first = true;
                }

                // Reached when the parameter is still missing after creation; the whole element
                // loop stops and any remaining elements are left unfilled.
                if (param == null)
                    break;

                if (!param.HasValue)
                    param.SetParameterValue(value);
            }

            // Each creation already regenerates; this optional pass covers values set without
            // creating anything.
            if (regenerate)
                DocumentManager.RegenerateDocument(_document);
        }

        /// <summary>
        /// Binds one shared parameter to a single category, using the stored shared parameter file
        /// and group, then regenerates so elements expose it.
        /// </summary>
        public void CreateParameter(string name, BuiltInCategory cat,
            ParameterType parameterType, BuiltInParameterGroup builtInParameterGroup)
        {
            Categories categories = _document.Settings.Categories;

            Dictionary<string, SharedParameters.Definition> definitions =
                new Dictionary<string, SharedParameters.Definition>();

            CategorySet categorySetBuilding = _document.Application.Create.NewCategorySet();
            // `categories.get_Item` resolves the built-in category in this document; the set holds
            // exactly one category.
            categorySetBuilding.Insert(categories.get_Item(cat));

            SharedParameters.Definition def01 = new SharedParameters.Definition(name, parameterType,
                categorySetBuilding, builtInParameterGroup);

            definitions.Add(def01.Name, def01);

            SharedParameters.CreateSharedParametersNew(_document,
                _fileName, _parametersGroup, definitions, false, true, false);
            Utilities.Utilities.RegenerateDocument(_document);
        }

        /// <summary>
        /// Logs the names of library definitions that match entries in the AppDomain "vzDebug"
        /// string list; each match is written once per matching debug entry.
        /// </summary>
        private void ProceedDebugInfo()
        {
            ParameterDefinitions libraryParameters = DeserializeXml();
            List<string> dbgStrings = AppDomain.CurrentDomain.GetData("vzDebug") as List<string>;
            foreach (string sParameter in dbgStrings)
                foreach (ParameterDefinition oParameter in libraryParameters.Parameters)
                    if (oParameter.Name == sParameter)
                        DebugUtilities.WriteLine(oParameter.Name);
        }

        /// <summary>
        /// Captures the document first, because the UIDocument overload reads paths from this
        /// instance but binds through the UIDocument passed to it.
        /// </summary>
        public void CreateParametersFromXml(ExternalCommandData commandData)
        {
            InitCommandData(commandData);
            CreateParametersFromXml(commandData.Application.ActiveUIDocument);
        }

        ///  <summary>
        ///      Создание параметров из таблиц с учетом создания спец колонок
        ///  </summary>
        ///  <param name="commandData"></param>
        ///  <param name="initElements"></param>
        public void CreateParametersFromTxt(ExternalCommandData commandData, bool initElements)
        {
            // The progress window is hidden at the end even when the outer try catches an
            // exception, since the closing calls sit after the catch.
            ProgressUtilities.Show(Mui.Localization.GetString("globalCaptionProceedingData"));
            try
            {
                InitCommandData(commandData);

                NormativeData nd = new NormativeData(_commandData, _libraryLocation, null);

                // Table of normative files in the library whose names use the "SP_A_" prefix; each
                // row supplies a "FullPath" read below.
                DataTable tableInfo = nd.GetNormativeFilesDataTable(_libraryLocation, "SP_A_");

                Progress.ProgressInit(tableInfo.Rows.Count);


                foreach (DataRow row in tableInfo.Rows)
                {
                    try
                    {
                        Progress.ProgressNext();

                        string fullPath = row["FullPath"].ToString();

                        // Parses the file name into a category and other data; files it cannot
                        // parse return null and are skipped.
                        FileNameInfoData fnid = FileNameInfoData.Init(fullPath);

                        if (fnid == null)
                            continue;

                        //Поулчим все элементы данной категории
                        List<Element> e = null;

                        // The element list is gathered only when requested. Project Information is
                        // skipped, leaving `e` null so the form keeps its own element list.
                        if (initElements)
                        {
                            try
                            {
                                if (fnid.Category != BuiltInCategory.OST_ProjectInformation)
                                {
                                    e = new FilteredElementCollector(_document)
                                        .OfCategory(fnid.Category)
                                        .WhereElementIsNotElementType().ToList();
                                }
                            }
                            catch
                            {
                            }
                        }

                        // One form per file, configured to run unattended: buttons disabled, only
                        // yellow fields, project-info filter, tooltips and auto run. It is opened
                        // modally and disposed before the next file.
                        GeneralParameterCreatorForm f =
                            new GeneralParameterCreatorForm(commandData, "", true, 0d);

                        //Запрет вывода сообщений
                        f.DisableButtons = true;

                        //Вывод только желтых данных
                        f.InsertOnlyYellowFieldsToConfigure = true;

                        //фильтры
                        f.dataReader.UseProjectInfoFilter = true;

                        f.CreateParametersToolTips = true;

                        f.AutoRun = true;

                        if (e != null)
                            f._elementsList = e;

                        //Открытие файла
                        f.dataReader.OpenFileFromString(fullPath);

                        f.ShowDialog();
                        f.Dispose();
                        f = null;

                        // Regenerates after each file so parameters created by one table are
                        // visible to the next.
                        Utilities.Utilities.RegenerateDocument(_document);

                        GC.Collect();
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            Progress.ProgressMargue();
            Progress.Hide();
        }


        /// <summary>
        ///     Создание общих параметров из xml
        /// </summary>
        public void CreateParametersFromXml(UIDocument document)
        {
            // Reads a fresh copy from `_normativePath` rather than using `Parameters` on this
            // instance.
            ParameterDefinitions libraryParameters = DeserializeXml();

            if (libraryParameters == null)
                return;

            Autodesk.Revit.DB.Categories catList = document.Document.Settings.Categories;

            Dictionary<string, SharedParameters.Definition> definitions =
                new Dictionary<string, SharedParameters.Definition>();


            // All definitions are collected first and bound in one call after the loop.
            foreach (ParameterDefinition parameterDefinition in libraryParameters.Parameters)
            {
                // A definition whose category lookup fails, or whose name was already added, is
                // skipped silently and left out of the batch.
                try
                {
                    //Определяем в какие категории записывать создаваемый параметр
                    CategorySet categorySetBuilding = document.Document.Application.Create.NewCategorySet();

                    foreach (Category category in parameterDefinition.Categories)
                        categorySetBuilding.Insert(catList.get_Item(category.Id));

                    SharedParameters.Definition def01 = new SharedParameters.Definition(
                        parameterDefinition.Name,
                        parameterDefinition.ParameterType,
                        categorySetBuilding,
                        parameterDefinition.ParameterGroup);

                    definitions.Add(def01.Name, def01);
                }
                catch (Exception)
                {
                }
            }

            // Runs even when every definition was skipped, passing an empty dictionary.
            SharedParameters.CreateSharedParametersNew(document.Document,
                _fileName, _parametersGroup, definitions, false, true, false);
            Utilities.Utilities.RegenerateDocument(document.Document);
        }

        /// <summary>
        /// Lays the list out flat: for a parameter with two categories, the table gets one row with
        /// its name and an empty category, then two rows each with an empty name and one category
        /// id.
        /// </summary>
        private void Export2Excel(ParameterDefinitions oParameterDefinitions)
        {
            DataTable dt = new DataTable();

            dt.Columns.Add("ParamName");
            dt.Columns.Add("Category");

            foreach (ParameterDefinition oParameter in oParameterDefinitions.Parameters)
            {
                dt.Rows.Add(oParameter.Name);

                foreach (Category cCategory in oParameter.Categories)
                    dt.Rows.Add("", cCategory.Id.ToString());
            }

            Export.Excel.ExportToExcel(dt);
        }

        /// <summary>
        /// Writes each definition's `Value` into every non-type element of each category it lists,
        /// converting doubles from the definition's display unit to API units.
        /// </summary>
        private void UpdateParametersValue(Document document, ParameterDefinitions oParameterDefinitions)
        {
            //Обновление общих параметров
            //Выборка категорий для которых существует общий параметр
            List<BuiltInCategory> builtInCategories = oParameterDefinitions.Parameters
                .SelectMany(p => p.Categories, (p, c) => c.Id).Distinct().ToList();

            foreach (BuiltInCategory id in builtInCategories)
            {
                FilteredElementCollector col = new FilteredElementCollector(document);
                col.OfCategory(id)
                    .WhereElementIsNotElementType();

                // Rebuilt for each category: every parameter paired with each of its categories,
                // then filtered to pairs for the current category.
                var list = from p in oParameterDefinitions.Parameters
                    from c in p.Categories
                    select new
                    {
                        p, c
                    };

                list = list.Where(a => a.c.Id == id);

                var pd = list.Select(a =>
                    new
                    {
                        Name = a.p.Name,
                        Parameter = a.p,
                        Category = a.c
                    })
                    .ToList();

                // Each definition that lists the element's category is applied to the element.
                foreach (Element element in col)
                {
                    foreach (var q in pd)
                    {
                        try
                        {
                            Parameter parameter = element.GetParameter(q.Parameter.Name);

                            // Only integer and double storage is written; other storage types fall
                            // through untouched. A missing parameter or a value that fails
                            // conversion or `Set` throws, and the catch skips just that
                            // element-parameter pair.
                            switch (parameter.StorageType)
                            {
                                case StorageType.Integer:
                                    int valueSP = Convert.ToInt32(q.Parameter.Value);
                                    parameter.Set(valueSP);
                                    break;

                                case StorageType.Double:
                                    double valueSPd = Convert.ToDouble(q.Parameter.Value);
                                    // Treats the stored value as being in `ValueDUT` display
                                    // units; for example, a value in degrees Celsius is converted
                                    // before `Set`.
                                    double mpfUnitValue = MyUnit.CovertToAPI(valueSPd, q.Parameter.ValueDUT);
                                    parameter.Set(mpfUnitValue);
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
        /// Returns a new instance read from `_normativePath`, or null when the path is null, the
        /// file is unreadable or the result is not a `ParameterDefinitions`.
        /// </summary>
        private ParameterDefinitions DeserializeXml()
        {
            try
            {
                // This instance only supplies the type for the serializer; the assignment on the
                // next line replaces it.
                ParameterDefinitions newParameterDefinitions = new ParameterDefinitions();
                newParameterDefinitions = Serializer.DeserializeXml(newParameterDefinitions.GetType(), _normativePath) as ParameterDefinitions;
                return newParameterDefinitions;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeserializeXml()  ", ex);
            }
            return null;
        }

        /// <summary>
        ///     Получение таблицы
        /// </summary>
        /// <param name="addParameterDefinitionObject"></param>
        /// <returns></returns>
        public DataTable ToDataTable(bool addParameterDefinitionObject)
        {
            try
            {
                DataTable notFoundData = new DataTable();
                notFoundData.Columns.Add("Name");
                notFoundData.Columns.Add("Categories");

                if (addParameterDefinitionObject)
                    notFoundData.Columns.Add("ParameterDefinition", typeof(ParameterDefinition));

                foreach (ParameterDefinition pd in Parameters)
                {
                    DataRow dr = notFoundData.NewRow();
                    dr["Name"] = pd.Name;

                    if (addParameterDefinitionObject)
                        dr["ParameterDefinition"] = pd;

                    // Categories are joined with a trailing separator; two categories give
                    // "OST_Walls;OST_Doors;".
                    string categories1 = "";
                    foreach (Category category in pd.Categories)
                        categories1 += category.Id + ";";

                    dr["Categories"] = categories1;
                    notFoundData.Rows.Add(dr);
                }

                return notFoundData;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ToDataTable()  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns true only when every definition exists in the document's bindings with all of
        /// its categories. Otherwise it returns false, and `notFoundData` lists the problems, using
        /// "0_NotCreated" for unbound names and "1_HaveNotCategories" for bound parameters lacking
        /// some categories. If `Parameters` is null, the table stays empty but false is still
        /// returned.
        /// </summary>
        public bool CheckParameters(out DataTable notFoundData, ref string message)
        {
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

                // Reading `_document.ParameterBindings` needs a document already set through
                // `InitCommandData`, otherwise the catch logs and returns false.
                if (Parameters != null)
                {
                    BindingMap map = _document.ParameterBindings;
                    foreach (ParameterDefinition pd in Parameters)
                    {
                        Definition definition = null;
                        CategorySet categorySet = null;

                        // Looks the name up in the binding map and returns the categories it is
                        // bound to through `categorySet`.
                        definition = SharedParameters.GetParametersDefinition(map, pd.Name, out categorySet);

                        if (definition == null)
                        {
                            //Параметр не создан
                            string categories1 = "";
                            foreach (Category category in pd.Categories)
                                categories1 += category.Id + ";";

                            AddRow(ref notFoundData, pd, categories1, "0_NotCreated");
                        }
                        else
                        {
                            string categories1 = "";

                            // Only the categories missing from the binding are listed, so a fully
                            // bound parameter adds no row.
                            foreach (Category category in pd.Categories)
                            {
                                if (!HaveCategory(category, categorySet))
                                    categories1 += category.Id + ";";
                            }

                            if (!string.IsNullOrEmpty(categories1))
                                AddRow(ref notFoundData, pd, categories1, "1_HaveNotCategories");
                        }
                    }

                    if (notFoundData.Rows.Count == 0)
                        return true;

                    // The filter strings match the type codes written by `AddRow` and must stay in
                    // step with them.
                    DataView dv = new DataView(notFoundData, "NotFoundType = '0_NotCreated'", "",
                        DataViewRowState.CurrentRows);

                    foreach (DataRowView rv in dv)
                        rv["Comments"] = Mui.Localization.GetString("messageParameterNotCreated");

                    DataView dv2 = new DataView(notFoundData, "NotFoundType = '1_HaveNotCategories'", "",
                        DataViewRowState.CurrentRows);

                    foreach (DataRowView rv in dv2)
                    {
                        ParameterDefinition pd = rv["ParameterDefinition"] as ParameterDefinition;

                        // A three-state check: true for a project parameter, false for a shared
                        // parameter, and anything else when it cannot be decided; each result maps
                        // to a localized comment.
                        TriState result = pd.IsProjectParameter(_document, pd.Name);

                        rv["Comments"] = result.ToString();

                        if (result == TriState.True)
                            rv["Comments"] = Mui.Localization.GetString("globalCaptionProjectParameter");
                        else if (result == TriState.False)
                            rv["Comments"] = Mui.Localization.GetString("globalCaptionSharedParameter");
                        else
                            rv["Comments"] = Mui.Localization.GetString("messageCannotCheck");

                        // Set while scanning missing-category rows, but the check below replaces
                        // it when any parameter is not created at all.
                        if (result == TriState.True)
                        {
                            message = Mui.Localization.GetString("message001");
                        }
                    }

                    // Not-created parameters take priority in `message` over the project-parameter
                    // notice.
                    if (dv.Count != 0)
                        message = Mui.Localization.GetString("message002");

                    if (dv.Count == 0)
                    {
                        dv = null;
                        GC.Collect();
                    }
                }


                return false;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" CheckParameters()  ", ex);
            }

            return false;
        }


        /// <summary>
        /// Fills all columns except "Comments", which `CheckParameters` fills later through the
        /// filtered views.
        /// </summary>
        private void AddRow(ref DataTable notFoundData, ParameterDefinition pd, string categories1, string NotFoundType)
        {
            DataRow dr = notFoundData.NewRow();
            dr["ParameterDefinition"] = pd;
            dr["Name"] = pd.Name;
            dr["Categories"] = categories1;
            dr["NotFoundType"] = NotFoundType;

            notFoundData.Rows.Add(dr);
        }

        /// <summary>
        /// Matches by numeric id: the definition's built-in category is cast to int and compared
        /// with each bound category's `IntegerValue`.
        /// </summary>
        private bool HaveCategory(Category category, CategorySet categories)
        {
            foreach (Autodesk.Revit.DB.Category cat in categories)
                if (cat.Id.IntegerValue == (int) category.Id)
                    return true;

            return false;
        }

        /// <summary>
        ///     Возвращает параметр по имени
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ParameterDefinition GetParameter(string name)
        {
            try
            {
                foreach (ParameterDefinition item in Parameters)
                {
                    if (item.Name == name)
                        return item;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetParameter(string name)  ", ex);
            }

            return null;
        }
    }
}
