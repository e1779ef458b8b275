/*
 * Filters a set of element ids down to the element types whose name matches a search request. Both
 * the search mode and the condition are compared with localized UI strings, so SearchSettings must
 * hold exactly the texts Localization returns. In the family-name mode matches go to
 * FoundFamilies, and in the type-name mode to FoundTypes; both modes compare ElementType.Name.
 * Search returns FoundFamilies if it is non-empty, otherwise FoundTypes, otherwise null, and
 * results build up across calls on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Localization = Tallenex.Mui.Localization;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
	public class SearchManagerElementType
	{
		private ExternalCommandData _commandData;
		private Document doc;

		/// <summary>
		/// Input ids to test; null entries are skipped.
		/// </summary>
		private HashSet<ElementId> Families { get; set; }
		private SearchRequestManager SearchSettings { get; set; }
		private HashSet<ElementId> FoundFamilies { get; set; }
		private HashSet<ElementId> FoundTypes { get; set; }

		public SearchManagerElementType(HashSet<ElementId> families, SearchRequestManager searchSettings, ExternalCommandData commandData)
		{
			FoundFamilies = new HashSet<ElementId>();
			FoundTypes = new HashSet<ElementId>();

			Families = families;
			SearchSettings = searchSettings;
			_commandData = commandData;
			doc = _commandData.Application.ActiveUIDocument.Document;
		}

		public HashSet<ElementId> Search()
		{
			int count = this.Families.Count;

			// Looked up once, outside the loop; a mode matching neither localized string finds
			// nothing.
			string compareWithFamilyType = Localization.GetString("comboBoxItemSearchControlSearchFamilyName");

			foreach (ElementId elementID in this.Families)
			{
				if (elementID != null)
				{
					if (SearchSettings.SearchType == compareWithFamilyType)
					{
						// Ids that resolve to no element, or to one that is not an ElementType,
						// are skipped.
						Element element = ElementInfoCS.GetElement(doc, elementID);
						if (element != null && element is ElementType)
						{
							ElementType elTypeF = element as ElementType;
							// isDouble is false in both calls, so names are always compared as
							// text.
							if (CompareType(SearchSettings.SearchText, elTypeF.Name, false, this.SearchSettings.SearchCondition))
							{
								FoundFamilies.Add(elementID);
							}
						}
					}
					else if (SearchSettings.SearchType == Localization.GetString("comboBoxItemSearchControlSearchFamilyTypeName"))
					{
						Element element2 = ElementInfoCS.GetElement(doc, elementID);
						if (element2 != null && element2 is ElementType)
						{
							ElementType elType = element2 as ElementType;
							if (CompareType(SearchSettings.SearchText, elType.Name, false, SearchSettings.SearchCondition))
							{
								FoundTypes.Add(elType.Id);
							}
						}
					}
				}
			}
			// Callers get null rather than an empty set when nothing matched.
			if (FoundFamilies.Count > 0)
			{
				return FoundFamilies;
			}
			if (FoundTypes.Count > 0)
			{
				return FoundTypes;
			}
			return null;
		}
		
		/// <summary>
		/// Each condition is tested on its own and can only set result to true, so a condition
		/// string matching none of the localized ones yields false. Equals and DoesNotEqual are
		/// case-sensitive, while the others compare lowercased text: for search "door" and name
		/// "Single Door", Contains and EndsWith are true and BeginsWith is false.
		/// </summary>
		private bool CompareType(string searchS, string fromS, bool isDouble, string condition)
		{
			bool result = false;
			double searchD = 0.0;
			bool searchDParsed = false;
			double fromD = 0.0;
			if (isDouble)
			{
				if (searchS.Contains('.'))
				{
					searchS.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
				}
				else if (searchS.Contains(','))
				{
					searchS.Replace(",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
				}
				if (fromS.Contains('.'))
				{
					fromS.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
				}
				else
				{
					fromS.Replace(",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
				}
			}
			// In numeric mode both strings are parsed with the current culture, and a string that
			// fails to parse leaves its value at 0.0.
			if (isDouble)
			{
				if (double.TryParse(searchS, out searchD))
				{
					searchDParsed = true;
				}
				if (double.TryParse(fromS, out fromD) && searchDParsed)
				{
					searchDParsed = true;
				}
			}

			if (condition == Localization.GetString("comboBoxItemSearchEquals"))
			{
				if (!isDouble)
				{
					if (fromS == searchS)
					{
						result = true;
					}
				}
				else if (Math.Abs(fromD - searchD) <= 0.001)
				{
					result = true;
				}
			}
			if (condition == Localization.GetString("comboBoxItemSearchDoesNotEqual"))
			{
				if (!isDouble)
				{
					if (fromS != searchS)
					{
						result = true;
					}
				}
				else if (fromD != searchD)
				{
					result = true;
				}
			}
			// Text conditions apply only in non-numeric mode.
			if (condition ==Localization.GetString("comboBoxItemSearchContains") && !isDouble && fromS.ToLower().Contains(searchS.ToLower()))
			{
				result = true;
			}
			if (condition ==Localization.GetString("comboBoxItemSearchDoesNotContain") && !isDouble && !fromS.ToLower().Contains(searchS.ToLower()))
			{
				result = true;
			}
			if (condition ==Localization.GetString("comboBoxItemSearchBeginsWith") && !isDouble && fromS.ToLower().StartsWith(searchS.ToLower()))
			{
				result = true;
			}
			if (condition ==Localization.GetString("comboBoxItemSearchDoesNotBeginWith") && !isDouble && !fromS.ToLower().StartsWith(searchS.ToLower()))
			{
				result = true;
			}
			if (condition == Localization.GetString("comboBoxItemSearchEndsWith") && !isDouble && fromS.ToLower().EndsWith(searchS.ToLower()))
			{
				result = true;
			}
			if (condition ==Localization.GetString("comboBoxItemSearchDoesNotEndWith") && !isDouble && !fromS.ToLower().EndsWith(searchS.ToLower()))
			{
				result = true;
			}
			return result;
		}
	}
}
