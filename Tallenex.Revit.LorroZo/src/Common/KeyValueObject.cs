/*
 * Holds a string key paired with a value of any type, set either through the public fields or
 * through the two-argument constructor.
 */
namespace Tallenex.Revit.LorroZo.Common
{
    public class KeyValueObject
    {
        public string Key;
        public object Value;
        public KeyValueObject()

        {

        }
        public KeyValueObject(string Key, object Value)
        {
            this.Key = Key;
            this.Value = Value;
        }

    }
}
