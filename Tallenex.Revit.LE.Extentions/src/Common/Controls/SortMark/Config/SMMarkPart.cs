using System;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config
{
    /// <summary>
    /// One part of the mark: a parameter's value between a prefix and a suffix. A number is
    /// written as letters (1 = A) or counted from StartNr and padded with zeros to Spaces digits.
    /// </summary>
    [Serializable]
    public class SMMarkPart
    {
        public SMParameter Parameter;
        public string Prefix = "";
        public string Suffix = "";
        public bool Letters;
        public int Spaces;
        public int StartNr = 1;

        public SMMarkPart()
        {
        }

        public SMMarkPart(SMParameter parameter)
        {
            Parameter = parameter;
        }
    }
}
