/*
 * Loads the psi table from the plugin's Library folder through LoadPsiValuesList, which keys
 * values by group, subgroup, row and column. It then filters the groups by energy categories and
 * attaches list images. The second test runs Load on a temporary folder twice, first without the
 * table file and then with a one-row file, and expects null and the same warning both times.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BraviRix.Revit.Extentions.Common;
using BraviRix.Revit.Extentions.Energy.PsiValues;
using BuildingEnergyHost;
using Xunit;

namespace BuildingEnergy.Tests
{
    public class PsiValuesTests
    {
        private static readonly string Library = Path.Combine(Host.PluginFolder, "Library");

        [Fact]
        public void PsiTableIsReadByGroupSubgroupRowAndColumnThenFilteredAndIllustrated()
        {
            var cats = "W C O R".Split(' ').Select(c => new TextWithFilter(c)).ToList();
            PsiValues psi = LoadPsiValuesList.Load(cats, Library);

            Assert.Equal(new[] { "1", "2", "3" }, psi.Groups.Keys);
            var corner = (PsiValueSubGroupU1)psi.Groups["1"].SubGroups["1"];
            Assert.Equal(3, corner.Values.Count);
            // Subgroup 1.1 keys each value by a row made of the text 0.25 and the number 0.4.
            Assert.Equal(0.04m, corner.Values[new PsiValueRow("0.25", 0.4m)]);
            Assert.Equal(new[] { cats[0], cats[1] }, psi.Groups["1"].SubGroups["2"].EnergyCats);
            Assert.Equal(2, psi.Groups["1"].SubGroups["2"].WallTypeId);
            var reveal = (PsiValueSubGroupU1U2)psi.Groups["2"].SubGroups["1"];
            // Subgroup 2.1 adds a column level under each row; here column 1.4 gives 0.05.
            Assert.Equal(0.05m, reveal.Values[new PsiValueRow("0.25", 0.1m)][new PsiValueColumn("1.4")]);

            // Filtering by category O keeps only group 2, and the subgroup records which category
            // it matched.
            LoadPsiValuesList.FilterByEnergyCats(ref psi, new List<TextWithFilter> { cats[2] });
            Assert.Equal(new[] { "2" }, psi.Groups.Keys);
            Assert.Equal(new[] { cats[2] }, psi.Groups["2"].SubGroups["1"].FilteredByEnergyCats);

            LoadPsiValuesList.LoadImages(ref psi, Library);
            Assert.Equal("2.1", psi.Groups["2"].SubGroups["1"].ListItemKey);
            // ListItemKey joins the group and subgroup numbers with a dot, and the large image is
            // 32 pixels wide.
            Assert.Equal(32, psi.Groups["2"].SubGroups["1"].ListItemLargeImage.Width);
        }

        [Fact]
        public void MissingPsiTableOrColumnWarnsAndGivesNothing()
        {
            string folder = Path.Combine(Path.GetTempPath(), "be-psi-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (bool withTable in new[] { false, true })
            {
                if (withTable)
                    File.WriteAllLines(Path.Combine(folder, "EnergyPsiValues.txt"), new[] {
                        "GroupNr\tGroupTitle\tSubGroupNr\tParameter\tEnergyGroups\td1\tU1",
                        "1\tCorner\t1\tPsi\tW\t0.3\t0.25" });
                string printed;
                using (new DialogAnswerer())
                    printed = TestSupport.Printed(() => Assert.Null(LoadPsiValuesList.Load(new List<TextWithFilter>(), folder)));
                Assert.Contains("EnergyPsiValues.txt is missing or empty.", printed);
            }
        }
    }
}
