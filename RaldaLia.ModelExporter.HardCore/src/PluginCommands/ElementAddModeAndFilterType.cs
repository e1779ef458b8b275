/*
 * Choices for adding or removing elements, and for including or excluding with a filter.
 */
namespace RaldaLia.ModelExporter.HardCore.PluginCommands
{
    public enum ElementAddMode { Selection, Picking, Remove }

    public enum FilterType { Including, Excluding }
}
