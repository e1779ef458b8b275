using System.Collections.Generic;

namespace Tallenex.MELVOTOR.DataAnalytics.GoogleAnalytics
{
    /// <summary>
    /// Takes a batch of events from the logger and delivers it.
    /// </summary>
    public interface IEventsSender
    {
        void Send(IEnumerable<Ga4Event> ga4Events);
    }
}
