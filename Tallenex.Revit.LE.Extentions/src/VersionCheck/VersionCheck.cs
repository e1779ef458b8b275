/*
 * Asks a SOAP web service for the latest build of a package and compares it with the installed
 * version to decide whether an update exists; a second helper picks the title of the update
 * command. IsUpdateRequiredForCurrentBuild formats the local version in the server's text form. On
 * a mismatch it compares, as numbers, the two characters after the first two and the part after
 * the underscore. Any failure before a newer version is found, including no reply or an unexpected
 * format, results in false.
 */
using System;
using System.Text;
using System.ServiceModel;
using System.Text.RegularExpressions;

using Tallenex.Mui;

using Tallenex.Revit.LE.Extentions.ProductVersionServiceReference;


namespace Tallenex.Revit.LE.Extentions.VersionCheck
{
    /// <summary>
    /// Used to check if updates exist and return a message in UI
    /// </summary>
    public class VersionCheck
    {
        #region Local functions
        /// <summary>
        /// More than one installed component switches to the package-specific title, with
        /// packageName inserted into the localized format string; zero or one component gives the
        /// plain update title.
        /// </summary>
        public static string GetUpdateFunctionName(int installedComponentsCount, string packageName)
        {
            string comTitle = Localization.GetString("commandUpdate");
            if (installedComponentsCount > 1)
            {
                comTitle = string.Format(Localization.GetString("commandUpdatePackage"), packageName);
            }
            return comTitle;
        }

        public static bool IsUpdateRequiredForCurrentBuild(string CurrentPackage, int currentPackageVersionMinor, int currentPackagePackageDefinitionVersionMajor, int currentPackagePackageVersionBuild)
        {
            bool newavailable = false;
            try
            {
                // Plain HTTP without security; opening, closing and sending are each limited to
                // one minute, and receiving a reply to ten minutes.
                BasicHttpBinding b = new BasicHttpBinding(BasicHttpSecurityMode.None);
                b.Name = "SoftwareInformation";
                b.CloseTimeout = TimeSpan.Parse("00:01:00");
                b.OpenTimeout = TimeSpan.Parse("00:01:00");
                b.ReceiveTimeout = TimeSpan.Parse("00:10:00");
                b.SendTimeout = TimeSpan.Parse("00:01:00");

                // The service address: the app setting "VersionServiceUrl", else the vendor's address.
                EndpointAddress ea = new EndpointAddress(System.Configuration.ConfigurationManager.AppSettings["VersionServiceUrl"] ?? "http://server.updates.example/WebServices/SoftwareInformation.asmx");
                SoftwareInformationSoapClient client = new SoftwareInformationSoapClient(b, ea);
                client.Open();

                string version = client.GetLatestBuildVersion(CurrentPackage);

                if (!string.IsNullOrEmpty(version))
                {
                    // IsMatch is not anchored, so the pattern may sit anywhere in the reply, but
                    // the substrings below assume the version starts with it, as in
                    // "2005_20112345".
                    string pattern = @"\d\d\d\d_\d\d\d\d\d\d\d\d";
                    Regex r = new Regex(pattern);
                    if (r.IsMatch(version))
                    {
                        #region [format current version]
                        // http://stackoverflow.com/questions/4838292/how-to-add-leading-zeros-to-a-int-variable
                        // http://support.microsoft.com/kb/913778
                        int releaseMinor = currentPackageVersionMinor;
                        string secondReleasePart = releaseMinor.ToString();
                        //Add leading zeros
                        if (releaseMinor < 10)
                        {
                            // Adding the int 0 to a string concatenates, so minor 5 becomes "05"
                            // and minors 0 to 9 always give two digits.
                            secondReleasePart = 0 + releaseMinor.ToString();
                        }

                        // Builds the local version in the server's form, e.g. major 20, minor 5,
                        // build 12345 gives "2005_20112345"; the build is padded to five digits,
                        // as the About box shows it (build 7 gives "2005_20100007").
                        string currentVersionFormated = currentPackagePackageDefinitionVersionMajor + secondReleasePart + "_" + 201 + currentPackagePackageVersionBuild.ToString().PadLeft(5, '0');
                        #endregion
                        //if version isn't the same
                        if (!currentVersionFormated.Equals(version))
                        {
                            #region [Check for version]
                            // Characters 2 and 3 hold the minor release, e.g. "2007_20112345"
                            // gives 7, which beats a local minor of 5; the leading two characters
                            // are not compared.
                            string serverRelease = version.Substring(2, 2);
                            int serverint = 0;
                            object releaseOk = null;
                            if (Int32.TryParse(serverRelease, out serverint))
                            {
                                releaseOk = serverint;
                            }

                            if (releaseOk != null && serverint > releaseMinor)
                            {
                                newavailable = true;
                            }

                            // Everything after the underscore, e.g. "20112345", is compared as a
                            // whole number with the same part of the local version.
                            string serverBuild = version.Substring(5);
                            int serverBuildInt = 0;
                            object buildOk = null;
                            if (Int32.TryParse(serverBuild, out serverBuildInt))
                            {
                                buildOk = serverint;
                            }

                            string currentBuild = currentVersionFormated.Substring(5);
                            //if version has the same release but greater build
                            int currentBuildInt = 0;
                            object currentBuildOk = null;
                            if (Int32.TryParse(currentBuild, out currentBuildInt))
                            {
                                currentBuildOk = currentBuildInt;
                            }

                            // This check is independent of the release check, so either one alone
                            // sets the result to true.
                            if (buildOk != null && currentBuildOk != null && serverBuildInt > currentBuildInt)
                            {
                                newavailable = true;
                            }
                            #endregion
                        }
                        // If Close throws, the catch still returns the flag as already set.
                        client.Close();

                        return newavailable;
                    }
                }
            }
            catch
            {
                return newavailable;
            }
            // Reached when the reply is empty or does not match the pattern, returning false.
            return newavailable;
        }
        #endregion
    }
}
