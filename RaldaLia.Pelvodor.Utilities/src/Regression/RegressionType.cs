/*
 * Names the three curve forms a regression can use: linear, logarithmic, power.
 */
namespace RaldaLia.Pelvodor.Utilities.Regression
{
    public enum RegressionType
    {
        Linear,
        Logarithmic,
        Power,
    }
}
