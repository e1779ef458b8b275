/*
 * Builds the list of tabs shown in the tree, each tab pairing a title with the rule parameter
 * providers it shows.
 */
using System.Collections.Generic;

using Autodesk.Revit;
using Autodesk.Revit.DB;

using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Forms.RP;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Forms
{
    public class TabsControl
    {
        private List<NameIRuleParameterProviderExtended> treeTabs;

        public List<NameIRuleParameterProviderExtended> TreeTabs
        {
            get { return treeTabs; }
            set { treeTabs = value; }
        }

        public TabsControl(Document doc)
        {
            treeTabs = new List<NameIRuleParameterProviderExtended>();
            #region [Drawing Workshop]
            // Only one tab is created, titled "Drawing WorkShop" and holding a single
            // AssemblyViewConfig provider; another tab is added by building a further entry and
            // adding it to treeTabs in the same way.
            NameIRuleParameterProviderExtended tabDrawingWorkshop = new NameIRuleParameterProviderExtended("Drawing WorkShop",
                new List<IRuleParameterExtendedProvider>()
                    {
                        new AssemblyViewConfig()
                    });

            treeTabs.Add(tabDrawingWorkshop);
            #endregion
        }
    }
}
