// Stand-in for the CAD host's API type AddInId.
using System;

namespace Autodesk.Revit.DB
{
    public class AddInId
    {
        public AddInId(Guid val) { Guid = val; }

        public Guid Guid { get; }
    }
}
