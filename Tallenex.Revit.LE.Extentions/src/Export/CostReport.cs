/*
 * Prices a set of Revit elements against jobs loaded from a folder, matched by each element's
 * BID_Keynote. Quantities are read from each element and a job amount is computed from them. Cost,
 * hours and resource prices are derived from that amount and written back to BID_ parameters on
 * elements of the active document. Amounts are totalled per keynote and passed with the jobs to an
 * HTML report named after the active project.
 */
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions.Export
{
	public class CostReport
	{
		public void Export(ExternalCommandData commandData, IList<Element> elements, string path)
		{
			// The constructor arguments are only initial capacities, not limits.
			Dictionary<string, Job> jobs = new Dictionary<string, Job>(10000);
			Dictionary<string, double> amounts = new Dictionary<string, double>(1000);
			JobReader.ReadJobFolder(jobs, path);
			foreach (Element element in elements)
			{
				string keynote = "";
				double volume = 0.0;
				double area = 0.0;
				double length = 0.0;
				double weight = 0.0;
				// Each quantity whose parameter is missing stays 0, and a missing keynote
				// parameter leaves the keynote empty.
				Parameter keynoteParameter = element.get_Parameter("BID_Keynote");
				if (keynoteParameter != null)
				{
					keynote = keynoteParameter.AsString();
				}
				Parameter areaParameter = element.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED);
				if (areaParameter != null)
				{
					// Area and length are converted from internal units to square meters and
					// meters, while volume and weight are used as stored.
					area = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, areaParameter.AsDouble());
				}
				Parameter volumeParameter = element.get_Parameter("BID_Volume");
				if (volumeParameter != null)
				{
					volume = volumeParameter.AsDouble();
				}
				Parameter lengthParameter = element.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH);
				if (lengthParameter != null)
				{
					length = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, lengthParameter.AsDouble());
				}
				Parameter weightParameter = element.get_Parameter("BID_Weight");
				if (weightParameter != null)
				{
					weight = weightParameter.AsDouble();
				}
				double cost = 0.0;
				double duration = 0.0;
				double job = 0.0;
				double machinery = 0.0;
				double materials = 0.0;
				// AsString can return null, hence the check. An element whose keynote has no job
				// adds nothing to the totals and still gets zeros written below.
				if (keynote != null && jobs.ContainsKey(keynote))
				{
					Job currentJob = jobs[keynote];
					double amount = 0.0;
					amount = currentJob.GetAmount(volume, area, length, weight, 1.0);
					// Amounts accumulate per keynote, so two elements under one keynote with
					// amounts 12.5 and 7.5 give one report line of 20.
					if (amounts.ContainsKey(keynote))
					{
						amounts[keynote] = amounts[keynote] + amount;
					}
					else
					{
						amounts.Add(keynote, amount);
					}
					cost = currentJob.GetPrice(amount);
					duration = currentJob.GetHours(amount);
					job = currentJob.GetResourcePrice(amount, Resource.HUMAN);
					machinery = currentJob.GetResourcePrice(amount, Resource.MACHINERY);
					materials = currentJob.GetResourcePrice(amount, Resource.MATERIALS);
				}
				// Rounding applies only to the values written onto the element; the report totals
				// stay unrounded.
				cost = Math.Round(cost, 2);
				duration = Math.Round(duration, 1);
				job = Math.Round(job, 2);
				machinery = Math.Round(machinery, 2);
				materials = Math.Round(materials, 2);
				// Elements from any other document still count toward the totals but are not
				// modified.
				if (DocumentManager.IsActiveUIDocument(commandData.Application, element.Document))
				{
					Parameter costParameter = element.get_Parameter("BID_Cost");
					// Each value is written only if its parameter exists, stores a double and is
					// writable; otherwise it is skipped without notice. Revit requires an open
					// transaction for these Set calls, so the caller must provide one.
					if (costParameter != null && costParameter.StorageType == StorageType.Double && !costParameter.IsReadOnly)
					{
						costParameter.Set(cost);
					}
					Parameter durationParameter = element.get_Parameter("BID_Duration");
					if (durationParameter != null && durationParameter.StorageType == StorageType.Double && !durationParameter.IsReadOnly)
					{
						durationParameter.Set(duration);
					}
					Parameter jobParameter = element.get_Parameter("BID_Job");
					if (jobParameter != null && jobParameter.StorageType == StorageType.Double && !jobParameter.IsReadOnly)
					{
						jobParameter.Set(job);
					}
					Parameter machineryParameter = element.get_Parameter("BID_Machinery");
					if (machineryParameter != null && machineryParameter.StorageType == StorageType.Double && !machineryParameter.IsReadOnly)
					{
						machineryParameter.Set(machinery);
					}
					Parameter materialsParameter = element.get_Parameter("BID_Materials");
					if (materialsParameter != null && materialsParameter.StorageType == StorageType.Double && !materialsParameter.IsReadOnly)
					{
						materialsParameter.Set(materials);
					}
				}
			}
			List<ReportLine> list = new List<ReportLine>(amounts.Count);
			foreach (KeyValuePair<string, double> keyValuePair in amounts)
			{
				ReportLine reportLine = new ReportLine();
				reportLine.Keynote = keyValuePair.Key;
				reportLine.Amount = keyValuePair.Value;
				list.Add(reportLine);
			}
			// The report title comes from the active document even when some elements belong to
			// another document.
			HTMLReport.MakeHtmlReport(jobs, list, commandData.Application.ActiveUIDocument.Document.ProjectInformation.Name);
		}
	}
}
