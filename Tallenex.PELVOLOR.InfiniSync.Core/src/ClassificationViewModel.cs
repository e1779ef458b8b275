/*
 * Drives the classification panel, whose commands move the model selection into and out of classes
 * of classifier trees and mirror additions in each class's local ElementGuids after batched
 * imports through state.SyncApi. SyncState holds the connection, project, server and the
 * Classifiers collection, and most commands can run only while it reports a connection. Before
 * adding or resetting a class, the code looks for the same elements in other classes and asks
 * whether to remove them there. Other commands open child windows for file attachment, class
 * mapping and new classifier tables. The rest push hyperlinks built by buildLink, import element
 * parameters through the recorder, and delete an empty table.
 */
using Tallenex.PELVOLOR.DorroTra.SyncApi;
using Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Dto = Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports;
using Tallenex.PELVOLOR.InfiniSync.Core.Interfaces;
using System;
using Tallenex.PELVOLOR.InfiniSync.Core.Models;
using System.Diagnostics;
using Tallenex.MELVOTOR.AppInfo;
using Localization = Tallenex.Mui.Localization;
using Tallenex.PELVOLOR.InfiniSync.Core.Views;
using Tallenex.PELVOLOR.InfiniSync.Core.Utils;
using System.Text;
using System.IO;
using Tallenex.PELVOLOR.InfiniSync.Core.ViewModels;


namespace Tallenex.PELVOLOR.InfiniSync.Core
{
    public partial class ClassificationViewModel : ChangingModel
    {
        private ClassModel _selectedClass;
        private ICqrsImportMapper _mapper;
        private SysElementModel _selectedSysElement;
        private ISerializer _serializer;
        ClassifierTableModel _selectedTable;
        public ICommand UploadFile { get; private set; }

        public SyncState state { get; private set; }
        public GenericCommand ImportElementInformation { get; private set; }

        public GenericCommand RemoveClassifier { get; private set; }

        /// <summary>
        /// Payload serialized into each element link; its two fields carry the project id and the
        /// element id.
        /// </summary>
        private class ElementUrlJson
        {
            public string project_id;
            public string element_id;
        }

        public ClassifierTableModel SelectedTable
        {
            get => _selectedTable;
            set
            {
                _selectedTable = value;
                OnPropertyChanged();
            }
        }

        #region Commands
        public ICommand RemoveLinksToSelected { get; set; }
        public ICommand AddLinksToSelected { get; set; }

        public ICommand AddClassifierCommand { get; set; }
        #endregion
        #region Links
        /// <summary>
        /// Encodes the UTF-8 bytes of source as standard Base64, e.g. "ab" becomes "YWI=".
        /// </summary>
        public static string ToBase64String(string source)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(source));
        }

        /// <summary>
        /// Builds the link for one element id. The serialized project and element ids are
        /// Base64-encoded and placed after the "#" of element.html under the current server's app
        /// address.
        /// </summary>
        private string buildLink(string element)
        {
            var linkData = ToBase64String(
                _serializer.Serialize(new ElementUrlJson()
                {
                    element_id = element,
                    project_id = state.Project.Id
                }));
            return $"{state.CurrentServer.app}element.html#{linkData}";
        }
        #endregion
        #region Internals
        /// <summary>
        /// Sends elements to the class in batches of step ids, one import per batch. For 1200 ids,
        /// batches 0, 1 and 2 carry 500, 500 and 200 ids, and the loop stops because 3 * 500 &gt;=
        /// 1200. A failing batch is recorded and later batches are still sent. If any batch failed,
        /// an AggregateException is thrown and ElementGuids is left unchanged, even for the batches
        /// that succeeded. An empty array sends nothing.
        /// </summary>
        private void AddElementsToCategory(string[] elements, ClassModel category)
        {
            const int step = 500;
            int n = 0;
            List<Exception> exceptions = new List<Exception>();
            while (n * step < elements.Length)
            {
                try
                {
                    var current = elements.Skip(n * step).Take(step).ToArray();
                    var query = QueryFactory.ClassifyElements(state.Project.Id, category.TableId, category.Dto.Code, current);
                    var result = state.SyncApi.Import(query);
                    Console.WriteLine(result);
                    n++;
                }
                catch (Exception e)
                {
                    exceptions.Add(new Exception(string.Format(Localization.GetString("messageElementsAdditionToForBatchFailed", "Add Elements {0} to [{1}] for batch {2} failed."), step, category.Dto.Code, n), e));
                    // n must advance in the catch as well, otherwise a failing batch would be
                    // retried without end.
                    n++;
                }
            }
            if (exceptions.Any()) throw new AggregateException(exceptions);
            // Only ids not already in ElementGuids are added, so repeating an add does not count
            // an element twice.
            elements.Where(x => !category.ElementGuids.Contains(x)).ToList().ForEach(x => category.ElementGuids.Add(x));
            // Raised on the class itself so that bound element counts refresh after the additions.
            category.OnPropertyChanged(nameof(category.ElementCount));

        }

        /// <summary>
        /// Lazily yields, for each class in every classifier except classes sharing notMe's
        /// Dto.Code, the selected ids that class already holds. For example, selected {a, b, c} and
        /// another class holding {b, x} yields that class with [b]. Classes with no overlap are
        /// skipped. Each enumeration re-runs the search against the current ElementGuids.
        /// </summary>
        private IEnumerable<Tuple<ClassModel, string[]>> FindDuplicatesInOtherCats(string[] selected, ClassModel notMe)
        {
            foreach (var otherCat in state.Classifiers.SelectMany(x => x.FlatClasses).Where(x => x.Dto.Code != notMe.Dto.Code))
            {
                var elems = otherCat.ElementGuids.Intersect(selected).ToArray();
                if (elems.Length > 0)
                {
                    yield return new Tuple<ClassModel, string[]>(otherCat, elems);
                }
            }
        }
        #endregion
        #region Properties
        public ClassModel SelectedClass
        {
            get => _selectedClass;
            set
            {
                if (object.Equals(value , _selectedClass))return;
                _selectedClass = value;
                OnPropertyChanged();
            }
        }
       
        public ICommand SyncAll { get; set; }
        public ICommand ClearAll { get; set; }
        public ICommand ClearSelected { get; set; }
        public ICommand AddSelected { get; set; }
        public ICommand ResetSelected { get; set; }
        public ICommand RemoveSelected { get; set; }
        public ICommand UpdateClassSelection { get; set; }
        #endregion


        /// <summary>
        /// Wires up every command. The attachment and class-mapping windows are created here once
        /// and replaced each time their command runs again.
        /// </summary>
        public ClassificationViewModel(SyncState state, ISimpleSelector selector, IDtoToModelMapper dtoToModelMapper, ICqrsImportMapper mapper,IHyperLinker linker, ISerializer serializer, IParamRecorder recorder)
        {
            this.state = state;
            _serializer = serializer;
            _mapper = mapper;
            // Replaces the contents of a bottom-level class with the current selection: everything
            // the class holds is removed, then the selection is added. If duplicates exist
            // elsewhere and the user answers No, nothing changes, not even the reset.
            ResetSelected = new GenericCommand((p)=> 
            {
                if(SelectedClass != null && SelectedClass.IsBottom)
                {
                    var selectedGuids = selector.GetSelected();
                    var duplicates =FindDuplicatesInOtherCats(selectedGuids, SelectedClass);
                    if (duplicates.Any()) 
                    { 
                        var dialogResult =MessageBox.Show(Localization.GetString("messageDoYouWantToRemoveDuplicatedElementsFromOtherCategories", "Remove duplicated elements from other categories?"), Localization.GetString("labelDuplicatesFound", "Duplicates Found"), MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (dialogResult == MessageBoxResult.Yes)
                        {
                            foreach (var d in duplicates)
                            {
                                RemoveElementsFromCategroy(d.Item2, d.Item1);
                            }
                            // ToArray snapshots the class's current ids before they are handed
                            // over for removal.
                            RemoveElementsFromCategroy(SelectedClass.ElementGuids.ToArray(), SelectedClass);
                            AddElementsToCategory(selectedGuids, SelectedClass);
                        }
                    }
                    else
                    {
                        RemoveElementsFromCategroy(SelectedClass.ElementGuids.ToArray(), SelectedClass);
                        AddElementsToCategory(selectedGuids, SelectedClass);
                    }
                }
            }, () => state.IsConnected, "ResetSelected");

            AddLinksToSelected = new GenericCommand((p)=>
            {
                // buildLink is passed as a callback so the linker can produce a link from an
                // element id.
                linker.AddLinkToSelected(ApplicationInfo.VendorInfoManager.GetAppNamePelvodor(), state.SyncApi, state.Project.Id, buildLink);
            },()=> state.IsConnected, "AddLinksToSelected");

            RemoveLinksToSelected = new GenericCommand((p)=>
            {
                linker.RemoveToSelected(ApplicationInfo.VendorInfoManager.GetAppNamePelvodor(), state.SyncApi, state.Project.Id, buildLink);
            }, () => state.IsConnected, "RemoveLinksToSelected");

            #region UploadFile
            // One attachment window reference is kept for the command's lifetime. The lambdas
            // capture this local variable, so after it is replaced they refer to the newest
            // window.
            AttachDocument attachDocumentView =new AttachDocument();
            UploadFile = new GenericCommand((p) =>
            {
                // An already created window is closed and swapped for a fresh one, so this command
                // keeps at most one attachment window open. Each opening gets a new view model
                // with freshly queried attachment definitions.
                if (attachDocumentView.IsInitialized)
                {
                    attachDocumentView.Close();
                    attachDocumentView = new AttachDocument();

                }
                var viewModel = new AttachDocumenetViewModel(state.SyncApi, state.Project.Id, selector);
                // Close is supplied here because the view model holds no reference to its window.
                viewModel.Close = new GenericCommand((pp) =>
                {
                    attachDocumentView.Close();
                },"Close Attachment window");
                attachDocumentView.SizeToContent = SizeToContent.WidthAndHeight;
                attachDocumentView.DataContext = viewModel;
                attachDocumentView.Show();
            }, 
            ()=> state.IsConnected, 
            "UploadFile") ;
            #endregion
            // Adds the selection to a bottom-level class. When some ids already sit in other
            // classes, the user chooses whether to take them out there, and answering No leaves
            // everything as it was.
            AddSelected = new GenericCommand((p) => {
                Trace.TraceInformation("Executing Command:AddSelected");
                if (SelectedClass != null && SelectedClass.IsBottom)
                {
                    var selectedGuids = selector.GetSelected();
                    var duplicates = FindDuplicatesInOtherCats(selectedGuids, SelectedClass);
                    if (duplicates.Any())
                    {
                        foreach (var d in duplicates)
                        {
                            Trace.TraceInformation("{0} duplicates found in {1} Class ", d.Item2.Length, d.Item1.Dto.Code);
                        }
                        var dialogResult =MessageBox.Show(Localization.GetString("messageDoYouWantToRemoveDuplicatedElementsFromOtherCategories", "Remove duplicated elements from other categories?"), Localization.GetString("labelDuplicatesFound", "Duplicates Found"), MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (dialogResult == MessageBoxResult.Yes)
                        {
                            foreach (var d in duplicates)
                            {
                                RemoveElementsFromCategroy(d.Item2, d.Item1);
                            }
                            AddElementsToCategory(selectedGuids, SelectedClass);
                        }
                    }
                    else
                    {
                        Trace.TraceInformation("No dublicates found");
                        AddElementsToCategory(selectedGuids, SelectedClass);
                    }
                }
            }, () => state.IsConnected&& selector.GetSelected().Length != 0, "AddSelected");
            // Unlike adding, removal works on any selected class, not only bottom-level ones,
            // after a confirmation naming the element count and the class code.
            RemoveSelected = new GenericCommand((p) => {
                if (SelectedClass != null)
                {
                    var selected = selector.GetSelected();
                    var dialogResult = MessageBox.Show(string.Format(Localization.GetString("messageRemovingElementsFromClassQuestion","Removing {0} elements from [{1}] Class. Are you sure?"), selected.Length, SelectedClass.Dto.Code), "", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (dialogResult == MessageBoxResult.Yes)
                    {
                        Trace.TraceInformation("Removing {0} elements from [{1}] Class.", selected.Length, SelectedClass.Dto.Code);
                        RemoveElementsFromCategroy(selected, SelectedClass);
                    }
                }
            }, () => state.IsConnected && selector.GetSelected().Length !=0, "RemoveSelected");
            // The parameter is the clicked tree node. A ClassModel selects that class and clears
            // SelectedTable, and a ClassifierTableModel selects the table and clears
            // SelectedClass. Anything else, including null, clears both.
            UpdateClassSelection = new GenericCommand((p) => { 
                if (p is ClassModel @class)
                {
                    Trace.TraceInformation("Class:{0} Selected", @class.Dto.Code);
                    SelectedClass = @class ;
                    if (state.ModelSelectionEnabled)
                    {
                        // When model selection is enabled, the model selects every element of the
                        // class. The task is not awaited, so only a failure already recorded when
                        // Select returns is rethrown here.
                        var task = selector.Select(@class.AllElements.ToArray());
                        if (task.IsFaulted) throw task.Exception;
                    }
                }
                else
                {
                    SelectedClass = null;
                }
                if (p is ClassifierTableModel table)
                {
                    SelectedTable = table;
                }
                else
                {
                    SelectedTable = null;
                }
            },"UpdateClassSelection");

            // Reads two parameters of each selected element from the server and hands them to the
            // recorder, together with all project definitions keyed by Key. An empty selection
            // ends with an info box instead of an error.
            ImportElementInformation = new GenericCommand((p)=> 
            {
                try
                {
                    var guids  = selector.GetSelected();
                    if(guids.Length == 0) throw new InvalidDataException("Select some elements");
                    var compositeElements = state.SyncApi.Query<ImportDto>(QueryFactory.GetCompositeElements(state.Project.Id, guids, new string[] {"IDP_Product_ID", "IDT_Type_ID" })).Elements;
                    // ToDictionary throws if two definitions share the same Key.
                    var definitions = state.SyncApi.Query<ImportDto>(QueryFactory.GetDefitions(state.Project.Id)).Definitions.ToDictionary(x=>x.Key,y=>y);
                    var errors = new List<KeyNotFoundException>(5);
                    foreach (var c in compositeElements)
                    {
                        try
                        {
                            recorder.Record(c.UniqueId, c.Params.ToArray(),definitions);
                        }
                        catch (KeyNotFoundException e)
                        {
                            // Only a KeyNotFoundException is collected per element, so the
                            // remaining elements are still recorded; any other exception leaves
                            // the loop.
                            errors.Add(e);
                        }
                    }

                    if (errors.Any())
                    {
                        // The message lists at most 20 of the collected messages as {0} and the
                        // full count as {1}, e.g. 25 failures show 20 lines and the number 25.
                        // Only InvalidDataException is caught below, so this exception leaves the
                        // command.
                        throw new AggregateException(string.Format(Localization.GetString("messageCompletionWithErrorsFilesNotFound", "Completed with errors.\r\n Could not find {1} Elements in the project.:\r\n{0} \r\n..."), string.Join("\r\n", errors.ToArray().Select(x => x.Message).Take(20)), errors.Count));
                    }
                }
                catch (InvalidDataException invalidData)
                {
                    MessageBox.Show(invalidData.Message, Localization.GetString("labelInfo", "Info"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }},()=>state.IsConnected, "ImportElementInformation"
            );

            #region SyncAll
            // Reused like the attachment window: closed and recreated on each SyncAll, so only one
            // mapping window from this command is open.
            var classMappingView = new ClassMappingView();

            SyncAll = new GenericCommand((p)=>
            {
                if (classMappingView.IsInitialized)
                {
                    classMappingView.Close();
                    classMappingView = new ClassMappingView();
                } 

                // Definitions are queried on every run, so the mapping view model sees the
                // project's current ones.
                var ipmDefs = state.SyncApi.Query(QueryFactory.GetDefitions(state.Project.Id)).Definitions;
                var viewModel = new ClassMappingViewModel(state, ipmDefs, dtoToModelMapper, state.Classifiers, state.SyncApi, mapper, state.MapBehaviour);
                classMappingView.SizeToContent = SizeToContent.Width;
                classMappingView.DataContext = viewModel;
                classMappingView.Show();
            }, ()=>state.IsConnected, "SyncAll");
            #endregion
            #region AddClassifierTable    
            // Opens a modal dialog with a new view model each time. Ok and Cancel are assigned
            // here because both must close this particular dialog.
            AddClassifierCommand = new GenericCommand(p =>
            {
                var addClassifierView = new AddClassifierTable();
                var viewModel = new AddClassifierViewModel(state.ClassifierApi, state.Classifiers);
                addClassifierView.DataContext = viewModel;
                viewModel.Ok = new GenericCommand(pp =>
                {
                    // Builds the table DTO from the chosen system and table plus the classes
                    // fetched for that table, then imports it. Classifiers is reloaded so the new
                    // tree is present before the dialog closes.
                    var tableDto = viewModel.SelectedSystem.GetClassTableDTO(viewModel.SelectedTable, state.ClassifierApi.GetClasses(viewModel.SelectedTable));
                    state.SyncApi.Import(new ImportDto() { ImportType = "classification_table", Project = state.Project.Id, ClassTable = tableDto });
                    state.LoadClassifiers();
                    addClassifierView.Close();
                }, "Ok");
                viewModel.Cancel = new GenericCommand(pp => { addClassifierView.Close(); }, "Cancel");
                // Subscribed before ShowDialog, which blocks. Each change of table rebuilds the
                // same DTO that Ok would send and shows it serialized as JSON.
                viewModel.PropertyChanged += (sender, args) =>
                {
                    if (args.PropertyName == nameof(viewModel.SelectedTable))
                    {
                        var tableDto = viewModel.SelectedSystem.GetClassTableDTO(viewModel.SelectedTable, state.ClassifierApi.GetClasses(viewModel.SelectedTable));
                        viewModel.JSON = _serializer.Serialize(tableDto);
                    }
                };
                addClassifierView.SizeToContent = SizeToContent.WidthAndHeight;
                addClassifierView.ShowDialog();
            }, () => state.IsConnected, "AddClassifierCommand");
            #endregion
            RemoveClassifier = new GenericCommand((p)=> 
            {
                // A tree can be deleted only when the element counts of all its bottom classes add
                // up to zero; otherwise the user is told to empty it first.
                if(SelectedTable.BottomClasses.Sum(x=>x.ElementCount)>0)
                {
                    MessageBox.Show(string.Format( Localization.GetString("messageForRemoveTreeRemoveAllElementsFromTree","You must remove all elements from {0} tree, before it can be removed"),_selectedTable.TableName), Localization.GetString("labelRemoveTree", "Remove Tree"));
                    return;
                }
                state.SyncApi.Import(new ImportDto()
                {
                    ImportType = "classification_table",
                    Project = state.Project.Id,
                    ClassTable = new ImportClassificationTableDto()
                    {
                        Id = SelectedTable.ID,
                        Action = "delete"
                    }
                });
                // The local collection changes only after the delete import returns without
                // throwing.
                state.Classifiers.Remove(SelectedTable);
            },
            ()=> SelectedTable != null && state.IsConnected,
            "Delete Classification table"
            );
        }
    }
}
