/*
 * Wraps one Revit element as a node in a tree built while walking an MEP system. Each node holds
 * the element's in and out connectors, some flags, and hydraulic values such as pressure drops,
 * flow and velocity. AddChild links nodes in both directions, and the CollectElements overloads
 * flatten a subtree depth-first, parent before children. Balanced is the only value read from and
 * written to the Revit element; the other values live only in the node.
 */
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;
using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions.MEP.SystemElementsWalker
{
    public class SystemTreeElement
    {
        #region Properties

        /// <summary>
        /// Null when the parameterless constructor is used; in that case Id and Balanced throw
        /// NullReferenceException.
        /// </summary>
        private Element e;


        #region Coonectors In Out


        private Connector cOut;
        private Connector cIn;

        public bool DesignPoint
        {
            get; set;
        }

        #endregion

        #region flags

        private PipeFixtureInformation pipeFixtureInformation;

        public bool directConnectionToPipe;

        public int orderNumber;

        private bool optimized;

        public bool Optimized
        {
            get { return optimized; }
            set { optimized = value; }
        }

        public PipeFixtureInformation PipeFixtureInformation
        {
            get { return pipeFixtureInformation; }
            set { pipeFixtureInformation = value; }
        }

        #endregion

        #region Hydraulic
        private bool isBalanced = false;


        public bool Balanced
        {
            // The setter writes 1 for true and 0 for false.
            set
            {

                // Writing the parameter requires an open Revit transaction. If the element has no
                // such parameter, the value is dropped.
                Parameter parameter = e.get_Parameter(SystemGlobalParameters.Balanced_ParameterName);
                if (parameter != null)
                {
                    parameter.Set(value ? 1 : 0);
                }
            }
            get
            {
                Parameter parameter = e.get_Parameter(SystemGlobalParameters.Balanced_ParameterName);
                if (parameter != null)
                {
                    // Only a stored 1 reads as true; 0, any other integer and a missing parameter
                    // read as false.
                    int i = parameter.AsInteger();
                    if (i == 1)
                    {
                        return true;

                    }

                }
                return false;
            }
        }

        public Connector ConnectorIn
        {
            set
            {
                this.cIn = value;
            }
            get
            {
                return cIn;
            }

        }
        public Connector ConnectorOut
        {
            set
            {
                this.cOut = value;
            }
            get
            {
                return cOut;
            }
        }

        public Element Element { get { return e; } }

        public ElementId Id { get { return e.Id; } }

        #endregion

        #region Walker

        private SystemTreeElement parent;

        private List<SystemTreeElement> childs;


        public SystemTreeElement Parent
        {
            get
            {
                return parent;
            }
        }

        public List<SystemTreeElement> Childs
        {
            get { return childs; }
        }



        #endregion

        #region AeroDinamic

        private double pressureDrop;

        private double pressureDropB;

        private double totalLineDrop;

        private double flow;

        private double velocity;

        public double PressureDrop
        {
            get { return pressureDrop; }
            set { pressureDrop = value; }
        }

        public double PressureDropB
        {
            get { return pressureDropB; }
            set { pressureDropB = value; }
        }

        /// <summary>
        /// Computed on each read from the two stored drops.
        /// </summary>
        public double TotalPressureDrop
        {
            get { return pressureDropB + pressureDrop; }
        }

        public double TotalLineDrop
        {
            get { return totalLineDrop; }
            set { totalLineDrop = value; }
        }


        public double Flow
        {
            get { return flow; }
            set { flow = value; }
        }

        public double Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }
        #endregion

        #endregion

        #region Constructors
        public SystemTreeElement(Element e) : this()
        {
            this.e = e;

            // Velocity is read in Revit internal units; elements without this parameter keep
            // velocity 0.
            Parameter vParameter = e.get_Parameter(BuiltInParameter.RBS_PIPE_VELOCITY_PARAM);
            if (vParameter != null)
            {
                velocity = vParameter.AsDouble();
            }

        }
        public SystemTreeElement()
        {

            optimized = false;
            // Both constructors run this one, so Childs is never null.
            childs = new List<SystemTreeElement>();
        }

        #endregion

        #region Nodes service

        /// <summary>
        /// Sets the child's parent and appends it. A node already under another parent is not
        /// removed from that parent's list, and adding the same node twice lists it twice.
        /// </summary>
        public void AddChild(SystemTreeElement e)
        {
            e.parent = this;
            childs.Add(e);

        }

        /// <summary>
        /// Only removes the node from this list; the removed node's Parent still points here.
        /// </summary>
        public void RemoveChild(SystemTreeElement e)
        {
            childs.Remove(e);
        }
        #endregion

        #region Other

        /// <summary>
        /// Pre-order recursion from this node, or from the node given. Each node with an element
        /// adds a new ElementInfoCS; nodes without one are skipped, but their children are still
        /// visited. Example: root A with children B and C, where B has child D, yields A, B, D, C.
        /// </summary>
        public void CollectElements(ref List<ElementInfoCS> elements, SystemTreeElement systemTreeElement = null)
        {
            if (systemTreeElement == null) systemTreeElement = this;
            if (systemTreeElement.Element != null)
            {
                elements.Add(new ElementInfoCS(systemTreeElement.Element, true));
            }
            foreach (SystemTreeElement systemTreeElement1 in systemTreeElement.Childs)
            {

                CollectElements(ref elements, systemTreeElement1);
            }
        }
        /// <summary>
        /// Same traversal, but it adds every node, including nodes without an element.
        /// </summary>
        public void CollectElements(ref List<SystemTreeElement> elements, SystemTreeElement systemTreeElement = null)
        {
            if (systemTreeElement == null) systemTreeElement = this;
            elements.Add(systemTreeElement);
            foreach (SystemTreeElement systemTreeElement1 in systemTreeElement.Childs)
            {

                CollectElements(ref elements, systemTreeElement1);
            }
        }
        #endregion
    }
}
