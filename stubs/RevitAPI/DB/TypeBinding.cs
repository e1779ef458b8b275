// Stand-in for the CAD host's API type TypeBinding.
namespace Autodesk.Revit.DB
{
    /// <summary>The parameter goes on the types of the categories.</summary>
    public class TypeBinding : ElementBinding
    {
        public TypeBinding(CategorySet categories) : base(categories) { }
    }
}
