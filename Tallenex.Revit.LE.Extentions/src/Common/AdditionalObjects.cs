using System;
using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common
{
    /// <summary>
    /// Класс реализует хранение доп. объектов в виде Dictionary . 
    /// Объекты можно добавлять или перезаписывать напрямую через функционал Dictionary
    /// </summary>
    public class AdditionalObjects
    {
        /// <summary>
        /// Public and left null until the first AddOrRefreshItem call; callers can also set or edit
        /// it directly.
        /// </summary>
        public System.Collections.Generic.Dictionary<System.String, Object> Objects;
        public AdditionalObjects() {
        }

        /// <summary>
        /// Добавление или перезапись элемента в словарь
        /// </summary>
        /// <param name="key">Ключ</param>
        /// <param name="value">Запись</param>
        public void AddOrRefreshItem(string key, object value)
        {
            try
            {
                // Created lazily, so the dictionary exists only after the first add.
                if (Objects == null) {Objects = new Dictionary<string, object>();}
                // An existing key is overwritten rather than rejected; a null key throws and is
                // only logged.
                if (Objects.ContainsKey(key)) {Objects[key] = value;}else{Objects.Add(key, value);}
            }
            catch (Exception ex) {DebugUtilities.WriteLine(" AddItem(string key, object value)  ", ex); }
        }

        /// <summary>
        /// Получение значения из словаря 
        /// </summary>
        /// <param name="key">Ключ</param>
        /// <returns>object, null - если ничего не найдено или возникло исключение</returns>
        public object GetValue(string key)
        {
            try {
                // Before any add, Objects is null, so this throws, is logged, and null is
                // returned, just as for a missing key.
                if (Objects.ContainsKey(key)) { return Objects[key]; }
            }
            catch (Exception ex) { DebugUtilities.WriteLine(" GetPropertyValue(string key)  ", ex, this); }
            return null;
        }
    }
}
