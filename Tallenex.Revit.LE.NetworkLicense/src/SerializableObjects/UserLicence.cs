using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Tallenex.Revit.LE.NetworkLicense.Classes;
using Tallenex.Revit.LE.NetworkLicense.Classes.Util;



namespace Tallenex.Revit.LE.NetworkLicense.SerializableObjects
{
    /// <summary>
    /// Class to hold license information. This class is serialized for sharing over the network
    /// </summary>
    public class UserLicence
    {
        /// <summary>
        /// Parameterless constructor kept for serialization.
        /// </summary>
        public UserLicence()
        {
          
        }

        public UserLicence(bool taken, string pcName, string pcMac, string userName, DateTime dateTake, Guid guid)
        {
            Taken = taken;
            PCNAME = pcName;
            PCMAC = pcMac;
            USERNAME = userName;
            DATETAKEN = dateTake;
            GUID = guid;
        }

        /// <summary>
        /// is license taken 
        /// </summary>
        public bool Taken
        {
            get;
            set;
        }

        private string _licensePath = null;

        /// <summary>
        /// Optional, this is used to rename file in command "Licence File Location"
        /// </summary>
        public string LicensePath
        {
            // The getter rewrites the stored path so its file name is always the package name with
            // spaces removed plus ".lic". Example: a package named "Net Lic" and a stored path
            // "X:\L\a.lic" give "X:\L\NetLic.lic". A null or empty path is returned unchanged.
            get 
            {                
                string name = CurrentPackage.Package.Definition.Name;
                name = name.Replace(" ", "").Trim();

                if (!name.EndsWith(".lic"))
                {
                    name += ".lic";
                }

                if (!string.IsNullOrEmpty(_licensePath))
                {

                    _licensePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(_licensePath), name);
                }

              

                return _licensePath;
            }
            set 
            {
                _licensePath = value;
            }
        }


        /// <summary>
        /// Computer nemae that owns license
        /// </summary>
        public string PCNAME
        {
            get;
            set;
        }

        /// <summary>
        /// Computer mac address that owns license
        /// </summary>
        public string PCMAC
        {
            get;
            set;
        }

        /// <summary>
        /// Windows user  who owns license
        /// </summary>
        public string USERNAME
        {
            get;
            set;
        }

        /// <summary>
        /// date lcicens etaken
        /// </summary>
        public DateTime DATETAKEN
        {
            get;
            set;
        }

        /// <summary>
        /// until what date is license valid
        /// </summary>
        public DateTime DayValidUntil
        {
            get;
            set;
        }

        /// <summary>
        /// datetime that hold date when software was run last time
        /// </summary>
        public DateTime LASTRUNDATE
        {
            get;
            set;
        }

        /// <summary>
        /// time license is valid locall
        /// 
        /// </summary>
        public TimeSpan ValidTimeSpanTime
        {
            get;
            set;
        }

        /// <summary>
        /// licens ID
        /// </summary>
        public Guid GUID
        {
            get;
            set;
        }

        /// <summary>
        /// Create default license, Username, Machine/pc name, Local Mac address
        /// </summary>
        /// <returns></returns>
        public static UserLicence CreateDefaultUserLicense()
        {
            UserLicence userLicence = new UserLicence();

            // The checks always succeed on a new instance; each field is filled from the
            // environment.
            if (string.IsNullOrEmpty(userLicence.PCNAME))
            {
                userLicence.PCNAME = System.Environment.MachineName;
            }


            if (string.IsNullOrEmpty(userLicence.USERNAME))
            {
                userLicence.USERNAME = System.Environment.UserName;
            }

            if (string.IsNullOrEmpty(userLicence.PCMAC))
            {
                try
                {
                    // Interfaces that are up are tried first, and the first MAC found is used.
                    try
                    {
                        // I want to try up NICs first.
                        List<string> mac = NewtorkUtilities.GetAllLocalMACs(System.Net.NetworkInformation.OperationalStatus.Up);

                        if (mac != null && mac.Count>0)
                        {
                            userLicence.PCMAC = mac[0];
                        }


                    }
                    catch
                    { }

                    // I give up testing cards that are up.  Try the downed cards.
                    if (string.IsNullOrEmpty(userLicence.PCMAC))
                    {
                        // An exception here is not caught by the inner try, so it reaches the
                        // outer catch, which warns and returns null.
                        List<string> mac = NewtorkUtilities.GetAllLocalMACs(System.Net.NetworkInformation.OperationalStatus.Down);

                        if (mac != null && mac.Count > 0)
                        {
                            userLicence.PCMAC = mac[0];
                        }

                    }


                }
                catch (Exception)
                {
                    MessageBox.Show(Tallenex.Mui.Localization.GetString("messageLocalMacWasNotretrieved"), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    return null;
                }
            }

            // how long this software can run without network  license
            userLicence.ValidTimeSpanTime = NetworkLicenseManager.UserLicenseExpireTimeSpan;


            // A licence without a MAC is never returned, because the record is tied to the
            // machine.
            if (!string.IsNullOrEmpty(userLicence.PCMAC))
            {
                return userLicence;
            }

            return null;
        }
    }
}
