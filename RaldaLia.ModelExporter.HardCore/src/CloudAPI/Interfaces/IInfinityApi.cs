using System.Collections.Generic;
using RaldaLia.ModelExporter.HardCore.CloudAPI.Data;

namespace RaldaLia.ModelExporter.HardCore.CloudAPI.Interfaces
{
    /// <summary>
    /// The cloud's parameters and attachments of elements, given by GUID.
    /// </summary>
    public interface IInfinityApi
    {
        /// <summary>
        /// The value stored under refId for the element; Value is null when none is.
        /// </summary>
        ParameterSyncDto GetParameter(string elementGuid, string refId);

        void SetParameter(string elementGuid, string refId, string value);

        IEnumerable<AttachmentDto> GetElementAttachments(string elementGuid);

        /// <summary>
        /// index is the attachment's place in the list GetElementAttachments returns.
        /// </summary>
        void DeleteElementAttachment(string elementGuid, int index);

        void UploadAttachment(string elementGuid, string filePath);
    }
}
