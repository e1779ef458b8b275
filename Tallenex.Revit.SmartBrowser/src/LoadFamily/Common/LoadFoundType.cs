/*
 * Loads one named type from a family file into a Revit document. The three-argument constructor,
 * or the write-only setters followed by a call to LoadSymbol, supply the document, path and type
 * name. The constructor runs the load at once.
 */
using Autodesk.Revit.DB;
using System;

namespace LoadFamily.Common
{
    public class LoadFoundType
    {
        private string _path = string.Empty;
        private string _typeName = string.Empty;
        private Document _document;
        public string oPath
        {
            set { this._path = value;}
        }
        public string TypeName
        {
            set { this._typeName = value; }
        }
        public Document oDocument
        {
            set { this._document = value; }
        }
        public LoadFoundType(Document document, string path, string typeName)
        {
            this.oDocument = document;
            this.oPath = path;
            this.TypeName = typeName;
          
            this.LoadSymbol();
        }

        public LoadFoundType()
        {

        }
        public void LoadSymbol()
        {
            // Does nothing when the path or the type name is null or empty. Throws when Revit
            // reports the load as failed.
            if (!String.IsNullOrEmpty(this._path) && !String.IsNullOrEmpty(this._typeName))
            {
                if (!this._document.LoadFamilySymbol(this._path, this._typeName))
                {
                    throw new Exception("Couldn't load " + this._path);
                }
            }

        }
    }
}
