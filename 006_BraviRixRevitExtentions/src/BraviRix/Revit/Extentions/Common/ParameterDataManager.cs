using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.UI;
using BraviRix.Revit.Extentions.Common.Normatives;
using BraviRix.Utilities.AppDomainUtils;

namespace BraviRix.Revit.Extentions.Common
{
    /// <summary>
    /// Help texts of the calculation's parameters: the descriptions of the standard's shared
    /// parameter file (TransmitionBuiltInParameters.txt).
    /// </summary>
    public class ParameterDataManager
    {
        private readonly Dictionary<string, string> _descriptions = new Dictionary<string, string>();

        public static ParameterDataManager Init(UIApplication uiApp)
        {
            var manager = new ParameterDataManager();
            string folder = CalculationStandard.GetStandardLibraryPath(uiApp.ActiveUIDocument.Document, ConfigAppDomain.GetComponentLibaryPath());
            string file = folder == null ? null : Path.Combine(folder, "TransmitionBuiltInParameters.txt");
            if (file != null && File.Exists(file))
            {
                foreach (string[] f in File.ReadAllLines(file).Select(l => l.Split('\t')).Where(f => f[0] == "PARAM" && f.Length > 7))
                    manager._descriptions[f[2]] = f[7];
            }
            return manager;
        }

        /// <summary>
        /// The parameter's help text; the category is named for texts that differ by category.
        /// </summary>
        public string GetToolTip(string parameterName, string builtInCategoryName)
        {
            string text;
            return _descriptions.TryGetValue(parameterName, out text) ? text : "";
        }
    }
}
