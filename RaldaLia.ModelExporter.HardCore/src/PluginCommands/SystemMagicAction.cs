/*
 * Whole-view actions: resetting the view or isolating everything.
 */
using RaldaLia.ModelExporter.HardCore.Interfaces;


namespace RaldaLia.ModelExporter.HardCore.PluginCommands
{
    public enum SystemMagicAction { ResetView, IsolateAll }
}
