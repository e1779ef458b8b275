/*
 * Declares two two-valued success/failure enums, ValidationResult and ReadResult, in the XML
 * utilities namespace.
 */
using System.Security;
using System.Xml.Schema;
using System.Xml.Serialization;
using Tallenex.FENNOTOR.Pelvodor.Utilities.SerializationUtils;

namespace Tallenex.FENNOTOR.Pelvodor.Utilities.XMLUtils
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
