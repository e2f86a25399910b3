using System.Windows.Forms;
using BraviRix.Revit.Extentions.Utilities;

namespace BraviRix.Revit.BuildingEnergy
{
    public static class UtilitiesBE
    {
        /// <summary>
        /// Shows the localized message of the key, formatted with the arguments.
        /// </summary>
        public static void ShowMessage(string key, params string[] args)
        {
            MessageBoxUtilities.ShowText(Ac.Mui.Localization.GetString(key, args), MessageBoxIcon.Warning);
        }

        public static void ShowText(string text)
        {
            MessageBoxUtilities.ShowText(text, MessageBoxIcon.Information);
        }
    }
}
