/*
 * Revit command that sets up a new Core with the "AnalyseSpaceParameters" action and a localized
 * transaction name, runs it, and returns the Result that Core reports after Start.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.AppApi.Controllers.Interfaces;

namespace BraviRix.Revit.BuildingEnergy.Commands
{
	/// <summary>
	/// In manual transaction mode Revit opens no transaction around the command, so the code that
	/// Core runs has to wrap any model change itself.
	/// </summary>
	[Regeneration(RegenerationOption.Manual)]
	[Transaction(TransactionMode.Manual)]
	public class cAnalyseSpaceParameters : ISmartRevitAppWithResult , IExternalCommandAvailability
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
			ac.action = "AnalyseSpaceParameters";			
			ac.transactionName = Ac.Mui.Localization.GetString("commandAnalyseSpaceParameters");
			ac.Start();
			return ac.Result;
		}
		/// <summary>
		/// Returns true with no check, so the command stays enabled for any category selection.
		/// </summary>
		public bool IsCommandAvailable(Autodesk.Revit.UI.UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
		{
			return true;
		}
	}
}
