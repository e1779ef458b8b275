/*
 * Holds a definition's Name, Key and Code for choosing attachment parameters.
 */
namespace Tallenex.PELVOLOR.InfiniSync.Core
{
    public class DefinitionModel
    {
        public string Name { get; set; }
        public string Key { get; set; }
        public string Code { get; set; }
    }
}
