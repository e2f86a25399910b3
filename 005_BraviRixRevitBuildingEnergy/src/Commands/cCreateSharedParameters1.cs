/*
 * Revit command that runs Core with the "CreateSharedParameters1" action. It differs from
 * cCreateSharedParameters only in that action string, and both commands take their transaction
 * name from the same "commandCreateSharedParameters" key.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.AppApi.Controllers.Interfaces;
using BraviRix.ElementUtils;


namespace BraviRix.Revit.BuildingEnergy.Commands
{
	[Regeneration(RegenerationOption.Manual)]
	[Transaction(TransactionMode.Manual)]
	public class cCreateSharedParameters1 : ISmartRevitAppWithResult , IExternalCommandAvailability
	{
		public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
		{
			return Start(commandData.Application);
		}
		/// <summary>
		/// Start sets the static Core.uiApp before ac.Start, because every Core instance shares
		/// that field, and returns Core's Result unchanged.
		/// </summary>
		public Result Start(UIApplication UiApp)
		{
			BraviRix.Revit.BuildingEnergy.Core.Core ac;
			ac = new BraviRix.Revit.BuildingEnergy.Core.Core();
			BraviRix.Revit.BuildingEnergy.Core.Core.uiApp = UiApp;
			ac.action = "CreateSharedParameters1";
			ac.transactionName = Ac.Mui.Localization.GetString("commandCreateSharedParameters");
			ac.Start();
			return ac.Result;
		}
		/// <summary>
		/// Availability ignores the selected categories and is always true.
		/// </summary>
		public bool IsCommandAvailable(Autodesk.Revit.UI.UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
		{
			return true;
		}
	}
}
