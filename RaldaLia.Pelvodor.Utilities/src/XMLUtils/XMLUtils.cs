/*
 * Two-valued outcome enums reporting whether XML validation or reading succeeded.
 */
namespace RaldaLia.Pelvodor.Utilities.XMLUtils
{
    public enum ValidationResult
    {
        Success,
        Failed
    }
    public enum ReadResult
    {
        Success,
        Failed
    }
}
