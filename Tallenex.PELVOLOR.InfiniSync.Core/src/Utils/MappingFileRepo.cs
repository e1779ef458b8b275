/*
 * Reads and writes one serialized object as the entire contents of a single file, using the given
 * serializer in both directions.
 */
using System.IO;
using Tallenex.PELVOLOR.InfiniSync.Core.Interfaces;
using Tallenex.PELVOLOR.DorroTra.SyncApi;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Utils
{
    public class MappingFileRepo<T> : IMappingRepository<T>
    {
        public MappingFileRepo(string file, string projectId, ISerializer serializer)
        {
            _serializer = serializer;
            _mainMappingFile = new FileInfo(file);
            _mappingDir = _mainMappingFile.Directory;
            _projectId = projectId;
            // Creates an empty file when it is missing, so Read finds a file even before the first
            // Save.
            if (!_mainMappingFile.Exists)
            {
                File.WriteAllText(_mainMappingFile.FullName, "");
            }
        }

        private DirectoryInfo _mappingDir;
        private FileInfo _mainMappingFile;
        private string _projectId;
        private readonly ISerializer _serializer;

        public T Read()
        {
            var contents = File.ReadAllText(_mainMappingFile.FullName);
            return _serializer.Deserialize<T>(contents);
        }

        public void Save(T map)
        {
            var serializeObject = _serializer.Serialize(map);
            // Overwrites the whole file with the new serialized text.
            File.WriteAllText(_mainMappingFile.FullName, serializeObject);
        }
    }
}
