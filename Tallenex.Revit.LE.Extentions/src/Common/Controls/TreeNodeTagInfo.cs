/*
 * Carries the data attached to a tree view node: the category, family and type ids of a Revit
 * element, plus a preview bitmap and a no-image flag. Both constructors set the ids and the image.
 * Every value can be replaced later through its property.
 */
using System.Windows.Forms;

using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using System.Drawing;
using System.Drawing.Imaging;

using System.Resources;




namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    public class TreeNodeTagInfo
    {

        #region props

        private ElementId _categoryId;
        /// <summary>
        /// Neither constructor sets this flag, so it starts as false until a caller sets it.
        /// </summary>
        public bool NoImage
        {
            set;
            get;
        }

        private System.Drawing.Bitmap _previewImage;

        /// <summary>
        /// The family id is not set here, so FamilyId stays null, the default for the ElementId
        /// reference type.
        /// </summary>
        public TreeNodeTagInfo(ElementId catId, ElementId typeId, System.Drawing.Bitmap image)
        {
            this._categoryId = catId;
            this._typeId = typeId;
            this._previewImage = image;
        }

        public TreeNodeTagInfo(ElementId catId, ElementId famId, ElementId typeId, System.Drawing.Bitmap image)
        {
            this._categoryId = catId;
            this._typeId = typeId;
            this._familyId = famId;
            this._previewImage = image;
        }



        #region lookuptable data

        private ElementId _typeId;
        public ElementId TypeId
        {
            set
            {
                _typeId = value;
            }
            get
            {
                return _typeId;
            }
        }

        private ElementId _familyId;
        public ElementId FamilyId
        {
            set
            {
                _familyId = value;
            }
            get
            {
                return _familyId;
            }
        }

        #endregion

        #region image
        /// <summary>
        /// This returns the bitmap it was given. It does not copy it, and it never creates one.
        /// </summary>
        public System.Drawing.Bitmap PreviewImage
        {
            set
            {
                _previewImage = value;
            }
            get
            {
                return _previewImage;
            }
        }
        #endregion

        #endregion

        public ElementId CategoryId
        {
            set
            {
                _categoryId = value;
            }
            get
            {
                return _categoryId;
            }
        }

    }
}
