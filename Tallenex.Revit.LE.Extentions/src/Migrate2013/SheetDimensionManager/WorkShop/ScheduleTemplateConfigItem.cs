/*
 * Holds the chosen schedule view for a part list, persisted to PartListTemplate.xml as an integer
 * id, a unique id and a name. GetConfig loads the saved settings or falls back to a default name.
 * In both cases Init binds the document and fills AllTemplates with the document's schedules plus
 * a no-template entry. GetTemplate then resolves the selection against a document by id, falling
 * back to name. Errors in loading, saving and lookup are swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop.VM;
using System.Xml.Serialization;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop
{
	public class ScheduleTemplateConfigItem
    {
        /// <summary>
        /// Set only by Init and used when SheetTemplateId is assigned.
        /// </summary>
        Document _doc;
		public void Persist()
		{
			try
			{
				ApplicationData.SerializeXml(this, "PartListTemplate.xml");
			}catch { }
		}
		/// <summary>
		/// Gets the configuration info.
		/// </summary>
		/// <param name="doc">The doc.</param>
		public static ScheduleTemplateConfigItem GetConfig(Document doc)
		{
			try {
				var value = ApplicationData.DeserializeXml(
					typeof(ScheduleTemplateConfigItem), "PartListTemplate.xml") as ScheduleTemplateConfigItem;
				// The XML carries only the plain fields, so Init must run to attach the document
				// and rebuild the ignored list.
				if (value != null) { value.Init(doc); return value; }
			} catch {}

			var newSet = new ScheduleTemplateConfigItem();
			newSet.InitDefault();
			newSet.Init(doc);
			return newSet;
		}

		public void InitDefault()
		{
			// Only the name is set and the id stays -1. Resolution therefore depends on the name
			// fallback in GetTemplate whenever id -1 finds no schedule.
			this.SheetTemplateName = "Framing Assembly  -  extended schedule";
		}

		public string SheetTemplateUID
		{
			get { return _sheetTemplateUID; }
			set { _sheetTemplateUID = value; }
		}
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
				// Refreshes the UID and name from _doc. Before Init, or when called from the id
				// constructor, _doc is unset and nothing is refreshed.
				if (value != null)
				{
					SheetTemplateID = value.IntegerValue;
					UpdateTypeInfo(_doc);
				}
			}
		}
		public string SheetTemplateName
		{
			get { return _sheetTemplateName; }
			set { _sheetTemplateName = value; }
		}
		string _sheetTemplateUID = "";
		int _sheetTemplateID = -1;
		string _sheetTemplateName = "";
		public ScheduleTemplateConfigItem() { }
		public ScheduleTemplateConfigItem(ElementId sheetTemplateTypeId)
		{
			this.SheetTemplateId = sheetTemplateTypeId;
		}
		/// <summary>
		/// The name is overwritten with the schedule's current name, so a later name fallback
		/// matches it.
		/// </summary>
		public void UpdateTypeInfo(Autodesk.Revit.DB.Document doc)
		{
			try
			{
				var item = ElementInfoCS.GetElement(doc, SheetTemplateId) as ViewSchedule;
				if (item != null)
				{
					this.SheetTemplateUID = item.UniqueId;
					this.SheetTemplateName = item.Name;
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
				// The stored id may not name a schedule in doc. In that case the first
				// AllTemplates entry with the same name is used; no match throws inside the try
				// and yields null.
				var temp = ElementInfoCS.GetElement(doc, this.SheetTemplateId) as ViewSchedule;
				if (temp != null) { return temp; }
				return ElementInfoCS.GetElement(doc, this.AllTemplates.Find(
					x => x.Name == this.SheetTemplateName).ElementID) as ViewSchedule;
			}
			catch { }
			return null;
		}

        public void Init(Autodesk.Revit.DB.Document doc)
		{
			this._doc = doc;
			var vss = FilteredElementCollectorUtilities.GetElementsOfClass(doc, typeof(ViewSchedule));
			List<ViewSchedule> list = new List<ViewSchedule>();
			if (vss != null && vss.Count > 0)
			{
                try
                {
                    // A failed cast leaves the list empty, so only the no-template entry remains.
                    list = vss.Cast<ViewSchedule>().ToList();
                }
                catch { }
			}
			this.AllTemplates = new List<ElementIdAndName>();
			if (list != null && list.Count > 0)
			{
                foreach (var t in list)
                {
                    // Schedules with a blank name, and those whose ViewName starts with the
                    // revision-schedule prefix, are kept out of the choices.
                    if (!String.IsNullOrWhiteSpace(t.Name) && !t.ViewName.StartsWith(@"<Revision Schedule>"))
                    {
                        this.AllTemplates.Add(new ElementIdAndName(t.Id, t.Name));
                    }
                }
			}
			// Added unconditionally, so the list has at least one entry even in a document without
			// schedules. It is then sorted by name together with the rest.
			this.AllTemplates.Add(new ElementIdAndName(ElementId.InvalidElementId, "-- No Template --"));
			this.AllTemplates = this.AllTemplates.OrderBy(x => x.Name).ToList();
		}
    }
}
