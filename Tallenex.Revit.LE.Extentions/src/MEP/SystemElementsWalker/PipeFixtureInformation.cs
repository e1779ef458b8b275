/*
 * Holds an SK value that starts at zero and a list of fixture ids that starts empty.
 */
using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions.MEP.SystemElementsWalker
{
    public class PipeFixtureInformation
    {
        public int SK;
        public List<int> FixturIdList;

        public PipeFixtureInformation()
        {
            SK = 0;
            FixturIdList = new List<int>();
        }
    }
}
