/*
 * One node in a tree of Revit elements used for balancing. Each node wraps one element, links to a
 * parent and to child nodes, and holds an inlet and an outlet connector. It also carries numeric
 * results set by callers: pressure drops, total line drop, flow and velocity. Balanced is the only
 * value not held on the node; it is read from and written to a parameter of the wrapped element.
 */
#region

using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.Common;
using Autodesk.Revit.DB;

#endregion

namespace Tallenex.Revit.LE.Extentions.MEP.SystemElementsWalker
{
    public class BalancingSystemTreeElement
    {
        private Element e;

        /// <summary>
        /// childs is created in the parameterless constructor, which the Element constructor chains
        /// to, so Childs is never null.
        /// </summary>
        private List<BalancingSystemTreeElement> childs;
        private Connector cOut;
        private Connector cIn;
        public Connector ConnectorIn
        {
            get { return cIn; }
            set
            {
                cIn = value;
            }
        }

        public Connector ConnectorOut
        {
            get { return cOut; }
            set
            {
                cOut = value;
            }
        }

        public Element Element
        {
            get { return e; }
        }

        /// <summary>
        /// Reads through e, so it needs a node built with an element; a node from the parameterless
        /// constructor has e null.
        /// </summary>
        public ElementId Id
        {
            get { return e.Id; }
        }

        public BalancingSystemTreeElement Parent
        {
            get { return parent; }
        }

        private BalancingSystemTreeElement parent;

        public List<BalancingSystemTreeElement> Childs
        {
            get { return childs; }
        }

        public BalancingSystemTreeElement(Element e)
            : this()
        {
            this.e = e;
        }

        public BalancingSystemTreeElement()
        {
            childs = new List<BalancingSystemTreeElement>();
        }

        /// <summary>
        /// Sets the child's parent to this node before adding it. The child is not removed from any
        /// earlier parent's list and duplicates are not checked, so Parent reports the most recent
        /// AddChild.
        /// </summary>
        public void AddChild(BalancingSystemTreeElement e)
        {
            e.parent = this;
            childs.Add(e);
        }

        /// <summary>
        /// Removes only the first matching reference from childs. The removed child's parent field
        /// still points at this node.
        /// </summary>
        public void RemoveChild(BalancingSystemTreeElement e)
        {
            childs.Remove(e);
        }

        /// <summary>
        /// Only stored on the node; nothing in this class reads or sets it.
        /// </summary>
        private bool optimized;

        public bool Optimized
        {
            get { return optimized; }
            set { optimized = value; }
        }

        /// <summary>
        /// Backed by the element's balanced parameter, where 1 means balanced. The setter writes 1
        /// for true and 0 for false, and must run inside an open transaction.
        /// </summary>
        public bool Balanced
        {
            get
            {
                // If the element lacks the parameter, the getter returns false and the setter does
                // nothing. Any stored value other than 1, for example 2, reads as not balanced.
                Parameter p = e.get_Parameter(BalancingGlobalParameters.Balanced_ParameterName);
                if (p != null && p.AsInteger() == 1)
                {
                    return true;
                }
                return false;
            }
            set
            {
                Parameter p = e.get_Parameter(BalancingGlobalParameters.Balanced_ParameterName);
                if (p != null)
                {
                    p.Set(value ? 1 : 0);
                }
            }
        }

        private double pressureDrop;
        private double pressureDropB;
        private double totalLineDrop;
        private double flow;
        private double velocity;

        public double PressureDrop
        {
            get { return pressureDrop; }
            set
            {
                pressureDrop = value;
            }
        }

        public double PressureDropB
        {
            get { return pressureDropB; }
            set
            {
                pressureDropB = value;
            }
        }

        /// <summary>
        /// Computed on every read from the two stored drops, so it follows later sets. For example,
        /// 120 + 30 gives 150, in whatever units callers stored.
        /// </summary>
        public double TotalPressureDrop
        {
            get
            {
                return pressureDropB + pressureDrop;
            }
        }

        public double TotalLineDrop
        {
            get { return totalLineDrop; }
            set
            {
                totalLineDrop = value;
            }
        }

        public double Flow
        {
            get { return flow; }
            set
            {
                flow = value;
            }
        }

        public double Velocity
        {
            get { return velocity; }
            set
            {
                velocity = value;
            }
        }
    }
}
