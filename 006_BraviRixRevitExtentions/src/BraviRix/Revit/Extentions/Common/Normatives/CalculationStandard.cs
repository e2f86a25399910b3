using System;
using System.Data;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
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
        /// The full path of the library folder of the project's standard, which must exist; null
        /// when the project names none or the folder is missing.
        /// </summary>
        public static string GetStandardLibraryPath(Document doc, string libraryLocation)
        {
            string normatives = GetNormativeLibraryPath(libraryLocation);
            string folder = GetDirectory(doc, normatives, true, true);
            return folder == null ? null : Path.Combine(normatives, folder);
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

    /// <summary>
    /// The normative tables of the project's standard in the library.
    /// </summary>
    public class NormativeData
    {
        /// <summary>
        /// Prefix of the tables of monthly values: one row, columns name01 to name12.
        /// </summary>
        public static string PV_A_FileNamePrefix = "PV_A_";

        /// <summary>
        /// Prefix of the tables of calculation parameters offered for the project information.
        /// </summary>
        public static string CP_FileNamePrefix = "CP_";

        private readonly Document _document;
        private readonly string _directory;
        private DataTable _table;
        private string _parameterName;

        public NormativeData(UIApplication uiApp, string libraryLocation)
        {
            _document = uiApp.ActiveUIDocument.Document;
            _directory = CalculationStandard.GetStandardLibraryPath(_document, libraryLocation);
        }

        /// <summary>
        /// The monthly table of the parameter; null when it is missing, unreadable or has not
        /// exactly one row.
        /// </summary>
        public static NormativeData Init_PV_A(UIApplication uiApp, string libraryLocation, string parameterName)
        {
            var data = new NormativeData(uiApp, libraryLocation);
            data._parameterName = parameterName;
            data._table = data.GetDataTableByCalculationParameterName(PV_A_FileNamePrefix, parameterName);
            if (data._table == null || data._table.Rows.Count != 1 || !data._table.Columns.Contains(parameterName + "01"))
                return null;
            return data;
        }

        /// <summary>
        /// The value of the month, 1 to 12.
        /// </summary>
        public double GetMonthValue(int month)
        {
            return Convert.ToDouble(_table.Rows[0][_parameterName + string.Format("{0:00}", month)], System.Globalization.CultureInfo.InvariantCulture);
        }

        public string GetFileNameByCalculationParameterName(string prefix, string parameterName)
        {
            if (_directory == null) return null;
            return Controls.DataReaderData.FileNameInfoData.GetFileNameByCalculationParameterName(_directory, "*.txt", prefix, parameterName);
        }

        public DataTable GetDataTableByCalculationParameterName(string prefix, string parameterName)
        {
            string file = GetFileNameByCalculationParameterName(prefix, parameterName);
            return file == null ? null : new Controls.DataReaderData(_document, file).ToDataTable(_document);
        }
    }
}
