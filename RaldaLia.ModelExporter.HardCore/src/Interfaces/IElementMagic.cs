using System.Collections.Generic;
using System.Threading.Tasks;

namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    /// <summary>
    /// Shows, hides and isolates elements, given by GUID, in the host's view.
    /// </summary>
    public interface IElementMagic
    {
        void UnhideElement(string guid);
        Task ShowElements(string[] guidList);
        Task HideElement(string guid);
        Task HideElements(string[] guidList);
        Task IsolateElements(string[] guids);
        Task HideElementsTemporarel(string[] guids);

        /// <summary>
        /// True for each element that is hidden.
        /// </summary>
        Task<Dictionary<string, bool>> GetElementVisibility(string[] guids);
        Task ResetTempView();
    }
}
