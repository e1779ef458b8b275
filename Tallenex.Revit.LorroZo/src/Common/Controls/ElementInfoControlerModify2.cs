/*
 * Builds the grouped field catalog for an element-info form, together with the user's saved field
 * and group selection. It reads and writes XML through ApplicationData under the names in
 * groupingFileName and selectedParametersFileName. GetFilter builds the fixed groups and fields
 * and appends the saved selected parameters. On a first run with no saved data it seeds defaults,
 * either from DefaultConfiguration or from built-in fallbacks. Init must set the file names before
 * GetFilter runs, because those names decide what is loaded. GetCategorySelectedParameterXmlFile
 * picks a per-category file name, and GetAgregattedGroups runs GetFilter for that name and folds
 * the selected group names into an ElementFieldGroups flag value.
 */
using Tallenex.Mui;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Common.Controls.DataSerializations;
using Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers;
using Tallenex.Revit.LorroZo.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Serialization;

namespace Tallenex.Revit.LorroZo.Common.Controls
{
    /// <summary>
    /// Overrides GetFilter from ElementInfoControler and adds virtual default-seeding hooks, so
    /// subclasses or a DefaultConfiguration can change first-run behaviour without touching the
    /// catalog-building code.
    /// </summary>
    public class ElementInfoControlerModify2 : ElementInfoControler
    {
        #region Fields & Properties
        /// <summary>
        /// When non-null, SetDefaultSelectedParameters and SetDefaultFilterSelected hand first-run
        /// seeding to this object, and the built-in fallbacks below are skipped.
        /// </summary>
        public Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.DefaultConfigurationControler DefaultConfiguration;
        
        /// <summary>
        /// Copied into primaryFilter.SerializationName in GetFilter. Init replaces it only with a
        /// non-empty value; GetAgregattedGroups sets it to the prefix plus the category file, e.g.
        /// "grouping_" + "sp_Walls.xml" = "grouping_sp_Walls.xml".
        /// </summary>
        public string groupingFileName = "grouping_Default.xml";
        /// <summary>
        /// Passed to ApplicationData.DeserializeXml when GetFilter loads the saved parameter list,
        /// and to SerializeXml when DefaultColumnsInitialization writes the fallback list.
        /// </summary>
        public string selectedParametersFileName = "sp_Default.xml";

        public string LibraryLocation;


        /// <summary>
        /// Primary data as checked in form default parameters. If empty list all else as default
        /// </summary>
        public List<ParameterInfo> FormDefaultParameters;

        #endregion

        #region Constructor
        /// <summary>
        /// Keeps both default file names; callers can call Init later to switch files.
        /// </summary>
        public ElementInfoControlerModify2 () { }

        /// <summary>
        /// Only the two names are handed to Init, so a null or empty name keeps the corresponding
        /// field default.
        /// </summary>
        public ElementInfoControlerModify2 (string serializationName, string selectedParametersFileName, List<ParameterInfo> defaultParameters = null)
        {
            this.Init(serializationName, selectedParametersFileName);
        }

        /// <summary>
        /// A null or empty argument leaves the current value in place. A controller reused through
        /// Init therefore keeps whichever name it was last given for any argument passed empty.
        /// </summary>
        public void Init(string serializationName, string selectedParametersFileName)
        {
            if (!string.IsNullOrEmpty(serializationName))
            {
                groupingFileName = serializationName;
            }
            if (!string.IsNullOrEmpty(selectedParametersFileName))
            {
                this.selectedParametersFileName = selectedParametersFileName;
            }
        }
        #endregion


        #region Methods
        //===========================GetAndSetFilter===============
        /// <summary>
        /// Получить параметры для формы ElementInfoControl для добавления. 
        /// 1. Добавление обязательных групп Architectural и Common даже если они пустые
        /// </summary>
        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            // Both outputs start as null because the outer catch swallows every exception. If
            // DeserializeSelected or a later step throws, filter may already be set while
            // filterSelected stays null, so callers must check each output.
            filter = null;
            filterSelected = null;
            try
            {

                // Fields link to groups only by the group's Name string in GroupCollection, so
                // renaming a Group here without updating the names used elsewhere, such as
                // "Common" in the defaults, would detach the selection.
                ElementFilter primaryFilter = new ElementFilter();
                primaryFilter.Fields = new List<Field>();
                primaryFilter.Groups = new List<Group>();
                primaryFilter.SerializationName = groupingFileName;
                //=========== 1. Основная информация
                var gr0 = new Group { Name = "Architectural", mlCode = "globalCaptionArchitectural" };
                primaryFilter.Groups.Add(gr0);

                var gr1 = new Group { Name = "Common", mlCode = "globalCaptionCommon" };
                primaryFilter.Groups.Add(gr1);

                var gr2 = new Group { Name = "Mechanical", mlCode = "globalCaptionMechanical" };
                primaryFilter.Groups.Add(gr2);

                var gr5 = new Group { Name = "Costs", mlCode = "globalCaptionCosts" };
                primaryFilter.Groups.Add(gr5);

                var gr3 = new Group { Name = "Host", mlCode = "globalCaptionHost" };
                primaryFilter.Groups.Add(gr3);

                var gr4 = new Group { Name = "Selected Parameters", mlCode = "globalCaptionSelectedParemeters" };
                primaryFilter.Groups.Add(gr4);

                var gr6 = new Group { Name = "Assembly", mlCode = "globalCaptionAssembly" };
                primaryFilter.Groups.Add(gr6);

                // Only "Document" gets a fieldOrderIndex entry, placing it at position 0 within
                // the Common group; the other fields get no explicit order.
                var f1 = new Field { Name = "Document", mlCode = "globalCaptionDocument" };
                f1.GroupCollection = new List<string>();
                f1.GroupCollection.Add(gr1.Name);
                f1.fieldOrderIndex = new List<FieldOrderParameter>();
                var f = new FieldOrderParameter(f1.Name, gr1.Name, 0);
                f1.fieldOrderIndex.Add(f);    
                primaryFilter.Fields.Add(f1);

                var f2 = new Field { Name = "Level", mlCode = "globalCaptionLevel" };
                f2.GroupCollection = new List<string>();
                f2.GroupCollection.Add(gr1.Name);
                primaryFilter.Fields.Add(f2);

                var f3 = new Field { Name = "Category", mlCode = "globalCaptionCategory" };
                f3.GroupCollection = new List<string>();
                f3.GroupCollection.Add(gr1.Name);
                primaryFilter.Fields.Add(f3);

                var f4 = new Field { Name = "Family", mlCode = "globalCaptionFamily" };
                f4.GroupCollection = new List<string>();
                f4.GroupCollection.Add(gr1.Name);
                primaryFilter.Fields.Add(f4);

                var f5 = new Field { Name = "Type", mlCode = "globalCaptionType" };
                f5.GroupCollection = new List<string>();
                f5.GroupCollection.Add(gr1.Name);
                primaryFilter.Fields.Add(f5);

                var f6 = new Field { Name = "Type Mark", mlCode = "globalCaptionTypeMark" };
                f6.GroupCollection = new List<string>();
                f6.GroupCollection.Add(gr1.Name);
                primaryFilter.Fields.Add(f6);

                var f8 = new Field { Name = "Phase", mlCode = "globalCaptionPhase" };
                f8.GroupCollection = new List<string>();
                f8.GroupCollection.Add(gr1.Name);
                primaryFilter.Fields.Add(f8);

                var f9 = new Field { Name = "Mark", mlCode = "globalCaptionMark" };
                f9.GroupCollection = new List<string>();
                f9.GroupCollection.Add(gr1.Name);
                primaryFilter.Fields.Add(f9);

                var f12 = new Field { Name = "Id", mlCode = "globalCaptionId" };
                f12.GroupCollection = new List<string>();
                f12.GroupCollection.Add(gr1.Name);
                primaryFilter.Fields.Add(f12);

                var f13 = new Field { Name = "NestLevel", mlCode = "globalCaptionNestLevel" };
                f13.GroupCollection = new List<string>();
                f13.GroupCollection.Add(gr1.Name);
                primaryFilter.Fields.Add(f13);

                //2. MEP
                var f14 = new Field { Name = "System Type", mlCode = "globalCaptionSystemType" };
                f14.GroupCollection = new List<string>();
                f14.GroupCollection.Add(gr2.Name);
                primaryFilter.Fields.Add(f14);

                var f15 = new Field { Name = "System Name", mlCode = "globalCaptionSystemName" };
                f15.GroupCollection = new List<string>();
                f15.GroupCollection.Add(gr2.Name);
                primaryFilter.Fields.Add(f15);

                var f16 = new Field { Name = "Zone Name", mlCode = "globalCaptionZoneName" };
                f16.GroupCollection = new List<string>();
                f16.GroupCollection.Add(gr2.Name);
                primaryFilter.Fields.Add(f16);

                var f17 = new Field { Name = "Space Name", mlCode = "globalCaptionSpaceName" };
                f17.GroupCollection = new List<string>();
                f17.GroupCollection.Add(gr2.Name);
                primaryFilter.Fields.Add(f17);

                var f18 = new Field { Name = "Space Number", mlCode = "globalCaptionSpaceNumber" };
                f18.GroupCollection = new List<string>();
                f18.GroupCollection.Add(gr2.Name);
                primaryFilter.Fields.Add(f18);

                //3. Арх
                var f20 = new Field { Name = "Department", mlCode = "globalCaptionDepartment" };
                f20.GroupCollection = new List<string>();
                f20.GroupCollection.Add(gr0.Name);
                primaryFilter.Fields.Add(f20);

                var f21 = new Field { Name = "Room Name", mlCode = "globalCaptionRoomName" };
                f21.GroupCollection = new List<string>();
                f21.GroupCollection.Add(gr0.Name);
                primaryFilter.Fields.Add(f21);

                var f22 = new Field { Name = "Room Number", mlCode = "globalCaptionRoomNumber" };
                f22.GroupCollection = new List<string>();
                f22.GroupCollection.Add(gr0.Name);
                primaryFilter.Fields.Add(f22);

                //4. Host
                var f23 = new Field { Name = "Host Category", mlCode = "globalCaptionHostCategory" };
                f23.GroupCollection = new List<string>();
                f23.GroupCollection.Add(gr3.Name);
                primaryFilter.Fields.Add(f23);

                var f24 = new Field { Name = "Host Family", mlCode = "globalCaptionHostFamily" };
                f24.GroupCollection = new List<string>();
                f24.GroupCollection.Add(gr3.Name);
                primaryFilter.Fields.Add(f24);

                var f25 = new Field { Name = "Host Type", mlCode = "globalCaptionHostType" };
                f25.GroupCollection = new List<string>();
                f25.GroupCollection.Add(gr3.Name);
                primaryFilter.Fields.Add(f25);

                var f26 = new Field { Name = "Host Mark", mlCode = "globalCaptionHostMark" };
                f26.GroupCollection = new List<string>();
                f26.GroupCollection.Add(gr3.Name);
                primaryFilter.Fields.Add(f26);

                var f27 = new Field { Name = "Host Keynote", mlCode = "globalCaptionHostKeynote" };
                f27.GroupCollection = new List<string>();
                f27.GroupCollection.Add(gr3.Name);
                primaryFilter.Fields.Add(f27);

                var f28 = new Field { Name = "Host Type Mark", mlCode = "globalCaptionHostTypeMark" };
                f28.GroupCollection = new List<string>();
                f28.GroupCollection.Add(gr3.Name);
                primaryFilter.Fields.Add(f28);

                var f29 = new Field { Name = "Host Comments", mlCode = "globalCaptionHostComments" };
                f29.GroupCollection = new List<string>();
                f29.GroupCollection.Add(gr3.Name);
                primaryFilter.Fields.Add(f29);

                var f30 = new Field { Name = "Host ID", mlCode = "globalCaptionHostID" };
                f30.GroupCollection = new List<string>();
                f30.GroupCollection.Add(gr3.Name);
                primaryFilter.Fields.Add(f30);

                //5.Assembly
                var f32 = new Field { Name = "Assembly Category", mlCode = "globalCaptionAssemblyCategory" };
                f32.GroupCollection = new List<string>();
                f32.GroupCollection.Add(gr6.Name);
                primaryFilter.Fields.Add(f32);

                var f33 = new Field { Name = "Assembly Family", mlCode = "globalCaptionAssemblyFamily" };
                f33.GroupCollection = new List<string>();
                f33.GroupCollection.Add(gr6.Name);
                primaryFilter.Fields.Add(f33);

                var f34 = new Field { Name = "Assembly Type", mlCode = "globalCaptionAssemblyType" };
                f34.GroupCollection = new List<string>();
                f34.GroupCollection.Add(gr6.Name);
                primaryFilter.Fields.Add(f34);

                var f35 = new Field { Name = "Assembly Mark", mlCode = "globalCaptionAssemblyMark" };
                f35.GroupCollection = new List<string>();
                f35.GroupCollection.Add(gr6.Name);
                primaryFilter.Fields.Add(f35);

                var f36 = new Field { Name = "Assembly ID", mlCode = "globalCaptionAssemblyID" };
                f36.GroupCollection = new List<string>();
                f36.GroupCollection.Add(gr6.Name);
                primaryFilter.Fields.Add(f36);

                //6.Functionality
                var f38 = new Field { Name = "Functionality", mlCode = "globalCaptionFunctionality" };
                f38.GroupCollection = new List<string>();
                primaryFilter.Fields.Add(f38);

                //7. BID
                var f40 = new Field { Name = "BID_Phase", mlCode = "globalCaptionBID_Phase" };
                f40.GroupCollection = new List<string>();
                f40.GroupCollection.Add(gr5.Name);
                primaryFilter.Fields.Add(f40);

                var f41 = new Field { Name = "BID_Keynote", mlCode = "globalCaptionBID_Keynote" };
                f41.GroupCollection = new List<string>();
                f41.GroupCollection.Add(gr5.Name);
                primaryFilter.Fields.Add(f41);

                //8. Группа "Selected parameters"
                List<ParameterInfo> selectedParametersListSaved = null;
                try
                {
                    //Загружаем раннее выбранные пользователем параметры
                    selectedParametersListSaved = (List<ParameterInfo>)Tallenex.Revit.LorroZo.Utilities.ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), selectedParametersFileName);
                }
                catch
                {

                }

                // A saved but empty list is non-null, so it adds no fields and does not trigger
                // seeding; only null counts as a first run.
                if (selectedParametersListSaved != null)
                {
                    foreach(ParameterInfo p in selectedParametersListSaved)
                    {
                        var f37 = new Field { Name = p.Name, mlCode = p.mlCode };
                        f37.GroupCollection = new List<string>();
                        f37.GroupCollection.Add(gr4.Name);
                        primaryFilter.Fields.Add(f37);
                    }
                }
                else
                {
                    //определяем пустой файл серилиализации (первый запуск)
                    SetDefaultSelectedParameters(gr4, ref primaryFilter);
                }

                //Десиарилизуем ElementFilterSelected
                filter = primaryFilter;
                // The selection state is obtained from the just-built filter, so filter must be
                // assigned first; a null result is treated as a first run.
                filterSelected = filter.DeserializeSelected();

                if (filterSelected == null)
                {
                    //определяем пустой файл серилиализации (первый запуск)
                    SetDefaultFilterSelected(filter, ref filterSelected);
                }
                else
                {
                    //При следующих загрузках
                    if (filterSelected.Fields.Count == 0)
                    {
                        filterSelected = new ElementFilterSelected();
                        filterSelected.Fields = new List<string>();
                        filterSelected.Groups = new List<string>();
                        filterSelected.Fields.Add("Level");
                        if (!filterSelected.Groups.Any(x => x == "Common")) filterSelected.Groups.Add("Common");
                        filter.SerializeSelected(filterSelected);
                    }
                }
            }
            catch
            {
                //ошибка всегда не фатальная
            }
        }

        /// <summary>
        /// Virtual so subclasses can seed the Selected Parameters group differently. The ref lets
        /// DefaultConfiguration add fields to the filter being built.
        /// </summary>
        public virtual void SetDefaultSelectedParameters(Group groupingSelectedParameters, ref ElementFilter elementFilter)
        {
            if (DefaultConfiguration != null)
            {
                DefaultConfiguration.SetDefaultSelectedParameters(groupingSelectedParameters, ref elementFilter);
            }
            else
            {
                DefaultColumnsInitialization();
            }
        }
        /// <summary>
        /// With FormDefaultParameters null or empty, the saved list is just the Mark parameter from
        /// GlobalValuesBID. Otherwise that list itself is saved, by reference and not as a copy. In
        /// both cases the list is serialized to selectedParametersFileName.
        /// </summary>
        public virtual void DefaultColumnsInitialization()
        {
            List<ParameterInfo> list = new List<ParameterInfo>();
            if (this.FormDefaultParameters == null || (this.FormDefaultParameters != null && this.FormDefaultParameters.Count == 0))
            {
                list.Add(Tallenex.Revit.LorroZo.Common.GlobalValuesBID.GetMarkParameterInfo());
            }
            else
            {
                list = FormDefaultParameters;
            }
            Tallenex.Revit.LorroZo.Utilities.ApplicationData.SerializeXml(list, selectedParametersFileName);
        }

        /// <summary>
        /// Fallback selection is the field "Level" in group "Common", matching the recovery applied
        /// in GetFilter when a saved selection has no fields. It is persisted right away, so the
        /// next run takes the "later loads" path.
        /// </summary>
        public virtual void SetDefaultFilterSelected (ElementFilter filter, ref ElementFilterSelected filterSelected)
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
                filterSelected.Fields.Add("Level");
                filterSelected.Groups.Add("Common");
                filter.SerializeSelected(filterSelected);
            }
        }
        /// <summary>
        /// Returns each selected field name that has no ParameterInfo with an identical Name in
        /// SelectedParameters. For example, selected fields ["Level","Mark"] against parameters
        /// [Mark] give ["Level"]. It calls GetFilter first, which may write default files on a
        /// first run.
        /// </summary>
        public List<string> CheckFilterSelected4Delete(List<ParameterInfo> SelectedParameters)
        {
            List<string> ReturnList = new List<string>();
            ElementFilter filter;
            ElementFilterSelected filterSelected;
            this.GetFilter(out filter, out filterSelected);
            // Nested linear scan, so cost grows with selected fields times parameters; comparison
            // is exact and case-sensitive.
            foreach (string s in filterSelected.Fields)
            {
                bool found = false;
                foreach (ParameterInfo p in SelectedParameters)
                {
                    if (p.Name == s)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                    ReturnList.Add(s);
            }
            return ReturnList;
        }
        #endregion

        /// <summary>
        /// With exactly one category, the name comes from the first element that has a category.
        /// Category "Walls" gives "sp_Walls.xml", and "Walls" goes into selectedCategoriesName.
        /// With a null set, zero categories or several, it returns "sp_Default.xml" and clears the
        /// name.
        /// </summary>
        public virtual string GetCategorySelectedParameterXmlFile(HashSet<ElementId> categories, SelElementSet elements, ref string selectedCategoriesName, ref string message, ExternalCommandData commandData = null, HashSet<int> CategoryIds = null)
        {
            string ret = null;
            if (categories != null && categories.Count == 1)
            {
                // When the single-category case finds no element with a category (null or empty
                // elements), ret stays null and selectedCategoriesName keeps its incoming value.
                if (elements != null)
                {
                    foreach (Element element in elements)
                    {
                        if (element != null && element.Category != null)
                        {
                            ret = "sp_" + element.Category.Name + ".xml";
                            selectedCategoriesName = element.Category.Name;
                            break;
                        }
                    }
                }
            }
            else
            {
                ret = "sp_Default.xml";
                selectedCategoriesName = "";
            }
            return ret;
        }

        /// <summary>
        /// Loads the filter and selection for one selected-parameters file and reduces the selected
        /// group names to an ElementFieldGroups flag set. Callers pass a FormController to reuse
        /// its settings, such as DefaultConfiguration, rather than a plain controller.
        /// </summary>
        public ElementInfoCS.ElementFieldGroups GetAgregattedGroups(string categorySelectedParametersXmlFile, bool getAllGroups = false, ElementInfoControlerModify2 FormController = null, string groupingPrefix = "grouping_")
        {
            ElementInfoControlerModify2 ctrlModify = null;
            if (FormController == null)
            {
                // A fresh controller has no DefaultConfiguration, so first-run seeding uses the
                // built-in fallbacks.
                ctrlModify = new ElementInfoControlerModify2(groupingPrefix + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile, null);
            }
            else
            {
                ctrlModify = FormController;
                // Reuses the caller's controller but repoints it at this category's files. Its
                // file names change for any later use.
                ctrlModify.Init(groupingPrefix + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            // Only a non-empty list is copied. A FormController that already holds its own
            // FormDefaultParameters keeps them when this one is empty.
            if (this.FormDefaultParameters != null && this.FormDefaultParameters.Count> 0)
            {
                ctrlModify.FormDefaultParameters = FormDefaultParameters;
            }
            ElementFilter primaryFilter;
            ElementFilterSelected filterSelectedOriginal;
            ctrlModify.GetFilter(out primaryFilter, out filterSelectedOriginal);

            // Common is the starting value, so it is included in every result except when the
            // fields-only branch below replaces the whole value.
            ElementInfoCS.ElementFieldGroups ElementFieldGroupsCur = ElementInfoCS.ElementFieldGroups.Common;
            try
            {
                ElementFilterSelected selectedFilter = filterSelectedOriginal;
                if (selectedFilter != null)
                {
                    foreach (string grp in selectedFilter.Groups)
                    {
                        // getAllGroups adds Architectural, Host, Mechanical, Cost and Assembly,
                        // but only inside this loop. With an empty Groups list it has no effect.
                        if (grp == "Architectural" || getAllGroups)
                            ElementFieldGroupsCur = ElementFieldGroupsCur | ElementInfoCS.ElementFieldGroups.Architectural;
                        if (grp == "Common")
                            ElementFieldGroupsCur = ElementFieldGroupsCur | ElementInfoCS.ElementFieldGroups.Common;
                        if (grp == "Host" || getAllGroups)
                            ElementFieldGroupsCur = ElementFieldGroupsCur | ElementInfoCS.ElementFieldGroups.Host;
                        if (grp == "Mechanical" || getAllGroups)
                            ElementFieldGroupsCur = ElementFieldGroupsCur | ElementInfoCS.ElementFieldGroups.Mechanical;
                        if (grp == "Costs" || getAllGroups)
                            ElementFieldGroupsCur = ElementFieldGroupsCur | ElementInfoCS.ElementFieldGroups.Cost;
                        if (grp == "Assembly" || getAllGroups)
                            ElementFieldGroupsCur = ElementFieldGroupsCur | ElementInfoCS.ElementFieldGroups.Assembly;
                    }
                    // A selection with fields but no group names is resolved by GroupUtils from
                    // the fields and the primary filter, overwriting everything accumulated so
                    // far, including Common.
                    if (selectedFilter.Groups.Count == 0 && selectedFilter.Fields.Count != 0)
                    {
                        ElementFieldGroupsCur = Tallenex.Revit.LorroZo.Common.Controls.DataSerializations.GroupUtils.GetAgregattedGroupsFromFields(selectedFilter, primaryFilter);
                    }
                }
            }
            catch { }
            // Returns Common alone when the selection is null. If an exception occurs, it returns
            // the flags gathered up to that point.
            return ElementFieldGroupsCur;
        }
    }
}
