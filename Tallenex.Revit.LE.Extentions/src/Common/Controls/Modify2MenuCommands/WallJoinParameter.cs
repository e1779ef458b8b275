/*
 * Defines the shared-parameter name used for wall-joining data and a private helper that creates a
 * shared parameter. The helper wraps the requested name, type, group and category in a one-entry
 * definition map and passes it, with a shared-parameter group name, to
 * SharedParameters.CreateSharedParametersNew against SharedParameters.evbeVikSharedFile.
 */
using System.CodeDom;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB.Architecture;


namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands
{
    public class WallJoinParameter
    {
        private const string WallJoinSharedParameter = "T4R_WallJoining_Data";

        public bool CheckIfWallJoinParameterIsAssignedToWalls()
        {
            ConfigAppDomain.GetComponentName();
            return false;
        }

        private static void CreateNewSharedParamter(Autodesk.Revit.DB.Document doc, string parameterName, BuiltInParameterGroup parameterGroup, string sharedParameterGroup = "SortMark", ParameterType parameterType = ParameterType.Text, Category defaultCategory = null)
        {
            CategorySet categories = new CategorySet();
            categories.Insert(defaultCategory);
            Dictionary<string, SharedParameters.Definition> parameters = new Dictionary<string, SharedParameters.Definition>();
            // The dictionary is keyed by the parameter name, so the call below creates exactly one
            // definition; the two false flags and the group are passed through unchanged from this
            // method's arguments and defaults.
            parameters[parameterName] = new SharedParameters.Definition(
                parameterName,
                parameterType,
                categories,
                parameterGroup,
                false,
                false);
            SharedParameters.CreateSharedParametersNew(
                doc,
                SharedParameters.evbeVikSharedFile,
                sharedParameterGroup,
                parameters,
                false,
                true,
                false);
        }

    }
}
