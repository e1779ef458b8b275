/*
 * Holds one shared-parameter definition as public fields, filled either one by one after the
 * parameterless constructor or all at once through the second constructor.
 */
using Autodesk.Revit.DB;
using System;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public class SharedParameterEntry
    {

        public int GroupId;
        public Guid Guid = Guid.Empty;
        public string Name = string.Empty;
        public string FormatOptionsName = string.Empty;
        /// <summary>
        /// Defaults: DATACATEGORY and Visible start at 1 and GroupId at 0, so an entry built
        /// without arguments is visible with data category 1.
        /// </summary>
        public int DATACATEGORY = 1;
        public int Visible = 1;
        public SharedParameterEntry()
        {

        }
        public SharedParameterEntry(Guid guid, string name, string formatOptionsName, int dataCategory, int groupId, int visible)
        {
            this.Guid = guid;
            this.Name = name;
            this.FormatOptionsName = formatOptionsName;
            this.DATACATEGORY = dataCategory;
            this.GroupId = groupId;
            this.Visible = visible;
        }
    }
}
