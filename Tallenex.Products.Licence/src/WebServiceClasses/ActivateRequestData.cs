/*
 * Carries the person, company and machine details sent inside an ActivateRequest; it has no
 * serialization code of its own and is written as the Data element of its parent.
 */
using System;
using System.Xml.Serialization;

namespace Tallenex.Products.Licence.WebServiceClasses
  {
  [XmlRoot(ElementName="Data")]
  public class ActivateRequestData
    {
    public String FirstName;
    public String LastName;
    public String Email;
    public String CompanyName;
    public String CompanyAddress;
    public String ComputerName;
    public String UserName;
    public String DomainName;
    public String OSVersion;

    /// <summary>
    /// Null fields print as empty text between the quotes.
    /// </summary>
    public override string ToString()
      {
      return String.Format("{0}(FirstName = '{1}', LastName = '{2}', Email = '{3}', CompanyName = '{4}', CompanyAddress = '{5}', ComputerName = '{6}', UserName = '{7}', DomainName = '{8}', OSVersion = '{9}')",
        this.GetType().Name, FirstName, LastName, Email, CompanyName, CompanyAddress, ComputerName, UserName, DomainName, OSVersion);
      }
    }
}
