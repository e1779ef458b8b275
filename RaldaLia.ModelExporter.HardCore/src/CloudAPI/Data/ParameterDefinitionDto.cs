/*
 * Names a parameter definition; it carries nothing else.
 */
namespace RaldaLia.ModelExporter.HardCore.CloudAPI.Data
{
    public class ParameterDefinitionDto
    {
        public string Name { get; set; }
    }
}
