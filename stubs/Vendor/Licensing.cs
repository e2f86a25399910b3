// Stand-in for the licensing client: it always refuses, so a protected tool never starts.
using System;
using System.Windows.Forms;

namespace BraviRix.Revit.NetworkLicense.SoftwarePotentialTools
{
    public static class Hellper
    {
        public const string Refusal = "No licence is available for this tool.";

        public static void VerifyStoresInitializedNL() { }

        public static void InitializeSharedLicenseStorageNL() { }

        public static void LaunchProtectedToolNL(Action startMethod, Action<string> showMessage)
        {
            showMessage(Refusal);
        }

        public static bool LaunchProtectedToolNL(Func<bool> startMethod, Action<string> showMessage)
        {
            showMessage(Refusal);
            return false;
        }
    }
}

namespace BraviRix.Revit.NetworkLicense.SoftwarePotentialTools.Forms
{
    public class LicenceDialog : Form
    {
        public LicenceDialog(string name, string text)
        {
            Name = name;
            Text = text;
            Controls.Add(new Label { Dock = DockStyle.Fill, Text = Hellper.Refusal });
            var close = new Button { Name = "buttonClose", Text = "Close", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            Controls.Add(close);
            CancelButton = close;
        }

        public new bool? ShowDialog()
        {
            return base.ShowDialog() == DialogResult.OK;
        }
    }

    public class ConfigurationDialog : LicenceDialog
    {
        public ConfigurationDialog() : base("ConfigurationDialog", "Network licence configuration") { }
    }

    public class CheckoutDialog : LicenceDialog
    {
        public CheckoutDialog() : base("CheckoutDialog", "Licence check-out") { }
    }
}

namespace BraviRix.Revit.NetworkLicense.SoftwarePotentialTools.Mui { internal static class NamespaceMarker { } }
namespace Tallenex.Products { internal static class NamespaceMarker { } }
namespace RevitUtils { internal static class NamespaceMarker { } }
