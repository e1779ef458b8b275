/*
 * Holds the installed host versions as a list and copies each one's ident into the XML-rooted
 * ident list that setup records keep.
 */
using System.Collections.Generic;

namespace Tallenex.RevitProducts
{
    public class RevitProducts : List<RevitProduct>
    {
        /// <summary>The idents of these products, in the same order.</summary>
        public RevitProductIdents GetProductIdents()
        {
            RevitProductIdents result = new RevitProductIdents();
            foreach (RevitProduct product in this)
            {
                result.Add(product.Definition.Ident);
            }
            return result;
        }
    }
}
