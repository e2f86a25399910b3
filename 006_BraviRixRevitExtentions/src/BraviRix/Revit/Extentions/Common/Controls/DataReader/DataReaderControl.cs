using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace BraviRix.Revit.Extentions.Common.Controls.DataReader
{
    /// <summary>
    /// Shows a library table file (its rows in a grid) so that one row can be chosen; with the
    /// project information filter only the columns the project information has a parameter for
    /// are offered.
    /// </summary>
    public class DataReaderControl : UserControl
    {
        public DataGridView Grid = new DataGridView
        {
            Name = "dataGrid",
            Dock = DockStyle.Fill,
            ReadOnly = true,
            AllowUserToAddRows = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            MultiSelect = false
        };

        public DataReaderControl()
        {
            Name = "dataReader";
            Dock = DockStyle.Fill;
            Controls.Add(Grid);
        }

        public bool UseProjectInfoFilter { get; set; }
        public string LibraryDirectory { get; set; }
        public string InitialFilePath { get; set; }

        /// <summary>
        /// The table read from the file, after the filter.
        /// </summary>
        public DataTable Table { get; private set; }

        public void LoadData(Document doc)
        {
            var reader = new DataReaderData(doc, InitialFilePath);
            Table = reader.ToDataTable(doc);
            if (Table != null && UseProjectInfoFilter)
            {
                for (int i = Table.Columns.Count - 1; i >= 0; i--)
                    if (i > 0 && doc.ProjectInformation.LookupParameter(Table.Columns[i].ColumnName) == null)
                        Table.Columns.RemoveAt(i);
            }
            Grid.DataSource = Table;
        }

        /// <summary>
        /// The chosen row, or null.
        /// </summary>
        public DataRow SelectedRow
        {
            get
            {
                if (Table == null || Grid.CurrentRow == null || Grid.CurrentRow.Index < 0 || Grid.CurrentRow.Index >= Table.Rows.Count) return null;
                return ((DataRowView)Grid.CurrentRow.DataBoundItem).Row;
            }
        }
    }
}
