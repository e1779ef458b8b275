/*
 * Builds the fixed list of grouping fields for an element-information browser and loads or seeds
 * the user's saved choice among them. GetFilter creates five named groups and a set of fields,
 * each tagged with the names of the groups it belongs to. It then asks the filter to read back the
 * saved selection, and if none can be read it writes a default one holding only "Level".
 * CheckFilterSelected4Delete calls GetFilter and reports which saved field names have no matching
 * parameter among those passed in. EnableElementDeleteMenu is static and uses no instance state:
 * it enables a menu item only when every selected grid row holds an element from the active
 * document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions;
using Tallenex.Revit.LE.Extentions.Utilities;



namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// Supplies the browser base class with the element field catalogue through the GetFilter
    /// override. Each instance carries its own serialization name, so two controllers built with
    /// different names keep separate saved selections.
    /// </summary>
    public class ElementInfoControler : BidBrowserControler
    {
        /// <summary>
        /// Default name handed to the filter as its SerializationName; the second constructor
        /// replaces it only with a non-empty value.
        /// </summary>
        public string serializationName = "_ElementInfoData.xml";

        public ElementInfoControler()
        {

        }

        /// <summary>
        /// A null or empty argument is ignored, so the instance behaves exactly like one built with
        /// the parameterless constructor and keeps the default name.
        /// </summary>
        public ElementInfoControler(string serializationName)
        {
            if(! string.IsNullOrEmpty(serializationName))
            {
                this.serializationName = serializationName;
            }
        }

       
        /// <summary>
        /// Both out values start as null, and any exception in the outer try is swallowed without
        /// logging. Callers can therefore receive null for either value, or a filter with only part
        /// of its fields, if something fails partway through. The catalogue is rebuilt from scratch
        /// on every call.
        /// </summary>
        public override void GetFilter(out Common.Controls.DataSerializations.ElementFilter filter,
                                    out Common.Controls.DataSerializations.ElementFilterSelected filterSelected)
        {
            filter = null;
            filterSelected = null;
            try
            {
                filter = new Common.Controls.DataSerializations.ElementFilter();
                filter.Fields = new List<Common.Controls.DataSerializations.Field>();
                filter.Groups = new List<Common.Controls.DataSerializations.Group>();
                // Copied onto the filter before DeserializeSelected and SerializeSelected are
                // called, so both operate on a filter carrying this controller's name.
                filter.SerializationName = serializationName;

                // Fields refer to groups by the Name string, while mlCode holds a separate
                // "globalCaption..." code. A group's Name must stay identical to the strings added
                // to fields' GroupCollection for the two to match.
                Common.Controls.DataSerializations.Group group = new Common.Controls.DataSerializations.Group();
                group.Name = "Architectural";
                group.mlCode = "globalCaptionArchitectural";
                filter.Groups.Add(group);
                Common.Controls.DataSerializations.Group group2 = new Common.Controls.DataSerializations.Group();
                group2.Name = "Structural";
                group2.mlCode = "globalCaptionStructural";
                filter.Groups.Add(group2);
                Common.Controls.DataSerializations.Group group3 = new Common.Controls.DataSerializations.Group();
                group3.Name = "Mechanical";
                group3.mlCode = "globalCaptionMechanical";
                filter.Groups.Add(group3);
                Common.Controls.DataSerializations.Group group4 = new Common.Controls.DataSerializations.Group();
                group4.Name = "Room Number";
                group4.mlCode = "globalCaptionRoomNumber";
                filter.Groups.Add(group4);
                Common.Controls.DataSerializations.Group group5 = new Common.Controls.DataSerializations.Group();
                group5.Name = "Costs";
                group5.mlCode = "globalCaptionCosts";
                filter.Groups.Add(group5);


                // Each field copies the names of its groups into its own GroupCollection. Most
                // fields belong to both Architectural and Structural; the room-related fields pair
                // Architectural with the "Room Number" group instead.
                Common.Controls.DataSerializations.Field field = new Common.Controls.DataSerializations.Field();
                field.Name = "Document";
                field.mlCode = "globalCaptionDocument";
                field.GroupCollection = new List<string>();
                field.GroupCollection.Add(group.Name);
                field.GroupCollection.Add(group2.Name);
                filter.Fields.Add(field);




                Common.Controls.DataSerializations.Field field2 = new Common.Controls.DataSerializations.Field();
                field2.Name = "Level";
                field2.mlCode = "globalCaptionLevel";
                field2.GroupCollection = new List<string>();
                field2.GroupCollection.Add(group.Name);
                field2.GroupCollection.Add(group2.Name);
                filter.Fields.Add(field2);



                // Department, Room Name and Room Number use group4 rather than group2, so they are
                // listed under Architectural and "Room Number" but not Structural.
                Common.Controls.DataSerializations.Field field3 = new Common.Controls.DataSerializations.Field();
                field3.Name = "Department";
                field3.mlCode = "globalCaptionDepartment";
                field3.GroupCollection = new List<string>();
                field3.GroupCollection.Add(group.Name);
                field3.GroupCollection.Add(group4.Name);
                filter.Fields.Add(field3);


                Common.Controls.DataSerializations.Field field4 = new Common.Controls.DataSerializations.Field();
                field4.Name = "Room Name";
                field4.mlCode = "globalCaptionRoomName";
                field4.GroupCollection = new List<string>();
                field4.GroupCollection.Add(group.Name);
                field4.GroupCollection.Add(group4.Name);
                filter.Fields.Add(field4);




                // This field's Name equals group4's Name, so a lookup by name alone cannot tell
                // the field and the group apart.
                Common.Controls.DataSerializations.Field field5 = new Common.Controls.DataSerializations.Field();
                field5.Name = "Room Number";
                field5.mlCode = "globalCaptionRoomNumber";
                field5.GroupCollection = new List<string>();
                field5.GroupCollection.Add(group.Name);
                field5.GroupCollection.Add(group4.Name);
                filter.Fields.Add(field5);


                Common.Controls.DataSerializations.Field field6 = new Common.Controls.DataSerializations.Field();
                field6.Name = "Category";
                field6.mlCode = "globalCaptionCategory";
                field6.GroupCollection = new List<string>();
                field6.GroupCollection.Add(group.Name);
                field6.GroupCollection.Add(group2.Name);
                filter.Fields.Add(field6);



                Common.Controls.DataSerializations.Field field7 = new Common.Controls.DataSerializations.Field();
                field7.Name = "Family";
                field7.mlCode = "globalCaptionFamily";
                field7.GroupCollection = new List<string>();
                field7.GroupCollection.Add(group.Name);
                field7.GroupCollection.Add(group2.Name);
                filter.Fields.Add(field7);


                Common.Controls.DataSerializations.Field field8 = new Common.Controls.DataSerializations.Field();
                field8.Name = "Type";
                field8.mlCode = "globalCaptionType";
                field8.GroupCollection = new List<string>();
                field8.GroupCollection.Add(group.Name);
                field8.GroupCollection.Add(group2.Name);
                filter.Fields.Add(field8);


                Common.Controls.DataSerializations.Field field9 = new Common.Controls.DataSerializations.Field();
                field9.Name = "Phase";
                field9.mlCode = "globalCaptionPhase";
                field9.GroupCollection = new List<string>();
                field9.GroupCollection.Add(group.Name);
                field9.GroupCollection.Add(group2.Name);
                filter.Fields.Add(field9);


                Common.Controls.DataSerializations.Field field10 = new Common.Controls.DataSerializations.Field();
                field10.Name = "Mark";
                field10.mlCode = "globalCaptionMark";
                field10.GroupCollection = new List<string>();
                field10.GroupCollection.Add(group.Name);
                field10.GroupCollection.Add(group2.Name);
                filter.Fields.Add(field10);


                Common.Controls.DataSerializations.Field field11 = new Common.Controls.DataSerializations.Field();
                field11.Name = "Id";
                field11.mlCode = "globalCaptionId";
                field11.GroupCollection = new List<string>();
                field11.GroupCollection.Add(group.Name);
                field11.GroupCollection.Add(group2.Name);
                filter.Fields.Add(field11);


                // Functionality is the one field in the catalogue tagged with the Architectural
                // group only.
                Common.Controls.DataSerializations.Field field12 = new Common.Controls.DataSerializations.Field();
                field12.Name = "Functionality";
                field12.mlCode = "globalCaptionFunctionality";
                field12.GroupCollection = new List<string>();
                field12.GroupCollection.Add(group.Name);
                filter.Fields.Add(field12); 


                Common.Controls.DataSerializations.Field field13 = new Common.Controls.DataSerializations.Field();
                field13.Name = "Host Family";
                field13.mlCode = "globalCaptionHostFamily";
                field13.GroupCollection = new List<string>();
                field13.GroupCollection.Add(group.Name);
                field13.GroupCollection.Add(group2.Name);
                filter.Fields.Add(field13);



                // The numeric suffixes do not follow list order. Fields appear in the order of the
                // Add calls, so Host Type (field16) comes before Host Mark (field15) and Host ID
                // (field14).
                Common.Controls.DataSerializations.Field field16 = new Common.Controls.DataSerializations.Field();
                field16.Name = "Host Type";
                field16.mlCode = "globalCaptionHostType";
                field16.GroupCollection = new List<string>();
                field16.GroupCollection.Add(group.Name);
                field16.GroupCollection.Add(group2.Name);
                filter.Fields.Add(field16);



                Common.Controls.DataSerializations.Field field15 = new Common.Controls.DataSerializations.Field();
                field15.Name = "Host Mark";
                field15.mlCode = "globalCaptionHostMark";
                field15.GroupCollection = new List<string>();
                field15.GroupCollection.Add(group.Name);
                field15.GroupCollection.Add(group2.Name);
                filter.Fields.Add(field15);



                Common.Controls.DataSerializations.Field field14 = new Common.Controls.DataSerializations.Field();
                field14.Name = "Host ID";
                field14.mlCode = "globalCaptionHostID";
                field14.GroupCollection = new List<string>();
                field14.GroupCollection.Add(group.Name);
                field14.GroupCollection.Add(group2.Name);
                filter.Fields.Add(field14);



                // From here to Section, every field belongs only to the Mechanical group. Zone
                // Name (field22) is added before System Type (field19), again following call order
                // rather than the suffix.
                Common.Controls.DataSerializations.Field field17 = new Common.Controls.DataSerializations.Field();
                field17.Name = "Space Name";
                field17.mlCode = "globalCaptionSpaceName";
                field17.GroupCollection = new List<string>();
                field17.GroupCollection.Add(group3.Name);
                filter.Fields.Add(field17);

                Common.Controls.DataSerializations.Field field18 = new Common.Controls.DataSerializations.Field();
                field18.Name = "Space Number";
                field18.mlCode = "globalCaptionSpaceNumber";
                field18.GroupCollection = new List<string>();
                field18.GroupCollection.Add(group3.Name);
                filter.Fields.Add(field18);

                Common.Controls.DataSerializations.Field field22 = new Common.Controls.DataSerializations.Field();
                field22.Name = "Zone Name";
                field22.mlCode = "globalCaptionZoneName";
                field22.GroupCollection = new List<string>();
                field22.GroupCollection.Add(group3.Name);
                filter.Fields.Add(field22);

                Common.Controls.DataSerializations.Field field19 = new Common.Controls.DataSerializations.Field();
                field19.Name = "System Type";
                field19.mlCode = "globalCaptionSystemType";
                field19.GroupCollection = new List<string>();
                field19.GroupCollection.Add(group3.Name);
                filter.Fields.Add(field19);

                Common.Controls.DataSerializations.Field field20 = new Common.Controls.DataSerializations.Field();
                field20.Name = "System Name";
                field20.mlCode = "globalCaptionSystemName";
                field20.GroupCollection = new List<string>();
                field20.GroupCollection.Add(group3.Name);
                filter.Fields.Add(field20);

                Common.Controls.DataSerializations.Field field21 = new Common.Controls.DataSerializations.Field();
                field21.Name = "Section";
                field21.mlCode = "globalCaptionSection";
                field21.GroupCollection = new List<string>();
                field21.GroupCollection.Add(group3.Name);
                filter.Fields.Add(field21);
 
                // The last two fields are the only members of the Costs group. They keep their
                // underscore names as given.
                Common.Controls.DataSerializations.Field field23 = new Common.Controls.DataSerializations.Field();
                field23.Name = "BID_Phase";
                field23.mlCode = "globalCaptionBID_Phase";
                field23.GroupCollection = new List<string>();
                field23.GroupCollection.Add(group5.Name);
                filter.Fields.Add(field23);

                Common.Controls.DataSerializations.Field field24 = new Common.Controls.DataSerializations.Field();
                field24.Name = "BID_Keynote";
                field24.mlCode = "globalCaptionBID_Keynote";
                field24.GroupCollection = new List<string>();
                field24.GroupCollection.Add(group5.Name);
                filter.Fields.Add(field24);




                // A failure while reading the saved selection is handled the same way as having no
                // saved selection, so a damaged or absent store falls through to the default
                // below.
                try
                {
                    filterSelected = filter.DeserializeSelected();
                }
                catch
                {
                    filterSelected = null;
                }
                // Seeds a selection with one field, "Level" (taken from field2.Name so it matches
                // the catalogue), and no groups. It writes the selection back so the next call
                // reads it instead of rebuilding it. If that write throws, filterSelected has
                // already been assigned and is still returned.
                if (null == filterSelected)
                {
                    filterSelected = new Common.Controls.DataSerializations.ElementFilterSelected();
                    filterSelected.Fields = new List<string>();
                    filterSelected.Groups = new List<string>();
                    filterSelected.Fields.Add(field2.Name);
                    filter.SerializeSelected(filterSelected);
                }

            }
            catch (Exception ex)
            { 
            }
        }


       


        /// <summary>
        /// Returns the saved field names that match no ParameterInfo.Name in the given list, using
        /// exact, case-sensitive string equality. For example, saved {"Level","Mark"} with
        /// parameters named {"Level","Phase"} gives {"Mark"}. Because it goes through GetFilter,
        /// one call may also write the default selection when none was stored.
        /// </summary>
        public List<string> CheckFilterSelected4Delete(List<ParameterInfo> SelectedParameters)
        {
            List<string> deleteName = new List<string>();
            Common.Controls.DataSerializations.ElementFilter filter;
            Common.Controls.DataSerializations.ElementFilterSelected filterSelected;
            GetFilter(out filter, out filterSelected);

            // The result keeps the saved order, and a duplicated saved name that has no match
            // appears once per occurrence. Parameters whose names are not in the saved list are
            // ignored.
            foreach (string str in filterSelected.Fields)
            {
                bool isExisted = false;
                foreach (ParameterInfo parameterInfo in SelectedParameters)
                {
                    if (parameterInfo.Name == str)
                    {
                        isExisted = true;
                        break;
                    }
                }

                if (false == isExisted)
                {
                    deleteName.Add(str);
                }
            }

            return deleteName;
        }




        /// <summary>
        /// Decides the Enabled state of a delete command from the current grid selection and the
        /// Revit application in commandData. Only the item's Enabled property is changed; the ref
        /// parameter itself is never reassigned.
        /// </summary>
        public static void EnableElementDeleteMenu(ref ToolStripMenuItem menuItem, DataGridView dataGridView, Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            try
            {
                // Disabled up front, so every early return, and any exception raised after this
                // point, leaves the item disabled.
                menuItem.Enabled = false;
                // With no selected rows there is nothing to delete, so the item stays off.
                if (0 == dataGridView.SelectedRows.Count)
                {
                    menuItem.Enabled = false;
                    return;
                }

                foreach (DataGridViewRow row in dataGridView.SelectedRows)
                {
                    // Each row must carry an ElementInfoCS object with a non-null Element in the
                    // column named by the GlobalConstantsBid constant. A single row that fails
                    // this check disables the item for the whole selection.
                    ElementInfoCS elementInfoCS = row.Cells[GlobalConstantsBid.AGAElementHid_ParameterName].Value as ElementInfoCS;
                    if (null == elementInfoCS || null == elementInfoCS.Element)
                    {
                        menuItem.Enabled = false;
                        return;
                    }

                    // not multi document
                    if (false == DocumentManager.IsActiveUIDocument(commandData.Application, elementInfoCS.Element.Document))
                    {
                        // One selected row whose element belongs to a document other than the
                        // active UI document is enough to disable the item, even if every other
                        // row qualifies.
                        menuItem.Enabled = false;
                        return;
                    }
                }

                // Reached only after every selected row has passed both the element check and the
                // active-document check.
                menuItem.Enabled = true;
                
            }
            catch (Exception ex)
            {
                // Exceptions are logged under the method's name and not rethrown. Because of the
                // earlier reset, the item normally stays disabled.
                DebugUtilities.WriteLine(" EnableElementDeleteMenu  ", ex);
            }
        }




    }
}
