/*
 * Backs one property row of the classifier dialog, holding the chosen target parameter, the value
 * pattern, the auto-number start and a live preview of the code that the pattern builds from the
 * parent's selected class. The row works with its IProperties parent: changing SelectedParameter
 * asks the parent to check for duplicate selections. AddErrorValidationForSelectedProperty and
 * RemoveErrorValidationForSelectedProperty set or clear the "PropertyName" error and the parent's
 * AnyError flag. The IDataErrorInfo indexer normally drops a column's stored error when it is
 * queried. The _removeErrors flag holds that off while those two methods raise notifications. The
 * constructor also builds a hidden class-tree window whose selection command writes PropertyName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Tallenex.MELVOTOR.AppInfo;
using Tallenex.MELVOTOR.Revit.InfiniClassifier.UI;
using Tallenex.Mui;
using Tallenex.PELVOLOR.CommonInterfaces.BaseClasses;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI.DTO;
using Tallenex.PELVOLOR.InfiniSync.Core.Utils;

namespace Tallenex.PELVOLOR.Revit.InfiniClassifier.UI.Dialog
{
    public class ClassifierPropertyViewModel : ViewModelBaseWithUIValidation, IDataErrorInfo
    {
        /// <summary>
        ///     Parent
        /// </summary>
        private IProperties _parent;

        /// <summary>
        ///     Tree model
        /// </summary>
        private ICSParameterTreeModel _model;

        /// <summary>
        ///     Label description for valuePattern input
        /// </summary>
        public string PatternToolTip { get; set; }

        /// <summary>
        ///     Classifier client
        /// </summary>
        public Api Client { get; set; }

        /// <summary>
        ///     Selected property (List item).
        /// </summary>
        private string _propertyName;

        public string PropertyName
        {
            get => _propertyName;
            set
            {
                if (value == _propertyName)
                {
                    return;
                }

                SetProperty(ref _propertyName, value);
            }
        }


        /// <summary>
        ///     Mask of code paattern { value, title, incremental }.
        /// </summary>
        private string _valuePattern = "{0}";

        public string ValuePattern
        {
            get => _valuePattern;
            set
            {
                if (value == _valuePattern)
                {
                    return;
                }

                _valuePattern = value;
                OnPropertyChanged("ValuePattern");
                // FormatedFullCode is computed from ValuePattern, so it must be notified as well
                // or the preview keeps showing the old pattern.
                OnPropertyChanged("FormatedFullCode");
            }
        }
        public string FormatedFullCode
        {
            get
            {
                try {
                    if (_parent.SelectedClass == null) {
                        // With no class selected, the localized placeholder fills {0} in place of
                        // a real code.
                        return string.Format(ValuePattern, Localization.GetString("labelSelectedClassEmpty", "<selected class>"), 0, DateTime.Now);
                    }
                    // Example: pattern "{0} {1}" with FullCode "A.1" and Title "Wall" gives "A.1
                    // Wall"; the auto number is shown as 0 in the preview.
                    return string.Format(ValuePattern,_parent.SelectedClass.FullCode, _parent.SelectedClass.Title, 0, DateTime.Now);
                }
                catch (Exception e) {
                    // A malformed pattern such as "{9}" or an unmatched brace throws
                    // FormatException, and its message is shown as the preview text instead of
                    // failing the binding.
                    return e.Message;
                }
            }
        }

        /// <summary>
        ///     Available parameters for combo box
        /// </summary>
        private IEnumerable<string> _parameterList;

        public IEnumerable<string> ParameterList
        {
            get => _parameterList;

            set
            {
                // Object.Equals compares lists by reference, so assigning a new list with the same
                // items still counts as a change and notifies.
                if (Equals(value, _parameterList))
                {
                    return;
                }

                _parameterList = value;
                OnPropertyChanged("ParameterList");
            }
        }

        /// <summary>
        ///     Selected parameter (choosen) from combo box.
        /// </summary>
        private string _selectedParameter;

        public string SelectedParameter
        {
            get => _selectedParameter;

            set
            {
                if (Equals(value, _selectedParameter))
                {
                    return;
                }

                SetProperty(ref _selectedParameter, value);
                // The new value is stored first so that the parent's duplicate check sees it.
                _parent.CheckForSamePropertyEvent();
            }
        }

        /// <summary>
        ///     Order of starting AutoIncrement number for this property
        /// </summary>
        public int AutoNumberStart { get; set; } = 1;

        /// <summary>
        ///     Connected to Server (update color)
        /// </summary>
        private bool _isConnected;

        public bool IsConnected
        {
            get => _isConnected;
            set
            {
                _isConnected = value;
                // Notifies on every set, even when the value is unchanged.
                OnPropertyChanged("IsConnected");
            }
        }

        /// <summary>
        /// Only per-column errors are reported; there is no object-level error text.
        /// </summary>
        public string Error => string.Empty;

        public string this[string columnName]
        {
            get
            {
                // Querying a column clears its stored error first, unless _removeErrors is false,
                // so an added error survives only the query triggered inside the Add/Remove
                // methods.
                CollectErrors(columnName);

                return !_uiErrors.ContainsKey(columnName) ? string.Empty : _uiErrors[columnName];
            }
        }

        /// <summary>
        /// When false, CollectErrors keeps existing errors, letting a just-added error reach the
        /// view.
        /// </summary>
        private bool _removeErrors = true;

        public ClassifierPropertyViewModel(IProperties parent, List<string> parameters, string valuePattern = "{0}")
        {
            _parent = parent;
            _parameterList = parameters;
            _valuePattern = valuePattern;

            // The tree window needs WPF: where WPF is missing (Mono), the row works without it.
            try { CreateTree(); } catch (Exception e) when (e is System.IO.FileNotFoundException || e is TypeLoadException) { }
            
            // Builds the pattern tooltip from localized placeholder descriptions, falling back to
            // the English defaults.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(Localization.GetString("labelDescriptionValue", "{0} - Value"));
            sb.AppendLine(Localization.GetString("labelDescriptionTitle", "{1} - Title"));
            sb.AppendLine(Localization.GetString("labelDescriptionAutoNumber", "{2} - AutoIncrement"));
            sb.AppendLine(Localization.GetString("labelDescriptionCurrentDateTime", "{3} - Current Date & Time"));
            PatternToolTip = sb.ToString();
        }

        private void CreateTree()
        {
            // Only the model is kept in a field; the window is referenced only by the closure
            // below.
            var _tree = new ICSParameterTree();
            _tree.Title = ApplicationInfo.VendorInfoManager.GetAppNamePelvodor();
            _model = new ICSParameterTreeModel();
            _model.UpdateClassSelection = new GenericCommand((pp) =>
            {
                var sc = (ClassDto)pp;
                // Example: a class with FullCode "A.1" and Title "Wall" gives "[A.1] Wall".
                PropertyName = string.Format("[{0}] {1}", sc.FullCode, sc.Title);
            }, "UpdateClassSelection");

            _tree.DataContext = _model;
            _tree.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            // Closing is cancelled and the window hidden, because a closed WPF window cannot be
            // shown again.
            _tree.Closing += (object sender, System.ComponentModel.CancelEventArgs args) => {
                args.Cancel = true;
                _tree.Hide();
            };
        }

        private void CollectErrors(string propertyName)
        {
            if (_removeErrors) {
                RemoveUIValidationError(propertyName);
            }
        }

        public void AddErrorValidationForSelectedProperty()
        {
            // Removal is switched off so that the indexer query caused by OnPropertyChanged does
            // not erase the error added below; it is switched back on at the end.
            _removeErrors = false;
            _parent.AnyError = true;
            AddUIValidationError("PropertyName", Localization.GetString("messagePropertyAlreadySelected", "Property is already selected"));
            OnPropertyChanged("PropertyName");
            _removeErrors = true;
        }

        public void RemoveErrorValidationForSelectedProperty()
        {
            // Same guard as when adding, so the notification does not trigger a second removal
            // through the indexer.
            _removeErrors = false;
            _parent.AnyError = false;
            RemoveUIValidationError("PropertyName");
            OnPropertyChanged("PropertyName");
            _removeErrors = true;
        }

    }
}
