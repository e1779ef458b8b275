/*
 * Ties one metafield to the chosen target properties and keeps those choices as GUIDs in a
 * MetafieldEntryConfiguration. A user's choice writes the GUID into that config and publishes the
 * duplicate-check event. SetSelectionByConfig and UpdateProperties go the other way and resolve
 * the GUIDs against the current list without publishing. A saved config can therefore be applied
 * before or after the properties arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.PELVOLOR.CommonInterfaces.BaseClasses;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI.DTO;
using Tallenex.PELVOLOR.DorroTra.SyncApi;
using Tallenex.PELVOLOR.Pelvodor.Models.DTO.MetafieldsPersistanceClasses;
using Tallenex.PELVOLOR.Pelvodor.UI.Events;
using Prism.Events;

namespace Tallenex.PELVOLOR.Pelvodor.UI.ViewModels.MetafieldsViewModels
{
    /// <summary>
    /// One metafield of the selected class and the properties chosen to receive it: its value, a
    /// link's address, or for a coupling the coupled class's code (SelectedProperty) and title
    /// (SelectedPropertyAdditional). The choice is kept by property GUID in EntryConfig, so it
    /// comes back when the offered properties change.
    /// </summary>
    public class MetafieldEntryViewModel : ViewModelBaseWithUIValidation
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ISerializer _serializer;
        private List<PropertyViewModel> _properties;
        private PropertyViewModel _selectedProperty;
        private PropertyViewModel _selectedPropertyAdditional;
        /// <summary>
        /// This object is replaced by SetSelectionByConfig, so EntryConfig returns whichever config
        /// is current.
        /// </summary>
        private MetafieldEntryConfiguration _config;

        /// <summary>
        /// metafield must not be null, since its Guid is read here; the new config has no
        /// selections, so nothing is selected until a config is applied.
        /// </summary>
        public MetafieldEntryViewModel(IEventAggregator eventAggregator, Api api, ISerializer serializer, MetafieldDto metafield, IEnumerable<PropertyViewModel> properties)
        {
            _eventAggregator = eventAggregator;
            _serializer = serializer;
            ApiClassifier = api;
            Metafield = metafield;
            _properties = properties?.ToList();
            _config = new MetafieldEntryConfiguration { MetafielGUID = metafield.Guid };
        }

        public Api ApiClassifier { get; }

        public MetafieldDto Metafield { get; }

        public string GUID => Metafield.Guid;

        public string MetafieldValue => Metafield.Value;

        /// <summary>
        /// The Uri constructor throws when a link's value is not an absolute URI.
        /// </summary>
        public Uri MetafieldUrl => Metafield.MetafieldType == TableMetafieldType.Link ? new Uri(Metafield.Value) : null;

        public MetafieldMapDto MetafieldSelectedMap => Metafield.MetafieldType == TableMetafieldType.Coupling ? _serializer.Deserialize<MetafieldMapDto>(Metafield.Value) : null;

        public MetafieldEntryConfiguration EntryConfig => _config;

        public List<PropertyViewModel> Properties
        {
            get => _properties;
            private set => SetProperty(ref _properties, value);
        }

        public PropertyViewModel SelectedProperty
        {
            get => _selectedProperty;
            set
            {
                // SetProperty returns true only on a change, so picking the same property again
                // neither rewrites the config nor publishes; null clears the stored GUID.
                if (SetProperty(ref _selectedProperty, value))
                {
                    _config.SelectedPropertyGuid = value?.Guid;
                    _eventAggregator.GetEvent<AutofillAndCopyValueSelectedPropertyChangedCheckForDuplicatinEvent>().Publish();
                }
            }
        }

        public PropertyViewModel SelectedPropertyAdditional
        {
            get => _selectedPropertyAdditional;
            set
            {
                if (SetProperty(ref _selectedPropertyAdditional, value))
                {
                    _config.SelectedPropertyAdditionalGuid = value?.Guid;
                    _eventAggregator.GetEvent<AutofillAndCopyValueSelectedPropertyChangedCheckForDuplicatinEvent>().Publish();
                }
            }
        }

        public void SetSelectionByConfig(MetafieldEntryConfiguration config)
        {
            // The given object itself is kept, so later choices write into the caller's config;
            // null starts a fresh config and clears both selections.
            _config = config ?? new MetafieldEntryConfiguration { MetafielGUID = GUID };
            SelectByConfig();
        }

        public void UpdateProperties(IEnumerable<PropertyViewModel> properties)
        {
            // A property missing from the new list is shown as unselected, but its GUID stays in
            // the config and is chosen again once it reappears.
            Properties = properties?.ToList();
            SelectByConfig();
        }

        public void RemoveErrorValidationForSelectedProperty()
        {
            RemoveUIValidationError(nameof(SelectedProperty));
            OnPropertyChanged(nameof(SelectedProperty));
        }

        public void RemoveErrorValidationForSelectedPropertyAdditional()
        {
            RemoveUIValidationError(nameof(SelectedPropertyAdditional));
            OnPropertyChanged(nameof(SelectedPropertyAdditional));
        }

        /// <summary>
        /// Sets the backing fields directly, so the UI is notified while the setters' config writes
        /// and events are skipped. Example: the config holds A and the list is [B, C], so the
        /// selection is null; a later list [A, B] selects A.
        /// </summary>
        private void SelectByConfig()
        {
            SetProperty(ref _selectedProperty, _properties?.Find(x => x.Guid == _config.SelectedPropertyGuid), nameof(SelectedProperty));
            SetProperty(ref _selectedPropertyAdditional, _properties?.Find(x => x.Guid == _config.SelectedPropertyAdditionalGuid), nameof(SelectedPropertyAdditional));
        }
    }
}
