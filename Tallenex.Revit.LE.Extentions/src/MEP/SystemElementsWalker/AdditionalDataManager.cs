using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.MEP.SystemElementsWalker
{
    /// <summary>
    /// The shared parameters the system walker writes: the design point (Yes/No) of pipe fittings.
    /// </summary>
    public class AdditionalDataManager
    {
        private readonly ExternalCommandData _commandData;

        public AdditionalDataManager(object owner, ExternalCommandData commandData)
        {
            _commandData = commandData;
        }

        /// <summary>
        /// Creates the design-point instance parameter on pipe fittings (when asked), in the
        /// walker's shared parameter file (made anew when asked).
        /// </summary>
        public void CreateSharedParameters(bool designPoint, bool deleteIfExistSharedParametersFile)
        {
            if (!designPoint)
                return;
            Document document = _commandData.Application.ActiveUIDocument.Document;
            CategorySet categories = new CategorySet();
            categories.Insert(document.Settings.Categories.get_Item(BuiltInCategory.OST_PipeFitting));
            var definitions = new Dictionary<string, SharedParameters.Definition>
            {
                { SystemGlobalParameters.DesignPoint_ParameterName, new SharedParameters.Definition(SystemGlobalParameters.DesignPoint_ParameterName, ParameterType.YesNo, categories) }
            };
            SharedParameters.CreateSharedParametersNew(document, "SystemElementsWalker.txt", "SystemElementsWalker", definitions, deleteIfExistSharedParametersFile);
        }
    }
}
