/*
 * Revit command that runs Core with the "AnalyseParameters" action. Execute passes the
 * UIApplication to Start, which sets up a new Core, starts it and returns its Result as the
 * command result.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.AppApi.Controllers.Interfaces;

namespace BraviRix.Revit.BuildingEnergy.Commands
{
	[Regeneration(RegenerationOption.Manual)]
	[Transaction(TransactionMode.Manual)]
	public class cAnalyseParameters : ISmartRevitAppWithResult , IExternalCommandAvailability
	{
		public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
		{
			return Start(commandData.Application);
		}
		public Result Start(UIApplication UiApp)
		{
			BraviRix.Revit.BuildingEnergy.Core.Core ac;
			ac = new BraviRix.Revit.BuildingEnergy.Core.Core();
			// uiApp is static on Core, so it must be set before ac.Start, and every command that
			// uses Core overwrites it.
			BraviRix.Revit.BuildingEnergy.Core.Core.uiApp = UiApp;
			ac.action = "AnalyseParameters";			
			ac.transactionName = Ac.Mui.Localization.GetString("commandAnalyseParameters");
			ac.Start();
			return ac.Result;
		}
		/// <summary>
		/// Returns true for any selected categories, including none, so the command is always
		/// enabled.
		/// </summary>
		public bool IsCommandAvailable(Autodesk.Revit.UI.UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
		{
			return true;
		}
	}
}
