// Stand-in for the CAD host's API type ElementBinding.
namespace Autodesk.Revit.DB
{
    /// <summary>A binding of a parameter to the elements of the categories.</summary>
    public abstract class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categories) { Categories = categories; }

        public CategorySet Categories { get; set; }
    }
}
