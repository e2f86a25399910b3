/*
 * Runs the energy commands of the host on small XML models and checks the stored results against
 * values worked out by hand with the same formulas. Each test opens its model, may first edit the
 * XML through TestSupport.Open, and runs a command inside a DialogAnswerer so the command's
 * dialogs get answered. It then reads room and space parameters by element id. The irradiance
 * tests call IsCalculator directly: Init loads the library table for the project's calculation
 * standard, and GetIs then looks up values for a surface or an opening.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using BraviRix.Revit.BuildingEnergy.Analysis;
using BraviRix.Revit.BuildingEnergy.Analysis.EnergyData;
using BuildingEnergyHost;
using Xunit;

namespace BuildingEnergy.Tests
{
    /// <summary>
    /// The rules of the calculation, on the sample house and on the two rooms of TwoRooms.xml:
    /// each has a north wall of 10 m2 with U 0.25 (2.5 W/K) and they share a wall of 10 m2 with
    /// U 1.5 (15 W/K); room 1 is heated to 20 C, outdoors is -10 C.
    /// </summary>
    public class EnergyCalculationTests
    {
        [Fact]
        public void UnheatedRoomTakesTheBalanceTemperatureAndTheHeatedRoomSumsItsFlows()
        {
            var host = new Host(TestSupport.Model("TwoRooms.xml"));
            // The DialogAnswerer answers the dialogs the command opens and is disposed right after
            // the run.
            using (new DialogAnswerer())
                Assert.Equal(Autodesk.Revit.UI.Result.Succeeded, host.Run("cPowerCalculation"));

            // (2.5 * -10 + 15 * 20) / (2.5 + 15) = 15.714 C
            Assert.Equal(15.714286, TestSupport.Value(host, 202, "Teta_it"), 5);
            // 2.5 + 15 W/K; 2.5 * 30 + 15 * (20 - 15.714) = 139.286 W
            Assert.Equal(17.5, TestSupport.Value(host, 201, "Hel"), 5);
            Assert.Equal(139.285714, TestSupport.Value(host, 201, "Pel"), 5);
            Assert.Equal(139.285714, TestSupport.Value(host, 201, "Ph"), 5);
            // Space 301 receives the same 139.29 W as its design heating load, and space 302 gets
            // 0.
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
            // Qh is asserted equal to Qel to four places, so nothing is subtracted from the loss.
            Assert.Equal(668.571429, TestSupport.Value(host, 201, "Qh"), 4);
        }

        [Fact]
        public void VentilationTakesItsDailyHoursOnceAndNeedsAVolumeAndTheSkyLosesHeat()
        {
            // room 1 ventilated mechanically with 100 m3/h, 10 h a day
            var host = TestSupport.Open("TwoRooms.xml", m =>
            {
                // DailyHVACHours of 10 is applied once per day: the expected Qev is 0.3348 * 100 *
                // 30 = 1004.4 W, times 200 days times 10 h, divided by 1000, which gives 2008.8.
                m.Element("ProjectInformation").Add(TestSupport.Parameter("DailyHVACHours", "Number", "10"));
                var elements = m.Elements().Where(e => e.Attribute("id") != null).ToList();
                // Element 20 gets an Rse of 0.04, the value that the sky loss formula below relies
                // on.
                elements.First(e => (int)e.Attribute("id") == 20).Add(TestSupport.Parameter("Rse", "Number", "0.04"));
                // Room 201 is marked for mechanical ventilation and given a supply air flow of 100
                // through the built-in parameter, which the expected value reads as m3/h.
                elements.First(e => (int)e.Attribute("id") == 201).Add(TestSupport.Parameter("MechanicalVentilation1", "YesNo", "1"),
                    new XElement("Parameter", new XAttribute("builtin", "ROOM_SUPPLY_AIR_FLOW_PARAM"), new XAttribute("type", "HVACAirflow"), new XAttribute("value", "100")));
            });
            using (new DialogAnswerer())
                Assert.Equal(Autodesk.Revit.UI.Result.Succeeded, host.Run("cEnergyForSeason"));

            // 0.3348 * 100 m3/h W/K * 30 K, 10 h on each of the 200 days
            Assert.Equal(0.3348 * 100 * 30 * 200 * 10 / 1000, TestSupport.Value(host, 201, "Qev"), 4);
            // no absorbed sunshine on the north wall (alpha 0): the sky takes Rse * U * A * 0.5 * 45 K,
            // U without the outer surface resistance
            Assert.Equal(-0.04 / (1 / 0.25 - 0.04) * 10 * 0.5 * 45, TestSupport.Value(host, 201, "Fi_sop"), 5);

            // air changes from 1 l/s per m2 of floor, for a room whose volume is not computed
            var noVolume = TestSupport.Open("SampleModel.xml", m =>
            {
                TestSupport.SetParameter(m.Element("ProjectInformation"), "ntv", "0");
                m.Element("ProjectInformation").Add(TestSupport.Parameter("ntvp", "Number", "1"));
                m.Elements("Element").First(e => (int)e.Attribute("id") == 202).Elements("Parameter")
                    .First(p => (string)p.Attribute("builtin") == "ROOM_VOLUME").SetAttributeValue("value", "0");
            });
            using (new DialogAnswerer())
                Assert.Equal(Autodesk.Revit.UI.Result.Succeeded, noVolume.Run("cPowerCalculation"));
            // Room 202's volume is forced to 0, so it gets no Hnv. Room 201 keeps its volume and
            // still gets a positive Hnv.
            Assert.Equal(0, TestSupport.Value(noVolume, 202, "Hnv"));
            Assert.True(TestSupport.Value(noVolume, 201, "Hnv") > 0);
        }

        [Fact]
        public void EdgeInsulationLowersTheSlabLossAndABasementFloorTakesItsDepth()
        {
            // slab of 101 (30 m2, 22 m exposed, dt = 0.4 m wall + 2 / 0.3, B' below dt) with
            // horizontal edge insulation 1 m wide, 0.1 m thick, lambda 0.04: d' = (0.1 / 0.04 - 0.1 / 2) * 2
            var insulated = TestSupport.Open("SampleModel.xml", m =>
            {
                var slab = m.Elements("Element").First(e => (int)e.Attribute("id") == 110);
                slab.Add(TestSupport.Parameter("Dh", "Length", "1"), TestSupport.Parameter("d_h", "Length", "0.1"), TestSupport.Parameter("Liamda_h", "Number", "0.04"));
            });
            using (new DialogAnswerer())
                Assert.Equal(Autodesk.Revit.UI.Result.Succeeded, insulated.Run("cPowerCalculation"));
            // Worked numbers: B' = 30 / 11 = 2.727 m, dt = 0.4 + 6.667 = 7.067 m, and d' = (2.5 -
            // 0.05) * 2 = 4.9 m.
            double bPrim = 30 / (0.5 * 22), dt = 0.4 + 2 / 0.3, dPrim = (0.1 / 0.04 - 0.1 / 2) * 2;
            // The edge correction is -2/pi times ln(1/7.067 + 1) - ln(1/11.967 + 1), about -2/pi *
            // 0.052 = -0.033. It is negative because d' is positive.
            double deltaPsi = -2 / Math.PI * (Math.Log(1 / dt + 1) - Math.Log(1 / (dt + dPrim) + 1));
            // Because B' is below dt, the floor U is 2 / (0.457 * 2.727 + 7.067) = 2 / 8.313,
            // about 0.241, plus 2 * deltaPsi / B'.
            double u = 2 / (0.457 * bPrim + dt) + 2 * deltaPsi / bPrim;
            // Hg adds the edge correction over the 22 m exposed perimeter to the 30 m2 floor times
            // U.
            Assert.Equal(30 * u + 22 * deltaPsi, TestSupport.Value(insulated, 201, "Hg"), 5);
            // The insulated loss must stay below the bare slab loss, 30 * 2 / (0.457 B' + dt).
            Assert.True(TestSupport.Value(insulated, 201, "Hg") < 30 * 2 / (0.457 * bPrim + dt));
            // Hge weighs the insulated and the bare edge logarithms by e^(-1/2) = 0.607, with
            // factors 0.37, 22 and 2.
            double weight = Math.Exp(-1 / 2.0);
            Assert.Equal(0.37 * 22 * 2 * ((1 - weight) * Math.Log(2 / (dt + dPrim) + 1) + weight * Math.Log(2 / dt + 1)), TestSupport.Value(insulated, 201, "Hge"), 5);

            // the west wall of 101 under ground (2.7 x 5 m, U 0.25) and the ground 1 m above the slab
            var basement = TestSupport.Open("SampleModel.xml", m =>
            {
                TestSupport.SetParameter(m.Element("ProjectInformation"), "GroundElevation", "1");
                // The surface's name, type and gbxml attribute are all changed so that the whole
                // wall counts as underground.
                var wall = m.Descendants("Surface").First(s => (string)s.Attribute("name") == "W-101-E-W");
                wall.SetAttributeValue("name", "W-101-U-W");
                wall.SetAttributeValue("type", "Underground");
                wall.SetAttributeValue("gbxml", "UndergroundWall");
            });
            using (new DialogAnswerer())
                Assert.Equal(Autodesk.Revit.UI.Result.Succeeded, basement.Run("cPowerCalculation"));
            // The wall term uses the 2.7 m height, 2 / 0.25 = 8 m from the wall's U, and dt kept
            // from the slab case above.
            double uWall = 2 * 2 / (Math.PI * 2.7) * (1 + 0.5 * dt / (dt + 2.7)) * Math.Log(2.7 / (2 / 0.25) + 1);
            // B' = 30 / (0.5 * 5 m of underground wall), z' = 1 m
            bPrim = 30 / (0.5 * 5);
            // Here B' = 30 / 2.5 = 12 m and dt + 0.5 * z' = 7.567 m.
            double uFloor = 2 * 2 / (Math.PI * bPrim + dt + 0.5) * Math.Log(Math.PI * bPrim / (dt + 0.5) + 1);
            // 13.5 m2 of wall (2.7 x 5) and 30 m2 of floor.
            Assert.Equal(13.5 * uWall + 30 * uFloor, TestSupport.Value(basement, 201, "Hg"), 5);
        }

        [Fact]
        public void IrradianceIsLookedUpByOrientationAndTilt()
        {
            var host = TestSupport.SampleHost();
            var calculator = new IsCalculator();
            // Init returns true once it has read the table for the project's standard from the
            // plugin's Library folder.
            Assert.True(calculator.Init(host.UiApp, Path.Combine(Host.PluginFolder, "Library")));

            // The detail model is created inside a transaction that is rolled back, so the
            // document ends unchanged; the wrapper objects built from it are used after that.
            var t = new Transaction(host.Document, "model");
            t.Start();
            var surface = EnergyAnalysisDetailModel.Create(host.Document, new EnergyAnalysisDetailModelOptions()).GetAnalyticalSpaces()[0].GetAnalyticalSurfaces()[0];
            var wall = new agaEnergyAnalysisSurface { EnergyElement = surface, OriginatingElement = host.Document.GetElement(new ElementId(100)), Orientation = "N" };
            var window = new agaEnergyAnalysisOpening { EnergySurface = wall, OriginatingElement = host.Document.GetElement(new ElementId(400)), Orientation = "S" };
            t.RollBack();

            double inclination = 0;
            var type = IsCalculator.ResultType.Undefined;
            // With the first argument 1, the N-facing wall gives 15, typed SOP, and the ref
            // argument sets the inclination to 90.
            Assert.Equal(15, calculator.GetIs(1, wall, ref inclination, ref type));
            Assert.Equal(IsCalculator.ResultType.SOP, type);
            Assert.Equal(90, inclination, 6);
            // The S-facing window gives 90 for argument 6 and is typed SOL.
            Assert.Equal(90, calculator.GetIs(6, window, ref inclination, ref type));
            Assert.Equal(IsCalculator.ResultType.SOL, type);
            // The same wall with orientation T gives 200 for argument 6.
            wall.Orientation = "T";
            Assert.Equal(200, calculator.GetIs(6, wall, ref inclination, ref type));
        }

        [Fact]
        public void IrradianceLookupFailsWithAWarningWithoutItsTable()
        {
            var host = TestSupport.SampleHost();
            string library = Path.Combine(Path.GetTempPath(), "be-empty-library");
            Directory.CreateDirectory(Path.Combine(library, "Normatives", "ISO"));
            // The table file holds only its header line, which Init reports as missing or empty.
            File.WriteAllText(Path.Combine(library, "Normatives", "ISO", "PV_A_Is.txt"), "Orientation\tInclination\n");
            using (new DialogAnswerer())
            {
                // TestSupport.Printed captures the written output, so the warning text can be
                // checked.
                string printed = TestSupport.Printed(() => Assert.False(new IsCalculator().Init(host.UiApp, library)));
                Assert.Contains("The library table for Is is missing or empty.", printed);
            }
            var t = new Transaction(host.Document, "standard");
            t.Start();
            // With the standard set to DIN, Init fails even on the real library. The rollback then
            // restores the project's standard for other tests.
            host.Document.ProjectInformation.LookupParameter("CalculationStandard").Set("DIN");
            Assert.False(new IsCalculator().Init(host.UiApp, Path.Combine(Host.PluginFolder, "Library")));
            t.RollBack();
        }
    }
}
