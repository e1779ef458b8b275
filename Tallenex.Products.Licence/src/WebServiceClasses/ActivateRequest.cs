/*
 * Holds an activation request and converts it to and from XML text through XmlSerializer, with
 * Data nested as a child element.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Tallenex.Products.Licence.WebServiceClasses
  {
  [XmlRoot(ElementName="Request")]
  public class ActivateRequest
    {
    public String SerialNumber;
    public String RequestCode;

    public ActivateRequestData Data;

    public String Serialize()
      {
      String serializedEquipment = null;
      XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
      // The empty prefix-namespace pair keeps the xsi and xsd namespace declarations off the root
      // element, so the output starts with a bare Request element.
      ns.Add("", "");
      XmlSerializer ser = new XmlSerializer(typeof(ActivateRequest));
      StringWriter writer = new StringWriter();
      ser.Serialize(writer, this, ns);
      serializedEquipment = writer.ToString();
      return serializedEquipment;
      }

    public static ActivateRequest DeSerialize(String content)
      {
      ActivateRequest equipment = null;
      XmlSerializer ser = new XmlSerializer(typeof(ActivateRequest));
      StringReader reader = new StringReader(content);
      // Malformed XML makes Deserialize throw, and so does a root element other than Request.
      equipment = ser.Deserialize(reader) as ActivateRequest;
      return equipment;
      }

    public override string ToString()
      {
      return String.Format("{0}(SerialNumber = '{1}', RequestCode = '{2}', Data = '{3}')",
        this.GetType().Name, SerialNumber, RequestCode, Data == null ? "" : Data.ToString());
      }
    }
}
