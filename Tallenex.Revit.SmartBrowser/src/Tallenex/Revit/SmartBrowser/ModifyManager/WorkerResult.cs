/*
 * Holds a DataTable and a two-level, string-keyed dictionary of ParameterData lists in one object.
 * The parameterless constructor leaves both fields null, and the other stores the given
 * references.
 */
using System.Collections.Generic;
using System.Data;
using LoadFamily;

namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
    public class WorkerResult
    {
        public DataTable dt;
        public Dictionary<string, Dictionary<string, List<ParameterData>>> familyTypesAndParametes;

        public WorkerResult()
        {
        }

        public WorkerResult(DataTable dt, Dictionary<string, Dictionary<string, List<ParameterData>>> familyTypesAndParametes)
        {
            this.dt = dt;
            this.familyTypesAndParametes = familyTypesAndParametes;
        }
    }
}
