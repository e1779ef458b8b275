namespace Tallenex.PELVOLOR.InfiniSync.Core.Models
{
    /// <summary>
    /// An element listed in a system; selecting it selects the element with the Id in the model.
    /// </summary>
    public class SystemElementModel
    {
        public string Id { get; set; }
    }
}
