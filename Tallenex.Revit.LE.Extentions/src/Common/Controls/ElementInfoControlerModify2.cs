/*
 * Builds the catalogue of fields and groups that an element-properties table can show, loads or
 * creates the user's saved choice of fields and groups, and converts that choice into group flags.
 * GetFilter does most of the work. It assembles a fixed set of built-in fields, appends
 * user-chosen parameters read from the selected-parameters XML file, and then reads the stored
 * field/group selection, writing defaults when none exists. Two file names, one for grouping and
 * one for selected parameters, are the shared state. Init, which the parameterized constructor
 * also calls, sets them, and GetFilter reads them. GetCategorySelectedParameterXmlFile picks a
 * per-category file name, GetAgregattedGroups points a controller at that file and maps group
 * names to flags, and CheckFilterSelected4Delete lists selected fields that are missing from a
 * given parameter list. When DefaultConfiguration is set, creating the defaults is handed to it
 * instead of the built-in fallbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using ElementFilter = Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.ElementFilter;
using Group = Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.Group;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Mechanical;
using System.Xml.Serialization;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;
namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// Контроллер формы настроек для отображения таблицы свойств элементов (6 Table Selected Parameters Settings)
    /// </summary>
    public partial class ElementInfoControlerModify2: ElementInfoControler
    {
        /// <summary>
        /// Конфигурация плагина для выбора данных для группировок полей при отображении их в таблице свойств
        /// </summary>
        public Modify2.Controllers.DefaultConfigurationControler DefaultConfiguration;

        /// <summary>
        /// Расположение библиотеки плагина
        /// </summary>
        public string LibraryLocation;
        /// <summary>
        /// When this list is non-null and non-empty, DefaultColumnsInitialization writes it as the
        /// default selected-parameter list, and GetAgregattedGroups copies it onto the controller
        /// it configures. When it is null or empty, the fallback is the single Mark parameter.
        /// </summary>
        public List<ParameterInfo> FormDefaultParameters;

        /// <summary>
        /// Имя сериализационного файла фильтра для группировки полей (значение передаётся при создании объекта)
        /// </summary>
        public string groupingFileName = "grouping_Default.xml";

        /// <summary>
        /// Имя сериализованного списка выбранных пользователем параметров (для отображения в группе "Selected Parameters") (по умолчанию его нет - будет создан заново!)
        /// </summary>
        public string selectedParametersFileName = "sp_Default.xml";

        #region Конструкторы
        /// <summary>
        /// Стандартный конструктор контроллера
        /// </summary>
        public ElementInfoControlerModify2() 
        {
        }

        /// <summary>
        /// Конструктор контроллера
        /// </summary>
        /// <param name="serializationName">Имя файла фильтра (обычно grouping_Default.xml)</param>
        /// <param name="selectedParametersFileName">Имя файла выбранных параметров</param>
        /// <param name="defaultParameters">Список выбираемых параметров по умолчанию, если список выбранных пуст</param>
        public ElementInfoControlerModify2(string serializationName, string selectedParametersFileName, List<ParameterInfo> defaultParameters = null)
        {
            // A null or empty argument keeps the file name from the field initializer, so this
            // overload with nulls behaves like the parameterless constructor.
            Init(serializationName, selectedParametersFileName);
        }

        #endregion

        #region Методы

        #region Инициализация

        /// <summary>
        /// Инициализация
        /// </summary>
        public void Init(string serializationName, string selectedParametersFileName) 
        {
            // Each name is replaced only when non-empty. A later call with an empty argument
            // therefore keeps whatever name an earlier call set rather than resetting it to the
            // default.
            if (!string.IsNullOrEmpty(serializationName))
            {
                this.groupingFileName = serializationName;
            }
            if (!string.IsNullOrEmpty(selectedParametersFileName))
            {
                this.selectedParametersFileName = selectedParametersFileName;
            }
        }
        #endregion

        #region Фильтрация
        /// <summary>
        /// Метод получения сериализованных файлов с данными фильтров (полей и групп выбираемых и выбранных)
        /// </summary>
        /// <param name="filter">фильтр содержащий данные допустимых полей (выбираемых) и групп</param>
        /// <param name="filterSelected">фильтр содержащий данные выбранных полей и групп для отображения в табилице</param>
        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected) 
        {
            #region Инициализация переменных
            // Both outputs start as null, so any failure before the filter is assigned leaves the
            // caller with two nulls.
            filter = null;
            
            filterSelected = null;
            #endregion

            // A catch-all wraps the whole build and swallows every error. Callers must therefore
            // expect either null outputs or a filter paired with a null selection.
            try
            {
                ElementFilter f = new ElementFilter();
                f.Fields = new List<Field>();
                f.Groups = new List<Group>();
                // The grouping file name is carried on the filter object that DeserializeSelected
                // and SerializeSelected are later called on.
                f.SerializationName = this.groupingFileName;

                #region Добавление всех этапов и групп
                //Этапы инициализации всех возможных полей для выбора (с указанием групп для этих полей)
                //Общие параметры
                Group grCommon2 = new Group();
                // Groups are added in this order, which fixes their order in the list. These Name
                // strings are the exact values GetAgregattedGroups compares to choose flags;
                // "Selected Parameters" has no flag there.
                grCommon2.Name = "Architectural";
                grCommon2.mlCode = "globalCaptionArchitectural";
                f.Groups.Add(grCommon2);

                Group grCommon = new Group();
                grCommon.Name = "Common";
                grCommon.mlCode = "globalCaptionCommon";
                f.Groups.Add(grCommon);

                Group grCommon5 = new Group();
                grCommon5.Name = "Mechanical";
                grCommon5.mlCode = "globalCaptionMechanical";
                f.Groups.Add(grCommon5);

                Group grCommon6 = new Group();
                grCommon6.Name = "Costs";
                grCommon6.mlCode = "globalCaptionCosts";
                f.Groups.Add(grCommon6);

                Group grCommon3 = new Group();
                grCommon3.Name = "Host";
                grCommon3.mlCode = "globalCaptionHost";
                f.Groups.Add(grCommon3);

                Group grСommon4 = new Group();
                // This group receives one field per entry of the selected-parameters file, or
                // nothing when the defaults path is taken.
                grСommon4.Name = "Selected Parameters";
                grСommon4.mlCode= "globalCaptionSelectedParemeters";
                f.Groups.Add(grСommon4);

                Group grCommon7 = new Group();
                grCommon7.Name = "Assembly";
                grCommon7.mlCode = "globalCaptionAssembly";
                f.Groups.Add(grCommon7);

                #endregion

                #region Добавление всех полей и указание по каким группам фильтровать
                //Document
                Field categoryName = new Field();
                categoryName.Name = "Document";
                categoryName.mlCode = "globalCaptionDocument";
                categoryName.GroupCollection = new List<string>();
                // A field records its group membership by the group's Name string, not by
                // reference, so the group names act as keys.
                categoryName.GroupCollection.Add(grCommon.Name);

                //Указание порядка элементов
                categoryName.fieldOrderIndex = new List<FieldOrderParameter>();
                    // Document is the only built-in field given an explicit order entry: position
                    // 0 within the Common group.
                    FieldOrderParameter categoryNameOrderIndex = new FieldOrderParameter(categoryName.Name, grCommon.Name, 0);
                    categoryName.fieldOrderIndex.Add(categoryNameOrderIndex);
                f.Fields.Add(categoryName);

                //Level
                Field levelName = new Field();
                levelName.Name = "Level";
                levelName.mlCode = "globalCaptionLevel";
                levelName.GroupCollection = new List<string>();
                levelName.GroupCollection.Add(grCommon.Name);
                f.Fields.Add(levelName);

                //Category
                Field category = new Field();
                category.Name = "Category";
                category.mlCode = "globalCaptionCategory";
                category.GroupCollection = new List<string>();
                category.GroupCollection.Add(grCommon.Name);
                f.Fields.Add(category);

                //Family
                Field family = new Field();
                family.Name = "Family";
                family.mlCode = "globalCaptionFamily";
                family.GroupCollection = new List<string>();
                family.GroupCollection.Add(grCommon.Name);
                f.Fields.Add(family);

                //Type
                Field type = new Field();
                type.Name = "Type";
                type.mlCode = "globalCaptionType";
                type.GroupCollection = new List<string>();
                type.GroupCollection.Add(grCommon.Name);
                f.Fields.Add(type);

                //TypeMark
                Field typeMark = new Field();
                typeMark.Name = "Type Mark";
                typeMark.mlCode = "globalCaptionTypeMark";
                typeMark.GroupCollection = new List<string>();
                typeMark.GroupCollection.Add(grCommon.Name);
                f.Fields.Add(typeMark);

                //Phase
                Field phase = new Field();
                phase.Name = "Phase";
                phase.mlCode = "globalCaptionPhase";
                phase.GroupCollection = new List<string>();
                phase.GroupCollection.Add(grCommon.Name);
                f.Fields.Add(phase);

                //Mark
                Field mark = new Field();
                mark.Name = "Mark";
                mark.mlCode = "globalCaptionMark";
                mark.GroupCollection = new List<string>();
                mark.GroupCollection.Add(grCommon.Name);
                f.Fields.Add(mark);

                //Id
                Field id = new Field();
                id.Name = "Id";
                id.mlCode = "globalCaptionId";
                id.GroupCollection = new List<string>();
                id.GroupCollection.Add(grCommon.Name);
                f.Fields.Add(id);

                // Уровень вложенности семейства для элементов
                Field NEstLevel = new Field();
                NEstLevel.Name = "NestLevel";
                NEstLevel.mlCode = "globalCaptionNestLevel";
                NEstLevel.GroupCollection = new List<string>();
                NEstLevel.GroupCollection.Add(grCommon.Name);
                f.Fields.Add(NEstLevel);


                //Mechanical
                Field sysType = new Field();
                sysType.Name = "System Type";
                sysType.mlCode = "globalCaptionSystemType";
                sysType.GroupCollection = new List<string>();
                // Mechanical fields are keyed to the Mechanical group through its name.
                sysType.GroupCollection.Add(grCommon5.Name);
                f.Fields.Add(sysType);

                Field sysName = new Field();
                sysName.Name = "System Name";
                sysName.mlCode = "globalCaptionSystemName";
                sysName.GroupCollection = new List<string>();
                sysName.GroupCollection.Add(grCommon5.Name);
                f.Fields.Add(sysName);


                Field lblZone = new Field();
                lblZone.Name = "Zone Name";
                lblZone.mlCode = "globalCaptionZoneName";
                lblZone.GroupCollection = new List<string>();
                lblZone.GroupCollection.Add(grCommon5.Name);
                f.Fields.Add(lblZone);


                //Space
                Field lblSpace = new Field();
                lblSpace.Name = "Space Name";
                lblSpace.mlCode = "globalCaptionSpaceName";
                lblSpace.GroupCollection = new List<string>();
                lblSpace.GroupCollection.Add(grCommon5.Name);
                f.Fields.Add(lblSpace);


                Field lblSpaceNumber = new Field();
                lblSpaceNumber.Name = "Space Number";
                lblSpaceNumber.mlCode = "globalCaptionSpaceNumber";
                lblSpaceNumber.GroupCollection = new List<string>();
                lblSpaceNumber.GroupCollection.Add(grCommon5.Name);
                f.Fields.Add(lblSpaceNumber);

                //Architectural
                Field lblRoom = new Field();
                // The Department field is placed in the Architectural group, together with the
                // room name and number fields.
                lblRoom.Name = "Department";
                lblRoom.mlCode = "globalCaptionDepartment";
                lblRoom.GroupCollection = new List<string>();
                lblRoom.GroupCollection.Add(grCommon2.Name);
                f.Fields.Add(lblRoom);

                Field lblRoomName = new Field();
                lblRoomName.Name = "Room Name";
                lblRoomName.mlCode = "globalCaptionRoomName";
                lblRoomName.GroupCollection = new List<string>();
                lblRoomName.GroupCollection.Add(grCommon2.Name);
                f.Fields.Add(lblRoomName);


                Field lblRoomNumber = new Field();
                lblRoomNumber.Name = "Room Number";
                lblRoomNumber.mlCode = "globalCaptionRoomNumber";
                lblRoomNumber.GroupCollection = new List<string>();
                lblRoomNumber.GroupCollection.Add(grCommon2.Name);
                f.Fields.Add(lblRoomNumber);

                //Host
                Field hhostCategory = new Field();
                // Host fields all belong to the Host group and describe the element's host rather
                // than the element itself.
                hhostCategory.Name = "Host Category";
                hhostCategory.mlCode = "globalCaptionHostCategory";
                hhostCategory.GroupCollection = new List<string>();
                hhostCategory.GroupCollection.Add(grCommon3.Name);
                f.Fields.Add(hhostCategory);

                //Host
                Field hhostFamily = new Field();
                hhostFamily.Name = "Host Family";
                hhostFamily.mlCode = "globalCaptionHostFamily";
                hhostFamily.GroupCollection = new List<string>();
                hhostFamily.GroupCollection.Add(grCommon3.Name);
                f.Fields.Add(hhostFamily);

                //Host
                Field hHostType = new Field();
                hHostType.Name = "Host Type";
                hHostType.mlCode = "globalCaptionHostType";
                hHostType.GroupCollection = new List<string>();
                hHostType.GroupCollection.Add(grCommon3.Name);
                f.Fields.Add(hHostType);

                //Host
                Field hHostMark = new Field();
                hHostMark.Name = "Host Mark";
                hHostMark.mlCode = "globalCaptionHostMark";
                hHostMark.GroupCollection = new List<string>();
                hHostMark.GroupCollection.Add(grCommon3.Name);
                f.Fields.Add(hHostMark);

                //Host
                Field hHostKeynote = new Field();
                hHostKeynote.Name = "Host Keynote";
                hHostKeynote.mlCode = "globalCaptionHostKeynote";
                hHostKeynote.GroupCollection = new List<string>();
                hHostKeynote.GroupCollection.Add(grCommon3.Name);
                f.Fields.Add(hHostKeynote);

                //Host
                Field hHostTypeMark = new Field();
                hHostTypeMark.Name = "Host Type Mark";
                hHostTypeMark.mlCode = "globalCaptionHostTypeMark";
                hHostTypeMark.GroupCollection = new List<string>();
                hHostTypeMark.GroupCollection.Add(grCommon3.Name);
                f.Fields.Add(hHostTypeMark);

                //Host
                Field hHostComments = new Field();
                hHostComments.Name = "Host Comments";
                hHostComments.mlCode = "globalCaptionHostComments";
                hHostComments.GroupCollection = new List<string>();
                hHostComments.GroupCollection.Add(grCommon3.Name);
                f.Fields.Add(hHostComments);

                //Host
                Field hHostID = new Field();
                hHostID.Name = "Host ID";
                hHostID.mlCode = "globalCaptionHostID";
                hHostID.GroupCollection = new List<string>();
                hHostID.GroupCollection.Add(grCommon3.Name);
                f.Fields.Add(hHostID);

                #region Сборка
                
                Field assemblyCategory = new Field();
                // Assembly fields all belong to the Assembly group.
                assemblyCategory.Name = "Assembly Category";
                assemblyCategory.mlCode = "globalCaptionAssemblyCategory";
                assemblyCategory.GroupCollection = new List<string>();
                assemblyCategory.GroupCollection.Add(grCommon7.Name);
                f.Fields.Add(assemblyCategory);

                //Assembly
                Field assemblyFamily = new Field();
                assemblyFamily.Name = "Assembly Family";
                assemblyFamily.mlCode = "globalCaptionAssemblyFamily";
                assemblyFamily.GroupCollection = new List<string>();
                assemblyFamily.GroupCollection.Add(grCommon7.Name);
                f.Fields.Add(assemblyFamily);

                //Assembly
                Field assemblyType = new Field();
                assemblyType.Name = "Assembly Type";
                assemblyType.mlCode = "globalCaptionAssemblyType";
                assemblyType.GroupCollection = new List<string>();
                assemblyType.GroupCollection.Add(grCommon7.Name);
                f.Fields.Add(assemblyType);

                //Assembly
                Field assemblyMark = new Field();
                assemblyMark.Name = "Assembly Mark";
                assemblyMark.mlCode = "globalCaptionAssemblyMark";
                assemblyMark.GroupCollection = new List<string>();
                assemblyMark.GroupCollection.Add(grCommon7.Name);
                f.Fields.Add(assemblyMark);

                //Assembly
                Field assemblyID = new Field();
                assemblyID.Name = "Assembly ID";
                assemblyID.mlCode = "globalCaptionAssemblyID";
                assemblyID.GroupCollection = new List<string>();
                assemblyID.GroupCollection.Add(grCommon7.Name);
                f.Fields.Add(assemblyID);

                #endregion

                //Functionality
                Field functionality = new Field();
                functionality.Name = "Functionality";
                functionality.mlCode = "globalCaptionFunctionality";
                functionality.GroupCollection = new List<string>();
                // Functionality is given an empty group collection, so it belongs to no group.
                f.Fields.Add(functionality);

                //Cost
                Field cost = new Field();
                // The two Costs fields are keyed to the Costs group.
                cost.Name = "BID_Phase";
                cost.mlCode = "globalCaptionBID_Phase";
                cost.GroupCollection = new List<string>();
                cost.GroupCollection.Add(grCommon6.Name);
                f.Fields.Add(cost);

                //Cost
                Field cost1 = new Field();
                cost1.Name = "BID_Keynote";
                cost1.mlCode = "globalCaptionBID_Keynote";
                cost1.GroupCollection = new List<string>();
                cost1.GroupCollection.Add(grCommon6.Name);
                f.Fields.Add(cost1);
                #region Заполнение выбранных для отображения параметров

                //Заполнение выбранных для отображения параметров
                List<ParameterInfo> lstSelectedParameters = null;
                try
                {
                    // Any exception from this read is swallowed and leaves the list null, which
                    // sends the method to the default-parameters path below.
                    lstSelectedParameters = (List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), selectedParametersFileName);
                }
                catch
                {
                }
                if (lstSelectedParameters != null)
                {
                    // Each stored parameter becomes a field in the Selected Parameters group,
                    // keeping its Name and mlCode. Entries are appended after the built-in fields,
                    // and duplicates are added as they are. A file that deserializes to an empty
                    // list takes this branch and adds nothing, so defaults are not applied.
                    foreach (var item in lstSelectedParameters)
                    {
                        #region Добавление индивидуальных параметров в список Selected Paramaters для последующей сериализации
                        Field hfamily = new Field();
                        hfamily.Name = item.Name;
                        hfamily.mlCode = item.mlCode;
                        hfamily.GroupCollection = new List<string>();
                        hfamily.GroupCollection.Add(grСommon4.Name);
                        f.Fields.Add(hfamily);

                        #endregion
                    }
                }else{
                    // Without a DefaultConfiguration, this call only writes the
                    // selected-parameters file and adds nothing to the filter. The Selected
                    // Parameters group therefore stays empty until a later GetFilter call reads
                    // that file back.
                    SetDefaultSelectedParameters(grСommon4, ref f);
                }
                #endregion

                #endregion
                //Происходит попытка десериализации
                filter = f;
                // The filter is assigned before this read. If the read throws, the caller receives
                // a complete filter with a null selection.
                filterSelected = filter.DeserializeSelected();
                //Если такого файла не существует, то создаётся новый с установкой полей/групп по умолчанию
                if (filterSelected == null)
                {
                    // A null result means no stored selection was obtained, so default fields and
                    // groups are created and persisted.
                    SetDefaultFilterSelected(filter, ref filterSelected);
                }

                    //Список настроек уже существует и проверяется на содержание всех настроек
                    //В случае если количество выбранных полей = 0 то есть нет файла настроек, для корректной работы плагина надо присвоить начальные значения
                else if (filterSelected.Fields.Count == 0)
                {
                    //Создание списков
                    filterSelected = new ElementFilterSelected();
                    // A stored selection with zero fields is replaced entirely, discarding any
                    // stored groups. For example, Fields {} with Groups {"Host"} becomes Fields
                    // {"Level"} with Groups {"Common"} and is saved again.
                    filterSelected.Fields = new List<string>();
                    filterSelected.Groups = new List<string>();

                    //Добавление значений по умолчанию
                    filterSelected.Fields.Add(levelName.Name); //Установка поля для выбора по умолчанию
                    // The group list was created empty just above, so this check passes and Common
                    // is always added here.
                    if (!filterSelected.Groups.Any(x=>x == "Common"))
                    {
                        filterSelected.Groups.Add(grCommon.Name); //Установка группы по умолчанию
                    }
                    
                    // The selection is saved so that later calls read back a non-empty selection
                    // and skip this branch.
                    filter.SerializeSelected(filterSelected); //Сериализация списков
                }
            }
            catch { }
        }
        
        /// <summary>
        /// Добавление в список груп и структуру выбранных по умолчанию параметров
        /// </summary>
        /// <param name="groupingSelectedParameters"></param>
        /// <param name="elementFilter"></param>
        public virtual void SetDefaultSelectedParameters(Group groupingSelectedParameters, ref ElementFilter elementFilter)
        {
            // A configured DefaultConfiguration takes precedence and fully replaces the built-in
            // fallback.
            if (this.DefaultConfiguration != null)
            {
                this.DefaultConfiguration.SetDefaultSelectedParameters(groupingSelectedParameters, ref elementFilter);
                return;
            }
            // The fallback writes the selected-parameters file only; the filter passed by ref is
            // left unchanged.
            DefaultColumnsInitialization();
        }

        /// <summary>
        /// Метод инициализации выбранных по умолчанию параметров
        /// </summary>
        public virtual void DefaultColumnsInitialization()
        {
            List<ParameterInfo> olstProperties = new List<ParameterInfo>();
            // A null or empty list falls back to a single entry, the Mark parameter.
            if ((this.FormDefaultParameters == null) || (this.FormDefaultParameters != null && this.FormDefaultParameters.Count == 0))
            {
                   olstProperties.Add(GlobalValuesBID.GetMarkParameterInfo());
            }
            else
            {
                // The form's own list instance is reused, not copied, and is then serialized.
                olstProperties = this.FormDefaultParameters;
            }
            // The list is written under the same selected-parameters file name that GetFilter
            // reads.
            ApplicationData.SerializeXml(olstProperties, this.selectedParametersFileName);
        }

        /// <summary>
        /// Задание выбранных полей и групп фильтра по умолчанию (если новый сериализационный файла)
        /// </summary>
        /// <param name="filter">Фильтр</param>
        /// <param name="filterSelected">Выбранные поля и группы фильтра в таблице</param>
        public  virtual void SetDefaultFilterSelected(ElementFilter filter, ref ElementFilterSelected filterSelected)
        {
            // A configured DefaultConfiguration takes precedence, and its result is what the
            // caller receives through the ref parameter.
            if (this.DefaultConfiguration != null)
            {
                this.DefaultConfiguration.SetDefaultFilterSelected(filter, ref filterSelected);
                return;
            }
            //Если такого файла не существует, то создаётся новый с установкой полей/групп по умолчанию
            filterSelected = new ElementFilterSelected();
            // The literal strings "Level" and "Common" must equal the Level field name and the
            // Common group name built in GetFilter, or the default selection will not match any
            // field or group.
            filterSelected.Fields = new List<string>();
            filterSelected.Groups = new List<string>();
            filterSelected.Fields.Add("Level"); //Установка поля для выбора по умолчанию
            filterSelected.Groups.Add("Common"); //Установка группы по умолчанию
            // The selection is persisted so that the next GetFilter call finds a stored selection
            // instead of null.
            filter.SerializeSelected(filterSelected); //Сериализация списков
        }

        #endregion

        #region Доп методы

        /// <summary>
        /// Returns the names of currently selected fields that match no Name in SelectedParameters.
        /// For example, selected fields {"Level","Mark"} checked against parameters named {"Mark"}
        /// give ["Level"].
        /// </summary>
        public List<string> CheckFilterSelected4Delete(List<ParameterInfo> SelectedParameters)
        {
            List<string> paramsName = new List<string>();
            ElementFilter filter;
            ElementFilterSelected filterSelected;
            // GetFilter uses this controller's current file names and may create or rewrite
            // default files as a side effect.
            GetFilter(out filter, out filterSelected);
            foreach (string field in filterSelected.Fields)
            {
                bool isNotSelected = false;
                foreach (ParameterInfo item in SelectedParameters)
                {
                    // String == is an exact, case-sensitive comparison, so "mark" does not match
                    // "Mark".
                    if (item.Name == field)
                    {
                        isNotSelected = true;
                        break;                        
                    }                    
                }
                // The flag becomes true when a match is found, so only fields with no matching
                // parameter are collected.
                if (!isNotSelected)
                {
                   paramsName.Add(field);                    
                }
            }
            return paramsName;
        }

        /// <summary>
        /// Метод определения файла сериализации для выбраных групп
        /// </summary>
        /// <param name="categories">Заданные для селецкии категории</param>
        /// <param name="elements">Элементы с заданных для селекции категорий</param>
        /// <param name="selectedCategoriesName">Имя выбираемой/выбранной категории</param>
        /// <returns>Файлу xml для конкретной категории</returns>
        public virtual string GetCategorySelectedParameterXmlFile(HashSet<ElementId> categories, SelElementSet elements,
            ref string selectedCategoriesName, ref string message, 
            ExternalCommandData commandData = null, HashSet<int> CategoryIds = null)
        {
            // The result stays null when exactly one category is given but elements is null or
            // holds no element with a category. In that case selectedCategoriesName is also left
            // unchanged.
            string xmlSelParamFileName = null;
            //Определение принадлежности заданной для селекции категории к одной категории
            if (categories != null && categories.Count == 1)
            {
                //Определение выбранной категории по составленным для неё элементам
                if (elements != null)
                {

                    foreach (Element item in elements)
                    {
                        // The first non-null element that has a category decides the name, and the
                        // rest are skipped. For example, if that element's category is "Walls",
                        // the result is "sp_Walls.xml" and the category name is "Walls".
                        if (item != null&&(item.Category!=null))
                        {
                            //Предполагаемое имя файла настроек
                            xmlSelParamFileName = "sp_" + item.Category.Name + ".xml";
                            selectedCategoriesName = item.Category.Name;
                            break;
                        }
                    }
                    
                }
            }
            else
            {
                //в случае нескольких заданных категорий или её отсутствия
                //выбирается настройка по умолчанию
                xmlSelParamFileName = "sp_Default.xml";
                // A null set, an empty set or several categories all select the default file and
                // clear the category name.
                selectedCategoriesName = "";
            }
            return xmlSelParamFileName;
        }

        /// <summary>
        /// Converts the group selection stored for the given selected-parameters file into a
        /// combination of ElementFieldGroups flags.
        /// </summary>
        public ElementInfoCS.ElementFieldGroups GetAgregattedGroups(string categorySelectedParametersXmlFile, 
            bool getAllGroups = false,
            ElementInfoControlerModify2 FormController = null,
            string groupingPrefix = "grouping_") 
        {
            ElementInfoControlerModify2 Controler = null;

            if (FormController == null)
            {
                // The grouping file name is the prefix plus the selected-parameters name, for
                // example "grouping_sp_Walls.xml". A fresh controller has no DefaultConfiguration,
                // so any defaults it creates come from the built-in fallbacks.
                Controler = new ElementInfoControlerModify2(groupingPrefix + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile, null);
            }
            else
            {
                Controler = FormController;
                // Init changes the caller's controller, which keeps these file names after this
                // method returns.
                Controler.Init(groupingPrefix + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            // The list is copied only when non-empty, so a controller passed in keeps its own
            // default list otherwise.
            if (this.FormDefaultParameters!= null &&this.FormDefaultParameters.Count>0)
            {
                Controler.FormDefaultParameters = this.FormDefaultParameters;
            }
            
            
            ElementFilter filter; ElementFilterSelected filterSelected;
            // This GetFilter call may write default files for a category seen for the first time.
            Controler.GetFilter(out filter, out filterSelected);

            // Common is the starting value, so it is always set unless the value is replaced by
            // the field-based result below. A null selection returns just Common.
            ElementInfoCS.ElementFieldGroups FilterSelected = ElementInfoCS.ElementFieldGroups.Common; //по умолчанию
            try
            {
                if (filterSelected != null)
                {
                    foreach (var item in filterSelected.Groups)
                    {
                        // getAllGroups is checked alongside every group except Common, so any
                        // non-empty Groups list sets all flags. An empty list never enters the
                        // loop and gets none of them.
                        if (item == "Architectural" || getAllGroups)
                            FilterSelected = FilterSelected | ElementInfoCS.ElementFieldGroups.Architectural;

                        if (item == "Common")
                            FilterSelected = FilterSelected | ElementInfoCS.ElementFieldGroups.Common;

                        if (item == "Host" || getAllGroups)
                            FilterSelected = FilterSelected | ElementInfoCS.ElementFieldGroups.Host;

                        if (item == "Mechanical" || getAllGroups)
                            FilterSelected = FilterSelected | ElementInfoCS.ElementFieldGroups.Mechanical;

                        if (item == "Costs" || getAllGroups)
                            FilterSelected = FilterSelected | ElementInfoCS.ElementFieldGroups.Cost;

                        if (item == "Assembly" || getAllGroups)
                            FilterSelected = FilterSelected | ElementInfoCS.ElementFieldGroups.Assembly;
                    }

                    // When no groups are stored but fields are, the accumulated value is replaced
                    // by flags derived from the selected fields and the full filter.
                    if (filterSelected.Groups.Count == 0 && filterSelected.Fields.Count != 0)
                    {
                        FilterSelected = GroupUtils.GetAgregattedGroupsFromFields(filterSelected, filter);
                    }
                }
            }
            catch { }
            // Swallowed exceptions return whatever flags were set before the failure.
            return FilterSelected;
        }
        #endregion
        #endregion
    }
}
