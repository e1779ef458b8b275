// Stand-in for the CAD host's API type InternalDefinition.
namespace Autodesk.Revit.DB
{
    /// <summary>The definition of a parameter of the document; INVALID for any not built in.</summary>
    public class InternalDefinition : Definition
    {
        /// <summary>Parameters here are all shown to the user.</summary>
        public bool Visible => true;

        internal InternalDefinition(string name, BuiltInParameter builtInParameter, ForgeTypeId dataType) : base(name)
        {
            BuiltInParameter = builtInParameter;
            this.dataType = dataType;
            if (builtInParameter != BuiltInParameter.INVALID)
                LabelUtils.labels[builtInParameter] = name;
        }

        public BuiltInParameter BuiltInParameter { get; }
    }
}
