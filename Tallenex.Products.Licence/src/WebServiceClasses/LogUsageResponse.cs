/*
 * Holds the usage-log reply, a result code and transaction id, and converts it to and from XML
 * text under a Response root, the same root name ActivateResponse uses.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Tallenex.Products.Licence.WebServiceClasses
  {
  [XmlRoot(ElementName="Response")]
  public class LogUsageResponse
    {
    public Int32 ResultCode;
    public String TransactionId;

    public String Serialize()
      {
      String serializedEquipment = null;
      XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
      // Keeps namespace declarations off the root element.
      ns.Add("", "");
      XmlSerializer ser = new XmlSerializer(typeof(LogUsageResponse));
      StringWriter writer = new StringWriter();
      ser.Serialize(writer, this, ns);
      serializedEquipment = writer.ToString();
      return serializedEquipment;
      }

    public static LogUsageResponse DeSerialize(String content)
      {
      LogUsageResponse equipment = null;
      XmlSerializer ser = new XmlSerializer(typeof(LogUsageResponse));
      StringReader reader = new StringReader(content);
      // Bad XML or a root other than Response throws; a missing ResultCode element leaves it 0.
      equipment = ser.Deserialize(reader) as LogUsageResponse;
      return equipment;
      }
    
    public override string ToString()
      {
      return String.Format("{0}(ResultCode = '{1}', TransactionId = '{2}')",
        this.GetType().Name, ResultCode, TransactionId);
      }
    }
}
