/*
 * Builds a tree of Revit elements in which each node carries its element, in and out connectors,
 * fixture information and hydraulic values (pressure drops, flow, velocity) set by outside code.
 * Nodes link both ways: AddChild records the parent on the child and appends the child to the
 * list. The two CollectElements overloads flatten a subtree depth-first, one into ElementInfoCS
 * wrappers and the other into the nodes themselves.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using Tallenex.Revit.LorroZo.Common;

namespace Tallenex.Revit.LorroZo.MEP.SystemElementsWalker
{
  public class SystemTreeElement
  {
    private Element e;
    private Connector cOut;
    private Connector cIn;
    private PipeFixtureInformation pipeFixtureInformation;
    public bool directConnectionToPipe;
    public int orderNumber;
    public bool DesignPoint { get; set; }

    private bool optimized;

    /// <summary>
    /// These are the tree links; parent is set only by AddChild, so a node that is built but never
    /// added keeps a null parent.
    /// </summary>
    private List<SystemTreeElement> childs;
    private SystemTreeElement parent;

    //pipe drop (from pipe length or/and pipe conenctors loss coefficient) 
    private double pressureDrop;//jednotková tl.ztráta
    private double pressureDropB; //místní ztráta 

    private double totalLineDrop;

    private double flow;
    private double velocity;

    public bool Optimized
    {
      get
      {
        return optimized;
      }
      set
      {
        optimized = value;
      }
    }
    public PipeFixtureInformation PipeFixtureInformation
    {
      get
      {
        return pipeFixtureInformation;
      }
      set
      {
        pipeFixtureInformation = value;
      }
    }

    public bool Balanced { get; set; }// balanced element is such an element that is some how balanced and the resistance adjustment does not have to take effect on it all its parent tree elements will be excluded from this operation

    public Connector ConnectorIn { get { return cIn; } set { cIn = value; } }
    public Connector ConnectorOut { get { return cOut; } set { cOut = value; } }
    public Element Element { get { return e; } }
    /// <summary>
    /// Id reads through e, so it needs a node built with an element; the parameterless constructor
    /// leaves e null.
    /// </summary>
    public ElementId Id { get { return e.Id; } }
    public SystemTreeElement Parent { get { return parent; } }

    public List<SystemTreeElement> Childs
    {
      get
      {
        return childs;
      }
    }

    public double PressureDrop
    {
      get
      {
        return pressureDrop;
      }
      set
      {
        pressureDrop = value;
      }
    }
    public double PressureDropB
    {
      get
      {
        return pressureDropB;
      }
      set
      {
        pressureDropB = value;
      }
    }
    /// <summary>
    /// This is the sum of the two drops, recomputed on each read and without a setter; for example,
    /// PressureDrop 120 plus PressureDropB 30 gives 150.
    /// </summary>
    public double TotalPressureDrop
    {
      get
      {
        return pressureDropB + pressureDrop;
      }
    }

    public double TotalLineDrop { get { return totalLineDrop; } set { totalLineDrop = value; } }
    public double Flow { get { return flow; } set { flow = value; } }
    public double Velocity { get { return velocity; } set { velocity = value; } }

    /// <summary>
    /// Chaining to the parameterless constructor first creates the empty child list and clears the
    /// flags; velocity stays 0 when the element has no pipe velocity parameter.
    /// </summary>
    public SystemTreeElement(Element e):this()
    {
      this.e = e;
      Parameter p = e.get_Parameter(BuiltInParameter.RBS_PIPE_VELOCITY_PARAM);
      if (p != null)
      {
        velocity = p.AsDouble();
      }
    }
    public SystemTreeElement()
    {
      optimized = false;
      childs = new List<SystemTreeElement>();
      Balanced = false;
    }
    public void AddChild(SystemTreeElement e)
    {
      // The child's parent is overwritten, but the child is not removed from a previous parent's
      // list.
      e.parent = this;
      childs.Add(e);
    }
    public void RemoveChild(SystemTreeElement e)
    {
      // The removed node keeps its parent reference.
      childs.Remove(e);
    }
    /// <summary>
    /// This is a pre-order, depth-first walk that starts at this node when no start is given. For a
    /// root with children A and B, where A has child C, the order is root, A, C, B; nodes without
    /// an element are walked but not added.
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
      foreach(SystemTreeElement ste in systemTreeElement.Childs)
      {
        CollectElements(ref elements, ste);
      }
    }
    public void CollectElements(ref List<SystemTreeElement> elements, SystemTreeElement systemTreeElement = null)
    {
      if (systemTreeElement == null)
      {
        systemTreeElement = this;
      }
      // Unlike the overload above, every node is added, including nodes that have no element.
      elements.Add(systemTreeElement);
      foreach (SystemTreeElement ste in systemTreeElement.Childs)
      {
        CollectElements(ref elements, ste);
      }
    }
  }
}
