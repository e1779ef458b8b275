namespace Tallenex.Revit.LE.Extentions.Common
{
    public partial class MyGeometry
    {
        /// <summary>
        /// Distance (feet) under which two points count as the same, as the walkers compare
        /// connector origins.
        /// </summary>
        public const double TOLLERANCE = 0.001;
    }
}
