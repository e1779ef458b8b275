/*
 * Stores which schedule view to use as a template and persists that choice as XML;
 * MaterialTakeOffTemplateConfigItem reuses all of it with a different file. GetConfig loads the
 * saved item, or builds a default that carries only a template name, and on both paths calls Init,
 * which stores the document and fills AllTemplates with the document's schedules plus a "no
 * template" entry. GetTemplate then resolves the choice by integer id first and by name second, so
 * a saved choice still works when its id does not resolve to a schedule but a schedule with the
 * same name exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.WorkShop.VM;
using System.Xml.Serialization;

namespace Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.WorkShop
{
    public class ScheduleTemplateConfigItem
    {
        Document _doc;

        public void Persist()
        {
            try
            {
                // Exceptions while writing are swallowed, so a failed save is not reported to the
                // caller.
                ApplicationData.SerializeXml(this, "PartListTemplate.xml");
            }
            catch { }
        }

        public static ScheduleTemplateConfigItem GetConfig(Document doc)
        {
            try
            {
                ScheduleTemplateConfigItem rv = ApplicationData.DeserializeXml(typeof(ScheduleTemplateConfigItem), "PartListTemplate.xml") as ScheduleTemplateConfigItem;
                if (rv != null)
                {
                    rv.Init(doc);
                    return rv;
                }
            }
            catch { }
            // A read failure, or a file that does not deserialize to this type, falls through to a
            // fresh default item.
            ScheduleTemplateConfigItem d = new ScheduleTemplateConfigItem();
            d.InitDefault();
            // Init runs on both paths, so AllTemplates and the stored document are set before the
            // item is returned.
            d.Init(doc);
            return d;
        }

        public void InitDefault()
        {
            // Only the name is set and SheetTemplateID stays -1, so GetTemplate relies on its name
            // fallback, which compares with ==; the double space must match the schedule name
            // exactly.
            SheetTemplateName = "Framing Assembly  -  extended schedule";
        }

        string _sheetTemplateUID = "";

        public string SheetTemplateUID
        {
            get { return _sheetTemplateUID; }
            set { _sheetTemplateUID = value; }
        }

        /// <summary>
        /// Stays -1 until a schedule is chosen; the ElementId form is excluded from XML, so this
        /// integer is what gets saved.
        /// </summary>
        int _sheetTemplateID = -1;

        public int SheetTemplateID
        {
            get { return _sheetTemplateID; }
            set { _sheetTemplateID = value; }
        }

        [XmlIgnore]
        public ElementId SheetTemplateId
        {
            get { return new ElementId(SheetTemplateID); }
            set
            {
                // Null is ignored; otherwise the integer id is stored and UID and name are
                // refreshed from the document stored by Init.
                if (value != null)
                {
                    SheetTemplateID = value.IntegerValue;
                    UpdateTypeInfo(_doc);
                }
            }
        }

        string _sheetTemplateName = "";

        public string SheetTemplateName
        {
            get { return _sheetTemplateName; }
            set { _sheetTemplateName = value; }
        }

        public ScheduleTemplateConfigItem()
        { 
        }

        public ScheduleTemplateConfigItem(
            ElementId sheetTemplateTypeId
            )
        {
            // Assigned through the property, so the setter's UpdateTypeInfo call runs here, before
            // Init has stored any document.
            SheetTemplateId = sheetTemplateTypeId;
        }

        public void UpdateTypeInfo(Document doc)
        {
            try
            {
                ViewSchedule dt = ElementInfoCS.GetElement(doc, SheetTemplateId) as ViewSchedule;
                if (dt != null)
                {
                    SheetTemplateUID = dt.UniqueId;
                    SheetTemplateName = dt.Name;
                }
            }
            catch { }
        }

        List<ElementIdAndName> _allTeplates;

        [XmlIgnore]
        public List<ElementIdAndName> AllTemplates
        {
            get { return _allTeplates; }
            set { _allTeplates = value; }
        }

        internal ViewSchedule GetTemplate(Document doc)
        {
            try
            {
                ViewSchedule rv = ElementInfoCS.GetElement(doc, SheetTemplateId) as ViewSchedule;
                if (rv != null)
                {
                    return rv;
                }
                // Name fallback; a null AllTemplates or a missing name throws inside the try and
                // ends as a null result.
                return ElementInfoCS.GetElement(doc,
                    AllTemplates.Find(x => x.Name == SheetTemplateName).ElementID) as ViewSchedule;
            }
            catch
            { }
            return null;
        }

        public void Init(Document doc)
        {
            _doc = doc;

            var viewSchedules = FilteredElementCollectorUtilities.GetElementsOfClass(
                doc
                , typeof(ViewSchedule)
                );

            var viewScheduleList
                = new List<ViewSchedule>(); // ViewSchedule List

            if (viewSchedules != null
                && viewSchedules.Count > 0
                )
            {
                try
                {
                    // If any collected element is not a ViewSchedule the cast throws and the list
                    // stays empty.
                    viewScheduleList = viewSchedules.Cast<ViewSchedule>().ToList();
                }
                catch
                {
                }
            }

            AllTemplates
                = new List<ElementIdAndName>();

            if (viewScheduleList != null && viewScheduleList.Count > 0)
            {
                foreach (var v in viewScheduleList)
                {
                    // Schedules with a blank name and revision schedules are left out of the
                    // choices.
                    if (!string.IsNullOrWhiteSpace(v.Name)
                        && !v.ViewName.StartsWith("<Revision Schedule>")
                        )
                    {
                        AllTemplates.Add(
                            new ElementIdAndName(
                                v.Id
                                , v.Name
                                )
                            );
                    }
                }
            }

            // Adds a selectable entry that carries the invalid element id for choosing no
            // template.
            AllTemplates.Add(new ElementIdAndName(ElementId.InvalidElementId, "-- No Template --"));

            // The list is rebuilt sorted by name, with the "no template" entry included in the
            // sort.
            AllTemplates = AllTemplates.OrderBy(x => x.Name).ToList();
        }
    }

    public class MaterialTakeOffTemplateConfigItem : ScheduleTemplateConfigItem
    {
        /// <summary>
        /// The "new" modifier hides the base method instead of overriding it, so a call through a
        /// ScheduleTemplateConfigItem reference still writes PartListTemplate.xml.
        /// </summary>
        new public void Persist()
        {
            try
            {
                ApplicationData.SerializeXml(this, "MaterialTakeOffTemplate.xml");
            }
            catch { }
        }

        new public static MaterialTakeOffTemplateConfigItem GetConfig(Document doc)
        {
            try
            {
                // Deserializes as the derived type from its own file; on failure the default uses
                // the inherited InitDefault, so it starts with the same template name as the part
                // list.
                MaterialTakeOffTemplateConfigItem rv = ApplicationData.DeserializeXml(typeof(MaterialTakeOffTemplateConfigItem), "MaterialTakeOffTemplate.xml") as MaterialTakeOffTemplateConfigItem;
                if (rv != null)
                {
                    rv.Init(doc);
                    return rv;
                }
            }
            catch { }
            MaterialTakeOffTemplateConfigItem d = new MaterialTakeOffTemplateConfigItem();
            d.InitDefault();
            d.Init(doc);
            return d;
        }
    }
}
