namespace Tallenex.RevitProducts
{
    /// <summary>A host version known to the machine, whether installed or not.</summary>
    public class RevitProductDefinition
    {
        public RevitProductIdent Ident { get; set; }

        /// <summary>The product's name; its settings folder carries the same name.</summary>
        public string Name { get; set; }
    }
}
