namespace Tallenex.Revit.LE.Extentions.Regression
{
    /// <summary>
    /// Regression type
    /// </summary>
    public enum RegressionType
    {
        /// <summary>
        /// Linear regression
        /// </summary>
        Linear,

        /// <summary>
        /// Logarithmic regression
        /// </summary>
        Logarithmic,

        /// <summary>
        /// Power regression
        /// </summary>
        Power
    }
}
