/*
 * Code-behind of a WPF dialog that edits several per-document configurations for a Revit document.
 * Init loads the assembly view config, binds the window to tree tabs built from the document and
 * selects the first list entry. A list selection fills the TabControl tc in one of two ways. If
 * the selected provider contains an AssemblyViewConfig, tc gets a single assembly tab, whose
 * builder also loads the schedule, take-off, sheet and tag configs once. Otherwise tc gets the
 * provider's own rule parameter providers. MegaDimensionConfig is created on first need by
 * whichever tab code reaches it first. Selecting a sheeting tab copies the framing-front settings
 * to the other views. OK persists the dimension config, then the other five configs, and closes
 * only if every save succeeded. Clicking a tab header first commits any pending DataGrid edits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Forms.RP;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop.VM;

using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Forms
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region props

        #region libraryPath

        /// <summary>
        /// Starts empty. The setter raises no PropertyChanged, so a binding keeps showing the old
        /// text after a reassignment.
        /// </summary>
        private string _LibraryPATHMessage = "";

        public string LibraryPATHMessage
        {
            get { return _LibraryPATHMessage; }
            set { _LibraryPATHMessage = value; }
        }

        #endregion


        #region sheetConfig

        /// <summary>
        /// Loaded by CreateAssemblyViewsTab only when still null, and saved on OK only if it was
        /// ever loaded. The setter does not notify bindings.
        /// </summary>
        private SheetTemplateConfigItem _sheetConfig;

        public SheetTemplateConfigItem SheetConfig
        {
            get { return _sheetConfig; }
            set { _sheetConfig = value; }
        }

        #endregion

        #region megaDimensionConfig

        /// <summary>
        /// Created on first use by the tab builders, tc_SelectionChanged or nothing at all. Each of
        /// them checks for null first, so one window holds at most one instance. OK saves it only
        /// if it exists.
        /// </summary>
        private MegaDimensioningConfig _megaDimensionConfig;

        public MegaDimensioningConfig MegaDimensionConfig
        {
            get { return _megaDimensionConfig; }
            set { _megaDimensionConfig = value; }
        }

        #endregion

        #region material takeoffConfig

        /// <summary>
        /// Same lazy pattern as SheetConfig: filled by CreateAssemblyViewsTab and saved on OK only
        /// when not null.
        /// </summary>
        private MaterialTakeOffTemplateConfigItem _takeOffConfig;

        public MaterialTakeOffTemplateConfigItem TakeOffConfig
        {
            get { return _takeOffConfig; }
            set { _takeOffConfig = value; }
        }

        #endregion

        #region schedule cobfog

        private ScheduleTemplateConfigItem _scheduleConfig;

        public ScheduleTemplateConfigItem ScheduleConfig
        {
            get { return _scheduleConfig; }
            set { _scheduleConfig = value; }
        }

        #endregion

        #region helix 3d properties配置

        /// <summary>
        /// Replacing the whole collection raises PropertyChanged. Adding or removing visuals raises
        /// the collection's own change events instead.
        /// </summary>
        private ObservableCollection<Visual3D> _Configuration3D = new ObservableCollection<Visual3D>();

        public ObservableCollection<Visual3D> Configuration3D
        {
            get { return _Configuration3D; }
            set
            {
                _Configuration3D = value;
                OnPropertyChanged("Configuration3D");
            }
        }

        private ModelVisual3D _model3D = new ModelVisual3D();

        public ModelVisual3D Model3D
        {
            get { return _model3D; }
            set
            {
                _model3D = value;
                OnPropertyChanged("Model3D");
            }
        }

        #endregion

        #region 参数绑定的方法

        /// <summary>
        /// Reset to false on every tab switch handled by tc_SelectionChanged.
        /// </summary>
        private bool _IsHelix3DVisible = false;

        public bool IsHelix3DVisible
        {
            get { return _IsHelix3DVisible; }
            set
            {
                _IsHelix3DVisible = value;
                OnPropertyChanged("IsHelix3DVisible");
            }
        }

        #endregion

        #region image

        private ImageSource _imageFromForm;
        private string _defaultImageName = "OpeningFrame";

        public ImageSource ImageFromForm
        {
            get { return _imageFromForm; }
            set { _imageFromForm = value; OnPropertyChanged("ImageFromForm"); }
        }

        #endregion

        #region asssembly index config

        /// <summary>
        /// Loaded in Init from the document. ListBox_SelectionChanged shows the assembly tab only
        /// when it is not null, and OK persists it.
        /// </summary>
        private AssemblyViewConfig _assemblyViewConfig;

        #endregion

        #region ObservableCollection
        /// <summary>
        /// Null until the first CreateAssemblyViewsTab. It serves as the marker that the assembly
        /// tab's view list and sheet view model were already built, so later calls reuse them.
        /// </summary>
        private ObservableCollection<AssemblyViewConfigItem> _ASSEMBLY_VIEWS;
        public ObservableCollection<AssemblyViewConfigItem> ASSEMBLY_VIEWS
        {
            get { return _ASSEMBLY_VIEWS; }
            set { _ASSEMBLY_VIEWS = value; }
        }

        private AssemblyViewSheetConfigItemVM _assembySheetConfigItemVM;
        public AssemblyViewSheetConfigItemVM AssembySheetConfigItemVM
        {
            get { return _assembySheetConfigItemVM; }
            set { _assembySheetConfigItemVM = value; }
        }

        #endregion

        #endregion

        #region PropertyChanged

        /// <summary>
        /// Copies the event to a local first, so an unsubscribe between the null test and the call
        /// cannot leave a null delegate to invoke.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region 构造
        /// <summary>
        /// Set by Init and passed to every lazy config loader, so Init must run before any tab is
        /// built.
        /// </summary>
        Autodesk.Revit.DB.Document _doc;

        /// <summary>
        /// The assembly config is loaded and _doc is stored before the list selection is set. A
        /// selection handler that runs straight away then finds both ready.
        /// </summary>
        public void Init(bool xx, Autodesk.Revit.DB.Document doc)
        {
            _assemblyViewConfig = AssemblyViewConfig.GetConfig(doc);

            this._doc = doc;
            var treeTabs = new TabsControl(doc);
            this.DataContext = treeTabs.TreeTabs;
            // Setting the index, when it differs from the current one, raises the list's
            // SelectionChanged, which builds the first set of tabs.
            listBox.SelectedIndex = 0;
        }

        private bool cellValueChanging;

        #region trial

        /// <summary>
        /// Only builds the XAML tree. Init has to be called afterwards with the document.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
        }

        #endregion

        #endregion

        /// <summary>
        /// Loaded lazily by CreateAssemblyViewsTab and persisted on OK when not null.
        /// </summary>
        public TagTemplateConfigItem TagConfig { get; set; }

        #region CreateTabs

        /// <summary>
        /// Builds the single tab shown for an assembly-view provider. Content and Tag both carry
        /// "ASSEMBLY_VIEWS", the key that MyContentTemplateSelector maps to
        /// AssemblyViewConfigTemplate. On the first call it copies the assembly view items into a
        /// new collection and builds the sheet view model from the Sheet view parameters. On every
        /// call it loads each of the four template configs that is still null. A repeated call
        /// therefore returns a new TabItem over the same config objects.
        /// </summary>
        public TabItem CreateAssemblyViewsTab()
        {
            string headerName = "Assembly";
            TabItem tab = new TabItem();
            tab.Content = "ASSEMBLY_VIEWS";

            if (ASSEMBLY_VIEWS == null)
            {
                // Needs _assemblyViewConfig to be loaded; ListBox_SelectionChanged checks that
                // before calling here.
                ASSEMBLY_VIEWS = new ObservableCollection<AssemblyViewConfigItem>(_assemblyViewConfig.AssemblyViewConfigItems);
                _assembySheetConfigItemVM =
                 new AssemblyViewSheetConfigItemVM(
                     _doc,
                     _assemblyViewConfig.GetViewParameters(AssemblyViewType.Sheet) as AssemblyViewSheetConfigItem);
            }

            if (this.ScheduleConfig == null)
            {
                this.ScheduleConfig = ScheduleTemplateConfigItem.GetConfig(_doc);
            }

            if (this.TakeOffConfig == null)
            {
                this.TakeOffConfig = MaterialTakeOffTemplateConfigItem.GetConfig(_doc);
            }

            if (this.SheetConfig == null)
            {
                this.SheetConfig = SheetTemplateConfigItem.GetConfig(_doc);
            }

            if (this.TagConfig == null)
            {
                this.TagConfig = TagTemplateConfigItem.GetConfig(_doc);
            }

            tab.Header = headerName;
            tab.Tag = "ASSEMBLY_VIEWS";
            return tab;
        }

        /// <summary>
        /// The tab's DataContext is the framing-front section of the shared MegaDimensionConfig.
        /// Its Tag "FRAME_DIMENSION" means that selecting it triggers no copy in
        /// tc_SelectionChanged.
        /// </summary>
        public TabItem CreateFramingFrontDimensionTab()
        {
            TabItem tab = new TabItem();
            tab.Content = "FRAME_DIMENSION";

            if (this.MegaDimensionConfig == null)
            {
                this.MegaDimensionConfig = new MegaDimensioningConfig(_doc);
            }

            tab.DataContext = MegaDimensionConfig.FramingFrontConfig;
            tab.Header = "Framing Front\\Back";
            tab.Tag = "FRAME_DIMENSION";
            return tab;
        }

        /// <summary>
        /// Uses the same Content key as the framing tab, so it gets the same template, bound to the
        /// sheeting-front section. The Tag "SHEETNG_DIMENSION" must match exactly the string tested
        /// in tc_SelectionChanged, spelling included. That match is what makes the framing values
        /// get copied when this tab is selected.
        /// </summary>
        public TabItem CreateSheetingFrontDimensionTab()
        {
            TabItem tab = new TabItem();
            tab.Content = "FRAME_DIMENSION";

            if (this.MegaDimensionConfig == null)
            {
                this.MegaDimensionConfig = new MegaDimensioningConfig(_doc);
            }

            tab.DataContext = this.MegaDimensionConfig.SheetingFrontConfig;
            tab.Header = "Sheeting Front\\Back";
            tab.Tag = "SHEETNG_DIMENSION";
            return tab;
        }

        /// <summary>
        /// Carries the header "Assembly Top" but binds to SheetingTopConfig. It shares the
        /// "SHEETNG_DIMENSION" tag, so selecting it also triggers the framing-front copy.
        /// </summary>
        public TabItem CreateSheetingTopDimensionTab()
        {
            TabItem tab = new TabItem();
            tab.Content = "FRAME_DIMENSION";

            if (this.MegaDimensionConfig == null)
            {
                this.MegaDimensionConfig = new MegaDimensioningConfig(_doc);
            }

            tab.DataContext = this.MegaDimensionConfig.SheetingTopConfig;
            tab.Header = "Assembly Top";
            tab.Tag = "SHEETNG_DIMENSION";
            return tab;
        }

        #endregion

        #region IsCreated

        /// <summary>
        /// Tag is typed object, so == compares references. A "MARK" literal assigned in code
        /// matches because literals are interned, but an equal string built at runtime would not.
        /// </summary>
        public bool IsMarkTabCreated()
        {
            foreach (TabItem item in this.tc.Items)
            {
                if (item != null && item.Tag != null && item.Tag == "MARK")
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region События на изменения в форме

        #region при изменении способа обработки исходных данных

        /// <summary>
        /// SelectionChanged is a routed event, so selection changes in nested selectors such as
        /// combo boxes bubble up here too. The Source test keeps only the list's own changes. Every
        /// exception, including a null SelectedItem, is swallowed, and the tabs are then left as
        /// they were.
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e.Source is ListBox)
                {
                    NameIRuleParameterProviderExtended provider = (NameIRuleParameterProviderExtended)listBox.SelectedItem;

                    // Any provider of type AssemblyViewConfig switches the whole tab area to the
                    // single assembly tab; the other providers in the entry are not shown.
                    if (provider.RuleParamProvider.Any(x => x is AssemblyViewConfig) && _assemblyViewConfig != null)
                    {
                        CompositeCollection cc = new CompositeCollection();
                        cc.Add(CreateAssemblyViewsTab());
                        tc.ItemsSource = cc;
                        try
                        {
                            // This has its own try, so a grid without column definitions still
                            // lets the first tab be selected below. On success the left column is
                            // collapsed to zero width and the splitter is disabled.
                            this.grid.ColumnDefinitions[0].Width = new GridLength(0);
                            this.gridSplitter.IsEnabled = false;
                        }
                        catch { }
                    }
                    else
                    {
                        tc.ItemsSource = new ObservableCollection<IRuleParameterExtendedProvider>(provider.RuleParamProvider);
                    }

                    // Selecting index 0 raises tc's SelectionChanged, so tc_SelectionChanged runs
                    // for the first tab at once.
                    tc.SelectedIndex = 0;
                }
            }
            catch { }
        }

        #endregion

        #region при изменении вкладок форм MegaConfig

        /// <summary>
        /// Filters by Source for the same reason as the list handler. When tc is bound to
        /// providers, SelectedValue is a provider rather than a TabItem, and only the 3D view is
        /// hidden. For a TabItem, the dimension config is created if missing before the tag test.
        /// This ensures CopyFramingFrontToOthers always has an instance. Example: moving from
        /// "Framing Front\Back" to "Assembly Top" runs the copy; moving back does not.
        /// </summary>
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e.Source is TabControl)
                {
                    object value = tc.SelectedValue;
                    if (value != null)
                    {
                        IsHelix3DVisible = false;

                        if (value is TabItem)
                        {
                            TabItem tab = value as TabItem;

                            if (this.MegaDimensionConfig == null)
                            {
                                this.MegaDimensionConfig = new MegaDimensioningConfig(_doc);
                            }


                            if (tab.Tag != null)
                            {
                                try
                                {
                                    // The cast throws for a non-string Tag. The inner catch keeps
                                    // that from ending the handler silently at the outer level,
                                    // and nothing is copied in that case.
                                    if (((string)tab.Tag) == "SHEETNG_DIMENSION")
                                    {
                                        this.MegaDimensionConfig.CopyFramingFrontToOthers();
                                    }

                                    
                                }
                                catch { }
                            }

                            
                        }
                    }
                }
            }
            catch
            { }
        }

        #endregion

        #region set image

        public void SetImage(string imageName)
        {
        }

        #endregion

        #endregion

        #region Save/Cancel Btn

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dimension config is saved first and outside the inner try. If it throws, the
                // outer catch shows the message, none of the five saves below run, and the window
                // stays open.
                if (this.MegaDimensionConfig != null)
                {
                    this.MegaDimensionConfig.Persist(this._doc);
                }

                // One try wraps all five saves. A config is null when CreateAssemblyViewsTab never
                // ran, and is skipped. If one throws, the saves after it are skipped, the error is
                // shown and the dialog stays open.
                try
                {
                    this._assemblyViewConfig?.Persist();
                    this.ScheduleConfig?.Persist();
                    this.TakeOffConfig?.Persist();
                    this.SheetConfig?.Persist();
                    this.TagConfig?.Persist();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }

            // Reached only when every save succeeded. DialogResult can be set only on a window
            // opened with ShowDialog.
            DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Saves nothing and closes with DialogResult false.
        /// </summary>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        #endregion

        public void RuleParameters_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

        }

        #region ViewTemplateObject Настройка вывода свойства

        private void dataGrid1_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            try
            {
                if (e.PropertyName == "ViewTemplate")
                {
                    DataGridTemplateColumn dgTemplateColumn = new DataGridTemplateColumn();

                    //Set celltemplate and celleditingtemplate to dgTemplateColumn here.
                    dgTemplateColumn.CellTemplate = (DataTemplate)this.Resources["ViewTeplateTemplate"];
                    dgTemplateColumn.CellEditingTemplate = (DataTemplate)this.Resources["ViewTeplateTemplateEditing"];

                    e.Column = dgTemplateColumn;
                    e.Column.Width = new DataGridLength(250, DataGridLengthUnitType.Auto);
                }

                if (e.PropertyName == "ViewScale")
                {
                    e.Column.Width = new DataGridLength(0, DataGridLengthUnitType.SizeToHeader);
                }

                if (e.PropertyName == "CreateView")
                {
                    e.Column.Width = new DataGridLength(0, DataGridLengthUnitType.SizeToHeader);
                }

                if (e.PropertyName == "AssemblieViewTypeName")
                {
                    e.Column.Width = new DataGridLength(0, DataGridLengthUnitType.SizeToCells);
                }

                // Runs for every column after the special cases. When no DisplayName is found, the
                // property name stays as the header.
                var displayName = GetPropertyDisplayName(e.PropertyDescriptor);
                if (!string.IsNullOrEmpty(displayName))
                {
                    e.Column.Header = displayName;
                }
            }
            catch { }
        }

        public static string GetPropertyDisplayName(object descriptor)
        {
            PropertyDescriptor pd = descriptor as PropertyDescriptor;

            if (pd != null)
            {
                // Check for DisplayName attribute and set the column header accordingly
                DisplayNameAttribute displayName = pd.Attributes[typeof(DisplayNameAttribute)] as DisplayNameAttribute;

                if (displayName != null && displayName != DisplayNameAttribute.Default)
                {
                    return displayName.DisplayName;
                }
            }
            else
            {
                PropertyInfo pi = descriptor as PropertyInfo;

                if (pi != null)
                {
                    // Check for DisplayName attribute and set the column header accordingly
                    Object[] attributes = pi.GetCustomAttributes(typeof(DisplayNameAttribute), true);
                    for (int i = 0; i < attributes.Length; ++i)
                    {
                        DisplayNameAttribute displayName = attributes[i] as DisplayNameAttribute;

                        if (displayName != null && displayName != DisplayNameAttribute.Default)
                        {
                            return displayName.DisplayName;
                        }
                    }
                }
            }

            return null;
        }

        #endregion

        #region Functionality for committing changes to tables

        /// <summary>
        /// The Preview event tunnels down before the tab header handles the press. Pending DataGrid
        /// edits are therefore committed while the old tab's grids are still in the visual tree,
        /// before the selection changes.
        /// </summary>
        private void tc_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (IsUnderTabHeader(e.OriginalSource as DependencyObject))
                {
                    this.CommitTables(tc);
                }
            }
            catch { }
        }

        /// <summary>
        /// Walks up the visual parents until it finds a TabItem or runs out of parents. Tab content
        /// is hosted by the TabControl's content area, not inside the TabItem, so only header
        /// presses return true. VisualTreeHelper.GetParent throws for a null or a non-visual
        /// element such as a text run; the catch turns that into false.
        /// </summary>
        private bool IsUnderTabHeader(DependencyObject control)
        {
            try
            {
                if (control is TabItem)
                {
                    return true;
                }
                else
                {
                    DependencyObject parent = VisualTreeHelper.GetParent(control);
                    if (parent != null)
                    {
                        return IsUnderTabHeader(parent);
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Depth-first over visual children. A DataGrid is committed, cell edit then row edit, and
        /// not descended into, so a grid nested inside another is not reached. Each recursive call
        /// has its own try, so an exception in one branch is contained there and its siblings are
        /// still visited.
        /// </summary>
        private void CommitTables(DependencyObject control)
        {
            try
            {
                if (control is DataGrid)
                {
                    DataGrid dg = control as DataGrid;
                    dg.CommitEdit(DataGridEditingUnit.Cell, true);
                    dg.CommitEdit(DataGridEditingUnit.Cell, true);
                    dg.CommitEdit(DataGridEditingUnit.Row, true);
                }
                else
                {
                    int count = VisualTreeHelper.GetChildrenCount(control);
                    for (int i = 0; i < count; i++)
                    {
                        DependencyObject o = VisualTreeHelper.GetChild(control, i);
                        this.CommitTables(o);
                    }
                }
            }
            catch { }
        }

        #endregion

        #region Вычисления

        private void XXYYZZ_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region разное

        private void ComboBox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion

        private void listBox_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        #region OnKeyDown

        /// <summary>
        /// Marking F1 handled stops it from reaching handlers later on the event's route. Every
        /// other key passes through untouched.
        /// </summary>
        private void XXYYZZ_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.F1)
                {
                    e.Handled = true;
                }
            }
            catch { }
        }

        #endregion

        #region Изменение картинки если в форме стоит опция - Родительской рамы нет

        /// <summary>
        /// Swaps the sheeting-front preview to the picture with frame borders. If
        /// MegaDimensionConfig has not been created yet, the null access throws, the catch ignores
        /// it, and the image stays unchanged.
        /// </summary>
        private void CheckBoxIncludeFrameBordersInDImension_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox check = sender as CheckBox;
                if (check != null && check.IsChecked != null && check.IsChecked.Value == true)
                {
                    this.MegaDimensionConfig.SheetingFrontConfig.IMAGE = @"Resources\Images\WorkShop\SheetingDimensions.png";
                }
            }
            catch { }
        }

        /// <summary>
        /// The counterpart for unchecking: the preview shows the picture without borders. The same
        /// null case is ignored in the same way.
        /// </summary>
        private void CheckBoxIncludeFrameBordersInDImension_UnChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox check = sender as CheckBox;
                if (check != null && check.IsChecked != null && check.IsChecked.Value == false)
                {
                    this.MegaDimensionConfig.SheetingFrontConfig.IMAGE = @"Resources\Images\WorkShop\SheetingDimensionsWithoutBorder.png";
                }
            }
            catch { }
        }

        #endregion

        #region CurrentCellChanged

        private void dataGrid1_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                cellValueChanging = true;

                cellValueChanging = false;
            }
            catch
            {
                cellValueChanging = false;
            }
        }

        #endregion
    }

    /// <summary>
    /// ContentProperty lets markup give the name as element content, for example a HiddenColumn
    /// element whose text is ViewScale.
    /// </summary>
    [ContentProperty("Name")]
    public class HiddenColumn
    {
        public HiddenColumn() { }

        public string Name
        { get; set; }
    }

    class HideableDataGrid : DataGrid
    {
        public HideableDataGrid()
        {
            HiddenColumns = new List<HiddenColumn>();
            AutoGeneratingColumn += OnGeneratingColumn;
        }

       

        void OnGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // The comparison ignores case, so a hidden name "viewscale" suppresses the "ViewScale"
            // column. The null test covers a list replaced with null through the setter.
            if (HiddenColumns != null)
                e.Cancel = HiddenColumns.Exists(hc => string.Compare(e.PropertyName, hc.Name, true) == 0);
        }

        public List<HiddenColumn> HiddenColumns
        { get; set; }
    }

    public class Customer
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int NumberOfContracts { get; set; }
    }

    public class Foo
    {
        private string description;
        private string title;
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        public string Title
        {
            get { return title; }
            set { title = value; }
        }
    } 
}
