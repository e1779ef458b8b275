/*
 * Checks seats out of a shared general license file on a network path and back in, and keeps a
 * per-machine user license that records which seat this machine holds. Both files are encrypted:
 * the general license with a key built from the server's MAC or host name plus the share
 * directory, and the user license with a key built from the local machine name and first local
 * MAC. Public GetLicense, ReleaseLicense and CheckLicense each read the user license first, then
 * match it against the general license's UserLicenses entries by GUID, MAC and machine name, and
 * claim, keep or clear a seat. Reads and writes of the general license retry up to Count_Attmepts
 * passes and run under a static lock shared by every instance. ResetTimer and CheckTimer return
 * the seat after a configured idle period, and every outcome reaches the user through localized
 * message boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.IO;
using Tallenex.Revit.LE.NetworkLicense.Applications;
using Tallenex.Revit.LE.NetworkLicense.Classes;
using Tallenex.Revit.LE.NetworkLicense.Classes.Util;
using Tallenex.Revit.LE.NetworkLicense.ExtentionFunctions;
using Tallenex.Revit.LE.NetworkLicense.Forms;
using Tallenex.Revit.LE.NetworkLicense.Interfaces;
using Tallenex.Revit.LE.NetworkLicense.SerializableObjects;
using Tallenex.Products;
using Tallenex.Mui;

namespace Tallenex.Revit.LE.NetworkLicense.Classes
{
    /// <summary>
    /// Instances hold only the idle-timer state; seat data is read from and written to the two
    /// license files on every call and is never cached in fields.
    /// </summary>
    public class NetworkLicenseManager : ILicenseProvider, ILicenseTimer
    {
        /// <summary>
        /// Idle limit for CheckTimer. It starts at 60 minutes and each ResetTimer replaces it with
        /// the configured ReleaseAfterInactivity.
        /// </summary>
        private TimeSpan _maxTimeSpan = TimeSpan.FromMinutes(60);
        /// <summary>
        /// UTC time of the last ResetTimer. Until the first reset it is default(DateTime), so a
        /// CheckTimer before any reset measures from year 1 and releases at once.
        /// </summary>
        private DateTime _startTime;

        #region ILicenseProvider Members

        /// <summary>
        /// Claims or confirms a seat. There are three paths: a seat not yet taken with a reachable
        /// share is claimed by the private GetLicense; a seat not taken while the network is down
        /// gets the no-network message; a taken seat is revalidated by CheckIfUserLicenseIsValid. A
        /// seat not taken whose path check fails while the network is up matches no branch, so the
        /// result stays false and message keeps the CheckLicensePath text.
        /// </summary>
        public bool GetLicense(Package package, Component component)
        {
            bool returnValue = false;
            // May prompt for the license folder when none is stored. A null result (the local file
            // could not be read) skips every branch and ends in the generic failure box.
            UserLicence userLicense = GetUserLicenseFile();
            string message = "";

            if (userLicense != null && !string.IsNullOrEmpty(userLicense.LicensePath))
            {
                if (!userLicense.Taken && NetworkLicenseLocationManager.CheckLicensePath(userLicense, out message))
                {
                    // Passed by ref so a successful claim can swap in the user license reread from
                    // disk.
                    returnValue = GetLicense(ref userLicense, package, out message);
                }
                else if (!userLicense.Taken && !NewtorkUtilities.IsNetworkAvailable())
                {
                    returnValue = false;
                    message = Localization.GetString("messageNoNetwork");
                }
                else if (userLicense.Taken)
                {
                    returnValue = CheckIfUserLicenseIsValid(userLicense, package, out message);
                }
            }

            // On failure exactly one box is shown: the detailed one when some step left a message,
            // else the generic one.
            if (!returnValue)
            {
                if (!string.IsNullOrEmpty(message))
                {
                    MessageBox.Show(string.Format(Localization.GetString("messageArgumentLicenceWasNotRetrieved"), message),
                        CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show(Localization.GetString("messageLicenceWasNotRetrieved"), CurrentComponent.Component.DisplayName,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                // Success path: stamp the last run on the local copy, then save it below.
                userLicense.LASTRUNDATE = DateTime.Now;
                bool messageWasShown = false;

                if (!messageWasShown)
                {
                    // For the current component any non-empty message is shown. For other
                    // components the routine "user has licence" and "licence was retrieved" texts
                    // are suppressed, so only other messages appear.
                    if ((!string.IsNullOrEmpty(message) && (component.Definition.Id == CurrentComponentId.Id))
                        || (!string.IsNullOrEmpty(message)
                            && (component.Definition.Id != CurrentComponentId.Id)
                            && (!message.Equals(Localization.GetString("messageUserHasLicence")))
                            && (!message.Equals(Localization.GetString("messageLicenceWasRetrieved")))))
                    {
                        MessageBox.Show(message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }

                // SaveUserLicense writes nothing and shows its own box when no usable local MAC is
                // found.
                SaveUserLicense(userLicense);
            }
            return returnValue;
        }


        /// <summary>
        /// Returns this machine's seat. The seat is released only when the local copy is taken and
        /// its share directory exists. Otherwise only a location diagnosis is shown and the local
        /// copy stays taken. showRealeasingMessage gates those result boxes. showMessage and
        /// fromIdle gate the "you do not have a licence" box; CheckTimer passes fromIdle true and
        /// showRealeasingMessage false, so an idle release is silent.
        /// </summary>
        public void ReleaseLicense(bool fromIdle, Package package, Component component,
                                   bool showRealeasingMessage = true, bool showMessage = true)
        {
            UserLicence userLicense = OpenUserLicense();
            if (userLicense != null && !string.IsNullOrEmpty(userLicense.LicensePath) && userLicense.Taken)
            {
                string message = "";
                // The directory check decides between returning the seat and only diagnosing the
                // location.
                if (Directory.Exists(Path.GetDirectoryName(userLicense.LicensePath)))
                {
                    ReleaseLicense(userLicense, package, out message);

                    if (!string.IsNullOrEmpty(message))
                    {
                        if (showRealeasingMessage)
                        {
                            MessageBox.Show(message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
                else
                {
                    // Called only for its explanatory message; the boolean result is ignored.
                    NetworkLicenseLocationManager.CheckLicensePath(userLicense, out message);
                    if (!string.IsNullOrEmpty(message))
                    {
                        if (showRealeasingMessage)
                        {
                            MessageBox.Show(message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
            }
            else if (userLicense == null || userLicense != null && !userLicense.Taken)
            {
                if (showMessage && !fromIdle)
                {
                    MessageBox.Show(Localization.GetString("messageYouDoNotHaveLicence"), CurrentComponent.Component.DisplayName,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Reports status without claiming a seat. The result is true when the local copy says
        /// taken, unless every general entry turns out free. The message lists free and total
        /// seats, e.g. 5 entries with 2 untaken fill the format with "2" and "5", prefixed by the
        /// "user has licence" line when true.
        /// </summary>
        public bool CheckLicense(Package package, Component component, out string message)
        {
            bool returnValue = false;
            message = "";
            UserLicence userLicense = OpenUserLicense();
            if (userLicense == null)
            {
                // Null means the local file could not be read (OpenUserLicense already showed a
                // box), so the user is told to configure the path.
                message = Localization.GetString("messageConfigureLicencePath");
                return false;
            }

            if (userLicense != null && userLicense.Taken)
            {
                returnValue = true;
            }

            // With no stored path the result rests on the local Taken flag alone.
            if (!string.IsNullOrEmpty(userLicense.LicensePath))
            {
                int numberOfAll = 0;
                GeneralLicense gl = OpenGeneralLicence(userLicense.LicensePath);
                if (gl != null && gl.UserLicenses != null)
                {
                    if (!PackageComparer.IsEqual(gl.Packages, package))
                    {
                        message = string.Format(Localization.GetString("messageLicenceFileIsNotForThisProduct"), Path.GetFileName(userLicense.LicensePath));
                        return false;
                    }

                    // IsExpired is given the general license's creation date, last run and end
                    // date. The last-run stamp is still written back before failing, with a fresh
                    // GUID and check false so SaveGeneralLicense skips its free-entry test.
                    // Serialization errors from that save are not caught here.
                    if (NetworkLicenseExpirationManager.IsExpired(gl.DATECREATED, gl.LASTRUNDATE, gl.DayValidUntil))
                    {
                        gl.LASTRUNDATE = DateTime.Now;
                        SaveGeneralLicense(userLicense.LicensePath, gl, Guid.NewGuid(), false);

                        message = string.Format(Localization.GetString("messageLicenceExpired"), Path.GetFileName(userLicense.LicensePath),
                            gl.DayValidUntil.Year.ToString() + "-" + gl.DayValidUntil.Month.ToString() + "-" + gl.DayValidUntil.Day.ToString());

                        return false;
                    }

                    // Counts untaken entries, i.e. free seats.
                    foreach (UserLicence item in gl.UserLicenses)
                    {
                        if (!item.Taken)
                        {
                            numberOfAll += 1;
                        }
                    }

                    string countAvailableLicenses = numberOfAll.ToString();
                    string countAllLicenses = gl.UserLicenses.Count.ToString();

                    // If every seat is free while this machine believed it held one, no entry
                    // holds it. The private ReleaseLicense then clears the local Taken flag, and
                    // its message is overwritten by the availability text below.
                    if (numberOfAll == gl.UserLicenses.Count)
                    {
                        ReleaseLicense(userLicense, package, out message);
                        returnValue = false;
                    }

                    // For the unlimited version both counts are shown as the localized "unlimited"
                    // caption instead of numbers.
                    if (LicenceReleaseSettingsManager.IsUnlimitedVersion())
                    {
                        countAvailableLicenses = Localization.GetString("globalCaptionUnlimited");
                        countAllLicenses = Localization.GetString("globalCaptionUnlimited");
                    }

                    message = String.Format(Localization.GetString("messageAvailableLicences"), countAvailableLicenses, countAllLicenses);
                }
                else if (gl == null)
                {
                    NetworkLicenseLocationManager.CheckLicensePath(userLicense, out message);
                }
            }

            if (returnValue == true)
            {
                message = Localization.GetString("messageUserHasLicence") + "\n" + message;
            }

            return returnValue;
        }

        #endregion



        #region SetTimer

        /// <summary>
        /// Local user license file name handed to the ApplicationData serializers.
        /// </summary>
        public static string FileName_UserLicence = "UserLicense.lic";
        public static string FileName_Licence = "License.lic";
        /// <summary>
        /// Retry limit used by the share-access loops and by each MAC lookup loop.
        /// </summary>
        public static int Count_Attmepts = 3;
        /// <summary>
        /// Longest time a checkout may be held before CheckIfUserLicenseIsValid returns and
        /// reclaims the seat, measured from DATETAKEN.
        /// </summary>
        public static TimeSpan UserLicenseExpireTimeSpan = TimeSpan.FromDays(30);

        /// <summary>
        /// Restarts the idle clock. If reading the settings throws, neither field changes, because
        /// the exception happens before either assignment.
        /// </summary>
        public void ResetTimer()
        {
            try
            {
                _maxTimeSpan = LicenceReleaseSettingsManager.GetSettings().ReleaseAfterInactivity;
                this._startTime = DateTime.UtcNow;
            }
            catch
            { }
        }

        /// <summary>
        /// Elapsed time since the last reset is compared in hours. With a 90 minute setting (1.5
        /// h), the seat is released once 1 h 30 m have passed. Resetting before releasing means a
        /// release that throws still starts a new idle period, since the exception is swallowed.
        /// </summary>
        public void CheckTimer()
        {
            try
            {
                TimeSpan compareTimeSpan = DateTime.UtcNow.Subtract(this._startTime);

                if (compareTimeSpan.TotalHours >= _maxTimeSpan.TotalHours)
                {
                    ResetTimer();
                    ReleaseLicense(true, CurrentPackage.Package, CurrentComponent.Component, false, true);
                }
            }
            catch
            { }
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Revalidates a local copy already marked taken against the entry with the same GUID. (a)
        /// The entry is taken by another machine (MAC and name both differ): clear locally and
        /// reclaim. (b) The entry is free: clear and reclaim. (c) The entry is taken by this
        /// machine: keep it. No matching entry, or one where only MAC or only name differs, leaves
        /// localLicenseIsFree true and so also reclaims. An unreachable share or unreadable file
        /// falls through to the local expiry checks.
        /// </summary>
        private bool CheckIfUserLicenseIsValid(UserLicence userLicense, Package package, out string message)
        {
            message = "";

            if (userLicense != null)
            {
                string messageLocal = "";
                // Only a reachable share allows comparison with the general license; otherwise the
                // local dates alone decide below.
                if (NetworkLicenseLocationManager.CheckLicensePath(userLicense, out messageLocal))
                {
                    GeneralLicense gl = OpenGeneralLicence(userLicense.LicensePath);
                    if (gl != null)
                    {
                        if (!PackageComparer.IsEqual(gl.Packages, package))
                        {
                            message = string.Format(Localization.GetString("messageLicenceFileIsNotForThisProduct"), Path.GetFileName(userLicense.LicensePath));
                            return false;
                        }

                        if (NetworkLicenseExpirationManager.IsExpired(gl.DATECREATED, gl.LASTRUNDATE, gl.DayValidUntil))
                        {
                            message = string.Format(Localization.GetString("messageLicenceExpired"), Path.GetFileName(userLicense.LicensePath),
                                gl.DayValidUntil.Year.ToString() + "-" + gl.DayValidUntil.Month.ToString() + "-" + gl.DayValidUntil.Day.ToString());
                            return false;
                        }

                        if (gl.UserLicenses != null)
                        {
                            bool needToGetNewLicense = false;
                            bool generalLicenseIsFree = false;
                            bool localLicenseIsFree = true;

                            foreach (UserLicence item in gl.UserLicenses)
                            {
                                // Case (a): the seat this GUID names now belongs to another
                                // machine, so the local claim is void.
                                if (item.GUID == userLicense.GUID && item.Taken && !item.PCMAC.Equals(userLicense.PCMAC) && !item.PCNAME.Equals(userLicense.PCNAME))
                                {
                                    userLicense.DayValidUntil = gl.DayValidUntil;
                                    userLicense.LASTRUNDATE = DateTime.Now;
                                    userLicense.GUID = Guid.Empty;
                                    userLicense.Taken = false;
                                    needToGetNewLicense = true;
                                    localLicenseIsFree = false;
                                    break;
                                }
                                else if (item.GUID == userLicense.GUID && !item.Taken)
                                {
                                    generalLicenseIsFree = true;
                                    userLicense.DayValidUntil = gl.DayValidUntil;
                                    userLicense.LASTRUNDATE = DateTime.Now;
                                    userLicense.GUID = Guid.Empty;
                                    userLicense.Taken = false;
                                    localLicenseIsFree = false;
                                    break;
                                }
                                else if (item.GUID == userLicense.GUID && item.Taken && item.PCMAC.Equals(userLicense.PCMAC) && item.PCNAME.Equals(userLicense.PCNAME))
                                {
                                    localLicenseIsFree = false;
                                    break;
                                }
                            }

                            // The cleared local copy is written before the claim, so a failed
                            // claim still leaves the file marked not taken. The claim then runs
                            // with Guid.Empty and takes the first free entry.
                            if (needToGetNewLicense || generalLicenseIsFree || localLicenseIsFree)
                            {
                                if (localLicenseIsFree)
                                {
                                    userLicense.DayValidUntil = gl.DayValidUntil;
                                    userLicense.LASTRUNDATE = DateTime.Now;
                                    userLicense.GUID = Guid.Empty;
                                    userLicense.Taken = false;
                                }

                                SaveUserLicense(userLicense);

                                if (!GetLicense(ref userLicense, package, out message))
                                {
                                    return false;
                                }

                                return true;
                            }
                        }
                    }
                }

                // Reached when the seat is confirmed or the share cannot be compared. It uses the
                // local DATETAKEN, LASTRUNDATE and end date. The release goes through the shared
                // runner instance with messages on, and only when the share is reachable.
                if (NetworkLicenseExpirationManager.IsExpired(userLicense.DATETAKEN, userLicense.LASTRUNDATE, userLicense.DayValidUntil))
                {
                    if (NetworkLicenseLocationManager.CheckLicensePath(userLicense, out messageLocal))
                    {
                        NetworkLicenseManager_Runner.NetworkLicenseManager.ReleaseLicense(false, CurrentPackage.Package, CurrentComponent.Component, true, true);
                    }

                    message = string.Format(Localization.GetString("messageLicenceExpired"), Path.GetFileName(userLicense.LicensePath),
                        userLicense.DayValidUntil.Year.ToString() + "-" + userLicense.DayValidUntil.Month.ToString() + "-" + userLicense.DayValidUntil.Day.ToString());
                    return false;
                }

                // A checkout older than UserLicenseExpireTimeSpan (30 days) is returned quietly
                // and claimed again. This renews DATETAKEN on a fresh entry. A failed reclaim
                // wraps its reason in the local-time-expired text.
                if (NetworkLicenseExpirationManager.IsMaxLicenseCheckoutTimePassed(userLicense.DATETAKEN, UserLicenseExpireTimeSpan))
                {
                    if (NetworkLicenseLocationManager.CheckLicensePath(userLicense, out messageLocal))
                    {
                        NetworkLicenseManager_Runner.NetworkLicenseManager.ReleaseLicense(false, CurrentPackage.Package, CurrentComponent.Component, false, true);
                    }

                    if (!GetLicense(ref userLicense, package, out message))
                    {
                        message = string.Format(Localization.GetString("messageLocalLicenceTimeExpired"), message);
                        return false;
                    }

                    return true;
                }
            }

            // No reason to reclaim: the seat is held by this machine and nothing has expired.
            message = Localization.GetString("messageUserHasLicence");
            return true;
        }

       
        /// <summary>
        /// Runs under _myLock. It checks the path, opens the file, matches the package and tests
        /// expiry (expiry stamps and saves the last run, as in CheckLicense). It then either adopts
        /// an entry already recorded for this GUID, MAC and name, or claims the first untaken
        /// entry. A claim is written to the general license before the local one. Any exception
        /// becomes the message with a false result.
        /// </summary>
        private bool GetLicense(ref UserLicence userLicense, Package package, out string message)
        {
            lock (_myLock)
            {
                message = "";

                try
                {
                    string messageLocal = "";
                    if (NetworkLicenseLocationManager.CheckLicensePath(userLicense, out messageLocal))
                    {
                        GeneralLicense gl = OpenGeneralLicence(userLicense.LicensePath);
                        if (gl != null)
                        {
                            if (!PackageComparer.IsEqual(gl.Packages, package))
                            {
                                message = string.Format(Localization.GetString("messageLicenceFileIsNotForThisProduct"), Path.GetFileName(userLicense.LicensePath));
                                return false;
                            }

                            if (NetworkLicenseExpirationManager.IsExpired(gl.DATECREATED, gl.LASTRUNDATE, gl.DayValidUntil))
                            {
                                gl.LASTRUNDATE = DateTime.Now;
                                SaveGeneralLicense(userLicense.LicensePath, gl, Guid.NewGuid(), false);

                                message = string.Format(Localization.GetString("messageLicenceExpired"), Path.GetFileName(userLicense.LicensePath),
                                gl.DayValidUntil.Year.ToString() + "-" + gl.DayValidUntil.Month.ToString() + "-" + gl.DayValidUntil.Day.ToString());

                                return false;
                            }

                            bool generalLicenseIsFree = false;
                            Guid currentUserGUID = userLicense.GUID;
                            string pcMac = userLicense.PCMAC;
                            string pcName = userLicense.PCNAME;
                            IEnumerable<UserLicence> ull;
                            // Where never yields null, so Count decides. Adopting keeps the
                            // entry's original DATETAKEN, so the 30-day limit still counts from
                            // the first checkout, and the general license is not rewritten.
                            if ((ull = gl.UserLicenses.Where(u => u.GUID == currentUserGUID && u.PCMAC.Equals(pcMac) && u.PCNAME.Equals(pcName)))!=null && ull.Count()>0)
                            {
                                UserLicence ul = ull.First();
                                userLicense.GUID = ul.GUID;
                                userLicense.Taken = true;
                                userLicense.DATETAKEN = ul.DATETAKEN;
                                userLicense.LASTRUNDATE = DateTime.Now;
                                userLicense.DayValidUntil = gl.DayValidUntil;

                                SaveUserLicense(userLicense);
                                message = Localization.GetString("messageLicenceWasRetrieved");
                                return true;
                            }

                            // Only the in-memory copy changes here; nothing reaches the share
                            // until SaveGeneralLicense succeeds.
                            foreach (UserLicence ul in gl.UserLicenses)
                            {
                                if (!ul.Taken)
                                {
                                    generalLicenseIsFree = true;
                                    ul.Taken = true;
                                    ul.PCMAC = userLicense.PCMAC;
                                    ul.PCNAME = userLicense.PCNAME;
                                    ul.USERNAME = userLicense.USERNAME;
                                    ul.DATETAKEN = DateTime.Now;
                                    gl.LASTRUNDATE = DateTime.Now;

                                    userLicense.GUID = ul.GUID;
                                    userLicense.Taken = true;
                                    userLicense.DATETAKEN = DateTime.Now;
                                    userLicense.LASTRUNDATE = DateTime.Now;
                                    userLicense.DayValidUntil = gl.DayValidUntil;
                                    break;
                                }
                            }

                            if (generalLicenseIsFree)
                            {
                                // With check true, the save reopens the file and confirms that the
                                // entry for currentUserGUID (the GUID held before this claim) is
                                // missing or untaken. If not, or the write cannot happen, the
                                // in-memory claim is dropped and false is returned with an empty
                                // message. The nested lock in OpenGeneralLicence is allowed
                                // because Monitor is reentrant on the same thread.
                                if (SaveGeneralLicense(userLicense.LicensePath, gl, currentUserGUID))
                                {
                                    SaveUserLicense(userLicense);
                                    // The caller's reference is replaced with the copy reread from
                                    // disk after saving.
                                    userLicense = OpenUserLicense();
                                    message = Localization.GetString("messageLicenceWasRetrieved");
                                    return true;
                                }

                                return false;
                            }

                            // Every entry is taken, so no seat is available.
                            message = Localization.GetString("messageNoFreeLicenseAvailable");
                            return false;
                        }

                        // The file could not be opened, so CheckLicensePath supplies the reason.
                        NetworkLicenseLocationManager.CheckLicensePath(userLicense, out message);
                        return false;
                    }

                    // The path check failed and its text is appended.
                    message += messageLocal;
                    return false;
                }
                catch (Exception ex)
                {
                    message = ex.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// Runs under _myLock and looks only at the first entry whose GUID equals the local one. If
        /// that entry is taken by this machine (MAC and name match), it is cleared and the general
        /// license is saved. Otherwise only the local copy is reset. In every branch the local GUID
        /// becomes Guid.Empty and Taken false. When the general save fails, the user license is not
        /// written and the message stays empty.
        /// </summary>
        private void ReleaseLicense(UserLicence userLicense, Package package, out string message)
        {
            message = string.Empty;

            try
            {
                lock (_myLock)
                {
                    GeneralLicense gl = OpenGeneralLicence(userLicense.LicensePath);
                    if (gl != null)
                    {
                        if (!PackageComparer.IsEqual(gl.Packages, package))
                        {
                            message = string.Format(Localization.GetString("messageLicenceFileIsNotForThisProduct"), Path.GetFileName(userLicense.LicensePath));
                            return;
                        }

                        bool userLicenseRealesed = false;
                        bool generalLicenseContainsThisUser = false;
                        bool temporaryLicence = true;

                        foreach (UserLicence item in gl.UserLicenses)
                        {
                            // Entries with other GUIDs are skipped, so at most one entry is
                            // touched.
                            if (item.GUID == userLicense.GUID)
                            {
                                if (item.Taken && item.PCMAC.Equals(userLicense.PCMAC) && item.PCNAME.Equals(userLicense.PCNAME))
                                {
                                    userLicenseRealesed = true;

                                    item.Taken = false;
                                    item.PCMAC = string.Empty;
                                    item.PCNAME = string.Empty;
                                    item.USERNAME = string.Empty;
                                }
                                else
                                {
                                    generalLicenseContainsThisUser = true;
                                }


                                userLicense.DayValidUntil = gl.DayValidUntil;
                                userLicense.LASTRUNDATE = DateTime.Now;
                                userLicense.GUID = Guid.Empty;
                                userLicense.Taken = false;
                                temporaryLicence = false;
                                break;
                            }
                        }


                        if (userLicenseRealesed)
                        {
                            // Because the GUID was reset above, the free-entry check inside
                            // SaveGeneralLicense looks up Guid.Empty.
                            if (SaveGeneralLicense(userLicense.LicensePath, gl, userLicense.GUID))
                            {
                                SaveUserLicense(userLicense);
                                message = Localization.GetString("messageLicenceWasReleased");
                            }
                        }

                        // The entry is free or held by another machine, so only the local copy is
                        // rewritten as not taken.
                        if (generalLicenseContainsThisUser)
                        {
                            SaveUserLicense(userLicense);
                            message = Localization.GetString("messageLicenceWasReleased");
                        }

                        // No entry carries this GUID, so the local claim has nothing behind it and
                        // is cleared locally.
                        if (temporaryLicence)
                        {
                            userLicense.DayValidUntil = gl.DayValidUntil;
                            userLicense.LASTRUNDATE = DateTime.Now;
                            userLicense.GUID = Guid.Empty;
                            userLicense.Taken = false;

                            SaveUserLicense(userLicense);
                            message = Localization.GetString("messageLicenceWasReleased");
                        }
                    }
                    else
                    {
                        // The file is unreadable, so the message comes from the location check and
                        // no state changes.
                        NetworkLicenseLocationManager.CheckLicensePath(userLicense, out message);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from reading, saving or matching become a formatted release-error
                // message.
                message = string.Format(Localization.GetString("messageUnexpectedErrorDuringLicenceRelease"), ex.Message);
            }
        }

        /// <summary>
        /// Returns null when the directory or file is missing, when a key cannot be built, on any
        /// exception, or after all passes fail. Each pass needs j below Count_Attmepts, the network
        /// up and the file not exclusively open elsewhere. With Count_Attmepts 3 that gives passes
        /// at j = 0, 1 and 2, with no delay between them. Any pass that gets through returns
        /// immediately.
        /// </summary>
        private GeneralLicense OpenGeneralLicence(string licensePath)
        {
            GeneralLicense gl = new GeneralLicense();

            if (Directory.Exists(Path.GetDirectoryName(licensePath)) && File.Exists(licensePath))
            {
                lock (_myLock)
                {
                    try
                    {
                        for (int j = 0; j >= 0; j++ )
                        {
                            if (j < 0)
                            {
                                j = 0;
                            }

                            // The body of this if always returns, so the loop repeats only while
                            // the network is down or the file is locked.
                            if (j < Count_Attmepts && NewtorkUtilities.IsNetworkAvailable() && !IsFileLocked(licensePath))
                            {
                                string pass = string.Empty;

                                string hostname = "";

                                // The server MAC is looked up again while it equals one of the two
                                // rejected literals. With Count_Attmepts 3, i runs 0 to 3, giving
                                // at most four lookups.
                                int i = 0;
                                string mac = "00-00-00-00-00-00";
                                for (; ; )
                                {
                                    if (StartUp.useMacForEncryption)
                                    {
                                        mac = NewtorkUtilities.GetServerMACFromLanSharePath(licensePath, out hostname);
                                    }
                                    else
                                    {
                                        NewtorkUtilities.GetHostNameFromLanSharePath(licensePath, out hostname);
                                    }

                                    if (StartUp.useMacForEncryption && !string.IsNullOrEmpty(mac) && (mac.Equals("00-00-00-00-00-00") || mac.Equals("00-00-00-00-00-00-00-E0")) && i < Count_Attmepts)
                                    {
                                        i++;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                                // The key differs by mode: server MAC plus host name plus share
                                // directory, or host name plus share directory only. A file
                                // written in one mode cannot be read with the other.
                                if (StartUp.useMacForEncryption)
                                {
                                    pass += mac + hostname + Path.GetDirectoryName(licensePath);
                                }
                                else
                                {
                                    pass += hostname + Path.GetDirectoryName(licensePath);
                                }

                                if (StartUp.useMacForEncryption)
                                {
                                    // A key is used only with a non-empty host name and, in MAC
                                    // mode, a MAC other than the rejected literals. Otherwise a
                                    // box is shown and null returned without further passes.
                                    if (!string.IsNullOrEmpty(mac) && !mac.Equals("00-00-00-00-00-00") && !mac.Equals("00-00-00-00-00-00-00-E0") && !string.IsNullOrEmpty(hostname))
                                    {
                                        gl = (GeneralLicense)ApplicationData.DeserializeLicenceFromPath(gl.GetType(), licensePath, pass);
                                    }
                                    else
                                    {
                                        MessageBox.Show(string.Format(Localization.GetString("messageLicenceFileCouldNotBeOpened"), Path.GetFileName(licensePath)),
                                        CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        return null;
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(hostname))
                                    {
                                        gl = (GeneralLicense)ApplicationData.DeserializeLicenceFromPath(gl.GetType(), licensePath, pass);
                                    }
                                    else
                                    {
                                        MessageBox.Show(string.Format(Localization.GetString("messageLicenceFileCouldNotBeOpened"), Path.GetFileName(licensePath)),
                                        CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        return null;
                                    }
                                }
                                return gl;
                            }

                            if (j < Count_Attmepts)
                            {
                                continue;
                            }

                            break;
                        }

                        // Reached only after every pass failed its network or lock precondition;
                        // the location check explains why.
                        string message = "";
                        NetworkLicenseLocationManager.CheckLicensePath(licensePath, out message);
                        if (!string.IsNullOrEmpty(message))
                        {
                            MessageBox.Show(message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        return null;
                    }
                    catch
                    {
                        // Any exception from name lookup or deserialization yields null with no
                        // message.
                        gl = null;
                    }
                }
            }
            else
            {
                gl = null;
            }

            return gl;
        }

        /// <summary>
        /// Writes the general license using the same retry passes and key building as
        /// OpenGeneralLicence, and stamps LASTRUNDATE just before serializing. It returns false
        /// when the free-entry check fails, no usable key exists (after a box), or every pass fails
        /// (after a diagnosis box). Serialization exceptions are not caught here and reach the
        /// caller.
        /// </summary>
        private bool SaveGeneralLicense(string licensePath, GeneralLicense gl, Guid guid, bool check = true)
        {
            for (int j = 0; j >= 0; j++ )
            {
                if(j<0)
                {
                    j = 0;
                }

                if (j < Count_Attmepts && NewtorkUtilities.IsNetworkAvailable() && !IsFileLocked(licensePath))
                {
                    // The entry check runs after the lock test passes. It reopens the file, so the
                    // decision rests on what is on the share, not on the caller's in-memory copy.
                    if (check && !CheckIfEntryInGeneralLicenseIsFree(licensePath, guid))
                    {
                        return false;
                    }

                    string pass = string.Empty;

                    string hostname = "";

                    int i = 0;
                    string mac = "00-00-00-00-00-00";
                    for (; ; )
                    {
                        if(StartUp.useMacForEncryption)
                        {
                            mac = NewtorkUtilities.GetServerMACFromLanSharePath(licensePath, out hostname);
                        }
                        else
                        {
                            NewtorkUtilities.GetHostNameFromLanSharePath(licensePath, out hostname);
                        }

                        if (StartUp.useMacForEncryption && !string.IsNullOrEmpty(mac) && (mac.Equals("00-00-00-00-00-00") || mac.Equals("00-00-00-00-00-00-00-E0")) && i < Count_Attmepts)
                        {
                            i++;
                        }
                        else
                        {
                            break;
                        }
                    }

                    if (StartUp.useMacForEncryption)
                    {
                        pass += mac + hostname + Path.GetDirectoryName(licensePath);
                    }
                    else
                    {
                        pass += hostname + Path.GetDirectoryName(licensePath);
                    }

                    // The same key rules as in OpenGeneralLicence apply, so a file is written only
                    // under a key it can later be read with.
                    if (StartUp.useMacForEncryption)
                    {
                        if (!string.IsNullOrEmpty(mac) && !mac.Equals("00-00-00-00-00-00") && !mac.Equals("00-00-00-00-00-00-00-E0") && !string.IsNullOrEmpty(hostname))
                        {
                            gl.LASTRUNDATE = DateTime.Now;
                            ApplicationData.SerializeLicenseXmlWithPath(gl, licensePath, pass);
                            return true;
                        }
                        else
                        {
                            MessageBox.Show(string.Format(Localization.GetString("messageLicenceFileCouldNotBeOpened"), Path.GetFileName(licensePath)),
                            CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(hostname))
                        {
                            gl.LASTRUNDATE = DateTime.Now;
                            ApplicationData.SerializeLicenseXmlWithPath(gl, licensePath, pass);
                            return true;
                        }
                        else
                        {
                            MessageBox.Show(string.Format(Localization.GetString("messageLicenceFileCouldNotBeOpened"), Path.GetFileName(licensePath)),
                            CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                    }

                    // Reached after the cannot-open box; returning here ends the retry loop.
                    return false;
                }

                if (j < Count_Attmepts)
                {
                    continue;
                }

                break;
            }

            string message = "";
            NetworkLicenseLocationManager.CheckLicensePath(licensePath, out message);
            if (!string.IsNullOrEmpty(message))
            {
                MessageBox.Show(message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            return false;
        }

        /// <summary>
        /// True when no entry has this GUID or the first such entry is untaken. False when that
        /// entry is taken, the file is unreadable, UserLicenses is null, or an exception occurs.
        /// Comparing ToString forms matches Guid equality. For example, Guid.Empty with no
        /// Empty-GUID entry gives true.
        /// </summary>
        public bool CheckIfEntryInGeneralLicenseIsFree(string licensePath, Guid guid)
        {
            try
            {
                GeneralLicense gl = OpenGeneralLicence(licensePath);
                if (gl != null && gl.UserLicenses != null)
                {
                    IEnumerable<UserLicence> ull = gl.UserLicenses.Where(us => us.GUID.ToString().Equals(guid.ToString()));

                    if (ull == null || ull != null && ull.Count() == 0)
                    {
                        return true;
                    }

                    if (ull != null && ull.Count() > 0)
                    {
                        UserLicence ul = ull.First();

                        if (ul != null && ul.Taken == false)
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            { }

            return false;
        }

        /// <summary>
        /// Reads the local user license. The key is the machine name plus the first MAC of an
        /// interface that is up, or of one that is down if none is up. The lookup repeats while the
        /// MAC equals a rejected literal, up to Count_Attmepts extra tries. An empty name or MAC, a
        /// still-rejected MAC, or any exception shows a box and returns null, so callers must
        /// handle null.
        /// </summary>
        public static UserLicence OpenUserLicense()
        {
            UserLicence ul = new UserLicence();
            try
            {
                int j = 0;
                string pcName;
                string mac;
                string pass;
                for (; ; )
                {
                    pcName = Environment.MachineName;
                    mac = "";
                    List<string> macs = NewtorkUtilities.GetAllLocalMACs(OperationalStatus.Up);

                    if (macs != null && macs.Count > 0)
                    {
                        mac = macs.First();
                    }

                    if (string.IsNullOrEmpty(mac))
                    {
                        macs = NewtorkUtilities.GetAllLocalMACs(OperationalStatus.Down);
                        if (macs != null && macs.Count > 0)
                        {
                            mac = macs.First();
                        }
                    }

                    pass = pcName + mac;

                    // The loop ends at once on an empty MAC, which is then refused below, on a
                    // usable MAC, or once j reaches Count_Attmepts.
                    if (string.IsNullOrEmpty(mac) || (!mac.Equals("00-00-00-00-00-00") && !mac.Equals("00-00-00-00-00-00-00-E0")) || j >= Count_Attmepts)
                    {
                        break;
                    }
                    else
                    {
                        j++;
                    }
                }

                if (!string.IsNullOrEmpty(pcName) && !string.IsNullOrEmpty(mac) && !mac.Equals("00-00-00-00-00-00") && !mac.Equals("00-00-00-00-00-00-00-E0"))
                {
                    ul = (UserLicence)ApplicationData.DeserializeLicenseXml(ul.GetType(), FileName_UserLicence, pass, pcName);
                }
                else
                {
                    MessageBox.Show(Localization.GetString("messageUserLicenceCouldNotBeOpened"),
                        CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    ul = null;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Localization.GetString("messageErrorCouldNotReadUserLicenceFile"), ex.Message),
                    CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                ul = null;
            }
            return ul;
        }

        /// <summary>
        /// Writes the local user license under the same machine-name-plus-MAC key as
        /// OpenUserLicense, so the two must stay in step. A null argument does nothing.
        /// Serialization exceptions are swallowed, so callers cannot tell a failed write from a
        /// good one.
        /// </summary>
        public static void SaveUserLicense(UserLicence userLicense)
        {
            if (userLicense != null)
            {
                int j = 0;
                string pcName;
                string mac;
                for (; ; )
                {
                    pcName = Environment.MachineName;
                    mac = "";
                    List<string> macs = NewtorkUtilities.GetAllLocalMACs(OperationalStatus.Up);

                    if (macs != null && macs.Count > 0)
                    {
                        mac = macs.First();
                    }

                    if (string.IsNullOrEmpty(mac))
                    {
                        macs = NewtorkUtilities.GetAllLocalMACs(OperationalStatus.Down);
                        if (macs != null && macs.Count > 0)
                        {
                            mac = macs.First();
                        }
                    }

                    if (string.IsNullOrEmpty(mac) || (!mac.Equals("00-00-00-00-00-00") && !mac.Equals("00-00-00-00-00-00-00-E0")) || j >= Count_Attmepts)
                    {
                        break;
                    }
                    else
                    {
                        j++;
                    }
                }

                string pass = pcName + mac;

                if (!string.IsNullOrEmpty(pcName) && !string.IsNullOrEmpty(mac) && !mac.Equals("00-00-00-00-00-00") && !mac.Equals("00-00-00-00-00-00-00-E0"))
                {
                    try
                    {
                        ApplicationData.SerializeLicence(userLicense, FileName_UserLicence, pass);
                    }
                    catch 
                    {
                    }
                }
                else
                {
                    MessageBox.Show(Localization.GetString("messageUserLicenceCouldNotBeOpened"),
                        CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }

        /// <summary>
        /// Opens the local license and, only when that succeeded, makes sure a license folder is
        /// configured, prompting if needed.
        /// </summary>
        public UserLicence GetUserLicenseFile()
        {
            UserLicence userLicense = OpenUserLicense();
            if (userLicense != null)
            {
                CheckIfUserLicenseFileContainsPathToLicenseFile(ref userLicense);
            }

            return userLicense;
        }

        /// <summary>
        /// Runs only for a stored path that is empty. When the user cancels the folder prompt
        /// (empty result), nothing is set, so public GetLicense then fails with the generic
        /// message. Every exception here is swallowed.
        /// </summary>
        private void CheckIfUserLicenseFileContainsPathToLicenseFile(ref UserLicence userLicense)
        {
            try
            {
                if (userLicense == null)
                {
                    try
                    {
                        userLicense = UserLicence.CreateDefaultUserLicense();
                    }
                    catch (Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(
                            string.Format(Localization.GetString("messageUnexpectedError"), ex.Message),
                            CurrentComponent.Component.DisplayName,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

                if (userLicense != null && string.IsNullOrEmpty(userLicense.LicensePath))
                {
                    string path = LicenseLocationForm.PromptForLicenceFolder("");
                    if (!string.IsNullOrEmpty(path))
                    {
                        NetworkLicenseLocationManager.SetNetworkLicenceLocation(userLicense, path);
                    }
                }
            }
            catch
            { 
            }
        }

        /// <summary>
        /// Treats the file as locked when an exclusive read-write open throws IOException.
        /// FileNotFoundException and DirectoryNotFoundException derive from IOException, so a
        /// missing file also counts as locked. Other exceptions, such as access denied, propagate.
        /// The probe stream is closed in finally.
        /// </summary>
        public static bool IsFileLocked(string filePath)
        {
            FileInfo file = new FileInfo(filePath);
            FileStream stream = null;

            try
            {
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            return false;
        }

        /// <summary>
        /// Static, so one lock serializes claims, releases and general-license reads across all
        /// instances in this process. Monitor is reentrant, so the nested acquisitions on one
        /// thread do not block. Other machines on the share are held apart only by the
        /// exclusive-open probe and the free-entry check.
        /// </summary>
        private static readonly object _myLock = new object();
        #endregion
    }
}
