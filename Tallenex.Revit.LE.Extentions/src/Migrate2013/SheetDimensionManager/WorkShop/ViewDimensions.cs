/*
 * Keeps records of the dimensions and tags placed on a view as XML text in the view's
 * AssemblyDimensions and AssemblyTags parameters. The static readers deserialize that text back
 * into a ViewDimensions or ViewTags object. Persist serializes the object into the same parameter,
 * and the delete methods remove the recorded elements from the document by unique id.
 * ViewTagInstance is a single tag record, keeping an integer id, a unique id and a name so it
 * survives the XML round trip. Failures in reading, writing and deleting are swallowed.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using System.Windows.Controls;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop
{
	public class ViewDimensions
	{
		/// <summary>
		/// Serialized along with the dimension records; it is only stored and returned here.
		/// </summary>
		double _sheetingOffset;
		public double SheetingOffset
		{
			get { return _sheetingOffset; }
			set { _sheetingOffset = value; }
		}
		List<ViewDimensionInstance> _DimensionInstances = new List<ViewDimensionInstance>();
		public List<ViewDimensionInstance> DimensionInstances
		{
			get { return _DimensionInstances; }
			set { _DimensionInstances = value; }
		}
		public ViewDimensions() { }

		public static ViewDimensions GetViewDimensions(Autodesk.Revit.DB.View view)
		{
			// Starts as an empty instance, which is returned when the view is null, the parameter
			// is blank or reading throws.
			ViewDimensions _ViewDimensions = new ViewDimensions();
			try
			{
				if (view != null)
				{
					string serializedViewDimensions =
						ElementInfoCS.GetParameterValueString(view, "AssemblyDimensions");
					if (!String.IsNullOrWhiteSpace(serializedViewDimensions))
					{
						_ViewDimensions =
							Serializer.DeserializeXml(serializedViewDimensions, typeof(ViewDimensions)) as ViewDimensions;
					}
				}
			}
			catch { }
			return _ViewDimensions;
		}

		public void Persist(ViewSection viewSectionA)
		{
			try
			{
				if (viewSectionA != null)
				{
					// Overwrites the parameter with the serialized current state, so records no
					// longer in DimensionInstances stop being remembered.
					ElementInfoCS.SetParameterValue(viewSectionA,
						"AssemblyDimensions", Serializer.SerializeXml(this));
				}
			}
			catch { }
		}

		internal void DeleteDimensions(Document document)
		{
			try
			{
				// A throw from any deletion leaves the loop, so later dimensions remain. The list
				// is not cleared, so persisting afterwards still records the deleted UIDs.
				foreach (ViewDimensionInstance dimensionInstances in DimensionInstances)
				{
					if (dimensionInstances != null)
					{
						ElementInfoCS.DeleteElement(document, dimensionInstances.DimensionUID);
					}
				}
			}
			catch { }
		}
	}

	public class ViewTags
	{
		List<ViewTagInstance> _tagInstances = new List<ViewTagInstance>();
		public List<ViewTagInstance> TagInstances
		{
			get { return _tagInstances; }
			set { _tagInstances = value; }
		}
		public ViewTags() { }
		public static ViewTags GetViewTags(Autodesk.Revit.DB.View view)
		{
			// Empty instance returned when the view is null, AssemblyTags is blank or
			// deserializing throws.
			ViewTags _ViewTags = new ViewTags();
			try
			{
				if (view != null)
				{
					string serializedViewTags =
						ElementInfoCS.GetParameterValueString(view, "AssemblyTags");
					if (!String.IsNullOrWhiteSpace(serializedViewTags))
					{
						_ViewTags =
							Serializer.DeserializeXml(serializedViewTags, typeof(ViewTags)) as ViewTags;
					}
				}
			}
			catch { }
			return _ViewTags;
		}

		public void Persist(Autodesk.Revit.DB.View viewSectionA)
		{
			try
			{
				if (viewSectionA != null)
				{
					ElementInfoCS.SetParameterValue(viewSectionA,
						"AssemblyTags", Serializer.SerializeXml(this));
				}
			}
			catch { }
		}

		internal void DeleteTags(Document document)
		{
            try
            {
                // As with dimensions, the first failure stops the remaining deletions, and
                // TagInstances keeps every entry.
                foreach (ViewTagInstance tagInstances in TagInstances)
                {
                    if (tagInstances != null)
                    {
                        ElementInfoCS.DeleteElement(document, tagInstances.TagUID);
                    }
                }
            }
            catch { }
		}
	}

	public class ViewTagInstance
	{
		string _tagUid = "";
		string _tagName = "";
		public string TagName
		{
			get { return _tagName; }
			set { _tagName = value; }
		}
		
		int _tagID = -1;
		public int TagID
		{
			get { return this._tagID; }
			set { this._tagID = value; }
		}

		public string TagUID
		{
			get { return this._tagUid; }
			set { this._tagUid = value; }
		}

		[XmlIgnore]
		public Autodesk.Revit.DB.ElementId TagId
		{
			get { return new Autodesk.Revit.DB.ElementId(this.TagID); }
			set
			{
				// Refreshes the UID and name using the document from SetDoc. Until SetDoc runs,
				// _doc is unset and nothing is refreshed.
				if (value != null)
				{
					this.TagID = value.IntegerValue;
					this.UpdateTypeInfo(_doc);
				}
			}
		}
		Document _doc;
		public ViewTagInstance() { }
		public ViewTagInstance(Element tag)
		{
			// Captures only the id and unique id, so TagName stays empty until UpdateTypeInfo
			// runs. A null tag throws here and leaves the defaults, -1 and empty.
			try
			{
				this.TagID = tag.Id.IntegerValue;
				this.TagUID = tag.UniqueId;
			}
			catch { }
		}
		public void UpdateTypeInfo(Autodesk.Revit.DB.Document doc)
		{
			try
			{
				// Overwrites the UID and name from whatever element currently has TagID in doc.
				Autodesk.Revit.DB.Element elem =
					ElementInfoCS.GetElement(doc, this.TagId);
				if (elem != null)
				{
					this.TagUID = elem.UniqueId;
					this.TagName = elem.Name;
				}
			}
			catch { }
		}

		public void SetDoc(Document doc)
		{
			this._doc = doc;
		}
	}
}
