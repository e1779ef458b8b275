/*
 * Drives the class-mapping window. The user picks a classifier table, sees its bottom classes,
 * edits the parameter mappings per class and sends element data to the cloud API. The constructor
 * wires the commands as closures over the project id, the mapper, the import mapper, the API and
 * the mapping behaviour. All of them read the stored project map through IMappingBehaviour.GetMap,
 * and the editor writes it back through UpdateCategory. Syncing a class finds the selected table's
 * mapping, builds a CategoryMapModel from cloud definitions, converts it with the import mapper
 * and awaits ImportAsync. Saving serialises the whole map to JSON, and loading hands off to
 * InitNewFile.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Localization = Tallenex.Mui.Localization;
using Tallenex.PELVOLOR.InfiniSync.Core.Interfaces;
using Tallenex.PELVOLOR.InfiniSync.Core.Models;
using Tallenex.PELVOLOR.InfiniSync.Core.Utils;
using Microsoft.Win32;
using Tallenex.PELVOLOR.DorroTra.SyncApi;
using Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports;
using Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Mappings;

namespace Tallenex.PELVOLOR.InfiniSync.Core
{
    public class ClassMappingViewModel : ChangingModel
    {
        private DefinitionDto[]                          cloud_definitions;
        private IEnumerable<ClassModel>                  enumerable;
        private IDtoToModelMapper                        dtoToModelMapper;
        private ClassifierTableModel                     selectedTable;
        private ObservableCollection<ClassifierTableModel> classificationTables;
        private ObservableCollection<ClassModel>         categories;

        public ObservableCollection<ClassifierTableModel> ClassificationTables
        {
            get => classificationTables;
            set
            {
                if (Equals(value, classificationTables))
                {
                    return;
                }

                classificationTables = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Picking a different table rebuilds Categories from its BottomClasses. It then raises
        /// notices for SelectedTable, Categories and FilteredClasses. FilteredClasses is computed,
        /// so without its explicit notice the view would keep showing the old filtered list.
        /// Setting the same table again does nothing.
        /// </summary>
        public ClassifierTableModel SelectedTable
        {
            get => selectedTable;
            set
            {
                if (Equals(value, selectedTable))
                    return;
                selectedTable = value;
                Categories    = new ObservableCollection<ClassModel>(value.BottomClasses);
                OnPropertyChanged();
                OnPropertyChanged(nameof(Categories));
                OnPropertyChanged(nameof(FilteredClasses));
            }
        }

        /// <summary>
        /// Recomputed from Categories on every read and keeps only classes with at least one
        /// element. For example, classes with ElementCount 0, 3 and 1 yield the last two.
        /// </summary>
        public IEnumerable<ClassModel> FilteredClasses => Categories.Where(x => x.ElementCount > 0);

        public ClassMappingViewModel(SyncState state, DefinitionDto[] cloud_definitions, IDtoToModelMapper mappingFactory,
                                     IEnumerable<ClassifierTableModel> SyncTables, ICqrsInterface api, ICqrsImportMapper mapper,
                                     IMappingBehaviour mapBehaviour)
        {
            // Captured as a string, so both sync commands keep sending to this id. SaveMapping
            // reads state.Project again each time it runs.
            var projectId = state.Project.Id;
            
            ClassificationTables = new ObservableCollection<ClassifierTableModel>(SyncTables);
            // With no tables, FirstOrDefault gives null, which equals the still-unset field. The
            // setter then returns early, and Categories stays unset.
            SelectedTable        = ClassificationTables.FirstOrDefault();

            // Syncs only the class passed as the command parameter. It takes the selected table's
            // mapping and builds that class's mapping rows, which are empty when the class has no
            // entry. It then maps the class's element guids and rows to an import DTO and awaits
            // the API call.
            SyncOne = new GenericCommand(async p =>
            {
                try
                {
                    // A null or non-ClassModel parameter leaves category null, and the exception
                    // that follows is caught below and reported.
                    var             category = p as ClassModel;
                    SystemTableMappingDto mapping  = getSelectedTableMap(mapBehaviour);

                    var mapModel = CategoryMapModel(
                                                    projectId,
                                                    mappingFactory,
                                                    api,
                                                    mapping.ClassMappings,
                                                    category);

                    var import = mapper.MapToDtoWithParams(
                                                           projectId,
                                                           category.ElementGuids,
                                                           mapModel.MappingCollection);

                    await api.ImportAsync(import);
                    MessageBox.Show(Localization.GetString("messageSyncCompleted", "Synchronisation completed!"),
                                    Localization.GetString("labelSynchronisation", "Synchronisation"), MessageBoxButton.OK,
                                    MessageBoxImage.Asterisk);
                }
                catch (Exception e)
                {
                    // Every exception lands here, including the MissingFieldException thrown when
                    // no project map is loaded. This reports failures in a message box instead of
                    // letting them leave the async command.
                    MessageBox.Show(string.Format(Localization.GetString("messageSyncFailedInfo",
                                                                         "Synchronisation Failed.\r\nReason:{0}\r\nStacktrace:\r\n {1}"),
                                                  e.Message, e.StackTrace));
                }
            }, nameof(SyncOne));

            var parameterMapView = new ParameterMapView();
            // Opens the parameter-mapping editor for the class passed as parameter. Its rows come
            // from the cloud definitions given to the constructor and the class's element guids,
            // merged with the stored class mapping when one exists. Cancel, AddNewDefinition and
            // Save are wired to that window.
            ShowMapping = new GenericCommand(p =>
            {
                var model = p as ClassModel;
                // The window instance is shared across invocations. If it reports IsInitialized,
                // it is closed and replaced by a fresh one before being filled.
                if ( parameterMapView.IsInitialized )
                {
                    parameterMapView.Close();
                    parameterMapView = new ParameterMapView();
                }

                var table = selectedTable;
                var oldMap = getCurrentMap(mapBehaviour, model);

                parameterMapView.SizeToContent = SizeToContent.Width;

                // Picks the factory overload. Without a stored class mapping the rows come from
                // the definitions alone; otherwise the stored mapping is passed as well.
                var mappingModels = oldMap == null ? mappingFactory.GetMappingModels(cloud_definitions, model.ElementGuids.ToArray()) :
                                         mappingFactory.GetMappingModels(cloud_definitions, model.ElementGuids.ToArray(),
                                                                         oldMap);

                var map = new CategoryMapModel(mappingModels);

                var parameterMapModel = new ParameterMapViewModel(map) {
                                                                           Cancel = new GenericCommand(p1 =>
                                                                           {
                                                                               parameterMapView.Close();
                                                                           }, "Cancel"),
                                                                           AddNewDefinition = new GenericCommand(_ =>
                                                                           {
                                                                               // Adds one row for this class's elements, built from
                                                                               // a placeholder definition named "new param". Only
                                                                               // the first model the factory returns is used.
                                                                               map.MappingCollection.Add(
                                                                                                         mappingFactory.GetMappingModels(new[]
                                                                                                                   {
                                                                                                                       new DefinitionDto {
                                                                                                                                             Name = "new param"
                                                                                                                                         }
                                                                                                                   },
                                                                                                                                         model.ElementGuids.ToArray())
                                                                                                           .First());
                                                                           }, "AddNewDefinition"),
                                                                           Save = new GenericCommand(p1 =>
                                                                           {
                                                                               // Changes reach the stored map only here; Cancel
                                                                               // closes without writing, leaving edits in the
                                                                               // unsaved CategoryMapModel. The table is the one selected
                                                                               // when the window opened.
                                                                               mapBehaviour.UpdateCategory(map.MappingCollection, table, model);
                                                                               parameterMapView.Close();
                                                                           }, "Save")
                                                                       };
                parameterMapView.DataContext = parameterMapModel;
                // Show is non-modal, so the command returns at once while the window stays open
                // and its commands act later.
                parameterMapView.Show();
            }, nameof(ShowMapping));

            SaveMapping = new GenericCommand(p =>
            {
                var dialog = new SaveFileDialog();

                dialog.AddExtension = true;
                // The suggested name joins the platform and the lower-cased project name with
                // spaces turned into underscores. For example, platform "Demo" and project "My
                // Site" give "Demo-my_site", and .json is added.
                dialog.FileName     = state.Platform + "-" + state.Project.Name.ToLowerInvariant().Replace(' ', '_');
                dialog.DefaultExt   = ".json";
                dialog.DefaultExt   = ".json";
                dialog.Filter       = "Mapping file (*.json)|*.json|All files (*.*)|*.*";
                dialog.FilterIndex  = 0;
                // FileOk fires only when the user confirms a file, so cancelling writes nothing.
                // The map is read at that moment, so it includes any Save made earlier.
                // WriteAllText replaces an existing file's contents.
                dialog.FileOk += (sender, args) =>
                {
                    var map        = mapBehaviour.GetMap();
                    var serializer = new NewtonsoftJsonSerializer();
                    var jsonString = serializer.Serialize(map);
                    File.WriteAllText(dialog.FileName, jsonString);
                };
                dialog.ShowDialog();
            }, nameof(SaveMapping));
            // Delegates entirely to the mapping behaviour. This view model does not rebuild its
            // tables or categories afterwards.
            LoadMapping = new GenericCommand(p =>
            {
                mapBehaviour.InitNewFile();
            }, nameof(LoadMapping));
            // Syncs the bottom classes of the selected table in turn and awaits each import before
            // the next. A failure therefore stops the loop and leaves the earlier classes already
            // imported. A missing project map is shown as an info message; other errors are traced
            // and then reported.
            ExecuteSync = new GenericCommand(async p =>
            {
                try
                {
                    // Iterates BottomClasses, not FilteredClasses, so classes with no elements are
                    // sent too.
                    foreach (var category in SelectedTable.BottomClasses)
                    {
                        var dto = new CategoryDto();
                        dto.Name         = category.Dto.Name;
                        dto.BuildInName = category.Dto.Code;

                        // Looked up again for each class, so GetMap is called once per iteration.
                        SystemTableMappingDto mapping = getSelectedTableMap(mapBehaviour);

                        var mapModel = CategoryMapModel(
                                                        projectId,
                                                        mappingFactory,
                                                        api,
                                                        mapping.ClassMappings,
                                                        category);
                        var import = mapper.MapToDtoWithParams(projectId, category.ElementGuids, mapModel.MappingCollection);
                        await api.ImportAsync(import);
                    }

                    MessageBox.Show(Localization.GetString("messageSyncCompleted", "Synchronisation completed!"),
                                    Localization.GetString("labelSynchronisation", "Synchronisation"), MessageBoxButton.OK,
                                    MessageBoxImage.Asterisk);
                }
                catch (MissingFieldException e)
                {
                    MessageBox.Show(e.Message, Localization.GetString("labelInfo", "Info"), MessageBoxButton.OK,
                                    MessageBoxImage.Asterisk, MessageBoxResult.OK);
                }
                catch (Exception e)
                {
                    // Writes the full exception details to the configured trace listeners before
                    // telling the user.
                    Trace.TraceError("msg: {0} \r\nStackTrace: {1}\r\nSource: {2}\r\nData: {3}\r\nTargetSite:{4}", e.Message,
                                     e.StackTrace,
                                     e.Source, e.Data, e.TargetSite.ToString());

                    MessageBox.Show(string.Format(Localization.GetString("messageSyncFailedInfo",
                                                                         "Synchronisation Failed.\r\nReason:{0}\r\nStacktrace:\r\n {1}"),
                                                  e.Message, e.StackTrace));
                }
            }, nameof(ExecuteSync));
        }

        /// <summary>
        /// Returns the selected table's entry in the project map. With no project map it throws
        /// MissingFieldException, which ExecuteSync shows as an info message. With no matching
        /// entry it returns a new SystemTableMappingDto instead of null.
        /// </summary>
        private SystemTableMappingDto getSelectedTableMap(IMappingBehaviour mapBehaviour)
        {
            ProjectMappingDto project = mapBehaviour.GetMap();
            if (project == null)
            {
                throw new MissingFieldException(string.Format(Localization.GetString("messageNoMappingsFoundNothingForSync", "No Mappings Found. There is nothing to Sync"), this.SelectedTable.SystemName,
                                                              SelectedTable.TableName));
            }

            // Table ids are compared as strings. For example, a TableId of 42 matches only an
            // entry whose SystemTableId is "42".
            var mapping = project.SystemTableMapping.FirstOrDefault(x => x.SystemTableId == SelectedTable.TableId.ToString());
            if (mapping == null)
            {
                mapping = new SystemTableMappingDto();
            }

            return mapping;
        }

        /// <summary>
        /// The early null check keeps getSelectedTableMap from throwing when no map is loaded. The
        /// match is by class code within the currently selected table.
        /// </summary>
        private ClassMappingDto getCurrentMap(IMappingBehaviour mapBehaviour, ClassModel model)
        {
            // Null when no project map is loaded or the selected table has no mapping for this class code.
            if (mapBehaviour.GetMap() == null)
            {
                return null;
            }

            return getSelectedTableMap(mapBehaviour).ClassMappings.FirstOrDefault(x => x.ClassCode == model.Dto.Code);
        }

        /// <summary>
        /// Builds the mapping rows a sync sends for one class. The entry carrying the class's code
        /// decides the result: without one the rows are empty. With one, project definitions are
        /// queried from the API and merged with that entry for the class's element guids. This
        /// method shares its name with the CategoryMapModel type, but the new expressions inside
        /// still construct the type.
        /// </summary>
        private static CategoryMapModel CategoryMapModel(string projectId, IDtoToModelMapper dtoToModelMapper, ICqrsInterface api,
                                                         List<ClassMappingDto> mapping, ClassModel category)
        {
            var mapModel = new CategoryMapModel(new MappingModel[]{});
            var categoryMapping = mapping.FirstOrDefault(x => x.ClassCode == category.Dto.Code);
            if (categoryMapping == null)
            {
                mapModel = new CategoryMapModel(new MappingModel[0]);
            }
            else
            {
                // Unlike ShowMapping, which uses the definitions given to the constructor, sync
                // fetches fresh definitions here, once per class that has a mapping.
                var cloud_definitions =
                    api.Query(QueryFactory.GetDefitions(projectId, null)).Definitions;
                mapModel = new CategoryMapModel(
                                                dtoToModelMapper.GetMappingModels(
                                                                                  cloud_definitions,
                                                                                  category.ElementGuids.ToArray(), categoryMapping));
            }

            return mapModel;
        }

        /// <summary>
        /// Filled by the SelectedTable setter and read by FilteredClasses.
        /// </summary>
        public ObservableCollection<ClassModel> Categories
        {
            get => categories;
            set
            {
                if (Equals(value, categories)) return;
                categories = value;
                OnPropertyChanged();
            }
        }

        public ICommand ShowMapping { get; set; }

        public ICommand ExecuteSync { get; set; }

        public ICommand Close { get; set; }
        public ICommand SyncOne { get; set; }
        public ICommand LoadMapping { get; set; }
        public ICommand SaveMapping       { get; set; }
    }
}
