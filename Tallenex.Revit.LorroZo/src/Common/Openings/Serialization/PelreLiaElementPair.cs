/*
 * Holds a pair of cut elements, main and linked, together with a change type, IFC data and nested
 * pairs. Each constructor assigns a new GUID string to PseudoUID. The two-id constructor also
 * creates both elements and records the linked id as the linked element's original host id.
 */
using System;
using System.Collections.Generic;

namespace Tallenex.Revit.LorroZo.Common.Openings.Serialization
{
    public class PelreLiaElementPair
    {
        public ElementChangeType elementChangeType;
        public string PseudoUID;
        public PelreLiaCutElement Main;
        public PelreLiaCutElement Linked;
        #region for IFC
        public string IFC_GUID { get; set; }
        public StorageClasses.InsertElementData IFCElementData { get; set; }
        bool _isIfcElement;
        public bool IsIFCElement { get { return _isIfcElement; } set { _isIfcElement = value; } }
        #endregion


        /// <summary>
        /// This property reads and writes the private SubPairs list, which stays null until
        /// something assigns it.
        /// </summary>
        public List<PelreLiaElementPair> SubOpenings { get { return SubPairs; } set { SubPairs = value; } }

        List<PelreLiaElementPair> SubPairs;

        public PelreLiaElementPair()
        {
            PseudoUID = Guid.NewGuid().ToString();
        }

        public PelreLiaElementPair(int mainId, int linkedId)
        {
            PseudoUID = Guid.NewGuid().ToString();
            Main = new PelreLiaCutElement(mainId);
            Linked = new PelreLiaCutElement(linkedId);
            Linked.originalHostId = linkedId;
        }

    }
}
