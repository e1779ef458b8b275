/*
 * Drives a classification dialog against a classifier API. It connects either silently with stored
 * credentials when the view loads or through a login dialog from the Connect command. Once
 * connected, selections cascade: a segment loads its classifiers, a classifier loads its tables,
 * and a table loads its classes. At each level the ID saved in IcsConfiguration is preferred,
 * otherwise the first item is taken. Confirming copies the selected class and both property view
 * models' settings into ClassifierResult and closes the view, while an aggregator event re-runs
 * the check for one parameter chosen twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Tallenex.PELVOLOR.Pelvodor.Models.DTO;
using Tallenex.PELVOLOR.Pelvodor.UI.Events;
using Tallenex.PELVOLOR.Pelvodor.UI.Factories;
using Tallenex.PELVOLOR.Revit.InfiniClassifier.UI.Dialog;
using Tallenex.PELVOLOR.Pelvodor.UI.UserControls.LoginViews.ViewModels;
using Tallenex.PELVOLOR.Pelvodor.UI.UserControls.LoginViews.Views;
using Tallenex.PELVOLOR.Pelvodor.UI.ViewModels;
using Tallenex.PELVOLOR.Pelvodor.UI.ViewModels.MetafieldsViewModels;
using Tallenex.PELVOLOR.CommonInterfaces.BaseClasses;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI.DTO;
using Tallenex.PELVOLOR.InfiniSync.Core.Utils;
using Tallenex.MELVOTOR.Revit.InfiniClassifier.UI;
using Prism.Events;

namespace Tallenex.PELVOLOR.Pelvodor.UI.UserControls.BIMClassificationDialog
{
	public class InfiniClassifierViewModel : ViewModelBaseWithUIValidation, IViewLoaded, IProperties
	{
		private string _apiEndPoint;
		private Api _api;
		private IEventAggregator _eventAggregator;
		private List<ClassDto> _classes;
		private List<TableDto> _classifierTables;
		private string _filter;
		private ClassDto _selectedClass;
		private ClassifierDto _selectedClassifier;
		private TableDto _selectedTable;
		private ICollectionView _filteredClasses;
		private bool _isConnected;
		private bool _anyError;
		private List<ClassifierDto> _classifiers;
		private List<TableDto> _tables;
		private SegmentDto _selectedSegment;
		private List<SegmentDto> _availableSegments;
		private ClassifierPropertyViewModel _propertyVm1;
		private ClassifierPropertyViewModel _propertyVm2;
		private AutofillAndCopyViewModel _autofillAndCopyVm;
		private bool _closing;
		private MetafieldsViewModel _metafieldsVM;
		private IEnumerable<long> _selectedElements = new HashSet<long>();
		/// <summary>
		/// Read once at construction; its saved segment UUID, classifier ID and table ID decide
		/// which items LoadSegmentsForUser and LoadApiClassifieresAndTables select first.
		/// </summary>
		private IcsConfiguration _icsConfig = IcsConfiguration.GetConfig();

		public IcsConfiguration IcsConfig
		{
			get { return _icsConfig; }
			set { _icsConfig = value; }
		}

		public bool IsConnected
		{
			get { return _isConnected; }
			set
			{
				if (value == _isConnected)
				{
					return;
				}
				_isConnected = value;
				OnPropertyChanged("IsConnected");
			}
		}

		public bool AnyError
		{
			get { return _anyError; }
			set
			{
				_anyError = value;
				OnPropertyChanged("AnyError");
			}
		}

		public ICommand Connect { get; set; }

		public ICommand SetPropertyCommand { get; set; }

		public ICommand UpdateClassSelection { get; set; }

		public ICommand RefreshSearch { get; set; }

		public string FilterString
		{
			// Never returns null, so the class filter can lower-case it without a null check.
			get { return _filter ?? string.Empty; }
			set
			{
				if (value == _filter)
				{
					return;
				}
				_filter = value;
				OnPropertyChanged("FilterString");
				// Refresh re-runs the Filter predicate over the flattened classes; the null check
				// matters because no view exists until a table is selected, as when the
				// constructor sets the filter.
				FilteredClasses?.Refresh();
			}
		}

		public List<ClassifierDto> Classifiers
		{
			get { return _classifiers; }
			set
			{
				// List equality is by reference here, so a new list with the same items still
				// raises the notification.
				if (Equals(value, _classifiers))
				{
					return;
				}
				_classifiers = value;
				OnPropertyChanged("Classifiers");
			}
		}

		public ClassifierDto SelectedClassifier
		{
			get { return _selectedClassifier; }
			set
			{
				if (Equals(value, _selectedClassifier))
				{
					return;
				}
				_selectedClassifier = value;
				OnPropertyChanged("SelectedClassifier");
				// Each new classifier immediately replaces Tables from the API, so _api must
				// already be assigned; a null result leaves Tables null.
				Tables = _api.GetTables(_selectedClassifier)?.ToList();
			}
		}

		public List<TableDto> Tables
		{
			get { return _tables; }
			set
			{
				_tables = value;
				OnPropertyChanged("Tables");
			}
		}

		public TableDto SelectedTable
		{
			get { return _selectedTable; }
			set
			{
				if (Equals(value, _selectedTable))
				{
					return;
				}
				_selectedTable = value;
				OnPropertyChanged("SelectedTable");
				OnPropertyChanged("Classes");
				if (value != null)
				{
					Classes = _api.GetClasses(_selectedTable)?.ToList();
					// Nested children become rows of one flat list; a class with two children
					// yields three items, parent first.
					FilteredClasses = new ListCollectionView(FlattenClasses(Classes ?? Enumerable.Empty<ClassDto>()).ToList());
					// Case-insensitive substring match on title, full code, description or
					// synonyms: filter "wall" keeps a class titled "Exterior Wall". An empty
					// filter keeps every class with at least one non-null field of the four, since
					// Contains("") is true but a null field counts as false.
					FilteredClasses.Filter = o =>
					{
						ClassDto classDto = o as ClassDto;
						string filter = FilterString.ToLowerInvariant();
						return (classDto.Title?.ToLowerInvariant().Contains(filter) ?? false)
							|| (classDto.FullCode?.ToLowerInvariant().Contains(filter) ?? false)
							|| (classDto.Description?.ToLowerInvariant().Contains(filter) ?? false)
							|| (classDto.Synonims?.ToLowerInvariant().Contains(filter) ?? false);
					};
				}
			}
		}

		public List<ClassDto> Classes
		{
			get { return _classes; }
			set
			{
				if (Equals(value, _classes))
				{
					return;
				}
				_classes = value;
				OnPropertyChanged("Classes");
			}
		}

		public ClassDto SelectedClass
		{
			get { return _selectedClass; }
			set
			{
				if (Equals(value, _selectedClass))
				{
					return;
				}
				_selectedClass = value;
				OnPropertyChanged("SelectedClass");
				// The property view models re-read their code and parameter values, and the
				// metafields view model receives the new class.
				PropertyVm1?.OnPropertyChanged("FormatedFullCode");
				PropertyVm2?.OnPropertyChanged("FormatedFullCode");
				PropertyVm1?.OnPropertyChanged("ParameterList");
				PropertyVm2?.OnPropertyChanged("ParameterList");
				MetafieldsVM?.ClassChanged(_selectedClass);
			}
		}

		public SegmentDto SelectedSegment
		{
			get { return _selectedSegment; }
			set
			{
				// No equality check, so re-assigning the same segment reloads classifiers and
				// tables; a null segment is stored but loads nothing.
				_selectedSegment = value;
				OnPropertyChanged("SelectedSegment");
				if (_selectedSegment != null)
				{
					LoadApiClassifieresAndTables();
				}
			}
		}

		public List<SegmentDto> AvailableSegments
		{
			get { return _availableSegments; }
			set
			{
				_availableSegments = value;
				OnPropertyChanged("AvailableSegments");
			}
		}

		public ICollectionView FilteredClasses
		{
			get { return _filteredClasses; }
			set
			{
				if (Equals(value, _filteredClasses))
				{
					return;
				}
				_filteredClasses = value;
				OnPropertyChanged("FilteredClasses");
			}
		}

		public string[] SelectedElementGuids { get; internal set; }

		public ClassifierPropertyViewModel PropertyVm1
		{
			get { return _propertyVm1; }
			set
			{
				_propertyVm1 = value;
				OnPropertyChanged("PropertyVm1");
			}
		}

		public ClassifierPropertyViewModel PropertyVm2
		{
			get { return _propertyVm2; }
			set
			{
				_propertyVm2 = value;
				OnPropertyChanged("PropertyVm2");
			}
		}

		public AutofillAndCopyViewModel AutofillAndCopyVm
		{
			get { return _autofillAndCopyVm; }
			set
			{
				_autofillAndCopyVm = value;
				OnPropertyChanged("AutofillAndCopyVm");
			}
		}

		public MetafieldsViewModel MetafieldsVM
		{
			get { return _metafieldsVM; }
			set
			{
				_metafieldsVM = value;
				OnPropertyChanged("MetafieldsVM");
			}
		}

		public InfiniClassifierDialogResult ClassifierResult { get; set; } = new InfiniClassifierDialogResult();

		/// <summary>
		/// Both property view models share the parameter list and differ only by format string; the
		/// other two view models get repositories built from the same aggregator.
		/// </summary>
		public InfiniClassifierViewModel(List<string> parameters, IEventAggregator eventAggregator, string apiEndPoint)
		{
			_eventAggregator = eventAggregator;
			_apiEndPoint = apiEndPoint;
			IsConnected = false;
			PropertyVm1 = new ClassifierPropertyViewModel(this, parameters, "{0}");
			PropertyVm2 = new ClassifierPropertyViewModel(this, parameters, "{1}");
			AutofillAndCopyVm = new AutofillAndCopyViewModel(eventAggregator, new AutofillAndCopyRepositoryFactory().Construct(eventAggregator));
			MetafieldsVM = new MetafieldsViewModel(eventAggregator, new NewtonsoftJsonSerializer(), new ConfigurationsRepositoryFactory().Construct(eventAggregator));
			Connect = new GenericCommand(ExecuteConnect, "Connect to ICS");
			// _filter starts null, so this assignment notifies; no class view exists yet, so
			// nothing is refreshed.
			FilterString = string.Empty;
			InitCommands();
			// Each publish of this event clears duplicate-selection errors and checks again.
			_eventAggregator.GetEvent<AutofillAndCopyValueSelectedPropertyChangedCheckForDuplicatinEvent>().Subscribe(CheckForSamePropertyEvent);
		}

		private void InitCommands()
		{
			UpdateClassSelection = new GenericCommand(ExecuteUpdateClassSelection, "UpdateClassSelection");
			SetPropertyCommand = new RelayCommandWithRS(ExecuteSetProperties, CanExecuteSetProperties);
			RefreshSearch = new GenericCommand(p => { FilterString = p.ToString(); }, "RefreshSearch");
		}

		/// <summary>
		/// Result fields are filled only when the selected class has a non-empty FullCode;
		/// otherwise ClassifierResult keeps its prior values. The view closes either way.
		/// </summary>
		public void ExecuteSetProperties(object obj)
		{
			if (!string.IsNullOrEmpty(SelectedClass?.FullCode))
			{
				ClassifierResult.DialogResult = System.Windows.Forms.DialogResult.OK;
				ClassifierResult.FullCode = SelectedClass.FullCode;
				ClassifierResult.Title = SelectedClass.Title;
				if (PropertyVm1 != null)
				{
					ClassifierResult.ParamValues1.SelectedParameter = PropertyVm1.SelectedParameter;
					ClassifierResult.ParamValues1.ValuePattern = PropertyVm1.ValuePattern;
					ClassifierResult.ParamValues1.AutoNumberStart = PropertyVm1.AutoNumberStart;
				}
				if (PropertyVm2 != null)
				{
					ClassifierResult.ParamValues2.SelectedParameter = PropertyVm2.SelectedParameter;
					ClassifierResult.ParamValues2.ValuePattern = PropertyVm2.ValuePattern;
					ClassifierResult.ParamValues2.AutoNumberStart = PropertyVm2.AutoNumberStart;
				}
			}
			CloseView(true);
		}

		public bool CanExecuteSetProperties(object obj)
		{
			return true;
		}

		private void ExecuteUpdateClassSelection(object p)
		{
			// Non-ClassDto parameters, including null, leave the selection unchanged.
			ClassDto classDto = p as ClassDto;
			if (classDto != null)
			{
				SelectedClass = classDto;
			}
		}

		private void ExecuteConnect(object obj)
		{
			// Only a true result from the modal login continues, and the API client is taken from
			// the login view model.
			LoginMainView loginView = new LoginMainView(new LoginMainViewViewModel(_apiEndPoint));
			if (loginView.ShowDialog().GetValueOrDefault())
			{
				_api = (loginView.DataContext as LoginMainViewViewModel)?.ApiClasifier;
				if (MetafieldsVM != null)
				{
					MetafieldsVM.ApiClassifier = _api;
				}
				IsConnected = true;
				// Segments load first because selecting one itself loads classifiers and tables;
				// the explicit load still runs when no segment gets selected.
				LoadSegmentsForUser();
				LoadApiClassifieresAndTables();
			}
		}

		/// <summary>
		/// Lazy depth-first walk yielding each class before its descendants; every Children
		/// collection reached must be non-null, or the foreach throws.
		/// </summary>
		private IEnumerable<ClassDto> FlattenClasses(IEnumerable<ClassDto> source)
		{
			foreach (ClassDto classDto in source)
			{
				yield return classDto;
				foreach (ClassDto child in FlattenClasses(classDto.Children))
				{
					yield return child;
				}
			}
		}

		public override void ViewLoaded()
		{
			// Any exception during automatic sign-in is caught, leaving the dialog unconnected so
			// the Connect command remains the way in.
			try
			{
				Creds creds = Creds.GetCreds();
				if (creds != null)
				{
					_api = Api.Authenticate(_apiEndPoint, creds.Eml, creds.Ky);
					if (_api != null)
					{
						creds = null;
						if (MetafieldsVM != null)
						{
							MetafieldsVM.ApiClassifier = _api;
						}
						IsConnected = true;
						LoadSegmentsForUser();
						LoadApiClassifieresAndTables();
					}
				}
			}
			catch (Exception)
			{
			}
			AutofillAndCopyVm.RepositoryVm.Init();
			MetafieldsVM.Repository.Init();
		}

		private void LoadSegmentsForUser()
		{
			// Segment UUIDs match the saved one case-insensitively, so saved "seg-a" matches
			// "SEG-A"; otherwise the first segment is taken. A null list leaves SelectedSegment
			// untouched, an empty one sets it to null.
			AvailableSegments = _api.GetClientSegments()?.ToList();
			if (_icsConfig != null && (AvailableSegments?.Any(x => x.UUID.ToLower() == _icsConfig.SelectedSegmentUUID?.ToLower()) ?? false))
			{
				SelectedSegment = AvailableSegments.Find(x => x.UUID.ToLower() == _icsConfig.SelectedSegmentUUID.ToLower());
				return;
			}
			if (AvailableSegments != null)
			{
				SelectedSegment = AvailableSegments.FirstOrDefault();
			}
		}

		private void LoadApiClassifieresAndTables()
		{
			if (_api == null)
			{
				return;
			}

			Classifiers = _api.GetClassifiers(_selectedSegment)?.ToList();
			// The classifier must be chosen before tables are matched, because its setter fills
			// Tables; if it equals the current classifier the setter returns early and Tables
			// keeps its earlier contents.
			if (_icsConfig != null && (Classifiers?.Any(x => x.Id == _icsConfig.SelectedClassifierID) ?? false))
			{
				SelectedClassifier = Classifiers.Find(x => x.Id == _icsConfig.SelectedClassifierID);
			}
			else
			{
				SelectedClassifier = Classifiers?.FirstOrDefault();
			}

			if (_icsConfig != null && (Tables?.Any(x => x.Id == _icsConfig.SelectedTableID) ?? false))
			{
				SelectedTable = Tables.Find(x => x.Id == _icsConfig.SelectedTableID);
			}
			else
			{
				SelectedTable = Tables?.FirstOrDefault();
			}

			PropertyVm1.IsConnected = true;
			PropertyVm2.IsConnected = true;
			PropertyVm1.Client = _api;
			PropertyVm2.Client = _api;
		}

		public void RemoveIdling()
		{
			_closing = true;
		}

		/// <summary>
		/// Clearing first makes a resolved duplicate stop showing; errors return only if both
		/// selections still match.
		/// </summary>
		public void CheckForSamePropertyEvent()
		{
			CleanDuplicateSelectedPropertyErrors();
			CheckForSameProperty();
		}

		private void CheckForSameProperty()
		{
			try
			{
				// Both selections must be set and equal under ==; then each property view model
				// gets the validation error.
				if (PropertyVm1?.SelectedParameter != null
					&& PropertyVm2?.SelectedParameter != null
					&& PropertyVm1.SelectedParameter == PropertyVm2.SelectedParameter)
				{
					PropertyVm1.AddErrorValidationForSelectedProperty();
					PropertyVm2.AddErrorValidationForSelectedProperty();
				}
			}
			catch
			{
			}
		}

		private void CleanDuplicateSelectedPropertyErrors()
		{
			AnyError = false;
			PropertyVm1?.RemoveErrorValidationForSelectedProperty();
			PropertyVm2?.RemoveErrorValidationForSelectedProperty();
			AutofillAndCopyVm?.RemoveErrorValidationForSelectedProperty();
			MetafieldsVM?.RemoveErrorValidationForSelectedProperty();
			MetafieldsVM?.RemoveErrorValidationForSelectedPropertyAdditional();
		}
	}
}
