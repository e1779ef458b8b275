using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.DefineConnections
{
    /// <summary>
    /// Sets how framing members are connected at their ends: fixed where they work together with
    /// what they meet, pinned otherwise.
    /// </summary>
    public class SetLoad
    {
        public const string Start = "Start";
        public const string End = "End";
        public const string Both = "Both";

        /// <summary>
        /// The host's end release kinds used here.
        /// </summary>
        public const int ReleaseFixed = 0;
        public const int ReleasePinned = 1;

        public SetLoad(ExternalCommandData commandData)
        {
        }

        /// <summary>
        /// Sets the release of the end(s) named (Start, End or Both) of each member.
        /// </summary>
        public void SetLoads(HashSet<ElementInfoCS> elements, string accordingTo, bool goodCooperation)
        {
            int release = goodCooperation ? ReleaseFixed : ReleasePinned;
            foreach (ElementInfoCS element in elements)
            {
                if (element.Element == null)
                    continue;
                if (accordingTo != End)
                    ElementInfoCS.SetParameterValue(element.Element, BuiltInParameter.STRUCTURAL_START_RELEASE_TYPE, release);
                if (accordingTo != Start)
                    ElementInfoCS.SetParameterValue(element.Element, BuiltInParameter.STRUCTURAL_END_RELEASE_TYPE, release);
            }
        }
    }
}
