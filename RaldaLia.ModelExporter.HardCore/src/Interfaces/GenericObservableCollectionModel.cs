/*
 * Holds a bindable list copied from the given items, the chosen items and one selected item; each
 * setter raises PropertyChanged for binding.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RaldaLia.ModelExporter.HardCore.UserInterface;

namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    /// <summary>
    /// A bindable list, the items chosen from it and the one item selected in it.
    /// </summary>
    public class GenericObservableCollectionModel<T> : ChangingModel
    {
        /// <summary>
        /// Starts as an empty array, so readers see no null before a selection is set; a null
        /// assigned later is kept.
        /// </summary>
        private IEnumerable<T> _selectedCollection = new T[0];
        private T _selectedItem;

        public GenericObservableCollectionModel(IEnumerable<T> items)
        {
            // Copies the items, so later changes to the source list do not show here.
            Coll = new ObservableCollection<T>(items);
        }

        public ObservableCollection<T> Coll { get; }

        public IEnumerable<T> SelectedCollection
        {
            get => _selectedCollection;
            set
            {
                _selectedCollection = value;
                OnPropertyChanged(nameof(SelectedCollection));
            }
        }

        public T SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }
    }
}
