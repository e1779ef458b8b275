/*
 * Connects a configuration view to a repository of sort-mark configuration files. The constructor
 * subscribes to the view's events and then fills the view from the repository. Each handler acts
 * on the view's selected configuration by calling one repository operation. After new, delete and
 * rename, the list is reloaded so the view matches the repository. New and rename share the same
 * flow: a name prompt through GetName, then name validation, then the repository call.
 */
using System;
using System.Windows.Forms;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common.ConfigurationFiles;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.MultiConfig
{
    public class SMMultiConfigPresenter
    {
        private readonly IConfigurationView<DeserializedObjectFromFile<SMConfig>> _view;
        private readonly IConfigurationFilesRepository<SMConfig> _repository;

        public SMMultiConfigPresenter(IConfigurationView<DeserializedObjectFromFile<SMConfig>> view, IConfigurationFilesRepository<SMConfig> repository)
        {
            _view = view;
            _repository = repository;

            // Handlers are attached before the first load, so any event the view raises while
            // LoadConfigurations fills it is already handled here.
            view.ConfigurationChanged += ConfigurationChanged;
            view.NewConfiguration += NewConfiguration;
            view.SaveConfiguration += SaveConfiguration;
            view.DeleteConfiguration += DeleteConfiguration;
            view.RenameConfiguration += RenameConfiguration;
            view.SetDefaultConfiguration += SetDefaultConfiguration;

            LoadConfigurations();
        }

        /// <summary>
        /// The repository is reloaded first, so the list shows its current state rather than a
        /// cached one. The list is then pushed before the selection, so the default configuration
        /// is chosen from the freshly loaded entries.
        /// </summary>
        public void LoadConfigurations()
        {
            _repository.ReLoad();
            _view.LoadConfigurations(_repository.Configurations);
            _view.SetConfiguration(_repository.GetDefaultConfig());
        }

        private void ConfigurationChanged(object sender, EventArgs e)
        {
            _view.LoadConfiguration(_view.SelectedConfiguration);
        }

        private void NewConfiguration(object sender, EventArgs e)
        {
            // With nothing selected there is no source for the copy, so no configuration is
            // created.
            if (_view.SelectedConfiguration == null)
                return;

            var defaultName = _view.SelectedConfiguration.Item.ConfigurationName;

            // When the selection is the placeholder entry, the prompt offers a generic new name
            // instead of the placeholder caption.
            if (defaultName == Localization.GetString("globalCaptionPleaseSelectConfiguration"))
                defaultName = Localization.GetString("globalCaptionNewName");
            var name = GetName(defaultName);
            // GetName returns an empty string when the dialog is cancelled, so both cancelling and
            // entering blank text leave everything unchanged.
            if (string.IsNullOrWhiteSpace(name))
                return;
            // A name equal to the placeholder caption is rejected along with invalid file names,
            // since it would look like the placeholder entry in the list.
            if (!InputOutputUtilities.ValidateFileName(name) || name == Localization.GetString("globalCaptionPleaseSelectConfiguration"))
            {
                MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNameContainsInvalidCharacters"), MessageBoxIcon.Warning);
                return;
            }

            var newFile = _repository.New(_view.SelectedConfiguration, name);
            // The list is reloaded before the new file is selected, so the view already holds it.
            // When New returns null, only the reload happens.
            LoadConfigurations();
            if(newFile != null)
            {
                _repository.SetDefaultConfig(newFile);
                _view.SetConfiguration(newFile);
                _repository.SetDefaultConfig(newFile);
            }
        }

        private void SaveConfiguration(object sender, EventArgs e)
        {
            if (_view.SelectedConfiguration == null)
                return;

            _repository.Save(_view.SelectedConfiguration);
        }

        private void DeleteConfiguration(object sender, EventArgs e)
        {
            if (_view.SelectedConfiguration == null)
                return;

            _repository.Delete(_view.SelectedConfiguration);
            LoadConfigurations();
        }

        /// <summary>
        /// Shows a modal prompt pre-filled with defaultName and returns the entered text on OK, or
        /// an empty string otherwise.
        /// </summary>
        private string GetName(string defaultName)
        {
            FormGetValue form = new FormGetValue(Localization.GetString("globalCaptionRename"), typeof(string), Localization.GetString("messageEnterConfigurationName"));
            form.SetDefaultValueString(defaultName);

            if (form.ShowDialog() == DialogResult.OK)
            {
                return form.ReturnValue;
            }
            else
            {
                return "";
            }
        }

        private void RenameConfiguration(object sender, EventArgs e)
        {
            if (_view.SelectedConfiguration == null)
                return;

            var defaultName = _view.SelectedConfiguration.Item.ConfigurationName;
            if (defaultName == Localization.GetString("globalCaptionPleaseSelectConfiguration"))
                defaultName = Localization.GetString("globalCaptionNewName");
            var name = GetName(defaultName);
            if (string.IsNullOrWhiteSpace(name))
                return;
            if (!InputOutputUtilities.ValidateFileName(name) || name == Localization.GetString("globalCaptionPleaseSelectConfiguration"))
            {
                MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNameContainsInvalidCharacters"), MessageBoxIcon.Warning);
                return;
            }
            // The renamed configuration is made the default before reloading, so GetDefaultConfig
            // in LoadConfigurations selects it again.
            _repository.Rename(_view.SelectedConfiguration, name);
            _repository.SetDefaultConfig(_view.SelectedConfiguration);
            LoadConfigurations();
        }

        private void SetDefaultConfiguration(object sender, EventArgs e)
        {
            try
            {
                // No null check is made here, and any exception from the repository is caught and
                // discarded.
                _repository.SetDefaultConfig(_view.SelectedConfiguration);
            }
            catch (Exception)
            {
            }
        }  
    }
}
