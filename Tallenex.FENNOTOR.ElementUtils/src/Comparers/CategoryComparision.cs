namespace Tallenex.FENNOTOR.ElementUtils.Comparers
{
    /// <summary>
    /// Categories are equal when their ids are.
    /// </summary>
    public class CategoryComparision : IEqualityComparer<Category>
    {
        public bool Equals(Category x, Category y)
        {
            return x?.Id == y?.Id;
        }

        public int GetHashCode(Category obj)
        {
            return obj?.Id.GetHashCode() ?? 0;
        }
    }
}
