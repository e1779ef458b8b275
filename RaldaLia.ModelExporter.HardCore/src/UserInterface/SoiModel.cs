/*
 * Observable model of a named selection with a category, a description, category models and
 * parameter headers, identified by a Guid. Equality depends on Id alone, so two instances with the
 * same Id are equal whatever their other fields. Clone keeps the Id, so a clone equals its
 * original. Clone also puts the categories and parameters into new collections: adding to or
 * removing from the clone's lists leaves the original's lists untouched, while the items
 * themselves are the same objects. Each setter raises PropertyChanged only when the value differs.
 * The collection setters compare by reference, because ObservableCollection does not override
 * Equals.
 */
using RaldaLia.ModelExporter.HardCore.Interfaces;
using System;
using System.Collections.ObjectModel;

namespace RaldaLia.ModelExporter.HardCore.UserInterface
{
    public class SoiModel : ChangingModel
    {
        public Guid Id { get; set; }

        private string _name;
        private ObservableCollection<CategoryModel> _categories;
        private ObservableCollection<IParamHeader> _parameters;

        private string _category;
        private string _description;

        /// <summary>
        /// The initializer overwrites the new Guid from the constructor with this Id.
        /// </summary>
        public SoiModel Clone()
        {
            return new SoiModel()
            {
                Id = Id,
                Name = Name,
                Category = Category,
                Categories = new ObservableCollection<CategoryModel>(Categories),
                Parameters = new ObservableCollection<IParamHeader>(Parameters),
                Description = Description
            };
        }

        public override bool Equals(object obj)
        {
            // "as" yields null for null or any other type, and both compare unequal.
            var tModel = obj as SoiModel;

            if (tModel == null) return false;

            return tModel.Id == Id;
        }

        public SoiModel()
        {
            // Every new instance gets a distinct Id and empty collections, so Categories and
            // Parameters start non-null.
            Id = Guid.NewGuid();
            _categories = new ObservableCollection<CategoryModel>();
            _parameters = new ObservableCollection<IParamHeader>();
        }

        public string Name
        {
            get => _name;
            set
            {
                if (value == _name) return;
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public string Category
        {
            get => _category;
            set
            {
                if (value == _category) return;
                _category = value;
                OnPropertyChanged("Category");
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                if (value == _description) return;
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        public ObservableCollection<CategoryModel> Categories
        {
            get => _categories;
            set
            {
                if (Equals(value, _categories)) return;
                _categories = value;
                OnPropertyChanged("Categories");
            }
        }

        public ObservableCollection<IParamHeader> Parameters
        {
            get => _parameters;
            set
            {
                if (Equals(value, _parameters)) return;
                _parameters = value;
                OnPropertyChanged("Parameters");
            }
        }
    }
}
