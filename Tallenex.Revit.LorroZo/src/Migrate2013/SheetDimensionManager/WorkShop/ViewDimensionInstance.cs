/*
 * Keeps a list of dimensions tied to a view and round-trips that list as XML through the view's
 * "AssemblyDimensions" parameter. Each ViewDimensionInstance stores the dimension's integer id,
 * UniqueId, name and instance type; its ElementId property is excluded from serialization and is
 * derived from the integer. ViewDimensions holds an offset and the list. GetViewDimensions reads
 * the list from a view, Persist writes it into a section view, and DeleteDimensions removes the
 * listed dimensions by UniqueId. Every Revit or serialization exception is swallowed.
 */
using System.Collections.Generic;

using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.WorkShop.VM;
using Tallenex.Revit.LorroZo.Utilities;

namespace Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.WorkShop
{
    public class ViewDimensionInstance
    {
        public FrameDimensionInstanceType DimensionInstanceType;

        string _dimensionUID;

        string _dimensionName;

        /// <summary>
        /// -1 marks a dimension that has not been assigned yet.
        /// </summary>
        int _dimensionID = -1;

        public string DimensionName
        {
            get { return _dimensionName; }
            set { _dimensionName = value; }
        }

        public int DimensionID
        {
            get { return _dimensionID; }
            set { _dimensionID = value; }
        }

        public string DimensionUID
        {
            get { return _dimensionUID; }
            set { _dimensionUID = value; }
        }

        [XmlIgnore]
        public ElementId DimensionId
        {
            get { return new ElementId(DimensionID); }
            set
            {
                if (value != null)
                {
                    DimensionID = value.IntegerValue;
                    UpdateTypeInfo(_doc);
                }
            }
        }

        public ViewDimensionInstance()
        {
        }

        /// <summary>
        /// If dim is null, the exception is swallowed after the type is set, so the id stays -1 and
        /// the UID stays unset.
        /// </summary>
        public ViewDimensionInstance(FrameDimensionInstanceType dimInstanceType, Autodesk.Revit.DB.Dimension dim)
        {
            try
            {
                DimensionInstanceType = dimInstanceType;

                DimensionID = dim.Id.IntegerValue;
                DimensionUID = dim.UniqueId;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Refreshes the UID and name only when the id resolves to a Dimension; otherwise the
        /// stored values are kept.
        /// </summary>
        public void UpdateTypeInfo(Autodesk.Revit.DB.Document doc)
        {
            try
            {
                Dimension elem = ElementInfoCS.GetElement(doc, DimensionId) as Dimension;
                if (elem != null)
                {
                    DimensionUID = elem.UniqueId;
                    DimensionName = elem.Name;
                }
            }
            catch { }
        }

        /// <summary>
        /// As a private field it is not written by the XML serializer and must be set again after
        /// deserialization.
        /// </summary>
        Autodesk.Revit.DB.Document _doc;

        public void SetDoc(Autodesk.Revit.DB.Document doc)
        {
            _doc = doc;
        } 
    }

    public class ViewDimensions
    {

        /// <summary>
        /// Serialized together with the instance list.
        /// </summary>
        double _sheetingOffset;

        public double SheetingOffset
        {
            get { return _sheetingOffset; }
            set { _sheetingOffset = value; }
        }

        public ViewDimensions()
        {
        }

        public List<ViewDimensionInstance> DimensionInstances
        {
            get { return _DimensionInstances; }
            set { _DimensionInstances = value; }
        }

        List<ViewDimensionInstance> _DimensionInstances = new List<ViewDimensionInstance>();

        /// <summary>
        /// Returns an empty ViewDimensions when the view is null, the parameter is blank, or
        /// deserialization throws; it returns null if the deserialized object is not a
        /// ViewDimensions.
        /// </summary>
        public static ViewDimensions GetViewDimensions(Autodesk.Revit.DB.View view)
        {
            ViewDimensions viewDimensions = new ViewDimensions();
            try
            {
                if (view!= null)
                {
                    // Despite the variable name, the parameter holds the XML text written by
                    // Persist.
                    string json = ElementInfoCS.GetParameterValueString(view, "AssemblyDimensions");
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        viewDimensions = Serializer.DeserializeXml(json, typeof(ViewDimensions)) as ViewDimensions;
                    }
                }
            }
            catch { }
            return viewDimensions;
        }

        /// <summary>
        /// Serializes this object and stores it in the section view's "AssemblyDimensions"
        /// parameter; failures are ignored.
        /// </summary>
        public void Persist(ViewSection viewSectionA)
        {
            try
            {
                if (viewSectionA != null)
                {
                    string json = Serializer.SerializeXml(this);
                    ElementInfoCS.SetParameterValue(viewSectionA, "AssemblyDimensions", json);
                }
            }
            catch { }
        }

        /// <summary>
        /// Deletes by UniqueId and skips null entries; an exception stops the remaining deletions
        /// without reporting.
        /// </summary>
        internal void DeleteDimensions(Document document)
        {
            try
            {
                foreach (ViewDimensionInstance dimensionInstance in DimensionInstances)
                {
                    if (dimensionInstance != null)
                    {
                        ElementInfoCS.DeleteElement(document, dimensionInstance.DimensionUID);
                    }
                }
            }
            catch { }
        }
    }


}
