namespace Tallenex.Products.Licence
{
    /// <summary>
    /// Enumerates current activation status.
    /// </summary>
    public enum ActivationType
    {
        /// <summary>
        /// Listed first, so a default or unset status value reads as Expired.
        /// </summary>
        Expired,
        Active,
        NotActivated,
    }
}
