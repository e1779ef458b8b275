// Stand-in for the CAD host's API type PushButtonData.
namespace Autodesk.Revit.UI
{
    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        /// <summary>
        /// Read-only here, unlike Revit, where settable.
        /// </summary>
        public string AssemblyName { get; }
        public string ClassName { get; }
    }
}
