/*
 * Pairs a placed family instance with a point and two integer indices, and turns lists of these
 * records into lists of instances or integer element ids. Both static helpers drop records with no
 * instance, so their output can be shorter than the input and no longer lines up with the indices.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid
{
    public class InsertedElement
    {
        private FamilyInstance _fi;
        public FamilyInstance Fi
        {
            get { return _fi; }
            set { _fi = value; }
        }

        private XYZ _point;
        public XYZ Point
        {
            get { return _point; }
            set { _point = value; }
        }

        private int _xIndex;
        public int XIndex
        {
            get { return _xIndex; }
            set { _xIndex = value; }
        }

        private int _yIndex;
        public int YIndex
        {
            get { return _yIndex; }
            set { _yIndex = value; }
        }


        /// <summary>
        /// Stores the arguments without checks, so Fi may be null; the helpers below skip such
        /// records.
        /// </summary>
        public InsertedElement(FamilyInstance fi, XYZ point, int xIndex, int yIndex)
        {
            this._fi = fi;
            this._point = point;
            this._xIndex = xIndex;
            this._yIndex = yIndex;
        }

        /// <summary>
        /// Builds a new list in input order. For example, three records whose middle one has no
        /// instance give two instances. A null list throws at the foreach.
        /// </summary>
        public static List<FamilyInstance> ToFamilyInstances(List<InsertedElement> vgElements)
        {
            List<FamilyInstance> TrueFis = new List<FamilyInstance>();
            foreach (InsertedElement elem in vgElements)
            {
                if (elem != null && elem.Fi != null)
                {
                    TrueFis.Add(elem.Fi);
                }
            }
            return TrueFis;
        }

        /// <summary>
        /// Filters the same way as ToFamilyInstances but collects Id.IntegerValue, so two records
        /// that share an instance give a duplicate id.
        /// </summary>
        public static List<int> ToElementIds(List<InsertedElement> vgElements)
        {
            List<int> TrueFiIds = new List<int>();
            foreach (InsertedElement elem in vgElements)
            {
                if (elem != null && elem.Fi != null)
                {
                    TrueFiIds.Add(elem.Fi.Id.IntegerValue);
                }
            }
            return TrueFiIds;
        }
    }
}
