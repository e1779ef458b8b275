/*
 * Checks the table for eight required grouping columns and builds a schedule with
 * MSProjectCreator, grouped by level, category, family and Mark+Type. It writes the schedule as
 * XML to a uniquely named temp file and opens that file.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Diagnostics;
using System.IO;

namespace Tallenex.Revit.LE.Extentions.MSProject
{
	public class ExportMain
	{
		public void ExportToMSProject(DataTable dt)
		{
			string[] array = new string[8]
			{
				"Level",
				"Category",
				"Family",
				"Mark",
				"Type",
				"Duration",
				"Cost",
				"BID_Phase"
			};
			foreach (string columnName in array)
			{
				// Stops at the first missing column, showing one message and writing nothing.
				if (!dt.Columns.Contains(columnName))
				{
					MessageBox.Show("Please make sure that Level, Category, Family, Mark, Type, Duration, Cost, BID_Phase are selected in grouping");
					return;
				}
			}
			MSProjectCreator mSProjectCreator = new MSProjectCreator(dt, new string[4]
			{
				"Level",
				"Category",
				"Family",
				"Mark+Type"
			});
			mSProjectCreator.Create();
			string text = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
			mSProjectCreator.WriteToXML(text);
			try
			{
				// The path is quoted so spaces in the temp folder survive. If starting the program
				// throws, Explorer opens with the file selected instead.
				Process.Start("WinProj.exe", "\"" + text + "\"");
			}
			catch
			{
				Process.Start("explorer.exe", "/select, " + text);
			}
		}
	}
}
