/*
 * Declares the sync client contract: ImportDto imports and QueryDto queries return a string, an
 * ImportDto or a caller-chosen T, in both blocking and Task forms, plus a file upload.
 */
namespace Tallenex.PELVOLOR.DorroTra.SyncApi
{
  using DTO.Imports;

  using System.Threading.Tasks;

  public interface ICqrsInterface
  {
    string Import(ImportDto data);

    T Import<T>(ImportDto data);

    ImportDto Query(QueryDto query);

    Task<string> ImportAsync(ImportDto data);

    Task<T> ImportAsync<T>(ImportDto data);

    Task<ImportDto> QueryAsync(QueryDto query);

    T Query<T>(QueryDto query);

    Task<T> QueryAsync<T>(QueryDto query);

    FileUploadDto UploadFile(string file);
  }
}
