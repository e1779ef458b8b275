/*
 * Supplies the filter definition for the shared-parameter creation browser. It has five fields,
 * each named by a localization code: file name, group, parameter name, parameter type and
 * parameter group. It has no groups and uses a fixed serialization name. The chosen fields are
 * read back through DeserializeSelected. If that throws or returns nothing, a default of the first
 * three fields is built and saved with SerializeSelected, so a later call can load it.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Dynamic;
using Newtonsoft.Json;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;

using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;


namespace Tallenex.Revit.SmartBrowser.SharedParameterCreationManager
{
    class SharedParameterCreationManagerFormControler : BidBrowserControler
    {
        public override void GetFilter(out Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.ElementFilter filter,
                                          out Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.ElementFilterSelected filterSelected)
        {
            // Both outputs are assigned up front because out parameters must be set before the
            // method returns, including through the outer catch.
            filter = null;
            filterSelected = null;
            // An exception before filter is assigned leaves both outputs null. If
            // SerializeSelected throws, filter stays set and filterSelected holds the unsaved
            // default.
            try
            {
                Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.ElementFilter elementFilter = new Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.ElementFilter();
                elementFilter.Fields = new List<Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.Field>();
                elementFilter.Groups = new List<Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.Group>();
                // The serialization name is set on this filter object before DeserializeSelected
                // and SerializeSelected are called on it.
                elementFilter.SerializationName = "_SharedParameterCreationConfigurationData.xml";

                #region manage filter fields

                Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.Field field = new Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.Field();
                // Name and mlCode carry the same localization key. The selected-fields list refers
                // to fields by these names.
                field.Name = "globalCaptionFileName";
                field.mlCode = "globalCaptionFileName";
                elementFilter.Fields.Add(field);

                field = new Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.Field();
                field.Name = "globalCaptionGroup";
                field.mlCode = "globalCaptionGroup";
                elementFilter.Fields.Add(field);

                field = new Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.Field();
                field.Name = "globalCaptionParameterName";
                field.mlCode = "globalCaptionParameterName";
                elementFilter.Fields.Add(field);

                field = new Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.Field();
                field.Name = "globalCaptionParameterType";
                field.mlCode = "globalCaptionParameterType";
                elementFilter.Fields.Add(field);

                field = new Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.Field();
                field.Name = "globalCaptionParameterGroup";
                field.mlCode = "globalCaptionParameterGroup";
                elementFilter.Fields.Add(field);

                #endregion

                filter = elementFilter;

                try
                {
                    // A read error is treated the same as having no saved selection, so the
                    // default below is used.
                    filterSelected = filter.DeserializeSelected();
                }
                catch
                {
                    filterSelected = null;
                }

                if (filterSelected == null)
                {
                    // The default shows file name, group and parameter name. Parameter type and
                    // parameter group remain available but unselected, and the selected groups
                    // list is empty.
                    filterSelected = new Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.ElementFilterSelected();

                    filterSelected.Fields = new List<string>();
                    filterSelected.Groups = new List<string>();

                    filterSelected.Fields.Add("globalCaptionFileName");
                    filterSelected.Fields.Add("globalCaptionGroup");
                    filterSelected.Fields.Add("globalCaptionParameterName");

                    // Saving the default means a later call can read it through
                    // DeserializeSelected instead of building it again.
                    filter.SerializeSelected(filterSelected);
                }
            }
            catch { }
        }


    }



}
