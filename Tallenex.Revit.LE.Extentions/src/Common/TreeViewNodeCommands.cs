using System.Collections.Generic;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;
using System;

namespace Tallenex.Revit.LE.Extentions.Common
{
    /// <summary>
    /// Класс, который описывает набор команд любого объекта, который реализован на намеспеисе Element из Revit или на основе классов Revit
    /// Набор состоит из одной или несколких команд, которые описывают возможные действия с родительским объектом.
    /// Используется для создания кнопок и их свойств.
    /// </summary>
    public class TreeViewNodeCommands  
    {
        /// <summary>
        /// Commands run in insertion order. Nothing stops two commands of the same type, and
        /// lookups return the first match.
        /// </summary>
        public List<TreeViewNodeCommand> Commands;

        public TreeViewNodeCommands(TreeViewNodeCommandType oType, ref Object oValue)
        {
            Commands = new List<TreeViewNodeCommand>(); 
            Commands.Add(new TreeViewNodeCommand(oType, ref oValue));
        }
        public TreeViewNodeCommands()
        {
            Commands = new List<TreeViewNodeCommand>(); 
        }

        public void AddCommand(TreeViewNodeCommandType oType, ref Object oValue)
        {
            Commands.Add(new TreeViewNodeCommand(oType, ref oValue));
        }
        public void RemoveCommand(TreeViewNodeCommand item)
        {
            Commands.Remove(item); 
        }
        /// <summary>
        /// Returns the first command whose Type matches, or null when none does.
        /// </summary>
        public TreeViewNodeCommand GetCommand(TreeViewNodeCommandType oCommandType)
        {
            foreach (TreeViewNodeCommand item in Commands)
            {
                if (item.Type == oCommandType)
                    return item; 
            }

            return null; 

        }
        /// <summary>
        /// A null result means either no command of this type or a command whose Value is null. The
        /// two cases look the same to the caller.
        /// </summary>
        public object GetCommandValue(TreeViewNodeCommandType oCommandType)
        {
            object retVal = null; 

            TreeViewNodeCommand item = GetCommand(oCommandType); 
            if (item != null)
            {
                retVal = item.Value; 
            }

            return retVal; 

        }




    }
}
