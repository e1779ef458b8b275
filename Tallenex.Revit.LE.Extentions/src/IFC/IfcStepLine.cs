using System.Windows.Forms;
using System.Windows.Media.Media3D;

using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.IFC
{
    /// <summary>
    /// Represents a command line in *.ifc-file
    /// </summary>
    public class IfcStepLine
    {
        /// <summary>
        /// The complete line
        /// </summary>
        public string LineFull;

        //Components of command line ---------------

        /// <summary>
        /// The numeric id of the element
        /// </summary>
        public long Number;

        /// <summary>
        /// The parameter string of the command
        /// </summary>
        public string LineCommand;

        /// <summary>
        /// Name of the Ifc command
        /// </summary>
        public string CommandName;

        //------------------------------------------

        public IfcStepLine(string line)
        {
            // Expects the form "#123=IFCWALL(...)": the leading '#' is dropped, then the line is
            // split at the first '='.
            LineFull = line;
            var splitedFirstChar = LineFull.Substring(1);

            // Limiting the split to 2 parts keeps any '=' inside the parameters within
            // LineCommand.
            var splittedLine = splitedFirstChar.Split(new[] { '=' }, 2);
            // A line without '=' or with a non-numeric id throws here. Leading and trailing
            // spaces, for example "#12 = X", are accepted by ToInt64.
            Number = System.Convert.ToInt64(splittedLine[0]);

            LineCommand = splittedLine[1];

            // For "IFCWALL(...)", this gives "IFCWALL". Any space before '(' stays in the name.
            CommandName = LineCommand.Split('(')[0];

        }

    }

}
