using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Tallenex.FENNOTOR.Pelvodor.Utilities.SerializationUtils
{
    /// <summary>
    /// Writes objects to XML files and reads them back with XmlSerializer.
    /// </summary>
    public class Serializer
    {
        /// <summary>
        /// FileMode.Create replaces any existing file of that name.
        /// </summary>
        public static void SerializeXml(object oSerializationObject, string sFileName)
        {
            sFileName = StringUtils.PrepareFileName(sFileName);
            XmlSerializer serializer = new XmlSerializer(oSerializationObject.GetType());
            using (FileStream fs = new FileStream(sFileName, FileMode.Create))
            {
                serializer.Serialize(fs, oSerializationObject);
            }
        }

        /// <summary>
        /// With validate, a file that gives a schema validation error is not
        /// deserialized and null is returned. With useCanDeserializeToCheck, null is returned when
        /// the root element does not belong to the type. Other errors reach the caller.
        /// </summary>
        public static object DeserializeXml(Type oSerializationClass, string sFileName, bool validate, bool useCanDeserializeToCheck = false)
        {
            sFileName = StringUtils.PrepareFileName(sFileName);
            XmlSerializer serializer = new XmlSerializer(oSerializationClass);
            if (validate)
            {
                bool valid = true;
                XmlReaderSettings settings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
                settings.ValidationEventHandler += (s, e) => valid = false;
                using (XmlReader validator = XmlReader.Create(sFileName, settings))
                {
                    while (validator.Read()) { }
                }
                if (!valid)
                    return null;
            }
            using (XmlReader reader = XmlReader.Create(sFileName))
            {
                if (useCanDeserializeToCheck && !serializer.CanDeserialize(reader))
                    return null;
                return serializer.Deserialize(reader);
            }
        }
    }
}
