// Stand-in for the vendor's licensing web service, which can't be had here. It listens on
// 127.0.0.1 and answers every SOAP call (ActivateLicense, LogComponentFirstUsage) with a refusal:
// it never returns an activation code.
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Threading;

namespace Stubs
{
    public sealed class LicenceServer : IDisposable
    {
        public const int RefusedResultCode = 1;

        private readonly HttpListener _listener = new HttpListener();

        /// <summary>prefix: e.g. "http://127.0.0.1:18642/".</summary>
        public LicenceServer(string prefix)
        {
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                string operation = body.Contains("LogComponentFirstUsage") ? "LogComponentFirstUsage" : "ActivateLicense";
                string result = SecurityElement.Escape("<Response><ResultCode>" + RefusedResultCode + "</ResultCode><Message>Refused by the stand-in licence server.</Message></Response>");
                string answer = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><" + operation + "Response xmlns=\"http://schemas.example/EvbeVik/WebServices/Licensing\"><" + operation + "Result>" + result + "</" + operation + "Result></" + operation + "Response></s:Body></s:Envelope>";
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        public static void Main(string[] args)
        {
            using (new LicenceServer(args.Length > 0 ? args[0] : "http://127.0.0.1:18642/"))
            {
                Console.WriteLine("Stand-in licence server running; press Enter to stop.");
                Console.ReadLine();
            }
        }
    }
}
