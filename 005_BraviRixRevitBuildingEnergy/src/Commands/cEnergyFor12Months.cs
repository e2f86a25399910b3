/*
 * Revit command that gives the "EnergyFor12Months" action to a new Core instance and returns the
 * Result that Core holds after Start. The transaction name comes from the localized
 * "commandEnergyFor12Months" string.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.AppApi.Controllers.Interfaces;

namespace BraviRix.Revit.BuildingEnergy.Commands
{
	[Regeneration(RegenerationOption.Manual)]
	[Transaction(TransactionMode.Manual)]
	public class cEnergyFor12Months : ISmartRevitAppWithResult , IExternalCommandAvailability
	{
		public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
		{
			return Start(commandData.Application);
		}
		public Result Start(UIApplication UiApp)
		{
			BraviRix.Revit.BuildingEnergy.Core.Core ac;
			ac = new BraviRix.Revit.BuildingEnergy.Core.Core();
			// This is a static field shared by all Core instances, and it has to be assigned
			// before ac.Start.
			BraviRix.Revit.BuildingEnergy.Core.Core.uiApp = UiApp;
			ac.action = "EnergyFor12Months";
			ac.transactionName = Ac.Mui.Localization.GetString("commandEnergyFor12Months");
			ac.Start();
			return ac.Result;
		}
		/// <summary>
		/// Returns true, so the command is enabled for any category selection.
		/// </summary>
		public bool IsCommandAvailable(Autodesk.Revit.UI.UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
		{
			return true;
		}
	}
}
