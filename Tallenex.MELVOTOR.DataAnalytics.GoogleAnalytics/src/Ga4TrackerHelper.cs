using System;
using System.Text.RegularExpressions;
using System.Windows;

namespace Tallenex.MELVOTOR.DataAnalytics.GoogleAnalytics
{
    /// <summary>
    /// Small helpers that turn commands and windows into events for Ga4Helper.
    /// </summary>
    public static class Ga4TrackerHelper
    {
        /// <summary>
        /// Trims the command name and joins its words with "_", e.g. "Classification System"
        /// becomes "Classification_System".
        /// </summary>
        public static string FormatCommandName(string commandName)
        {
            return Regex.Replace((commandName ?? "").Trim(), @"\s+", "_");
        }

        /// <summary>
        /// Sends an event named after the window's title when it is shown and when it is closed;
        /// with sendEventsOnClose the batch is also flushed when the window closes.
        /// </summary>
        public static void AttachGATrakcingToWindow(Window window, bool sendEventsOnClose)
        {
            window.Loaded += (sender, e) => Ga4Helper.SendSuccessEventToGa(FormatCommandName(window.Title + " Shown"));
            window.Closed += (sender, e) =>
            {
                Ga4Helper.SendSuccessEventToGa(FormatCommandName(window.Title + " Closed"));
                if (sendEventsOnClose)
                {
                    Ga4Helper.SendEvents();
                }
            };
        }
    }
}
