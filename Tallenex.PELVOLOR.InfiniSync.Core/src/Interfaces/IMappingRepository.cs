namespace Tallenex.PELVOLOR.InfiniSync.Core.Interfaces
{
    /// <summary>
    /// Reads and saves one map.
    /// </summary>
    public interface IMappingRepository<T>
    {
        T Read();

        void Save(T map);
    }
}
