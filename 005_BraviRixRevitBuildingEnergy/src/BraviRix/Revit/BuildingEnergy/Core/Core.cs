using System.Collections.Generic;
using System.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BraviRix.Revit.BuildingEnergy.Analysis;
using BraviRix.Revit.BuildingEnergy.Analysis.Controllers;
using BraviRix.Revit.BuildingEnergy.Analysis.Forms;
using BraviRix.Utilities.AppDomainUtils;

namespace BraviRix.Revit.BuildingEnergy.Core
{
    /// <summary>
    /// Runs one calculation command: the action named by the command, inside one transaction
    /// named after it, over the analysis model of the active document. The transaction is
    /// committed when the action succeeds or asks for it, else rolled back.
    /// </summary>
    public class Core
    {
        public static UIApplication uiApp;
        public string action;
        public string transactionName;

        public Result Result { get; private set; } = Result.Failed;

        public void Start()
        {
            Document doc = uiApp.ActiveUIDocument.Document;
            string libraryLocation = ConfigAppDomain.GetComponentLibaryPath();
            using (var transaction = new Transaction(doc, transactionName))
            {
                transaction.Start();
                acEnergyAnalysisDetailModel model = action == "AnalyseSpaceParameters"
                    ? new acEnergyAnalysisDetailModel(uiApp)
                    : new acEnergyAnalysisDetailModel(uiApp, transactionName, libraryLocation, transactionName);
                model.TimeOutTimeInterval = 0;
                EnergyCalculator.WriteParameterQ = false;
                try
                {
                    Result = Run(model);
                }
                finally
                {
                    EnergyCalculator.WriteParameterQ = false;
                    Ac.ProgressBar.Progress.Hide();
                    model.Dispose();
                    if (Result == Result.Succeeded || model.CommitTransaction)
                        transaction.Commit();
                    else
                        transaction.RollBack();
                }
            }
        }

        private Result Run(acEnergyAnalysisDetailModel model)
        {
            switch (action)
            {
                case "EnergyFor12Months":
                    SetEnergy(model);
                    return model.CalculateEnergy12();
                case "EnergyForSeason":
                    SetEnergy(model);
                    return model.CalculateEnergySeason();
                case "PowerCalculation":
                case "PowerCalculationCool":
                    model.CalculationAlgorithm = EnergyCalculator.CalculationAlgorithmEnum.HeatingPower;
                    model.CoolingP = action == "PowerCalculationCool";
                    EnergyCalculator.WriteParameterQ = true;
                    return model.CalculateEnergy();
                case "AnalyseParameters":
                    model.CalculationAlgorithm = EnergyCalculator.CalculationAlgorithmEnum.Energy;
                    return model.CheckAndRecreateParameters() ? Result.Succeeded : Result.Failed;
                case "AnalyseSpaceParameters":
                    return ShowSpaces(model);
            }
            return Result.Failed;
        }

        /// <summary>
        /// Energy is calculated with the internal and solar gains of every space.
        /// </summary>
        private static void SetEnergy(acEnergyAnalysisDetailModel model)
        {
            model.CalculationAlgorithm = EnergyCalculator.CalculationAlgorithmEnum.Energy;
            model.UseFiGain4Unheated = true;
            model.ShowExcel1Month = false;
        }

        /// <summary>
        /// The host's analytic spaces in the browser, each expanding to its surfaces and openings.
        /// </summary>
        private Result ShowSpaces(acEnergyAnalysisDetailModel model)
        {
            Document doc = uiApp.ActiveUIDocument.Document;
            DataTable dt = null;
            AnalyticalSpacesController controller = AnalyticalSpacesController.Init(doc,
                Autodesk.Revit.DB.Analysis.EnergyAnalysisDetailModel.GetMainEnergyAnalysisDetailModel(doc).GetAnalyticalSpaces(), ref dt);
            using (var form = new FormAnalyticalSpaces(uiApp, transactionName, controller, model))
            {
                form.ShowDialog(new List<Document> { doc }, dt);
            }
            return Result.Succeeded;
        }
    }
}
