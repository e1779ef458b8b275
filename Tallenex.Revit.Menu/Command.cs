using System.Drawing;

namespace Tallenex.Revit.Menu
{
    /// <summary>
    /// A button that runs the command class of an assembly; the image may be null.
    /// </summary>
    public class Command : MenuEntry
    {
        public string Name;
        public string Text;
        public string AssemblyPath;
        public string ClassName;
        public Image Image;

        public Command(string name, string text, string assemblyPath, string className, Image image)
        {
            Name = name;
            Text = text;
            AssemblyPath = assemblyPath;
            ClassName = className;
            Image = image;
        }
    }
}
