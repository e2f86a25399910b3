/*
 * Revit command that opens the update link through HttpLinkLauncher and always returns Succeeded.
 * GetUpdateURL starts from the static UpdateUrl default.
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
	public class commandUpdate : ISmartRevitAppWithResult
	{
		/// <summary>
		/// The field is public and not readonly, so other code can change the default that
		/// GetUpdateURL uses.
		/// </summary>
		public static string UpdateUrl = "http://www.plugin-store.example/Building-Energy-download-page-001/";

		public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
		{
			return Start(commandData.Application);
		}

		public Result Start(UIApplication UiApp)
		{
			HttpLinkLauncher.OpenLink(GetUpdateURL());

			return Result.Succeeded;
		}

		/// <summary>
		/// A non-null "UpdateUrl" parameter on the current component replaces the default, even an
		/// empty one. GetValue is read twice.
		/// </summary>
		public static string GetUpdateURL()
		{
			string url = UpdateUrl;
			if ((CurrentComponent.Component.Parameters.GetValue("UpdateUrl") != null))
				url = CurrentComponent.Component.Parameters.GetValue("UpdateUrl");
			return url;
		}
	}
}
