// Stand-in for the maker's framework: the command interface the maker's host loads.
using Autodesk.Revit.UI;

namespace Ac.AppApi.Controllers.Interfaces
{
    public interface ISmartRevitAppWithResult : IExternalCommand
    {
        Result Start(UIApplication uiApp);
    }
}
