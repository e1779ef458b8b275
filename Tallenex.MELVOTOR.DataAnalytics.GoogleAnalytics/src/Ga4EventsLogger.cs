/*
 * Buffers analytics events in memory and hands them to an events sender in batches. Each AddEvent
 * call trims the strings, merges the event into an equal one already held by adding to its Value,
 * and counts one hit. At 100 hits or 20 distinct events it calls Send, which passes the list to
 * the sender, then empties the list and resets the counter. Send can also be called directly to
 * flush early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Tallenex.MELVOTOR.DataAnalytics.GoogleAnalytics
{
    public class Ga4EventsLogger
    {

        private IEventsSender eventsSender;
        private int hitCounter;
        private int maxHitCounter = 100;
        private List<Ga4Event> ga4Events = new List<Ga4Event>();

        /// <summary>
        /// Only code inside the class can supply its own sender; the public constructor always
        /// builds a Ga4EventsSender.
        /// </summary>
        private Ga4EventsLogger(IEventsSender eventsSender)
        {
            this.eventsSender = eventsSender;
        }

        public Ga4EventsLogger(string measurementId, string apiSecret, string clientId)
        {
            eventsSender = new Ga4EventsSender(measurementId, apiSecret, clientId);
        }

        public void AddEvent(string name, string platformName, string platformVersion, string applicationName, string applicationVersion, int status, string additionalInfo)
        {
            if (string.IsNullOrWhiteSpace(name) ||
                string.IsNullOrWhiteSpace(platformName) ||
                string.IsNullOrWhiteSpace(platformVersion) ||
                string.IsNullOrWhiteSpace(applicationName) ||
                string.IsNullOrWhiteSpace(applicationVersion) ||
                string.IsNullOrWhiteSpace(additionalInfo))
            {
                throw new ArgumentNullException("All string arguments must be non-null, non-empty and non-white-space strings");
            }

            // A name made of one letter followed by up to 39 letters, digits or underscores is
            // kept. Any other name is cut to 40 characters and each non-word character becomes an
            // underscore, so "Open File!" becomes "Open_File_".
            string parsedName = Regex.IsMatch(name, @"^[a-zA-Z]\w{0,39}$")
                ? name
                : Regex.Replace(name.Length <= 40 ? name : name.Substring(0, 40), @"[\W]", "_");

            string First100(string value)
            {
                if (value.Length > 100)
                {
                    return value.Substring(0, 100);
                }

                return value;
            }

            string parsedPlatformName = First100(platformName);
            string parsedPlatformVersion = First100(platformVersion);
            string parsedApplicationName = First100(applicationName);
            string parsedApplicationVersion = First100(applicationVersion);
            string parsedAdditionalInfo = First100(additionalInfo);

            Ga4Event ga4Event = new Ga4Event(parsedName, parsedPlatformName, parsedPlatformVersion, parsedApplicationName, parsedApplicationVersion, status, parsedAdditionalInfo);
            AddEvent(ga4Event);
        }

        public void AddEvent(Ga4Event ga4Event)
        {
            Ga4Event existItem = ga4Events.FirstOrDefault(e => e.Equals(ga4Event));
            if (existItem != null)
            {
                existItem.Value += ga4Event.Value;   // Adding one more hit for similar alread exist event.
            }
            else
            {
                ga4Events.Add(ga4Event);
            }

            // Counts calls, not distinct events: adding the same event 100 times leaves one entry
            // with Value 100 and triggers a send.
            hitCounter++;

            if (hitCounter >= maxHitCounter || ga4Events.Count >= 20)
            {
                Send();
            }
        }

        public void Send()
        {
            // Ga4EventsSender serializes the list before returning, so clearing it afterwards does
            // not change the request.
            eventsSender.Send(ga4Events);
            Clear();
        }

        private void Clear()
        {
            ga4Events.Clear();
            hitCounter = 0;
        }
    }
}
