/*
 * Maps a command name to one piece of work on the active document: an energy or power calculation,
 * a parameter check or setup, a form, or a configuration table choice. Start opens the
 * transaction, builds the analysis model, calls Run, and then always resets the shared write flag,
 * hides the progress bar, disposes the model and ends the transaction. The static uiApp and the
 * action and transactionName fields must be set before Start is called. The parameter setup
 * actions load their definitions from the standard's library folder and report success only when
 * the check run afterwards passes.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BraviRix.ElementUtils;
using BraviRix.Revit.BuildingEnergy.Analysis;
using BraviRix.Revit.BuildingEnergy.Analysis.Controllers;
using BraviRix.Revit.BuildingEnergy.Analysis.Forms;
using BraviRix.Revit.BuildingEnergy.Normatives;
using BraviRix.Revit.Extentions.Common;
using BraviRix.Revit.Extentions.Common.Normatives;
using BraviRix.Revit.Extentions.Common.Serializations.ParameterDefinitions;
using BraviRix.Revit.Extentions.Utilities;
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
        /// <summary>
        /// Static, so every instance shares it; each method reads the active document through it.
        /// </summary>
        public static UIApplication uiApp;
        /// <summary>
        /// Selects the branch in Run. A name that is neither a case there nor a key of
        /// ConfigurationParameters gives Failed.
        /// </summary>
        public string action;
        /// <summary>
        /// Names the transaction. It is also handed to the model's full constructor twice and to
        /// the space browser form.
        /// </summary>
        public string transactionName;

        /// <summary>
        /// Starts as Failed, so if Run throws, the finally block still sees Failed and rolls back
        /// unless the model asks for a commit.
        /// </summary>
        public Result Result { get; private set; } = Result.Failed;

        /// <summary>
        /// The calculation parameter whose library table (CP_) each configuration command offers.
        /// </summary>
        private static readonly Dictionary<string, string> ConfigurationParameters = new Dictionary<string, string>
        {
            { "EnergyFor12MonthsConfig", EnergyParametersConstantsBE.AnnualUsageDays_ParameterName },
            { "EnergyFor1MonthConfig", EnergyParametersConstantsBE.Month_ParameterName },
            { "EnergyForSeasonConfig", EnergyParametersConstantsBE.HeatingSeasonDays_ParameterName },
            { "PowerCalculationConfig", EnergyParametersConstantsBE.Teta_et_ParameterName },
            { "PowerCalculationCoolConfig", EnergyParametersConstantsBE.Delta_Teta_ic_ParameterName },
        };

        /// <summary>
        /// Read anew on each access, not cached.
        /// </summary>
        private string LibraryLocation { get { return ConfigAppDomain.GetComponentLibaryPath(); } }

        public void Start()
        {
            Document doc = uiApp.ActiveUIDocument.Document;
            string libraryLocation = LibraryLocation;
            using (var transaction = new Transaction(doc, transactionName))
            {
                // Started before the model is built, so any change the model's constructor makes
                // falls inside this transaction.
                transaction.Start();
                // The space browser and "vz" get the constructor taking only the application; "vz"
                // does not use the model beyond disposing it.
                acEnergyAnalysisDetailModel model = action == "AnalyseSpaceParameters" || action == "vz"
                    ? new acEnergyAnalysisDetailModel(uiApp)
                    : new acEnergyAnalysisDetailModel(uiApp, transactionName, libraryLocation, transactionName);
                model.TimeOutTimeInterval = 0;
                try
                {
                    Result = Run(model);
                }
                finally
                {
                    // Only the power branch sets this static flag to true. Resetting it here, even
                    // when Run throws, keeps a later command from inheriting it.
                    EnergyCalculator.WriteParameterQ = false;
                    Ac.ProgressBar.Progress.Hide();
                    model.Dispose();
                    // A failed or cancelled run is still committed when the model has set
                    // CommitTransaction.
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
                    // Both power commands use the heating power algorithm; CoolingP alone tells
                    // the cooling run apart.
                    model.CalculationAlgorithm = EnergyCalculator.CalculationAlgorithmEnum.HeatingPower;
                    model.CoolingP = action == "PowerCalculationCool";
                    EnergyCalculator.WriteParameterQ = true;
                    return model.CalculateEnergy();
                case "AnalyseParameters":
                    model.CalculationAlgorithm = EnergyCalculator.CalculationAlgorithmEnum.Energy;
                    // The check's bool becomes the command result.
                    return model.CheckAndRecreateParameters() ? Result.Succeeded : Result.Failed;
                case "AnalyseSpaceParameters":
                    return ShowSpaces(model);
                case "CreateParameters":
                    return CreateParameters();
                case "CreateSharedParameters":
                case "CreateSharedParameters1":
                    // The "1" form passes rebind = true.
                    return CreateSharedParameters(action == "CreateSharedParameters1");
                case "ModifyElements":
                    return ModifyElements(null);
                case "ModifyElements1":
                    // An empty selection is turned back with a message and Cancelled inside
                    // ModifyElements.
                    return ModifyElements(SelectionUtils.GetSelectionElements(uiApp.ActiveUIDocument));
                case "vz":
                    // Builds its own calculator with the HVAC temperature method, and reports
                    // success whatever the calculation does.
                    new EnergyCalculator(uiApp, EnergyCalculator.TetaCalculationMethodEnum.HVACTemperature).CalculateEnergy1();
                    return Result.Succeeded;
            }
            // The configuration commands come after the switch. For example,
            // "PowerCalculationConfig" passes the Teta_et parameter name to SetNormativesData.
            if (ConfigurationParameters.ContainsKey(action))
                return model.SetNormativesData(ConfigurationParameters[action]) ? Result.Succeeded : Result.Failed;
            return Result.Failed;
        }

        /// <summary>
        /// The definitions of the parameters the calculation needs, from the standard's library folder.
        /// </summary>
        private ParameterDefinitions LoadDefinitions()
        {
            // A null folder shows a message and returns null; each caller then returns Failed.
            string folder = CalculationStandard.GetStandardLibraryPath(uiApp.ActiveUIDocument.Document, LibraryLocation);
            if (folder == null)
            {
                UtilitiesBE.ShowMessage("message009");
                return null;
            }
            return ParameterDefinitions.DeserializeXml(uiApp, folder, "TransmitionBuiltInParameters.xml", "TransmitionBuiltInParameters.txt");
        }

        /// <summary>
        /// Creates and binds each definition's parameter where the document lacks it, with a zero
        /// default value.
        /// </summary>
        private Result CreateParameters()
        {
            ParameterDefinitions definitions = LoadDefinitions();
            if (definitions == null)
                return Result.Failed;
            foreach (ParameterDefinition definition in definitions.Parameters)
            {
                BindingMap.StorageOf(definition.Type, out StorageType storage, out DisplayUnitType unit);
                // The zero default is converted into internal units, so a unit with an offset,
                // such as degrees Celsius, stores a non-zero internal value (273.15 K).
                object defaultValue = storage == StorageType.String ? "" : storage == StorageType.Integer ? (object)0 : UnitUtils.ConvertToInternalUnits(0, unit);
                // One creation call is made for each category of the definition.
                foreach (ParameterCategory category in definition.Categories)
                    definitions.CreateParametersSpecial(category.Id, definition.Name, definition.Type, definition.Group, defaultValue, definition.Instance);
            }
            string comments = null;
            DataTable missing = null;
            // The table of missing parameters and the comments are filled by the check but
            // discarded; only its bool decides the result.
            return definitions.CheckParameters(ref missing, ref comments) ? Result.Succeeded : Result.Failed;
        }

        /// <summary>
        /// Writes the definitions into their shared-parameter file and binds them to their
        /// categories; the second form binds again those the document has, to their full categories.
        /// </summary>
        private Result CreateSharedParameters(bool rebind)
        {
            ParameterDefinitions definitions = LoadDefinitions();
            if (definitions == null)
                return Result.Failed;
            // Keyed by name, so a later definition with the same name replaces an earlier one.
            var shared = new Dictionary<string, SharedParameters.Definition>();
            foreach (ParameterDefinition definition in definitions.Parameters)
            {
                var categories = new CategorySet();
                foreach (ParameterCategory category in definition.Categories)
                    categories.Insert(Category.GetCategory(category.Id));
                shared[definition.Name] = new SharedParameters.Definition(definition.Name, definition.Type, categories, definition.Group, definition.Instance, false);
            }
            // The rebind argument is passed through as the second of the boolean flags.
            SharedParameters.CreateSharedParametersNew(uiApp.ActiveUIDocument.Document, definitions.SharedParameterFile, ParameterDefinitions.SharedParametersGroup, shared,
                true, rebind, false, true, false, false);
            string comments = null;
            DataTable missing = null;
            return definitions.CheckParameters(ref missing, ref comments) ? Result.Succeeded : Result.Failed;
        }

        /// <summary>
        /// The ground-floor parameters of the elements (null: of the project information) in their
        /// form; Retry picks an element to read a value from and shows the form again.
        /// </summary>
        private Result ModifyElements(IList<Element> elements)
        {
            // Null means the project information is edited; an empty list means nothing was
            // selected.
            if (elements != null && elements.Count == 0)
            {
                UtilitiesBE.ShowMessage("messageNoSelection");
                return Result.Cancelled;
            }
            var parameters = (List<EnergyParameter>)ApplicationData.DeserializeXmlFromPath(typeof(List<EnergyParameter>), Path.Combine(LibraryLocation, "GroundFloorParameters.xml"));
            using (var form = elements == null
                ? new FormGroundFloorParameters(parameters, new NormativesManager(), uiApp)
                : new FormGroundFloorParameters(parameters, new NormativesManager(), uiApp, elements))
            {
                // Each Retry lets the user pick one element, hands it to the form and shows the
                // form again. A cancelled pick (null) just shows the form again. Any other dialog
                // result ends the loop: OK gives Succeeded, anything else gives Cancelled.
                while (true)
                {
                    DialogResult result = form.ShowDialog();
                    if (result != DialogResult.Retry)
                        return result == DialogResult.OK ? Result.Succeeded : Result.Cancelled;
                    Element picked = SelectionUtils.PickOne(uiApp.ActiveUIDocument);
                    if (picked != null)
                        form.SetPickedElement(picked);
                }
            }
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
            // The controller is built from the host's main detail model, not from the model passed
            // in; it fills dt by reference for the form.
            AnalyticalSpacesController controller = AnalyticalSpacesController.Init(doc,
                Autodesk.Revit.DB.Analysis.EnergyAnalysisDetailModel.GetMainEnergyAnalysisDetailModel(doc).GetAnalyticalSpaces(), ref dt);
            using (var form = new FormAnalyticalSpaces(uiApp, transactionName, controller, model))
            {
                form.ShowDialog(new List<Document> { doc }, dt);
            }
            // Always reports success, whatever the dialog returned.
            return Result.Succeeded;
        }
    }
}
