/*
 * Holds a command kind together with an untyped value in two public fields.
 */
using System;

namespace Tallenex.Revit.LE.Extentions.Common
{
    public class
        TreeViewNodeCommand
    {
        public TreeViewNodeCommandType Type;
        public Object Value;

        /// <summary>
        /// The value arrives by ref but is only read; the field stores the same object reference.
        /// </summary>
        public TreeViewNodeCommand(TreeViewNodeCommandType oType, ref object oValue)
        {
            Type = oType;
            Value = oValue;
        }

        public TreeViewNodeCommand()
        {
        }
    }
}
