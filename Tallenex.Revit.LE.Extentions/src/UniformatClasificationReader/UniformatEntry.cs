namespace Tallenex.Revit.LE.Extentions.UniformatClasificationReader
{
    /// <summary>
    /// An entry of the Uniformat classification tree (the browser keeps a list of them).
    /// </summary>
    public class UniformatEntry
    {
    }
}
