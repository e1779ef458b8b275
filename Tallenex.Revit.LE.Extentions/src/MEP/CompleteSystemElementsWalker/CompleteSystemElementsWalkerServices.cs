/*
 * Defines two data holders. A tree node wraps a Revit element with its in and out connectors, its
 * parent and children, and pressure-drop, flow and velocity values set by callers. Its Balanced
 * flag is not stored on the node but read from and written to a parameter on the wrapped element.
 * A separate class pairs an integer field with a list of integer ids.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using System.ServiceModel;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.MEP.SystemElementsWalker;
using Parameter = Autodesk.Revit.DB.Parameter;

namespace Tallenex.Revit.LE.Extentions.MEP.CompleteSystemElementsWalker
{
    public class PipeFixtureInformation
    {
        public int SK;

        public List<int> FixturIdList;

        public PipeFixtureInformation()
        {
            SK = 0;
            FixturIdList = new List<int>();
        }
    }

    public class BalancingSystemTreeElement 
    {

        private Element e;

        private Connector cOut;

        private Connector cIn;

        /// <summary>
        /// Filled only through AddChild, which also sets the child's parent.
        /// </summary>
        private List<BalancingSystemTreeElement> childs;

        private BalancingSystemTreeElement parent;

        private bool optimized;

        private double pressureDrop;

        private double pressureDropB;

        private double totalLineDrop;

        private double flow;

        private double velocity;

        public  Connector ConnectorIn
        {
            get { return cIn; }
            set { cIn = value; }
        }

        public  Connector ConnectorOut
        {
            get { return cOut; }
            set { cOut = value; }
        }

        public Element Element
        {
            get { return e; }
        }

        public  ElementId Id
        {
            // Throws NullReferenceException on a node built with the parameterless constructor,
            // since e stays null.
            get { return e.Id; }
        }

        public BalancingSystemTreeElement Parent
        {
            get { return parent; }
        }

        public  List<BalancingSystemTreeElement> Childs
        {
            get { return this.childs; }
        }

        /// <summary>
        /// Chains to the parameterless constructor so the child list exists before use.
        /// </summary>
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
        /// A node added under a second parent keeps only that one as Parent but stays in both child
        /// lists.
        /// </summary>
        public  void AddChild(BalancingSystemTreeElement e)
        {
            e.parent = this;
            childs.Add(e);
        }

        public  void RemoveChild(BalancingSystemTreeElement e)
        {
            // Parent is left pointing at this node after removal.
            childs.Remove(e);
        }

        public  bool Optimized
        {
            get { return optimized; }
            set { optimized = value; }
        }

        public  bool Balanced
        {
            get
            {
                // Read from the element on each call; true only when the parameter exists and
                // equals the "true" constant.
                Parameter p = e.get_Parameter(BalancingGlobalParameters.Balanced_ParameterName);
                if ((p != null) && (p.AsInteger() == BalancingGlobalParameters.Balanced_ParameterTrue))
                    return true;
                else
                    return false;
            }

            // True writes the "true" integer and false writes 0; a missing parameter is silently
            // ignored.
            set
            {
                Parameter p = e.get_Parameter(BalancingGlobalParameters.Balanced_ParameterName);
                if (p != null)
                    p.Set(value ? BalancingGlobalParameters.Balanced_ParameterTrue : 0);
            }
        }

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

        public double TotalPressureDrop
        {
            // Example: PressureDropB 2.5 plus PressureDrop 1.0 gives 3.5.
            get { return PressureDropB + pressureDrop;}
        }

        public double TotalLineDrop
        {
            get { return totalLineDrop; }
            set { totalLineDrop = value; }
        }

        public  double Flow
        {
            get { return flow; }
            set { flow = value; }
        }

        public  double Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }
    }
}
