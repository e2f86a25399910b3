using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BraviRix.Revit.Extentions.Utilities
{
    public static class MyCSV
    {
        /// <summary>
        /// Reads a tab-separated file with a header row: one dictionary a row, keyed by column.
        /// Null when the file is missing or lacks one of the required columns.
        /// </summary>
        public static List<Dictionary<string, object>> ReadFile(string path, List<string> requiredColumns)
        {
            if (!File.Exists(path))
                return null;
            string[] lines = File.ReadAllLines(path).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).ToArray();
            if (lines.Length == 0)
                return null;
            string[] header = lines[0].Split('\t').Select(h => h.Trim()).ToArray();
            if (requiredColumns.Any(c => !header.Contains(c)))
                return null;
            var rows = new List<Dictionary<string, object>>();
            foreach (string line in lines.Skip(1))
            {
                string[] values = line.Split('\t');
                var row = new Dictionary<string, object>();
                for (int i = 0; i < header.Length; i++)
                    row[header[i]] = i < values.Length ? values[i].Trim() : "";
                rows.Add(row);
            }
            return rows;
        }
    }
}
