/*
 * Builds an Excel 2003 XML spreadsheet in memory from a DataTable and writes it to a file under
 * the application-data folder. A header row of column names comes first, then one row per data
 * row, with each cell typed from its value.
 */
using System;
using System.Data;
using System.Globalization;
using System.Security;
using System.Text;
using System.Windows.Forms;
using BraviRix.Revit.Extentions.Utilities;
using BraviRix.Utilities.AppDomainUtils;

namespace BraviRix.Revit.Extentions.Export
{
    public static class Excel
    {
        /// <summary>
        /// Writes the table as an Excel workbook (XML spreadsheet) under the AppData folder and
        /// says where. Returns the file's path.
        /// </summary>
        public static string ExportToExcel(DataTable table)
        {
            string path = ApplicationData.GetFileName("BuildingEnergyResults.xml", ApplicationData.FileExistsAction.DeleteOrAddIndex);
            var xml = new StringBuilder();
            xml.AppendLine("<?xml version=\"1.0\"?>");
            // This processing instruction lets Windows open the .xml file in Excel rather than as
            // plain XML.
            xml.AppendLine("<?mso-application progid=\"Excel.Sheet\"?>");
            xml.AppendLine("<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">");
            xml.AppendLine("<Worksheet ss:Name=\"Results\"><Table>");
            xml.Append("<Row>");
            foreach (DataColumn column in table.Columns)
                xml.Append("<Cell><Data ss:Type=\"String\">" + SecurityElement.Escape(column.ColumnName) + "</Data></Cell>");
            xml.AppendLine("</Row>");
            foreach (DataRow row in table.Rows)
            {
                xml.Append("<Row>");
                foreach (DataColumn column in table.Columns)
                {
                    object value = row[column];
                    // Only double and int are written as numbers; decimal, float, long and DBNull
                    // become strings, and DBNull becomes empty text. The invariant culture writes
                    // 2.5 with a point, whatever the locale.
                    bool number = value is double || value is int;
                    string text = number ? Convert.ToString(value, CultureInfo.InvariantCulture) : SecurityElement.Escape(Convert.ToString(value));
                    xml.Append("<Cell><Data ss:Type=\"" + (number ? "Number" : "String") + "\">" + text + "</Data></Cell>");
                }
                xml.AppendLine("</Row>");
            }
            xml.AppendLine("</Table></Worksheet></Workbook>");
            // WriteAllText writes UTF-8 without a byte-order mark, which matches the declaration
            // above because it names no encoding.
            System.IO.File.WriteAllText(path, xml.ToString());
            MessageBoxUtilities.ShowText(path, MessageBoxIcon.Information);
            return path;
        }
    }
}
