/*
 * Drives a window that lists classification tables and the classes in the selected one, and sends
 * each class's element parameters to a remote API according to a saved mapping. The constructor
 * copies the tables, selects the first one and builds every command over the captured project id
 * and services. The sync commands read the current map from mapBehaviour, pick the entry for the
 * selected table, build a CategoryMapModel per class, convert it with mapper into an import and
 * await ImportAsync. ShowMapping opens a ParameterMapView editor whose Save hands the edited rows
 * back to mapBehaviour, which holds the map shared by every command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Tallenex.FENNOTOR.Pelvodor.Mui;
using Tallenex.FENNOTOR.DorroTra.SyncApi;
using Tallenex.FENNOTOR.DorroTra.SyncApi.DTO.Imports;
using Tallenex.FENNOTOR.DorroTra.SyncApi.DTO.Mappings;
using Tallenex.FENNOTOR.InfiniSync.Core.Interfaces;
using Tallenex.FENNOTOR.InfiniSync.Core.Models;
using Tallenex.FENNOTOR.InfiniSync.Core.Utils;

namespace Tallenex.FENNOTOR.InfiniSync.Core
{
    public class ClassMappingViewModel : ChangingModel
    {
        private DefinitionDto[] cloud_definitions;
        private IEnumerable<ClassModel> enumerable;
        private IDtoToModelMapper dtoToModelMapper;
        private ClassifierTableModel selectedTable;
        private System.Collections.ObjectModel.ObservableCollection<ClassifierTableModel> classificationTables;
        private System.Collections.ObjectModel.ObservableCollection<ClassModel> categories;

        public System.Collections.ObjectModel.ObservableCollection<ClassifierTableModel> ClassificationTables
        {
            get { return classificationTables; }
            set
            {
                if (Equals(value, classificationTables)) return;
                classificationTables = value;
                OnPropertyChanged(nameof(ClassificationTables));
            }
        }

        public ClassifierTableModel SelectedTable
        {
            get { return selectedTable; }
            set
            {
                if (Equals(value, selectedTable)) return;
                selectedTable = value;
                // The value must not be null, because its BottomClasses are read here; the new
                // Categories holds a copy of those classes.
                Categories = new System.Collections.ObjectModel.ObservableCollection<ClassModel>(value.BottomClasses);
                OnPropertyChanged(nameof(SelectedTable));
                OnPropertyChanged(nameof(Categories));
                // FilteredClasses is derived from Categories, so it has to be announced here or
                // bound views keep showing the previous table's list.
                OnPropertyChanged(nameof(FilteredClasses));
            }
        }

        public IEnumerable<ClassModel> FilteredClasses
        {
            // This is re-evaluated on every read. A class with ElementCount 0 has no elements to
            // send, so it is hidden; for counts 0, 3 and 5 it yields the last two classes.
            get { return Categories.Where(x => x.ElementCount > 0); }
        }

        public ClassMappingViewModel(SyncState state, DefinitionDto[] cloud_definitions, IDtoToModelMapper mappingFactory,
            IEnumerable<Models.ClassifierTableModel> SyncTables, ICqrsInterface api,
            ICqrsImportMapper mapper,
            IMappingBehaviour mapBehaviour)
        {
            // The id is read once, so every command keeps using the project that was current when
            // the view model was built.
            var projectId = state.Project.Id;

            ClassificationTables =
                new System.Collections.ObjectModel.ObservableCollection<Models.ClassifierTableModel>(SyncTables);
            // This runs the SelectedTable setter, which fills Categories; SyncTables therefore
            // needs at least one table, since FirstOrDefault gives null on an empty sequence.
            SelectedTable = ClassificationTables.FirstOrDefault();

            // The command parameter is the ClassModel to send; only that class's elements are
            // imported, and any failure, including a missing map, is shown as an error with its
            // stack trace.
            SyncOne = new GenericCommand(async p =>
            {
                try
                {
                    var category = p as ClassModel;
                    var mapModel = getSelectedTableMap(mapBehaviour);
                    var categorymapping = CategoryMapModel(projectId, mappingFactory, api, mapModel.ClassMappings, category);
                    var import = mapper.MapToDtoWithParams(projectId, category.ElementGuids, categorymapping.MappingCollection);
                    await api.ImportAsync(import);
                    MessageBox.Show(Localization.GetString("messageSyncCompleted", "Synchronisation completed!"), Localization.GetString("labelSynchronisation", "Synchronisation"), MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception x)
                {
                    MessageBox.Show(
                        string.Format(Localization.GetString("messageSyncFailedInfo", "Synchronisation Failed.\r\nReason:{0}\r\nStacktrace:\r\n {1}"), x.Message, x.StackTrace));
                }
            }, "SyncOne");

            ParameterMapView win = new ParameterMapView();
            // Only one editor window is kept: each call closes the previous instance and builds a
            // new one, because a closed WPF Window cannot be shown again.
            ShowMapping = new GenericCommand(p =>
            {
                var model = p as ClassModel;
                if (win.IsInitialized)
                {
                    win.Close();
                    win = new ParameterMapView();
                }

                var table = selectedTable;
                var map = getCurrentMap(mapBehaviour, model);

                win.SizeToContent = SizeToContent.Width;
                MappingModel[] models;
                // Without a saved mapping the rows come only from the definitions and element ids;
                // with one, the saved class mapping is passed in so its values seed the rows.
                if (map == null)
                    models = mappingFactory.GetMappingModels(cloud_definitions, model.ElementGuids.ToArray());
                else
                    models = mappingFactory.GetMappingModels(cloud_definitions, model.ElementGuids.ToArray(), map);

                var mapping = new CategoryMapModel(models);

                var vm = new ParameterMapViewModel(mapping);
                vm.Cancel = new GenericCommand(p1 =>
                {
                    win.Close();
                }, "Cancel");
                // Adds a row for a placeholder definition named "new param" built over the same
                // elements; only the first generated model is appended.
                vm.AddNewDefinition = new GenericCommand(_ =>
                {
                    mapping.MappingCollection.Add(mappingFactory.GetMappingModels(
                        new[] { new DefinitionDto() { Name = "new param" } }, model.ElementGuids.ToArray()).First());
                }, "AddNewDefinition");
                vm.Save = new GenericCommand(p1 =>
                {
                    // This uses the table selected when the window opened, not the one selected at
                    // save time.
                    mapBehaviour.UpdateCategory(mapping.MappingCollection, table, model);
                    win.Close();
                }, "Save");

                win.DataContext = vm;
                win.Show();
            }, "ShowMapping");

            SaveMapping = new GenericCommand(p =>
            {
                var dialog = new Microsoft.Win32.SaveFileDialog();
                dialog.AddExtension = true;

                // The project name is lowercased and spaces become underscores, so a project
                // "North Wing" gives "<platform>-north_wing", and the dialog then adds ".json".
                dialog.FileName = state.Platform + "-" + state.Project.Name.ToLowerInvariant().Replace(" ", "_"); // Default file name
                dialog.DefaultExt = ".json"; // Default file extension
                dialog.DefaultExt = ".json"; // Default file extension
                dialog.Filter = "Mapping file (*.json)|*.json|All files (*.*)|*.*";
                dialog.FilterIndex = 0;
                // The file is written only after the user confirms a name; the map is read at that
                // moment and File.WriteAllText replaces any existing file.
                dialog.FileOk += (sender, args) =>
                {
                    var map = mapBehaviour.GetMap();
                    var serializer = new NewtonsoftJsonSerializer();
                    System.IO.File.WriteAllText(dialog.FileName, serializer.Serialize(map));
                };
                dialog.ShowDialog();
            }, "SaveMapping");

            LoadMapping = new GenericCommand(p =>
            {
                mapBehaviour.InitNewFile();
            }, "LoadMapping");

            ExecuteSync = new GenericCommand(async p =>
            {
                try
                {
                    // Every class of the table is sent, including those FilteredClasses hides.
                    // Imports run one after another, and the first failure ends the loop, so later
                    // classes are not sent.
                    foreach (var cat in SelectedTable.BottomClasses)
                    {
                        var category2 = new CategoryDto();
                        category2.Name = cat.Dto.Name;
                        category2.BuildInName = cat.Dto.Code;

                        // The map is read again for each class, so each import uses what
                        // mapBehaviour holds at that point.
                        var mapModel = getSelectedTableMap(mapBehaviour);
                        var categorymapping = CategoryMapModel(projectId, mappingFactory, api, mapModel.ClassMappings,
                            cat);
                        var import = mapper.MapToDtoWithParams(projectId, cat.ElementGuids,
                            categorymapping.MappingCollection);
                        await api.ImportAsync(import);
                    }

                    MessageBox.Show(Localization.GetString("messageSyncCompleted", "Synchronisation completed!"), Localization.GetString("labelSynchronisation", "Synchronisation"), MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (MissingFieldException m)
                {
                    // A missing map is reported as information rather than as a failure.
                    MessageBox.Show(m.Message, Localization.GetString("labelInfo", "Info"), MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                }
                catch (Exception x)
                {
                    System.Diagnostics.Trace.TraceError("msg: {0} \r\nStackTrace: {1}\r\nSource: {2}\r\nData: {3}\r\nTargetSite:{4}", x.Message, x.StackTrace, x.Source, x.Data, x.TargetSite.ToString());
                    MessageBox.Show(
                        string.Format(Localization.GetString("messageSyncFailedInfo", "Synchronisation Failed.\r\nReason:{0}\r\nStacktrace:\r\n {1}"), x.Message, x.StackTrace));
                }
            }, "ExecuteSync");

        }

        /// <summary>
        /// Returns the mapping entry for the selected table, matched by comparing SystemTableId
        /// with the table id as a string; an empty entry stands in when none matches. When no map
        /// is loaded at all it throws MissingFieldException, whose message is formatted with the
        /// table's system and table names.
        /// </summary>
        private SystemTableMappingDto getSelectedTableMap(IMappingBehaviour mapBehaviour)
        {
            var map = mapBehaviour.GetMap();
            if (map == null)
                throw new MissingFieldException(
                    string.Format(Localization.GetString("messageNoMappingsFoundNothingForSync", "No Mappings Found. There is nothing to Sync"), SelectedTable.SystemName, SelectedTable.TableName));
            var mapModel =
                map.SystemTableMapping.FirstOrDefault(
                    x => x.SystemTableId == SelectedTable.TableId.ToString());
            if (mapModel == null)
            {
                mapModel = new SystemTableMappingDto();
            }

            return mapModel;
        }

        private ClassMappingDto getCurrentMap(IMappingBehaviour mapBehaviour, ClassModel model)
        {
            // Classes are matched by code, and the first match wins. The result is null when no
            // map is loaded or the class has no saved mapping.
            if (mapBehaviour.GetMap() == null)
                return null;
            var map = getSelectedTableMap(mapBehaviour).ClassMappings.FirstOrDefault(x => x.ClassCode == model.Dto.Code);
            return map;
        }

        public System.Collections.ObjectModel.ObservableCollection<ClassModel> Categories
        {
            get { return categories; }
            set
            {
                if (Equals(value, categories)) return;
                categories = value;
                OnPropertyChanged(nameof(Categories));
            }
        }

        /// <summary>
        /// Builds the mapping rows for one class: an empty collection when no class mapping has the
        /// class's code, otherwise rows built from the saved mapping and the definitions queried
        /// for the project.
        /// </summary>
        private static CategoryMapModel CategoryMapModel(string projectId, IDtoToModelMapper dtoToModelMapper, ICqrsInterface api,
            List<ClassMappingDto> mapping, ClassModel category)
        {
            CategoryMapModel result = new CategoryMapModel(new MappingModel[] { });
            var existingMap = mapping.FirstOrDefault(x => x.ClassCode == category.Dto.Code);
            if (existingMap == null)
            {
                result = new CategoryMapModel(new MappingModel[] { });
            }
            else
            {
                // The definitions are fetched from the API on each call, so a full sync queries
                // once per class that has a mapping.
                var cloud_defs = api.Query(QueryFactory.GetDefitions(projectId)).Definitions;
                result = new CategoryMapModel(dtoToModelMapper.GetMappingModels(cloud_defs,
                    category.ElementGuids.ToArray(),
                    existingMap));
            }

            return result;
        }

        /// <summary>
        /// ShowMapping and SyncOne take the ClassModel to work on as their command parameter.
        /// </summary>
        public ICommand ShowMapping { get; set; }
        public ICommand ExecuteSync { get; set; }
        public ICommand Close { get; set; }
        public ICommand SyncOne { get; set; }
        public ICommand LoadMapping { get; set; }
        public ICommand SaveMapping { get; set; }
    }

    /// <summary>
    /// Wraps mapping rows in an observable collection so the editor and the import step share one
    /// list; the constructor copies the given sequence, so the caller's source is not changed by
    /// later edits.
    /// </summary>
    public class CategoryMapModel : ChangingModel
    {
        private System.Collections.ObjectModel.ObservableCollection<MappingModel> _mappingCollection;

        public CategoryMapModel(IEnumerable<MappingModel> models)
        {
            _mappingCollection = new System.Collections.ObjectModel.ObservableCollection<MappingModel>(models);
        }

        public System.Collections.ObjectModel.ObservableCollection<MappingModel> MappingCollection
        {
            get { return _mappingCollection; }
            set
            {
                if (Equals(value, _mappingCollection)) return;
                _mappingCollection = value;
                OnPropertyChanged(nameof(MappingCollection));
            }
        }
    }
}
