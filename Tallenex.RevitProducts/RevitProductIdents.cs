using System.Collections.Generic;
using System.Xml.Serialization;

namespace Tallenex.RevitProducts
{
    /// <summary>Idents of host versions, as the setup configuration and install record keep them.</summary>
    [XmlRoot(ElementName = "RevitProductIdents")]
    public class RevitProductIdents : List<RevitProductIdent>
    {
        /// <summary>Produces "RevitProductIdents{2019, 2020}" for the log.</summary>
        public override string ToString()
        {
            return GetType().Name + "{" + string.Join(", ", this) + "}";
        }
    }
}
