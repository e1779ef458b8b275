/*
 * A subclass of ElementBrowser with an empty constructor and no members of its own; all behaviour
 * comes from the base class.
 */
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Properties;
using Tallenex.Mui;

namespace Tallenex.Revit.LorroZo.Common.Controls
{
  public class ElementBrowserGroupingByParameters : ElementBrowser
  {
    public ElementBrowserGroupingByParameters()
    {
    }
  }
}
