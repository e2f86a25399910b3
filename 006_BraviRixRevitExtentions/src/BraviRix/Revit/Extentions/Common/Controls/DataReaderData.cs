using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace BraviRix.Revit.Extentions.Common.Controls
{
    /// <summary>
    /// A library table file: tab-separated, a header row of column names, then the rows. A column
    /// whose every value is a number (invariant culture) is read as double, any other as text.
    /// </summary>
    public class DataReaderData
    {
        private readonly List<string> _header = new List<string>();
        private readonly List<string[]> _rows = new List<string[]>();

        public DataReaderData(Document doc, string fullFileName)
        {
            FullFileName = fullFileName;
            if (!File.Exists(fullFileName))
                return;
            string[] lines = File.ReadAllLines(fullFileName).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).ToArray();
            if (lines.Length == 0)
                return;
            _header.AddRange(lines[0].Split('\t').Select(h => h.Trim()));
            foreach (string line in lines.Skip(1))
                _rows.Add(line.Split('\t').Select(v => v.Trim()).ToArray());
            goodFormat = _header.All(h => h.Length > 0) && _header.Distinct().Count() == _header.Count && _rows.All(r => r.Length == _header.Count);
        }

        public string FullFileName { get; }

        /// <summary>
        /// True when the file has a header of distinct names and every row has one value a column.
        /// </summary>
        public bool goodFormat;

        public DataTable ToDataTable(Document doc)
        {
            if (!goodFormat)
                return null;
            var table = new DataTable(Path.GetFileNameWithoutExtension(FullFileName));
            for (int c = 0; c < _header.Count; c++)
            {
                bool numeric = _rows.All(r => double.TryParse(r[c], NumberStyles.Float, CultureInfo.InvariantCulture, out _));
                table.Columns.Add(_header[c], numeric && _rows.Count > 0 ? typeof(double) : typeof(string));
            }
            foreach (string[] row in _rows)
            {
                DataRow dataRow = table.NewRow();
                for (int c = 0; c < _header.Count; c++)
                    dataRow[c] = table.Columns[c].DataType == typeof(double) ? (object)double.Parse(row[c], CultureInfo.InvariantCulture) : row[c];
                table.Rows.Add(dataRow);
            }
            return table;
        }

        public static class FileNameInfoData
        {
            /// <summary>
            /// The file in the folder whose name is the prefix and the parameter name, optionally
            /// followed by "_" and a description; null when there is none.
            /// </summary>
            public static string GetFileNameByCalculationParameterName(string directory, string searchPattern, string prefix, string parameterName)
            {
                if (!Directory.Exists(directory))
                    return null;
                string stem = prefix + parameterName;
                return Directory.GetFiles(directory, searchPattern).OrderBy(f => f)
                    .FirstOrDefault(f =>
                    {
                        string name = Path.GetFileNameWithoutExtension(f);
                        return name == stem || name.StartsWith(stem + "_", StringComparison.Ordinal);
                    });
            }
        }
    }
}
