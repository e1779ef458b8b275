/*
 * Turns objects into strings and strings back into typed objects.
 */
namespace RaldaLia.ModelExporter.HardCore.Serializer
{
    public interface ISerializer
    {
        string Serialize(object data);

        T Deserialize<T>(string data);
    }
}
