namespace Tallenex.Products.Licence
{
    /// <summary>
    /// Specifies the type of the licence.
    /// </summary>
    public enum LicenceType
    {
        /// <summary>
        /// Listed first, so a default licence type value is Invalid.
        /// </summary>
        Invalid,
        Full,
        Trial,
        Grace
    }
}
