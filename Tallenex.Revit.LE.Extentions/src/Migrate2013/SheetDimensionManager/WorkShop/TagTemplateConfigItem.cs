/*
 * Stores the chosen multi-category tag type as an integer ID, a UniqueId and a name, and persists
 * them to "TagTemplate.xml" through ApplicationData. GetConfig loads that file, or falls back to
 * defaults, and then calls Init. Init binds the document and builds AllTemplates: every tag type
 * plus a "-- No Template --" entry, sorted by name. The TagTemplateId setter, SetAllTemplates and
 * GetTemplate all depend on the document and list that Init sets up, so Init must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop.VM;


namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop
{
	public class TagTemplateConfigItem
	{
		private string _tagTemplateUID = "";
		/// <summary>
		/// -1 is the integer value of ElementId.InvalidElementId, so a new item points at the
		/// no-template entry.
		/// </summary>
		private int _tagTemplateID = -1;
		private string _tagTemplateName = "";

		/// <summary>
		/// This field is private, so XmlSerializer does not write it. Only Init sets it.
		/// </summary>
		Autodesk.Revit.DB.Document _doc;

		public void Persist()
		{
			try
			{
				ApplicationData.SerializeXml(this, "TagTemplate.xml");
			}
			catch (Exception)
			{
			}
		}

		public static TagTemplateConfigItem GetConfig(Autodesk.Revit.DB.Document doc)
		{
			try
			{
				// A successfully read object still needs Init, because the document and
				// AllTemplates are never stored in the file.
				TagTemplateConfigItem readObject = (ApplicationData.DeserializeXml(typeof(TagTemplateConfigItem), "TagTemplate.xml") as TagTemplateConfigItem);

				if (readObject != null)
				{
					readObject.Init(doc);
					return readObject;
				}
			}
			catch (Exception)
			{
			}

			// This path is reached when the file is missing, the read returns null, or an
			// exception is thrown.
			TagTemplateConfigItem item = new TagTemplateConfigItem();
			item.InitDefault();
			item.Init(doc);

			return item;
		}

		public void InitDefault()
		{
			this.TagTemplateName = "";
		}

		public TagTemplateConfigItem()
		{
		}

		public TagTemplateConfigItem(Autodesk.Revit.DB.ElementId tagTemplateTypeId)
		{
			this.TagTemplateId = tagTemplateTypeId;
		}

		public string TagTemplateUID
		{
			get { return this._tagTemplateUID; }
			set { this._tagTemplateUID = value; }
		}

		public int TagTemplateID
		{
			get { return this._tagTemplateID; }
			set { this._tagTemplateID = value; }
		}

		[System.Xml.Serialization.XmlIgnore]
		public Autodesk.Revit.DB.ElementId TagTemplateId
		{
			get
			{
				// The ElementId is rebuilt from the stored integer on every get, so only
				// TagTemplateID is serialized.
				return new Autodesk.Revit.DB.ElementId(this.TagTemplateID);
			}

			set
			{
				// Null is ignored and leaves the stored ID unchanged. Name and UID are cleared for
				// the no-template entry, else change only when the ID resolves to a FamilySymbol
				// in the stored document.
				if (value != null)
				{
					this.TagTemplateID = value.IntegerValue;
					if (value.Equals(ElementId.InvalidElementId))
					{
						this.TagTemplateUID = "";
						this.TagTemplateName = "";
					}
					this.UpdateTypeInfo(_doc);
				}
			}
		}

		public string TagTemplateName
		{
			get { return this._tagTemplateName; }
			set { this._tagTemplateName = value; }
		}

		public void UpdateTypeInfo(Autodesk.Revit.DB.Document doc)
		{
			try
			{
				// UID and name change only when the ID resolves to a FamilySymbol. Otherwise they
				// keep their previous values.
				FamilySymbol tagTemplate = ElementInfoCS.GetElement(doc, this.TagTemplateId) as FamilySymbol;

				if (tagTemplate != null)
				{
					this.TagTemplateUID = tagTemplate.UniqueId;
					this.TagTemplateName = tagTemplate.Name;
				}
			}
			catch (Exception)
			{
			}
		}

		[System.Xml.Serialization.XmlIgnore]
		public List<ElementIdAndName> AllTemplates { get; set; }

		public void SetAllTemplates(List<ElementIdAndName> allTemplates)
		{
			AllTemplates = allTemplates;

			try
			{
				// The backing fields are written directly, so the setter's name refresh is
				// skipped.
				FamilySymbol fs = GetTemplate(_doc);
				if (fs != null)
				{
					_tagTemplateID = fs.Id.IntegerValue;
					_tagTemplateUID = fs.UniqueId;
				}
				else
				{
					// When nothing resolves, only the ID is reset to the invalid value. UID and
					// name keep their old values.
					_tagTemplateID = ElementId.InvalidElementId.IntegerValue;
				}

			}
			catch (Exception)
			{
			}

		}

		internal FamilySymbol GetTemplate(Autodesk.Revit.DB.Document doc)
		{
			try
			{
				FamilySymbol retVal = ElementInfoCS.GetElement(doc, this.TagTemplateId) as FamilySymbol;
				// The stored ID is accepted only if it appears in AllTemplates, or if no list has
				// been built yet.
				if (retVal != null && (AllTemplates == null || AllTemplates.Exists(x => retVal.Id.Equals(x.ElementID))))
				{
					return retVal;
				}

				// This falls back to a name match. For example, if stored ID 123 no longer exists
				// but an entry's name equals TagTemplateName, that entry's element is returned. If
				// no entry matches, obj is null, the next line throws, and the catch returns null.
				ElementIdAndName obj = AllTemplates.Find(x => x.Name == this.TagTemplateName);
				return ElementInfoCS.GetElement(doc, obj.ElementID) as FamilySymbol;
			}
			catch (Exception)
			{
			}
			return null;
		}


		public void Init(Autodesk.Revit.DB.Document doc)
		{
			_doc = doc;

			List<FamilySymbol> allTemplates = GetTagSymbol(doc);

			AllTemplates = new List<ElementIdAndName>();

			if (allTemplates != null && allTemplates.Count > 0)
			{
				foreach (var item in allTemplates)
				{
					AllTemplates.Add(new ElementIdAndName(item.Id, ElementInfoCS.GetFamilyAndTypeName(item)));
				}
			}

			// This entry is added after the loop so that it takes part in the sort by name along
			// with the real tag types.
			AllTemplates.Add(new ElementIdAndName(ElementId.InvalidElementId, "-- No Template --"));

			AllTemplates = (from e in AllTemplates
							orderby e.Name
							select e).ToList<ElementIdAndName>();


		}

		public List<FamilySymbol> GetTagSymbol(Autodesk.Revit.DB.Document doc)
		{
			var list = new List<FamilySymbol>();
			try
			{
				FilteredElementCollector collector = new FilteredElementCollector(doc);
				// The collector gathers only element types, not instances, in the multi-category
				// tag category.
				IList<Element> idSymbolList = collector.OfCategory(BuiltInCategory.OST_MultiCategoryTags).WhereElementIsElementType().ToElements();

				// The foreach casts each element to FamilySymbol. A failed cast throws outside the
				// inner try, so the outer catch ends the loop and returns whatever was collected
				// so far.
				foreach (FamilySymbol familySymbol in idSymbolList)
				{
					try {

                        if(familySymbol != null)
                        {
						    list.Add(familySymbol);
                        }

					} catch(Exception)
					{
					}
				}
			}
			catch
			{
			}

			// The result is never null. It is empty when the collector throws or finds nothing.
			return list;
		}

	}
}
