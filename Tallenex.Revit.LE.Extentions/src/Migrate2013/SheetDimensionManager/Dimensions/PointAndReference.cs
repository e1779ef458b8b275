/*
 * Holds an XYZ point together with a Revit Reference and a free-text tag, and gives each instance
 * its own identifier string when it is constructed.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Dimensions
{
    public class PointAndReference
    {
        private XYZ _point;
        private Reference _referenceAPI;
        private string _UID;
        private string _tag;
        public XYZ Point
        {
            get { return _point; }
            set { _point = value; }
        }
        public Reference ReferenceAPI
        {
            get { return _referenceAPI; }
            set { _referenceAPI = value; }
        }
        public string UID
        {
            get { return _UID; }
            set { _UID = value; }
        }
        public string Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }
        public PointAndReference(XYZ p, Reference r, string tag)
        {
            // A fresh Guid per instance makes UID distinct even when point, reference and tag are
            // equal; the setter can still overwrite it.
            Guid guid = Guid.NewGuid();
            _UID = guid.ToString();
            _point = p;
            _referenceAPI = r;
            _tag = tag;
        }
    }
}
