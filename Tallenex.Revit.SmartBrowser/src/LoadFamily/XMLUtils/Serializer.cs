/*
 * Reads and writes objects as XML with XmlSerializer, either through a file or through a string.
 * File paths first have '<' and '>' removed. Each call builds a new serializer from the object's
 * runtime type or from the given type.
 */
using System;
using System.Text;
using LoadFamily.XMLDataClases;
using System.Xml.Serialization;
using System.IO;

namespace LoadFamily.XMLUtils
{
    public class Serializer
    {
        /// <summary>
        /// FileMode.Create replaces an existing file. The stream is closed in finally even if
        /// Serialize throws.
        /// </summary>
        internal static void SerializeXml(object oSerializationObject, string sFileName)
        {

            sFileName = PrepareFileName(sFileName);

            XmlSerializer x = new XmlSerializer(oSerializationObject.GetType());
            FileStream fs = new FileStream(sFileName, FileMode.Create);

            try
            {
                x.Serialize(fs, oSerializationObject);
            }
            finally
            {
                fs.Close();
            }

        }

        public static object DeserializeXml(Type oSerializationClass, string sFileName)
        {
            sFileName = PrepareFileName(sFileName);

            XmlSerializer x = new XmlSerializer(oSerializationClass);
            // Opens the file read-only. A missing file throws from the FileStream constructor
            // before the try, so there is no stream to close.
            FileStream fs = new FileStream(sFileName, FileMode.Open, FileAccess.Read);
            object oDeSerialized = null;

            try
            {
                oDeSerialized = x.Deserialize(fs);
            }
            finally
            {
                fs.Close();
            }

            return oDeSerialized;
        }

        /// <summary>
        /// The XML text comes first and the type second, the reverse of the file overload; this
        /// order is what tells the two signatures apart.
        /// </summary>
        public static object DeserializeXml(string s, Type oSerializationClass)
        {
            XmlSerializer x = new XmlSerializer(oSerializationClass);
            StringBuilder sb = new StringBuilder(s);
            StringReader sr = new StringReader(s);
            object oDeSerialized = x.Deserialize(sr);

            return oDeSerialized;
        }

        /// <summary>
        /// Only these two characters are removed: "&lt;Doors&gt;.xml" becomes "Doors.xml".
        /// </summary>
        public static string PrepareFileName(string fileName)
        {
            string preparedFileName = fileName;

            preparedFileName = preparedFileName.Replace("<", "");
            preparedFileName = preparedFileName.Replace(">", "");

            return preparedFileName;
        }

        public static string SerializeXml(object oSerializationObject)
        {
            XmlSerializer x = new XmlSerializer(oSerializationObject.GetType());

            // StringWriter reports UTF-16, so the returned text's XML declaration names utf-16.
            StringWriter sw = new StringWriter();

            x.Serialize(sw, oSerializationObject);

            StringBuilder sb = sw.GetStringBuilder();

            return sb.ToString();
        }

    }
}
