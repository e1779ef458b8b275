/*
 * Carries one progress report: a category, an element GUID and counts from which Progress gives a
 * truncated percentage. For example, 3 of 12 gives 25.
 */
using System;
using RaldaLia.ModelExporter.HardCore.Interfaces;

namespace RaldaLia.ModelExporter.HardCore.UserInterface
{
    public class ProgressEventArgs : EventArgs
    {
        public String Category { get; set; }
        public String ElementGuid { get; set; }
        public int TotalElementCount { get; set; }
        public int CurrentElementCount { get; set; }

        public int Progress
        {
            get
            {
                return (int)(((double)CurrentElementCount / TotalElementCount) * 100d);
            }
        }
    }
}
