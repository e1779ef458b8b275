using Tallenex.PELVOLOR.Pelvodor.Models.Enums;

namespace Tallenex.PELVOLOR.Pelvodor.UI.ViewModels
{
    /// <summary>A property the user can choose as a target: its shown name and its parameter GUID.</summary>
    public class PropertyViewModel
    {
        public string Name { get; set; }
        public string Guid { get; set; }
        public PropertySourceType PropertySource { get; set; }
    }
}
