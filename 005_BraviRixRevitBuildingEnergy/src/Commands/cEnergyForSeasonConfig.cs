/*
 * Revit command that creates a Core and sets its static uiApp, the "EnergyForSeasonConfig" action
 * and the localized transaction name. It then starts the Core and returns its Result.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.AppApi.Controllers.Interfaces;

namespace BraviRix.Revit.BuildingEnergy.Commands
{
	[Regeneration(RegenerationOption.Manual)]
	[Transaction(TransactionMode.Manual)]
	public class cEnergyForSeasonConfig : ISmartRevitAppWithResult , IExternalCommandAvailability
	{
		/// <summary>
		/// Execute ignores message and elements and forwards only the UIApplication, so Start can
		/// also be called directly with an application.
		/// </summary>
		public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
		{
			return Start(commandData.Application);
		}
		public Result Start(UIApplication UiApp)
		{
			BraviRix.Revit.BuildingEnergy.Core.Core ac;
			ac = new BraviRix.Revit.BuildingEnergy.Core.Core();
			BraviRix.Revit.BuildingEnergy.Core.Core.uiApp = UiApp;
			ac.action = "EnergyForSeasonConfig";
			ac.transactionName = Ac.Mui.Localization.GetString("commandEnergyForSeasonConfig");
			ac.Start();
			return ac.Result;
		}
		/// <summary>
		/// The command stays enabled whatever is selected.
		/// </summary>
		public bool IsCommandAvailable(Autodesk.Revit.UI.UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
		{
			return true;
		}
	}
}
