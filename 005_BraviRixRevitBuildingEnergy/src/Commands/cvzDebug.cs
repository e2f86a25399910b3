/*
 * Revit command that calls DrawUtils.DrawFamilyInstanceVectors for the selected element inside its
 * own "vz debug" transaction on the active document. It also holds two private helpers: one calls
 * CheckAndRecreateParameters through acEnergyAnalysisDetailModel, and one creates an "Inclination"
 * shared parameter.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.AppApi.Controllers.Interfaces;
using BraviRix.Revit.Extentions.Utilities;
using BraviRix.ElementUtils;
using BraviRix.Geometry.Geom;

using BraviRix.Geometry;

namespace BraviRix.Revit.BuildingEnergy.Commands
{
	[Regeneration(RegenerationOption.Manual)]
	[Transaction(TransactionMode.Manual)]
	public class cvzDebug : ISmartRevitAppWithResult , IExternalCommandAvailability
    {
		public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
		{
			return Start(commandData.Application);
		}
        
		public Result Start(UIApplication UiApp)
        {
			// Manual transaction mode means Revit opens no transaction for the command, so the
			// drawing call has to run between this Start and Commit.
			Transaction t1 = new Transaction(UiApp.ActiveUIDocument.Document, "vz debug");
			t1.Start();
			// The as cast gives null, not an exception, when the selected element is not a
			// FamilyInstance.
			DrawUtils.DrawFamilyInstanceVectors(SelectionUtils.GetElementSelected(UiApp) as FamilyInstance, true);

			t1.Commit();
			return Result.Succeeded;
        }
		public bool IsCommandAvailable(Autodesk.Revit.UI.UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
		{
			return true;
		}

        /// <summary>
        /// Builds an acEnergyAnalysisDetailModel for the given application, with "vz debug" as two
        /// of its string arguments and a fixed library folder, then calls
        /// CheckAndRecreateParameters on it.
        /// </summary>
        private void vzTest_CheckAndRecreateParameters(UIApplication uiApp)
        {
            Analysis.acEnergyAnalysisDetailModel acAnalysis = new Analysis.acEnergyAnalysisDetailModel(uiApp, "vz debug", @"C:\Documents and Settings\All Users\Application Data\plugin-store\Building Energy 2012\Building Energy Beta\Metric Library", "vz debug");
            acAnalysis.CheckAndRecreateParameters();
        }
        /// <summary>
        /// Puts Doors and MEP Spaces into a category set and defines one Angle-typed "Inclination"
        /// parameter in the electrical group for those categories, keyed by its own name. It then
        /// passes that single-entry dictionary to CreateSharedParametersNew along with a fixed file
        /// path and "vz".
        /// </summary>
        private void vzTest_SharedParametersProblem(ExternalCommandData commandData)
        {
            Categories acCatogories = commandData.Application.ActiveUIDocument.Document.Settings.Categories;

            System.Collections.Generic.Dictionary<string, SharedParameters.Definition> SharedParametersList = new System.Collections.Generic.Dictionary<string, SharedParameters.Definition>();
            CategorySet assignedCategories = commandData.Application.Application.Create.NewCategorySet();
            assignedCategories.Insert(acCatogories[BuiltInCategory.OST_Doors]);
            assignedCategories.Insert(acCatogories[BuiltInCategory.OST_MEPSpaces]);
            SharedParametersList["Inclination"] = new SharedParameters.Definition("Inclination", ParameterType.Angle, assignedCategories, BuiltInParameterGroup.PG_ELECTRICAL, true, false);

            SharedParameters.CreateSharedParametersNew(commandData.Application.ActiveUIDocument.Document, @"C:\Documents and Settings\jdoe\Application Data\plugin-store\BuildingEnergy1201\vz.txt", "vz", SharedParametersList, true, false, false, false, false, false);
        }

	}
}
