/*
 * Exercises the analytics code: the events logger's batching, the sender's HTTP post and the
 * helper that decides whether metrics may be turned on. The batching test gives the logger a
 * recording sender through a non-public constructor, so batches are kept in memory rather than
 * posted. The post test runs the real sender in a separate AppDomain whose config file points the
 * collect host at a local HttpListener on a free port, then checks the request it receives. The
 * enable test points XDG_CONFIG_HOME at a temporary folder holding a client-info file, toggles an
 * AppDomain data flag, and restores both afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Tallenex.MELVOTOR.DataAnalytics.GoogleAnalytics;
using Xunit;

namespace Tallenex.DataAnalytics.Tests
{
    public class Ga4Tests
    {
        class RecordingSender : IEventsSender
        {
            public List<List<Ga4Event>> Batches = new List<List<Ga4Event>>();
            /// <summary>
            /// ToList copies each batch at the moment Send is called, so later assertions see the
            /// events exactly as they were handed over.
            /// </summary>
            public void Send(IEnumerable<Ga4Event> ga4Events) => Batches.Add(ga4Events.ToList());
        }

        /// <summary>
        /// Activator with NonPublic binding reaches the logger constructor that takes a sender; the
        /// public constructor used elsewhere takes ids instead.
        /// </summary>
        static Ga4EventsLogger NewLogger(IEventsSender sender) =>
            (Ga4EventsLogger)Activator.CreateInstance(typeof(Ga4EventsLogger), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { sender }, null);

        /// <summary>
        /// Every event differs only by name, so events with the same name are equal and can be
        /// merged.
        /// </summary>
        static void Add(Ga4EventsLogger logger, string name) => logger.AddEvent(name, "RVT", "2024", "App", "6", 1, "None");

        [Fact]
        public void Logger_MergesEqualEvents_AndFlushesAt100HitsOr20DistinctEvents()
        {
            var sender = new RecordingSender();
            var logger = NewLogger(sender);

            // 99 hits of one name plus one of another make 100 hits, which is expected to flush
            // exactly one batch of two merged events.
            for (int i = 0; i < 99; i++) Add(logger, "Open File");
            Add(logger, "Other");
            Assert.Single(sender.Batches);
            // The space in the name comes back as an underscore, and the 99 equal hits collapse
            // into one event whose value is the count.
            Assert.Equal(new[] { "Open_File:99", "Other:1" }, sender.Batches[0].Select(e => e.Name + ":" + e.Value));

            // Cmd0 to Cmd18 are 19 distinct events, one short of the flush limit, so no new batch
            // yet.
            for (int i = 0; i < 19; i++) Add(logger, "Cmd" + i);
            Assert.Single(sender.Batches);
            // The 20th distinct event triggers the second flush, with all 20 in it.
            Add(logger, "Cmd19");
            Assert.Equal(2, sender.Batches.Count);
            Assert.Equal(20, sender.Batches[1].Count);
        }

        [Fact]
        public void Sender_PostsEventsAsJson_ToTheConfiguredHost()
        {
            // Binding to port 0 lets the OS pick a free port; the probe is stopped at once so the
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            // The setting is read from the app config, so the sender runs in a domain whose
            // config file points the host at the listener.
            string configFile = Path.GetTempFileName();
            // The temporary file is a minimal app config whose only setting sends collect requests
            // to the local port.
            File.WriteAllText(configFile, $"<configuration><appSettings><add key=\"Ga4CollectHost\" value=\"http://127.0.0.1:{port}\"/></appSettings></configuration>");
            var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = configFile };
            AppDomain domain = AppDomain.CreateDomain("Ga4Sender", null, setup);

            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                try
                {
                    // SendTwoHits is static, so nothing from this domain has to be marshalled into
                    // the other one.
                    domain.DoCallBack(SendTwoHits);

                    var contextTask = listener.GetContextAsync();
                    // The wait is capped at 10 seconds so the test fails instead of hanging if the
                    // sender never connects.
                    Assert.True(contextTask.Wait(TimeSpan.FromSeconds(10)), "no request reached the listener");
                    var context = contextTask.Result;
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    // An empty 204 reply is enough to end the exchange once the body has been
                    // read.
                    context.Response.StatusCode = 204;
                    context.Response.Close();

                    Assert.Equal("POST", context.Request.HttpMethod);
                    // The secret and measurement id come from the constructor arguments in
                    // SendTwoHits and travel in the query string.
                    Assert.Equal("/mp/collect?api_secret=secret&measurement_id=G-TEST", context.Request.Url.PathAndQuery);
                    Assert.StartsWith("{\"client_id\":\"client-1\",\"events\":[{\"name\":\"Open_File\",\"params\":{\"app_name\":\"App\"", body);
                    // The two equal hits are expected to arrive merged, with value 2.
                    Assert.Contains("\"status\":1,\"value\":2,", body);
                }
                finally
                {
                    // Unloading the domain comes before deleting its config file.
                    AppDomain.Unload(domain);
                    File.Delete(configFile);
                }
            }
        }

        static void SendTwoHits()
        {
            var logger = new Ga4EventsLogger("G-TEST", "secret", "client-1");
            Add(logger, "Open File");
            Add(logger, "Open File");
            logger.Send();
        }

        [Fact]
        public void CanEnableGA_NeedsHostFlag_AndAnOutsideEmail()
        {
            string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // The folder names must match the path the helper reads, including its exact casing.
            Directory.CreateDirectory(Path.Combine(dir, "TOOlS 4 BIM", "Dock"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
            void WriteEmail(string email) => File.WriteAllText(Path.Combine(dir, "TOOlS 4 BIM", "Dock", "ClientInfo2019.xml"), $"<Root><ClientInfo><Email>{email}</Email></ClientInfo></Root>");
            try
            {
                WriteEmail("someone@customer.example");
                // The flag is set as the string "true", which the helper must not accept, so
                // metrics stay off.
                AppDomain.CurrentDomain.SetData(Ga4Helper.SmartDockAllowMetricsDomainKey, "true");
                Assert.False(Ga4Helper.CanEnableGA());

                // Only a real boolean true turns the flag on for an outside address.
                AppDomain.CurrentDomain.SetData(Ga4Helper.SmartDockAllowMetricsDomainKey, true);
                Assert.True(Ga4Helper.CanEnableGA());

                // A staff mailbox at the second domain is refused even though the flag is on.
                WriteEmail("staff@vendor-one.example");
                Assert.False(Ga4Helper.CanEnableGA());

                // An accounts mailbox at that same domain is accepted, so the rule depends on more
                // than the domain alone.
                WriteEmail("accounts@vendor-one.example");
                Assert.True(Ga4Helper.CanEnableGA());
            }
            finally
            {
                // The flag, the environment variable and the folder are all restored so other
                // tests see the process as before.
                AppDomain.CurrentDomain.SetData(Ga4Helper.SmartDockAllowMetricsDomainKey, null);
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
                Directory.Delete(dir, true);
            }
        }
    }
}
