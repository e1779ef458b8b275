/*
 * Carries one analytics event as read-only fields plus a settable Value count. Equality and the
 * hash cover every field except Value, so Ga4EventsLogger can find an equal event it already holds
 * and add to its count instead of storing a second copy.
 */
namespace Tallenex.MELVOTOR.DataAnalytics.GoogleAnalytics
{
    public class Ga4Event
    {
        public Ga4Event(string name, string platformName, string platformVersion, string applicationName, string applicationVersion, int status, string additionalInfo)
        {
            Name = name;
            PlatformName = platformName;
            PlatformVersion = platformVersion;
            ApplicationName = applicationName;
            ApplicationVersion = applicationVersion;
            Status = status;
            AdditionalInfo = additionalInfo;
        }

        public string ApplicationName { get; }
        public string ApplicationVersion { get; }
        public string Name { get; }
        public string PlatformName { get; }
        public string PlatformVersion { get; }
        public string AdditionalInfo { get; }
        public int Status { get; }
        /// <summary>
        /// Starts at 1 for each event; the logger raises it when equal events are merged.
        /// </summary>
        public int Value { get; set; } = 1;

        public override bool Equals(object obj)
        {
            // The exact-type check means an instance of a derived type never equals a base-type
            // instance.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            Ga4Event ga4Event = (Ga4Event)obj;
            return Name == ga4Event.Name &&
                PlatformName == ga4Event.PlatformName &&
                PlatformVersion == ga4Event.PlatformVersion &&
                ApplicationName == ga4Event.ApplicationName &&
                ApplicationVersion == ga4Event.ApplicationVersion &&
                AdditionalInfo == ga4Event.AdditionalInfo &&
                Status == ga4Event.Status;
        }

        public override int GetHashCode()
        {
            // Leaving Value out keeps the hash unchanged while the logger raises the count.
            return $"{Name}{PlatformName}{PlatformVersion}{ApplicationName}{ApplicationVersion}{AdditionalInfo}{Status}".GetHashCode();
        }
    }
}
