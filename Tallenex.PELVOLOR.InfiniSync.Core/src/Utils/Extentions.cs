/*
 * Helpers shared by the sync UI: building a class tree from a flat classifier list, bridging WPF
 * windows and GDI icons, prompting for mapping file paths, and merging one class's parameter
 * mapping into a project mapping. NestFlatClasses calls itself once per depth level.
 * UpdateClassMapping edits the given project mapping in place and returns that same instance. The
 * file dialog helpers report a dialog that ends without a chosen file by throwing
 * OperationCanceledException instead of returning null, so callers catch that exception to branch.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI.DTO;
using Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports;
using Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Mappings;
using Tallenex.PELVOLOR.InfiniSync.Core.Models;
using Microsoft.Win32;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Utils
{
    public static class Extentions
    {
        /// <summary>
        /// Frees the GDI bitmap handle made by Bitmap.GetHbitmap in ToImageSource; SetLastError
        /// lets Win32Exception pick up the failure code.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject", SetLastError = true)]
        static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Builds a tree in one of two modes chosen by the first item. If it has an Id, children
        /// are the items whose ParentId equals the parent's Id, starting from parentId "0". If not,
        /// children of a code are the longer codes that start with it, one character per level.
        /// length is the depth passed to each ClassModel, starting at 1.
        /// </summary>
        public static ObservableCollection<ClassModel> NestFlatClasses(string tableId, FlatClassDto[] classes,
            int length = 1, string parentId = "0")
        {
            // An empty array ends the recursion and gives an empty level.
            if (!classes.Any()) return new ObservableCollection<ClassModel>();
            if (classes.First().Id != null)
            {
                // Items at this level are the ones pointing at parentId; each child call gets the
                // list minus this level, so the search shrinks as depth grows.
                var root = classes.Where(x => x.ParentId == parentId).ToArray();
                return new ObservableCollection<ClassModel>(
                    root.Select(x => new ClassModel(length, tableId,
                            NestFlatClasses(tableId, classes.Except(root)
                                    .ToArray(),
                                length + 1, x.Id))
                        {
                            Dto = x, ElementGuids = new ObservableCollection<string>(x.ElementIds)
                        })
                        .ToArray()
                );
            }

            // Code mode, e.g. codes "1", "11", "12", "111": at length 1 only "1" is taken; its
            // call gets every item starting with "1" and at length 2 picks "11" and "12"; the call
            // for "11" then picks "111" at length 3.
            return new ObservableCollection<ClassModel>(
                classes.Where(x => x.Code.Length == length)
                    .Select(x => new ClassModel(length, tableId,
                        NestFlatClasses(tableId,
                            classes.Where(y =>
                                    y.Code.StartsWith(x.Code))
                                .ToArray(),
                            length + 1)) { Dto = x, ElementGuids = new ObservableCollection<string>(x.ElementIds) })
            );
        }

        public static void SetWindowOwner(this Window window, IntPtr handle)
        {
            // Setting Owner on the helper makes the native handle the owner of the WPF window; the
            // helper itself is not kept.
            new WindowInteropHelper(window) { Owner = handle };
        }

        public static ImageSource ToImageSource(this Icon icon)
        {
            var bitmap = icon.ToBitmap();
            IntPtr hBitmap = bitmap.GetHbitmap();

            ImageSource wpfBitmap = Imaging.CreateBitmapSourceFromHBitmap(
                hBitmap,
                IntPtr.Zero,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());

            // The handle is released as soon as the WPF image is built; a failed delete raises the
            // last Win32 error.
            if (!DeleteObject(hBitmap))
            {
                throw new Win32Exception();
            }

            return wpfBitmap;
        }

        /// <summary>
        /// Returns only the folder path under the user's local application data; the folder is not
        /// created here.
        /// </summary>
        public static string GetAppConfing()
        {
            var settingsDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "PELVODOR");
            return settingsDir;
        }

        public static string OpenMappingFile()
        {
            string res = null;
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.AddExtension = true;
            dialog.DefaultExt = ".json";
            dialog.Filter = "Mapping file (*.json)|*.json|All files (*.*)|*.*";
            dialog.FilterIndex = 0;
            // res is set only when the user confirms a file, so a closed or cancelled dialog
            // leaves it null and ends in OperationCanceledException.
            dialog.FileOk += (sender, args) => { res = dialog.FileName; };
            dialog.ShowDialog();
            if (res != null)
            {
                return res;
            }

            throw new OperationCanceledException("No file selected");
        }

        public static string CreateMappingFile(AppPlatform platform, string project)
        {
            string res = null;
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.AddExtension = true;
            // The suggested name joins the platform and the project, lowercased with spaces turned
            // into underscores, e.g. project "North Wing" gives "<platform>-north_wing", and
            // DefaultExt adds .json.
            dialog.FileName = platform.ToString() + "-" + project.ToLowerInvariant().Replace(" ", "_");
            dialog.DefaultExt = ".json";
            dialog.Filter = "Mapping file (*.json)|*.json|All files (*.*)|*.*";
            dialog.FilterIndex = 0;
            dialog.FileOk += (sender, args) => { res = dialog.FileName; };
            dialog.ShowDialog();
            if (res != null)
            {
                return res;
            }

            throw new OperationCanceledException("No file selected");
        }

        public static string NameWithoutExt(this FileInfo file)
        {
            // Cuts off the last Extension.Length characters, e.g. "map.v2.json" gives "map.v2"; a
            // name without an extension comes back whole.
            return file.Name.Remove(file.Name.Length - file.Extension.Length, file.Extension.Length);
        }

        /// <summary>
        /// Replaces the mapping for one class inside one table entry, found by table id and class
        /// code, and creates the table entry when it is missing; only rows with a SelectedParameter
        /// are stored.
        /// </summary>
        public static ProjectMappingDto UpdateClassMapping(this ProjectMappingDto projectMap,
            IEnumerable<MappingModel> mappings, ClassifierTableModel classSystem, ClassModel model)
        {
            var cateoryMap = projectMap.SystemTableMapping
                .FirstOrDefault(x => x.SystemTableId == classSystem.TableId.ToString());
            // The table entry is taken out here and added back at the end, so an updated table
            // always moves to the end of the list.
            projectMap.SystemTableMapping.Remove(cateoryMap);
            cateoryMap ??= new SystemTableMappingDto()
            {
                ClassMappings = new List<ClassMappingDto>(),
                SystemTableId = classSystem.TableId.ToString(),
                SystemId = classSystem.SystemId.ToString(),
                SystemName = classSystem.SystemName,
                SystemTableName = classSystem.TableName,
            };
            // An earlier mapping for the same class code is dropped so the class keeps a single
            // entry.
            var classMap = cateoryMap.ClassMappings.FirstOrDefault(x => x.ClassCode == model.Dto.Code);
            if (classMap != null)
            {
                cateoryMap.ClassMappings.Remove(classMap);
            }

            var mapDto = new ClassMappingDto
            {
                ParameterMapping = mappings
                    .Where(x => x.SelectedParameter != null)
                    .Select(x => x.ToDto())
                    .ToArray(),
                ClassCode = model.Dto.Code,
                ClassName = model.Dto.Name
            };
            cateoryMap.ClassMappings.Add(mapDto);

            projectMap.SystemTableMapping.Add(cateoryMap);
            return projectMap;
        }

        public static ImportClassificationTableDto GetClassTableDTO(this ClassifierDto system, TableDto table,
            ClassDto[] classes)
        {
            return new ImportClassificationTableDto()
            {
                SystemName = system.Title,
                SystemId = system.Id,
                TableName = table.Title,
                TableId = table.Id,
                Classes = classes
            };
        }
    }
}
