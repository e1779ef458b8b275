/*
 * Holds the activation reply and converts it to and from XML text with a Response root element,
 * following the same pattern as ActivateRequest.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Tallenex.Products.Licence.WebServiceClasses
  {
  [XmlRoot(ElementName="Response")]
  public class ActivateResponse
    {
    /// <summary>
    /// Always written, being a value type; an absent element on input leaves it 0.
    /// </summary>
    public Int32 ResultCode;
    public String ActivationCode;
    
    public String Message;
    public String TransactionId;

    public String Serialize()
      {
      String serializedEquipment = null;
      XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
      // Suppresses the xsi and xsd namespace declarations on the root element.
      ns.Add("", "");
      XmlSerializer ser = new XmlSerializer(typeof(ActivateResponse));
      StringWriter writer = new StringWriter();
      ser.Serialize(writer, this, ns);
      serializedEquipment = writer.ToString();
      return serializedEquipment;
      }

    public static ActivateResponse DeSerialize(String content)
      {
      ActivateResponse equipment = null;
      XmlSerializer ser = new XmlSerializer(typeof(ActivateResponse));
      StringReader reader = new StringReader(content);
      // The as cast yields null only if the serializer returns another type; bad XML throws
      // instead.
      equipment = ser.Deserialize(reader) as ActivateResponse;
      return equipment;
      }

    public override string ToString()
      {
      return String.Format("{0}(ResultCode = '{1}', ActivationCode = '{2}', Message = '{3}', TransactionId = '{4}')",
        this.GetType().Name, ResultCode, ActivationCode, Message, TransactionId);
      }
    }
}
