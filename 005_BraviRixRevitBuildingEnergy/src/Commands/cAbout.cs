/*
 * Shows the About dialog from a Revit command. Execute forwards the command's UIApplication to
 * Start. Start sets up the app domain and the UI language first, and then passes the installed
 * package, the package and the component id to the licence manager's About display. Start always
 * returns Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.AppApi.Controllers.Interfaces;

using BraviRix.Revit.BuildingEnergy.Properties;
using BraviRix.Revit.Extentions.Licencing;

namespace BraviRix.Revit.BuildingEnergy.Commands
{
	[Regeneration(RegenerationOption.Manual)]
	[Transaction(TransactionMode.Manual)]
	public class cAbout : ISmartRevitAppWithResult
	{   
		public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
		{
			return Start(commandData.Application);
		}
	   public Result Start(UIApplication UiApp)
		{
         	// The help address comes from cEHelp.GetHelpURL, so a component EHelpUrl override
         	// reaches this setup too. Language is read here before it is reassigned below.
         	BraviRix.Utilities.AppDomainUtils.ConfigAppDomain.InitAppDomain(Ac.Mui.Localization.Language ,Properties.Resources.ApplicationData_ProductC18,Properties.Resources.ApplicationData_SubProductC18,cEHelp.GetHelpURL());
         	Ac.Mui.Utils.Culture.ResetCurrentCultureToOriginal();
         	// This runs after the culture reset, and the language chosen from the installed
         	// package's language replaces the value given to InitAppDomain.
         	Ac.Mui.Localization.Language = BraviRix.Utilities.AppDomainUtils.ConfigAppDomain.GetDesiredLanguage(CurrentPackage.InstalledPackage.Language);
 
         	string AdditionalInfo = "";
			// AdditionalInfo is passed as an empty string, so no extra text is supplied.
			Ac.Products.Licence.Manager.ShowAboutInfo(CurrentPackage.InstalledPackage, CurrentPackage.Package, CurrentComponentId.Id, AdditionalInfo,LicencingManager.ShowLicButton);

			return Result.Succeeded;
		}
	}
}
