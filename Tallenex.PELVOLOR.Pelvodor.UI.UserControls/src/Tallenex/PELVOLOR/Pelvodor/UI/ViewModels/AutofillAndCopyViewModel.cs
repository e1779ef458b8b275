using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Tallenex.PELVOLOR.CommonInterfaces.BaseClasses;
using Tallenex.PELVOLOR.Pelvodor.Models.DTO;
using Prism.Events;

namespace Tallenex.PELVOLOR.Pelvodor.UI.ViewModels
{
    /// <summary>
    /// The autofill and copy tab: rows that give a target property a custom value, a value of the
    /// chosen classifier or table, a coordinate of the element's centre, or another parameter's
    /// value.
    /// </summary>
    public class AutofillAndCopyViewModel : ViewModelBaseWithUIValidation
    {
        private List<PropertyViewModel> _properties = new List<PropertyViewModel>();

        public AutofillAndCopyViewModel(IEventAggregator eventAggregator, ConfigurationsRepository<AutofillAndCopyConfiguration> repository)
        {
            RepositoryVm = repository;
        }

        /// <summary>The saved autofill configurations.</summary>
        public ConfigurationsRepository<AutofillAndCopyConfiguration> RepositoryVm { get; }

        public ObservableCollection<AutofillAndCopyEntry> Items { get; } = new ObservableCollection<AutofillAndCopyEntry>();

        /// <summary>The properties a row can target.</summary>
        public List<PropertyViewModel> Properties
        {
            get => _properties;
            set => SetProperty(ref _properties, value);
        }

        public void UpdateProperties(IEnumerable<PropertyViewModel> properties)
        {
            Properties = properties?.ToList() ?? new List<PropertyViewModel>();
        }

        public void RemoveErrorValidationForSelectedProperty()
        {
            RemoveUIValidationError(nameof(Items));
            OnPropertyChanged(nameof(Items));
        }
    }
}
