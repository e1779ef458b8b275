// Stand-in for the CAD host's API type InstanceBinding.
namespace Autodesk.Revit.DB
{
    /// <summary>The parameter goes on the instances of the categories.</summary>
    public class InstanceBinding : ElementBinding
    {
        public InstanceBinding(CategorySet categories) : base(categories) { }
    }
}
