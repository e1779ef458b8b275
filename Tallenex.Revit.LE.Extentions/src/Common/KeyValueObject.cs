/*
 * Pairs a string key with an untyped object value, set through the public fields or the
 * constructor.
 */
namespace Tallenex.Revit.LE.Extentions.Common
{
    public class KeyValueObject
    {
        public string Key;
        public object Value;

        public KeyValueObject()
        { }

        public KeyValueObject(string Key, object Value)
        {
            this.Key = Key;
            this.Value = Value;
        }
    }
}
