/*
 * Two-way conversion between a From type and a To type.
 */
namespace RaldaLia.ModelExporter.HardCore.Serializer
{
    public interface IGenericConverter<From, To>
    {
        To Convert(From f);

        From ConvertBack(To t);
    }
}
