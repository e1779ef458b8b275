// Stand-in for the vendor's software-information web service, which can't be had here. It listens
// on 127.0.0.1 and answers the SOAP call GetLatestBuildVersion(PackageId) with the version it was
// given for that package (an empty answer for a package it was given none for).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using System.Text.RegularExpressions;
using System.Threading;

namespace Stubs
{
    public sealed class VersionService : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly IDictionary<string, string> _versions;

        /// <summary>prefix: e.g. "http://127.0.0.1:18650/"; versions: the latest version of each
        /// package id, in the service's form ("1234_12345678").</summary>
        public VersionService(string prefix, IDictionary<string, string> versions)
        {
            _versions = versions;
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
                string packageId = Regex.Match(body, @"<(?:\w+:)?PackageId[^>]*>([^<]*)<").Groups[1].Value;
                _versions.TryGetValue(packageId, out string version);
                string answer = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><GetLatestBuildVersionResponse xmlns=\"http://schemas.vendor.example/EvbeVik/WebServices/SoftwareInformation\"><GetLatestBuildVersionResult>"
                    + SecurityElement.Escape(version ?? "") + "</GetLatestBuildVersionResult></GetLatestBuildVersionResponse></s:Body></s:Envelope>";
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

        /// <summary>VersionService [prefix] [packageId=version ...]</summary>
        public static void Main(string[] args)
        {
            Dictionary<string, string> versions = new Dictionary<string, string>();
            for (int i = 1; i < args.Length; i++)
            {
                string[] pair = args[i].Split(new[] { '=' }, 2);
                versions[pair[0]] = pair.Length > 1 ? pair[1] : "";
            }
            using (new VersionService(args.Length > 0 ? args[0] : "http://127.0.0.1:18650/", versions))
            {
                Console.WriteLine("Stand-in version service running; press Enter to stop.");
                Console.ReadLine();
            }
        }
    }
}
