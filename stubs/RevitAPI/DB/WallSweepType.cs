// Stand-in for the CAD host's API type WallSweepType.
namespace Autodesk.Revit.DB
{
    public enum WallSweepType { Sweep = 0, Reveal = 1, SideFins = 2, RevealFins = 3 }
}
