// Stand-in for the CAD host's API type FailureDefinitionId.
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>Identifies a kind of failure; equal when their GUIDs are.</summary>
    public class FailureDefinitionId
    {
        public FailureDefinitionId(Guid guid) { Guid = guid; }

        public Guid Guid { get; }

        public override bool Equals(object obj) => obj is FailureDefinitionId other && other.Guid == Guid;
        public override int GetHashCode() => Guid.GetHashCode();
        public static bool operator ==(FailureDefinitionId a, FailureDefinitionId b) => Equals(a, b);
        public static bool operator !=(FailureDefinitionId a, FailureDefinitionId b) => !Equals(a, b);
    }
}
