using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using Autodesk.Revit.DB;

using Tallenex.Mui;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Class providing some generic methods for serialization and deserialization.
    /// </summary>
    public class Serializer
    {
        public Serializer()
        {
        }

        /// <summary>
        /// This method deserializes an object from an XML file.
        /// </summary>
        /// <param name="oSerializationClass"></param>
        /// <param name="sFileName"></param>
        public static object DeserializeXml(Type oSerializationClass, string sFileName)
        {

            // Strips the same characters as the write path, so a given name maps to the same file
            // both ways.
            sFileName = PrepareFileName(sFileName);
            // A missing file yields null, as does any read or parse error below, which is only
            // logged.
            if (!File.Exists(sFileName))
                return null;


            FileStream fs = null;
            object oTeaser = null;
            try
            {
                var serializedClass = new XmlSerializer(oSerializationClass);
                fs = new FileStream(sFileName, FileMode.Open,  FileAccess.Read);



                oTeaser = serializedClass.Deserialize(fs);

            }
            catch (Exception except)
            {
                DebugUtilities.WriteLine(" DeserializeXml(Type oSerializationClass, string sFileName)  ", except);
            }
            finally
            {
                // fs is still null when the serializer or the stream failed to construct; the
                // empty catch absorbs the resulting exception.
                try
                {
                    fs.Close();
                }
                catch
                {
                }
            }
            return oTeaser;
        }



        /// <summary>
        /// This method deserializes an object from an XML string.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="oSerializationClass"></param>
        /// <returns></returns>
        public static object DeserializeXml(string s, Type oSerializationClass)
        {
            // Null, empty or whitespace input gives null. Unlike the file overload, parse errors
            // reach the caller.
            if (String.IsNullOrWhiteSpace(s) == false)
            {
                XmlSerializer serializedClass = new XmlSerializer(oSerializationClass);

                var reader = new StringReader(s);


                return serializedClass.Deserialize(reader);
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// This method prepares the file name to serialize to, so that it doesn't contain any
        /// odd character.
        /// </summary>
        /// <param name="fileName"></param>
        public static string PrepareFileName(string fileName)
        {
            // Removes only '<' and '>', and other characters invalid in paths pass through. For
            // example, "a<b>.xml" becomes "ab.xml". A null name throws.
            string retVal = fileName;
            retVal = retVal.Replace("<", "");
            retVal = retVal.Replace(">", "");
            return retVal;
        }

        /// <summary>
        /// This method serializes a given object to an XML file
        /// </summary>
        /// <param name="oSerializationObject"></param>
        /// <param name="sFileName"></param>
        public static void SerializeXml(Object oSerializationObject, string sFileName)
        {
            sFileName = PrepareFileName(sFileName);
            XmlSerializer serializedClass = null;
            // Only an ExternalException from building the serializer is handled: it is recorded
            // and shown, and nothing is written. Other errors propagate.
            try
            {
                serializedClass = new XmlSerializer(oSerializationObject.GetType());
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
                GlobalErrorHandler.SetLastSerializationError();
                Utilities.ShowTextError(Localization.GetString("message055"));
                return;
            }
            // FileMode.Create replaces any existing file of that name.
            using (var fs = new FileStream(sFileName, FileMode.Create))
            {
                serializedClass.Serialize(fs, oSerializationObject);
            }
        }



        /// <summary>
        /// This method serializes a given object to an XML file
        /// </summary>
        /// <param name="oSerializationObject"></param>
        public static string SerializeXml(Object oSerializationObject)
        {
            XmlSerializer serializedClass = null;
            try
            {
                serializedClass = new XmlSerializer(oSerializationObject.GetType());
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
                GlobalErrorHandler.SetLastSerializationError();
                Utilities.ShowTextError(Localization.GetString("message055"));
                // An empty string, not null, signals this failure.
                return String.Empty;
            }

            // A StringWriter reports UTF-16, so the XML declaration says utf-16 whatever encoding
            // the string is later saved in.
            var writer = new StringWriter();
            serializedClass.Serialize(writer, oSerializationObject);

            // this get the data as string
            StringBuilder builder = writer.GetStringBuilder();

            return builder.ToString();
        }


    }

}
