/*
 * Revit command that runs Core with the "ModifyElements1" action and the localized
 * "commandModifyElements" transaction name, and returns Core's Result. Apart from these two
 * strings it matches cModifyElements.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.AppApi.Controllers.Interfaces;

namespace BraviRix.Revit.BuildingEnergy.Commands
{
	[Regeneration(RegenerationOption.Manual)]
	[Transaction(TransactionMode.Manual)]
	public class cModifyElements1 : ISmartRevitAppWithResult , IExternalCommandAvailability
	{
		public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
		{
			return Start(commandData.Application);
		}
		public Result Start(UIApplication UiApp)
		{
			BraviRix.Revit.BuildingEnergy.Core.Core ac;
			ac = new BraviRix.Revit.BuildingEnergy.Core.Core();
			// This static field is shared by every Core and is assigned before the run starts.
			BraviRix.Revit.BuildingEnergy.Core.Core.uiApp = UiApp;
			ac.action = "ModifyElements1";
			ac.transactionName = Ac.Mui.Localization.GetString("commandModifyElements");
			ac.Start();
			return ac.Result;
		}
		/// <summary>
		/// Enabled for any selection.
		/// </summary>
		public bool IsCommandAvailable(Autodesk.Revit.UI.UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
		{
			return true;
		}
	}
}
