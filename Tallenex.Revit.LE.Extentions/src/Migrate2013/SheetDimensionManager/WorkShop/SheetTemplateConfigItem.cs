/*
 * Holds the chosen template sheet, persisted to SheetTemplate.xml as an integer id, a unique id, a
 * sheet number and a display name. It follows the same load, Init and lookup cycle as the schedule
 * configuration, with two differences. It lists only sheets that
 * AssemblyViewConfigItem.GetViewType reports as AssemblyViewType.Sheet. When the stored id doesn't
 * resolve, it matches on sheet number rather than name. Choosing the invalid id clears the sheet
 * number.
 */
using System.Collections.Generic;
using System.Linq;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop.VM;
using System.Xml.Serialization;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop
{
	public class SheetTemplateConfigItem
	{
		Document _doc;
		public void Persist()
		{
			try
			{           
				ApplicationData.SerializeXml(this, "SheetTemplate.xml");
			}catch {}
		}
		/// <summary>
		/// Gets the configuration info.
		/// </summary>
		/// <param name="doc">The doc.</param>
		public static SheetTemplateConfigItem GetConfig(Document doc)
		{
			try {
				var value = ApplicationData.DeserializeXml(
					typeof(SheetTemplateConfigItem), "SheetTemplate.xml") as SheetTemplateConfigItem;
				if (value != null) { value.Init(doc); return value; }
			} catch {}

			var newSet = new SheetTemplateConfigItem();
			newSet.InitDefault();
			newSet.Init(doc);
			return newSet;
		}
		public void InitDefault()
		{
			// Only the name is set, while SheetNumber stays empty and the id -1. GetTemplate looks
			// up by id and number, not by this name.
			this.SheetTemplateName = "Framing Assembly  -  extended schedule";
		}

		public string SheetNumber
		{
			get { return _sheetNumber; }
			set { _sheetNumber = value; }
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
				if (value != null)
				{
					SheetTemplateID = value.IntegerValue;
					// Choosing no template clears SheetNumber, so the number fallback in
					// GetTemplate can't find the previously chosen sheet.
					if (value.Equals(ElementId.InvalidElementId)) { SheetNumber = ""; }
					// _doc is set only by Init, so a call from the constructor refreshes nothing.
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
		string _sheetNumber = "";
		public SheetTemplateConfigItem() { }
		public SheetTemplateConfigItem(ElementId sheetTemplateTypeId)
		{
			this.SheetTemplateId = sheetTemplateTypeId;
		}
		public void UpdateTypeInfo(Autodesk.Revit.DB.Document doc)
		{
			try
			{
				var item = ElementInfoCS.GetElement(doc, SheetTemplateId) as ViewSheet;
				if (item != null)
				{
					this.SheetTemplateUID = item.UniqueId;
					this.SheetNumber = item.SheetNumber;
					// The name is a display label: number A101 and name Frame give "A101 - Frame".
					// Because it no longer equals the sheet's own name, the fallback match uses
					// SheetNumber instead.
					this.SheetTemplateName = item.SheetNumber + " - " + item.Name;
				}
			}
			catch { }

		}
		List<ElementIdAndNameAndNumber> _allTeplates;
		[XmlIgnore]
		public List<ElementIdAndNameAndNumber> AllTemplates
		{
			get { return _allTeplates; }
			set { _allTeplates = value; }
		}

		internal ViewSheet GetTemplate(Document doc)
		{
			try
			{
				var temp = ElementInfoCS.GetElement(doc, this.SheetTemplateId) as ViewSheet;
				if (temp != null) { return temp; }
				// Falls back to the first listed sheet with the stored number. No match, or no
				// list, throws inside the try and gives null.
				return ElementInfoCS.GetElement(doc, this.AllTemplates.Find(
					x => x.Number == this.SheetNumber).ElementID) as ViewSheet;
			}
			catch { }
			return null;
		}

		public void Init(Autodesk.Revit.DB.Document doc)
		{
			this._doc = doc;
			var vss = FilteredElementCollectorUtilities.GetElementsOfClass(doc, typeof(ViewSheet));
			List<ViewSheet> list = new List<ViewSheet>();
			if (vss != null && vss.Count > 0)
			{
                try
                {
                    // A failed cast leaves the list empty, so only the no-template entry is
                    // offered.
                    list = vss.Cast<ViewSheet>().ToList();
                }
                catch { }
			}
			this.AllTemplates = new List<ElementIdAndNameAndNumber>();
			if (list != null && list.Count > 0)
			{
				foreach (var t in list)
				{
					// Only sheets for which GetViewType returns AssemblyViewType.Sheet become
					// choices.
					if (AssemblyViewConfigItem.GetViewType(t) == AssemblyViewType.Sheet)
					{						
						this.AllTemplates.Add(new ElementIdAndNameAndNumber(t));
					}
				}
			}
			// Added whether or not any sheet qualified, then sorted by Name with the others.
			this.AllTemplates.Add(new ElementIdAndNameAndNumber(ElementId.InvalidElementId, "-- No Template --"));
			this.AllTemplates = this.AllTemplates.OrderBy(x => x.Name).ToList();
		}
	}
}
