/*
 * Loads default setups for one Revit category from a library folder. One of the SetCategoryData
 * overloads must run first, because every loader turns CategoryId into a BuiltInCategory name and
 * builds file names from it. If neither has run, CategoryId stays at its default of zero.
 * SetDefaultSelectedParameters and SetDefaultFilterSelected copy a category file into an
 * application-data file named by the element-info controller, pause, and then read that copy back.
 * AddDefaultConfigurations scans the folder for grouping files that match the category and adds
 * one table row for each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using ElementFilter = Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.ElementFilter;
using Group = Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.Group;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using System.IO;
using System.Threading;
using System.Data;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers
{
    public class DefaultConfigurationControler
    {
        private string _folder;
        private ElementInfoControlerModify2 _elementInfoControler;
        /// <summary>
        /// Integer value of a Revit category id, read by every loader through GetCategoryIdString.
        /// </summary>
        private int CategoryId;

        public DefaultConfigurationControler(ElementInfoControlerModify2 elementInfoControler, string folder)
        {
            _elementInfoControler = elementInfoControler;
            _folder = folder;
        }

        public void SetCategoryData(int categoryId)
        {
            CategoryId = categoryId;
        }

        /// <summary>
        /// CategoryId changes only when the set holds exactly one id. Empty or multi-element sets
        /// keep the earlier value, and exceptions are only logged.
        /// </summary>
        public void SetCategoryData(HashSet<ElementId> categories)
        {
            try
            {
                if (categories.Count == 1)
                {
                    CategoryId = categories.FirstOrDefault().IntegerValue;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetCategoryData(HashSet<ElementId> categories)  ", ex);
            }
        }

        /// <summary>
        /// Only elementFilter.Fields is changed, by appending. Fields already in it are kept.
        /// </summary>
        public void SetDefaultSelectedParameters(Group groupingSelectedParameters, ref ElementFilter elementFilter)
        {
            string categoryFolder = Path.Combine(_elementInfoControler.LibraryLocation, _folder);

            string categoryId = GetCategoryIdString();
            // A null or empty name means the conversion failed, so nothing is copied or read.
            if (string.IsNullOrEmpty(categoryId))
            {
                return;
            }

            // For example, BuiltInCategory.OST_Walls gives "OST_Walls.xml".
            string fileName = categoryId + ".xml";
            var sourcePath = Path.Combine(categoryFolder, fileName);
            var destPath = ApplicationData.GetFilePath(_elementInfoControler.selectedParametersFileName);

            InputOutputUtilities.CopyFile(sourcePath, destPath);

            // The file is read back only after a fixed 400 ms pause that follows the copy.
            Thread.Sleep(400);

            // This reads from the same file name used as the copy destination, so it loads the
            // data just copied.
            var selectedParameters = (List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), _elementInfoControler.selectedParametersFileName);

            if (selectedParameters != null)
            {
                foreach (var item in selectedParameters)
                {
                    // Each saved parameter becomes a new field tagged with only the given group's
                    // name.
                    var field = new Field();
                    field.Name = item.Name;
                    field.mlCode = item.mlCode;
                    field.GroupCollection = new List<string>();
                    field.GroupCollection.Add(groupingSelectedParameters.Name);
                    elementFilter.Fields.Add(field);
                }
            }
        }

        private string GetCategoryIdString()
        {
            string category = null;
            try
            {
                category = ((BuiltInCategory)CategoryId).ToString();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetCategoryIdString()  ", ex);
            }
            return category;
        }

        public void SetDefaultFilterSelected(ElementFilter filter, ref ElementFilterSelected filterSelected)
        {
            string categoryFolder = Path.Combine(_elementInfoControler.LibraryLocation, _folder);

            string categoryId = GetCategoryIdString();
            if (string.IsNullOrEmpty(categoryId))
            {
                return;
            }

            // The "grouping_" prefix keeps grouping files apart from the plain parameter files in
            // the same folder.
            string fileName = "grouping_" + categoryId + ".xml";
            var sourcePath = Path.Combine(categoryFolder, fileName);
            var destPath = ApplicationData.GetFilePath(_elementInfoControler.groupingFileName);

            InputOutputUtilities.CopyFile(sourcePath, destPath);

            Thread.Sleep(400);

            // The ref parameter is replaced with whatever the filter deserializes. Its earlier
            // value is dropped.
            filterSelected = filter.DeserializeSelected();
        }

        public void AddDefaultConfigurations(ref DataTable dt)
        {
            try
            {
                // Takes the second underscore-separated piece, so "OST_Walls" becomes "Walls". A
                // name without an underscore throws here, and the catch below logs it.
                string categoryName = GetCategoryIdString().Split('_')[1];

                var categoryFolder = Path.Combine(_elementInfoControler.LibraryLocation, _folder);
                var files = Directory.GetFiles(categoryFolder);

                // Splits each file name on '_' and keeps it when the first piece is "grouping" and
                // the category piece equals categoryName. The category piece is the second piece
                // when there are exactly two and the third when there are more. So
                // "grouping_OST_Walls" and "grouping_Walls" both match "Walls".
                var filesAndCategory = files.Select(item => new { item, fn = Path.GetFileNameWithoutExtension(item) })
                                           .Select(a => new { a, sa = a.fn.Split('_') })
                                           .Select(a => new { a, grouping = (a.sa.Length > 0) ? a.sa[0] : "" })
                                           .Select(a => new { a, cat = a.a.sa.Length == 2 ? a.a.sa[1] : (a.a.sa.Length > 2) ? a.a.sa[2] : "" })
                                           .Where(a => a.a.grouping == "grouping" && a.cat == categoryName)
                                           .Select(a => new { a.a.a.a.fn, a.cat, FullName = a.a.a.a.item });


                foreach (var item in filesAndCategory)
                {
                    var filter = ElementFilterSelected.DeserializeXml(item.FullName);
                    if (filter != null && !string.IsNullOrEmpty(filter.ConfigurationName))
                    {
                        // Substring(9) removes the nine-character "grouping_" prefix, so
                        // "grouping_OST_Walls" looks for a file whose base name is "OST_Walls".
                        var configurations = files.Select(item1 => new { item1, fn = Path.GetFileNameWithoutExtension(item1) })
                                                 .Where(a => a.fn == item.fn.Substring(9))
                                                 .Select(a => new { a.fn, FullName = a.item1 });

                        // A row is added only when exactly one file has that base name. Missing or
                        // duplicate base names, such as the same name with different extensions,
                        // are skipped.
                        if (configurations.Count() == 1)
                        {
                            string configurationFileName = "";
                            foreach (var a in configurations)
                            {
                                configurationFileName = a.FullName.ToString();
                            }
                            // The row holds the configuration file's full path, the configuration
                            // name, null and true, so dt needs four matching columns.
                            dt.Rows.Add(configurationFileName, filter.ConfigurationName, null, true);
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" AddDefaultConfigurations(ref DataTable dt)  ", ex);
            }
        }
    }
}
