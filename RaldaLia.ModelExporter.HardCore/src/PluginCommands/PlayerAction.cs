/*
 * Playback commands for starting, stopping and stepping forward or back.
 */
using RaldaLia.ModelExporter.HardCore.Interfaces;
using System.Windows.Forms;

namespace RaldaLia.ModelExporter.HardCore.PluginCommands
{
    public enum PlayerAction
    {
        Play,
        Stop,
        StepForward,
        StepBack
    }
}
