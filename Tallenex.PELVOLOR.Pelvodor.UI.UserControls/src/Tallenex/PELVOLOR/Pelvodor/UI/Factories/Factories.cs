/*
 * Each factory builds a new ConfigurationsRepository over its own fixed JSON file name, one for
 * AutofillAndCopyConfiguration items and one for MetafieldsValueConfiguration items, and both
 * identify an item by its GUID.
 */
using Tallenex.PELVOLOR.CommonInterfaces.BaseClasses;
using Tallenex.PELVOLOR.Pelvodor.Models.DTO;
using Tallenex.PELVOLOR.Pelvodor.Models.DTO.MetafieldsPersistanceClasses;
using Prism.Events;

namespace Tallenex.PELVOLOR.Pelvodor.UI.Factories
{
    /// <summary>The repository of the saved autofill configurations.</summary>
    public class AutofillAndCopyRepositoryFactory
    {
        public ConfigurationsRepository<AutofillAndCopyConfiguration> Construct(IEventAggregator eventAggregator)
        {
            // The lambda is the key selector the repository uses to tell saved configurations
            // apart.
            return new ConfigurationsRepository<AutofillAndCopyConfiguration>("AutofillAndCopyConfigurations.json", x => x.GUID);
        }
    }

    /// <summary>The repository of the metafield configurations of the classes.</summary>
    public class ConfigurationsRepositoryFactory
    {
        public ConfigurationsRepository<MetafieldsValueConfiguration> Construct(IEventAggregator eventAggregator)
        {
            // The file name differs from the autofill one, so the two repositories keep separate
            // stores.
            return new ConfigurationsRepository<MetafieldsValueConfiguration>("MetafieldsValueConfigurations.json", x => x.GUID);
        }
    }
}
