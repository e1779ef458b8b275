using System.Threading.Tasks;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Interfaces
{
    /// <summary>
    /// The host's selection of model elements, by their unique ids.
    /// </summary>
    public interface ISimpleSelector
    {
        Task<string[]> GetSelectedAsync();

        string[] GetSelected();

        Task Select(string[] guids);
    }
}
