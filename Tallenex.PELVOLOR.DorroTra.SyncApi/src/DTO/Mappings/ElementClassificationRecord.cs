namespace Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Mappings
{
  /// <summary>
  /// One element's classification in a query; no caller in the repo sets a member yet.
  /// </summary>
  public class ElementClassificationRecord
  {
  }
}
