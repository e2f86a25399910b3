using System.Windows.Forms;
using BraviRix.Revit.Extentions.Common.Controls;

namespace BraviRix.Revit.Extentions.Common.Interfaces
{
    /// <summary>
    /// A browser form that shows the selected tree node's data in its grid.
    /// </summary>
    public interface ITreeViewNodeCommandsProceeder
    {
        void AfterSelect(ref DataGridView dataGridView, TreeNode node);
    }

    /// <summary>
    /// A controller that sets up the browser once it is filled.
    /// </summary>
    public interface IFormModifyElementsGroupingByParametersControllerCompact
    {
        void InitController(ref ElementBrowserCompact browser);
    }
}
