/*
 * Holds a reference to one Revit dimension, by integer id and by unique id, together with its name
 * and a frame dimension type, in a shape that XmlSerializer can write. DimensionId wraps
 * DimensionID and is left out of the XML. Setting DimensionId refreshes the unique id and name
 * from the document given to SetDoc, so SetDoc has to be called first.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop
{
    using Common;
    using Extentions;

	public class ViewDimensionInstance
    {
		public FrameDimensionInstanceType DimensionInstanceType;

		private String _dimensionUID;
		private String _dimensionName;

		public String DimensionName
		{
			get { return _dimensionName; }
			set { _dimensionName = value; }
		}

		public int DimensionID
		{
			get { return _dimensionID; }
			set { _dimensionID = value; }
		}

		public String DimensionUID
		{
			get { return _dimensionUID; }
			set { _dimensionUID = value; }
		}

		/// <summary>
		/// -1 until an id is set.
		/// </summary>
		int _dimensionID = -1;

		[XmlIgnore]
		public ElementId DimensionId
		{
			// A new ElementId is built on every get.
			get { return new ElementId(DimensionID); }
			set
			{
				if (value != null)
				{
					DimensionID = value.IntegerValue;
					UpdateTypeInfo(doc);
				}
			}
		}

		Autodesk.Revit.DB.Document doc;
		
		public ViewDimensionInstance()
		{ }
		
		/// <summary>
		/// If dim is null, the fields keep their defaults, with DimensionID staying -1.
		/// </summary>
		public ViewDimensionInstance(FrameDimensionInstanceType dimInstanceType, Dimension dim)
		{
			try
			{
				this.DimensionInstanceType = dimInstanceType;
				this.DimensionID = dim.Id.IntegerValue;
				this.DimensionUID = dim.UniqueId;
			}
			catch
			{
			}
		}

		public void UpdateTypeInfo(Document doc)
		{
			// The UID and name change only when the id resolves to a Dimension; any error leaves
			// them as they were.
			try
			{
				Element el = ElementInfoCS.GetElement(doc, DimensionId);
				if (el != null)
				{
					if (el is Dimension)
					{
						Dimension dimLinear = el as Dimension;
						if (dimLinear != null)
						{
							DimensionUID = dimLinear.UniqueId;
							DimensionName = dimLinear.Name;
						}
					}
				}
			}
			catch
			{
			}
		}

		public void SetDoc(Document doc)
		{
			this.doc = doc;
		}
	}

}
