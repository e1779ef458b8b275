/*
 * Backs a form for one system element. The user picks a classifier table, which refills the
 * classes offered, and then picks a class, while SysElement holds the element being edited. One
 * constructor wraps a new SysElementModel around an optional parent; the other edits an element
 * passed in. Both copy the given tables into a new collection. SaveSystem and Cancel are not set
 * here and must be assigned by the caller.
 */
using Tallenex.PELVOLOR.InfiniSync.Core.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Tallenex.PELVOLOR.InfiniSync.Core.Utils;

namespace Tallenex.PELVOLOR.InfiniSync.Core
{
    public class MetaSystemViewModel : ChangingModel
    {
        private ClassifierTableModel _selectedTable;
        private ObservableCollection<ClassModel> _classes;
        private ClassModel _selectedClass;

        /// <summary>
        /// Creates the element being edited from the parent, which defaults to null. Classes stays
        /// unset until a table is selected.
        /// </summary>
        public MetaSystemViewModel(IEnumerable<ClassifierTableModel> tables, SysElementModel parent=null)
        {
            this.SysElement = new SysElementModel(parent);

            this.Tables = new ObservableCollection<ClassifierTableModel>(tables);
        }

        /// <summary>
        /// Edits the given element in place, so changes made through the form land on the caller's
        /// object.
        /// </summary>
        public MetaSystemViewModel(SysElementModel s, IEnumerable<ClassifierTableModel> tables)
        {
            this.SysElement = s;
            
            this.Tables = new ObservableCollection<ClassifierTableModel>(tables);
        }
        
       
        /// <summary>
        /// Replacing this collection raises no change notice. Adding or removing items is still
        /// reported by the ObservableCollection itself.
        /// </summary>
        public ObservableCollection<ClassifierTableModel> Tables { get; set; }

        public ClassifierTableModel SelectedTable
        {
            get => _selectedTable;
            set
            {
                if (Equals(value, _selectedTable))
                    return;
                _selectedTable = value;
                OnPropertyChanged();
                // Uses FlatClasses, so nested classes at every level are offered, not only the
                // bottom ones; raised after the table change, and a null table gives no classes.
                Classes = SelectedTable == null
                    ? new ObservableCollection<ClassModel>()
                    : new ObservableCollection<ClassModel>(SelectedTable.FlatClasses);
            }
        }

        /// <summary>
        /// The SelectedTable setter always assigns a new collection, and collections compare by
        /// reference. Each table change therefore passes the Equals check and notifies.
        /// </summary>
        public ObservableCollection<ClassModel> Classes
        {
            get => _classes;
            set
            {
                if (Equals(value, _classes))
                    return;
                _classes = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Not cleared or checked when the table changes, so it can keep a class from the previous
        /// table's list.
        /// </summary>
        public ClassModel SelectedClass
        {
            get => _selectedClass;
            set
            {
                if (Equals(value, _selectedClass))
                    return;
                _selectedClass = value;
                OnPropertyChanged();
            }
        }


        public SysElementModel SysElement { get; set; }
       
        public ICommand SaveSystem { get; set; }
        public ICommand Cancel   { get; set; }
    }
}
