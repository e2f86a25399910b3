// Stand-in for the maker's framework: localization. Keys are looked up in the plug-in's own
// English string table, the embedded resource "Localization.resources" of a loaded assembly.
using System;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Windows.Forms;

namespace Ac.Mui
{
    public static class Localization
    {
        private static ResourceManager table;

        public static string Language { get; set; } = "en";

        private static ResourceManager Table
        {
            get
            {
                if (table == null)
                {
                    var owner = AppDomain.CurrentDomain.GetAssemblies()
                        .FirstOrDefault(a => !a.IsDynamic && a.GetManifestResourceNames().Contains("Localization.resources"));
                    if (owner != null) table = new ResourceManager("Localization", owner);
                }
                return table;
            }
        }

        /// <summary>The text of the key, formatted with the arguments when there are any; "" for a missing key.</summary>
        public static string GetString(string key, params object[] args)
        {
            string text = string.IsNullOrEmpty(key) ? null : Table?.GetString(key, CultureInfo.InvariantCulture);
            if (text == null) return "";
            return args != null && args.Length > 0 ? string.Format(text, args) : text;
        }

        /// <summary>Sets the text of the control and its children whose names are keys of the table.</summary>
        public static void SetControlsText(Control control)
        {
            string text = GetString(control.Name);
            if (text != "") control.Text = text;
            foreach (Control child in control.Controls) SetControlsText(child);
        }
    }
}

namespace Ac.Mui.Utils
{
    public static class Culture
    {
        private static readonly CultureInfo original = CultureInfo.CurrentCulture;
        private static readonly CultureInfo originalUI = CultureInfo.CurrentUICulture;

        public static void ResetCurrentCultureToOriginal()
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = original;
            System.Threading.Thread.CurrentThread.CurrentUICulture = originalUI;
        }
    }
}
