/*
 * Keeps one shared NetworkLicenseManager and a list of codes for modeless forms that are open, and
 * drives license checks from Revit's Idling event. The manager is created on first read of
 * NetworkLicenseManager. That same instance is the lock object for every locked read and change of
 * the form list. Start subscribes the idle handler and Shutdown removes it. On each idle pass the
 * handler calls the manager's CheckTimer only while the form list is empty, so registering a form
 * pauses those checks until the form is removed again.
 */
using System;
using System.Timers;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.Attributes;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Revit.LE.NetworkLicense.Classes;

namespace Tallenex.Revit.LE.NetworkLicense.Classes
{
    public static class NetworkLicenseManager_Runner
    {

        /// <summary>
        /// Global variable for network manager.
        /// It holds method to manage licenses for modeless forms.
        /// 
        /// </summary>
        public static NetworkLicenseManager _networkLicenseManager = null;


        #region Modless forms


        public static List<Tuple<string, bool>> ModlessFormsRunning
        {

            get
            {
                return _modlessFormsRunning;
            }

            set
            {
                _modlessFormsRunning = value;
            }
        }


        static bool _modlessToolIsRunning = false;


        /// <summary>
        /// Check if any modless tool is running
        /// </summary>
        public static bool ModlessToolIsRunning
        {
            get
            {
                bool result = false;
    
                // Any exception inside the lock is swallowed and the getter reports false, the
                // same answer as an empty list.
                try
                {
                    // Reading NetworkLicenseManager here creates the manager if it does not exist
                    // yet, so the lock always has an object to hold.
                    lock(NetworkLicenseManager)
                    {
                        // With entries for "A" and "B" the count is 2 and the result is true;
                        // after both are removed it is 0 and the idle checks resume.
                        if (_modlessFormsRunning.Count > 0)
                        {
                            result = true;
                        }
                    }
                }
                catch
                {
                }
                return result;
            }

            set
            {
                lock (NetworkLicenseManager)
                {
                    _modlessToolIsRunning = value;
                }
            }
        }


        /// <summary>
        /// List of forms that refer to modless interface that requires constant license checking
        /// </summary>
        private static List<Tuple<string, bool>> _modlessFormsRunning = new List<Tuple<string, bool>>();


        public static void AddModlessForm(string code)
        {
            try
            {
                lock (NetworkLicenseManager)
                {
                    // A code already in the list is ignored, so each code has at most one entry;
                    // adding "A" twice and then removing "A" once leaves the list empty.
                    if (_modlessFormsRunning.Any(x=>x.Item1==code)==false)
                    {
                       // The flag in each tuple is always set to true when added.
                       _modlessFormsRunning.Add(new Tuple<string, bool>(code, true));
                    }
                }
            }
            catch
            {
            }
            
         }


        public static void RemoveModlessForm(string code)
        {
            try
            {
                lock (NetworkLicenseManager)
                {
                    // Removing a code that is not registered does nothing, and errors are
                    // swallowed like in AddModlessForm.
                    if (_modlessFormsRunning.Any(x => x.Item1 == code) == true)
                    {
                        _modlessFormsRunning.RemoveAll(x => x.Item1 == code);
                    }
                    
                }
            }
            catch
            {
            }
        }

        #endregion


        /// <summary>
        /// Network license manager, created on first use
        /// </summary>
        public static NetworkLicenseManager NetworkLicenseManager
        {
            get
            {
                // Lazy creation: the first caller to read this property builds the manager, and
                // every later reader gets that same instance.
                if (_networkLicenseManager == null)
                {
                    _networkLicenseManager = new NetworkLicenseManager();
                }
                return _networkLicenseManager;
            }
        }


        #region Automation methods


        /// <summary>
        /// Subscribe to idling
        /// </summary>
        /// <param name="application"></param>
        static public void Start(UIControlledApplication application)
        {
            // Each Start call adds one subscription, so calling it twice would run the handler
            // twice per idle pass.
            application.Idling += new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(revitApp_Idling);
        }


        /// <summary>
        /// Remove from idling
        /// </summary>
        /// <param name="application"></param>
        static public void Shutdown(UIControlledApplication application)
        {
            // A fresh delegate removes the earlier one because delegates to the same static method
            // compare equal.
            application.Idling -= new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(revitApp_Idling);

        }

        /// <summary>
        /// Run automation if necessary
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void revitApp_Idling(object sender, IdlingEventArgs e)
        {
            // Skips the timer check whenever any modeless form is registered.
            if (NetworkLicenseManager != null && ModlessToolIsRunning == false)
            {
                NetworkLicenseManager.CheckTimer();
            }
        }
       
        #endregion
    }
}
