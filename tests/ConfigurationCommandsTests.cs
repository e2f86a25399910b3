/*
 * Runs the configuration, parameter-creation, element-editing and vz commands on the sample house,
 * answering their forms through DialogAnswerer callbacks. Each test then checks the Result, the
 * values written to elements and the bindings in the document. Element 1000 stands for the project
 * information, where the configurations and ground floor parameters land, and TestSupport.Value
 * reads it by id and parameter name. Some cases load a trimmed or extended library from a
 * temporary folder to force the missing-table and extra-parameter paths.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BuildingEnergyHost;
using Xunit;

namespace BuildingEnergy.Tests
{
    /// <summary>
    /// The configuration, parameter creation, element editing and vz commands through Core on
    /// the sample house, the dialogs driven by the test.
    /// </summary>
    public class ConfigurationCommandsTests
    {
        private static Button Button(Form form, string name)
        {
            return TestSupport.Find<Button>(form, name);
        }

        [Fact]
        public void ConfigurationsWriteTheChosenLibraryRowIntoProjectInformation()
        {
            // Each entry names a configuration command, the parameter it writes on element 1000,
            // and the value found in the library row the test chooses.
            var expected = new[]
            {
                ("cEnergyFor12MonthsConfig", "UsageDaysPerWeek", 5.0),
                ("cEnergyFor1MonthConfig", "Month", 2.0),
                ("cEnergyForSeasonConfig", "HeatingSeasonDays", 212.0),
                ("cPowerCalculationConfig", "Teta_et", -8.0),
                ("cPowerCalculationCoolConfig", "Teta_et", 32.0),
            };
            foreach (var (command, parameter, value) in expected)
            {
                // A fresh host per command keeps one configuration's write from showing up in the
                // next check.
                var host = TestSupport.SampleHost();
                // The power configuration takes the grid's first row (Teta_et -8); every other
                // command takes the second row.
                int row = command == "cPowerCalculationConfig" ? 0 : 1;
                using (new DialogAnswerer(f =>
                {
                    var grid = TestSupport.Find<DataGridView>(f, "dataGrid");
                    grid.CurrentCell = grid.Rows[row].Cells[0];
                    Button(f, "buttonOK").PerformClick();
                    return true;
                }))
                    Assert.Equal(Result.Succeeded, host.Run(command));
                Assert.Equal(value, TestSupport.Value(host, 1000, parameter), 6);
            }

            string library = Path.Combine(Path.GetTempPath(), "be-library-without-cp");
            Directory.CreateDirectory(Path.Combine(library, "Normatives", "ISO"));
            // This library has only an empty ISO folder, so the power configuration finds no
            // Teta_et table and fails with the same message the twelve-month calculation gives.
            var missing = TestSupport.Open("SampleModel.xml", m => { }, library);
            string printed;
            using (new DialogAnswerer())
                printed = TestSupport.Printed(() => Assert.Equal(Result.Failed, missing.Run("cPowerCalculationConfig")));
            Assert.Contains("The library table for Teta_et is missing or empty.", printed);
        }

        [Fact]
        public void CreateParametersBindsEveryDefinitionTheDocumentLacks()
        {
            var host = TestSupport.Open("SampleModel.xml", m => m.Elements("Binding").Remove());
            Assert.Equal(0, host.Document.ParameterBindings.Size);
            using (new DialogAnswerer())
            {
                Assert.Equal(Result.Succeeded, host.Run("cCreateParameters"));
                // The parameter analysis succeeding right after shows that nothing is left
                // unbound.
                Assert.Equal(Result.Succeeded, host.Run("cAnalyseParameters"));
            }
            // After the run the document has as many bindings as the unedited sample file
            // declares.
            Assert.Equal(XElement.Load(TestSupport.Model("SampleModel.xml")).Elements("Binding").Count(), host.Document.ParameterBindings.Size);
            // The newly bound Qh exists on element 201 and reads 0, since nothing has been
            // calculated yet.
            Assert.Equal(0, TestSupport.Value(host, 201, "Qh"));
        }

        [Fact]
        public void SharedParametersBindTheMissingOnesAndTheSecondFormBindsAgainToEveryCategory()
        {
            // Teta_it is bound to rooms only, so element 301 lacks it before the rebinding.
            var host = TestSupport.Open("SampleModel.xml", m => m.Elements("Binding").First(b => (string)b.Attribute("name") == "Teta_it").SetAttributeValue("categories", "OST_Rooms"));
            using (new DialogAnswerer())
            {
                // The first form fails and leaves element 201's Teta_it without an external
                // definition. Only the second form rebinds it.
                Assert.Equal(Result.Failed, host.Run("cCreateSharedParameters"));
                Assert.Null(host.Document.GetElement(new ElementId(201)).LookupParameter("Teta_it")?.Definition as ExternalDefinition);
                Assert.Equal(Result.Succeeded, host.Run("cCreateSharedParameters1"));
            }
            // The binding is looked up through element 301's own Teta_it, so that element has the
            // parameter after the run.
            var binding = (ElementBinding)host.Document.ParameterBindings.get_Item(host.Document.GetElement(new ElementId(301)).LookupParameter("Teta_it").Definition);
            Assert.True(binding.Categories.Contains(Category.GetCategory(BuiltInCategory.OST_MEPSpaces)));
        }

        [Fact]
        public void GroundFloorParametersAreWrittenAndPickedFromAnElement()
        {
            var host = TestSupport.SampleHost();
            // Queues element 104 as the next pick, which the pick button then returns.
            host.UiApp.ActiveUIDocument.Selection.PendingPicks.Enqueue(new ElementId(104));
            int shown = 0;
            using (new DialogAnswerer(f =>
            {
                // Callback calls, traced: call 1 (shown 0 to 1) ticks horizontal insulation and
                // picks; call 2 (shown becomes 2) types "0,6 m", which is refused; call 3 (shown
                // becomes 3) types "0.6" and closes. That makes three calls in all.
                if (shown++ == 0)
                {
                    f.Controls.Find("contentTablePanel", true)[0].Controls.OfType<CheckBox>().First(c => c.Text == "Horizontal edge insulation").Checked = true;
                    Button(f, "pbLiamda_h").PerformClick();
                    return true;
                }
                // a number that does not read keeps the form open on its box
                TestSupport.Find<TextBox>(f, "Dh").Text = shown == 2 ? "0,6 m" : "0.6";
                Button(f, "buttonOK").PerformClick();
                return true;
            }))
                Assert.Equal(Result.Succeeded, host.Run("cModifyElements"));
            Assert.Equal(3, shown);
            // picked: the 150 mm interior wall, U 1.5: lambda = 1.5 * 0.15, shown to 2 places; thickness 0.15
            Assert.Equal(0.22, TestSupport.Value(host, 1000, "Liamda_h"), 6);
            Assert.Equal(0.15, TestSupport.Value(host, 1000, "d_h"), 6);
            Assert.Equal(0.6, TestSupport.Value(host, 1000, "Dh"), 6);
            // Vertical insulation was left unticked, so Dv is written as 0.
            Assert.Equal(0, TestSupport.Value(host, 1000, "Dv"), 6);

            var floor = TestSupport.SampleHost();
            using (new DialogAnswerer(f =>
            {
                f.Controls.Find("contentTablePanel", true)[0].Controls.OfType<CheckBox>().First(c => c.Text == "Vertical edge insulation").Checked = true;
                TestSupport.Find<TextBox>(f, "Dv").Text = "1";
                Button(f, "buttonOK").PerformClick();
                return true;
            }))
                Assert.Equal(Result.Succeeded, floor.Run("cModifyElements1", 110));
            Assert.Equal(1, TestSupport.Value(floor, 110, "Dv"), 6);
            // No change entry starts with element 1000's id, so nothing went to the project
            // information.
            Assert.DoesNotContain(floor.Changes(), c => c.StartsWith("1000 "));

            // a yes/no parameter in the list gets its check box
            string library = Path.Combine(Path.GetTempPath(), "be-library-yes-no");
            Directory.CreateDirectory(library);
            var list = XElement.Load(Path.Combine(Host.PluginFolder, "Library", "GroundFloorParameters.xml"));
            // Adds a Bool parameter at the head of the ground floor list in a copy, so the form
            // should offer it as a check box named after the parameter.
            list.AddFirst(XElement.Parse("<EnergyParameter><Name>DepartmentAnalysis</Name><Type>Bool</Type><AllowPick>false</AllowPick></EnergyParameter>"));
            list.Save(Path.Combine(library, "GroundFloorParameters.xml"));
            var yesNo = TestSupport.Open("SampleModel.xml", m => { }, library);
            using (new DialogAnswerer(f =>
            {
                TestSupport.Find<CheckBox>(f, "DepartmentAnalysis").Checked = true;
                TestSupport.Find<TextBox>(f, "Dh").Text = "0.6";
                Button(f, "buttonOK").PerformClick();
                return true;
            }))
                Assert.Equal(Result.Succeeded, yesNo.Run("cModifyElements"));
            // A ticked yes/no box is stored as the integer 1.
            Assert.Equal(1, yesNo.Document.ProjectInformation.LookupParameter("DepartmentAnalysis").AsInteger());
            Assert.Equal(0.6, TestSupport.Value(yesNo, 1000, "Dh"), 6);

            string printed;
            using (new DialogAnswerer())
                printed = TestSupport.Printed(() => Assert.Equal(Result.Cancelled, TestSupport.SampleHost().Run("cModifyElements1")));
            Assert.Contains("Select the elements to modify first.", printed);
        }

        [Fact]
        public void VzMapsTheSelectedRoomsAndLeavesTheModelAsItWas()
        {
            var host = TestSupport.SampleHost();
            // Runs vz on elements 301 and 302; the empty Changes() shows the model is left as it
            // was.
            Assert.Equal(Result.Succeeded, host.Run("cvz", 301, 302));
            Assert.Empty(host.Changes());
        }
    }
}
