namespace Tallenex.RevitProducts
{
    /// <summary>An installed host version.</summary>
    public class RevitProduct
    {
        public RevitProductDefinition Definition { get; set; }

        /// <summary>Full path of the product's settings file (Revit.ini) of the current user.</summary>
        public string RevitIniLocation { get; set; }
    }
}
