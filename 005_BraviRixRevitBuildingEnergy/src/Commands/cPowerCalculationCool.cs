/*
 * Revit command that runs Core with the "PowerCalculationCool" action and the localized
 * "commandPowerCalculationCool" transaction name, and returns the Result that Core reports.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.AppApi.Controllers.Interfaces;

namespace BraviRix.Revit.BuildingEnergy.Commands
{
	[Regeneration(RegenerationOption.Manual)]
	[Transaction(TransactionMode.Manual)]
	public class cPowerCalculationCool : ISmartRevitAppWithResult , IExternalCommandAvailability
	{
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
		{
			return Start(commandData.Application);
		}
		public Result Start(UIApplication UiApp)
		{
			BraviRix.Revit.BuildingEnergy.Core.Core ac;
			ac = new BraviRix.Revit.BuildingEnergy.Core.Core();
			// This has to come before ac.Start, since the static uiApp is shared by every Core
			// instance.
			BraviRix.Revit.BuildingEnergy.Core.Core.uiApp = UiApp;
			ac.action = "PowerCalculationCool";
			ac.transactionName = Ac.Mui.Localization.GetString("commandPowerCalculationCool");
			ac.Start();
			return ac.Result;
		}
		/// <summary>
		/// Always true, whatever categories are selected.
		/// </summary>
		public bool IsCommandAvailable(Autodesk.Revit.UI.UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
		{
			return true;
		}
	}
}
