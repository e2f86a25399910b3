/*
 * Holds static names shared by the analysis code: XML file names for the parameter and grouping
 * settings of the general analysis and of spaces, surfaces and openings, plus one field name.
 */
namespace BraviRix.Revit.BuildingEnergy.Analysis
{
    public class GlobalConstantsAnalysis
    {
        public static string ParametersAnalysis = "Analysis_Parameters.xml";
        public static string GroupingAnalysis = "Analysis_Grouping.xml";
        /// <summary>
        /// Unlike the other members, this holds a field name rather than a file name; all members
        /// are assignable statics, not constants.
        /// </summary>
        public static string Field_EnergyAnalysisObject = "AGAElementHIDEnergyAnalysisObject";
        public static string ParametersAnalysis_Space = "AnalysisSpace_Parameters.xml";
        public static string GroupingAnalysis_Space = "AnalysisSpace_Grouping.xml";
        public static string ParametersAnalysis_Surface = "AnalysisSurface_Parameters.xml";
        public static string GroupingAnalysis_Surface = "AnalysisSurface_Grouping.xml";
        public static string ParametersAnalysis_Opening = "AnalysisOpening_Parameters.xml";
        public static string GroupingAnalysis_Opening = "AnalysisOpening_Grouping.xml";

    }
}
