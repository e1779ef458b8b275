/*
 * Holds a user's mail, password and remember-me flag in public fields, with a parameterless
 * constructor so it can be created empty, as XmlSerializer requires.
 */
using System.Xml.Serialization;

namespace Tallenex.Revit.SmartBrowser.Forms
{
    public class UserCredentialsConfiguration
    {
        public bool remeber;
        public string pass = string.Empty;
        public string mail = string.Empty;
        
        public UserCredentialsConfiguration() { }

        public UserCredentialsConfiguration(string pass, string mail, bool remember)
        {
            this.pass = pass;
            this.mail = mail;
            remeber = remember;
        }
    }
}
