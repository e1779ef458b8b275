namespace Tallenex.FENNOTOR.Pelvodor.Utilities.Regression
{
    /// <summary>
    /// Represents the type of regression model for an interpolation
    /// </summary>
    public enum RegressionType
    {
        /// <summary>
        /// Linear regression (Y(X)=A*X+B)
        /// </summary>
        Linear,
        /// <summary>
        /// Logarithmic regression (Y(X)=A*Ln(X)+B)
        /// </summary>
        Logarithmic,
        /// <summary>
        /// Power regression (Y(X)=A*X^B)
        /// </summary>
        Power
    }
}
