namespace Tallenex.Revit.LE.Extentions.Common.StorageClasses
{
    #region references

    using Autodesk.Revit.DB;
    using System.Collections.Generic;

    #endregion references

    /// <summary>
    /// Provides storage for a point with one or more elements.
    /// </summary>
    public class PointAndElements
    {
        #region public members

        /// <summary>
        /// A location.
        /// </summary>
        public XYZ Point;

        /// <summary>
        /// One or more elements.
        /// </summary>
        public List<Element> Elements;

        /// <summary>
        /// You can replace this with whatever you like.
        /// </summary>
        public object AdditionalData;

        #endregion public members        

        #region constructors

        /// <summary>
        /// Default constructor accepts an optional XYZ and whether to create the element list.
        /// </summary>
        public PointAndElements(XYZ point = null, bool initElements = false)
        {
            // Elements stays null unless initElements is true, so callers using the default
            // constructor must create the list before adding to it.
            if (initElements)
            {
                this.Elements = new List<Element>();
            }

            // A null point leaves Point unset rather than assigning a default location.
            if (null != point)
            {
                this.Point = point;
            }
        }

        #endregion constructors

        /// <summary>
        /// Constructor for transferring one element.
        /// </summary>        
        /// <param name="point"></param>
        /// <param name="element"></param>
        public PointAndElements(XYZ point, Element element)
        {
            this.Point = point;

            // Elements is always null at this point in a new instance, so this branch always runs
            // and the list always holds exactly the one element passed, which may itself be null.
            if (null == this.Elements)
            {
                this.Elements = new List<Element>();
            }

            this.Elements.Add(element);
        }
    }
}
