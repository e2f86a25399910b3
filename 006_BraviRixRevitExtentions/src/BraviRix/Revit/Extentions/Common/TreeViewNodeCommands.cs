using System.Collections.Generic;

namespace BraviRix.Revit.Extentions.Common
{
    public enum TreeViewNodeCommandType
    {
        /// <summary>
        /// The node's table, shown in the grid when the node is selected.
        /// </summary>
        WriteDataTable,
        /// <summary>
        /// The object the node stands for.
        /// </summary>
        TreeListViewForm,
        /// <summary>
        /// Asks for the node's table.
        /// </summary>
        GetValue_DataTable
    }

    /// <summary>
    /// The values a tree node carries in its Tag, by command.
    /// </summary>
    public class TreeViewNodeCommands
    {
        private readonly Dictionary<TreeViewNodeCommandType, object> _values = new Dictionary<TreeViewNodeCommandType, object>();

        public TreeViewNodeCommands(TreeViewNodeCommandType type, ref object value)
        {
            AddCommand(type, ref value);
        }

        public void AddCommand(TreeViewNodeCommandType type, ref object value)
        {
            _values[type] = value;
        }

        public object GetCommandValue(TreeViewNodeCommandType type)
        {
            if (type == TreeViewNodeCommandType.GetValue_DataTable)
                type = TreeViewNodeCommandType.WriteDataTable;
            object value;
            return _values.TryGetValue(type, out value) ? value : null;
        }
    }

    /// <summary>
    /// How a browser form was left: Continue to pick an element and come back, Exit to rebuild it.
    /// </summary>
    public enum FormExitCodes
    {
        Null,
        Continue,
        Exit
    }
}
