/*
 * Declares file-backed storage for named configurations of type T, each wrapped in a
 * DeserializedObjectFromFile: listing, reloading, saving, deleting, making one from another under
 * a new name, renaming, and reading or setting the default.
 */
using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions.Common.ConfigurationFiles
{
    /// <summary>
    /// Named configurations kept as files.
    /// </summary>
    public interface IConfigurationFilesRepository<T>
    {
        IEnumerable<DeserializedObjectFromFile<T>> Configurations { get; }

        void ReLoad();

        void Save(DeserializedObjectFromFile<T> item);

        void Delete(DeserializedObjectFromFile<T> item);

        DeserializedObjectFromFile<T> New(DeserializedObjectFromFile<T> itemFrom, string configurationName);

        DeserializedObjectFromFile<T> GetDefaultConfig();

        void SetDefaultConfig(DeserializedObjectFromFile<T> item);

        void Rename(DeserializedObjectFromFile<T> itemFrom, string newName);
    }
}
