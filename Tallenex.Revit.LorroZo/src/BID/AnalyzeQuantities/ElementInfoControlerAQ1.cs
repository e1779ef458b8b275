/*
 * Builds the element filter used for quantity analysis from a list of selected parameters stored
 * in an XML file. GetFilter loads that list through GetSelectedParameters and turns each parameter
 * into a filter field. When the stored list is missing or empty, Category, Family and the type
 * parameter are used as defaults, saved back, and the grouping selection is reset to match. The
 * grouping selection comes from that reset, from the filter's own stored selection, or from the
 * same Category/Family/Type defaults, in that order. SerializeSelected replaces only the stored
 * grouping fields and keeps the parameter list.
 */
using System;
using System.Collections.Generic;

using Tallenex.Revit.LorroZo.Common.Controls;
using Tallenex.Revit.LorroZo.Common.Controls.DataSerializations;
using Tallenex.Revit.LorroZo.Utilities;

namespace Tallenex.Revit.LorroZo.BID.AnalyzeQuantities
{
    public class ElementInfoControlerAQ1 : ElementInfoControler
    {
        public static string ParametersFileName = "ElementInfoControlerAQ1_SelectedParameters.xml";
        List<ParameterInfo> _listParameters;

        /// <summary>
        /// Runs the full GetFilter and then returns the parameter list it cached, including
        /// parameters left out of the fields.
        /// </summary>
        public void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected, out List<ParameterInfo> listParameters)
        {
            GetFilter(out filter, out filterSelected);
            listParameters = _listParameters;
        }

        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            filter = new ElementFilter();
            filter.Fields = new List<Field>();
            filter.SerializationName = @"_ElementInfoControlerAQ1.xml";
            filterSelected = null;
            _listParameters = GetSelectedParameters(ref filter, ref filterSelected);
            foreach (ParameterInfo param in _listParameters)
            {
                bool willBeAdd = true;
                // "res_Quantity" stays in the returned parameter list but never becomes a filter
                // field.
                if (param.Name == "res_Quantity")
                {
                    willBeAdd = false;
                }
                if (willBeAdd)
                {
                    Field field = new Field();
                    field.Name = param.Name;
                    field.mlCode = param.mlCode;
                    filter.Fields.Add(field);
                }
            }
            // The selection is non-null here only when GetSelectedParameters has just written the
            // defaults; otherwise the stored selection is read, and if none exists the defaults
            // are written.
            if(filterSelected == null)
            {
                filterSelected = filter.DeserializeSelected();
                if (filterSelected == null)
                {
                    SetDefaultFilterSelected(ref filter, ref filterSelected);
                }
            }
        }

        /// <summary>
        /// Builds a full filter first so the selection is saved under that filter's name; e.g.
        /// passing ["Family"] replaces Category/Family/Type with Family alone.
        /// </summary>
        public static void SerializeSelected(List<string> groupingFields)
        {
            ElementInfoControlerAQ1 cs = new ElementInfoControlerAQ1();
            ElementFilter filter;
            ElementFilterSelected selected;
            cs.GetFilter(out filter, out selected);
            if(selected == null)
            {
                selected = new ElementFilterSelected();
            }
            selected.Fields = groupingFields;
            filter.SerializeSelected(selected);
        }

        /// <summary>
        /// With the file gone, the next GetFilter falls back to the default parameters and resets
        /// the grouping selection.
        /// </summary>
        public void DeleteFile()
        {
            ApplicationData.DeleteFile(ParametersFileName);
        }

        /// <summary>
        /// A null result and an empty list are treated alike: both produce the three defaults,
        /// which are persisted before returning.
        /// </summary>
        List<ParameterInfo> GetSelectedParameters(ref ElementFilter filter, ref ElementFilterSelected filterSelected)
        {
            List<ParameterInfo> selParams = ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), ParametersFileName) as List<ParameterInfo>;
            if (selParams != null && selParams.Count>0)
            {
                return selParams;
            }
            else
            {
                selParams = new List<ParameterInfo>();
                selParams.Add(new ParameterInfo("Category", Autodesk.Revit.DB.StorageType.String, "globalCaptionCategory"));
                selParams.Add(new ParameterInfo("Family", Autodesk.Revit.DB.StorageType.String, "globalCaptionFamily"));
                selParams.Add(GlobalValuesBID.GetTypeParameterInfo());
                SaveSelectedParameters(selParams);
                SetDefaultFilterSelected(ref filter, ref filterSelected);
                return selParams;
            }
        }

        void SaveSelectedParameters(List<ParameterInfo> selectedParameters)
        {
            ApplicationData.SerializeXml(selectedParameters, ParametersFileName);
        }

        /// <summary>
        /// Writes the selection at once, overwriting any grouping the user had stored.
        /// </summary>
        void SetDefaultFilterSelected(ref ElementFilter filter, ref ElementFilterSelected filterSelected)
        {
            filterSelected = new ElementFilterSelected();
                    filterSelected.Fields = new List<string>();
                    filterSelected.Fields.Add("Category");
                    filterSelected.Fields.Add("Family");
                    filterSelected.Fields.Add("Type");
                    filter.SerializeSelected(filterSelected);

        }
    }
}
