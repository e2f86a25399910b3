using System.Windows.Forms;

namespace BraviRix.Revit.Extentions.Common.Controls
{
    /// <summary>
    /// A tree of groups beside a grid of the selected group's data, with the grid's menu.
    /// </summary>
    public class ElementBrowser : SplitContainer
    {
        public ElementBrowser()
        {
            Name = "bidBrowser";
            Dock = DockStyle.Fill;
            TreeView = new TreeView { Name = "treeView", Dock = DockStyle.Fill, HideSelection = false };
            Grid = new DataGridView { Name = "dataGrid", Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
            GridContextMenu = new ContextMenuStrip { Name = "gridContextMenu" };
            GridContextMenu.Items.Add(new ToolStripMenuItem { Name = "miUnhideHiddenElements", Text = "Unhide hidden elements" });
            GridContextMenu.Items.Add(new ToolStripMenuItem { Name = "miIsolateSelectedElementsInActiveView", Text = "Isolate selected elements" });
            GridContextMenu.Items.Add(new ToolStripSeparator { Name = "miSeparator" });
            GridContextMenu.Items.Add(new ToolStripMenuItem { Name = "miShowElementById", Text = "Show element" });
            Grid.ContextMenuStrip = GridContextMenu;
            Panel1.Controls.Add(TreeView);
            Panel2.Controls.Add(Grid);
        }

        public TreeView TreeView { get; }
        public DataGridView Grid { get; }
        public ContextMenuStrip GridContextMenu { get; }
    }

    /// <summary>
    /// The element browser of the grouping forms: the tree and grid, and a section below for
    /// controls of the data shown.
    /// </summary>
    public class ElementBrowserCompact : UserControl
    {
        public ElementInfoControler4SelectedParameters controler;
        public ElementBrowser bidBrowser = new ElementBrowser();
        public Panel pnDynamicSection = new Panel { Name = "pnDynamicSection", Dock = DockStyle.Bottom, Height = 40 };

        public ElementBrowserCompact(ElementInfoControler4SelectedParameters controller)
        {
            controler = controller;
            Dock = DockStyle.Fill;
            Controls.Add(bidBrowser);
            Controls.Add(pnDynamicSection);
        }

        /// <summary>
        /// Whether the browser offers the grouping parameters of the elements besides the data.
        /// </summary>
        public bool AddBidGoupingParameters { get; set; } = true;
    }
}
