/*
 * Compares Revit elements by UniqueId, so sets and Distinct treat two objects for the same element
 * as equal. One shared comparer per element type is reached through Instance.
 */
using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.ElementUtils {

    using System;
    using System.Collections.Generic;

    public class ElementComparer<elementType> : IEqualityComparer<elementType> where elementType : Element {
        /// <summary>
        /// Being static, each closed generic type keeps its own instance, created on first access.
        /// </summary>
        private static ElementComparer<elementType> _instance;

        public static ElementComparer<elementType> Instance {
            get {
                if (_instance == null) {
                    _instance = new ElementComparer<elementType>();
                }
                return _instance;
            }
        }

        public bool Equals(elementType x, elementType y) {
            if (x != null && y != null) {
                return x.UniqueId.Equals(y.UniqueId);
            }
            // Two nulls are equal; a null and a non-null are not.
            return x == null && y == null;
        }

        public int GetHashCode(elementType obj) {
            if (obj != null) {
                return obj.UniqueId.GetHashCode();
            }
            // Null has no hash here, so hashing a null key throws.
            throw new Exception("GetHashCode obj is Null!");
        }
    }
}
