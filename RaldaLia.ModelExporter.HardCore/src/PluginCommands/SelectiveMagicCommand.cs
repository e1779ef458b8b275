/*
 * Visibility commands for chosen elements: hide, show, isolate, or hide temporarily.
 */
using RaldaLia.ModelExporter.HardCore.Interfaces;

namespace RaldaLia.ModelExporter.HardCore.PluginCommands
{
    public enum SelectiveMagicCommand { HideElements, ShowElements, IsolateSelection, HideElementsTemporary }
}
