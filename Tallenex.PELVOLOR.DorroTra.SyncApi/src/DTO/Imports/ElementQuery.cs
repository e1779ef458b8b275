namespace Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports
{
  /// <summary>
  /// Element filter of a query; no caller in the repo sets a member yet.
  /// </summary>
  public class ElementQuery
  {
  }
}
