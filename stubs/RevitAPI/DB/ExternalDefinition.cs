// Stand-in for the CAD host's API type ExternalDefinition.
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>A parameter definition of a shared-parameter file.</summary>
    public class ExternalDefinition : Definition
    {
        internal ExternalDefinition(string name, Guid guid, ParameterType parameterType, bool visible, DefinitionGroup ownerGroup) : base(name)
        {
            GUID = guid;
            Visible = visible;
            OwnerGroup = ownerGroup;
            this.parameterType = parameterType;
        }

        public Guid GUID { get; }
        public bool Visible { get; }
        public DefinitionGroup OwnerGroup { get; }
    }
}
