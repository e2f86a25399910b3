/*
 * Revit command that sets up Core with the "EnergyFor1MonthConfig" action, runs it and returns
 * Core's Result. In manual transaction mode Revit opens no transaction for the command itself.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.AppApi.Controllers.Interfaces;

namespace BraviRix.Revit.BuildingEnergy.Commands
{
	[Regeneration(RegenerationOption.Manual)]
	[Transaction(TransactionMode.Manual)]
	public class cEnergyFor1MonthConfig : ISmartRevitAppWithResult , IExternalCommandAvailability
	{
		public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
		{
			return Start(commandData.Application);
		}
		public Result Start(UIApplication UiApp)
		{
			BraviRix.Revit.BuildingEnergy.Core.Core ac;
			ac = new BraviRix.Revit.BuildingEnergy.Core.Core();
			// This must come before ac.Start, and every command that uses Core replaces the static
			// uiApp.
			BraviRix.Revit.BuildingEnergy.Core.Core.uiApp = UiApp;
			ac.action = "EnergyFor1MonthConfig";
			ac.transactionName = Ac.Mui.Localization.GetString("commandEnergyFor1MonthConfig");
			ac.Start();
			return ac.Result;
		}
		/// <summary>
		/// There is no availability check; this returns true.
		/// </summary>
		public bool IsCommandAvailable(Autodesk.Revit.UI.UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
		{
			return true;
		}
	}
}
