// Stand-in for the CAD host's API type JournalingAttribute.
using System;

namespace Autodesk.Revit.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class JournalingAttribute : Attribute
    {
        public JournalingAttribute(JournalingMode mode) { Mode = mode; }

        public JournalingMode Mode { get; }
    }
}
