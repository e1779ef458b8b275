using System.Collections.Generic;
using System.Threading.Tasks;

namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    /// <summary>
    /// Reads and sets the host's selection of elements, given by GUID.
    /// </summary>
    public interface IElementSelector
    {
        bool SelectionSuspended { get; set; }
        void ClearSelection();
        string[] GetSelected();
        Task<string[]> GetSelectedAsync();
        void SelectOne(string guid);
        void SelectOneMore(string guid);
        void SelectMany(IEnumerable<string> guids);
        void UnselectElement(string guid);
        Task<string[]> PickElements();
    }
}
