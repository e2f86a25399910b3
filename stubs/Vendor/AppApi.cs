// Stand-in for the maker's framework: the command interface the maker's host loads.
using Autodesk.Revit.UI;

namespace Ac.AppApi.Controllers.Interfaces
{
    public interface ISmartRevitAppWithResult : IExternalCommand
    {
        Result Start(UIApplication uiApp);
    }
}

namespace Ac
{
    /// <summary>The analytic surface types the maker's framework names, as the host's surface types.</summary>
    public static class AnalyticalSurfaceTypes
    {
        public const Autodesk.Revit.DB.Analysis.EnergyAnalysisSurfaceType ExtWall = Autodesk.Revit.DB.Analysis.EnergyAnalysisSurfaceType.ExteriorWall;
        public const Autodesk.Revit.DB.Analysis.EnergyAnalysisSurfaceType Roof = Autodesk.Revit.DB.Analysis.EnergyAnalysisSurfaceType.Roof;
    }
}
