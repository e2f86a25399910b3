/*
 * Runs the start-up commands of the host. cAbout must set up the app domain and show the about
 * box, whose licence button appears when LicencingManager.ShowLicButton is set. cEHelp and
 * commandUpdate must open their built-in addresses unless parameters of the current component
 * override them.
 */
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using BraviRix.Revit.BuildingEnergy;
using BraviRix.Revit.Extentions.Licencing;
using BraviRix.Utilities.AppDomainUtils;
using BuildingEnergyHost;
using Xunit;

namespace BuildingEnergy.Tests
{
    public class StartJobsTests
    {
        [Fact]
        public void AboutSetsUpTheAppDomainAndShowsTheAboutBoxWithTheLicenceButton()
        {
            var host = TestSupport.SampleHost();
            bool licenceButton = false;
            LicencingManager.ShowLicButton = true;
            // The callback checks each form it meets for the licence button and returns false.
            using (var user = new DialogAnswerer(f => { licenceButton = f.Controls.Find("buttonLicence", true).Any(); return false; }))
            {
                Assert.Equal(Result.Succeeded, host.Run("cAbout"));
                Assert.Contains("About Building Energy", user.Seen);
            }
            // ShowLicButton is static, so it is reset to keep later tests unaffected.
            LicencingManager.ShowLicButton = false;
            Assert.True(licenceButton);
            Assert.Equal("ToolsForRevit", ConfigAppDomain.GetValue("ApplicationData_ProductC18", ""));
            Assert.Equal(BraviRix.Revit.BuildingEnergy.Commands.cEHelp.GetHelpURL(), ConfigAppDomain.GetHelpUrl());
            Assert.Equal("en", Ac.Mui.Localization.Language);
        }

        [Fact]
        public void HelpAndUpdateOpenTheBuiltInAddressUnlessTheComponentOverridesIt()
        {
            var host = TestSupport.SampleHost();
            Assert.Contains("open http://www.vendor.example/products/bim-solutions/building-energy/e-help", TestSupport.Printed(() => host.Run("cEHelp")));
            Assert.Contains("open http://www.plugin-store.example/Building-Energy-download-page-001/", TestSupport.Printed(() => host.Run("commandUpdate")));

            var parameters = CurrentComponent.Component.Parameters;
            parameters.Add(new Ac.Products.ComponentParameter { Key = "EHelpUrl", Value = "http://help.example/local" });
            // An empty UpdateUrl still overrides the built-in address, giving an empty update URL.
            parameters.Add(new Ac.Products.ComponentParameter { Key = "UpdateUrl", Value = "" });
            try
            {
                Assert.Contains("open http://help.example/local", TestSupport.Printed(() => host.Run("cEHelp")));
                Assert.Equal("", BraviRix.Revit.BuildingEnergy.Commands.commandUpdate.GetUpdateURL());
            }
            finally
            {
                // The removal sits in finally because the component is static, so a failed assert
                // cannot leave the overrides behind for other tests.
                parameters.RemoveAll(p => p.Key == "EHelpUrl" || p.Key == "UpdateUrl");
            }
        }
    }
}
