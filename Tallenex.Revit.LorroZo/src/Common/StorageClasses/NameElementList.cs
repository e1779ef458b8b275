using System;
using System.Collections.Generic;

#region Namespaces
using Autodesk.Revit.DB;
#endregion // Namespaces

namespace Tallenex.Revit.LorroZo.Common.StorageClasses
{
    /// <summary>
    /// This is a class for storing NameElementLists.
    /// </summary>
    public class NameElementList
    {
        #region Properties
        /// <summary>
        /// The name of the list.
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// The all Elements of a list.
        /// </summary>
        public List<Element> Elements { get; set; }
        #endregion // Properties

        #region Constructors
        /// <summary>
        /// The default NameElementList Constructor.
        /// </summary>
        public NameElementList ()
        {
        }

        /// <summary>
        /// The NameElementList Constructor.
        /// </summary>
        /// <param name="name">The name of this NameElementList.</param>
        /// <param name="elements">The Elements of this NameElementList.</param>
        public NameElementList (String name, List<Element> elements)
        {
            // The list is stored as given, not copied, so later changes by the caller show up
            // here.
            Name = name;
            // Elements may be null after the default constructor, so check it before enumerating.
            Elements = elements;
        }
        #endregion // Constructors
    }
}
