using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using BraviRix.Revit.BuildingEnergy.Analysis;
using BraviRix.Revit.BuildingEnergy.Analysis.EnergyData;
using BuildingEnergyHost;
using Xunit;

namespace BuildingEnergy.Tests
{
    public class EnergyCalculationTests
    {
        [Fact]
        public void IrradianceIsLookedUpByOrientationAndTilt()
        {
            var host = TestSupport.SampleHost();
            var calculator = new IsCalculator();
            Assert.True(calculator.Init(host.UiApp, Path.Combine(Host.PluginFolder, "Library")));

            var t = new Transaction(host.Document, "model");
            t.Start();
            var surface = EnergyAnalysisDetailModel.Create(host.Document, new EnergyAnalysisDetailModelOptions()).GetAnalyticalSpaces()[0].GetAnalyticalSurfaces()[0];
            var wall = new agaEnergyAnalysisSurface { EnergyElement = surface, OriginatingElement = host.Document.GetElement(new ElementId(100)), Orientation = "N" };
            var window = new agaEnergyAnalysisOpening { EnergySurface = wall, OriginatingElement = host.Document.GetElement(new ElementId(300)), Orientation = "N" };
            t.RollBack();

            double inclination = 0;
            var type = IsCalculator.ResultType.Undefined;
            Assert.Equal(15, calculator.GetIs(1, wall, ref inclination, ref type));
            Assert.Equal(IsCalculator.ResultType.SOP, type);
            Assert.Equal(90, inclination, 6);
            Assert.Equal(85, calculator.GetIs(6, window, ref inclination, ref type));
            Assert.Equal(IsCalculator.ResultType.SOL, type);
            wall.Orientation = "T";
            Assert.Equal(200, calculator.GetIs(6, wall, ref inclination, ref type));
        }

        [Fact]
        public void IrradianceLookupFailsWithAWarningWithoutItsTable()
        {
            var host = TestSupport.SampleHost();
            string library = Path.Combine(Path.GetTempPath(), "be-empty-library");
            Directory.CreateDirectory(Path.Combine(library, "Normatives", "ISO"));
            File.WriteAllText(Path.Combine(library, "Normatives", "ISO", "PV_A_Is.txt"), "Orientation\tInclination\n");
            using (var user = new DialogAnswerer())
            {
                string printed = TestSupport.Printed(() => Assert.False(new IsCalculator().Init(host.UiApp, library)));
                Assert.Contains("The library table for Is is missing or empty.", printed);
            }
            var t = new Transaction(host.Document, "standard");
            t.Start();
            host.Document.ProjectInformation.LookupParameter("CalculationStandard").Set("DIN");
            Assert.False(new IsCalculator().Init(host.UiApp, Path.Combine(Host.PluginFolder, "Library")));
            t.RollBack();
        }
    }
}
