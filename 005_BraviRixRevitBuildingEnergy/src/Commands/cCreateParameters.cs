/*
 * Revit command that runs Core with the "CreateParameters" action. Both Execute and Start end in
 * the same Core run, and the command's outcome is Core's Result after Start returns.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.AppApi.Controllers.Interfaces;

namespace BraviRix.Revit.BuildingEnergy.Commands
{
	[Regeneration(RegenerationOption.Manual)]
	[Transaction(TransactionMode.Manual)]
	public class cCreateParameters : ISmartRevitAppWithResult , IExternalCommandAvailability
	{
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
		{
			return Start(commandData.Application);
		}
		public Result Start(UIApplication UiApp)
		{
			BraviRix.Revit.BuildingEnergy.Core.Core ac;
			ac = new BraviRix.Revit.BuildingEnergy.Core.Core();
			// Core.uiApp is static, so this assignment must come before ac.Start, and each new
			// command run replaces it.
			BraviRix.Revit.BuildingEnergy.Core.Core.uiApp = UiApp;
			ac.action = "CreateParameters";			
			ac.transactionName = Ac.Mui.Localization.GetString("commandCreateParameters");
			ac.Start();
			return ac.Result;
		}
		/// <summary>
		/// There are no checks here: the command is always available.
		/// </summary>
		public bool IsCommandAvailable(Autodesk.Revit.UI.UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
		{
			return true;
		}
	}
}
