/*
 * Drops mark parts whose parameter is not in the given parameter set, and points each remaining
 * part at the set's own parameter object, looked up by ID.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config;


namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config {
    [Serializable()]
    public class SMMark : List<SMMarkPart> {
        public void FixAndRemoveNonAvailable(SMParameters availableParams) {
            SMMark removeMe = new SMMark();
            for (int i = 0; i <= this.Count - 1; i++) {
                SMMarkPart markPart = this[i];
                if (!availableParams.Contains(markPart.Parameter)) {
                    removeMe.Add(markPart);
                }
                else {
                    this[i].Parameter = availableParams.GetItem(markPart.Parameter.ID());
                }
            }

            // Removal waits until the index loop ends, because removing items inside that loop
            // would shift later items down and skip one.
            foreach (SMMarkPart markPart in removeMe) {
                this.Remove(markPart);
            }
        }
    }

}
