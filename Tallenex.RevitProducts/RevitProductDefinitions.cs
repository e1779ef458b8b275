using System.Collections.Generic;

namespace Tallenex.RevitProducts
{
    public class RevitProductDefinitions : List<RevitProductDefinition>
    {
        /// <summary>The definitions with the given ident; empty when none has it.</summary>
        public RevitProductDefinitions FilterByIdent(RevitProductIdent ident)
        {
            RevitProductDefinitions result = new RevitProductDefinitions();
            result.AddRange(FindAll(d => d.Ident.Equals(ident)));
            return result;
        }
    }
}
