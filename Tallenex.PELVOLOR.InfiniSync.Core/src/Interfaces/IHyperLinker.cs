using System;
using Tallenex.PELVOLOR.DorroTra.SyncApi;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Interfaces
{
    /// <summary>
    /// Adds to, or removes from, the selected elements the link that buildLink makes from an
    /// element's id.
    /// </summary>
    public interface IHyperLinker
    {
        void AddLinkToSelected(string appName, ICqrsInterface api, string projectId, Func<string, string> buildLink);

        void RemoveToSelected(string appName, ICqrsInterface api, string projectId, Func<string, string> buildLink);
    }
}
