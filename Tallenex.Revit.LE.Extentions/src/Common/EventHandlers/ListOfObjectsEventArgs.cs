using System;
using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions.Common.EventHandlers
{
    /// <summary>
    /// Carries a list of objects (for the row filter: the clicked tree node) to the handler.
    /// </summary>
    public class ListOfObjectsEventArgs : EventArgs
    {
        public List<object> Objects;

        public ListOfObjectsEventArgs(List<object> objects)
        {
            Objects = objects;
        }
    }
}
