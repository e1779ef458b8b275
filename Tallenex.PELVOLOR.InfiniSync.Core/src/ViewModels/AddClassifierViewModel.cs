/*
 * Backs a dialog for choosing a classifier system and one of its tables to add. Systems are
 * fetched once from the API in the constructor. Tables are fetched again on each read of
 * ClassTables for the selected system, leaving out any table whose id already appears in the
 * existing classifier list. Selecting a system raises change notifications for both SelectedSystem
 * and ClassTables, so a bound table list refreshes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI.DTO;
using Tallenex.PELVOLOR.InfiniSync.Core.Models;
using Tallenex.PELVOLOR.InfiniSync.Core.Utils;

namespace Tallenex.PELVOLOR.InfiniSync.Core.ViewModels
{
    public class AddClassifierViewModel : ChangingModel
    {
        #region Classification

        public AddClassifierViewModel(Api api, ObservableCollection<ClassifierTableModel> classifiers)
        {
            _api = api;
            _existingClassifiers = classifiers;
            ClassificationSystems = api.GetClassifiers();
        }

        private Api _api;
        private ClassifierDto _selectedSystem;
        private TableDto _selectedTable;
        private string _json;
        /// <summary>
        /// Only read to filter ClassTables; this view model never adds to it.
        /// </summary>
        private ObservableCollection<ClassifierTableModel> _existingClassifiers;

        public string JSON
        {
            get => _json;
            set
            {
                if (value == _json) return;
                _json = value;
                OnPropertyChanged(nameof(JSON));
            }
        }

        public ClassifierDto[] ClassificationSystems { get; set; }

        /// <summary>
        /// With no system selected there are no tables; the API call runs on every get and the
        /// result is not cached.
        /// </summary>
        public IEnumerable<TableDto> ClassTables =>
            SelectedSystem == null
                ? new TableDto[0]
                : _api.GetTables(SelectedSystem.Id).Where(x => _existingClassifiers.All(y => y.TableId != x.Id));

        public ClassifierDto SelectedSystem
        {
            get => _selectedSystem;
            set
            {
                // An equal value returns early, so no notification fires and ClassTables is not
                // fetched again.
                if (Equals(value, _selectedSystem)) return;
                _selectedSystem = value;
                OnPropertyChanged(nameof(SelectedSystem));
                OnPropertyChanged(nameof(ClassTables));
            }
        }

        public TableDto SelectedTable
        {
            get => _selectedTable;
            set
            {
                if (Equals(value, _selectedTable)) return;
                _selectedTable = value;
                OnPropertyChanged(nameof(SelectedTable));
            }
        }

        /// <summary>
        /// Not set here; whoever creates the view model assigns both commands.
        /// </summary>
        public ICommand Ok { get; set; }
        public ICommand Cancel { get; set; }

        #endregion Classification
    }
}
