/*
 * Builds a tree of Revit elements for a piping system, in which each node wraps one Element
 * together with its in and out connectors and hydraulic values such as flow, velocity and pressure
 * drops. Parent links are set through AddChild, which also lets a node marked as InvisiblePoint
 * gather location points from its children. CollectElements walks the tree depth-first in
 * pre-order into a list supplied by the caller. SystemTreeElementAdditionalInfo holds per-node
 * range and fitting classification, and SystemTreeSpecificElements groups three integer sets named
 * for sprinkler leaves, range pipes and range fittings.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.MEP.CompleteSystemElementsWalker
{
    public class SystemTreeSpecificElements
    {
        public HashSet<int> sprinklerLeaves = new HashSet<int>();
        public HashSet<int> rangePipesFittings = new HashSet<int>();
        public HashSet<int> rangePipes = new HashSet<int>();
    }
    public class SystemTreeElementAdditionalInfo
    {
        /// <summary>
        /// With the parameterless constructor a node starts as Unknown connection, Unknown pipe
        /// type and Distribution fitting.
        /// </summary>
        public RangeConnectionType RangeConnectionType = RangeConnectionType.Unknown;
        public PipeAssignedType PipeAssignedType = PipeAssignedType.Unknown;
        public FittingType FittingType = FittingType.Distribution;
        public object AdditionalObject;
        public int RangeNumber;
        public int RangeSprinklerCount;
        public bool RNCounted;

        public SystemTreeElementAdditionalInfo()
        {
        }
        /// <summary>
        /// RangeSprinklerCount, RNCounted and AdditionalObject are not set here and keep 0, false
        /// and null.
        /// </summary>
        public SystemTreeElementAdditionalInfo(RangeConnectionType rangeConnectionType, PipeAssignedType pipeAssignedType, FittingType fittingType, int rangeNumber)
        {
            this.RangeConnectionType = rangeConnectionType;
            this.PipeAssignedType = pipeAssignedType;
            this.FittingType = fittingType;
            this.RangeNumber = rangeNumber;
        }
    }

    public class SystemTreeElement
    {
        /// <summary>
        /// Stays null until SetInvisiblePointOrigin adds the first point.
        /// </summary>
        public List<XYZ> InvisiblePointPoints;
        public XYZ InvisiblePointLocation;

        public SystemTreeElementAdditionalInfo SystemTreeElementAdditionalInfo { set; get; }

        private Element e;
        private Connector cOut;
        private Connector cIn;
        private PipeFixtureInformation pipeFixtureInformation;

        #region properties

        public bool InvisiblePoint;

        public Guid invisiblePointId { get; set; }

        public bool DesignPoint { get; set; }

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

        public bool Balanced
        {
            get
            {
                // True only when the integer value is exactly 1. A missing parameter reads as
                // false, and a null wrapped element throws.
                Parameter parameter = e.get_Parameter(SystemGlobalParameters.Balanced_ParameterName);
                if (parameter != null)
                    if (parameter.AsInteger() == 1)
                        return true;
                return false;
            }
            set
            {
                Parameter parameter = e.get_Parameter(SystemGlobalParameters.Balanced_ParameterName);
                if (parameter != null)
                {

                    // When the parameter is missing the setter does nothing.
                    parameter.Set(value ? 1 : 0);
                }
            }
        }

        public Connector ConnectorIn
        {
            get { return cIn; }
            set { cIn = value; }
        }

        public Connector ConnectorOut
        {
            get { return cOut; }
            set { cOut = value; }
        }

        public Element Element
        {
            get { return e; }
        }

        public ElementId Id
        {
            get { return e.Id; }
        }

        private SystemTreeElement parent;

        /// <summary>
        /// Assigned only inside AddChild. RemoveChild leaves the removed node's parent unchanged.
        /// </summary>
        public SystemTreeElement Parent
        {
            get { return parent; }
        }



        private List<SystemTreeElement> childs;

        public List<SystemTreeElement> Childs
        {
            get { return childs; }
            set { childs = value; }
        }

        private double pressureDrop;

        public double PressureDrop
        {
            get { return pressureDrop; }
            set { pressureDrop = value; }
        }

        private double pressureDropB;

        public double PressureDropB
        {
            get { return pressureDropB; }
            set { pressureDropB = value; }
        }

        /// <summary>
        /// Sum of both drops, for example 1.5 + 0.5 gives 2.0.
        /// </summary>
        public double TotalPressureDrop
        {
            get { return pressureDropB + pressureDrop; }
        }

        private double totalLineDrop;

        public double TotalLineDrop
        {
            get { return totalLineDrop; }
            set { totalLineDrop = value; }
        }

        private double flow;

        public double Flow
        {
            get { return flow; }
            set { flow = value; }
        }

        private double velocity;

        public double Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }

        #endregion

        /// <summary>
        /// Chains to the parameterless constructor so the child list exists. Velocity is read in
        /// Revit internal units and stays 0 for elements without the pipe velocity parameter.
        /// </summary>
        public SystemTreeElement(Element e)
            : this()
        {
            this.e = e;
            Parameter velocityParameter = e.get_Parameter(BuiltInParameter.RBS_PIPE_VELOCITY_PARAM);
            if (velocityParameter != null)
            {
                velocity = velocityParameter.AsDouble();
            }
        }

        public SystemTreeElement()
        {
            optimized = false;
            this.childs = new List<SystemTreeElement>();
        }

        /// <summary>
        /// SetInvisiblePointOrigin runs before the parent link is set. There is no duplicate check,
        /// so adding the same node twice lists it twice.
        /// </summary>
        public void AddChild(SystemTreeElement e)
        {
            SetInvisiblePointOrigin(e);
            e.parent = this;
            this.childs.Add(e);
        }

        /// <summary>
        /// Does nothing unless this node is an invisible point. It takes the child's location and
        /// falls back to this node's parent's location. If both are absent, no point is added.
        /// Exceptions are logged.
        /// </summary>
        public void SetInvisiblePointOrigin(SystemTreeElement child)
        {
            try
            {
                if (InvisiblePoint)
                {
                    XYZ locPoint = MyGeometry.GetLocationPointPoint(child.Element);

                    if (locPoint == null && Parent != null)
                    {
                        locPoint = MyGeometry.GetLocationPointPoint(Parent.Element);
                    }
                    if (locPoint != null)
                    {
                        if (InvisiblePointPoints == null)
                            InvisiblePointPoints = new List<XYZ>();
                        InvisiblePointPoints.Add(locPoint);
                    }

                }

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }


        }
        public void RemoveChild(SystemTreeElement e)
        {
            this.childs.Remove(e);
        }

        /// <summary>
        /// Starts at this node when no node is given. Nodes with a null Element are skipped, but
        /// their children are still visited. For a root with children A and B, where A has child C,
        /// the order is root, A, C, B.
        /// </summary>
        public void CollectElements(ref List<ElementInfoCS> elements, SystemTreeElement systemTreeElement = null)
        {
            if (systemTreeElement == null)
            {
                systemTreeElement = this;
            }
            if (systemTreeElement.Element != null)
            {
                elements.Add(new ElementInfoCS(systemTreeElement.Element, true));
            }
            foreach (SystemTreeElement treeElement in systemTreeElement.Childs)
            {
                CollectElements(ref elements, treeElement);
            }
        }
        /// <summary>
        /// Same pre-order walk, but it adds every node, including those with a null Element.
        /// </summary>
        public void CollectElements(ref List<SystemTreeElement> elements, SystemTreeElement systemTreeElement = null)
        {
            if (systemTreeElement == null)
            {
                systemTreeElement = this;
            }
           elements.Add(systemTreeElement);

            foreach (SystemTreeElement treeElement in systemTreeElement.Childs)
            {
                CollectElements(ref elements, treeElement);
            }
        }

        public PipeAssignedType GetPipeAssignedType()
        {

            try
            {
                if (SystemTreeElementAdditionalInfo != null)
                    return SystemTreeElementAdditionalInfo.PipeAssignedType;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            // Reached when no additional info is attached.
            return PipeAssignedType.Unknown;
        }


        /// <summary>
        /// Replaces the wrapped element without rereading velocity.
        /// </summary>
        public void SetElement(Element element)
        {
            e = element;
        }
    }
}
