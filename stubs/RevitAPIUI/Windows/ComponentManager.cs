// Stand-in for the CAD host's ribbon library type ComponentManager (another host assembly there).
namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        /// <summary>The host's main window: there is none here.</summary>
        public static System.IntPtr ApplicationWindow => System.IntPtr.Zero;
    }
}
