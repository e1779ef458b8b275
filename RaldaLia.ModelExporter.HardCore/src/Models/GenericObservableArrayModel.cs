/*
 * Holds an array for binding; the constructor stores it without notice, while the setter replaces
 * it and raises PropertyChanged.
 */
using RaldaLia.ModelExporter.HardCore.UserInterface;

namespace RaldaLia.ModelExporter.HardCore.Models
{
    /// <summary>
    /// A bindable array that is replaced whole.
    /// </summary>
    public class GenericObservableArrayModel<T> : ChangingModel
    {
        private T[] _coll;

        public GenericObservableArrayModel(T[] items)
        {
            _coll = items;
        }

        public T[] Coll
        {
            get => _coll;
            // Notice comes only on replacing the array; writing into its elements raises nothing.
            set
            {
                _coll = value;
                OnPropertyChanged(nameof(Coll));
            }
        }
    }
}
