/*
 * A parameter's name and value, the JSON body of InfinityApi's parameter calls.
 */
namespace RaldaLia.ModelExporter.HardCore.CloudAPI.Data
{
    public class ParameterSyncDto
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }
}
