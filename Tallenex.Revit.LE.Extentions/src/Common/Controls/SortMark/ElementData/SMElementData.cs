/*
 * Stores a string-to-string dictionary as XML text in a string parameter of a Revit element and
 * reads it back. Save serializes the whole instance with XmlSerializer into the named parameter.
 * Load turns that same parameter text back into a new instance.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.HellperClasses;
using Tallenex.Revit.LE.Extentions.Common.FormSettings;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.ElementData
{
    [Serializable()]
    public class SMElementData : SerializableDictionary<string, string>
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the instance during
        /// Deserialize in Load.
        /// </summary>
        public SMElementData()
            : base()
        {
        }

        /// <summary>
        /// Returns null when the element is null, when the parameter is missing or is not a string
        /// parameter, or when its text is null or only whitespace. Otherwise it returns the
        /// deserialized dictionary; an XML error is not caught here and reaches the caller.
        /// </summary>
        public static SMElementData Load(Element element, string parameterName)
        {
            if (element == null)
                return null;

            SMElementData elementData = null;

            Parameter param = element.get_Parameter(parameterName);
            if (param != null && param.StorageType == StorageType.String)
            {
                string paramValue = param.AsString();
                if (paramValue != null && paramValue.Trim().Length > 0)
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(SMElementData));
                    StringReader reader = new StringReader(paramValue);
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // With DTD processing ignored and no resolver, the reader does not process
                    // DTDs or load external resources named in the stored text.
                    settings.DtdProcessing = DtdProcessing.Ignore;
                    settings.XmlResolver = null;
                    using (XmlReader xmlReader = XmlReader.Create(reader, settings))
                    {
                        elementData = (SMElementData)xmlSerializer.Deserialize(xmlReader);
                    }
                }
            }

            return elementData;
        }

        /// <summary>
        /// Does nothing for a null element or for a missing or non-string parameter. Otherwise it
        /// overwrites the parameter, which is a document change, so a Revit transaction must be
        /// open.
        /// </summary>
        public void Save(Element element, string parameterName)
        {
            if (element == null)
                return;

            Parameter param = element.get_Parameter(parameterName);
            if (param != null && param.StorageType == StorageType.String)
            {
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // An empty prefix-to-namespace mapping keeps the default xsi and xsd namespace
                // declarations off the root element.
                ns.Add("", "");

                XmlSerializer serializer = new XmlSerializer(typeof(SMElementData));
                StringWriter writer = new StringWriter();
                serializer.Serialize(writer, this, ns);
                String paramValue = writer.ToString();

                param.Set(paramValue);
            }
        }
    }
}
