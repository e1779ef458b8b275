/*
 * A string list serialized under an XML root named ComponentIds, which prints as, for example,
 * ComponentIds{a, b}.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace Tallenex.Products
{
	/// <summary>Идентификаторы компонентов для продукта</summary>
	[XmlRoot(ElementName = "ComponentIds")]
	public class ComponentIds : List<String>
	{
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(this.GetType().Name + "{");
			bool first = true;
			foreach (String id in this)
			{
				// The flag puts a separator only between ids, so an empty list prints
				// ComponentIds{}.
				if (!first)
					sb.Append(", ");
				sb.Append(id);
				first = false;
			}
			sb.Append("}");
			return sb.ToString();
		}
	}
}
