using System;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BraviRix.Revit.Extentions.Common.Controls.DataReader;

namespace BraviRix.Revit.Extentions.Common.Forms
{
    /// <summary>
    /// Offers the rows of a library table; OK writes the chosen row's values into the parameters
    /// named by the columns (the first column names the row). Numbers are in display units.
    /// </summary>
    public class GeneralParameterCreatorForm : Form
    {
        public DataReaderControl dataReader = new DataReaderControl();
        private readonly UIApplication _uiApp;
        private readonly bool _writeOnOk;

        public GeneralParameterCreatorForm(UIApplication uiApp, string caption, bool writeOnOk)
        {
            _uiApp = uiApp;
            _writeOnOk = writeOnOk;
            Name = "GeneralParameterCreatorForm";
            Text = caption;
            Width = 700;
            Height = 400;
            StartPosition = FormStartPosition.CenterScreen;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Name = "buttonOK", Text = "OK" };
            ok.Click += (s, e) => { if (Write()) { DialogResult = DialogResult.OK; Close(); } };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(dataReader);
            Controls.Add(buttons);
            CancelButton = cancel;
            AcceptButton = ok;
            Load += (s, e) => dataReader.LoadData(_uiApp.ActiveUIDocument.Document);
        }

        /// <summary>
        /// Writes the chosen row into the project information; false when no row is chosen.
        /// </summary>
        private bool Write()
        {
            DataRow row = dataReader.SelectedRow;
            if (row == null) return false;
            if (!_writeOnOk) return true;
            Element target = _uiApp.ActiveUIDocument.Document.ProjectInformation;
            for (int i = 1; i < row.Table.Columns.Count; i++)
            {
                Parameter p = target.LookupParameter(row.Table.Columns[i].ColumnName);
                if (p == null || p.IsReadOnly) continue;
                p.SetValueString(Convert.ToString(row[i], CultureInfo.InvariantCulture));
            }
            return true;
        }
    }
}
