/*
 * Builds the grouping filter for a quantities view from a list of selected parameters kept as an
 * XML file in application data, and falls back to Category, Family and Type when that file is
 * missing or empty. GetFilter reads the parameter list, turns each parameter except res_Quantity
 * into a grouping field, and then takes the selected grouping from one of three places: from
 * GetSelectedParameters when it had to write defaults, otherwise from the filter's stored
 * selection, otherwise from fresh defaults. The static SerializeSelected builds the filter through
 * a new instance and stores a caller-given grouping list. The browser-manager subclass here only
 * marks itself loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Microsoft.Win32;

namespace Tallenex.Revit.LE.Extentions.BID.AnalyzeQuantities
{
	using Tallenex.Mui;
	using Common;
	using Common.Controls;
	using Common.Controls.DataSerializations;
	using Extentions;
	using Utilities;
	

	public class ElementInfoControlerAQ1 : ElementInfoControler
	{
		/// <summary>
		/// Name of the XML file holding the parameter list; after DeleteFile removes it, the next
		/// GetFilter writes the Category/Family/Type defaults again.
		/// </summary>
		static public String ParametersFileName = "ElementInfoControlerAQ1_SelectedParameters.xml";

		/// <summary>
		/// Filled by GetFilter and null until it has run.
		/// </summary>
		List<ParameterInfo> _listParameters = null;

		public void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected, out List<ParameterInfo> listParameters)
		{
			// This call must come first, because it is what fills _listParameters.
			GetFilter(out filter, out filterSelected);
			listParameters = _listParameters;
		}

		public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
		{
			filter = new ElementFilter();
			filter.Fields = new List<Field>();
			// Set before GetSelectedParameters because, on the default path, that call already
			// writes a default selection through this filter.
			filter.SerializationName = "_ElementInfoControlerAQ1.xml";

			filterSelected = null;
			_listParameters = GetSelectedParameters(ref filter, ref filterSelected);
			foreach (ParameterInfo parameterInfo in _listParameters)
			{
				bool add2Grouping = true;
				// res_Quantity remains in _listParameters but never becomes a grouping field.
				if (parameterInfo.Name == "res_Quantity")
				{
					add2Grouping = false;
				}

				if (add2Grouping)
				{
					Field field = new Field();
					field.Name = parameterInfo.Name;
					field.mlCode = parameterInfo.mlCode;
					filter.Fields.Add(field);
				}
			}
			
			// filterSelected is non-null here only when GetSelectedParameters has just rebuilt the
			// defaults; otherwise the stored selection is read, and if that is null too, defaults
			// are written.
			if (filterSelected == null)
			{
				filterSelected = filter.DeserializeSelected();
				if (filterSelected == null)
				{
					SetDefaultFilterSelected(ref filter, ref filterSelected);
				}
			}
		}

		/// <summary>
		/// GetFilter may itself write a default selection; the given grouping list then replaces
		/// its Fields and is written over it.
		/// </summary>
		public static void SerializeSelected(List<String> groupingFields)
		{
			ElementInfoControlerAQ1 eicf = new ElementInfoControlerAQ1();
			ElementFilter filter = null;
			ElementFilterSelected filterSelected = null;
			eicf.GetFilter(out filter, out filterSelected);
			if (filterSelected == null)
			{
				filterSelected = new ElementFilterSelected();
			}
			filterSelected.Fields = groupingFields;
			filter.SerializeSelected(filterSelected);
		}

		public void DeleteFile()
		{
			ApplicationData.DeleteFile(ParametersFileName);
		}

		private List<ParameterInfo> GetSelectedParameters(ref ElementFilter filter, ref ElementFilterSelected filterSelected)
		{
			// A null result and an empty list both lead to the defaults below.
			List<ParameterInfo> parameters = (List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), ParametersFileName);
			if (parameters != null)
			{
				if (parameters.Count > 0)
				{
					return parameters;
				}
			}


			// The default list is Category, Family and the type parameter from GlobalValuesBID; it
			// is saved, so later calls read it from the file.
			parameters = new List<ParameterInfo>();
			parameters.Add(new ParameterInfo("Category", StorageType.String, "globalCaptionCategory"));
			parameters.Add(new ParameterInfo("Family", StorageType.String, "globalCaptionFamily"));
			parameters.Add(GlobalValuesBID.GetTypeParameterInfo());
			SaveSelectedParameters(parameters);

			// The parameter list was just rebuilt, so the grouping selection is reset as well;
			// GetFilter then sees a non-null filterSelected and does not read the stored one.
			SetDefaultFilterSelected(ref filter, ref filterSelected);
			return parameters;
		}


		private void SaveSelectedParameters(List<ParameterInfo> selectedParameters)
		{
			ApplicationData.SerializeXml(selectedParameters, ParametersFileName);
		}


		private void SetDefaultFilterSelected(ref ElementFilter filter, ref ElementFilterSelected filterSelected)
		{
			filterSelected = new ElementFilterSelected();
			filterSelected.Fields = new List<string>();
			filterSelected.Fields.Add("Category");
			filterSelected.Fields.Add("Family");
			filterSelected.Fields.Add("Type");
			// Persists the default grouping right away, so a later DeserializeSelected on the same
			// filter finds it.
			filter.SerializeSelected(filterSelected);
		}
	}

	class BidBrowserElementManagerAQ1 : BidBrowserElementManager
	{
		public BidBrowserElementManagerAQ1(Common.Controls.BidBrowser formBidBrowser,
		string elementObjectColumnName, ExternalCommandData commandData, System.Windows.Forms.Panel panel)
			:
			base(formBidBrowser, elementObjectColumnName, commandData, panel)
		{
		}


		private void miShowElementById_Click(object sender, EventArgs e)
		{
		}

		public void GenerateMenuDl()
		{
			// No menu is built; the method only sets the loaded flag.
			_isLoaded = true;
		}
	}
}
