/*
 * Builds a file path at construction, then Init reads that file with DataReaderData and converts
 * it to a DataTable for the active Revit document, exposing both through public fields. Call Init
 * before reading those fields; it logs and returns false instead of throwing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Data;
using System.IO;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.DataReader
{
	public class TableDataManager
	{
		public DataTable dataTable;

		public DataReaderData dataReader;

		protected ExternalCommandData _commandData;

		protected string _fullFileName;

		public TableDataManager(ExternalCommandData commandData, string libraryLocation, string fileName)
		{
			this._commandData = commandData;
			this._fullFileName = Path.Combine(libraryLocation, fileName);
		}
		public TableDataManager(ExternalCommandData commandData, string fileNameFull)
		{
			this._commandData = commandData;
			this._fullFileName = fileNameFull;
		}

		public virtual bool Init()
		{
			bool result;
			try
			{
				this.dataReader = new DataReaderData(this._fullFileName);
				// Needs an open document: with none, ActiveUIDocument is null, the access throws,
				// and the catch makes Init return false.
				this.dataTable = this.dataReader.ToDataTable(this._commandData.Application.ActiveUIDocument.Document);
				result = true;
				return result;
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" aaaaaa  ", ex, this);
			}
			result = false;
			return result;
		}

		public string GetFullFileName()
		{
			return this._fullFileName;
		}
	}
}
