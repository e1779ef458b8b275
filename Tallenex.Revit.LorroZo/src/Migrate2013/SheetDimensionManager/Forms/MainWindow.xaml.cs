/*
 * A WPF dialog that edits several Revit document settings (sheets, schedules, material take-offs,
 * tags, assembly views and dimensioning) and writes them back when OK is pressed. Init must run
 * after construction: it reads the assembly view config, keeps the document and binds the window
 * to a tab tree built from that document. Choosing an entry in the list box fills the tab control,
 * either with one assembly tab that loads the other template configs on demand or with the entry's
 * own rule parameter providers. The dimensioning config is created the first time any tab code
 * needs it, and that one instance serves the framing and sheeting dimension tabs. Before a tab
 * header is clicked, pending data grid edits are committed so the bound objects hold them when
 * Persist runs.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using Autodesk.Revit.DB;
using System.Collections.ObjectModel;
using Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.Forms.RP;
using Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.WorkShop;
using Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.WorkShop.VM;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
namespace Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.Forms
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region Properties

        private string _LibraryPATHMessage = @"";
        /// <summary>
        /// Unlike the 3D and image properties, this and the config properties below raise no
        /// PropertyChanged, so a binding keeps the value it first read and does not see later
        /// assignments.
        /// </summary>
        public string LibraryPATHMessage
        {
            get { return _LibraryPATHMessage; }
            set { _LibraryPATHMessage = value; }
        }

        /// <summary>
        /// Loaded in CreateAssemblyViewsTab only while null, and persisted by buttonOK_Click only
        /// when non-null.
        /// </summary>
        SheetTemplateConfigItem _sheetConfig;
        public SheetTemplateConfigItem SheetConfig
        {
            get { return _sheetConfig; }
            set { _sheetConfig = value; }
        }

        /// <summary>
        /// One instance holds the framing front, sheeting front and sheeting top sub-configs; it is
        /// created on first demand by any of the dimension tab factories or by tc_SelectionChanged,
        /// and is never replaced after that.
        /// </summary>
        MegaDimensioningConfig _megaDimensionConfig;
        public MegaDimensioningConfig MegaDimensionConfig
        {
            get { return _megaDimensionConfig; }
            set { _megaDimensionConfig = value; }
        }

        /// <summary>
        /// Same life cycle as SheetConfig: read from the document on the first assembly tab build,
        /// written back on OK.
        /// </summary>
        MaterialTakeOffTemplateConfigItem _takeOffConfig;
        public MaterialTakeOffTemplateConfigItem TakeOffConfig
        {
            get { return _takeOffConfig; }
            set { _takeOffConfig = value; }
        }

        ScheduleTemplateConfigItem _scheduleConfig;
        public ScheduleTemplateConfigItem ScheduleConfig
        {
            get { return _scheduleConfig; }
            set { _scheduleConfig = value; }
        }

        /// <summary>
        /// The setter replaces the whole collection and notifies; adding or removing items is
        /// reported by the collection itself, not by this property.
        /// </summary>
        ObservableCollection<Visual3D> _Configuration3D = new ObservableCollection<Visual3D>();
        public ObservableCollection<Visual3D> Configuration3D
        {
            get
            {
                return _Configuration3D;
            }
            set
            {
                _Configuration3D = value;
                OnPropertyChanged("Configuration3D");
            }
        }

        ModelVisual3D _model3D = new ModelVisual3D();
        public ModelVisual3D Model3D
        {
            get
            {
                return _model3D;
            }
            set
            {
                _model3D = value;
                OnPropertyChanged("Model3D");
            }
        }

        /// <summary>
        /// tc_SelectionChanged sets this back to false whenever a non-null tab is selected.
        /// </summary>
        bool _IsHelix3DVisible = false;
        public bool IsHelix3DVisible
        {
            get { return _IsHelix3DVisible; }
            set { _IsHelix3DVisible = value; OnPropertyChanged("IsHelix3DVisible"); }
        }

        string _defaultImageName = @"OpeningFrame";
        ImageSource _imageFromForm;
        public ImageSource ImageFromForm { get { var t = _imageFromForm; return _imageFromForm; } set { _imageFromForm = value; OnPropertyChanged("ImageFromForm"); } }


        /// <summary>
        /// Raises the event only when a handler is attached; the name passed must match the
        /// property name exactly or bindings will not refresh.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Must be called before the window is used: the tab factories, tc_SelectionChanged and
        /// buttonOK_Click all read _doc and _assemblyViewConfig, which are set only here.
        /// </summary>
        public void Init(bool xx, Autodesk.Revit.DB.Document doc)
        {

            // ListBox_SelectionChanged builds the assembly tab only when this is non-null, so it
            // has to be loaded before the list selection is set below.
            _assemblyViewConfig = AssemblyViewConfig.GetConfig(doc);
            _doc = doc;
            TabsControl tabsControl = new TabsControl(doc);
            // The whole window binds to the tab tree of a TabsControl built from the same
            // document.
            DataContext = tabsControl.TreeTabs;
            // Selecting index 0 picks the first entry of the bound list.
            listBox.SelectedIndex = 0;
        }
        #endregion

        string currentTAB = "";
        bool randomizer = true;
        public MainWindow()
        {

            // Only loads the XAML; the document arrives later through Init.
            InitializeComponent();
        }


        ObservableCollection<AssemblyViewConfigItem> _ASSEMBLY_VIEWS;
        /// <summary>
        /// Besides holding the rows, a null value tells CreateAssemblyViewsTab that the assembly
        /// data has not been loaded yet.
        /// </summary>
        public ObservableCollection<AssemblyViewConfigItem> ASSEMBLY_VIEWS
        {
            get
            {

                return _ASSEMBLY_VIEWS;
            }
            set
            {
                _ASSEMBLY_VIEWS = value;
            }
        }

        /// <summary>
        /// Content and Tag both carry the string key ASSEMBLY_VIEWS. The first call copies the
        /// assembly items and builds the sheet view model. Each of the other four configs is read
        /// from the document only while null, so selecting the entry again keeps edits made earlier
        /// instead of reloading them.
        /// </summary>
        public TabItem CreateAssemblyViewsTab()
        {

            string header = "Assembly";
            TabItem tabItem = new TabItem();
            tabItem.Content = "ASSEMBLY_VIEWS";

            if (ASSEMBLY_VIEWS == null)
            {
                // The new collection holds its own list, so adding or removing rows here does not
                // change the list held by _assemblyViewConfig.
                ASSEMBLY_VIEWS = new ObservableCollection<AssemblyViewConfigItem>(_assemblyViewConfig.AssemblyViewConfigItems);
                // The as cast yields null when the Sheet entry is not an
                // AssemblyViewSheetConfigItem, and the view model then receives null.
                _assembySheetConfigItemVM = new AssemblyViewSheetConfigItemVM(_doc, _assemblyViewConfig.GetViewParameters(AssemblyViewType.Sheet) as AssemblyViewSheetConfigItem);

            }
            if (ScheduleConfig == null)
            {
                ScheduleConfig = ScheduleTemplateConfigItem.GetConfig(_doc);
            }
            if (TakeOffConfig == null)
            {
                TakeOffConfig = MaterialTakeOffTemplateConfigItem.GetConfig(_doc);
            }
            if (SheetConfig == null)
            {
                SheetConfig = SheetTemplateConfigItem.GetConfig(_doc);
            }
            if (TagConfig == null)
            {
                TagConfig = TagTemplateConfigItem.GetConfig(_doc);
            }

            tabItem.Header = header;
            tabItem.Tag = "ASSEMBLY_VIEWS";
            return tabItem;
        }

        TagTemplateConfigItem _tagConfig;
        public TagTemplateConfigItem TagConfig
        {
            get { return _tagConfig; }
            set { _tagConfig = value; }
        }

        AssemblyViewSheetConfigItemVM _assembySheetConfigItemVM;
        public AssemblyViewSheetConfigItemVM AssembySheetConfigItemVM
        {
            get { return _assembySheetConfigItemVM; }
            set { _assembySheetConfigItemVM = value; }
        }
        /// <summary>
        /// Bound to the framing front sub-config; its tag FRAME_DIMENSION does not trigger the copy
        /// that tc_SelectionChanged runs for sheeting tabs.
        /// </summary>
        public TabItem CreateFramingFrontDimensionTab()
        {



            TabItem tabItem = new TabItem();
            tabItem.Content = "FRAME_DIMENSION";
            if (MegaDimensionConfig == null)
            {
                MegaDimensionConfig = new MegaDimensioningConfig(_doc);
            }
            tabItem.DataContext = MegaDimensionConfig.FramingFrontConfig;
            tabItem.Header = "Framing Front\\Back";
            tabItem.Tag = "FRAME_DIMENSION";
            return tabItem;
        }
        /// <summary>
        /// Shares the FRAME_DIMENSION content key with the framing tab but is tagged
        /// SHEETNG_DIMENSION, which is the exact spelling tc_SelectionChanged compares against.
        /// </summary>
        public TabItem CreateSheetingFrontDimensionTab()
        {



            TabItem tabItem = new TabItem();
            tabItem.Content = "FRAME_DIMENSION";
            if (MegaDimensionConfig == null)
            {
                MegaDimensionConfig = new MegaDimensioningConfig(_doc);
            }
            tabItem.DataContext = MegaDimensionConfig.SheetingFrontConfig;
            tabItem.Header = "Sheeting Front\\Back";
            tabItem.Tag = "SHEETNG_DIMENSION";
            return tabItem;
        }

        /// <summary>
        /// Also tagged SHEETNG_DIMENSION, so selecting this tab runs the same copy as the sheeting
        /// front tab.
        /// </summary>
        public TabItem CreateSheetingTopDimensionTab()
        {



            TabItem tabItem = new TabItem();
            tabItem.Content = "FRAME_DIMENSION";
            if (MegaDimensionConfig == null)
            {
                MegaDimensionConfig = new MegaDimensioningConfig(_doc);
            }
            tabItem.DataContext = MegaDimensionConfig.SheetingTopConfig;
            tabItem.Header = "Assembly Top";
            tabItem.Tag = "SHEETNG_DIMENSION";
            return tabItem;
        }
        /// <summary>
        /// Scans the tab control's items for one whose Tag is the string MARK.
        /// </summary>
        public bool IsMarkTabCreated( )
        {
            foreach (TabItem item in tc.Items)
            {
                if (item != null && item.Tag != null && item.Tag == "MARK")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// SelectionChanged is a routed event, so selections in nested combo boxes, grids or the
        /// tab control bubble up here; checking e.Source keeps only the list box's own changes.
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e.Source is ListBox)
                {
                    // If the selected item is not this type, rpep is null, reading
                    // RuleParamProvider throws, and the outer catch leaves the tab control as it
                    // was.
                    NameIRuleParameterProviderExtended rpep = listBox.SelectedItem as NameIRuleParameterProviderExtended;
                    List<IRuleParameterExtendedProvider> types = rpep.RuleParamProvider;

                    // An entry whose providers include an AssemblyViewConfig shows the single
                    // assembly tab; any other entry shows its providers directly as tab items.
                    if (types.Any(x => x is AssemblyViewConfig) && _assemblyViewConfig != null)
                    {
                        // A CompositeCollection lets a ready-made TabItem be the tab control's
                        // item.
                        CompositeCollection configCollection = new CompositeCollection();

                        configCollection.Add(CreateAssemblyViewsTab());
                        tc.ItemsSource = configCollection;


                        try
                        {
                            // Collapses the first grid column and disables the splitter; the inner
                            // catch keeps a missing column definition from skipping the tab
                            // selection below.
                            grid.ColumnDefinitions[0].Width = new GridLength(0);
                            gridSplitter.IsEnabled = false;
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        tc.ItemsSource = new ObservableCollection<IRuleParameterExtendedProvider>
                       (rpep.RuleParamProvider);
                    }

                    // Selecting the first tab shows its content and raises tc_SelectionChanged.
                    tc.SelectedIndex = 0;

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The e.Source check drops SelectionChanged events bubbling from grids or combo boxes
        /// inside the tabs. Items that are not TabItem instances, such as the provider items, get
        /// only the 3D view hidden.
        /// </summary>
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e.Source is TabControl)
                {
                    var v = tc.SelectedValue;
                    if (v != null)
                    {
                        IsHelix3DVisible = false;
                        if (v is TabItem)
                        {
                            TabItem titem = v as TabItem;
                            if (MegaDimensionConfig == null)
                            {
                                MegaDimensionConfig = new MegaDimensioningConfig(_doc);
                            }

                            if (titem.Tag != null)
                            {
                                try
                                {
                                    // The cast sits in its own try, so a Tag that is not a string
                                    // is skipped without affecting the rest of the handler.
                                    string tag = (string)titem.Tag;

                                    if (tag == "SHEETNG_DIMENSION")
                                    {
                                        // Runs on every selection of a SHEETNG_DIMENSION tab, not
                                        // only the first.
                                        MegaDimensionConfig.CopyFramingFrontToOthers();
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }


        }

        public void SetImage(string imageName)
        {

        }



        public void RuleParameters_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// The dimensioning config is written first and takes the document; the others are written
        /// through their own Persist. Either catch shows the message and returns before
        /// DialogResult is set.
        /// </summary>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MegaDimensionConfig != null)
                {
                    // If this throws, the outer catch runs and none of the other configs are
                    // persisted.
                    MegaDimensionConfig.Persist(_doc);
                }
                try
                {
                    // These share one try block. A config whose tab was never built is null
                    // and skipped. The first Persist that throws skips the ones after it, the
                    // error is shown and the dialog stays open.
                    _assemblyViewConfig?.Persist();
                    ScheduleConfig?.Persist();
                    TakeOffConfig?.Persist();
                    SheetConfig?.Persist();
                    TagConfig?.Persist();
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


            // This is reached only when every Persist call succeeded. Setting DialogResult
            // requires the window to have been shown with ShowDialog.
            DialogResult = true;
            Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is written to the document on this path.
            DialogResult = false;
            Close();
        }


        /// <summary>
        /// Both fields are set only by Init.
        /// </summary>
        AssemblyViewConfig _assemblyViewConfig;
        Document _doc;
        /// <summary>
        /// Runs once per public property while the grid generates its columns. ViewTemplate is
        /// replaced by a template column whose display and editing templates come from the window
        /// resources under the keys spelled here, which must match the XAML exactly.
        /// </summary>
        private void dataGrid1_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            try
            {
                if (e.PropertyName == nameof(AssemblyViewConfigItem.ViewTemplate))
                {
                    var temp = new DataGridTemplateColumn();

                    temp.CellTemplate = (DataTemplate)Resources["ViewTeplateTemplate"];
                    temp.CellEditingTemplate = (DataTemplate)Resources["ViewTeplateTemplateEditing"];
                    e.Column = temp;

                    e.Column.Width = new DataGridLength(250, DataGridLengthUnitType.Auto);

                }
                // Check-box and scale style columns are kept as narrow as their header text.
                if (e.PropertyName == nameof(AssemblyViewConfigItem.ViewScale))
                {
                    e.Column.Width = new DataGridLength(0, DataGridLengthUnitType.SizeToHeader);

                }
                if (e.PropertyName == nameof(AssemblyViewConfigItem.CreateView))
                {
                    e.Column.Width = new DataGridLength(0, DataGridLengthUnitType.SizeToHeader);

                }
                if (e.PropertyName == nameof(AssemblyViewConfigItem.AssemblieViewTypeName))
                {
                    // The type name column is sized to its widest cell.
                    e.Column.Width = new DataGridLength(0, DataGridLengthUnitType.SizeToCells);

                }
                // When a DisplayName attribute is present it replaces the generated header;
                // otherwise the generated header stays.
                var header = GetPropertyDisplayName(e.PropertyDescriptor);

                if (!string.IsNullOrEmpty(header))
                {
                    e.Column.Header = header;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        ///  Returns the value of the DisplayName Attribute or null if not found.
        /// </summary>
        public static string GetPropertyDisplayName(Object descriptor)
        {
            // Grid column generation passes a PropertyDescriptor; a PropertyInfo is handled in the
            // else branch, and any other object, including null, yields null.
            PropertyDescriptor pd = descriptor as PropertyDescriptor;

            if (pd != null)
            {
                // Check for DisplayName attribute
                DisplayNameAttribute attr = pd.Attributes[typeof(DisplayNameAttribute)] as DisplayNameAttribute;

                if (attr != null && attr != DisplayNameAttribute.Default)
                {
                    return attr.DisplayName;
                }
            }
            else
            {
                PropertyInfo pi = descriptor as PropertyInfo;

                if (pi != null)
                {
                    // Check for DisplayName attribute
                    Object[] attributes = pi.GetCustomAttributes(typeof(DisplayNameAttribute), true);

                    // The first DisplayName attribute other than the shared Default instance wins.
                    for (int i = 0; i < attributes.Length; ++i)
                    {
                        DisplayNameAttribute attr = attributes[i] as DisplayNameAttribute;

                        if (attr != null && attr != DisplayNameAttribute.Default)
                        {
                            return attr.DisplayName;
                        }
                    }
                }
            }

            return null;
        }




        /// <summary>
        /// PreviewMouseDown tunnels down before the tab header reacts, so open data grid edits are
        /// committed while the old tab's grids are still in the visual tree. Clicks in the tab body
        /// do not commit, because tab content is not under the TabItem in the visual tree.
        /// </summary>
        private void tc_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (IsUnderTabHeader(e.OriginalSource as DependencyObject))
                {
                    CommitTables(tc);

                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Walks visual parents from the clicked element and returns true at the first TabItem.
        /// Null input, or an element that GetParent rejects, throws inside the try and yields
        /// false.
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
                    DependencyObject parent = System.Windows.Media.VisualTreeHelper.GetParent(control);
                    if (parent == null)
                    {
                        return false;
                    }
                    else
                    {
                        return IsUnderTabHeader(parent);
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// A depth-first walk of the visual tree. It stops descending at the first DataGrid on each
        /// branch, so a grid nested inside another grid's cells is not visited.
        /// </summary>
        private void CommitTables(DependencyObject control)
        {
            try
            {


                if (control is DataGrid)
                {
                    var dg = control as DataGrid;
                    // Commits the cell and then the row, which pushes edited values into the bound
                    // item.
                    dg.CommitEdit(DataGridEditingUnit.Cell, true);
                    dg.CommitEdit(DataGridEditingUnit.Cell, true);
                    dg.CommitEdit(DataGridEditingUnit.Row, true);
                    return;
                }

                int count = VisualTreeHelper.GetChildrenCount(control);

                for (int i = 0; i < count; i++)
                {
                    CommitTables(VisualTreeHelper.GetChild(control, i));
                }
            }
            catch
            {
            }
        }


        private void XXYYZZ_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void ComboBox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void listBox_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Marking F1 handled stops the key from reaching handlers further along the event route.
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
            catch
            {
            }
        }

        /// <summary>
        /// Only a true IsChecked changes the image, so the indeterminate state of a three-state box
        /// does nothing. If MegaDimensionConfig is still null, the exception is caught and the
        /// image stays as it was.
        /// </summary>
        private void CheckBoxIncludeFrameBordersInDImension_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                var cb = sender as CheckBox;
                if (cb != null)
                {
                    if (cb.IsChecked.HasValue)
                    {
                        if (cb.IsChecked.Value)
                        {
                            MegaDimensionConfig.SheetingFrontConfig.IMAGE = @"Resources\Images\WorkShop\SheetingDimensions.png";

                        }
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Mirrors the Checked handler: an explicit false switches the sheeting front config to the
        /// borderless image.
        /// </summary>
        private void CheckBoxIncludeFrameBordersInDImension_UnChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                var cb = sender as CheckBox;
                if (cb != null)
                {
                    if (cb.IsChecked.HasValue)
                    {
                        if (!cb.IsChecked.Value)
                        {
                            MegaDimensionConfig.SheetingFrontConfig.IMAGE = @"Resources\Images\WorkShop\SheetingDimensionsWithoutBorder.png";

                        }
                    }

                }
            }
            catch
            {
            }

        }
        bool cellValueChanging = false;
        /// <summary>
        /// Raised when the grid's current cell moves; the flag is false when the handler returns on
        /// either path.
        /// </summary>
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
    }
}
