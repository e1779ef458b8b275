/*
 * Groups sync elements under a category name; neither field has a JSON name mapping.
 */
namespace Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports
{
  public class SyncCategoryDto
  {
    public string CategoryName;

    public SyncElementDto[] Elements;
  }
}
