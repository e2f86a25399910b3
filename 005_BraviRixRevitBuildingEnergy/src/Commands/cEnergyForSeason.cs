/*
 * Revit command that runs Core with the "EnergyForSeason" action for the current Revit application
 * and returns Core's Result. The localized "commandEnergyForSeason" text is passed as the
 * transaction name.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.AppApi.Controllers.Interfaces;

namespace BraviRix.Revit.BuildingEnergy.Commands
{
	[Regeneration(RegenerationOption.Manual)]
	[Transaction(TransactionMode.Manual)]
	public class cEnergyForSeason : ISmartRevitAppWithResult , IExternalCommandAvailability
	{
		public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
		{
			return Start(commandData.Application);
		}
		public Result Start(UIApplication UiApp)
		{
			BraviRix.Revit.BuildingEnergy.Core.Core ac;
			ac = new BraviRix.Revit.BuildingEnergy.Core.Core();
			// This is assigned through the class, not the instance, so the value is shared by
			// every Core instance during ac.Start.
			BraviRix.Revit.BuildingEnergy.Core.Core.uiApp = UiApp;
			ac.action = "EnergyForSeason";		
			ac.transactionName = Ac.Mui.Localization.GetString("commandEnergyForSeason");
			ac.Start();
			return ac.Result;
		}
		/// <summary>
		/// Always true.
		/// </summary>
		public bool IsCommandAvailable(Autodesk.Revit.UI.UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
		{
			return true;
		}
	}
}
