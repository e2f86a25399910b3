/*
 * Shows a DataView in a read-only grid dialog with OK and Cancel. The column settings and the sort
 * are applied in the Load handler, because the grid builds its columns from the data only once
 * DataSource is set there. When the dialog appears, Shown raises ShowDataAfterShown so the caller
 * can fill the menu made by InitGridContextMenuStrip.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace BraviRix.Revit.Extentions.Common.Forms
{
    /// <summary>
    /// A dialog showing a table in a grid, with the columns' visibility, widths and headers as
    /// given.
    /// </summary>
    public class FormShowData : Form
    {
        public DataGridView dataGrid;
        private readonly Button _buttonCancel;

        public FormShowData(DataView data, string title, DataGridViewSelectionMode selectionMode, bool[] columnVisible, int[] columnWidths,
            string[] headers, int sortColumn, Size size, Icon icon)
        {
            Name = "FormShowData";
            Text = title;
            Size = size;
            StartPosition = FormStartPosition.CenterScreen;
            if (icon != null) Icon = icon;
            dataGrid = new DataGridView
            {
                Name = "dataGrid",
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                SelectionMode = selectionMode,
                AutoGenerateColumns = true
            };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            var ok = new Button { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK };
            _buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
            // The panel flows right to left, so Cancel, added first, sits at the right edge and OK
            // sits to its left.
            buttons.Controls.Add(_buttonCancel);
            buttons.Controls.Add(ok);
            Controls.Add(dataGrid);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = _buttonCancel;
            Load += (s, e) =>
            {
                dataGrid.DataSource = data;
                // Each array may be null or shorter than the column count, and columns past its
                // end keep the grid's defaults; for example, columnWidths {120} sets only the
                // first column's width.
                for (int i = 0; i < dataGrid.Columns.Count; i++)
                {
                    if (columnVisible != null && i < columnVisible.Length) dataGrid.Columns[i].Visible = columnVisible[i];
                    if (columnWidths != null && i < columnWidths.Length) dataGrid.Columns[i].Width = columnWidths[i];
                    if (headers != null && i < headers.Length) dataGrid.Columns[i].HeaderText = headers[i];
                }
                // A sortColumn outside 0 to Count-1, such as -1, leaves the rows in the view's own
                // order.
                if (sortColumn >= 0 && sortColumn < dataGrid.Columns.Count)
                    dataGrid.Sort(dataGrid.Columns[sortColumn], System.ComponentModel.ListSortDirection.Ascending);
            };
            Shown += (s, e) => ShowDataAfterShown?.Invoke(this, e);
        }

        public bool HideCancelButton
        {
            get { return !_buttonCancel.Visible; }
            set { _buttonCancel.Visible = !value; }
        }

        public ContextMenuStrip GridContextMenuStrip { get; private set; }

        /// <summary>
        /// Raised once the dialog is shown, so the caller can add to the grid's menu.
        /// </summary>
        public event EventHandler ShowDataAfterShown;

        /// <summary>
        /// Gives the grid a context menu whose Tag is the form its items act on.
        /// </summary>
        public void InitGridContextMenuStrip(FormShowData form)
        {
            // The Tag carries the form passed in, which need not be this one, so item handlers can
            // reach it through the menu.
            GridContextMenuStrip = new ContextMenuStrip { Name = "gridContextMenuStrip", Tag = form };
            dataGrid.ContextMenuStrip = GridContextMenuStrip;
        }
    }
}
