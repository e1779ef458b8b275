/*
 * Holds a usage-log request and converts it to and from XML text; it shares the Request root name
 * with ActivateRequest, so the caller must pick the type to deserialize into.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Tallenex.Products.Licence.WebServiceClasses
  {
  [XmlRoot(ElementName="Request")]
  public class LogUsageRequest
    {
    public String SerialNumber;
    public String RequestCode;
    public String ActivationCode;
    public String PackageId;
    public String ComponentId;
    /// <summary>
    /// Kept as a plain string, so its format is whatever the caller puts in and is not checked
    /// here.
    /// </summary>
    public String DateTime;

    public LogUsageRequestData Data;

    public String Serialize()
      {
      String serializedEquipment = null;
      XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
      // Removes the xsi and xsd namespace declarations from the Request root.
      ns.Add("", "");
      XmlSerializer ser = new XmlSerializer(typeof(LogUsageRequest));
      StringWriter writer = new StringWriter();
      ser.Serialize(writer, this, ns);
      serializedEquipment = writer.ToString();
      return serializedEquipment;
      }

    public static LogUsageRequest DeSerialize(String content)
      {
      LogUsageRequest equipment = null;
      XmlSerializer ser = new XmlSerializer(typeof(LogUsageRequest));
      StringReader reader = new StringReader(content);
      equipment = ser.Deserialize(reader) as LogUsageRequest;
      return equipment;
      }

    public override string ToString()
      {
      // A null Data prints as empty quotes rather than throwing.
      return String.Format("{0}(SerialNumber = '{1}', RequestCode = '{2}', ActivationCode = '{3}', PackageId = '{4}', ComponentId = '{5}', DateTime = '{6}', Data = '{7}')",
        this.GetType().Name, SerialNumber, RequestCode, ActivationCode, PackageId, ComponentId, DateTime,
        Data == null ? "" : Data.ToString());
      }
  }
}
