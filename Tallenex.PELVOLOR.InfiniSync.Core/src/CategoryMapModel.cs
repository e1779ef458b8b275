/*
 * Holds the editable parameter mappings for one class as an observable collection filled from the
 * given models at construction. Replacing the whole collection with a different one raises a
 * change notice, while edits inside it are reported by the collection itself.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Tallenex.PELVOLOR.InfiniSync.Core.Models;
using Tallenex.PELVOLOR.InfiniSync.Core.Utils;

namespace Tallenex.PELVOLOR.InfiniSync.Core
{
    public class CategoryMapModel : ChangingModel
    {
        private ObservableCollection<MappingModel> _mappingCollection;

        public CategoryMapModel(IEnumerable<MappingModel> models)
        {
            _mappingCollection = new ObservableCollection<MappingModel>(models);
        }

        public ObservableCollection<MappingModel> MappingCollection
        {
            get => _mappingCollection;
            set
            {
                if (Equals(value, _mappingCollection)) return;
                _mappingCollection = value;
                OnPropertyChanged();
            }
        }
    }
}
