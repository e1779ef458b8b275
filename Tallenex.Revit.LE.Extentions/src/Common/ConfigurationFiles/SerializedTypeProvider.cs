/*
 * Loads configuration objects of any type by deserializing every .xml file found in a folder
 * through ApplicationData.DeserializeXmlFromPath. Errors are swallowed at every level. A missing
 * folder, an unreadable directory, or a file that fails to deserialize or yields null just leaves
 * that file out, so callers get an empty or partial result and never an exception. The instance
 * methods use the folder given to the constructor, and the static methods take their folder from
 * the argument.
 */
using Tallenex.Revit.LE.Extentions.Utilities;
using System;
using System.Collections.Generic;
using System.IO;

namespace Tallenex.Revit.LE.Extentions.Common.ConfigurationFiles
{
    public class SerializedTypeProvider
    {
        string _path;
        string _fileFilter = "*.xml";
        public SerializedTypeProvider(string path)
        {
            _path = path;
        }
        
        /// <summary>
        /// Get all objects from current path by filter
        /// </summary>
        /// <typeparam name="T">Object Type</typeparam>
        /// <returns>Types list by path</returns>
        public List<T> GetObjectsFromPath<T>()
        {
            List<T> objectsList = new List<T>();

            try {
                if (Directory.Exists(_path)) {
                    string[] fileNames = GetFilesFiltered(_path, _fileFilter);

                    if (fileNames != null) {
                        foreach (string fileName in fileNames) {
                            try {
                                    T t = (T)ApplicationData.DeserializeXmlFromPath(typeof(T), fileName);
                                    if (t != null) {
                                        objectsList.Add(t);
                                    }
                            }
                            catch { }
                        }
                    }
                }
            }
            catch { }
            return objectsList;
        }

        //Get all objects inf from current path by filter
        public List<DeserializedObjectFromFile<T>> GetObjectsAndFileInfoFromPath<T>()
        {
            List<DeserializedObjectFromFile<T>> objectsList = new List<DeserializedObjectFromFile<T>>();
            try
            {
                if (Directory.Exists(_path))
                {
                    string[] fileNames = GetFilesFiltered(_path, _fileFilter);
                    if (fileNames != null)
                    {
                        foreach (string fileName in fileNames)
                        {
                            try
                            {
                                    T t = (T)ApplicationData.DeserializeXmlFromPath(typeof(T), fileName);
                                    if (t != null)
                                    {
                                        objectsList.Add(new DeserializedObjectFromFile<T>(t, fileName));
                                    }
                            }
                            catch { }
                        }
                    }
                }
            }
            catch { }
            return objectsList;
        }

        /// <summary>
        /// Only the directory part of fullPath is read. Every .xml file in that directory is
        /// deserialized, and each success overwrites dofFile, so the last successful file in
        /// GetFiles order is returned. The result is null when no file in the directory
        /// deserializes.
        /// </summary>
        public static DeserializedObjectFromFile<T> GetObjectAndFileInfoFromFullPath<T>(string fullPath)
        {
            DeserializedObjectFromFile<T> dofFile = null; 
            try
            {
                string path = Path.GetDirectoryName(fullPath);
                if (Directory.Exists(path))
                {
                    string[] fileNames = GetFilesFiltered(path, "*.xml");
                    if (fileNames != null)
                    {
                        foreach (string fileName in fileNames)
                        {
                            try
                            {
                                    T t = (T)ApplicationData.DeserializeXmlFromPath(typeof(T), fileName);
                                    if (t != null)
                                    {
                                        dofFile = new DeserializedObjectFromFile<T>(t, fileName);
                                    }
                            }
                            catch { }
                        }
                    }
                }
            }
            catch { }
            return dofFile;
        }

        /// <summary>
        /// Returns null instead of throwing when the path is invalid or cannot be read, which is
        /// why every caller checks for null before looping.
        /// </summary>
        public static string[] GetFilesFiltered(string path, string filter)
        {
            string[] fileNames = null;
            try
            {
                fileNames = Directory.GetFiles(path, filter);
            }
            catch { }
            return fileNames;
        }
    }
}
