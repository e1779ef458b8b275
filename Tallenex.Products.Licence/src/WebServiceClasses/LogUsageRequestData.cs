/*
 * Machine and user details sent as the Data child of a LogUsageRequest; a subset of the fields in
 * ActivateRequestData, without the person and company fields.
 */
using System;
using System.Xml.Serialization;

namespace Tallenex.Products.Licence.WebServiceClasses
  {
  [XmlRoot(ElementName="Data")]
  public class LogUsageRequestData
    {
    public String ComputerName;
    public String UserName;
    public String DomainName;
    public String OSVersion;

    public override string ToString()
      {
      return String.Format("{0}(ComputerName = '{1}', UserName = '{2}', DomainName = '{3}', OSVersion = '{4}')",
        this.GetType().Name, ComputerName, UserName, DomainName, OSVersion);
      }
    }
}
