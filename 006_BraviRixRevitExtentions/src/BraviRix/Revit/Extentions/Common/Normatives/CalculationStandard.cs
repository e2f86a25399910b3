using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using BraviRix.ElementUtils;

namespace BraviRix.Revit.Extentions.Common.Normatives
{
    /// <summary>
    /// The standard (STR, DIN, ISO...) the project is calculated by, and its folder of normative
    /// tables in the library.
    /// </summary>
    public static class CalculationStandard
    {
        public const string CalculationStandard_ParameterName = "CalculationStandard";

        private const string NormativesFolder = "Normatives";

        public static string GetNormativeLibraryPath(string libraryLocation)
        {
            return Path.Combine(libraryLocation, NormativesFolder);
        }

        /// <summary>
        /// The folder of the standard the project information names: the whole name, or its first
        /// word when allowed; null when the project names none, or when the folder must exist and
        /// does not.
        /// </summary>
        public static string GetDirectory(Document doc, string normativeLibraryPath, bool mustExist, bool allowFirstWord, bool ignoreCase = false)
        {
            string standard = doc.ProjectInformation.GetParameterValueString(CalculationStandard_ParameterName);
            if (string.IsNullOrWhiteSpace(standard))
                return null;
            standard = standard.Trim();
            var candidates = allowFirstWord ? new[] { standard, standard.Split(' ')[0] } : new[] { standard };
            if (!mustExist)
                return candidates[0];
            if (!Directory.Exists(normativeLibraryPath))
                return null;
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            var folders = Directory.GetDirectories(normativeLibraryPath).Select(Path.GetFileName).ToList();
            return candidates.Select(c => folders.FirstOrDefault(f => string.Equals(f, c, comparison))).FirstOrDefault(f => f != null);
        }
    }

    public class NormativeData
    {
        /// <summary>
        /// Prefix of the tables of monthly values (one row, columns name01..name12 or per row).
        /// </summary>
        public static string PV_A_FileNamePrefix = "PV_A_";

        /// <summary>
        /// Prefix of the tables of calculation parameters offered for the project information.
        /// </summary>
        public static string CP_FileNamePrefix = "CP_";
    }
}
