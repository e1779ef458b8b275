/*
 * Groups Revit elements that meet at one structural Hub, and holds the hub, its origin point, an
 * optional reference point and a node number. Elements join through AddElement, which checks
 * ContainsElement first, so each element id is held at most once. Both methods compare ids by
 * numeric value and turn any exception into a false result.
 */
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System.Collections.Generic;
using System.Linq;

namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    public class AgaHub
    {
        private ReferencePoint _referencePoint;
        private Hub _hub;
        private XYZ _point;
        private List<Element> _elementsInHub = new List<Element>();
        /// <summary>
        /// Starts at -1 and keeps that value until a caller assigns a number.
        /// </summary>
        private int _nodeNumber = -1;

        public AgaHub()
        {
        }

        /// <summary>
        /// Runs the single-hub constructor first so the origin point is read. It then keeps the
        /// caller's list itself, so later AddElement calls also grow that list.
        /// </summary>
        public AgaHub(Hub hub, List<Element> elementsInHub) : this(hub)
        {
            _elementsInHub = elementsInHub;
        }

        public AgaHub(Hub hub)
        {
            _hub = hub;
            _point = hub.GetOrigin();
        }

        public ReferencePoint NodeReferencePoint
        {
            get { return _referencePoint; }
            set { _referencePoint = value; }
        }

        public Hub Hub
        {
            get { return _hub; }
            set { _hub = value; }
        }

        public XYZ Point
        {
            get { return _point; }
            set { _point = value; }
        }

        public List<Element> ElementsInHub
        {
            get { return _elementsInHub; }
            set { _elementsInHub = value; }
        }

        public int NodeNumber
        {
            get { return _nodeNumber; }
            set { _nodeNumber = value; }
        }

        /// <summary>
        /// Returns true only when the element was new and got appended. A duplicate id, or a
        /// failure such as a null list, returns false.
        /// </summary>
        public bool AddElement(Element element)
        {
            bool add = false;

            try
            {
                if (!ContainsElement(element))
                {
                    _elementsInHub.Add(element);
                    add = true;
                }
            }
            catch
            { }

            return add;
        }

        public bool ContainsElement(Element element)
        {
            bool contains = false;

            try
            {
                // Ids are matched by numeric value, not by object identity, so two Element objects
                // with the same id count as one.
                if (_elementsInHub.Where(eI => eI.Id.IntOrLong() == element.Id.IntOrLong()).FirstOrDefault() != null)
                {
                    contains = true;
                }
            }
            catch
            { }

            return contains;
        }
    }
}
