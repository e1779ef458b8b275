// Stand-in for the CAD host's API type IdlingEventArgs.
using System;

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : EventArgs
    {
    }
}
