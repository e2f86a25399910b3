/*
 * Revit command whose only work is to set up and start Core with the "CreateSharedParameters"
 * action. The localized "commandCreateSharedParameters" text is set as transactionName, and Core's
 * Result becomes the command result.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.AppApi.Controllers.Interfaces;

namespace BraviRix.Revit.BuildingEnergy.Commands
{
	[Regeneration(RegenerationOption.Manual)]
	[Transaction(TransactionMode.Manual)]
	public class cCreateSharedParameters : ISmartRevitAppWithResult , IExternalCommandAvailability
	{
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
		{
            return Start(commandData.Application);
		}
		public Result Start(UIApplication UiApp)
		{
			BraviRix.Revit.BuildingEnergy.Core.Core ac;
			ac = new BraviRix.Revit.BuildingEnergy.Core.Core();
			// This is set before ac.Start because it is a static field that every Core instance
			// shares.
			BraviRix.Revit.BuildingEnergy.Core.Core.uiApp = UiApp;
			ac.action = "CreateSharedParameters";			
			ac.transactionName = Ac.Mui.Localization.GetString("commandCreateSharedParameters");
			ac.Start();
			return ac.Result;
		}
		/// <summary>
		/// Always enabled, whatever categories are selected.
		/// </summary>
		public bool IsCommandAvailable(Autodesk.Revit.UI.UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
		{
			return true;
		}
	}
}
