/*
 * Checks SearchManager against a small in-memory library of two families. Each
 * SearchRequestManager is built from the type, condition and text strings that the search boxes
 * use, with an optional second condition and text for parameter values. Other tests cover number
 * reading under de-DE, where the comma is the decimal mark and the dot groups digits. The numbers
 * come from JSON web prices and from parameter values in a library XML file. One test points the
 * private httpAddress of Functions at a one-request local HttpListener to see how the upload login
 * is sent, then restores the field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using LoadFamily;
using LoadFamily.XMLDataClases;
using Tallenex.Revit.SmartBrowser.CgTraderWeb;
using Xunit;

namespace Tallenex.SmartBrowser.Tests
{
    /// <summary>
    /// The catalogue's search (SearchManager) over families as the library XML holds them, with
    /// the texts the browser's search boxes offer.
    /// </summary>
    public class SearchTests
    {
        /// <summary>
        /// Single Door has two types with a numeric Width of 0.9 and 1.0. Desk has one type whose
        /// Material is the text Oak, flagged as not numeric.
        /// </summary>
        private static List<oFamily> Library() => new List<oFamily>
        {
            Family("Single Door", Type("900 x 2100", ("Width", "0.9", true)), Type("1000 x 2100", ("Width", "1.0", true))),
            Family("Desk", Type("Office", ("Material", "Oak", false)))
        };

        private static oFamily Family(string name, params oType[] types) => new oFamily { oFamilyName = name, Types = types.ToList() };

        private static oType Type(string name, params (string name, string value, bool isDouble)[] parameters) => new oType
        {
            TypeName = name,
            Parameters = parameters.Select(p => new ParameterData(p.name, p.value, false, p.isDouble)).ToList()
        };

        /// <summary>
        /// A fresh library is built on each call, so types dropped by one search cannot reach
        /// another. The And pair stays empty unless a value condition is wanted.
        /// </summary>
        private static List<oFamily> Search(string type, string condition, string text, string conditionAnd = "", string textAnd = "") =>
            new SearchManager(Library(), new SearchRequestManager { SearchType = type, SearchCondition = condition, SearchText = text, SearchConditionAnd = conditionAnd, SearchTextAnd = textAnd }).Search();

        [Fact]
        public void ByFamilyNameInAnyCaseAndNothingFoundIsNull()
        {
            // Both the search type and the text match regardless of case, so "family name" with
            // "DOOR" still finds Single Door.
            Assert.Equal(new[] { "Single Door" }, Search("family name", "contains", "DOOR").Select(f => f.oFamilyName));
            Assert.Equal(new[] { "Desk" }, Search("Family Name", "does not begin with", "single").Select(f => f.oFamilyName));
            // When nothing matches, the result is null rather than an empty list.
            Assert.Null(Search("Family Name", "equals", "Window"));
        }

        [Fact]
        public void ByTypeKeepsOnlyTheMatchingTypes()
        {
            // The family comes back holding only the types whose names begin with 1000, so 900 x
            // 2100 is dropped.
            oFamily door = Search("Family Type", "begins with", "1000").Single();
            Assert.Equal(new[] { "1000 x 2100" }, door.Types.Select(t => t.TypeName));
        }

        [Fact]
        public void ByParameterNameAndValueComparesNumbersAsNumbers()
        {
            // "ends with h" finds Width in Single Door and "equals Material" finds Desk. The
            // concatenation fixes the expected order.
            Assert.Equal(new[] { "Single Door", "Desk" }, Search("Parameter Name", "ends with", "h").Concat(Search("Parameter Name", "equals", "Material")).Select(f => f.oFamilyName));
            // The test expects the comma in 0,95 to be read as a decimal mark, so 1.0 passes, 0.9
            // fails and one type remains.
            oFamily door = Search("Parameter Name", "equals", "Width", "is greater than", "0,95").Single();
            Assert.Equal(new[] { "1000 x 2100" }, door.Types.Select(t => t.TypeName));
            // Oak is not a number, so a numeric value condition on Material matches nothing and
            // gives null.
            Assert.Null(Search("Parameter Name", "equals", "Material", "is greater than", "1"));
        }

        /// <summary>Runs read under a culture whose decimal mark is a comma and whose group mark is a dot.</summary>
        private static T UnderGermanCulture<T>(Func<T> read)
        {
            // Keeps the caller's culture so the finally block can restore it even when read
            // throws, leaving no later code under de-DE.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                return read();
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AWebPriceIsReadAsWrittenUnderACommaCulture()
        {
            Families web = UnderGermanCulture(() =>
            {
                Families families = null;
                // The price arrives once as the string 15.40 and once as the JSON number 7.6. A
                // culture-based read of 15.40 under de-DE would give 1540.
                Functions.FillFamiliesFromJsonString(ref families, "{\"1\": {\"url\": \"chair\", \"price\": \"15.40\"}, \"2\": {\"url\": \"desk\", \"price\": 7.6}}");
                return families;
            });
            // Prices come out as whole numbers: 15.40 gives 15 and 7.6 gives 8.
            Assert.Equal(new object[] { 15.0, 8.0 }, web.OFamily.Select(f => f.oPrice));
        }

        [Fact]
        public void TheUploadLoginSendsTheCredentialsInTheFormBodyNotInTheAddress()
        {
            // Port 0 lets the system pick a free port, and the listener is stopped at once so
            // HttpListener can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string site = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            // The private static httpAddress of Functions holds the site that the login posts to.
            // Its value is saved here and put back in the finally block.
            FieldInfo address = typeof(Functions).GetField("httpAddress", BindingFlags.Static | BindingFlags.NonPublic);
            object webSite = address.GetValue(null);
            string url = null, body = null;
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(site);
                listener.Start();
                // Serves exactly one request, keeps its raw URL and body, and answers with a
                // session_token of t1.
                Task serve = Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    url = context.Request.RawUrl;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream))
                        body = reader.ReadToEnd();
                    byte[] answer = Encoding.UTF8.GetBytes("{\"session_token\": \"t1\"}");
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                });
                address.SetValue(null, site);
                try
                {
                    int countWrongUser = 0;
                    using (new Windows())
                        Assert.Equal("t1", Functions.GetTokenForUpload("ann", "secret", ref countWrongUser));
                    // Waiting makes sure url and body are set before the asserts, and it surfaces
                    // any error the server task hit.
                    serve.Wait();
                }
                finally
                {
                    address.SetValue(null, webSite);
                }
            }
            // The path is bare, so no user or password travels in the query string.
            Assert.Equal("/", url);
            // After URL decoding, the form body holds the cl field and a json field carrying user
            // and pass.
            Assert.Equal("cl=cg_revit_import&json={\"user\":\"ann\",\"pass\":\"secret\"}", WebUtility.UrlDecode(body));
        }

        [Fact]
        public void ALibraryReadByItsElementsKeepsTheApiValueUnderACommaCulture()
        {
            // A Guid in the file name keeps parallel runs from sharing the file.
            string xml = Path.Combine(Path.GetTempPath(), "sb-search-" + Guid.NewGuid().ToString("N") + ".xml");
            // The family's elements are written out, most of them empty, with one parameter whose
            // ParameterApiValue is the text 0.9.
            File.WriteAllText(xml, "<Families><Family><FolderName /><ParentFolderName /><RootFolder /><FamilyName>Single Door</FamilyName><Category /><HostType /><DateModified />" +
                "<Path /><PNGPath /><DWFXPath /><UnitType /><AdditionalDesc /><Version /><Manufacturer /><OmniclassTitle />" +
                "<oType><Name>900 x 2100</Name><Parameters ParameterName=\"Width\" ParameterApiValue=\"0.9\" /></oType></Family></Families>");
            try
            {
                // A culture-based read of 0.9 under de-DE would give 9, but the value must still
                // come back as 0.9.
                Families library = UnderGermanCulture(() => Families.ParseXMLByXDocumentAndLinque(xml));
                Assert.Equal(0.9, library.OFamily.Single().Types.Single().Parameters.Single().ParameterApiValue);
            }
            finally
            {
                // The temporary file is removed even when the assert fails.
                File.Delete(xml);
            }
        }
    }
}
