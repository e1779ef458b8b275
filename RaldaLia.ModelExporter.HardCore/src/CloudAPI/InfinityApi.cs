/*
 * Each cloud call gets a fresh WebClient. Element and Parameter build the escaped URL from the
 * base address, and bodies go or come as UTF-8 JSON through Newtonsoft, except attachment uploads,
 * which send raw bytes. Nothing but the base address is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using RaldaLia.ModelExporter.HardCore.CloudAPI.Data;
using RaldaLia.ModelExporter.HardCore.CloudAPI.Interfaces;

namespace RaldaLia.ModelExporter.HardCore.CloudAPI
{
    /// <summary>
    /// HTTP + JSON client of the cloud service at the address given (for example
    /// "http://127.0.0.1:18644/"):
    ///   GET/PUT elements/{guid}/parameters/{ref}      {Name, Value}
    ///   GET     elements/{guid}/attachments           [{Name, Url}]
    ///   POST    elements/{guid}/attachments?name=...  the file's bytes
    ///   DELETE  elements/{guid}/attachments/{index}
    /// A refused request throws WebException.
    /// </summary>
    public class InfinityApi : IInfinityApi
    {
        private readonly string _url;

        public InfinityApi(string url)
        {
            _url = url.TrimEnd('/') + "/";
        }

        public ParameterSyncDto GetParameter(string elementGuid, string refId)
        {
            return JsonConvert.DeserializeObject<ParameterSyncDto>(Client().DownloadString(Parameter(elementGuid, refId)));
        }

        public void SetParameter(string elementGuid, string refId, string value)
        {
            // The body's Name repeats refId, and the value is sent as a string.
            Client().UploadString(Parameter(elementGuid, refId), "PUT", JsonConvert.SerializeObject(new ParameterSyncDto { Name = refId, Value = value }));
        }

        public IEnumerable<AttachmentDto> GetElementAttachments(string elementGuid)
        {
            return JsonConvert.DeserializeObject<AttachmentDto[]>(Client().DownloadString(Element(elementGuid) + "/attachments"));
        }

        public void DeleteElementAttachment(string elementGuid, int index)
        {
            // UploadString takes a body, so an empty one is passed; the index becomes the last
            // path segment.
            Client().UploadString(Element(elementGuid) + "/attachments/" + index, "DELETE", "");
        }

        public void UploadAttachment(string elementGuid, string filePath)
        {
            WebClient client = Client();
            // Replaces the JSON content type that Client sets, because the body is the file's raw
            // bytes, read whole into memory.
            client.Headers[HttpRequestHeader.ContentType] = "application/octet-stream";
            client.UploadData(Element(elementGuid) + "/attachments?name=" + Uri.EscapeDataString(Path.GetFileName(filePath)), "POST", File.ReadAllBytes(filePath));
        }

        /// <summary>
        /// Escaping the GUID and refId keeps characters such as '/' or '?' from changing the path.
        /// </summary>
        private string Element(string elementGuid) => _url + "elements/" + Uri.EscapeDataString(elementGuid);

        private string Parameter(string elementGuid, string refId) => Element(elementGuid) + "/parameters/" + Uri.EscapeDataString(refId);

        private static WebClient Client()
        {
            WebClient client = new WebClient { Encoding = Encoding.UTF8 };
            client.Headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-8";
            return client;
        }
    }
}
