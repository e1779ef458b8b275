/*
 * Keeps the metafield entries of the selected class in step with a per-class
 * MetafieldsValueConfiguration held in a repository. ClassChanged rebuilds the entries from the
 * class's Metafields, then looks up or creates the configuration keyed by the class's ConfigGUID.
 * BindActiveConfig then pushes each entry's saved settings onto that entry. UpdateProperties
 * caches the property list for entries created later and forwards it to existing ones.
 * SaveCurrentConfig rebuilds the configuration's items from the entries and persists it. The query
 * methods report whether any entry has selected one of the given properties, matched by name or by
 * guid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Tallenex.Mui;
using Tallenex.PELVOLOR.Pelvodor.Models.DTO.MetafieldsPersistanceClasses;
using Tallenex.PELVOLOR.Pelvodor.UI.Factories;
using Tallenex.FENNOTOR.Pelvodor.Utilities;
using Tallenex.MELVOTOR.CollectionExtensions;
using Tallenex.PELVOLOR.CommonInterfaces.BaseClasses;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI.DTO;
using Tallenex.PELVOLOR.DorroTra.SyncApi;
using Prism.Events;

namespace Tallenex.PELVOLOR.Pelvodor.UI.ViewModels.MetafieldsViewModels
{
    public class MetafieldsViewModel : BindableBase
    {
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Passed as-is to each entry built in ClassChanged, so a value set afterwards does not
        /// reach entries that already exist.
        /// </summary>
        public Api ApiClassifier { get; set; }
        private ISerializer _serializer;

        private ConfigurationsRepository<MetafieldsValueConfiguration> _repository;
        public ConfigurationsRepository<MetafieldsValueConfiguration> Repository
        {
            get => _repository;
            set => SetProperty(ref _repository, value);
        }

        private ObservableCollection<MetafieldEntryViewModel> _metafieldItems = new ObservableCollection<MetafieldEntryViewModel>();

        private MetafieldsValueConfiguration _currentConfig;
        /// <summary>
        /// Null until UpdateProperties runs; each new entry receives whatever list is cached at
        /// that moment.
        /// </summary>
        private List<PropertyViewModel> _properties;

        private bool _writeMetafields;
        public bool WriteMetafields
        {
            get => _writeMetafields;
            set
            {
                // Also copied into the active configuration, so the toggle is kept on the next
                // SaveCurrentConfig; without a configuration only the property changes.
                SetProperty(ref _writeMetafields, value);
                if (_currentConfig != null)
                {
                    _currentConfig.WriteMetafields = _writeMetafields;
                }
            }
        }
        public ObservableCollection<MetafieldEntryViewModel> MetafieldItems
        {
            get => _metafieldItems;
            set => SetProperty(ref _metafieldItems, value);
        }

        private bool _collectionIsEmpty = true;

        public bool CollectionIsEmpty
        {
            get => _collectionIsEmpty;
            set => SetProperty(ref _collectionIsEmpty, value);
        }

        public MetafieldsViewModel(IEventAggregator eventAggregator, ISerializer serializer, ConfigurationsRepository<MetafieldsValueConfiguration> repository)
        {
            _eventAggregator = eventAggregator;
            _serializer = serializer;
            Repository = repository;
        }

        public void UpdateProperties(IEnumerable<PropertyViewModel> properties)
        {
            try
            {
                // A null argument clears the cache to null.
                _properties = properties?.ToList();
                if (MetafieldItems.Count > 0)
                {
                    foreach (var itemViewModel in MetafieldItems)
                    {
                        itemViewModel.UpdateProperties(properties);
                    }
                }
            }
            catch { }
        }

        public void ClassChanged(ClassDto selectedClass)
        {
            // Flagged empty while the collection is rebuilt; the real state is set at the end.
            CollectionIsEmpty = true;
            MetafieldItems.Clear();
            if (selectedClass?.Metafields != null)
            {
                foreach (var metafieldDto in selectedClass?.Metafields)
                {
                    var metafield = new MetafieldEntryViewModel(_eventAggregator, ApiClassifier, _serializer, metafieldDto, _properties);
                    MetafieldItems.Add(metafield);
                }
            }

            if (selectedClass != null)
            {
                // A missing configuration is created with the GUID doubling as its name and
                // registered with the repository.
                _currentConfig = _repository.GetConfig(selectedClass.ConfigGUID);
                if (_currentConfig == null)
                {
                    _currentConfig = new MetafieldsValueConfiguration
                    {
                        GUID = selectedClass.ConfigGUID,
                        ConfigurationName = selectedClass.ConfigGUID,
                        IsDefaultConfiguration = false
                    };
                    _repository.AddItem(_currentConfig);
                }
                
                BindActiveConfig(_currentConfig);
            }
            else
            {
                // With no configuration, the WriteMetafields setter stops writing through, and
                // SaveCurrentConfig saves nothing because its first step throws inside the try.
                _currentConfig = null;
            }
            CollectionIsEmpty = MetafieldItems.Count == 0;
        }

        private void BindActiveConfig(MetafieldsValueConfiguration config)
        {
            _currentConfig = config;
            // The setter writes the same value back into config, which is harmless.
            WriteMetafields = config.WriteMetafields;

            foreach (var metafieldEntry in _metafieldItems)
            {
                // Entries with no saved item get a new empty one appended. Example: saved items A,
                // B and entries A, C. A reuses its item, C gets a new one, and B is left in place.
                var entryConfig = _currentConfig?.Items?.Find(x => x.MetafielGUID == metafieldEntry.GUID);
                if (entryConfig == null)
                {
                    entryConfig = new MetafieldEntryConfiguration { MetafielGUID = metafieldEntry.GUID};
                    _currentConfig?.Items?.Add(entryConfig);
                }
                // The second Find returns the item just added; only if Items is null does the
                // entry receive null.
                metafieldEntry.SetSelectionByConfig(_currentConfig?.Items?.Find(x => x.MetafielGUID == metafieldEntry.GUID));
            }
        }


        public void SaveCurrentConfig()
        {
            try
            {
                // The items are replaced rather than merged. In the example above, B is dropped on
                // save because no current entry holds it.
                _currentConfig.Items.Clear();
                foreach (var metafieldEntryViewModel in _metafieldItems)
                {
                    _currentConfig.Items.Add(metafieldEntryViewModel.EntryConfig);
                }
                _repository.SaveConfig(_currentConfig);
            }
            catch { }
        }

        /// <summary>
        /// Null or empty input, no entries, or an exception all give false.
        /// </summary>
        public bool AnySelectedPropertySame(List<string> properties)
        {
            try
            {
                if (!CollectionUtils.IsNullOrEmptyIList(properties))
                {
                    if (!CollectionUtils.IsNullOrEmptyIList(_metafieldItems))
                    {
                        var result = _metafieldItems.Any(x => properties.Any(p => x.SelectedProperty?.Name == p));
                        if (!result)
                        {
                            // The additional property is checked only when no main selection
                            // matches and at least one entry is Multitable. Once that holds, the
                            // check covers the additional selection of every entry.
                            if (_metafieldItems.Any(mf => mf.Metafield.MetafieldType == TableMetafieldType.Multitable))
                            {
                                result = _metafieldItems.Any(x => properties.Any(p => x.SelectedPropertyAdditional?.Name == p));
                            }
                        }

                        return result;
                    }
                }

            }
            catch { }

            return false;
        }

        /// <summary>
        /// Same rules as AnySelectedPropertySame, comparing Guid instead of Name.
        /// </summary>
        public bool AnySelectedPropertySameByGuid(List<string> guids)
        {
            try
            {
                if (!CollectionUtils.IsNullOrEmptyIList(guids))
                {
                    if (!CollectionUtils.IsNullOrEmptyIList(_metafieldItems))
                    {
                        var result = _metafieldItems.Any(x => guids.Any(p => x.SelectedProperty?.Guid == p));
                        if (!result)
                        {
                            if (_metafieldItems.Any(mf => mf.Metafield.MetafieldType == TableMetafieldType.Multitable))
                            {
                                result = _metafieldItems.Any(x => guids.Any(p => x.SelectedPropertyAdditional?.Guid == p));
                            }
                        }

                        return result;
                    }
                }

            }
            catch { }

            return false;
        }

        /// <summary>
        /// Forwards to every entry; an empty collection does nothing.
        /// </summary>
        public void RemoveErrorValidationForSelectedProperty()
        {
            if (MetafieldItems != null && MetafieldItems.Count > 0)
            {
                MetafieldItems.ForEachExt(x =>
                {
                    x.RemoveErrorValidationForSelectedProperty();
                });
            }
        }

        public void RemoveErrorValidationForSelectedPropertyAdditional()
        {
            if (MetafieldItems != null && MetafieldItems.Count > 0)
            {
                MetafieldItems.ForEachExt(x =>
                {
                    x.RemoveErrorValidationForSelectedPropertyAdditional();
                });
            }
        }
    }
}
