/*
 * Runs the plug-in's calculation and analysis commands by name through a Host built on sample
 * models, some of them edited as XML before loading. Each test checks the Result, the values
 * written to elements and the printed messages. Each Run sits inside a DialogAnswerer using block,
 * so the answerer is in place while the command's forms open; its callback gets the open Form to
 * fill or read, and one built without a callback is used where the test gives no input.
 * TestSupport.Value reads a parameter by element id and name. An empty host.Changes() shows that a
 * run left the model as it was.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;
using BuildingEnergyHost;
using Xunit;

namespace BuildingEnergy.Tests
{
    /// <summary>
    /// The calculation commands through Core on the sample house (rooms 101 and 102 heated, 103
    /// unheated), the dialogs answered by the test.
    /// </summary>
    public class CalculationCommandsTests
    {
        /// <summary>Expands the browser's first space and gives its children and the grid's columns when a surface is selected.</summary>
        private static List<string> Browse(Form form, out List<string> surfaceColumns)
        {
            TreeView tree = TestSupport.Find<TreeView>(form, "treeView");
            TreeNode space = tree.Nodes[0];
            space.Expand();
            // space.Nodes[0] is the first surface group under the space (ExteriorWall in the
            // sample), and its first child is a surface, so the grid switches to surface columns
            // before they are read.
            tree.SelectedNode = space.Nodes[0].Nodes[0];
            surfaceColumns = TestSupport.Find<DataGridView>(form, "dataGrid").Columns.Cast<DataGridViewColumn>().Select(c => c.Name).ToList();
            // The list holds the top-level texts (the three rooms) followed by the first space's
            // group texts, which is the shape the expected arrays in both browsing tests follow.
            return tree.Nodes.Cast<TreeNode>().Select(n => n.Text).Concat(space.Nodes.Cast<TreeNode>().Select(n => n.Text)).ToList();
        }

        [Fact]
        public void PowerCalculationWritesTheHeatingLoadsAndShowsTheSpacesBrowser()
        {
            var host = TestSupport.SampleHost();
            List<string> nodes = null, columns = null;
            // When the browser callback answers false, the run ends Failed and the model is left
            // unchanged. Only the second run, with no callback, writes results.
            using (new DialogAnswerer(f => { nodes = Browse(f, out columns); return false; }))
                Assert.Equal(Result.Failed, host.Run("cPowerCalculation"));
            Assert.Empty(host.Changes());
            // Unlike the space analysis browser, the power calculation's tree also has a Corner
            // group after Underground.
            Assert.Equal(new[] { "101 Living", "102 Kitchen", "103 Storage", "ExteriorWall", "InteriorWall", "Roof", "Underground", "Corner" }, nodes);
            Assert.Contains("Hel", columns);

            using (new DialogAnswerer())
                Assert.Equal(Result.Succeeded, host.Run("cPowerCalculation"));
            // 18.656 W/K through the envelope of 101 at 35 K, the ground, bridges and ventilation
            Assert.Equal(652.9707, TestSupport.Value(host, 201, "Pel"), 3);
            // slab on ground, 30 m2: B' = 30 / (0.5 * 22 m exposed), dt = 0.4 m wall + 2 / 0.3; dt >= B',
            // so U = 2 / (0.457 B' + dt)
            double bPrim = 30 / (0.5 * 22), dt = 0.4 + 2 / 0.3;
            // Worked through: B' = 30 / 11 = 2.727, dt = 0.4 + 6.667 = 7.067, so Hg = 60 / (1.246
            // + 7.067) = 7.218.
            Assert.Equal(30 * 2 / (0.457 * bPrim + dt), TestSupport.Value(host, 201, "Hg"), 5);
            Assert.Equal(1280.1846, TestSupport.Value(host, 201, "Ph"), 3);
            // The same load is written three times: as Ph and ROOM_HEAT_LOAD on element 201, and
            // as DesignHeatingLoad on element 301.
            Assert.Equal(1280.1846, TestSupport.Value(host, 201, "ROOM_HEAT_LOAD"), 3);
            Assert.Equal(1280.1846, TestSupport.Value(host, 301, "DesignHeatingLoad"), 3);
            // Element 203 is not held at 20 but gets a computed Teta_it below it.
            Assert.True(TestSupport.Value(host, 203, "Teta_it") < 20);
            // The run leaves no energy analysis detail model in the document.
            Assert.Empty(host.Document.Elements.OfType<EnergyAnalysisDetailModel>());
        }

        [Fact]
        public void CoolingPowerWritesTheCoolingLoadsOnASummerDay()
        {
            // Teta_et is set to 32 on the ProjectInformation node of the XML before the model
            // loads, so the outside is warmer than the rooms.
            var host = TestSupport.Open("SampleModel.xml", m => TestSupport.SetParameter(m.Element("ProjectInformation"), "Teta_et", "32"));
            using (new DialogAnswerer())
                Assert.Equal(Result.Succeeded, host.Run("cPowerCalculationCool"));
            double ph = TestSupport.Value(host, 201, "Ph");
            // On a warm day the load comes out negative; the cooling parameters get it with the
            // sign flipped, so a Ph of -500 would be written as 500.
            Assert.True(ph < 0);
            Assert.Equal(-ph, TestSupport.Value(host, 201, "ROOM_COOL_LOAD"), 3);
            Assert.Equal(-ph, TestSupport.Value(host, 301, "DesignCoolingLoad"), 3);
        }

        [Fact]
        public void TwelveMonthsWriteEachMonthAndExportTheTotals()
        {
            var host = new Host(TestSupport.Model("TwoRooms.xml"));
            string printed;
            using (new DialogAnswerer())
                printed = TestSupport.Printed(() => Assert.Equal(Result.Succeeded, host.Run("cEnergyFor12Months")));
            // Element 1000 keeps the values of the last month calculated: month 12 and its Teta_et
            // of 0.5.
            Assert.Equal(12, TestSupport.Value(host, 1000, "Month"));
            Assert.Equal(0.5, TestSupport.Value(host, 1000, "Teta_et"), 6);

            // The export path is on the first printed line that starts with "[Message] ".
            // Substring(10) drops that ten-character prefix.
            string file = printed.Split('\n').First(l => l.StartsWith("[Message] ")).Substring(10).Trim();
            XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
            // The export is SpreadsheetML, so each Row element becomes a list of its cell texts.
            var rows = XElement.Load(file).Descendants(ss + "Row").Select(r => r.Elements(ss + "Cell").Select(c => c.Value).ToList()).ToList();
            Assert.Equal(new[] { "ElementNumber", "ParameterName", "M01" }, rows[0].Take(3));
            var area = rows.First(r => r[1] == "Area");
            // Column 0 is the element number and column 1 the parameter name, so Skip(2) leaves
            // the twelve month values; the floor area is 32 in every month.
            Assert.All(area.Skip(2), v => Assert.Equal("32", v));
            var qh = rows.First(r => r[1] == "Qh").Skip(2).Select(double.Parse).ToList();
            var qha = rows.First(r => r[1] == "Qha").Skip(2).Select(double.Parse).ToList();
            // Index 0 is January and index 6 is July; January needs more heat.
            Assert.True(qh[0] > qh[6]);
            // Qha is Qh per unit of area: a January Qh of 3200 would give a Qha of 100.
            Assert.Equal(qh[0] / 32, qha[0], 2);
        }

        [Fact]
        public void ParameterAnalysisListsMissingParametersThenMissingValues()
        {
            using (var user = new DialogAnswerer())
                Assert.Equal(Result.Succeeded, TestSupport.SampleHost().Run("cAnalyseParameters"));

            // Removing the Qh binding makes Qh a missing parameter. The analysis then shows the
            // missing parameters grid, fails, and changes nothing.
            var unbound = TestSupport.Open("SampleModel.xml", m => m.Elements("Binding").Where(b => (string)b.Attribute("name") == "Qh").Remove());
            DataGridView missing = null;
            using (new DialogAnswerer(f => { missing = TestSupport.Find<DataGridView>(f, "dataGrid"); return false; }))
                Assert.Equal(Result.Failed, unbound.Run("cAnalyseParameters"));
            Assert.Equal("Qh", missing.Rows[0].Cells[1].Value);
            Assert.Empty(unbound.Changes());

            // This time every parameter is bound, but type 22 has no U_Value. The grid then lists
            // elements with a missing value instead of missing parameters.
            var noValue = TestSupport.Open("SampleModel.xml", m => m.Elements("ElementType").First(t => (int)t.Attribute("id") == 22)
                .Elements("Parameter").Where(p => (string)p.Attribute("name") == "U_Value").Remove());
            string listed = null;
            using (new DialogAnswerer(f =>
            {
                var grid = TestSupport.Find<DataGridView>(f, "dataGrid");
                listed = grid.Rows[0].Cells["ElementId"].Value + " " + grid.Rows[0].Cells["ParameterName"].Value;
                grid.Rows[0].Selected = true;
                // Runs the grid's context menu item with row 0 selected, which should show that
                // row's element in the UI document.
                grid.ContextMenuStrip.Items["miShowElements"].PerformClick();
                return true;
            }))
                Assert.Equal(Result.Failed, noValue.Run("cAnalyseParameters"));
            Assert.Equal("104 U_Value", listed);
            // ShownElements holds exactly element 104, the element listed in row 0.
            Assert.Equal(new[] { 104 }, noValue.UiApp.ActiveUIDocument.ShownElements.Select(i => i.IntegerValue));
        }

        [Fact]
        public void SpaceAnalysisBrowsesTheHostsAnalyticSpacesWithoutCalculating()
        {
            var host = TestSupport.SampleHost();
            List<string> nodes = null, columns = null;
            // This command succeeds even though the callback answers false. The empty Changes()
            // afterwards shows it browses without writing.
            using (new DialogAnswerer(f => { nodes = Browse(f, out columns); return false; }))
                Assert.Equal(Result.Succeeded, host.Run("cAnalyseSpaceParameters"));
            Assert.Equal(new[] { "101 Living", "102 Kitchen", "103 Storage", "ExteriorWall", "InteriorWall", "Roof", "Underground" }, nodes);
            // Intersect keeps the grid's own column order, so this checks that all four geometry
            // columns are present and in this order.
            Assert.Equal(new[] { "Height", "Width", "AreaBrutto", "AreaNetto" }, columns.Intersect(new[] { "Height", "Width", "AreaBrutto", "AreaNetto" }));
            Assert.Empty(host.Changes());
        }

        [Fact]
        public void MistakesEndInTheirMessageAndARolledBackTransaction()
        {
            // Room number 101 becomes 1-01, which the power calculation rejects with its message
            // before anything is kept.
            var renumbered = TestSupport.Open("SampleModel.xml", m => m.Descendants("Parameter")
                .Where(p => (string)p.Attribute("builtin") == "ROOM_NUMBER" && (string)p.Attribute("value") == "101").ToList().ForEach(p => p.SetAttributeValue("value", "1-01")));
            string printed;
            using (new DialogAnswerer())
                printed = TestSupport.Printed(() => Assert.Equal(Result.Failed, renumbered.Run("cPowerCalculation")));
            Assert.Contains("Room numbers are wrong", printed);
            Assert.Empty(renumbered.Changes());

            string library = Path.Combine(Path.GetTempPath(), "be-library-without-teta");
            // Copies the ISO normative tables except PV_A_Teta_et.txt into a temporary library.
            // CreateDirectory repeats harmlessly, and overwrite true lets a second test run copy
            // over files left by the first.
            foreach (string f in Directory.GetFiles(Path.Combine(Host.PluginFolder, "Library", "Normatives", "ISO")))
            {
                Directory.CreateDirectory(Path.Combine(library, "Normatives", "ISO"));
                if (!f.EndsWith("PV_A_Teta_et.txt")) File.Copy(f, Path.Combine(library, "Normatives", "ISO", Path.GetFileName(f)), true);
            }
            // The third argument points the host at the trimmed library instead of the plug-in's
            // own.
            var host = TestSupport.Open("SampleModel.xml", m => { }, library);
            using (new DialogAnswerer())
                printed = TestSupport.Printed(() => Assert.Equal(Result.Failed, host.Run("cEnergyFor12Months")));
            Assert.Contains("The library table for Teta_et is missing or empty.", printed);
            Assert.Empty(host.Changes());
        }
    }
}
