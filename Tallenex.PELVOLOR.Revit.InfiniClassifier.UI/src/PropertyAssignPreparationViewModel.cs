/*
 * Backs one row for assigning a classifier property: the chosen property name, a parameter header
 * and a value pattern whose preview is built from the parent's selected class. The parent passed
 * to the constructor is notified after header changes and gets its error flag set by the
 * duplicate-property methods. Errors reach WPF through IDataErrorInfo, where each indexer read
 * clears that column's error unless a flag holds it back. The constructor also builds a hidden
 * class-tree window whose command writes the picked class into PropertyName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Tallenex.Mui;
using Tallenex.PELVOLOR.CommonInterfaces.BaseClasses;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI.DTO;
using Tallenex.PELVOLOR.InfiniSync.Core.Utils;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using Tallenex.MELVOTOR.AppInfo;
using Tallenex.MELVOTOR.Revit.InfiniClassifier.UI;

namespace Tallenex.PELVOLOR.Revit.InfiniClassifier.UI
{
    public class PropertyAssignPreparationViewModel : ViewModelBaseWithUIValidation, IDataErrorInfo
    {
        /// <summary>
        /// Composite-format pattern: {0} is the class code, {1} its title, {2} an auto number and
        /// {3} the current time.
        /// </summary>
        private string _valuePattern = "{0}";
        private IProperties _parent;
        private ICSParameterTreeModel _model;
        private string _propertyName;
        private IEnumerable<IParamHeader> _parameterList;
        private IParamHeader _selectedHeader;

        private bool _isConnected;

        /// <summary>
        /// While true, each read of the error indexer removes the error for that column; the add
        /// and remove methods switch it off while they raise notification.
        /// </summary>
        private bool _removeErrors = true;
        public string PatternToolTip { get; set; }

        public int AutoNumberStart { get; set; } = 1;

        public Api Client { get; set; }

        #region properties

        public string PropertyName
        {
            get { return _propertyName; }
            set
            {
                if (value == _propertyName)
                {
                    return;
                }

                SetProperty(ref _propertyName, value);
            }
        }

        public string ValuePattern
        {
            get { return _valuePattern; }
            set
            {
                if (value == _valuePattern)
                {
                    return;
                }

                _valuePattern = value;
                OnPropertyChanged();
                // The preview depends on the pattern, so bound views are told to re-read it as
                // well.
                OnPropertyChanged(nameof(FormatedFullCode));
            }
        }

        /// <summary>
        /// Formats the pattern with the parent's selected class, or with a localized placeholder
        /// when none is selected; the auto number is always 0 here. For example, pattern "{0} {1}"
        /// with code "A.1" and title "Wall" gives "A.1 Wall". A pattern such as "{5}" makes
        /// string.Format throw, and the exception message is shown in place of the preview.
        /// </summary>
        public string FormatedFullCode
        {
            get
            {
                try
                {
                    if (_parent.SelectedClass == null)
                    {
                        return string.Format(ValuePattern, Localization.GetString("labelSelectedClassEmpty", "<selected class>"), string.Empty, 0, DateTime.Now);
                    }

                    return string.Format(ValuePattern, _parent.SelectedClass.FullCode, _parent.SelectedClass.Title, 0, DateTime.Now);
                }
                catch (Exception e)
                {
                    return e.Message;
                }
            }
        }

        public IEnumerable<IParamHeader> ParameterList
        {
            get { return _parameterList; }
            set
            {
                if (Equals(value, _parameterList))
                {
                    return;
                }

                _parameterList = value;
                OnPropertyChanged();
            }
        }

        public IParamHeader SelectedHeader
        {
            get { return _selectedHeader; }
            set
            {
                if (Equals(value, _selectedHeader))
                {
                    return;
                }

                _selectedHeader = value;
                OnPropertyChanged();

                SetProperty(ref _selectedHeader, value);
                // The parent is notified after each real header change so it can rerun its own
                // checks.
                _parent.CheckForSamePropertyEvent();
            }
        }

        public bool IsConnected
        {
            get { return this._isConnected; }
            set
            {
                _isConnected = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Vaidations

        public string Error => string.Empty;

        /// <summary>
        /// Runs CollectErrors first, then returns the stored message for that column or an empty
        /// string when there is none.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                CollectErrors(columnName);

                if (!_uiErrors.ContainsKey(columnName))
                {
                    return string.Empty;
                }

                return _uiErrors[columnName];
            }
        }

        private void CollectErrors(string propertyName)
        {
            if (_removeErrors)
                RemoveUIValidationError(propertyName);
        }

        /// <summary>
        /// Sets the parent's error flag and stores a localized message on PropertyName; the flag is
        /// off during the notification so an indexer read it causes keeps the message instead of
        /// removing it.
        /// </summary>
        public void AddErrorValidationForSelectedProperty()
        {
            _removeErrors = false;
            _parent.AnyError = true;
            AddUIValidationError(nameof(PropertyName), Localization.GetString("messagePropertyAlreadySelected", "Property is already selected"));
            OnPropertyChanged(nameof(PropertyName));
            _removeErrors = true;
        }

        /// <summary>
        /// Clears the parent's error flag and the PropertyName message, then notifies so the
        /// binding drops its error display.
        /// </summary>
        public void RemoveErrorValidationForSelectedProperty()
        {
            _removeErrors = false;
            _parent.AnyError = false;
            RemoveUIValidationError(nameof(PropertyName));
            OnPropertyChanged(nameof(PropertyName));
            _removeErrors = true;
        }
        #endregion

        public PropertyAssignPreparationViewModel(IProperties parent, string valuePattern = "{0}")
        {
            _parent = parent;
            _valuePattern = valuePattern;

            // The tree window needs WPF: where WPF is missing (Mono), the row works without it.
            try { CreateTree(); } catch (Exception e) when (e is System.IO.FileNotFoundException || e is TypeLoadException) { }

            var sb = new StringBuilder();
            sb.Append(Localization.GetString("labelDescriptionValue", "{0} - Value"));
            sb.AppendLine(Localization.GetString("labelDescriptionTitle", "{1} - Title"));
            sb.AppendLine(Localization.GetString("labelDescriptionAutoNumber", "{2} - AutoIncrement"));
            sb.AppendLine(Localization.GetString("labelDescriptionCurrentDateTime", "{3} - Current Date & Time"));
            PatternToolTip = sb.ToString();
        }

        private void CreateTree()
        {
            var _tree = new ICSParameterTree();

            _tree.Title = ApplicationInfo.VendorInfoManager.GetAppNamePelvodor();

            _model = new ICSParameterTreeModel();

            // Turns the picked entry into the row's property name; the parameter is cast to
            // ClassDto, so code "A.1" with title "Wall" gives "[A.1] Wall".
            _model.UpdateClassSelection = new GenericCommand((pp) =>
            {
                var selectedObject = (ClassDto)pp;
                PropertyName = $"[{selectedObject.FullCode}] {selectedObject.Title}";
            }, nameof(_model.UpdateClassSelection));

            _tree.DataContext = _model;
            _tree.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            // Closing is cancelled and the window only hidden, so the same instance can be shown
            // again.
            _tree.Closing += (sender, args) =>
            {
                args.Cancel = true;
                _tree.Hide();
            };
        }
    }
}
