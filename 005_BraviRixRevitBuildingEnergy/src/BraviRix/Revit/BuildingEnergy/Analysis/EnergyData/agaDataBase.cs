using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;

namespace BraviRix.Revit.BuildingEnergy.Analysis.EnergyData
{
    /// <summary>
    /// An element of the calculated energy model: a surface, an opening or an additional object
    /// of a space. Fields, since the calculation passes them by reference.
    /// </summary>
    public abstract class agaDataBase
    {
        /// <summary>
        /// The model element the analytic element was made from.
        /// </summary>
        public Element OriginatingElement;

        /// <summary>
        /// The orientation code parsed from the analytic element's name (N, S, E, W..., T for
        /// horizontal).
        /// </summary>
        public string Orientation;
    }

    public class agaEnergyAnalysisSurface : agaDataBase
    {
        public EnergyAnalysisSurface EnergyElement;
    }

    public class agaEnergyAnalysisOpening : agaDataBase
    {
        public EnergyAnalysisOpening EnergyElement;

        /// <summary>
        /// The surface the opening lies in.
        /// </summary>
        public agaEnergyAnalysisSurface EnergySurface;
    }
}
