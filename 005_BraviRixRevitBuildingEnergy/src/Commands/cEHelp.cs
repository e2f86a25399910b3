/*
 * Opens the help link through HttpLinkLauncher, using the address from GetHelpURL, which cAbout
 * also calls. Start always reports Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.AppApi.Controllers.Interfaces;
using Ac.Gui.Controls;

namespace BraviRix.Revit.BuildingEnergy.Commands
{
	[Regeneration(RegenerationOption.Manual)]
	[Transaction(TransactionMode.Manual)]
	public class cEHelp : ISmartRevitAppWithResult
	{       
		public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
		{
			return Start(commandData.Application);    
        }

		public Result Start(UIApplication UiApp)
		{
			HttpLinkLauncher.OpenLink(GetHelpURL());

			return Result.Succeeded;
		}

		/// <summary>
		/// A built-in address is the default. A non-null "EHelpUrl" value among the current
		/// component's parameters replaces it, even when that value is an empty string. GetValue is
		/// called twice, once to test the value and once to read it.
		/// </summary>
		public static string GetHelpURL()
		{
			string url = "http://www.vendor.example/products/bim-solutions/building-energy/e-help";
			if ((CurrentComponent.Component.Parameters.GetValue("EHelpUrl") != null))
				url = CurrentComponent.Component.Parameters.GetValue("EHelpUrl");
			return url;
		}
	}
}
