/*
 * Holds one frame-dimension setting: the dimensioning kind, the position, a distance factor and
 * the Revit dimension type. The type is kept as an integer id, a unique id and a name, so it can
 * be written as XML, while the ElementId-typed property and the list property are skipped. The
 * document stored by InitProjectUnits or OnSaveProjectUnits is what the DimensionTypeId setter and
 * SetDimensionTypes use to resolve the type, so one of those must run first.
 * GetDimensionDistanceFromFrame turns the stored factor into an offset for a given view.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Documents;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.ComponentModel;
using System.Xml.Serialization;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop.VM;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Dimensions;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop
{
	public class FrameDimensionConfigItem
	{
		bool _readOnly;
		FrameDimensionPositionType _positionType;
		double _distanceFromFrame;
		/// <summary>
		/// Editing copy of _distanceFromFrame. InitProjectUnits fills it and OnSaveProjectUnits
		/// writes it back, both without any conversion.
		/// </summary>
		double _distanceFromFrameProjectUnits;

		public bool ReadOnly
		{
			get { return this._readOnly; }
			set { this._readOnly = value; }
		}
		public FrameDimensionType FrameDimensioningType { get; set; }
		[DisplayName("Dimensioning")]
		public string FrameDimensioningTypeName
		{
			// Shows the enum's description text rather than its identifier. It is get-only, so XML
			// serialization leaves it out.
			get { return EnumExtensions.GetDescription(FrameDimensioningType); }
		}
		[DisplayName("Position")]
		public FrameDimensionPositionType PositionType
		{
			get { return _positionType; }
			set { _positionType = value; }
		}
		[DisplayName("Distance from Frame")]
		public double DistanceFromFrame
		{
			get { return _distanceFromFrame; }
			set { this._distanceFromFrame = value; }
		}
		/// <summary>
		/// Not written to XML. It is edited in place of DistanceFromFrame, which carries the saved
		/// value.
		/// </summary>
		[DisplayName("Distance from Frame")]
		[XmlIgnore()]
		public double DistanceFromFrameProjectUnits
		{
			get { return _distanceFromFrameProjectUnits; }
			set { this._distanceFromFrameProjectUnits = value; }
		}
		/// <summary>
		/// Unique id and name are kept next to the integer id, so the type can still be shown, or
		/// matched by name, when the id doesn't resolve.
		/// </summary>
		string _dimensionTypeUID = "";
		public string DimensionTypeUID
		{
			get { return this._dimensionTypeUID; }
			set { this._dimensionTypeUID = value; }
		}
		int _dimensionTypeID = -1;
		public int DimensionTypeID
		{
			get { return this._dimensionTypeID; }
			set { this._dimensionTypeID = value; }
		}
		[XmlIgnore]
		public ElementId DimensionTypeId
		{
			get { return new ElementId(DimensionTypeID); }
			set
			{
				// Setting the id also refreshes the UID and name through UpdateTypeInfo with the
				// stored _doc. When this runs from the constructor, no document has been stored
				// yet, so the UID and name stay as they were.
				if (value != null)
				{
					DimensionTypeID = value.IntegerValue;
					this.UpdateTypeInfo(_doc);
				}
			}
		}

		string _dimensionTypeName = "";
		public string DimensionTypeName
		{
			get { return _dimensionTypeName; }
			set { this._dimensionTypeName = value; }
		}
		Document _doc;
		List<ElementIdAndName> _allDimensionTypes;

		public FrameDimensionConfigItem() { }
		public FrameDimensionConfigItem(FrameDimensionType dimType,
			ElementId dimensionTypeId, FrameDimensionPositionType position, double distanceFromFrame, bool readOnly)
		{
			this.FrameDimensioningType = dimType;
			this.DimensionTypeId = dimensionTypeId;
			this.PositionType = position;
			this.DistanceFromFrame = distanceFromFrame;
			this._readOnly = readOnly;
		}

		public void InitProjectUnits(Document doc)
		{
			this._doc = doc;
			this._distanceFromFrameProjectUnits = this._distanceFromFrame;
		}

		public void OnSaveProjectUnits(Document doc)
		{
			this._doc = doc;
			this._distanceFromFrame = this._distanceFromFrameProjectUnits;
		}

		/// <summary>
		/// Copies the unique id and name of the DimensionType at DimensionTypeId in doc. If the
		/// element is missing, is not a DimensionType, or the lookup throws, the fields are left
		/// unchanged.
		/// </summary>
		public void UpdateTypeInfo(Autodesk.Revit.DB.Document doc)
		{
			try
			{
				Autodesk.Revit.DB.DimensionType dt =
					ElementInfoCS.GetElement(doc, this.DimensionTypeId) as Autodesk.Revit.DB.DimensionType;
				if (dt != null)
				{
					this.DimensionTypeUID = dt.UniqueId;
					this.DimensionTypeName = dt.Name;
				}
			}
			catch { }
		}

		[XmlIgnore]
		public List<ElementIdAndName> AllDimensionTypes
		{
			get { return _allDimensionTypes; }
			set { _allDimensionTypes = value; }
		}

		/// <summary>
		/// Stores the choice list, then resolves the type against the stored document. It writes
		/// the raw id field directly, so the setter's UpdateTypeInfo call is not triggered. A type
		/// that can't be resolved becomes InvalidElementId.
		/// </summary>
		public void SetDimensionTypes(List<ElementIdAndName> dimTypes)
		{
			this._allDimensionTypes = dimTypes;
			try {
				var dt = GetDimensionType(this._doc);
				if (dt != null) {
					this._dimensionTypeID = dt.Id.IntegerValue;
				}
				else {
					this._dimensionTypeID = ElementId.InvalidElementId.IntegerValue;
				}
			} catch {}
		}
		
		/// <summary>
		/// Looks up by the stored id first, then by DimensionTypeName in AllDimensionTypes. If
		/// there is no name match, or the list is unset, the code ends in the catch and returns
		/// null.
		/// </summary>
		internal DimensionType GetDimensionType(Document doc)
		{
			try {
				var dt = ElementInfoCS.GetElement(doc, this.DimensionTypeId) as DimensionType;
				if (dt != null) { return dt; }
				return ElementInfoCS.GetElement(doc, this.AllDimensionTypes.Find(
					x => x.Name == this.DimensionTypeName).ElementID) as DimensionType;
			} catch {}
			return null;
		}

		public double GetDimensionDistanceFromFrame(Document doc, DimensionType dtSimple, View view, Line dimLine, ReferenceArray ra)
		{
			try
			{
				// With no type given, a throwaway dimension is created along dimLine only to learn
				// which type Revit assigns, and is then deleted. If creation fails, dtSimple stays
				// null.
				if (dtSimple == null)
				{
					Dimension dim = null;
					try {
						dim = doc.Create.NewDimension(view, dimLine, ra);
						if (dim != null) {
							dtSimple = dim.DimensionType;
						}
					} catch { }
					if (dim != null)
					{
						ElementInfoCS.DeleteElement(dim);
					}
				}
				if (dtSimple != null)
				{
					// DistanceFromFrame acts as a multiplier. For example, snap distance 0.01,
					// view scale 50 and factor 2 give 0.01 × 50 × 2 = 1.0.
					return ShiftDimensions.GetDimensionSnapDistance(dtSimple) * view.Scale * this.DistanceFromFrame;
				}
			}catch {}
			// Fallback when no type is found or anything throws: the raw factor, unscaled.
			return DistanceFromFrame;
		}
	}
}
