/*
 * Posts a batch of events as one JSON body to the GA4 Measurement Protocol collect endpoint. The
 * address, with the api secret and measurement id in its query, is fixed on the HttpClient at
 * construction, as is the region code added to every event. Send builds the JSON by hand and
 * starts the POST without awaiting it, so it returns before any response arrives and the empty
 * catch only sees exceptions thrown while the call is being started.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace Tallenex.MELVOTOR.DataAnalytics.GoogleAnalytics
{
    class Ga4EventsSender : IEventsSender
    {
        readonly string apiSecret;
        readonly string clientId;
        readonly string measurementId;
        /// <summary>
        /// Three-letter ISO code of the machine's current region, such as "USA", read once at
        /// construction.
        /// </summary>
        readonly string region;
        private readonly HttpClient _client;

        /// <summary>
        /// Read each time it is used, so DebugMode only affects a new client; the constructor fixes
        /// the address before DebugMode can be set. The host comes from the app setting
        /// "Ga4CollectHost" when it is given.
        /// </summary>
        Uri BaseAddress => new Uri($"{ConfigurationManager.AppSettings["Ga4CollectHost"] ?? "https://www.google-analytics.com"}{debug}/mp/collect?api_secret={apiSecret}&measurement_id={measurementId}");

        public Ga4EventsSender(string measurementId, string apiSecret, string clientId)
        {
            this.measurementId = measurementId;
            this.apiSecret = apiSecret;
            this.clientId = clientId;
            region = RegionInfo.CurrentRegion.ThreeLetterISORegionName;
            _client = new HttpClient
            {
                BaseAddress = BaseAddress
            };
        }

        public bool DebugMode { get; set; }
        /// <summary>
        /// Inserts a path segment, turning /mp/collect into /debug/mp/collect.
        /// </summary>
        string debug => DebugMode ? "/debug" : "";

        public void Send(IEnumerable<Ga4Event> ga4Events)
        {
            if (ga4Events == null)
            {
                return;
            }
            // Serialize expects at least one event: with none, its removal of a trailing comma
            // would take away the opening bracket instead.
            if (!ga4Events.Any())
            {
                return;
            }

            // The request has no URI of its own, so it goes to the client's base address.
            var request = new HttpRequestMessage();
            request.Method = HttpMethod.Post;
            request.Content = new StringContent(Serialize(ga4Events), Encoding.UTF8, "application/json");

            try
            {
                _client.SendAsync(request);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Builds the JSON by hand, escaping each string value.
        /// </summary>
        string Serialize(IEnumerable<Ga4Event> ga4Events)
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("{");
            stringBuilder.Append($"\"client_id\":\"{Escape(clientId)}\",");

            stringBuilder.Append(@"""events"":[");
            foreach (var ga4Event in ga4Events)
            {
                stringBuilder.Append("{");
                stringBuilder.Append($@"""name"":""{Escape(ga4Event.Name)}"",");
                stringBuilder.Append(@"""params"":{");

                stringBuilder.Append($@"""app_name"":""{Escape(ga4Event.ApplicationName)}"",");
                stringBuilder.Append($@"""app_version"":""{Escape(ga4Event.ApplicationVersion)}"",");
                stringBuilder.Append($@"""platform_name"":""{Escape(ga4Event.PlatformName)}"",");
                stringBuilder.Append($@"""platform_version"":""{Escape(ga4Event.PlatformVersion)}"",");
                stringBuilder.Append($@"""additional_info"":""{Escape(ga4Event.AdditionalInfo)}"",");
                stringBuilder.Append($@"""status"":{ga4Event.Status},");
                stringBuilder.Append($@"""value"":{ga4Event.Value},");
                // Region is the last parameter, so no comma follows it before params closes.
                stringBuilder.Append($@"""region"":""{region}""");

                stringBuilder.Append("}");
                stringBuilder.Append("},");
            }
            // Drops the comma after the last event, giving for example
            // {"client_id":"c","events":[{...},{...}]}.
            stringBuilder.Remove(stringBuilder.Length - 1, 1);
            stringBuilder.Append("]");

            stringBuilder.Append("}");
            return stringBuilder.ToString();
        }

        private static string Escape(object value)
        {
            // A null value becomes an empty string, so it is written as an empty JSON string.
            var text = Convert.ToString(value);
            var builder = new StringBuilder(text.Length);
            foreach (var c in text)
            {
                if (c == '"') builder.Append("\\\"");
                else if (c == '\\') builder.Append("\\\\");
                else if (c < 0x20) builder.Append("\\u").Append(((int)c).ToString("x4"));
                else builder.Append(c);
            }
            return builder.ToString();
        }
    }
}
