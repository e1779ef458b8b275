/*
 * Holds the XML-serialized field and group choices for an element filter. ElementFilter has a
 * SerializationName that keys two stored files: the checked selection under that name and the full
 * list of items under the same name with an "all_" prefix. Both files hold ElementFilterSelected
 * objects built from ListView items whose Tag holds the stored string. GroupUtils goes the other
 * way: it maps the selected field captions back through the filter's fields and groups to a
 * combined ElementFieldGroups flag value.
 */
using System;
using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.Utilities;
using System.Windows.Forms;
using Tallenex.Mui;
using Autodesk.Revit.UI;
namespace Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations
{
    /// <summary>
    /// One selectable field. The selection matches it by the localized text of mlCode, and
    /// GroupCollection[0] names the group that it belongs to.
    /// </summary>
    public class Field
    {
        public string Name;
        public string Caption;
        public string mlCode;
        public string Group;
        public List<string> GroupCollection;
        public List<FieldOrderParameter> fieldOrderIndex = new List<FieldOrderParameter>();
    }

    public class Group
    {
        public string Name;
        public string mlCode;
    }

    /// <summary>
    /// The stored form of a filter. Fields and Groups hold item Tags, and Indexes holds the list
    /// positions of the checked fields, in the same order as Fields.
    /// </summary>
    public class ElementFilterSelected
    {
        public string UID;
        public string ConfigurationName;
        public List<string> Fields;
        public List<string> Groups;
        /// <summary>
        /// Only the checked-items serializer fills this list. SerializeAllFields leaves it null.
        /// </summary>
        public List<int> Indexes;
        /// <summary>
        /// Количество скрытых столбцов на новой панели формы
        /// </summary>
        public int HiddenColumnsCount;

        /// <summary>
        /// Reads the file, changes only ConfigurationName and writes it back in place. If the read
        /// fails or yields null, the exception is logged and the file is left unchanged.
        /// </summary>
        public static void SetConfigurationName(string fullFileName, string configurationName)
        {
            try
            {
                ElementFilterSelected efs = Serializer.DeserializeXml(typeof(ElementFilterSelected), fullFileName) as ElementFilterSelected;

                efs.ConfigurationName = configurationName;

                Serializer.SerializeXml(efs, fullFileName);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetConfigurationName(string fullFileName, string configurationName)  ", ex);
            }
        }

        /// <summary>
        /// Does the same read-modify-write as SetConfigurationName, but for UID. Its log message
        /// reuses that method's label.
        /// </summary>
        public static void SetConfigurationUID(string fullFileName, string configurationUID)
        {
            try
            {
                ElementFilterSelected efs = Serializer.DeserializeXml(typeof(ElementFilterSelected), fullFileName) as ElementFilterSelected;

                efs.UID = configurationUID;

                Serializer.SerializeXml(efs, fullFileName);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetConfigurationName(string fullFileName, string configurationName)  ", ex);
            }
        }

        /// <summary>
        /// Returns null when the file can't be read or holds no object, and logs read errors
        /// instead of throwing them.
        /// </summary>
        public static ElementFilterSelected DeserializeXml(string fullFileName)
        {
            try
            {
                var obj = Serializer.DeserializeXml(typeof(ElementFilterSelected), fullFileName);
                if (obj != null)
                    return obj as ElementFilterSelected;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeserializeXml(string fullFileName)  ", ex);
            }
            return null;
        }

    }

    /// <summary>
    /// Fields and Groups describe everything that can be chosen, and SerializationName names the
    /// files through ApplicationData. Selection is excluded from XML output.
    /// </summary>
    public class ElementFilter
    {
        public string SerializationName;
        public List<Field> Fields;
        public List<Group> Groups;
        [System.Xml.Serialization.XmlIgnore]
        public ElementFilterSelected Selection;

        public void Save()
        {
        }

        /// <summary>
        /// Does not read the file. It only records the name, so Fields and Groups stay null until
        /// something assigns them.
        /// </summary>
        public static ElementFilter Load(string filename)
        {
            ElementFilter filter = new ElementFilter();

            filter.SerializationName = filename;

            return filter;
        }

        /// <summary>
        /// Linear search by exact Name that returns the first match, or null if there is none. It
        /// throws if Fields is null, and GetGroup behaves the same way for Groups.
        /// </summary>
        public Field GetField(string name)
        {
            foreach (Field field in Fields)
            {
                if (field.Name == name)
                    return field;
            }
            return null;
        }

        public Group GetGroup(string name)
        {
            foreach (Group group in Groups)
            {
                if (group.Name == name)
                    return group;
            }
            return null;
        }

        /// <summary>
        /// Read errors are logged and give null, unlike DeserializeAllFields, which lets exceptions
        /// reach the caller.
        /// </summary>
        public ElementFilterSelected DeserializeSelected()
        {
            try
            {
                ElementFilterSelected obj = (ElementFilterSelected)ApplicationData.DeserializeXml(typeof(ElementFilterSelected), SerializationName);

                return obj;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeserializeSelected()  ", ex);
            }
            return null;
        }

        public ElementFilterSelected DeserializeAllFields()
        {
            ElementFilterSelected obj =
                (ElementFilterSelected)ApplicationData.DeserializeXml(typeof(ElementFilterSelected),
                 "all_" + SerializationName);

            return obj;
        }

        /// <summary>
        /// Only checked items are stored. For example, fields checked at positions 0 and 3 give
        /// Fields [tag0, tag3] and Indexes [0, 3]. The Tag of each item must be a string, or the
        /// cast throws.
        /// </summary>
        public void SerializeSelected(ListView listViewFields, ListView listViewGroups)
        {
            ElementFilterSelected obj = new ElementFilterSelected();
            obj.Fields = new List<string>();
            obj.Groups = new List<string>();
            obj.Indexes = new List<int>();

            foreach (ListViewItem lvi in listViewFields.Items)
            {
                if (lvi.Checked)
                {
                    obj.Fields.Add((string)lvi.Tag);
                    obj.Indexes.Add(lvi.Index);
                }
            }

            foreach (ListViewItem lvi in listViewGroups.Items)
            {
                if (lvi.Checked)
                {
                    obj.Groups.Add((string)lvi.Tag);
                }
            }

            ApplicationData.SerializeXml(obj, SerializationName);
        }

        public void SerializeSelected(ElementFilterSelected filterSelected)
        {
            ApplicationData.SerializeXml(filterSelected, SerializationName);
        }

        /// <summary>
        /// Stores every item whether or not it is checked, under the "all_" name, so it can be read
        /// back alongside the checked-only file.
        /// </summary>
        public void SerializeAllFields(ListView listViewFields, ListView listViewGroups)
        {
            ElementFilterSelected obj = new ElementFilterSelected();
            obj.Fields = new List<string>();
            obj.Groups = new List<string>();

            foreach (ListViewItem lvi in listViewFields.Items)
            {
                obj.Fields.Add((string)lvi.Tag);
            }

            foreach (ListViewItem lvi in listViewGroups.Items)
            {
                obj.Groups.Add((string)lvi.Tag);
            }


            ApplicationData.SerializeXml(obj, "all_" + SerializationName);
        }

    }

    static public class GroupUtils
    {

        /// <summary>
        /// For each selected caption, finds the filter fields whose localized mlCode equals it. It
        /// takes the first field's first group name, finds the groups with that Name, and ORs in
        /// the flag for the first group's localized caption. The result starts as Common, so Common
        /// is always set. Any exception, such as a null Groups list, ends the loop and returns the
        /// flags gathered so far.
        /// </summary>
        public static ElementInfoCS.ElementFieldGroups GetAgregattedGroupsFromFields(ElementFilterSelected elementFilterSelected, ElementFilter elementFilter)
        {
            ElementInfoCS.ElementFieldGroups agregatedFieldGroup = ElementInfoCS.ElementFieldGroups.Common;
            try
            {
                foreach (var selectFieldName in elementFilterSelected.Fields)
                {
                    // Matching is done on localized text, so the selected captions must be in the
                    // same language as the current Localization strings. A field whose lookup
                    // throws is skipped.
                    var curConfigFields = new List<Field>();
                    if (elementFilter.Fields != null)
                        foreach (var field in elementFilter.Fields)
                            if (field != null && field.mlCode != null)
                                try
                                {
                                    if (Localization.GetString(field.mlCode) == selectFieldName)
                                        curConfigFields.Add(field);
                                }
                                catch
                                {
                                }
                    // Fields with no match or no group name add nothing.
                    if (curConfigFields.Count == 0 || curConfigFields[0].GroupCollection == null || curConfigFields[0].GroupCollection.Count == 0)
                        continue;
                    var curConfigGroups = new List<Group>();
                    foreach (var group in elementFilter.Groups)
                        if (group != null && group.Name != null && curConfigFields[0].GroupCollection[0] != null && group.mlCode != null && (group.Name == curConfigFields[0].GroupCollection[0]))
                            curConfigGroups.Add(group);
                    if (curConfigGroups == null || curConfigGroups.Count == 0)
                        continue;
                    string curLocatisedName = Localization.GetString(curConfigGroups[0].mlCode);
                    GetAgregattedGroupFromGroupName(ref agregatedFieldGroup, curLocatisedName);
                }
            }
            catch { }
            return agregatedFieldGroup;
        }
        /// <summary>
        /// Compares the name with each known localized group caption and ORs in every flag whose
        /// caption matches. For example, with Common already set, the Architectural caption gives
        /// Common | Architectural. An unknown name leaves the value unchanged.
        /// </summary>
        public static void GetAgregattedGroupFromGroupName(ref ElementInfoCS.ElementFieldGroups agregatedFieldGroup, string groupName)
        {
            if (groupName == Localization.GetString("globalCaptionArchitectural"))
                agregatedFieldGroup = agregatedFieldGroup | ElementInfoCS.ElementFieldGroups.Architectural;
            if (groupName == Localization.GetString("globalCaptionCommon"))
                agregatedFieldGroup = agregatedFieldGroup | ElementInfoCS.ElementFieldGroups.Common;
            if (groupName == Localization.GetString("globalCaptionHost"))
                agregatedFieldGroup = agregatedFieldGroup | ElementInfoCS.ElementFieldGroups.Host;
            if (groupName == Localization.GetString("globalCaptionMechanical"))
                agregatedFieldGroup = agregatedFieldGroup | ElementInfoCS.ElementFieldGroups.Mechanical;
            if (groupName == Localization.GetString("globalCaptionCosts"))
                agregatedFieldGroup = agregatedFieldGroup | ElementInfoCS.ElementFieldGroups.Cost;
            if (groupName == Localization.GetString("globalCaptionAssembly"))
                agregatedFieldGroup = agregatedFieldGroup | ElementInfoCS.ElementFieldGroups.Assembly;

        }
    }
}
