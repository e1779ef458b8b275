/*
 * Reads the current selection as GUID strings, blocking or awaitable, and selects given GUIDs.
 */
using System.Threading.Tasks;

namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    public interface ISimpleSelector
    {
        Task<string[]> GetSelectedAsync();

        string[] GetSelected();

        Task Select(string[] guids);
    }
}
