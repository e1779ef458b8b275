#region

using System.Collections.Generic;
using System.Xml.Serialization;
using Tallenex.Revit.LE.Extentions.Utilities;

#endregion

namespace Tallenex.Revit.LE.Extentions.Common.Serializations
{
    /// <summary>
    /// Class for create List of Key - Value pairs
    /// </summary>
    public class KeyValue
    {
        #region Public Fields

        public string Key;
        public string Value;
        private string tag;

        #endregion

        #region Public Properties

        /// <summary>
        /// These properties wrap the fields for binding. XmlIgnore stops each value from being
        /// written twice, and Tag is never serialized.
        /// </summary>
        [XmlIgnore]
        public string Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        [XmlIgnore]
        public string KeyPROP
        {
            get { return Key; }
            set { Key = value; }
        }

        [XmlIgnore]
        public string ValueKPROP
        {
            get { return Value; }
            set { Value = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Add Item into List of KeyValue 
        /// </summary>
        /// <param name="list"></param>
        /// <param name="Key"></param>
        /// <param name="Value"></param>
        public static void AddItem(ref List<KeyValue> list, string Key, string Value)
        {
            if (list == null)
            {
                list = new List<KeyValue>();
            }
            KeyValue kv = GetItem(list, Key);
            if (kv == null)
            {
                list.Add(new KeyValue(Key, Value));
            }
            else
            {
                kv.Value = Value;
            }
        }

        /// <summary>
        /// Add item into List if there is not pair of Key and Value
        /// </summary>
        /// <param name="list"></param>
        /// <param name="Key"></param>
        /// <param name="Value"></param>
        public static void AddItemIfBothUnique(ref List<KeyValue> list, string Key, string Value)
        {
            if (list == null)
            {
                list = new List<KeyValue>();
            }
            KeyValue kv = GetItem(list, Key, Value);
            if (kv == null)
            {
                list.Add(new KeyValue(Key, Value));
            }
        }

        /// <summary>
        /// Get KeyValue  by Key
        /// </summary>
        /// <param name="list"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        public static KeyValue GetItem(List<KeyValue> list, string Key)
        {
            try
            {
                foreach (KeyValue kv in list)
                {
                    if (kv.Key == Key)
                    {
                        return kv;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Get KeyValue by Key and Value
        /// </summary>
        /// <param name="list"></param>
        /// <param name="Key"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public static KeyValue GetItem(List<KeyValue> list, string Key, string Value)
        {
            try
            {
                foreach (KeyValue kv in list)
                {
                    if (kv.Key == Key && kv.Value == Value)
                    {
                        return kv;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Return Value as string from Item in KeyValue given Key
        /// </summary>
        /// <param name="list"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        public static string GetItemValue(List<KeyValue> list, string Key)
        {
            try
            {
                foreach (KeyValue kv in list)
                {
                    if (kv.Key == Key)
                    {
                        return kv.Value;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Return Value as boolean from Item in KeyValue given Key
        /// </summary>
        /// <param name="list"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        public static bool GetItemValueAsBoolean(List<KeyValue> list, string Key)
        {
            try
            {
                return bool.Parse(GetItemValue(list, Key));
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Check if the values of x are equal to the values with the same keys in y
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static bool AreValuesEquals(List<KeyValue> x, List<KeyValue> y)
        {
            try
            {
                foreach (KeyValue xKV in x)
                {
                    if (xKV.Value != GetItemValue(y, xKV.Key))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Create copy from previous List 
        /// </summary>
        /// <param name="oldValue"></param>
        /// <returns></returns>
        public static List<KeyValue> Clone(List<KeyValue> oldValue)
        {
            var newValue = new List<KeyValue>();
            try
            {
                foreach (KeyValue kv in oldValue)
                {
                    newValue.Add(new KeyValue(kv.Key, kv.Value));
                }
            }
            catch (System.Exception exp)
            {
                DebugUtilities.WriteLine(" List<KeyValue> Clone(List<KeyValue> oldValue) ", exp);
            }
            return newValue;
        }

        #endregion

        #region Constructors and Destructors

        public KeyValue()
        {
        }

        public KeyValue(string Key, string Value)
        {
            this.Key = Key;
            this.Value = Value;
        }

        #endregion
    }
}
