/*
 * Passes the element DataGrid to ElementGridCmd and adds nothing else.
 */
using System.Windows.Controls;

namespace RaldaLia.ModelExporter.HardCore.PluginCommands
{
    public class PlayerCommand : ElementGridCmd
    {
        public PlayerCommand(DataGrid elementGrid) : base(elementGrid)
        {
        }
    }
}
