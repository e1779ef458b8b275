/*
 * Converts objects to strings and back into a caller-chosen type.
 */
namespace Tallenex.PELVOLOR.DorroTra.SyncApi
{
  public interface ISerializer
  {
    string Serialize(object data);

    T Deserialize<T>(string data);
  }
}
