/*
 * Loads default configurations for one Revit built-in category from a library folder, which is the
 * library location joined with the folder given at construction. SetCategoryData must run first,
 * since every other method builds file names from the stored id through its BuiltInCategory enum
 * name. Parameter defaults come from "<name>.xml" and grouping defaults from
 * "grouping_<name>.xml". Each is copied to an application-data file and then read back.
 * AddDefaultConfigurations lists the grouping files that have a matching parameter file.
 */
using Tallenex.Revit.LorroZo.Common.Controls.DataSerializations;
using Tallenex.Revit.LorroZo.Utilities;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers
{
    public class DefaultConfigurationControler
    {
        private string _folder { get; set; }
        private ElementInfoControlerModify2 _elementInfoControler { get; set; }
        /// <summary>
        /// Category id as a plain integer; it stays 0 until a SetCategoryData overload sets it.
        /// </summary>
        private int CategoryId;

        public DefaultConfigurationControler(ElementInfoControlerModify2 elementInfoControler,string folder)
        {
            _elementInfoControler = elementInfoControler;
            _folder = folder; 
        }

        public void SetCategoryData(int categoryId)
        {
            CategoryId = categoryId;  
        }

        public void SetCategoryData(HashSet<ElementId> categories)
        {
            try
            {
                // Only a single-category set changes the id; an empty set or several categories
                // leave the previous value in place.
                if (categories.Count == 1)
                {
                    CategoryId = categories.FirstOrDefault().IntegerValue;
                }
            }
            catch (Exception ex)
            { DebugUtilities.WriteLine(" SetCategoryData(HashSet<ElementId> categories)  ", ex); }
        }

        public void SetDefaultSelectedParameters(Group groupingSelectedParameters,ref ElementFilter elementFilter)
        {
            string libraryPath = Path.Combine(_elementInfoControler.LibraryLocation, _folder);
            string categoryIdString = GetCategoryIdString();

            //"OST_Rooms"
            if (string.IsNullOrEmpty(categoryIdString))
            { return; }

            string SelectedParametersPathOriginal = Path.Combine(libraryPath, categoryIdString + ".xml"); 
            string SelectedParametersPathTemp = ApplicationData.GetFilePath(_elementInfoControler.selectedParametersFileName);

            // The library file is copied to the application-data path for the selected-parameters
            // file name, and the same file name is then passed to DeserializeXml.
            InputOutputUtilities.CopyFile(SelectedParametersPathOriginal, SelectedParametersPathTemp);

            //Задержка
            System.Threading.Thread.Sleep(400);
            var parameterCollections = (List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), _elementInfoControler.selectedParametersFileName);

            // A null result leaves elementFilter unchanged; otherwise fields are appended to the
            // existing list, which is not cleared first.
            if (parameterCollections != null)
            {
                foreach (var item in parameterCollections)
                {
                    // Each saved parameter becomes a Field with its name and mlCode, tagged only
                    // with the given group's name.
                    Field field = new Field();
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
            // Casting an int to the enum does not throw; an id with no named member gives its
            // digits as text.
            try { return ((BuiltInCategory)CategoryId).ToString(); }
            catch (Exception ex)
            { DebugUtilities.WriteLine(" GetCategoryIdString()  ", ex); }
            return null;
        }

        public void SetDefaultFilterSelected(ElementFilter filter, ref ElementFilterSelected filterSelected)
        {
            string libraryPath = Path.Combine(_elementInfoControler.LibraryLocation, _folder);
            string categoryIdString = GetCategoryIdString();

            //"OST_Rooms"
            if (string.IsNullOrEmpty(categoryIdString) )
            { return; }

            string filterName = "grouping_" + categoryIdString + ".xml";                      
            string GroupingSelectedPathOriginal = Path.Combine(libraryPath, filterName);           
            string GroupingSelectedPathTemp = ApplicationData.GetFilePath(_elementInfoControler.groupingFileName);

            InputOutputUtilities.CopyFile(GroupingSelectedPathOriginal, GroupingSelectedPathTemp);
            //Задержка
            System.Threading.Thread.Sleep(400);
            // The deserialized selection replaces whatever filterSelected held, through the ref.
            filterSelected = filter.DeserializeSelected();
        }

        public void AddDefaultConfigurations(ref DataTable dt)
        {
            try
            {
                // Takes the second underscore part of the enum name, so OST_Rooms gives Rooms; a
                // null name or one without an underscore throws here, and the catch then adds no
                // rows.
                var categoryName = GetCategoryIdString().Split('_')[1];
                string libraryPath = Path.Combine(_elementInfoControler.LibraryLocation, _folder);
                string[] srcFiles = Directory.GetFiles(libraryPath);

                // Keeps files whose first name segment is "grouping" and whose category segment
                // matches: grouping_Rooms splits into two parts and uses the second,
                // grouping_OST_Rooms into three and uses the third, both giving Rooms.
                var q5 = from item in srcFiles
                         let fn = Path.GetFileNameWithoutExtension(item)
                         let sa = fn.Split('_')
                         let grouping = sa.Length > 0 ? sa[0] : ""
                         let cat = sa.Length == 2 ? sa[1] : sa.Length > 2 ? sa[2] : ""
                         where grouping == "grouping" && cat == categoryName
                         select new
                         {
                             fn,
                             cat,
                             FullName = item,
                         };

                foreach (var item in q5)
                {
                    ElementFilterSelected elementFilterSelected = ElementFilterSelected.DeserializeXml(item.FullName);

                    // Files that fail to deserialize or have no ConfigurationName are skipped.
                    if (elementFilterSelected != null && !string.IsNullOrEmpty(elementFilterSelected.ConfigurationName))
                    {
                        // Substring(9) drops the nine-character "grouping_" prefix, so
                        // grouping_OST_Rooms looks for a file named OST_Rooms, the parameters file
                        // of the same category.
                        var qr = from item1 in srcFiles
                                 let fn = Path.GetFileNameWithoutExtension(item1)
                                 where fn == item.fn.Substring(9)
                                 select new
                                 {
                                     Name = fn,
                                     FullName = item1,
                                 };
                        
                        //Если одна категория
                        if (qr.Count() == 1)
                        {
                            string itemx = "";
                            foreach (var elem in qr)
                            {
                                itemx = elem.FullName.ToString();
                            }
                            // Adds the parameters file path, the configuration name, null and
                            // true, in the table's column order.
                            dt.Rows.Add(itemx,elementFilterSelected.ConfigurationName,null,true);
                        }                
                    }
                }
            }
            catch (Exception ex)
            { DebugUtilities.WriteLine(" AddDefaultConfigurations(ref DataTable dt)  ", ex); }
        }
    }
}
