using System;
using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions.Common.ConfigurationFiles
{
    /// <summary>
    /// A screen that lists named configurations and asks for them to be made, saved, deleted,
    /// renamed or made the default.
    /// </summary>
    public interface IConfigurationView<T>
    {
        event EventHandler ConfigurationChanged;
        event EventHandler NewConfiguration;
        event EventHandler SaveConfiguration;
        event EventHandler DeleteConfiguration;
        event EventHandler RenameConfiguration;
        event EventHandler SetDefaultConfiguration;

        T SelectedConfiguration { get; }

        void LoadConfigurations(IEnumerable<T> configurations);

        void SetConfiguration(T configuration);

        void LoadConfiguration(T configuration);
    }
}
