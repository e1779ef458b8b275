// Stand-in for the CAD host's API type DocumentClosedEventArgs.
using System;

namespace Autodesk.Revit.DB.Events
{
    public class DocumentClosedEventArgs : EventArgs
    {
    }
}
