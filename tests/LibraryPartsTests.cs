/*
 * Checks shared library parts: the per-user application data store (file naming, XML round trips,
 * renaming and library path entries), the app domain settings, the swing direction config and the
 * licence gate. The constructor runs before each test and sets up the app domain with a language,
 * a folder name, a product and a help address. ApplicationData builds its paths from these, as the
 * path check below shows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using BraviRix.Revit.Extentions.Common.Controls.SwingDirection.Config;
using BraviRix.Revit.Extentions.Licencing;
using BraviRix.Utilities.AppDomainUtils;
using BuildingEnergyHost;
using Xunit;

namespace BuildingEnergy.Tests
{
    public class LibraryPartsTests
    {
        public LibraryPartsTests()
        {
            ConfigAppDomain.InitAppDomain("en", "ToolsForRevitTests", "BuildingEnergy", "http://help.example");
        }

        [Fact]
        public void ApplicationDataNamesAFreeFileOrClearsTheOldOneAsAsked()
        {
            // Delete returns the path and removes any file there; writing "old" makes the next
            // calls find an existing file.
            string path = ApplicationData.GetFileName("Logs\\a.xml", ApplicationData.FileExistsAction.Delete);
            File.WriteAllText(path, "old");
            // None returns the same path even though the file exists.
            Assert.Equal(path, ApplicationData.GetFileName("Logs\\a.xml", ApplicationData.FileExistsAction.None));
            // Because a.xml is taken, AddIndex appends 1 to the base name, giving a1.xml.
            Assert.EndsWith("a1.xml", ApplicationData.GetFileName("Logs\\a.xml", ApplicationData.FileExistsAction.AddIndex));
            // Here DeleteOrAddIndex deletes the old file and returns the original path, as the
            // File.Exists check confirms.
            Assert.Equal(path, ApplicationData.GetFileName("Logs\\a.xml", ApplicationData.FileExistsAction.DeleteOrAddIndex));
            Assert.False(File.Exists(path));
            Assert.Contains("ToolsForRevitTests", path);
        }

        [Fact]
        public void ApplicationDataRoundTripsXmlAndGivesNullForAMissingFile()
        {
            ApplicationData.SerializeXml(new List<string> { "a", "b" }, "roundtrip.xml");
            Assert.Equal(new[] { "a", "b" }, (List<string>)ApplicationData.DeserializeXml(typeof(List<string>), "roundtrip.xml"));
            // A missing file gives null rather than an exception.
            Assert.Null(ApplicationData.DeserializeXml(typeof(List<string>), "missing-file.xml", true));
        }

        [Fact]
        public void ApplicationDataRenamesAFileAndLosesNoneOnAFailedOrEmptyRename()
        {
            ApplicationData.SerializeXml(new List<string> { "a" }, "rename.xml");
            ApplicationData.SerializeXml(new List<string> { "b" }, "renamed.xml");
            // Renaming onto an existing name replaces that file: renamed.xml then holds a, and
            // rename.xml is gone.
            ApplicationData.RenameFile("rename.xml", "renamed.xml");
            Assert.Equal(new[] { "a" }, (List<string>)ApplicationData.DeserializeXml(typeof(List<string>), "renamed.xml"));
            Assert.Null(ApplicationData.DeserializeXml(typeof(List<string>), "rename.xml"));

            // Renaming a file that no longer exists, and renaming a file onto itself, both leave
            // renamed.xml and its content as they were.
            ApplicationData.RenameFile("rename.xml", "renamed.xml");
            ApplicationData.RenameFile("renamed.xml", "renamed.xml");
            Assert.Equal(new[] { "a" }, (List<string>)ApplicationData.DeserializeXml(typeof(List<string>), "renamed.xml"));
        }

        [Fact]
        public void LibraryPathsAreStoredUnderTheT4BPrefixAndRemovedInEveryForm()
        {
            var app = new UIControlledApplication(new ControlledApplication());
            app.ControlledApplication.SetLibraryPaths(new Dictionary<string, string> { { "T4R Energy", "/old" }, { "Other", "/o" } });
            // The old T4R-prefixed entry is replaced by one under the T4B prefix, while the
            // entries of other tools stay.
            ApplicationData.SetLibraryPaths(app, "Energy", "/lib");
            Assert.Equal(new[] { "Other", "T4B Energy" }, app.ControlledApplication.GetLibraryPaths().Keys.OrderBy(k => k));
            Assert.Equal("/lib", app.ControlledApplication.GetLibraryPaths()["T4B Energy"]);
            // Removal takes out the entry for the name under either prefix, leaving only Other.
            ApplicationData.RemoveFromLibraryPath(app, "Energy");
            Assert.Equal(new[] { "Other" }, app.ControlledApplication.GetLibraryPaths().Keys);
        }

        [Fact]
        public void ConfigAppDomainFindsTheHelpAddressThroughTheAppGuid()
        {
            var component = new Ac.Products.Component();
            // A component without an AppGuid parameter gives an empty help address.
            Assert.Equal("", ConfigAppDomain.GetHelpAdress(component));
            component.Parameters.Add(new Ac.Products.ComponentParameter { Key = "AppGuid", Value = "G1" });
            // The help address is found under the key made of the AppGuid value followed by
            // HelpUrl.
            ConfigAppDomain.SetValue("G1HelpUrl", "http://g1.example/help");
            Assert.Equal("http://g1.example/help", ConfigAppDomain.GetHelpAdress(component));
            // A blank language is not kept: GetDesiredLanguage returns en even when given de.
            ConfigAppDomain.SetDesiredLanguage(" ");
            Assert.Equal("en", ConfigAppDomain.GetDesiredLanguage("de"));
        }

        [Fact]
        public void SwingDirectionSettingsRoundTripAndDefaultToTheLocalizedMarks()
        {
            // A new, unique parameter name gives no saved settings, so Load applies the defaults,
            // with MarkLeft as Left under the en language.
            var fresh = SDConfig.Load("Doors", "Mark" + Guid.NewGuid().ToString("N"));
            Assert.Equal("Left", fresh.MarkLeft);
            Assert.False(fresh.InversedSwingDirection);

            fresh.InversedSwingDirection = true;
            fresh.MarkRight = "R";
            fresh.Save();
            // Loading with the same parameter name reads back what Save stored.
            var loaded = SDConfig.Load("Doors", fresh.ParameterName);
            Assert.True(loaded.InversedSwingDirection);
            Assert.Equal("R", loaded.MarkRight);
        }

        [Fact]
        public void ProtectedToolsDoNotStartWithoutALicenceAndTheWarningShows()
        {
            bool started = false;
            using (var user = new DialogAnswerer())
            {
                string printed = TestSupport.Printed(() =>
                {
                    // Without a licence, neither launch form runs its action, and the function
                    // form returns false.
                    LicencingManager.LaunchProtectedTool(() => started = true);
                    Assert.False(LicencingManager.LaunchProtectedToolFunction(() => started = true));
                });
                Assert.Contains("No licence", printed);
                // When answered by DialogAnswerer, the configuration dialog does not return true.
                Assert.False(LicencingManager.ShowNetworkLicenceConfigurationDialog() == true);
                LicencingManager.ShowCheckOutDialog();
                // Seen records the dialogs shown, proving that both licence dialogs were opened.
                Assert.Contains("Network licence configuration", user.Seen);
                Assert.Contains("Licence check-out", user.Seen);
            }
            Assert.False(started);
        }
    }
}
