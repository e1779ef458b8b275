/*
 * Holds a binding from a virtual grid to a named group: its binding type and the target group
 * name. The parameterless constructor leaves the type at its default and the name null.
 */
namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Binding
{
    public class GroupToGroupBinding
    {
        GroupToGroupBindingType bindingType;

        public GroupToGroupBindingType BindingType
        {
            get { return bindingType; }
            set { bindingType = value; }
        }

        string bindsToGroup;

        public string BindsToGroup
        {
            get { return bindsToGroup; }
            set { bindsToGroup = value; }
        }


        public GroupToGroupBinding()
        {
        }

        public GroupToGroupBinding(GroupToGroupBindingType bindingType, string bindsTo)
        {
            this.bindingType = bindingType;
            bindsToGroup = bindsTo;
        }
    }
}
