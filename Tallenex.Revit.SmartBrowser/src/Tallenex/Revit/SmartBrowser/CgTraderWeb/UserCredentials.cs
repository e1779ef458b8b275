/*
 * Holds a user name and a password as two public fields, set directly or through the two-argument
 * constructor.
 */
namespace Tallenex.Revit.SmartBrowser.CgTraderWeb
{
    public class UserCredentials
    {
        public string user;
        public string pass;

        public UserCredentials()
        {

        }
        public UserCredentials(string user, string pass)
        {
            this.user = user;
            this.pass = pass;
        }
    }
}
