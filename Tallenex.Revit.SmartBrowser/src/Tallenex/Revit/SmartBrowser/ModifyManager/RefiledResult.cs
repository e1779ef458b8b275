/*
 * Pairs a list of oFamily entries with a DataTable in two public fields, set by the second
 * constructor or left null by the first.
 */
using LoadFamily.XMLDataClases;
using System.Collections.Generic;
using System.Data;

namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
    public class RefiledResult
    {
        public List<oFamily> families;
        public DataTable dt;

        public RefiledResult()
        { }

        public RefiledResult(List<oFamily> families, DataTable dt)
        {
            this.families = families;
            this.dt = dt;
        }
    }
}
