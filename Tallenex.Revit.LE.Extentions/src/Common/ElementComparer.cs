/*
 * Compares Revit elements of one type by UniqueId, so different Element objects for the same model
 * element count as equal in sets and dictionaries. A single shared instance per element type is
 * created the first time it is requested.
 */
using System;
using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions.Common
{
    public class ElementComparer<elementType> : IEqualityComparer<elementType> 
        where elementType : Autodesk.Revit.DB.Element
    {
        private static ElementComparer<elementType> _instance;

        public static ElementComparer<elementType> Instance
        {
            get
            {
                return _instance == null ?
                    _instance = new ElementComparer<elementType>()
                    : _instance;
            }
        }


        /// <summary>
        /// Two nulls are equal; a null and a non-null are not.
        /// </summary>
        public bool Equals(elementType x, elementType y)
        {
            if (x != null && y != null)
            {
                return x.UniqueId.Equals(y.UniqueId);
            }
            else return x == null && y == null;

        }

        /// <summary>
        /// Null has no hash, so a null key passed to a collection using this comparer throws here.
        /// </summary>
        public int GetHashCode(elementType obj)
        {
            if (obj != null)
            {
                return obj.UniqueId.GetHashCode();
            }
            throw new Exception("GetHashCode obj is Null!");
        }
    }
}
