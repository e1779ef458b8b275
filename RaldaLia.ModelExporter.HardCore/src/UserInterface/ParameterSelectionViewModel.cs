/*
 * Backs a window where the user picks which parameter headers become output columns and saves
 * those column lists as named presets grouped by category. The constructor starts loading the
 * available headers from the extractor for the selected categories. It hooks change notifications
 * so InfoTagCategories stays current and builds a grouped view over the presets. It then creates
 * the commands as closures over the shared state. ActiveColumns is the working list those commands
 * edit in place. Moving, adding, removing and applying columns raise ColumnsChanged with an array
 * copy of it. EditingInfoTag is the form's scratch preset, which is cloned or copied onto the
 * stored preset on save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using RaldaLia.ModelExporter.HardCore.Models;
using Newtonsoft.Json;

namespace RaldaLia.ModelExporter.HardCore.UserInterface
{
    public class ParameterSelectionViewModel : ChangingModel
    {
        private Window _window;
        private InfoTagModel _selectedInfoTagModel;
        private IEnumerable<IParamHeader> _selectedAvalibleParams;
        private IEnumerable<IParamHeader> _selectedActiveParams;
        private ObservableCollection<IParamHeader> _activeColumns;
        private InfoTagModel _editingInfoTag;
        private IParamHeader _selectedParam;

        /// <summary>
        /// Returns an empty array until the asynchronous load started in the constructor assigns
        /// the sorted headers, so bindings never receive null.
        /// </summary>
        public IEnumerable<IParamHeader> AvalibleParamCollection
        {
            get
            {
                return _avalibleParamCollection ?? Array.Empty<IParamHeader>();
            }
            private set
            {
                if (Equals(value, _avalibleParamCollection)) return;
                _avalibleParamCollection = value;
                OnPropertyChanged(nameof(AvalibleParamCollection));
            }
        }

        /// <summary>
        /// A new list is built on every read.
        /// </summary>
        public List<string> ParamLocations
        {
            get
            {
                return new List<string>()
                {
                    "All",
                    "Instance",
                    "Type",
                    "HostInstance",
                    "HostType",
                    "Calculated"
                };
            }
        }

        private IEnumerable<IParamHeader> _avalibleParamCollection;
        private string _locationFilter;
        private string _nameFilter;

        public string LocationFilter
        {
            get => _locationFilter;
            set
            {
                if (Equals(value, _locationFilter)) return;
                _locationFilter = value;
                OnPropertyChanged(nameof(LocationFilter));
            }
        }

        public string NameFilter
        {
            get => _nameFilter;
            set
            {
                if (Equals(value, _nameFilter)) return;
                _nameFilter = value;
                OnPropertyChanged(nameof(NameFilter));
            }
        }

        /// <summary>
        /// Commands change this collection in place rather than replacing it, so views follow
        /// changes through its CollectionChanged notifications.
        /// </summary>
        public ObservableCollection<IParamHeader> ActiveColumns
        {
            get => _activeColumns;
            set
            {
                if (Equals(value, _activeColumns)) return;
                _activeColumns = value;
                OnPropertyChanged(nameof(ActiveColumns));
            }
        }

        public GenericObservableCollectionModel<InfoTagModel> Infotags { get; set; }

        /// <summary>
        /// Recomputed on every read, for example categories "A", "B", "A" yield "A", "B". The
        /// constructor raises PropertyChanged for it when presets change.
        /// </summary>
        public IEnumerable<string> InfoTagCategories
        {
            get
            {
                return Infotags.Coll.Select(x => x.Category).Distinct();
            }
        }

        public ListCollectionView InfotagView { get; set; }

        /// <summary>
        /// The getter lazily creates a blank preset when none is selected, so it never returns
        /// null. Setting null only makes the next read create a new blank preset, and that read
        /// raises no notification.
        /// </summary>
        public InfoTagModel SelectedInfoTagModel
        {
            get
            {
                return _selectedInfoTagModel ?? (_selectedInfoTagModel = new InfoTagModel());
            }
            set
            {
                if (Equals(value, _selectedInfoTagModel)) return;
                _selectedInfoTagModel = value;
                OnPropertyChanged(nameof(SelectedInfoTagModel));
            }
        }

        /// <summary>
        /// The constructor assigns the backing field directly, so the first instance is set without
        /// a change notification.
        /// </summary>
        public InfoTagModel EditingInfoTag
        {
            get
            {
                return _editingInfoTag;
            }
            set
            {
                if (Equals(value, _editingInfoTag)) return;
                _editingInfoTag = value;
                OnPropertyChanged(nameof(EditingInfoTag));
            }
        }

        /// <summary>
        /// Set by UpdateAvalibleSelection to a deferred Cast, so it is enumerated against the
        /// passed selection each time it is used.
        /// </summary>
        public IEnumerable<IParamHeader> SelectedAvalibleParams
        {
            get
            {
                return _selectedAvalibleParams ?? Array.Empty<IParamHeader>();
            }
            set
            {
                if (Equals(value, _selectedAvalibleParams)) return;
                _selectedAvalibleParams = value;
                OnPropertyChanged(nameof(SelectedAvalibleParams));
            }
        }

        public IEnumerable<IParamHeader> SelectedActiveParams
        {
            get
            {
                return _selectedActiveParams ?? Array.Empty<IParamHeader>();
            }

            set
            {
                if (Equals(value, _selectedActiveParams)) return;
                _selectedActiveParams = value;
                OnPropertyChanged(nameof(SelectedActiveParams));
            }
        }

        /// <summary>
        /// Handlers receive an array copy, so they cannot change ActiveColumns through the event
        /// argument.
        /// </summary>
        public event EventHandler<IParamHeader[]> ColumnsChanged;

        public ParameterSelectionViewModel(GenericObservableCollectionModel<CategoryModel> categories, IParamHeader[] NavigatorColumns, GenericObservableCollectionModel<InfoTagModel> infotags, IParameterExtractor extractor)
        {

            Infotags = infotags;
            ActiveColumns = new ObservableCollection<IParamHeader>(NavigatorColumns);
            _editingInfoTag = new InfoTagModel();

            // The headers come sorted by Name and are assigned when the extractor's task
            // completes, not necessarily before the constructor returns.
            var loadAvalibleParams = new GenericCommand(async p =>
            {
                var headers = await extractor.GetHeadersByCategory(categories.SelectedCollection.ToArray());
                AvalibleParamCollection = headers.OrderBy(x => x.Name);
            });

            loadAvalibleParams.Execute(null);

            // Only presets present at this point get the Category handler. Presets added later
            // raise InfoTagCategories through CollectionChanged when added, but not when their
            // Category changes.
            Infotags.Coll.ToList().ForEach(x => x.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(InfoTagModel.Category))
                {
                    OnPropertyChanged(nameof(InfoTagCategories));
                }
            });

            Infotags.Coll.CollectionChanged += (sender, args) =>
            {
                OnPropertyChanged(nameof(InfoTagCategories));
            };

            InfotagView = new ListCollectionView(Infotags.Coll);
            // Grouping uses the property named "Category", so the view rebuilds its groups on
            // Refresh after a category edit.
            InfotagView.GroupDescriptions.Add(new PropertyGroupDescription("Category"));

            AddNewInfoTag = new GenericCommand(p =>
            {
                EditingInfoTag = new InfoTagModel();
            });

            // Contains decides between adding a new preset and updating the stored one. A new
            // preset is stored as a clone, so later edits to EditingInfoTag do not go into the
            // collection through the same reference.
            SaveInfoTag = new GenericCommand(p =>
            {
                if (!Infotags.Coll.Contains(EditingInfoTag))
                {
                    EditingInfoTag.Columns = ActiveColumns.ToArray();
                    Infotags.Coll.Add(EditingInfoTag.Clone());
                }
                else
                {
                    // On an existing preset the fields are copied onto the stored entry instead
                    // of replacing it, so its place and grouping in the view stay the same.
                    var storedInfoTag = Infotags.Coll.First(x => Equals(x, EditingInfoTag));
                    storedInfoTag.Columns = ActiveColumns.ToArray();
                    storedInfoTag.Title = EditingInfoTag.Title;
                    storedInfoTag.Category = EditingInfoTag.Category;
                    storedInfoTag.Description = EditingInfoTag.Description;
                }
                //This line is needed to force SelectedItem to update (don't know why this is needed, but without it, the output isn't updated with new columns)
                InfotagView.CommitEdit();
                // Refresh rebuilds the view so an edited Title or Category shows and regroups.
                InfotagView.Refresh();
            });

            // Replaces the working columns with the selected preset's columns and copies its
            // identity and text fields into the editing form. It raises no ColumnsChanged;
            // ApplyChangesToModel does that.
            ReloadInfoTagColumns = new GenericCommand(x =>
            {
                ActiveColumns.Clear();
                SelectedInfoTagModel.Columns.ToList().ForEach(ActiveColumns.Add);
                if (SelectedInfoTagModel != null)
                {
                    EditingInfoTag.Id = SelectedInfoTagModel.Id;
                    EditingInfoTag.Category = SelectedInfoTagModel.Category;
                    EditingInfoTag.Title = SelectedInfoTagModel.Title;
                    EditingInfoTag.Description = SelectedInfoTagModel.Description;
                }
            });

            // SelectedInfoTagModel never returns null, so with nothing selected this passes a
            // fresh blank preset to Remove.
            DeleteInfoTag = new GenericCommand(p =>
            {
                var x = SelectedInfoTagModel;
                if (x != null) Infotags.Coll.Remove(x);
            });

            // IndexOf gives -1 when SelectedParam is null or not active. The range check keeps the
            // last item in place, for example with 3 columns index 2 checks 3 and stops.
            MoveParamDown = new GenericCommand(p =>
            {
                var index = ActiveColumns.IndexOf(SelectedParam);
                if (index >= 0 && inRange(index + 1))
                {
                    ActiveColumns.Move(index, index + 1);
                    ColumnsChanged?.Invoke(this, ActiveColumns.ToArray());
                }
            });

            MoveParamUp = new GenericCommand(x =>
            {
                var index = ActiveColumns.IndexOf(SelectedParam);

                // No separate -1 check is needed here: index -1 checks -2, and index 0 checks -1,
                // and both fail.
                if (inRange(index - 1))
                {
                    ActiveColumns.Move(index, index - 1);
                    ColumnsChanged?.Invoke(this, ActiveColumns.ToArray());
                }
            });

            AddColumnCommand = new GenericCommand(p =>
            {
                // Headers already active are skipped, so a column appears once. ColumnsChanged is
                // raised even when nothing was added.
                SelectedAvalibleParams.Where(x => !ActiveColumns.Contains(x)).ToList().ForEach(x =>
                {
                    ActiveColumns.Add(x);
                    
                });
                ColumnsChanged?.Invoke(this, ActiveColumns.ToArray());
            });

            RemoveColumnCommand = new GenericCommand(p =>
            {
                // ToList takes the whole filtered set before any removal, so removals do not run
                // while the selection sequence is still being enumerated.
                SelectedActiveParams.Where(x => ActiveColumns.Contains(x)).ToList().ForEach(x =>
               {
                   ActiveColumns.Remove(x);
                   
               });
                ColumnsChanged?.Invoke(this, ActiveColumns.ToArray());
            });

            UpdateActiveSelection = new GenericCommand(p =>
            {
                // Only a parameter implementing IEnumerable<object> is accepted, and anything else
                // leaves the selection unchanged. A non-IParamHeader item throws when the cast
                // sequence is enumerated.
                if (p is IEnumerable<object> selection)
                {
                    SelectedActiveParams = selection.Cast<IParamHeader>();
                }
            });

            UpdateAvalibleSelection = new GenericCommand(p =>
            {
                if (p is IEnumerable<object> selection)
                {
                    SelectedAvalibleParams = selection.Cast<IParamHeader>();
                }
            });

            // The field is non-null here because the getter on the line before it has just ensured
            // an instance.
            ApplyChangesToModel = new GenericCommand((object p) =>
            {
                // The preset becomes the collection's selected item only when it has columns.
                // Listeners get the current columns either way.
                if (SelectedInfoTagModel.Columns.Any())
                {
                    Infotags.SelectedItem = _selectedInfoTagModel;
                }

                ColumnsChanged?.Invoke(this, ActiveColumns.ToArray());
            });

        }

        /// <summary>
        /// The one active column that MoveParamUp and MoveParamDown act on.
        /// </summary>
        public IParamHeader SelectedParam
        {
            get => _selectedParam;
            set
            {
                if (Equals(value, _selectedParam)) return;
                _selectedParam = value;
                OnPropertyChanged(nameof(SelectedParam));
            }
        }

        public ICommand AddNewInfoTag { get; private set; }


        public ICommand SaveInfoTag { get; private set; }

        public ICommand DeleteInfoTag { get; private set; }

        public ICommand ReloadInfoTagColumns { get; private set; }

        public ICommand SearchForParam { get; private set; }

        public ICommand MoveParamUp { get; private set; }
        public ICommand MoveParamDown { get; private set; }
        public ICommand  AddColumnCommand { get; private set; }
        public ICommand RemoveColumnCommand { get; private set; }

        public ICommand CloseWindow { get; private set; }
        public ICommand UpdateActiveSelection { get; private set; }
        public ICommand UpdateAvalibleSelection { get; private set; }
        public ICommand ApplyChangesToModel { get; private set; }
        public String SearchString { get; set; }

        /// <summary>
        /// True for a valid ActiveColumns index, for example with Count 3 only 0, 1 and 2 pass.
        /// </summary>
        private bool inRange(int v)
        {
            return ActiveColumns.Count > v && v >= 0;
        }
    }
}
