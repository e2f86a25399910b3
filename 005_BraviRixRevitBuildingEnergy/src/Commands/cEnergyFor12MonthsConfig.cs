/*
 * Revit command that starts Core with the "EnergyFor12MonthsConfig" action. Execute only forwards
 * the UIApplication to Start, which sets the static Core.uiApp, the action and the localized
 * transaction name, in that order, before calling ac.Start.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.AppApi.Controllers.Interfaces;

namespace BraviRix.Revit.BuildingEnergy.Commands
{
	[Regeneration(RegenerationOption.Manual)]
	[Transaction(TransactionMode.Manual)]
	public class cEnergyFor12MonthsConfig : ISmartRevitAppWithResult , IExternalCommandAvailability
	{
		public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
		{
			return Start(commandData.Application);
		}
		public Result Start(UIApplication UiApp)
		{
			BraviRix.Revit.BuildingEnergy.Core.Core ac;
			ac = new BraviRix.Revit.BuildingEnergy.Core.Core();
			BraviRix.Revit.BuildingEnergy.Core.Core.uiApp = UiApp;
			ac.action = "EnergyFor12MonthsConfig";	
			ac.transactionName = Ac.Mui.Localization.GetString("commandEnergyFor12MonthsConfig");
			ac.Start();
			// Core's Result after Start goes back to Revit unchanged.
			return ac.Result;
		}
		/// <summary>
		/// Always available, whatever categories are selected.
		/// </summary>
		public bool IsCommandAvailable(Autodesk.Revit.UI.UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
		{
			return true;
		}
	}
}
