/*
 * Fills a space browser in a fixed order. Init builds a table with one row per space, either from
 * calculated energy data (with power and energy columns) or from raw analytic spaces, and returns
 * a stateless controller. InitElementBrowserData then stores that table and adds one tree node per
 * row. InitController binds the grid to the stored table, so it must run after
 * InitElementBrowserData. Each node starts with a placeholder child so it shows as expandable, and
 * TreeView_BeforeExpand replaces that child on first expansion through DetailModel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;
using BraviRix.Revit.BuildingEnergy.Analysis.EnergyData;
using BraviRix.Revit.Extentions.Common;
using BraviRix.Revit.Extentions.Common.Controls;
using BraviRix.Revit.Extentions.Common.Interfaces;
using BraviRix.Revit.UnitUtilities;

namespace BraviRix.Revit.BuildingEnergy.Analysis.Controllers
{
    /// <summary>
    /// Drives the browser of analysed spaces: one tree node per space, filled with its surface
    /// types, surfaces, openings and corners when it is first expanded.
    /// </summary>
    public class AnalyticalSpacesController : ElementInfoControler4SelectedParameters, IFormModifyElementsGroupingByParametersControllerCompact
    {
        /// <summary>
        /// Text of the dummy child that marks a node as not yet filled; TreeView_BeforeExpand
        /// checks for it.
        /// </summary>
        private const string Placeholder = "...";
        /// <summary>
        /// Set by InitElementBrowserData and read by InitController. While it is still null,
        /// InitController's _data.DefaultView throws.
        /// </summary>
        private DataTable _data;

        /// <summary>
        /// Must be set before any node is expanded, since TreeView_BeforeExpand calls into it.
        /// </summary>
        public acEnergyAnalysisDetailModel DetailModel { get; set; }

        /// <summary>
        /// The table of the calculated spaces: number, name, area, volume, heating and cooling
        /// power and energy.
        /// </summary>
        public static AnalyticalSpacesController Init(agaEnergyData energyData, ref DataTable dt)
        {
            // The four calculated columns follow Volume, and the values passed to AddRow must keep
            // the same order. The first cell of each row is the agaEnergyAnalysisSpace itself.
            dt = NewTable("Ph", "Prh", "Qh", "Qc");
            foreach (agaEnergyAnalysisSpace space in energyData.Spaces)
                AddRow(dt, space, space.SpatialElement, space.EnergyElement, Math.Round(space.Ph, 3), Math.Round(space.Prh, 3), Math.Round(space.Qh, 3), Math.Round(space.Qc, 3));
            // The controller carries no table; the table reaches the caller only through dt, which
            // replaces whatever the caller passed in.
            return new AnalyticalSpacesController();
        }

        /// <summary>
        /// The table of the host's analytic spaces, without calculated values.
        /// </summary>
        public static AnalyticalSpacesController Init(Document doc, IEnumerable<EnergyAnalysisSpace> spaces, ref DataTable dt)
        {
            dt = NewTable();
            foreach (EnergyAnalysisSpace space in spaces)
                AddRow(dt, space, doc.GetElement(space.CADObjectUniqueId) as SpatialElement, space);
            return new AnalyticalSpacesController();
        }

        private static DataTable NewTable(params string[] values)
        {
            var dt = new DataTable();
            // The first column holds the source object. It is hidden in the grid by InitController
            // and removed from each node's own table.
            dt.Columns.Add(GlobalConstantsAnalysis.Field_EnergyAnalysisObject, typeof(object));
            dt.Columns.Add("Number");
            dt.Columns.Add("Name");
            dt.Columns.Add("Area", typeof(double));
            dt.Columns.Add("Volume", typeof(double));
            foreach (string value in values)
                dt.Columns.Add(value, typeof(double));
            return dt;
        }

        /// <summary>
        /// Area and volume are converted by MyUnit to square and cubic metres and rounded to 3
        /// decimals. Any values given are appended after them.
        /// </summary>
        private static void AddRow(DataTable dt, object item, SpatialElement room, EnergyAnalysisSpace space, params object[] values)
        {
            var row = new List<object>
            {
                item,
                room?.Number,
                room?.Name,
                Math.Round(MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, space.Area), 3),
                Math.Round(MyUnit.CovertFromAPI(DisplayUnitType.DUT_CUBIC_METERS, space.AnalyticalVolume), 3)
            };
            // Extra values fill the extra columns in the order passed. Passing more values than
            // the table has columns makes Rows.Add throw.
            row.AddRange(values);
            dt.Rows.Add(row.ToArray());
        }

        /// <summary>
        /// One tree node per row of the table, each holding its object and its row; false when
        /// there is no table.
        /// </summary>
        public bool InitElementBrowserData(Form form, UIApplication uiApp, DataTable data, ref ElementBrowserCompact browser)
        {
            if (data == null)
                return false;
            _data = data;
            TreeView tree = browser.bidBrowser.TreeView;
            tree.Nodes.Clear();
            foreach (DataRow row in data.Rows)
            {
                object item = row[GlobalConstantsAnalysis.Field_EnergyAnalysisObject];
                // Clone copies only the schema, and ImportRow adds this one row, so each node gets
                // a one-row table of its own space without the object column.
                DataTable table = data.Clone();
                table.ImportRow(row);
                table.Columns.Remove(GlobalConstantsAnalysis.Field_EnergyAnalysisObject);
                object tableObject = table;
                // The node's Tag holds the space object under TreeListViewForm, which
                // TreeView_BeforeExpand reads back, and the one-row table under WriteDataTable.
                // Locals are used because the constructor and AddCommand take ref arguments.
                var commands = new TreeViewNodeCommands(TreeViewNodeCommandType.TreeListViewForm, ref item);
                commands.AddCommand(TreeViewNodeCommandType.WriteDataTable, ref tableObject);
                // Node text is the number and name joined by a space, so a space without a found
                // room is labelled by a single space.
                TreeNode node = tree.Nodes.Add(row["Number"] + " " + row["Name"]);
                node.Tag = commands;
                // The placeholder child gives the node an expand mark before its real children
                // exist.
                node.Nodes.Add(Placeholder);
            }
            return true;
        }

        public void InitController(ref ElementBrowserCompact browser)
        {
            DataView view = _data.DefaultView;
            browser.bidBrowser.Grid.DataSource = view;
            // DataGridView generates a column for the object field on binding, so the handler
            // hides it after every binding.
            browser.bidBrowser.Grid.DataBindingComplete += (s, e) =>
            {
                var grid = (DataGridView)s;
                if (grid.Columns.Contains(GlobalConstantsAnalysis.Field_EnergyAnalysisObject))
                    grid.Columns[GlobalConstantsAnalysis.Field_EnergyAnalysisObject].Visible = false;
            };
        }

        /// <summary>
        /// Fills a space's node the first time it is expanded.
        /// </summary>
        public void TreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            TreeNode node = e.Node;
            // The node is filled only when its sole child is the untagged placeholder. After that,
            // later expansions return here, so each node is filled once.
            if (node.Nodes.Count != 1 || node.Nodes[0].Text != Placeholder || node.Nodes[0].Tag != null)
                return;
            // Removes the placeholder before the real children are added.
            node.Nodes.Clear();
            object item = (node.Tag as TreeViewNodeCommands)?.GetCommandValue(TreeViewNodeCommandType.TreeListViewForm);
            // A calculated space gets its surfaces first and then its additional objects, such as
            // corners. A raw analytic space is handed over with its room looked up by unique id,
            // which may be null.
            if (item is agaEnergyAnalysisSpace space)
            {
                DetailModel.SetSpacesSurfaces(ref space, ref node);
                DetailModel.SetSpacesAdditional(ref space, ref node);
            }
            else if (item is EnergyAnalysisSpace eaSpace)
            {
                var room = eaSpace.Document.GetElement(eaSpace.CADObjectUniqueId) as SpatialElement;
                DetailModel.SetSpaces(room, ref eaSpace, ref node);
            }
        }

        /// <summary>
        /// Marks the form loaded and selects the first space.
        /// </summary>
        public void Form_Shown(object sender, EventArgs e)
        {
            var form = sender as FormModifyElementsGroupingByParametersCompact;
            // Any sender other than this form type leaves everything unchanged.
            if (form == null)
                return;
            form.IsLoaded = true;
            TreeView tree = form.GetElementBrowser().bidBrowser.TreeView;
            // The first node is selected only when the tree has at least one.
            if (tree.Nodes.Count > 0)
                tree.SelectedNode = tree.Nodes[0];
        }
    }
}
