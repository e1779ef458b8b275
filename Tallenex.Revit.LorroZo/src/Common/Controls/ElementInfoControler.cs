/*
 * Builds the catalogue of groups and fields offered by an element-information browser, and
 * restores or seeds the user's saved choice among them. GetFilter creates five groups and a fixed
 * list of fields, each field tagged with the names of the groups it belongs to. It then asks the
 * finished filter for the saved selection, falling back to a selection of just "Level".
 * CheckFilterSelected4Delete calls GetFilter and reports selected field names that have no
 * matching parameter. EnableElementDeleteMenu, which uses no instance state, enables a grid's menu
 * item only when every selected row carries an element from the active UI document.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Tallenex.Revit.LorroZo.Common.Controls.DataSerializations;
using System.Windows.Forms;
using Tallenex.Revit.LorroZo.Utilities;

namespace Tallenex.Revit.LorroZo.Common.Controls
{
    /// <summary>
    /// Controller whose only instance state is the serialization name, which GetFilter copies into
    /// every ElementFilter it builds.
    /// </summary>
    public class ElementInfoControler : BidBrowserControler
    {
        /// <summary>
        /// Default name, kept unless the second constructor receives a non-empty value.
        /// </summary>
        public string serializationName = "_ElementInfoData.xml";

        public ElementInfoControler() : base() { }

        /// <summary>
        /// A null or empty argument leaves the default name in place; the parameterless base
        /// constructor still runs implicitly.
        /// </summary>
        public ElementInfoControler(string serializationName)
        {
            if (!string.IsNullOrEmpty(serializationName))
            {
                this.serializationName = serializationName;
            }
        }

        /// <summary>
        /// Get Data for Parameterlist 
        /// </summary>
        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            filter = null;
            filterSelected = null;
            // Out parameters start as null, so if anything throws before the filter is assigned,
            // the outer catch swallows it and the caller receives null for both.
            try
            {

                ElementFilter result = new ElementFilter();
                result.Fields = new List<Field>();
                result.Groups = new List<Group>();
                result.SerializationName = this.serializationName;

                // Groups are linked to fields only by their Name strings, so changing a group's
                // Name without changing the fields that add it would leave those fields pointing
                // at a name no group has.
                Group gArchitectural = new Group();
                gArchitectural.Name = "Architectural";
                gArchitectural.mlCode = "globalCaptionArchitectural";
                result.Groups.Add(gArchitectural);

                Group gStructural = new Group();
                gStructural.Name = "Structural";
                gStructural.mlCode = "globalCaptionStructural";
                result.Groups.Add(gStructural);

                Group gMEP = new Group();
                gMEP.Name = "Mechanical";
                gMEP.mlCode = "globalCaptionMechanical";
                result.Groups.Add(gMEP);

                // This group's Name is "Room Number", the same text as the Room Number field
                // defined further down; groups and fields are kept in separate lists, so the
                // shared text does not collide.
                Group g = new Group();
                g.Name = "Room Number";
                g.mlCode = "globalCaptionRoomNumber";
                result.Groups.Add(g);

                Group gCosts = new Group();
                gCosts.Name = "Costs";
                gCosts.mlCode = "globalCaptionCosts";
                result.Groups.Add(gCosts);

                // Common fields
                Field fDocument = new Field();
                fDocument.Name = "Document";
                fDocument.mlCode = "globalCaptionDocument";
                // GroupCollection holds group names, not Group objects; Document and most other
                // common fields are listed under both Architectural and Structural.
                fDocument.GroupCollection = new List<string>();
                fDocument.GroupCollection.Add(gArchitectural.Name);
                fDocument.GroupCollection.Add(gStructural.Name);
                result.Fields.Add(fDocument);

                Field fLevel = new Field();
                fLevel.Name = "Level";
                fLevel.mlCode = "globalCaptionLevel";
                fLevel.GroupCollection = new List<string>();
                fLevel.GroupCollection.Add(gArchitectural.Name);
                fLevel.GroupCollection.Add(gStructural.Name);
                result.Fields.Add(fLevel);

                // Department, Room Name and Room Number go under Architectural and the Room Number
                // group, not Structural.
                Field fDepartment = new Field();
                fDepartment.Name = "Department";
                fDepartment.mlCode = "globalCaptionDepartment";
                fDepartment.GroupCollection = new List<string>();
                fDepartment.GroupCollection.Add(gArchitectural.Name);
                fDepartment.GroupCollection.Add(g.Name);
                result.Fields.Add(fDepartment);

                Field fRoomName = new Field();
                fRoomName.Name = "Room Name";
                fRoomName.mlCode = "globalCaptionRoomName";
                fRoomName.GroupCollection = new List<string>();
                fRoomName.GroupCollection.Add(gArchitectural.Name);
                fRoomName.GroupCollection.Add(g.Name);
                result.Fields.Add(fRoomName);

                Field fRoomNumber = new Field();
                fRoomNumber.Name = "Room Number";
                fRoomNumber.mlCode = "globalCaptionRoomNumber";
                fRoomNumber.GroupCollection = new List<string>();
                fRoomNumber.GroupCollection.Add(gArchitectural.Name);
                fRoomNumber.GroupCollection.Add(g.Name);
                result.Fields.Add(fRoomNumber);

                Field fCategory = new Field();
                fCategory.Name = "Category";
                fCategory.mlCode = "globalCaptionCategory";
                fCategory.GroupCollection = new List<string>();
                fCategory.GroupCollection.Add(gArchitectural.Name);
                fCategory.GroupCollection.Add(gStructural.Name);
                result.Fields.Add(fCategory);

                Field fFamily = new Field();
                fFamily.Name = "Family";
                fFamily.mlCode = "globalCaptionFamily";
                fFamily.GroupCollection = new List<string>();
                fFamily.GroupCollection.Add(gArchitectural.Name);
                fFamily.GroupCollection.Add(gStructural.Name);
                result.Fields.Add(fFamily);

                Field fType = new Field();
                fType.Name = "Type";
                fType.mlCode = "globalCaptionType";
                fType.GroupCollection = new List<string>();
                fType.GroupCollection.Add(gArchitectural.Name);
                fType.GroupCollection.Add(gStructural.Name);
                result.Fields.Add(fType);

                Field fPhase = new Field();
                fPhase.Name = "Phase";
                fPhase.mlCode = "globalCaptionPhase";
                fPhase.GroupCollection = new List<string>();
                fPhase.GroupCollection.Add(gArchitectural.Name);
                fPhase.GroupCollection.Add(gStructural.Name);
                result.Fields.Add(fPhase);

                Field fMark = new Field();
                fMark.Name = "Mark";
                fMark.mlCode = "globalCaptionMark";
                fMark.GroupCollection = new List<string>();
                fMark.GroupCollection.Add(gArchitectural.Name);
                fMark.GroupCollection.Add(gStructural.Name);
                result.Fields.Add(fMark);

                Field fId = new Field();
                fId.Name = "Id";
                fId.mlCode = "globalCaptionId";
                fId.GroupCollection = new List<string>();
                fId.GroupCollection.Add(gArchitectural.Name);
                fId.GroupCollection.Add(gStructural.Name);
                result.Fields.Add(fId);

                // Functionality is the one common field listed only under Architectural.
                Field fFunctionality = new Field();
                fFunctionality.Name = "Functionality";
                fFunctionality.mlCode = "globalCaptionFunctionality";
                fFunctionality.GroupCollection = new List<string>();
                fFunctionality.GroupCollection.Add(gArchitectural.Name);
                result.Fields.Add(fFunctionality);


                // The four host fields follow the same Architectural plus Structural pattern as
                // the element fields above them.
                Field fHostFamily = new Field();
                fHostFamily.Name = "Host Family";
                fHostFamily.mlCode = "globalCaptionHostFamily";
                fHostFamily.GroupCollection = new List<string>();
                fHostFamily.GroupCollection.Add(gArchitectural.Name);
                fHostFamily.GroupCollection.Add(gStructural.Name);
                result.Fields.Add(fHostFamily);


                Field fHostType = new Field();
                fHostType.Name = "Host Type";
                fHostType.mlCode = "globalCaptionHostType";
                fHostType.GroupCollection = new List<string>();
                fHostType.GroupCollection.Add(gArchitectural.Name);
                fHostType.GroupCollection.Add(gStructural.Name);
                result.Fields.Add(fHostType);

                Field fHostMark = new Field();
                fHostMark.Name = "Host Mark";
                fHostMark.mlCode = "globalCaptionHostMark";
                fHostMark.GroupCollection = new List<string>();
                fHostMark.GroupCollection.Add(gArchitectural.Name);
                fHostMark.GroupCollection.Add(gStructural.Name);
                result.Fields.Add(fHostMark);

                Field fHostId = new Field();
                fHostId.Name = "Host ID";
                fHostId.mlCode = "globalCaptionHostID";
                fHostId.GroupCollection = new List<string>();
                fHostId.GroupCollection.Add(gArchitectural.Name);
                fHostId.GroupCollection.Add(gStructural.Name);
                result.Fields.Add(fHostId);


                // MEP Fields
                Field fSpaceName = new Field();
                // Space, zone, system and section fields belong only to the group named
                // "Mechanical".
                fSpaceName.Name = "Space Name";
                fSpaceName.mlCode = "globalCaptionSpaceName";
                fSpaceName.GroupCollection = new List<string>();
                fSpaceName.GroupCollection.Add(gMEP.Name);
                result.Fields.Add(fSpaceName);

                Field fSpaceNumber = new Field();
                fSpaceNumber.Name = "Space Number";
                fSpaceNumber.mlCode = "globalCaptionSpaceNumber";
                fSpaceNumber.GroupCollection = new List<string>();
                fSpaceNumber.GroupCollection.Add(gMEP.Name);
                result.Fields.Add(fSpaceNumber);

                Field fZoneName = new Field();
                fZoneName.Name = "Zone Name";
                fZoneName.mlCode = "globalCaptionZoneName";
                fZoneName.GroupCollection = new List<string>();
                fZoneName.GroupCollection.Add(gMEP.Name);
                result.Fields.Add(fZoneName);

                Field fSystemType = new Field();
                fSystemType.Name = "System Type";
                fSystemType.mlCode = "globalCaptionSystemType";
                fSystemType.GroupCollection = new List<string>();
                fSystemType.GroupCollection.Add(gMEP.Name);
                result.Fields.Add(fSystemType);

                Field fSystemName = new Field();
                fSystemName.Name = "System Name";
                fSystemName.mlCode = "globalCaptionSystemName";
                fSystemName.GroupCollection = new List<string>();
                fSystemName.GroupCollection.Add(gMEP.Name);
                result.Fields.Add(fSystemName);

                Field fSection = new Field();
                fSection.Name = "Section";
                fSection.mlCode = "globalCaptionSection";
                fSection.GroupCollection = new List<string>();
                fSection.GroupCollection.Add(gMEP.Name);
                result.Fields.Add(fSection);

                // Cost Parameters


                Field fBID_Phase = new Field();
                // Cost fields belong only to the Costs group; like every field name, these are
                // compared with exact, case-sensitive string equality in
                // CheckFilterSelected4Delete.
                fBID_Phase.Name = "BID_Phase";
                fBID_Phase.mlCode = "globalCaptionBID_Phase";
                fBID_Phase.GroupCollection = new List<string>();
                fBID_Phase.GroupCollection.Add(gCosts.Name);
                result.Fields.Add(fBID_Phase);

                Field fBID_Keynote = new Field();
                fBID_Keynote.Name = "BID_Keynote";
                fBID_Keynote.mlCode = "globalCaptionBID_Keynote";
                fBID_Keynote.GroupCollection = new List<string>();
                fBID_Keynote.GroupCollection.Add(gCosts.Name);
                result.Fields.Add(fBID_Keynote);

                // The filter is handed out before the saved selection is read, so a failure while
                // reading or writing the selection still leaves the caller with a complete
                // catalogue.
                filter = result;
                try
                {
                    // Any exception from DeserializeSelected is treated the same as having no
                    // saved selection.
                    filterSelected = filter.DeserializeSelected();
                }
                catch
                {
                    filterSelected = null;
                }
                // Fallback selection: only the "Level" field and no groups. It is passed to
                // SerializeSelected right away, so a later call can deserialize it instead of
                // rebuilding it.
                if (filterSelected == null)
                {
                    filterSelected = new ElementFilterSelected();
                    filterSelected.Fields = new List<string>();
                    filterSelected.Groups = new List<string>();
                    filterSelected.Fields.Add("Level");
                    filter.SerializeSelected(filterSelected);
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the names of selected fields that have no entry in SelectedParameters with the
        /// same Name, in the order of the saved selection. For example, if the saved fields are
        /// {"Level", "Mark"} and the parameters are named {"Level", "Area"}, the result is
        /// ["Mark"]. Every field is checked against every parameter.
        /// </summary>
        public List<string> CheckFilterSelected4Delete(List<ParameterInfo> SelectedParameters)
        {
            List<string> result = new List<string>();
            ElementFilter filter;
            ElementFilterSelected filterSelected;
            // Each call rebuilds the whole catalogue and re-reads the saved selection through
            // GetFilter, so the check always uses the current saved state, not a cached copy.
            GetFilter(out filter, out filterSelected);

            foreach (var field in filterSelected.Fields)
            {
                // Set when any parameter name matches; the inner loop stops at the first match.
                bool ex = false;

                foreach (var selectedParam in SelectedParameters)
                {
                    // Plain string equality, so the comparison is ordinal and case-sensitive:
                    // "level" does not match "Level".
                    if (selectedParam.Name == field)
                    {
                        ex = true;
                        break;
                    }

                }
                if (ex == false)
                {
                    result.Add(field);
                }

            }

            return result;
        }


        /// <summary>
        /// Declared with new, so it hides the base class's static member of the same name; a call
        /// written as BidBrowserControler.EnableElementDeleteMenu still reaches the base version.
        /// The item ends up enabled only if at least one row is selected and every selected row
        /// holds an ElementInfoCS with a non-null Element whose document is the active UI document.
        /// For example, selecting two rows where the second has an element from another document
        /// leaves the item disabled.
        /// </summary>
        new public static void EnableElementDeleteMenu(ref ToolStripMenuItem menuItem, DataGridView dataGridView, Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            try
            {

                // Disabling first means that an early return or an exception caught below always
                // leaves the item disabled.
                menuItem.Enabled = false;
                if (dataGridView.SelectedRows.Count == 0)
                {
                    menuItem.Enabled = false;
                    return;
                }

                foreach (DataGridViewRow row in dataGridView.SelectedRows)
                {
                    // The element object is read from the cell in the column named by
                    // GlobalConstantsBid.AGAElementHid_ParameterName; because of the as cast, a
                    // value of any other type becomes null and disables the item instead of
                    // throwing.
                    ElementInfoCS elInfoCS = row.Cells[GlobalConstantsBid.AGAElementHid_ParameterName].Value as ElementInfoCS;
                    if (elInfoCS == null || elInfoCS.Element == null)
                    {
                        menuItem.Enabled = false;
                        return;
                    }


                    // Elements whose document DocumentManager does not report as the active UI
                    // document disable the item, even if every other selected row qualifies.
                    if (DocumentManager.IsActiveUIDocument(commandData.Application, elInfoCS.Element.Document) == false)
                    {
                        menuItem.Enabled = false;
                        return;
                    }

                }
                // Reached only after every selected row has passed both checks.
                menuItem.Enabled = true;

            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, and the item keeps the disabled state
                // set at the start.
                DebugUtilities.WriteLine(" EnableElementDeleteMenu  " , e);
            }
        }


    }

}
