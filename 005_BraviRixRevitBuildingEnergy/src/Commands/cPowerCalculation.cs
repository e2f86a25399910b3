/*
 * Revit command that starts Core with the "PowerCalculation" action and the localized
 * "commandPowerCalculation" transaction name, then returns Core's Result. Execute only forwards
 * the UIApplication to Start. Start sets the static Core.uiApp before ac.Start, because all Core
 * instances share that field.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.AppApi.Controllers.Interfaces;
using BraviRix.Revit.Extentions.Utilities;
using BraviRix.Revit.Extentions.Wrappers;



using BraviRix.Revit.Extentions;
using Ac.Mui;
using BraviRix.GlobalConstants;

namespace BraviRix.Revit.BuildingEnergy.Commands
{
	/// <summary>
	/// In manual transaction mode Revit opens no transaction of its own, so opening transactions is
	/// left to the code Core runs.
	/// </summary>
	[Regeneration(RegenerationOption.Manual)]
	[Transaction(TransactionMode.Manual)]	
	public class cPowerCalculation : ISmartRevitAppWithResult , IExternalCommandAvailability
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
			ac.action = "PowerCalculation";
			ac.transactionName = Ac.Mui.Localization.GetString("commandPowerCalculation");
			ac.Start();
			return ac.Result;
		}
		/// <summary>
		/// Returns true for any category selection.
		/// </summary>
		public bool IsCommandAvailable(Autodesk.Revit.UI.UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
		{
			return true;
		}
	}
}
