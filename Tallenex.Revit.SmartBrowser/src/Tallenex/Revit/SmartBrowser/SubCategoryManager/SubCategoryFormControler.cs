/*
 * Builds the sub-category filter description and the saved column selection that the browser uses.
 * GetFilter fills an ElementFilter with six fields, each a name from GlobalParameters paired with
 * a caption code. It then tries to load the stored selection. If that fails or yields nothing, it
 * creates a default that selects only the category name, and saves it.
 */
using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using Tallenex.Revit.SmartBrowser.ParameterUtils;

namespace Tallenex.Revit.SmartBrowser.SubCategoryManager
{
    internal class SubCategoryFormControler : BidBrowserControler
    {
        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            // Outputs start null, so an early exception leaves the caller with null for both.
            filter = null;
            filterSelected = null;
            try
            {
                var filterContext = new ElementFilter();

                filterContext.Fields = new List<Field>();
                filterContext.Groups = new List<Group>();
                // Set before DeserializeSelected and SerializeSelected run, which are both called
                // on this filter object.
                filterContext.SerializationName = "_SubCategoryConfigurationData.xml";

                // The order of the Add calls sets the order of Fields; mlCode holds the caption
                // key for each field.
                var sett = new Field();
                sett.Name = GlobalParameters.txtCategoryName;
                sett.mlCode = "globalCaptionCategoryName";
                filterContext.Fields.Add(sett);

                sett = new Field();
                sett.Name = GlobalParameters.txtSubCategoryName;
                sett.mlCode = "globalCaptionSubCategoryName";
                filterContext.Fields.Add(sett);

                sett = new Field();
                sett.Name = GlobalParameters.txtLineWeight;
                sett.mlCode = "globalCaptionLineWeight";
                filterContext.Fields.Add(sett);

                sett = new Field();
                sett.Name = GlobalParameters.txtLineWeightForCut;
                sett.mlCode = "globalCaptionLineWeightForCut";
                filterContext.Fields.Add(sett);

                sett = new Field();
                sett.Name = GlobalParameters.txtLineColor;
                sett.mlCode = "globalCaptionLineColor";
                filterContext.Fields.Add(sett);

                sett = new Field();
                sett.Name = GlobalParameters.txtMaterial;
                sett.mlCode = "globalCaptionMaterial";
                filterContext.Fields.Add(sett);

                filter = filterContext;

                // A deserialization exception is handled the same way as a null result, so the
                // default below is used.
                try
                {
                    filterSelected = filter.DeserializeSelected();
                }
                catch
                {
                    filterSelected = null;
                }

                if (filterSelected == null)
                {
                    // The default selection shows only the category-name column, has no groups,
                    // and is written back through SerializeSelected.
                    filterSelected = new ElementFilterSelected();
                    filterSelected.Fields = new List<string>();
                    filterSelected.Groups = new List<string>();

                    filterSelected.Fields.Add(GlobalParameters.txtCategoryName);

                    filter.SerializeSelected(filterSelected);
                }
            }
            catch
            {

            }
        }
    }
}
