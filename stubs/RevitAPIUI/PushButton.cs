// Stand-in for the CAD host's API type PushButton.
namespace Autodesk.Revit.UI
{
    /// <summary>A button that runs a command class of an assembly.</summary>
    public class PushButton : RibbonItem
    {
        internal PushButton(PushButtonData data) : base(data)
        {
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
        }

        public string AssemblyName { get; }
        public string ClassName { get; }
    }
}
