using System.Windows.Forms;
using Autodesk.Revit.UI;
using BraviRix.Revit.Extentions.Common.Controls;
using BraviRix.Revit.Extentions.Common.Interfaces;

namespace BraviRix.Revit.Extentions.Common
{
    /// <summary>
    /// The controller a grouping browser form works through.
    /// </summary>
    public class ElementInfoControler4SelectedParameters
    {
    }

    /// <summary>
    /// A form browsing grouped elements: a tree of groups and a grid of the selected group's
    /// data. Pick closes it to let the user pick an element in the model (ExitCode Continue).
    /// </summary>
    public class FormModifyElementsGroupingByParametersCompact : Form
    {
        protected UIApplication _uiApp;
        private readonly ElementBrowserCompact _browser;

        public FormModifyElementsGroupingByParametersCompact(UIApplication uiApp, string caption, ElementInfoControler4SelectedParameters controller)
        {
            _uiApp = uiApp;
            Name = "FormModifyElementsGroupingByParametersCompact";
            Text = caption;
            Width = 800;
            Height = 500;
            StartPosition = FormStartPosition.CenterScreen;
            _browser = new ElementBrowserCompact(controller);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            var ok = new Button { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK };
            var pick = new Button { Name = "buttonPick", Text = "Pick" };
            pick.Click += (s, e) => { ExitCode = FormExitCodes.Continue; Close(); };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(pick);
            Controls.Add(_browser);
            Controls.Add(buttons);
            AcceptButton = ok;
            _browser.bidBrowser.TreeView.AfterSelect += (s, e) =>
            {
                DataGridView grid = _browser.bidBrowser.Grid;
                (this as ITreeViewNodeCommandsProceeder)?.AfterSelect(ref grid, e.Node);
            };
        }

        public ElementBrowserCompact GetElementBrowser()
        {
            return _browser;
        }

        /// <summary>
        /// True once the form and its data are shown.
        /// </summary>
        public bool IsLoaded { get; set; }

        public FormExitCodes ExitCode { get; set; } = FormExitCodes.Null;

        /// <summary>
        /// Shows the form again as it was left, without building its data anew.
        /// </summary>
        public DialogResult ShowDialog(bool rebuild)
        {
            return base.ShowDialog();
        }
    }
}
