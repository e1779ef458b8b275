/*
 * Builds an element player from an item marker through GetIdlingIsolationPlayer.
 */
using RaldaLia.ModelExporter.HardCore.UserInterface.Tools;

namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    public interface IPlayerFactory
    {
        IElementPlayer GetIdlingIsolationPlayer(IItemMarker marker);
    }
}
