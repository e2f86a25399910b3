/*
 * Static entry point for network licensing: it opens the configuration and checkout dialogs, sets
 * up and checks the shared license storage, and runs tool actions through Hellper's protected
 * launch. Both launch methods pass ShowMSG to Hellper as their message callback.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using BraviRix.Revit.Extentions.Utilities;
using BraviRix.Revit.NetworkLicense.SoftwarePotentialTools;
using BraviRix.Revit.NetworkLicense.SoftwarePotentialTools.Forms;
using BraviRix.Revit.NetworkLicense.SoftwarePotentialTools.Mui;
using Tallenex.Products; 

namespace BraviRix.Revit.Extentions.Licencing
{
    public static class LicencingManager
    {
        public static bool ShowLicButton;
        /// <summary>
        /// Passes the dialog's nullable result back unchanged.
        /// </summary>
        public static  bool? ShowNetworkLicenceConfigurationDialog()
        {
            var dialog = new ConfigurationDialog();
            return dialog.ShowDialog();
        }

        public static void CheckInitalized()
        {
            Hellper.VerifyStoresInitializedNL();
        }
        public static void InitalizeSharedStorage()
        {
            Hellper.InitializeSharedLicenseStorageNL();
        }

        public static void ShowCheckOutDialog()
        {
            var dialog = new CheckoutDialog();
            dialog.ShowDialog();
        }

        /// <summary>
        /// Shows the message with an exclamation icon; both launch methods hand this method to
        /// Hellper.
        /// </summary>
        public static void ShowMSG(string message) {

            MessageBoxUtilities.ShowMessage1(message, MessageBoxIcon.Exclamation, true, false);
        }
        public static void LaunchProtectedTool(Action startMethod)
        {
            Hellper.LaunchProtectedToolNL(startMethod, ShowMSG);
        }

        public static void ReleaseNetworkLicense()
        {
        }

        /// <summary>
        /// Like LaunchProtectedTool, but takes a function and returns the bool that Hellper
        /// returns.
        /// </summary>
        public static bool LaunchProtectedToolFunction(Func<bool> startMethod)
        {
            return Hellper.LaunchProtectedToolNL(startMethod, ShowMSG);
        }
    }
}
