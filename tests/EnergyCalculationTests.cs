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
    /// <summary>
    /// The rules of the calculation, on the two rooms of TwoRooms.xml: each has a north wall of
    /// 10 m2 with U 0.25 (2.5 W/K) and they share a wall of 10 m2 with U 1.5 (15 W/K); room 1 is
    /// heated to 20 C, outdoors is -10 C.
    /// </summary>
    public class EnergyCalculationTests
    {
        [Fact]
        public void UnheatedRoomTakesTheBalanceTemperatureAndTheHeatedRoomSumsItsFlows()
        {
            var host = new Host(TestSupport.Model("TwoRooms.xml"));
            using (new DialogAnswerer())
                Assert.Equal(Autodesk.Revit.UI.Result.Succeeded, host.Run("cPowerCalculation"));

            // (2.5 * -10 + 15 * 20) / (2.5 + 15) = 15.714 C
            Assert.Equal(15.714286, TestSupport.Value(host, 202, "Teta_it"), 5);
            // 2.5 + 15 W/K; 2.5 * 30 + 15 * (20 - 15.714) = 139.286 W
            Assert.Equal(17.5, TestSupport.Value(host, 201, "Hel"), 5);
            Assert.Equal(139.285714, TestSupport.Value(host, 201, "Pel"), 5);
            Assert.Equal(139.285714, TestSupport.Value(host, 201, "Ph"), 5);
            Assert.Equal(139.285714, TestSupport.Value(host, 301, "DesignHeatingLoad"), 5);
            Assert.Equal(0, TestSupport.Value(host, 302, "DesignHeatingLoad"), 5);
        }

        [Fact]
        public void SeasonEnergyIsTheTransmissionOverTheSeasonDays()
        {
            var host = new Host(TestSupport.Model("TwoRooms.xml"));
            using (new DialogAnswerer())
                Assert.Equal(Autodesk.Revit.UI.Result.Succeeded, host.Run("cEnergyForSeason"));

            // (2.5 * 30 + 15 * (20 - 15.714)) W/K * 200 days * 24 h / 1000, no gains
            Assert.Equal(668.571429, TestSupport.Value(host, 201, "Qel"), 4);
            Assert.Equal(668.571429, TestSupport.Value(host, 201, "Qh"), 4);
        }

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
            var window = new agaEnergyAnalysisOpening { EnergySurface = wall, OriginatingElement = host.Document.GetElement(new ElementId(400)), Orientation = "S" };
            t.RollBack();

            double inclination = 0;
            var type = IsCalculator.ResultType.Undefined;
            Assert.Equal(15, calculator.GetIs(1, wall, ref inclination, ref type));
            Assert.Equal(IsCalculator.ResultType.SOP, type);
            Assert.Equal(90, inclination, 6);
            Assert.Equal(90, calculator.GetIs(6, window, ref inclination, ref type));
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
            using (new DialogAnswerer())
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
