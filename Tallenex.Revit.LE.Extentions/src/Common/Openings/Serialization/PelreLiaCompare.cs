/*
 * Pairs a main cut element with a linked one, recording the pair's change type, a generated
 * pseudo-id, optional IFC element data and nested sub-pairs. A second class holds two opening
 * dimensions and a thickness.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;



namespace Tallenex.Revit.LE.Extentions.Common.Openings.Serialization
{
    public class PelreLiaElementPair
    {
        /// <summary>
        /// Neither constructor sets this field.
        /// </summary>
        public ElementChangeType elementChangeType;
        public string PseudoUID;

        public PelreLiaCutElement Main;
        public PelreLiaCutElement Linked;


        string iFC_GUID;
        public string IFC_GUID
        {
            get
            {
                return iFC_GUID;
            }
            set
            {
                iFC_GUID = value;
            }
        }


        bool _isIfcElement;
        Tallenex.Revit.LE.Extentions.Common.StorageClasses.InsertElementData _iFCElementData;
        public Tallenex.Revit.LE.Extentions.Common.StorageClasses.InsertElementData IFCElementData
        {
            get
            {
                return _iFCElementData;
            }
            set
            {
                _iFCElementData = value;
            }
        }


        public bool IsIFCElement
        {
            get
            {
                return _isIfcElement;
            }
            set
            {
                _isIfcElement = value;
            }
        }




        /// <summary>
        /// Stays null until SubOpenings is assigned; the pairs form a tree through it.
        /// </summary>
        List<PelreLiaElementPair> SubPairs;
        public List<PelreLiaElementPair> SubOpenings
        {
            get
            {
                return SubPairs;
            }
            set
            {
                SubPairs = value;
            }
        }

        /// <summary>
        /// Every construction draws a new GUID, so PseudoUID differs for each instance unless a
        /// deserializer or a caller later overwrites the public field.
        /// </summary>
        public PelreLiaElementPair()
        {
            PseudoUID = Guid.NewGuid().ToString();
        }


        /// <summary>
        /// Builds both sides from element ids and records the linked id as the linked side's
        /// original host id.
        /// </summary>
        public PelreLiaElementPair(int mainId, int linkedId)
        {
            PseudoUID = Guid.NewGuid().ToString();
            Main = new PelreLiaCutElement(mainId);
            Linked = new PelreLiaCutElement(linkedId);
            Linked.originalHostId = linkedId;
        }
    }

    public class PelreLiaOpeningDimentions
    {
        public double Dim1;
        public double Dim2;
        public double Thickness;

        public PelreLiaOpeningDimentions() { }

    }
}
