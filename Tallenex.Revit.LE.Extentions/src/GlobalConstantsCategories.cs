namespace Tallenex.Revit.LE.Extentions
{
    /// <summary>
    /// Integer values of the BuiltInCategory members named in each summary, for comparing against a
    /// category's ElementId integer value.
    /// </summary>
    public class GlobalConstantsCategories
    {
        /// <summary>
        /// Generic model BuiltInCategory.OST_GenericModel
        /// </summary>
        public static int GenericModel = -2000151;

        /// <summary>
        /// Lines BuiltInCategory.OST_Lines
        /// </summary>
        public static int Lines = -2000051;

        /// <summary>
        /// Pipe Curves BuiltInCategory.OST_PipeCurves
        /// </summary>
        public static int PipeCurves = -2008044;

        /// <summary>
        /// Pipe Fittings BuiltInCategory.OST_PipeFitting
        /// </summary>
        public static int PipeFitting = -2008049;

        /// <summary>
        /// Fire Protection BuiltInCategory.OST_Sprinklers
        /// </summary>
        public static int Sprinklers = -2008099;

        /// <summary>
        /// Structural Framing BuiltInCategory.OST_StructuralFraming
        /// </summary>
        public static int StructuralFraming = -2001320;
    }
}
