/*
 * Backs a window for editing a system element while browsing classification tables and their
 * classes. The tables are copied into an observable collection; choosing a table rebuilds Classes
 * from that table's flattened classes, and SelectedClass is kept separately. One constructor makes
 * a new element under an optional parent, the other edits an existing one.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Tallenex.FENNOTOR.InfiniSync.Core.Models;
using Tallenex.FENNOTOR.InfiniSync.Core.Utils;

namespace Tallenex.FENNOTOR.InfiniSync.Core
{
    public class MetaSystemViewModel : ChangingModel
    {
        private ClassifierTableModel _selectedTable;
        private ClassModel _selectedClass;
        private System.Collections.ObjectModel.ObservableCollection<ClassModel> _classes;

        /// <summary>
        /// parent may be null; it is passed into a newly created SysElementModel.
        /// </summary>
        public MetaSystemViewModel(IEnumerable<ClassifierTableModel> tables,
            SysElementModel parent = null)
        {
            SysElement = new SysElementModel(parent);
            Tables =
                new System.Collections.ObjectModel.ObservableCollection<ClassifierTableModel>(tables);
        }

        /// <summary>
        /// Uses the given element itself, so edits made through the window change the caller's
        /// object.
        /// </summary>
        public MetaSystemViewModel(SysElementModel s, IEnumerable<ClassifierTableModel> tables)
        {
            SysElement = s;
            Tables = new System.Collections.ObjectModel.ObservableCollection<ClassifierTableModel>(tables);
        }

        public System.Collections.ObjectModel.ObservableCollection<ClassifierTableModel> Tables { get; set; } 

        public ClassifierTableModel SelectedTable
        {
            get { return _selectedTable; }
            set
            {
                if (Equals(value, _selectedTable)) return;
                _selectedTable = value;
                OnPropertyChanged(nameof(SelectedTable));
                // A null table gives an empty list rather than null, so bindings always have a
                // collection; SelectedClass is left unchanged when the table changes.
                Classes = SelectedTable == null
                    ? new System.Collections.ObjectModel.ObservableCollection<ClassModel>()
                    : new System.Collections.ObjectModel.ObservableCollection<ClassModel>(SelectedTable.FlatClasses);
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<ClassModel> Classes
        {
            get { return _classes; }
            set
            {
                if (Equals(value, _classes)) return;
                _classes = value;
                OnPropertyChanged(nameof(Classes));
            }
        }

        public ClassModel SelectedClass
        {
            get { return _selectedClass; }
            set
            {
                if (Equals(value, _selectedClass)) return;
                _selectedClass = value;
                OnPropertyChanged(nameof(SelectedClass));
            }
        }

        public SysElementModel SysElement { get; set; }

        /// <summary>
        /// This class assigns neither SaveSystem nor Cancel, so both stay null until set from
        /// outside.
        /// </summary>
        public ICommand SaveSystem { get; set; }

        public ICommand Cancel { get; set; }
    }
}
