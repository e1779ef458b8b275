/*
 * Holds the column, grouping and option settings for the room data views as four lists of
 * zaltezaDataGridCheckBox entries. Each entry pairs a Name, an mlCode passed to
 * Mui.Localization.GetString, and a Checked flag. A configuration is loaded from XML through
 * ApplicationData.DeserializeXml, or built from defaults and written back with Serialize. It is
 * then applied to a form: SetDatagrid shows or hides grid columns named after Rooms and
 * WallSegments entries, and SetCheckBoxes fills the matching check boxes. The checked grouping
 * fields then drive the sort string and row filters for grouped data, while SetShowRoomDataMenu is
 * a separate test on a Revit selection.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using System.Data;

using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Controls;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.RoomData.HellperClasses
{
    public class RoomsData
    {
        /// <summary>
        /// Entries are matched by Name against grid columns and form controls, so a Name must equal
        /// the column or control name for its setting to take effect.
        /// </summary>
        public List<zaltezaDataGridCheckBox> Rooms;
        public List<zaltezaDataGridCheckBox> WallSegments;
        public List<zaltezaDataGridCheckBox> GroupingFields;
        public List<zaltezaDataGridCheckBox> Properties;
        /// <summary>
        /// The parameterless constructor leaves all four lists null. The Add methods create a list
        /// on first use, but SetDatagrid, SetCheckBoxes, GetGroupingFieldsSortString, GetRowFilter
        /// and GetGroupingFieldsNames iterate the lists directly and need them non-null.
        /// </summary>
        public RoomsData()
        {
        }

        /// <summary>
        /// With init true all four lists start empty; with false the result matches the
        /// parameterless constructor.
        /// </summary>
        public RoomsData(bool init)
        {
            if (init)
            {
                Rooms = new List<zaltezaDataGridCheckBox>();
                WallSegments = new List<zaltezaDataGridCheckBox>();
                GroupingFields = new List<zaltezaDataGridCheckBox>();
                Properties = new List<zaltezaDataGridCheckBox>();
            }
        }
        /// <summary>
        /// An exception during deserialization returns null whatever initNew is. A null result is
        /// replaced by an instance with empty lists only when initNew is true. The default file
        /// name is the one Serialize() writes.
        /// </summary>
        public static RoomsData init(bool initNew, string fileName = "_RoomData.xml")
        {
            RoomsData roomsData = new RoomsData();
            try
            {
                // The starting instance only supplies the type; it is replaced by the result, and
                // the "as" cast turns content that is not a RoomsData into null.
                roomsData = ApplicationData.DeserializeXml(roomsData.GetType(), fileName) as RoomsData;
            }
            catch (Exception)
            {
                return null;
            }
            if ((roomsData == null) && initNew)
                roomsData = new RoomsData(true);
            return roomsData;
        }


        /// <summary>
        /// Loads the compact configuration from _RoomDataCompact.xml. When that gives null, after a
        /// missing file or a read error, it builds the defaults below and saves them, so later
        /// calls read the file instead, and edits to that file override these defaults.
        /// </summary>
        public static RoomsData GetRoomDataConfigurationCompact()
        {
            RoomsData roomsData = RoomsData.init(false, "_RoomDataCompact.xml");
            if (roomsData == null)
            {
                roomsData = new RoomsData(true);

                // Every Rooms entry starts checked, so all these columns stay visible until the
                // saved file says otherwise.
                roomsData.AddRoom("RoomId", "globalCaptionRoomId", true);
                roomsData.AddRoom("RoomNumber", "labelRoomWallSegmentNumber", true);
                roomsData.AddRoom("RoomUnboundedHeight", "labelRoomWallSegmentHeight", true);
                roomsData.AddRoom("AreaBrutto", "globalCaptionAreaBrutto", true);
                roomsData.AddRoom("AreaNetto", "globalCaptionAreaNetto", true);
                roomsData.AddRoom("Perimeter", "labelRoomWallSegmentLength", true);
                roomsData.AddRoom("Material", "globalCaptionMaterial", true);
                roomsData.AddRoom("WallId", "globalCaptionWallId", true);
                roomsData.AddRoom("RoomLevel", "globalCaptionRoomLevel", true);
                roomsData.AddRoom("RoomDepartment", "globalCaptionRoomDepartment", true);
                roomsData.AddRoom("RoomName", "globalCaptionRoomName", true);

                roomsData.AddWallSegment("RoomArea", "globalCaptionRoomArea", true);
                roomsData.AddWallSegment("RoomVolume", "globalCaptionRoomVolume", true);

                // Only "None" starts checked among the grouping fields. RoomLevel and RoomName
                // also appear in Rooms, which is why SetCheckBoxes looks up grouping controls with
                // a prefix.
                roomsData.AddGroupingField("None", "globalCaptionNone", true);
                roomsData.AddGroupingField("RoomLevel", "globalCaptionRoomLevel", false);
                roomsData.AddGroupingField("RoomDepartment", "globalCaptionRoomDepartment", false);
                roomsData.AddGroupingField("RoomName", "globalCaptionRoomName", false);
                roomsData.AddGroupingField("RoomNumber", "globalCaptionRoomNumber", false);

                // The single property entry starts unchecked and is read back by name through
                // GetPropertyValue.
                roomsData.AddProperty("CurtainWallAsWindow", "globalCaptionCurtainWallAsWindow", false);

                roomsData.Serialize("_RoomDataCompact.xml");
            }
            return roomsData;
        }

        /// <summary>
        /// Each Add method appends without checking for an existing Name, so adding a Name twice
        /// gives two entries, and the name lookups below only ever see the first.
        /// </summary>
        public void AddRoom(string Name, string mlCode, bool Checked)
        {
            if (Rooms == null)
                Rooms = new List<zaltezaDataGridCheckBox>();
            zaltezaDataGridCheckBox checkBox = new zaltezaDataGridCheckBox(Name, mlCode, Checked);
            Rooms.Add(checkBox);
        }
        public void AddWallSegment(string Name, string mlCode, bool Checked)
        {
            if (WallSegments == null)
                WallSegments = new List<zaltezaDataGridCheckBox>();
            zaltezaDataGridCheckBox checkBox = new zaltezaDataGridCheckBox(Name, mlCode, Checked);
            WallSegments.Add(checkBox);
        }
        public void AddGroupingField(string Name, string mlCode, bool Checked)
        {
            if (GroupingFields == null)
                GroupingFields = new List<zaltezaDataGridCheckBox>();
            zaltezaDataGridCheckBox checkBox = new zaltezaDataGridCheckBox(Name, mlCode, Checked);
            GroupingFields.Add(checkBox);
        }
        public void AddProperty(string Name, string mlCode, bool Checked)
        {
            if (Properties == null)
                Properties = new List<zaltezaDataGridCheckBox>();
            zaltezaDataGridCheckBox checkBox = new zaltezaDataGridCheckBox(Name, mlCode, Checked);
            Properties.Add(checkBox);
        }

        /// <summary>
        /// Returns the Checked flag of the first grouping entry whose Name matches exactly, case
        /// included; a null list or no match gives false.
        /// </summary>
        public bool IsGroupingFieldChecked(String Name)
        {
            if (GroupingFields != null)
            {
                foreach (zaltezaDataGridCheckBox cb in GroupingFields)
                {
                    if (cb.Name == Name)
                        return cb.Checked;
                }
            }
            return false;
        }
        /// <summary>
        /// For each Rooms and WallSegments entry that has a same-named column, sets the column's
        /// visibility from Checked and its header from the localized mlCode. Entries without a
        /// column are skipped, and columns without an entry are left unchanged. The ref parameter
        /// is only read.
        /// </summary>
        public void SetDatagrid(ref DataGridView oDataGridView)
        {
            foreach (zaltezaDataGridCheckBox zaltezaDataGridCheckBox in Rooms)
            {
                if (oDataGridView.Columns.Contains(zaltezaDataGridCheckBox.Name))
                {
                    oDataGridView.Columns[zaltezaDataGridCheckBox.Name].Visible = zaltezaDataGridCheckBox.Checked;
                    oDataGridView.Columns[zaltezaDataGridCheckBox.Name].HeaderText = Mui.Localization.GetString(zaltezaDataGridCheckBox.mlCode);
                }
            }
            foreach (zaltezaDataGridCheckBox zaltezaDataGridCheckBox in WallSegments)
            {
                if (oDataGridView.Columns.Contains(zaltezaDataGridCheckBox.Name))
                {
                    oDataGridView.Columns[zaltezaDataGridCheckBox.Name].Visible = zaltezaDataGridCheckBox.Checked;
                    oDataGridView.Columns[zaltezaDataGridCheckBox.Name].HeaderText = Mui.Localization.GetString(zaltezaDataGridCheckBox.mlCode);
                }
            }
        }

        /// <summary>
        /// Searches the whole control tree for each entry and updates a control only when exactly
        /// one match exists and it is a CheckBox, so zero or duplicate matches are ignored.
        /// </summary>
        public void SetCheckBoxes(Form oForm, string groupingFieldsPrefix)
        {
            foreach (zaltezaDataGridCheckBox zaltezaDataGridCheckBox in Rooms)
            {
                Control[] cs = oForm.Controls.Find(zaltezaDataGridCheckBox.Name, true);
                if (cs != null)
                    if (cs.Length == 1)
                        if (cs[0] is CheckBox)
                        {
                            CheckBox checkBox = cs[0] as CheckBox;
                            checkBox.Checked = zaltezaDataGridCheckBox.Checked;
                            checkBox.Text = Mui.Localization.GetString(zaltezaDataGridCheckBox.mlCode);
                        }
            }
            foreach (zaltezaDataGridCheckBox zaltezaDataGridCheckBox in WallSegments)
            {
                Control[] cs = oForm.Controls.Find(zaltezaDataGridCheckBox.Name, true);
                if (cs != null)
                    if (cs.Length == 1)
                        if (cs[0] is CheckBox)
                        {
                            CheckBox checkBox = cs[0] as CheckBox;
                            checkBox.Checked = zaltezaDataGridCheckBox.Checked;
                            checkBox.Text = Mui.Localization.GetString(zaltezaDataGridCheckBox.mlCode);
                        }
            }

            foreach (zaltezaDataGridCheckBox zaltezaDataGridCheckBox in GroupingFields)
            {
                // Grouping entries are found as prefix plus Name, which keeps the grouping check
                // box for "RoomLevel" apart from the Rooms check box named "RoomLevel".
                Control[] cs = oForm.Controls.Find(groupingFieldsPrefix + zaltezaDataGridCheckBox.Name, true);
                if (cs != null)
                    if (cs.Length == 1)
                        if (cs[0] is CheckBox)
                        {
                            CheckBox checkBox = cs[0] as CheckBox;
                            checkBox.Checked = zaltezaDataGridCheckBox.Checked;
                            checkBox.Text = Mui.Localization.GetString(zaltezaDataGridCheckBox.mlCode);
                        }
            }

            foreach (zaltezaDataGridCheckBox zaltezaDataGridCheckBox in Properties)
            {
                Control[] cs = oForm.Controls.Find(zaltezaDataGridCheckBox.Name, true);
                if (cs != null)
                    if (cs.Length == 1)
                        if (cs[0] is CheckBox)
                        {
                            CheckBox checkBox = cs[0] as CheckBox;
                            checkBox.Checked = zaltezaDataGridCheckBox.Checked;
                            checkBox.Text = Mui.Localization.GetString(zaltezaDataGridCheckBox.mlCode);
                        }
            }
        }

        /// <summary>
        /// Writes to the same default file name that init reads when no name is given.
        /// </summary>
        public void Serialize()
        {
            ApplicationData.SerializeXml(this, "_RoomData.xml");
        }
        public void Serialize(string fileName)
        {
            ApplicationData.SerializeXml(this, fileName);
        }
        /// <summary>
        /// Joins the checked grouping names with commas in list order: with RoomLevel and RoomName
        /// checked the loop builds ",RoomLevel,RoomName" and Substring(1) drops the leading comma
        /// to give "RoomLevel,RoomName". No checked entry gives "".
        /// </summary>
        public String GetGroupingFieldsSortString()
        {
            string r = "";
            foreach (zaltezaDataGridCheckBox cb in GroupingFields)
            {
                if (cb.Checked)
                    r = r + "," + cb.Name;
            }
            if (!String.IsNullOrEmpty(r))
                r = r.Substring(1);
            return r;
        }
        /// <summary>
        /// Builds a filter expression that matches dr's values in every checked grouping column; dr
        /// needs a column for each checked Name, or the DataRow indexer throws. DBNull values
        /// become "is NULL" tests, and other values are compared as quoted text after
        /// DataSetUtilities.SqlEncode.
        /// </summary>
        public String GetRowFilter(DataRow dr)
        {
            string r = "";
            foreach (zaltezaDataGridCheckBox cb in GroupingFields)
            {
                if (cb.Checked)
                {
                    if (dr[cb.Name] is DBNull)
                        r = r + " AND [" + cb.Name + "] is NULL ";
                    else
                        r = r + " AND [" + cb.Name + "] = '" + DataSetUtilities.SqlEncode(dr[cb.Name].ToString()) + "'";
                }
            }
            // Each clause begins with the five characters " AND ", which Substring(5) removes from
            // the front: with RoomLevel "L1" and a null RoomName, " AND [RoomLevel] = 'L1' AND
            // [RoomName] is NULL " becomes "[RoomLevel] = 'L1' AND [RoomName] is NULL ". No
            // checked field returns "".
            if (!String.IsNullOrEmpty(r) && r.Length > 4)
                r = r.Substring(5);
            return r;
        }

        /// <summary>
        /// Appends the checked grouping names to the caller's list, which is changed in place, and
        /// returns the whole list as an array. For example, passing ["Code"] with RoomLevel checked
        /// returns ["Code", "RoomLevel"]. A null list starts from empty.
        /// </summary>
        public string[] GetGroupingFieldsNames(List<string> listOfStrings)
        {
            if (listOfStrings == null)
                listOfStrings = new List<string>();

            foreach (zaltezaDataGridCheckBox cb in GroupingFields)
            {
                if (cb.Checked)
                    listOfStrings.Add(cb.Name);
            }
            string[] a = listOfStrings.ToArray();
            return a;
        }

        /// <summary>
        /// Looks a property up by exact Name and returns its Checked flag; a null list or an
        /// unknown name gives false.
        /// </summary>
        public bool GetPropertyValue(String propertyName)
        {
            if (Properties != null)
            {
                foreach (zaltezaDataGridCheckBox cb in Properties)
                {
                    if (cb.Name == propertyName)
                        return cb.Checked;
                }
            }
            return false;
        }

        /// <summary>
        /// True only when the list is non-empty and every element is in the active UI document, has
        /// a category and belongs to the Rooms category. The first element from another document or
        /// without a category returns false at once. With three rooms and one wall, rooms is 3
        /// against a count of 4, so the result is false; an empty list also gives false.
        /// </summary>
        public static bool SetShowRoomDataMenu(List<Element> elements, ExternalCommandData commandData)
        {
            int rooms = 0;
            foreach (Element element in elements)
            {
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, element.Document))
                    return false;
                if (element.Category == null)
                    return false;

                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Rooms)
                    rooms++;
            }
            if (rooms == elements.Count && rooms != 0)
                return true;

            return false;
        }
    }
}
