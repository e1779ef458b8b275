/*
 * Locates a data file and loads it into a DataTable for the active Revit document. A constructor
 * fixes the full path, and Init must run before dataReader or dataTable are used.
 */
using System;

using System.Data;

using System.IO;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Autodesk.Revit.DB.Architecture;
using Tallenex.Revit.LorroZo.Utilities;
using System.Windows.Forms;
using Tallenex.Revit.LorroZo.Common.Openings;


namespace Tallenex.Revit.LorroZo.Common.Controls.DataReader
{
    public  class TableDataManager
    {
        public DataTable dataTable;
        public  DataReaderData dataReader;
        protected  ExternalCommandData _commandData;
        protected  string _fullFileName;


        public TableDataManager(ExternalCommandData commandData, String  libraryLocation, String fileName)
        {
            _commandData = commandData;
            // Path.Combine joins the folder and the file name, adding a separator between them
            // when needed.
            _fullFileName = Path.Combine(libraryLocation, fileName);
        }

        public TableDataManager(ExternalCommandData commandData, String fileNameFull)
        {
            _commandData = commandData;
            _fullFileName = fileNameFull;
        }


        /// <summary>
        /// Returns true on success and false after logging any failure. If ToDataTable throws,
        /// dataReader is already replaced but dataTable keeps its previous value.
        /// </summary>
        public virtual bool Init()
        {
            try
            {

                dataReader =  new DataReaderData(_fullFileName);
                dataTable = dataReader.ToDataTable(_commandData.Application.ActiveUIDocument.Document);

                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaaaa  ", ex, this);


            }
            return false;
        }


        public string GetFullFileName()
        {
            return _fullFileName;
        }




    }
}
