/*
 * Revit command that creates and runs a Core with the "PowerCalculationConfig" action for the
 * current Revit application. The localized "commandPowerCalculationConfig" string becomes the
 * transaction name, and Core's Result is returned to Revit.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.AppApi.Controllers.Interfaces;

namespace BraviRix.Revit.BuildingEnergy.Commands
{
	[Regeneration(RegenerationOption.Manual)]
	[Transaction(TransactionMode.Manual)]
	public class cPowerCalculationConfig : ISmartRevitAppWithResult , IExternalCommandAvailability
	{
       public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
		{
			return Start(commandData.Application);
		}
		public Result Start(UIApplication UiApp)
		{
			BraviRix.Revit.BuildingEnergy.Core.Core ac;
			ac = new BraviRix.Revit.BuildingEnergy.Core.Core();
			// This field is static. It is set before ac.Start, and any later command that uses
			// Core overwrites it.
			BraviRix.Revit.BuildingEnergy.Core.Core.uiApp = UiApp;
			ac.action = "PowerCalculationConfig";
			ac.transactionName = Ac.Mui.Localization.GetString("commandPowerCalculationConfig");
			ac.Start();
			return ac.Result;
		}
		/// <summary>
		/// Availability is not restricted: this always returns true.
		/// </summary>
		public bool IsCommandAvailable(Autodesk.Revit.UI.UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
		{
			return true;
		}
	}
}
