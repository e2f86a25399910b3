/*
 * Revit command that starts Core with the "PowerCalculationCoolConfig" action. Start sets the
 * static uiApp, the action and the localized transaction name, then calls ac.Start and returns
 * ac.Result.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.AppApi.Controllers.Interfaces;

namespace BraviRix.Revit.BuildingEnergy.Commands
{
	[Regeneration(RegenerationOption.Manual)]
	[Transaction(TransactionMode.Manual)]
	public class cPowerCalculationCoolConfig : ISmartRevitAppWithResult , IExternalCommandAvailability
	{
		/// <summary>
		/// Execute passes on only commandData.Application and leaves message and elements
		/// untouched.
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
			ac.action = "PowerCalculationCoolConfig";
			ac.transactionName = Ac.Mui.Localization.GetString("commandPowerCalculationCoolConfig");
			ac.Start();
			return ac.Result;
		}
		/// <summary>
		/// The command is always available.
		/// </summary>
		public bool IsCommandAvailable(Autodesk.Revit.UI.UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
		{
			return true;
		}
	}
}
