/*
 * Pairs a main element with a list of related elements and an untyped extra object;
 * AddRelatedElement appends without checking for nulls or duplicates.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using System.Xml.Serialization;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Architecture;

namespace Tallenex.Revit.LE.Extentions.Common.StorageClasses
{
  public class RelatedElementsList
  {
    public Element MainElement;
    public List<Element> RelatedElements;
    /// <summary>
    /// Not set by this class; it stays null until assigned from outside.
    /// </summary>
    public object AdditionalObject;
    public RelatedElementsList(Element mainElement)
    {
      this.MainElement = mainElement;
      this.RelatedElements = new List<Element>();
    }
    public void AddRelatedElement(Element element)
    {
      this.RelatedElements.Add(element);
    }
  }
}
