/*
 * Declares two nested enums: one sorts a system as ducts, pipes or other, and one gives a
 * connector's flow as in, out or none.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;

namespace Tallenex.Revit.LE.Extentions.MEP.CompleteSystemElementsWalker
{
    public class SystemTypeEnumeration
    {
        public enum SystemType
        {
            Ducts,
            Pipes,
            Other
        }
        public enum ConnectorFlowDirection
        {
            IN,
            OUT,
            NONE
        }



        /// <summary>
        /// No instance is needed to use the enums, because nested types are reached through the
        /// class name.
        /// </summary>
        public SystemTypeEnumeration()
        { 
        
        }

    }
}
