/*
 * Choosing a segment, classifier or table fills the next list from the client and picks the
 * remembered item or else the first, so one Connected call runs all the way down to
 * FilteredClasses. The selection is read again on every Idling, and the parameter lists are
 * rebuilt only when the selected UniqueIds change. Both this view model and its executor subscribe
 * to Idling on the same UIApplication, so RemoveIdling must run when the window closes to detach
 * both. A write copies the guids and the class when it is asked for; everything else it uses is
 * read only when it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

using Tallenex.MELVOTOR.Revit.Core.Executors.Executors;
using Tallenex.MELVOTOR.Revit.Core.Models;
using Tallenex.MELVOTOR.Revit.Core.Services;
using Tallenex.MELVOTOR.Revit.InfiniClassifier.BuisnessLogic;
using Tallenex.PELVOLOR.CommonInterfaces.BaseClasses;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI.DTO;
using Tallenex.PELVOLOR.InfiniSync.Core.Utils;
using Tallenex.PELVOLOR.Pelvodor.Models.DTO;
using Tallenex.PELVOLOR.Pelvodor.UI.Events;
using Tallenex.PELVOLOR.Pelvodor.UI.Factories;
using Tallenex.PELVOLOR.Pelvodor.UI.UserControls.LoginViews.ViewModels;
using Tallenex.PELVOLOR.Pelvodor.UI.UserControls.LoginViews.Views;
using Tallenex.PELVOLOR.Pelvodor.UI.ViewModels;
using Tallenex.PELVOLOR.Pelvodor.UI.ViewModels.MetafieldsViewModels;
using Tallenex.PELVOLOR.Revit.InfiniClassifier.UI;

using RaldaLia.ModelExporter.HardCore.Interfaces;

using Prism.Events;

namespace Tallenex.MELVOTOR.Revit.InfiniClassifier.UI;

/// <summary>
/// The classification window's view model. It follows the host's selection on Idling, logs in to
/// the classifier service, loads segments, classifiers, tables and classes (the last choice comes
/// back from IcsConfig), filters the classes, and writes to the selected elements: the chosen
/// class into the parameters of the two rows (ValuePattern with {0} code, {1} title, {2} the
/// auto-number counted up per element from AutoNumberStart, {3} now), the metafields when
/// WriteMetafields is set, and the autofill rows. The writes run as one transaction where the
/// host's API may be used.
/// </summary>
public class UpsertPropertiesViewModel : ViewModelBaseWithUIValidation, IViewLoaded, IProperties
{
	private readonly IEventAggregator _eventAggregator;
	private readonly DocumentContainer _docH;
	private readonly string _apiEndPoint;
	private readonly RevitIdlingAsyncEventExecutor _executor;
	private Api _api;
	private bool _isConnected;
	private bool _anyError;
	private List<SegmentDto> _availableSegments;
	private SegmentDto _selectedSegment;
	private List<ClassifierDto> _classifiers;
	private ClassifierDto _selectedClassifier;
	private List<TableDto> _tables;
	private TableDto _selectedTable;
	private List<ClassDto> _classes;
	private List<ClassDto> _filteredClasses;
	private ClassDto _selectedClass;
	private string _filter = string.Empty;
	private string[] _selectedElementGuids = new string[0];

	public UpsertPropertiesViewModel(IEventAggregator eventAggregator, DocumentContainer docH, string apiEndPoint)
	{
		_eventAggregator = eventAggregator;
		_docH = docH;
		_apiEndPoint = apiEndPoint;
		// The executor keeps this constructor's thread as the host thread. Work asked for from
		// that thread before the host first idles runs at once; other work waits for Idling.
		_executor = new RevitIdlingAsyncEventExecutor(docH.UiApp);
		PropertyVm1 = new PropertyAssignPreparationViewModel(this, "{0}");
		PropertyVm2 = new PropertyAssignPreparationViewModel(this, "{1}");
		AutofillAndCopyVm = new AutofillAndCopyViewModel(eventAggregator, new AutofillAndCopyRepositoryFactory().Construct(eventAggregator));
		MetafieldsVM = new MetafieldsViewModel(eventAggregator, new NewtonsoftJsonSerializer(), new ConfigurationsRepositoryFactory().Construct(eventAggregator));
		Connect = new RelayCommandWithRS(ExecuteConnect, _ => true);
		// The command is disabled when the selection is empty or when two rows target the same
		// parameter.
		SetPropertyCommand = new RelayCommandWithRS(_ => AssignToSelection(), _ => SelectedElementGuids.Length > 0 && !AnyError);
		// Any change of a chosen target in a sub-view rechecks the duplicate-target rule.
		_eventAggregator.GetEvent<AutofillAndCopyValueSelectedPropertyChangedCheckForDuplicatinEvent>().Subscribe(CheckForSamePropertyEvent);
		_docH.UiApp.Idling += OnIdling;
		// Reading once here fills the lists for a selection that already exists when the window
		// opens, without waiting for the first Idling.
		ReadSelection();
	}

	/// <summary>
	/// Loaded once, when the view model is built; the setters below prefer its stored ids over the
	/// first item of each list.
	/// </summary>
	public IcsConfiguration IcsConfig { get; set; } = IcsConfiguration.GetConfig();

	public ICommand Connect { get; }

	public ICommand SetPropertyCommand { get; }

	public PropertyAssignPreparationViewModel PropertyVm1 { get; }

	public PropertyAssignPreparationViewModel PropertyVm2 { get; }

	public AutofillAndCopyViewModel AutofillAndCopyVm { get; }

	public MetafieldsViewModel MetafieldsVM { get; }

	/// <summary>The UniqueIds of the selected elements.</summary>
	public string[] SelectedElementGuids
	{
		get => _selectedElementGuids;
		private set => SetProperty(ref _selectedElementGuids, value);
	}

	/// <summary>The writable instance parameters of the selection: the targets.</summary>
	public IParamHeader[] InstanceParameters { get; private set; } = new IParamHeader[0];

	/// <summary>The instance, type and host parameters of the selection: the sources of a copy.</summary>
	public IParamHeader[] CopyFromParameters { get; private set; } = new IParamHeader[0];

	public bool IsConnected
	{
		get => _isConnected;
		set => SetProperty(ref _isConnected, value);
	}

	public bool AnyError
	{
		get => _anyError;
		set => SetProperty(ref _anyError, value);
	}

	public List<SegmentDto> AvailableSegments
	{
		get => _availableSegments;
		set => SetProperty(ref _availableSegments, value);
	}

	public SegmentDto SelectedSegment
	{
		get => _selectedSegment;
		set
		{
			if (!SetProperty(ref _selectedSegment, value))
			{
				return;
			}

			// The cascade only runs when the value really changes. A missing client or result
			// leaves the next list null, and the selection below it becomes null too.
			Classifiers = _api?.GetClassifiers(value)?.ToList();
			// Example: with classifiers A (id 3) and B (id 7) and a saved id of 7, B is chosen; if
			// no id matches, A is chosen.
			SelectedClassifier = Classifiers?.Find(x => x.Id == IcsConfig?.SelectedClassifierID) ?? Classifiers?.FirstOrDefault();
		}
	}

	public List<ClassifierDto> Classifiers
	{
		get => _classifiers;
		set => SetProperty(ref _classifiers, value);
	}

	public ClassifierDto SelectedClassifier
	{
		get => _selectedClassifier;
		set
		{
			if (!SetProperty(ref _selectedClassifier, value))
			{
				return;
			}

			Tables = _api?.GetTables(value)?.ToList();
			// The remembered table id wins; otherwise the first table is chosen, and setting it
			// loads that table's classes.
			SelectedTable = Tables?.Find(x => x.Id == IcsConfig?.SelectedTableID) ?? Tables?.FirstOrDefault();
		}
	}

	public List<TableDto> Tables
	{
		get => _tables;
		set => SetProperty(ref _tables, value);
	}

	public TableDto SelectedTable
	{
		get => _selectedTable;
		set
		{
			if (!SetProperty(ref _selectedTable, value))
			{
				return;
			}

			Classes = _api?.GetClasses(value)?.ToList();
			// Filtering after Classes is set makes FilteredClasses show the new table under the
			// current filter text.
			Filter();
		}
	}

	public List<ClassDto> Classes
	{
		get => _classes;
		set => SetProperty(ref _classes, value);
	}

	/// <summary>The classes of the table, sub-classes after their parent, that match FilterString.</summary>
	public List<ClassDto> FilteredClasses
	{
		get => _filteredClasses;
		set => SetProperty(ref _filteredClasses, value);
	}

	/// <summary>Matched case-insensitively in the title, code, description or synonyms.</summary>
	public string FilterString
	{
		get => _filter;
		set
		{
			// Null is stored as empty, so Filter always has a string to lowercase.
			if (SetProperty(ref _filter, value ?? string.Empty))
			{
				Filter();
			}
		}
	}

	public ClassDto SelectedClass
	{
		get => _selectedClass;
		set
		{
			if (!SetProperty(ref _selectedClass, value))
			{
				return;
			}

			// The rows' shown codes depend on the chosen class, so they are told to refresh, and
			// the metafields follow the new class.
			PropertyVm1.OnPropertyChanged(nameof(PropertyVm1.FormatedFullCode));
			PropertyVm2.OnPropertyChanged(nameof(PropertyVm2.FormatedFullCode));
			MetafieldsVM.ClassChanged(value);
		}
	}

	/// <summary>
	/// Logs in with the remembered login, if any (a failure leaves the window to Connect), and
	/// reads the saved configurations.
	/// </summary>
	public override void ViewLoaded()
	{
		// Any exception in the silent login is swallowed, so the window still opens and the user
		// can log in through Connect.
		try
		{
			Creds creds = Creds.GetCreds();
			if (creds != null)
			{
				Connected(Api.Authenticate(_apiEndPoint, creds.Eml, creds.Ky));
			}
		}
		catch (Exception)
		{
		}

		// The repositories are set up whether or not the login worked.
		AutofillAndCopyVm.RepositoryVm.Init();
		MetafieldsVM.Repository.Init();
	}

	/// <summary>Takes the logged-in client (null when the login was refused) and loads the segments.</summary>
	public void Connected(Api api)
	{
		// A null client changes nothing, so IsConnected and the lists keep their old values.
		if (api == null)
		{
			return;
		}

		_api = api;
		MetafieldsVM.ApiClassifier = api;
		PropertyVm1.Client = api;
		PropertyVm2.Client = api;
		PropertyVm1.IsConnected = true;
		PropertyVm2.IsConnected = true;
		IsConnected = true;
		AvailableSegments = api.GetClientSegments()?.ToList();
		// Setting the segment starts the cascade of classifier, table, classes and filter; segment
		// UUIDs are compared ignoring case.
		SelectedSegment = AvailableSegments?.Find(x => string.Equals(x.UUID, IcsConfig?.SelectedSegmentUUID, StringComparison.OrdinalIgnoreCase)) ?? AvailableSegments?.FirstOrDefault();
	}

	/// <summary>Stops following the selection and drops the writes not yet made; the window is closing.</summary>
	public void RemoveIdling()
	{
		// This handler is removed here, and Dispose removes the executor's handler and cancels the
		// tasks of writes still queued.
		_docH.UiApp.Idling -= OnIdling;
		_executor.Dispose();
	}

	public void CheckForSamePropertyEvent()
	{
		// All error marks are cleared first and set again only for this rule. Two rows with no
		// header chosen are not an error.
		AnyError = false;
		PropertyVm1.RemoveErrorValidationForSelectedProperty();
		PropertyVm2.RemoveErrorValidationForSelectedProperty();
		AutofillAndCopyVm.RemoveErrorValidationForSelectedProperty();
		MetafieldsVM.RemoveErrorValidationForSelectedProperty();
		MetafieldsVM.RemoveErrorValidationForSelectedPropertyAdditional();
		if (PropertyVm1.SelectedHeader != null && Equals(PropertyVm1.SelectedHeader, PropertyVm2.SelectedHeader))
		{
			PropertyVm1.AddErrorValidationForSelectedProperty();
			PropertyVm2.AddErrorValidationForSelectedProperty();
		}
	}

	private void ExecuteConnect(object obj)
	{
		var loginViewModel = new LoginMainViewViewModel(_apiEndPoint);
		if (new LoginMainView(loginViewModel).ShowDialog().GetValueOrDefault())
		{
			Connected(loginViewModel.ApiClasifier);
		}
	}

	private void OnIdling(object sender, IdlingEventArgs e)
	{
		ReadSelection();
	}

	/// <summary>On a new selection, its parameters become the targets and sources offered.</summary>
	private void ReadSelection()
	{
		Document doc = _docH.Doc;
		// Ids that no longer resolve to an element are dropped. SequenceEqual compares in order,
		// so the same elements in a different order count as a new selection and rebuild the
		// lists.
		string[] guids = _docH.UiDoc.Selection.GetElementIds().Select(x => doc.GetElement(x)?.UniqueId).Where(x => x != null).ToArray();
		if (guids.SequenceEqual(SelectedElementGuids))
		{
			return;
		}

		var extractor = new RevitQuickParameterExtractor(doc, _executor);
		// Only writable instance parameters are targets. The sources also include type, host and
		// host-type parameters, read-only ones too, because a copy only reads them.
		InstanceParameters = extractor.ParameterHeaders(guids, new List<ParamLocation> { ParamLocation.Instance }).Where(x => !x.IsReadOnly).ToArray();
		CopyFromParameters = extractor.ParameterHeaders(guids, new List<ParamLocation> { ParamLocation.Instance, ParamLocation.ElementType, ParamLocation.Host, ParamLocation.HostType }).ToArray();
		PropertyVm1.ParameterList = InstanceParameters;
		PropertyVm2.ParameterList = InstanceParameters;
		List<PropertyViewModel> properties = new ParameterHeadersToPropertyViewModelsProvider().Provide(InstanceParameters).ToList();
		MetafieldsVM.UpdateProperties(properties);
		AutofillAndCopyVm.UpdateProperties(properties);
		// Set last, so the early return above only skips work after every list has been rebuilt
		// for these guids.
		SelectedElementGuids = guids;
	}

	private void Filter()
	{
		string filter = FilterString.ToLowerInvariant();
		// An empty filter matches every class in which at least one of the four texts is not null.
		// A child class is kept when its own text matches, even if its parent does not.
		FilteredClasses = Flatten(Classes ?? new List<ClassDto>()).Where(x =>
			(x.Title?.ToLowerInvariant().Contains(filter) ?? false)
			|| (x.FullCode?.ToLowerInvariant().Contains(filter) ?? false)
			|| (x.Description?.ToLowerInvariant().Contains(filter) ?? false)
			|| (x.Synonims?.ToLowerInvariant().Contains(filter) ?? false)).ToList();
	}

	private static IEnumerable<ClassDto> Flatten(IEnumerable<ClassDto> classes)
	{
		// Each class is followed depth-first by its descendants. Example: A with child B, which
		// has child C, then D, gives A, B, C, D.
		return classes.SelectMany(x => new[] { x }.Concat(Flatten(x.Children ?? new List<ClassDto>())));
	}

	private void AssignToSelection()
	{
		// The guids and the class are copied now because the work may run later, on Idling. The
		// metafield and autofill items, classifier, table and parameter lists are read only when
		// it runs.
		List<string> guids = SelectedElementGuids.ToList();
		ClassDto selectedClass = SelectedClass;
		_executor.Run(() =>
		{
			// All writes share one transaction, so they commit together. If any step throws,
			// Commit is skipped, disposing the transaction rolls it back, and the exception goes
			// into the returned task.
			using (var transaction = new Transaction(_docH.Doc, "Classification System"))
			{
				transaction.Start();
				if (selectedClass != null)
				{
					AssignClass(PropertyVm1, selectedClass, guids);
					AssignClass(PropertyVm2, selectedClass, guids);
				}

				if (MetafieldsVM.WriteMetafields)
				{
					new MetaFieldsAssigner(_docH).Assign(MetafieldsVM.MetafieldItems.ToList(), guids, InstanceParameters);
				}

				new AutofillAndCopyValueAssigner(_docH).Assign(AutofillAndCopyVm.Items.ToList(), SelectedClassifier, SelectedTable, guids, InstanceParameters, CopyFromParameters);
				transaction.Commit();
			}
		});
		// The configuration is saved at once, which may be before the queued writes have run.
		MetafieldsVM.SaveCurrentConfig();
	}

	private static void AssignClass(PropertyAssignPreparationViewModel row, ClassDto selectedClass, List<string> guids)
	{
		if (row.SelectedHeader == null)
		{
			return;
		}

		// Numbers count up in the order of the selection. Example: AutoNumberStart 5, pattern
		// "{0}-{2}", code "X1" and three elements give X1-5, X1-6 and X1-7.
		int number = row.AutoNumberStart;
		foreach (string guid in guids)
		{
			// DateTime.Now is read again for each element, so {3} can differ between elements.
			row.SelectedHeader[guid].Value = string.Format(row.ValuePattern, selectedClass.FullCode, selectedClass.Title, number++, DateTime.Now);
		}
	}
}
