/*
 * Stores one mapping object as serialized text in a single file and keeps earlier contents as
 * numbered backups in the same directory. The constructor makes sure the file exists. Read
 * deserializes the file. Save renames the current file to the next version number, writes the new
 * text under the original name, then prunes old backups. Backups are found by scanning the
 * directory for files with the same extension whose name starts with the base name and ends in a
 * numeric dot segment.
 */
using Tallenex.PELVOLOR.DorroTra.SyncApi;
using Tallenex.PELVOLOR.InfiniSync.Core.Interfaces;
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Utils
{
    public class MappingRollingVersionFileRepo<T> : IMappingRepository<T>
    {

        private DirectoryInfo _dir;
        private FileInfo _file;
        private ISerializer _serializer;
        private int _versionKeepCount;

        public MappingRollingVersionFileRepo(string mapFile, ISerializer serializer, int VersionKeepCount)
        {
            _serializer = serializer;
            _versionKeepCount = VersionKeepCount;
            _file = new FileInfo(mapFile);
            _dir = _file.Directory;
            if (!_file.Exists)
            {
                // Gives the first Save a file to rename; Read throws on this empty file until a
                // Save has run.
                File.WriteAllText(_file.FullName, "");
            }

        }

        /// <summary>
        /// Returns one above the highest backup number, or 1 when none exist; with backups numbered
        /// 1 and 4 it returns 5.
        /// </summary>
        private int findNextFileVersion()
        {

            int version = 1;
            var fileswVersion = Directory.EnumerateFiles(_dir.FullName)
                .Except(new string[] { _file.FullName })
                .Where(x => x.EndsWith(_file.Extension))
                .Select(x => new FileInfo(x))
                .Select(x => new { file = x, Name = x.Name, parts = x.NameWithoutExt().Split('.') })
                .Where(x => x.Name.StartsWith(_file.NameWithoutExt()) &&
                             x.parts.Length > 1 &&
                             int.TryParse(x.parts.Last(), NumberStyles.Integer, CultureInfo.CurrentCulture, out version))
                .Select(x => int.Parse(x.parts.Last()));
            if (fileswVersion.Any())
            {
                return fileswVersion.Max() + 1;
            }
            else
            {
                return 1;
            }

        }

        /// <summary>
        /// Sorts matching backups by number, newest first, and deletes every one after the first
        /// KeepCount; keeping 2 of versions 1 to 5 deletes 1, 2 and 3.
        /// </summary>
        private void DeleteOldVersions(int KeepCount)
        {
            int version = 1;
            Directory.EnumerateFiles(_dir.FullName)
                .Except(new string[] { _file.FullName })
                .Where(x => x.EndsWith(_file.Extension))
                .Select(x => new FileInfo(x))
                .Select(x => new { file = x, Name = x.Name, parts = x.NameWithoutExt().Split('.') })
                .Where(x => x.Name.StartsWith(_file.NameWithoutExt()) && 
                             x.parts.Length > 1 && 
                             string.Join(".", x.parts.Take(x.parts.Length - 1)) == _file.NameWithoutExt() &&
                             int.TryParse(x.parts.Last(), NumberStyles.Integer, CultureInfo.CurrentCulture, out version))
                .OrderByDescending(x => int.Parse(x.parts.Last())).Skip(KeepCount)
                .ToList()
                .ForEach(x => File.Delete(x.file.FullName));
        }

        public T Read()
        {
            string json = File.ReadAllText(_file.FullName);
            if (string.IsNullOrEmpty(json))
            {
                // An empty file means nothing has been saved yet.
                throw new DataException("File is empty");
            }
            return _serializer.Deserialize<T>(json);
        }

        public void Save(T map)
        {
            // Serializing before the move means a serializer exception leaves the current file
            // untouched.
            string json = _serializer.Serialize(map);
            // The d3 format pads the number to three digits, so version 7 becomes ".007".
            File.Move(_file.FullName, Path.Combine(_file.DirectoryName, $"{_file.NameWithoutExt()}.{findNextFileVersion():d3}{_file.Extension}"));
            File.WriteAllText(_file.FullName, json);
            DeleteOldVersions(_versionKeepCount);
        }
    }
}
