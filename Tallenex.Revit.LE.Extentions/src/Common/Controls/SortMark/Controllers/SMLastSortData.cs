using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Controllers
{
    /// <summary>
    /// The values an element had when it was last numbered for a category's mark parameter,
    /// kept (as XML) in the element's sort-mark data under GetName().
    /// </summary>
    [Serializable]
    public class SMLastSortData
    {
        public string CategoryName;
        public string ParameterName;
        public SMLastSortDataItems DataItems = new SMLastSortDataItems();

        public SMLastSortData()
        {
        }

        public SMLastSortData(string categoryName, string parameterName)
        {
            CategoryName = categoryName;
            ParameterName = parameterName;
        }

        public static string GetName(string categoryName, string parameterName)
        {
            return categoryName + "-" + parameterName;
        }

        public string GetName()
        {
            return GetName(CategoryName, ParameterName);
        }

        public string Serialize()
        {
            using (StringWriter writer = new StringWriter())
            {
                new XmlSerializer(typeof(SMLastSortData)).Serialize(writer, this);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Null when the text is no sort data.
        /// </summary>
        public static SMLastSortData DeSerialize(string xml)
        {
            try
            {
                using (StringReader reader = new StringReader(xml))
                    return (SMLastSortData)new XmlSerializer(typeof(SMLastSortData)).Deserialize(reader);
            }
            catch
            {
                return null;
            }
        }
    }

    [Serializable]
    public class SMLastSortDataItem
    {
        public string Name;
        public string Value;

        public SMLastSortDataItem()
        {
        }

        public SMLastSortDataItem(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }

    [Serializable]
    public class SMLastSortDataItems : List<SMLastSortDataItem>
    {
        public bool ContainsKey(string name)
        {
            return this.Any(i => i.Name == name);
        }

        /// <summary>
        /// The item's value, or DBNull when it has none (it goes into a table cell).
        /// </summary>
        public object GetValue(string name)
        {
            SMLastSortDataItem item = this.FirstOrDefault(i => i.Name == name);
            return item == null || item.Value == null ? (object)DBNull.Value : item.Value;
        }
    }
}
