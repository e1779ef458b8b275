/*
 * Keeps one project's parameter mapping in memory and saves it through a file repository after
 * every change. InitNewFile has to run first: until it succeeds, _map and _repo stay null and the
 * other methods have nothing to work on. It takes the user through open or create dialogs until a
 * map for the current platform is loaded or created. UpdateCategory then merges each class edit
 * into that map and saves the whole map at once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using Localization = Tallenex.Mui.Localization;
using Tallenex.PELVOLOR.DorroTra.SyncApi;
using Tallenex.PELVOLOR.InfiniSync.Core.Interfaces;
using Tallenex.PELVOLOR.InfiniSync.Core.Models;
using Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Mappings;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Utils
{
    public class FileMappingBehaviour : IMappingBehaviour
    {
        public FileMappingBehaviour(AppPlatform platform, string ProjectName)
        {
            _platform = platform;
            _projectName = ProjectName;
        }

        /// <summary>
        /// Set in InitNewFile to the file that was chosen or created; every UpdateCategory writes
        /// through it.
        /// </summary>
        private IMappingRepository<ProjectMappingDto> _repo;
        private AppPlatform _platform;
        private string _projectName;
        /// <summary>
        /// The current mapping; GetMap returns this same instance, so callers see later updates.
        /// </summary>
        private ProjectMappingDto _map;

        #region IMappingBehaviour

        public ProjectMappingDto GetMap()
        {
            return _map;
        }

        public void UpdateCategory(IEnumerable<MappingModel> map, ClassifierTableModel classSystem, ClassModel model)
        {
            // Changes the same map through UpdateClassMapping and saves the full map on every
            // edit.
            _map = _map.UpdateClassMapping(map, classSystem, model);
            _repo.Save(_map);
        }

        /// <summary>
        /// Returns an empty array when the table id or the class is not found, so callers can
        /// enumerate the result without null checks; the class entry is found by comparing its
        /// ClassName with classCode.
        /// </summary>
        public IEnumerable<ParameterMappingDto> GetCateoryMap(string ClassSystemId, string classCode)
        {
            var cateoryMap =
                _map.SystemTableMapping.FirstOrDefault(x => x.SystemTableId == ClassSystemId);
            if (cateoryMap == null)
            {
                return new ParameterMappingDto[0];
            }

            var classMap = cateoryMap.ClassMappings.FirstOrDefault(x => x.ClassName == classCode);
            if (classMap != null)
            {
                return classMap.ParameterMapping;
            }

            return new ParameterMappingDto[0];
        }

        public void InitNewFile()
        {
            bool keepLooping = false;
            // Repeats until a branch sets keepLooping to true; branches that only show a message
            // let the loop open the file dialog again.
            while (!keepLooping)
            {
                try
                {
                    var file = Extentions.OpenMappingFile();
                    _repo = new MappingRollingVersionFileRepo<ProjectMappingDto>(file,
                        new NewtonsoftJsonSerializer(), 10);
                    var map = _repo.Read();
                    // A file saved for another platform is rejected through InvalidDataException,
                    // which is handled below.
                    if (map.Platform != _platform.ToString())
                    {
                        throw new InvalidDataException(string
                            .Format(Localization.GetString("messageMappingFileIsFor", "This mapping file is for {0}"),
                                map.Platform));
                    }

                    _map = map;
                    keepLooping = true;
                }
                catch (OperationCanceledException opc)
                {
                    var res = MessageBox.Show(
                        Localization.GetString("messageCreateEmptyMapFileQuestion", "Create empty mapping file?"),
                        Localization.GetString("labelQuestion", "Question"),
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question);
                    if (res == MessageBoxResult.Yes)
                    {
                        var newFile = Extentions.CreateMappingFile(_platform, _projectName);
                        _repo = new MappingRollingVersionFileRepo<ProjectMappingDto>(newFile,
                            new NewtonsoftJsonSerializer(), 10);
                        // The new map is held in memory only; it reaches the new file on the first
                        // UpdateCategory.
                        _map = new ProjectMappingDto()
                        {
                            Platform = _platform.ToString(),
                            SystemTableMapping = new List<SystemTableMappingDto>(50)
                        };
                        keepLooping = true;
                    }
                    else if (res == MessageBoxResult.No)
                    {
                        // Declining ends the loop only if an earlier call already loaded a map;
                        // otherwise the open dialog comes back.
                        if (_map == null)
                        {
                            keepLooping = false;
                        }
                        else
                        {
                            keepLooping = true;
                        }
                    }
                }
                catch (InvalidDataException invalid)
                {
                    // Shows the platform mismatch and loops back to the open dialog whichever
                    // button is pressed.
                    MessageBox.Show(
                        string.Format(Localization
                                .GetString("messageMappingSelectionFailedForPlatform",
                                    "{0}. Pick one for {1}"),
                            invalid.Message,
                            _platform),
                        Localization.GetString("labelInfo", "Info"),
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Information);
                }
                catch (DataException dataException)
                {
                    // Starts an empty map for this platform and leaves the repo on the opened
                    // file, so the next save writes there.
                    _map = new ProjectMappingDto()
                    {
                        Platform = _platform.ToString(),
                        SystemTableMapping = new List<SystemTableMappingDto>(50)
                    };
                    keepLooping = true;
                }
                catch (SerializationException serEx)
                {
                    // Content that cannot be read gives a warning, and the loop asks for another
                    // file.
                    MessageBox.Show(
                        Localization.GetString("messageUnsupportedFileContentTryAnother",
                            "Unsupported file content. Try different file"),
                        Localization.GetString("labelWarning", "Warning"), MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                }
            }
        }

        #endregion IMappingBehaviour
    }
}
