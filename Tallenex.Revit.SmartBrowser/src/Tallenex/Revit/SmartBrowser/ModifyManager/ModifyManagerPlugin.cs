/*
 * Holds plain data records for tracking modifications. ParamInfoForModifyState keeps flags for how
 * a parameter changed, its shared parameter file, earlier names and a status that starts at Empty.
 * FamilyAndTypeInfo pairs a status with the earlier family and type names.
 */
using System.Collections.Generic;

using Tallenex.Mui;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;

using Tallenex.Revit.LE.Extentions.Common;
using Autodesk.Revit.UI.Selection;
using Tallenex.Revit.SmartBrowser.Forms;
using System.Windows.Forms;
using Tallenex.Revit.SmartBrowser.ExternalCommands;

namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
    public class ParamInfoForModifyState
    {
        public bool newParameter = false;
        public bool missingParam = false;
        public bool changedValue = false;
        public bool renamedParameter = false;
        public bool modified = false;
        public string sharedParameterFile;
        /// <summary>
        /// Starts as an empty list, not null, so callers can add names without creating it first.
        /// </summary>
        public List<string> oldParameterName = new List<string>();
        public ActionStatus parameterStatus = ActionStatus.Empty;

    }

    public class FamilyAndTypeInfo
    {
        /// <summary>
        /// Not initialized here, so it holds the enum's default value until it is set.
        /// </summary>
        public ActionStatus action;
        public List<string> OldFamilyName = new List<string>();
        public List<string> OldTypeName = new List<string>();
    }


}
