/*
 * Builds the list of named tabs for the sheet dimension forms. The constructor fills it with a
 * single tab named Drawing WorkShop, which holds one AssemblyViewConfig provider.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Architecture;
using Rule = Autodesk.Revit.DB.Architecture.Room ;

using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Utilities.Wraps;

using Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.Forms.RP;
using Tallenex.Revit.LorroZo.Migrate2013.Services.Rule;
using Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.Forms.RP.UserControls;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Migrate2013.Services.SheetDimension;
using Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.WorkShop;

namespace Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.Forms
{
    /// <summary>
    /// Объединяет в себе список вкладок. 
    /// </summary>
    public class TabsControl
    {

        private List<NameIRuleParameterProviderExtended> treeTabs;

        /// <summary>
        /// The setter lets callers replace the whole list, while the constructor always starts from
        /// a new empty list.
        /// </summary>
        public List<NameIRuleParameterProviderExtended> TreeTabs
        {
            get { return treeTabs; }
            set { treeTabs = value; }
        }
      
        public TabsControl(Document doc)
        {

            treeTabs = new List<NameIRuleParameterProviderExtended>();


            // The tab name is a fixed string here and is not read through Localization.
            string nameSheet3 = "Drawing WorkShop";
            List<IRuleParameterExtendedProvider> rule3 = new List<IRuleParameterExtendedProvider>();
            rule3.Add( new AssemblyViewConfig() );

            // Each tab pairs a name with its list of rule parameter providers, and this list holds
            // only AssemblyViewConfig.
            NameIRuleParameterProviderExtended Tab3 = new NameIRuleParameterProviderExtended(nameSheet3, rule3);
            

            treeTabs.Add(Tab3);
        }
    }
}
