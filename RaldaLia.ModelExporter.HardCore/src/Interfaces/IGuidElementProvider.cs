/*
 * Resolves an array of element GUID strings into their element models.
 */
namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    public interface IGuidElementProvider
    {
        IElementModel[] GetElementsFromGuids(string[] guids);
    }
}
