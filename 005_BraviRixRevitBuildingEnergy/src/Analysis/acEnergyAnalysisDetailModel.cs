/*
 * Builds a Revit energy analysis detail model for the active document, collects the rooms and
 * spaces flagged for energy analysis into an agaEnergyData store, and drives an EnergyCalculator
 * over one month, a heating season or all twelve months. Before anything is calculated,
 * CheckParameters must confirm the Teta_it temperature binding and set the calculation method, and
 * InitModel then creates the model, checks room numbering and links surfaces to neighbouring
 * rooms. The _firstRound flag limits per-space preparation (Dkc, corners, FiGain, per-space
 * energy) to the first pass, so later months only recalculate temperatures and Q. Separate paths
 * validate required parameter values into a DataTable shown to the user, and build TreeView nodes
 * with per-type and per-item tables for the results form.
 */
using Ac.Mui;
using Ac.ProgressBar;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;
using BraviRix.ElementExtentions;
using BraviRix.ElementUtils;
using BraviRix.Geometry;
using BraviRix.Global;
using BraviRix.Revit.BuildingEnergy.Analysis.Controllers;
using BraviRix.Revit.BuildingEnergy.Analysis.EnergyData;
using BraviRix.Revit.BuildingEnergy.Analysis.Forms;
using BraviRix.Revit.Extentions.Common;
using BraviRix.Revit.Extentions.Common.Controls.DataReader;
using BraviRix.Revit.Extentions.Common.Forms;
using BraviRix.Revit.Extentions.Common.Normatives;
using BraviRix.Revit.Extentions.Common.Serializations.ParameterDefinitions;
using BraviRix.Revit.Extentions.Utilities;
using BraviRix.Revit.UnitUtilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace BraviRix.Revit.BuildingEnergy.Analysis
{
    /// <summary>
    /// Holds one energy analysis run for a document. The Revit model element, the space lists, the
    /// collected energy data and the calculator are kept as fields so that the monthly, seasonal
    /// and twelve-month entry points can reuse them across calls.
    /// </summary>
    public class acEnergyAnalysisDetailModel
    {
        #region Const
        #endregion
        #region Private fields
        /// <summary>
        /// The Revit energy analysis detail model element. It stays null until InitModel (or the
        /// one-argument constructor) creates it, and CalculateEnergy uses the null check to decide
        /// whether initialisation is still needed; Dispose deletes it from the document.
        /// </summary>
        private EnergyAnalysisDetailModel Model;

        /// <summary>
        /// True until the first completed month of CalculateEnergy12. CalculateEnergy1month only
        /// runs the expensive per-space setup and the per-space energy pass while this is true, and
        /// SaveCalculationResults receives it to tell the first month from later ones.
        /// </summary>
        private bool _firstRound = true;
        private Document _document;
        private UIApplication _uiApp;
        private EnergyCalculator _energyCalculator;        
        /// <summary>
        /// Analytical spaces from the detail model, in the model's order. _spatialElementsRvt is
        /// built from the same list, so both hold entries at matching positions.
        /// </summary>
        private List<EnergyAnalysisSpace> _energyAnalysisSpacesFromRevitModel;
        /// <summary>
        /// Room or space elements resolved from each analytical space's CADObjectUniqueId.
        /// GetSpatialElement searches this list by room number, and InitModel validates the
        /// numbering of every entry.
        /// </summary>
        private List<SpatialElement> _spatialElementsRvt;
        /// <summary>
        /// Collected spaces with their surfaces, openings and additional objects. Only the
        /// four-argument constructor creates it, and it is shared with the EnergyCalculator and the
        /// analytical spaces controller.
        /// </summary>
        private agaEnergyData _energyData;
        private string _progressTitle;
        private string _libraryLocation;
        private string _commandName;
        /// <summary>
        /// Set only by CheckParameters when the Teta_it parameter is bound correctly. Callers treat
        /// the enum default as "not checked or invalid" and stop with Failed.
        /// </summary>
        private EnergyCalculator.TetaCalculationMethodEnum _tetaCalculationMethod;
        /// <summary>
        /// Created on demand by CreateDataTable and then used by AddRow for tooltips, so rows can
        /// only be added after CreateDataTable has run.
        /// </summary>
        private ParameterDataManager _parameterDataManager;        
        #endregion
        #region Public fields

        /// <summary>
        /// Copied to the calculator before each month. When true, CalculateEnergy1month also calls
        /// SetFiGain for every space during the first-round preparation.
        /// </summary>
        public bool UseFiGain4Unheated;
        /// <summary>
        /// When true, CalculateEnergy writes the current results as month 1 and exports them to
        /// Excel right after a single-month calculation.
        /// </summary>
        public bool ShowExcel1Month;        
        /// <summary>
        /// Set to true when the user picks "show elements" from the parameter check grid, so the
        /// caller can decide what to do with its transaction.
        /// </summary>
        public bool CommitTransaction;
        public bool CoolingP;
        /// <summary>
        /// Passed to the calculator before each month. CalculateEnergySeason sets it to true and
        /// leaves it set for later calls on the same instance.
        /// </summary>
        public bool SeasonCalculation;

        public int TimeOutElementCount = 20;
        /// <summary>
        /// Pause in milliseconds used by Thread.Sleep between the heavy stages of
        /// CalculateEnergy1month, so 3000 means three seconds per pause.
        /// </summary>
        public int TimeOutTimeInterval = 3000;
        /// <summary>
        /// Chooses the extra work in CalculateEnergy1month and CheckParameterValuesSpecial: only
        /// the Energy value runs the weekday/weekend unheated recalculation and RecalculateQ, and
        /// adds the ki, ke, Rse and Rsi checks.
        /// </summary>
        public EnergyCalculator.CalculationAlgorithmEnum CalculationAlgorithm;

        /// <summary>
        /// CalculateEnergy only opens the analytical spaces form while this is true.
        /// CalculateEnergy12 clears it so that the twelve monthly passes run without a dialog.
        /// </summary>
        private bool _showCalculationData = true;
        /// <summary>
        /// Number of '-' separators expected in every room number. It is -1 until InitModel meets
        /// the first number that contains a dash, then fixed for the rest of the run and passed to
        /// agaEnergyData.AddSpace.
        /// </summary>
        private int _minusCount = -1;
        #endregion

        #region Construct
        public acEnergyAnalysisDetailModel()
        {
        }

        /// <summary>
        /// Creates the detail model immediately with default options and resolves the spatial
        /// elements. No energy data store, library path or title is set here, so calculation entry
        /// points need the four-argument constructor instead.
        /// </summary>
        public acEnergyAnalysisDetailModel(UIApplication uiApp)
        {
            _uiApp = uiApp;
            _document = _uiApp.ActiveUIDocument.Document;
            var options = new EnergyAnalysisDetailModelOptions ();
            Model = EnergyAnalysisDetailModel.Create (_document, options);

            // Each analytical space is resolved to its room or space through CADObjectUniqueId.
            // The cast yields null for an element that is not a SpatialElement, so list entries
            // can be null.
            _energyAnalysisSpacesFromRevitModel = Model.GetAnalyticalSpaces().ToList();

            _spatialElementsRvt = _energyAnalysisSpacesFromRevitModel
                .Select (item => new { item = item, room = CollectorUtils.GetElement (_document, item.CADObjectUniqueId) as SpatialElement })
                .Select (c => c.room)
                .ToList ();
        }

        /// <summary>
        /// Leaves Model null on purpose. The first CalculateEnergy or CheckParametersValuesAll call
        /// then goes through InitModel, which checks parameters and shows progress while the model
        /// is built.
        /// </summary>
        public acEnergyAnalysisDetailModel(UIApplication uiApp, string progressTitle, string libraryLocation,
            string commandName)
        {
            _uiApp = uiApp;
            _document = _uiApp.ActiveUIDocument.Document;
            _progressTitle = progressTitle;
            _libraryLocation = libraryLocation;
            _energyData = new agaEnergyData();
            _commandName = commandName;
        }
        #endregion
        #region Public methods
        /// <summary>
        /// Runs the calculation once per month, 1 to 12. For each month it writes that month's
        /// outdoor temperature from the normative table and the month number into project
        /// information, regenerates, calculates, and saves the results under that month index.
        /// After the first month _firstRound is false, so months 2 to 12 skip the per-space setup.
        /// The collected results are exported to Excel at the end. Any exception gives Failed.
        /// </summary>
        public Result CalculateEnergy12()
        {
            try
            {
                // Keeps CalculateEnergy from opening the results form after each of the twelve
                // passes.
                _showCalculationData = false;
                if (!CheckParameters())
                {
                    return Autodesk.Revit.UI.Result.Failed;
                }
                // CheckParameters returns true only after it has set a non-default method, so this
                // guards against a binding that was accepted without a method being chosen.
                if (_tetaCalculationMethod == default(EnergyCalculator.TetaCalculationMethodEnum))
                {
                    return Autodesk.Revit.UI.Result.Failed;
                }

                // Loads the PV_A normative table that holds the monthly Teta_et values. Without it
                // no month can be given an outdoor temperature, so the run stops.
                var normativeData = NormativeData.Init_PV_A(_uiApp, _libraryLocation, EnergyParametersConstantsBE.Teta_et_ParameterName);
                if (normativeData == null)
                {
                    UtilitiesBE.ShowMessage("message007", new[] { EnergyParametersConstantsBE.Teta_et_ParameterName });
                    return Autodesk.Revit.UI.Result.Failed;
                }

                _energyCalculator = new EnergyCalculator(_uiApp, _energyData, _tetaCalculationMethod);
                // Clears any stored results so that months 1 to 12 are collected into a fresh set
                // before the export.
                _energyCalculator.InitCalculationResults();

                var pi = _document.ProjectInformation;
                GC.Collect();

                // Keeps the calculator from writing Q values to parameters during the monthly
                // loop; it is reset after every month and after the export as well.
                EnergyCalculator.WriteParameterQ = false;

                for (int ii = 1; ii <= 12; ii++)
                {
                    Progress.SetComment(Localization.GetString("globalCaptionMonth") + " " + ii.ToString());
                    double tv = normativeData.GetMonthValue(ii);

                    // The month's normative temperature goes into the Teta_et project parameter
                    // and the month number into the Month parameter. The regeneration that follows
                    // lets the calculation read both as document values.
                    EnergyCalculator.SetTetaCelcius(pi, EnergyParametersConstantsBE.Teta_et_ParameterName, tv);
                    ParameterUtils.SetParameterValue(pi, EnergyParametersConstantsBE.Month_ParameterName, ii);
                    DocumentRefreshUtils.RegenerateDocument(_document);

                    var cr = CalculateEnergy();
                    if (cr != Autodesk.Revit.UI.Result.Succeeded)
                    {
                        return Autodesk.Revit.UI.Result.Failed;
                    }
                    DocumentRefreshUtils.RegenerateDocument(_document);
                    // Saves under the loop index, so month ii of the normative table and result
                    // slot ii always match. _firstRound is still true only on the first call.
                    _energyCalculator.SaveCalculationResults(ii, _firstRound);

                    _firstRound = false;
                    EnergyCalculator.WriteParameterQ = false;

                    GC.Collect();
                }

                Progress.SetStatus(Localization.GetString("message022"));
                _energyCalculator.Export2Excel();

                EnergyCalculator.WriteParameterQ = false;

                System.GC.Collect();

                Progress.Hide();

                return Autodesk.Revit.UI.Result.Succeeded;
            }
            catch (Exception ex)
            {
            }

            return Autodesk.Revit.UI.Result.Failed;
        }

        /// <summary>
        /// Finds the CP normative file for the given calculation parameter and opens the parameter
        /// creator dialog, seeded with the library folder and that file and filtered to project
        /// information. It returns true only when the dialog closes with OK; a missing file, Cancel
        /// or any exception returns false.
        /// </summary>
        public bool SetNormativesData(string parameterName)
        {
            try
            {
                NormativeData normativeData = new NormativeData(_uiApp, _libraryLocation);
                string fileName = normativeData.GetFileNameByCalculationParameterName(NormativeData.CP_FileNamePrefix, parameterName);
                if (fileName == null)
                {
                    UtilitiesBE.ShowMessage("message007", new[] { parameterName });
                    return false;
                }

                GeneralParameterCreatorForm dr =
                    new GeneralParameterCreatorForm(_uiApp, Localization.GetString("commandPowerCalculation"), true);
                dr.dataReader.UseProjectInfoFilter = true;
                dr.dataReader.LibraryDirectory = _libraryLocation;
                dr.dataReader.InitialFilePath = fileName;

                // The progress window is hidden before the modal dialog is shown and shown again
                // afterwards with a "proceeding" message.
                Progress.Hide ();
                if (dr.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }

                ProgressUtilities.Show(Localization.GetString("messageProceedingData"));
                DocumentRefreshUtils.RegenerateDocument(_document);
                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Calculates a single month chosen by the Month project parameter. Q values are written to
        /// parameters only for the duration of this call.
        /// </summary>
        public Result CalculateEnergy1m()
        {
            DocumentRefreshUtils.RegenerateDocument(_document);

            // The normative table is loaded here only to confirm it exists; the month's
            // temperature is not taken from it in this method.
            var normativeData = NormativeData.Init_PV_A(_uiApp, _libraryLocation, EnergyParametersConstantsBE.Teta_et_ParameterName);
            if (normativeData == null)
            {
                UtilitiesBE.ShowMessage("message007", new[] { EnergyParametersConstantsBE.Teta_et_ParameterName });
                return Autodesk.Revit.UI.Result.Failed;
            }

            // -10 is returned when Month is missing or empty, so the check below rejects both a
            // missing value and any month below 1.
            int month = ParameterUtils.GetParameterValueAsInteger(_document.ProjectInformation,
                EnergyParametersConstantsBE.Month_ParameterName, -10);
            if (month < 1)
            {
                UtilitiesBE.ShowMessage("message007", new[] {EnergyParametersConstantsBE.Teta_et_ParameterName});
                return Autodesk.Revit.UI.Result.Failed;
            }

            EnergyCalculator.WriteParameterQ = true;
            Result result = CalculateEnergy();
            EnergyCalculator.WriteParameterQ = false;

            return result;
        }

        /// <summary>
        /// Calculates for the heating season. It turns on SeasonCalculation and Q writing, then
        /// runs the same CalculateEnergy path as the monthly entry points.
        /// </summary>
        public Result CalculateEnergySeason()
        {
            DocumentRefreshUtils.RegenerateDocument(_document);

            var nDays = ParameterUtils.GetParameterValueAsDoubleNotNullable(_document.ProjectInformation,
                EnergyParametersConstantsBE.HeatingSeasonDays_ParameterName);

            DocumentRefreshUtils.RegenerateDocument(_document);
            EnergyCalculator.WriteParameterQ = true;
            SeasonCalculation = true;

            Result result = CalculateEnergy();
            EnergyCalculator.WriteParameterQ = false;

            return result;
        }

        /// <summary>
        /// Initialises the model if needed, runs one pass of CalculateEnergy1month, optionally
        /// exports that pass, and then, unless _showCalculationData is false, shows the analytical
        /// spaces form. The form loop repeats until the form closes with a code other than Exit or
        /// Continue; OK gives Succeeded, anything else Failed.
        /// </summary>
        public Result CalculateEnergy()
        {
            // Model is null only for the four-argument constructor before the first call, so
            // InitModel runs once per instance; its result is returned unchanged if it fails.
            if (Model == null)
            {
                Result res = InitModel();
                if (res != Autodesk.Revit.UI.Result.Succeeded)
                {
                    return res;
                }
            }

            if (!CalculateEnergy1month())
            {
                Progress.Hide();
                return Autodesk.Revit.UI.Result.Failed;
            }

            if (ShowExcel1Month)
            {
                // The single pass is stored as month 1, whatever month the document is set to, so
                // the export holds one column of results.
                int month = 1;
                _energyCalculator.InitCalculationResults();
                _energyCalculator.SaveCalculationResults(month, _firstRound);
                _energyCalculator.Export2Excel();
            }

            if (!_showCalculationData)
            {
                return Autodesk.Revit.UI.Result.Succeeded;
            }

            // Each outer pass builds a fresh controller and DataTable from _energyData and shows a
            // new form. An Exit code breaks the inner loop, disposes the form and table, and
            // starts another pass with a new form.
            while (true)
            {
                List<Document> lrd = new List<Document>();
                lrd.Add(_document);

                DataTable dt = null;

                AnalyticalSpacesController ctr = AnalyticalSpacesController.Init(_energyData, ref dt);
                Progress.Hide();
                FormAnalyticalSpaces form = new FormAnalyticalSpaces(_uiApp, _commandName, ctr, this);
                GC.Collect();
                form.ShowDialog(lrd, dt);
                while (true)
                {
                    if (form.ExitCode == FormExitCodes.Exit)
                    {
                        break;
                    }
                    else if (form.ExitCode == FormExitCodes.Continue)
                    {
                        form.ExitCode = FormExitCodes.Null;
                        SelectionUtils.PickOne(_uiApp.ActiveUIDocument);
                        form.ShowDialog(false);
                        continue;
                    }
                    else
                    {
                        if (form.DialogResult == DialogResult.OK)
                        {
                            return Autodesk.Revit.UI.Result.Succeeded;
                        }

                        return Autodesk.Revit.UI.Result.Failed;
                    }
                }

                form.Dispose ();
                form = null;
                ctr = null;
                dt.Dispose();
                dt = null;

                GC.Collect();
            }
        }

        /// <summary>
        /// Deletes the energy analysis model element from its document. An exception, including one
        /// from a null Model, is swallowed.
        /// </summary>
        public void Dispose ()
        {
            try {
                Model.Document.Delete (Model.Id);
            } catch (Exception ex) {
            }
        }

        /// <summary>
        /// Adds TreeView nodes for a Revit analytical space: one node per distinct surface type,
        /// sorted by type name, tagged with a summary table, and under it one node per surface,
        /// sorted by name, tagged with both the surface object and a one-row table. Each surface
        /// row is written to both tables. A null space adds nothing.
        /// </summary>
        public void SetSpaces (SpatialElement room, ref EnergyAnalysisSpace eaSpace, ref TreeNode node) {
            if (eaSpace == null) return;

            var surfacesEA = eaSpace.GetAnalyticalSurfaces ().ToList ();
            foreach (var itemSurfaceType in surfacesEA.Select (item => new { item = item, surfaceType = item.SurfaceType.ToString () })

                .OrderBy (c => c.surfaceType)
                .Select (c => c.surfaceType)
                .Distinct ()) {
                TreeNode nodeSurfaceType = node.Nodes.Add (itemSurfaceType);
                // This table collects one row for every surface of the current type, while the
                // table created per surface holds only that surface's row.
                DataTable dt = this.GetDataTable ();
                object dtObject = dt;
                nodeSurfaceType.Tag = new TreeViewNodeCommands (TreeViewNodeCommandType.WriteDataTable, ref dtObject);
                foreach (var surfaceEA in surfacesEA
                    .Select (item => new { item = item, surfaceType = item.SurfaceType.ToString () })
                    .Select (c => new { typed = c, name = c.item.Name })
                    .Where (c => c.typed.surfaceType == itemSurfaceType)
                    .OrderBy (c => c.name)
                    .Select (s => new { name = s.name, item = s.typed.item })) {
                    Autodesk.Revit.DB.Analysis.EnergyAnalysisSurface es = surfaceEA.item;
                    object surface = es;
                    var table = GetDataTable ();

                    var rowSurfaceType = dt.NewRow ();
                    var rowSurface = table.NewRow ();
                    var description = es.OriginatingElementDescription;
                    rowSurfaceType["Description"] = description;
                    rowSurface["Description"] = description;
                    // Lengths and areas are converted from Revit internal units to the document's
                    // display units and rounded to three decimals before they are shown.
                    var height = MyUnit.CovertFromAPI (_document, UnitType.UT_Length, es.Height, 3);
                    rowSurfaceType["Height"] = height;
                    rowSurface["Height"] = height;
                    var width = MyUnit.CovertFromAPI (_document, UnitType.UT_Length, es.Width, 3);
                    rowSurfaceType["Width"] = width;
                    rowSurface["Width"] = width;
                    var area = MyUnit.CovertFromAPI (_document, UnitType.UT_Area, es.GetPolyloop ().ComputeArea (), 3);
                    rowSurfaceType["AreaBrutto"] = area;
                    rowSurface["AreaBrutto"] = area;
                    dt.Rows.Add (rowSurfaceType);
                    table.Rows.Add (rowSurface);

                    var nodeSurface = nodeSurfaceType.Nodes.Add (surfaceEA.name);
                    var cm = new TreeViewNodeCommands (TreeViewNodeCommandType.TreeListViewForm, ref surface);
                    object tableObject = table;
                    cm.AddCommand (TreeViewNodeCommandType.WriteDataTable, ref tableObject);
                    nodeSurface.Tag = cm;

                    // SetSurfaces adds opening nodes under this surface and returns the total
                    // opening area through areaNetto. Net area is gross minus openings, floored at
                    // zero: gross 12.5 with openings 2.0 and 1.5 gives 9.0.
                    double areaNetto = 0.0;
                    SetSurfaces (room, ref es, ref nodeSurface, ref areaNetto);
                    var realArea = Math.Round (area - areaNetto, 3);
                    if (realArea < 0) realArea = 0;

                    rowSurfaceType["AreaNetto"] = realArea;
                    rowSurface["AreaNetto"] = realArea;
                }
            }
        }

        /// <summary>
        /// Same tree layout as SetSpaces, but for the collected agaEnergyAnalysisSpace. Values come
        /// from the surface objects through SetRow, so the energy columns are filled too, and the
        /// openings are added by the agaEnergyAnalysisSurface overload of SetSurfaces.
        /// </summary>
        public void SetSpacesSurfaces (ref agaEnergyAnalysisSpace eaSpace, ref TreeNode node) {
            if (eaSpace == null) return;

            foreach (var itemSurfaceType in eaSpace.Surfaces.Select (item => new { item = item, surfaceType = item.EnergyElement.SurfaceType.ToString () })

            .OrderBy (c => c.surfaceType)
            .Select (c => c.surfaceType)
            .Distinct ()) {
                var nodeSurfaceType = node.Nodes.Add (itemSurfaceType);
                var dt = this.GetDataTableEnergy ();
                object dtObject = dt;
                nodeSurfaceType.Tag = new TreeViewNodeCommands (TreeViewNodeCommandType.WriteDataTable, ref dtObject);
                foreach (var surfaceEA in eaSpace.Surfaces.Select (item => new { item = item, surfaceType = item.EnergyElement.SurfaceType.ToString () })
                    .Select (c => new { typed = c, name = c.item.EnergyElement.Name })
                    .Where (c => c.typed.surfaceType == itemSurfaceType)
                    .OrderBy (c => c.name)
                    .Select (s => new { name = s.name, item = s.typed.item })) {
                    var surface = surfaceEA.item;

                    object s1 = surface;
                    var table = GetDataTableEnergy ();

                    agaDataBase baseElement = surface;
                    SetRow (ref dt, ref table, ref baseElement);

                    var nodeSurface = nodeSurfaceType.Nodes.Add (surfaceEA.item.EnergyElement.Name);
                    var cm = new TreeViewNodeCommands (TreeViewNodeCommandType.TreeListViewForm, ref s1);
                    object tableObject = table;
                    cm.AddCommand (TreeViewNodeCommandType.WriteDataTable, ref tableObject);
                    nodeSurface.Tag = cm;

                    this.SetSurfaces (ref surface, ref nodeSurface);
                }
            }
        }

        /// <summary>
        /// Parts of an energy analysis element name split on '-': orientation, neighbouring room
        /// number, exposure letter and type.
        /// </summary>
        public class EnergyAnalysisNameData {
            public string Orientation;
            public string ToRoom;
            public string Exposure;
            public string Type;
        }

        /// <summary>
        /// Splits a name on '-' into orientation, optional neighbouring room, exposure and type.
        /// For room 101, "N-101-102-E-W" gives Orientation N, ToRoom 102, Exposure E, Type W. For
        /// "NE-101-E-C-3" the third part is an exposure letter, so ToRoom stays empty, Exposure is
        /// E and Type is C. When a part is missing, the index error is caught and the fields filled
        /// so far are returned.
        /// </summary>
        public static EnergyAnalysisNameData ParseName1 (SpatialElement room, string name) {
            EnergyAnalysisNameData rv = new EnergyAnalysisNameData ();

            try {
                var number = room.Number;
                var toRoom = "";
                var i = 0;
                var exposure = "";
                var s = name.Split ('-');
                rv.Orientation = s[i];
                i++;
                var toRoomN1 = s[i];
                var secondNumber = "";
                i++;
                var toRoomN2 = s[i];
                if (toRoomN2 == "E" || toRoomN2 == "I" || toRoomN2 == "U") {
                    exposure = toRoomN2;
                } else {
                    secondNumber = toRoomN2;
                    // Of the two room numbers, the one that differs from this room's own number
                    // becomes ToRoom. When both equal the room number, ToRoom stays empty.
                    if (toRoomN1 != number) {
                        toRoom = toRoomN1;
                    } else if (secondNumber != number) {
                        toRoom = secondNumber;
                    }
                    i++;
                    exposure = s[i];
                }
                rv.ToRoom = toRoom;
                rv.Exposure = exposure;
                i++;
                rv.Type = s[i];
            } catch { }

            return rv;
        }

        /// <summary>
        /// Parses a name with the same rules and the same results as ParseName1, so the two
        /// examples given there apply here as well.
        /// </summary>
        public static EnergyAnalysisNameData ParseName2 (SpatialElement room, string name) {
            EnergyAnalysisNameData rv = new EnergyAnalysisNameData ();

            try {
                var number = room.Number;
                var toRoom = "";
                var i = 0;
                var exposure = "";
                var s = name.Split ('-');
                rv.Orientation = s[i];
                i++;
                var toRoomN1 = s[i];
                var secondNumber = "";
                i++;
                var toRoomN2 = s[i];
                if (toRoomN2 == "E" || toRoomN2 == "I" || toRoomN2 == "U") {
                    exposure = toRoomN2;
                } else {
                    secondNumber = toRoomN2;
                    if (toRoomN1 != number) {
                        toRoom = toRoomN1;
                    } else if (secondNumber != number) {
                        toRoom = secondNumber;
                    }
                    i++;
                    exposure = s[i];
                }
                rv.ToRoom = toRoom;
                rv.Exposure = exposure;
                i++;
                rv.Type = s[i];
            } catch { }

            return rv;
        }

        /// <summary>
        /// Adds tree nodes for the space's additional objects, such as the corners created by
        /// SetCorners. They are grouped by AdditionalObjectType and sorted by name, and each one
        /// gets a row written to both the type table and its own table. No opening level is added
        /// below them. A null space or a null object list adds nothing.
        /// </summary>
        public void SetSpacesAdditional (ref agaEnergyAnalysisSpace eaSpace, ref TreeNode node) {
            if (eaSpace == null) return;

            if (eaSpace.AdditionalObjects == null) return;

            foreach (var itemSurfaceType in eaSpace.AdditionalObjects.Select (item => new { item = item, surfaceType = item.AdditionalObjectType.ToString () })

                .OrderBy (c => c.surfaceType)
                .Select (c => c.surfaceType)
                .Distinct ()) {
                var nodeSurfaceType = node.Nodes.Add (itemSurfaceType);
                var dt = this.GetDataTableEnergy ();
                object dtObject = dt;
                nodeSurfaceType.Tag = new TreeViewNodeCommands (TreeViewNodeCommandType.WriteDataTable, ref dtObject);
                foreach (var surfaceEA in eaSpace.AdditionalObjects.Select (item => new { item = item, surfaceType = item.AdditionalObjectType.ToString () })
                    .Select (c => new { typed = c, name = c.item.Name })
                    .Where (c => c.typed.surfaceType == itemSurfaceType)
                    .OrderBy (c => c.name)
                    .Select (s => new { name = s.name, item = s.typed.item })) {

                    var s1 = surfaceEA.item;
                    object surface = s1;
                    var table = GetDataTableEnergy ();

                    agaDataBase baseElement = s1;
                    SetRow (ref dt, ref table, ref baseElement);

                    var nodeSurface = nodeSurfaceType.Nodes.Add (surfaceEA.item.Name);
                    var cm = new TreeViewNodeCommands (TreeViewNodeCommandType.TreeListViewForm, ref surface);
                    object tableObject = table;
                    cm.AddCommand (TreeViewNodeCommandType.WriteDataTable, ref tableObject);
                    nodeSurface.Tag = cm;
                }
            }
        }

        /// <summary>
        /// Loads the parameter definitions for the current standard, shows any missing parameters,
        /// and then checks their values. It returns true only when all three steps pass. The value
        /// check may build the energy model through InitModel.
        /// </summary>
        public bool CheckAndRecreateParameters()
        {
            try
            {
                ParameterDefinitions parameterDefinitions = InitParameterDefinitions();
                if (parameterDefinitions == null)
                {
                    return false;
                }

                if (!CheckParametersAll(parameterDefinitions, true))
                {
                    return false;
                }

                if (!CheckParametersValuesAll(parameterDefinitions, false))
                {
                    return false;
                }

                GC.Collect();
                return true;
            }
            catch (Exception ex)
            {
            }

            return false;
        }

        /// <summary>
        /// Resolves an element behind a LinkElementId. A valid host id is looked up in the host
        /// document; otherwise, when both the link instance and the linked element ids are valid,
        /// the element is taken from the linked document. All other cases and any exception give
        /// null.
        /// </summary>
        internal static Autodesk.Revit.DB.Element GetOriginatingElement(Document document, LinkElementId linkElementId)
        {
            try {
                if (linkElementId.HostElementId != ElementId.InvalidElementId) {
                    return CollectorUtils.GetElement(document, linkElementId.HostElementId);
                } else if (linkElementId.LinkInstanceId != ElementId.InvalidElementId && linkElementId.LinkedElementId != ElementId.InvalidElementId) {

                    var instance = CollectorUtils.GetElement (document, linkElementId.LinkInstanceId) as Instance;

                    return CollectorUtils.GetElement (DocumentInfo.GetLinkedDocument (instance), linkElementId.LinkedElementId);
                }
            } catch (System.Exception ex) {
            }
            return null;
        }

        /// <summary>
        /// Resolves the element behind an energy analysis opening by handing the call to
        /// CollectorUtils.
        /// </summary>
        internal static Autodesk.Revit.DB.Element GetOriginatingElement(Document document, EnergyAnalysisOpening opening) {

            return CollectorUtils.GetOriginatingElement(document, opening);
        }
        #endregion
        #region Private methods
        /// <summary>
        /// Builds the detail model and the energy data. Steps in order: check the parameters,
        /// create the model without shading surfaces and with simplified curtain systems, resolve
        /// spatial elements, validate room numbers, add every flagged room with an area above 0.001
        /// to _energyData, and then link surfaces to their neighbouring rooms. The user can cancel
        /// while spaces are being added.
        /// </summary>
        private Result InitModel()
        {
            if (!CheckParameters())
            {
                return Autodesk.Revit.UI.Result.Failed;
            }
            if (_tetaCalculationMethod == default(EnergyCalculator.TetaCalculationMethodEnum))
            {
                return Autodesk.Revit.UI.Result.Failed;
            }

            Progress.Hide();
            var options = new EnergyAnalysisDetailModelOptions();
            options.SimplifyCurtainSystems = true;
            options.IncludeShadingSurfaces = false;

            Progress.Show(_progressTitle, true);
            Progress.SetStatus(Localization.GetString("messageInitializingEnergyModel"));
            Progress.HideCancelButton();

            // A creation failure is shown to the user with the API exception message and ends
            // initialisation with Failed.
            try
            {
                Model = EnergyAnalysisDetailModel.Create(_document, options);
            }
            catch (System.Exception ex)
            {
                UtilitiesBE.ShowText(ex.Message);
                return Autodesk.Revit.UI.Result.Failed;
            }

            _energyAnalysisSpacesFromRevitModel = Model.GetAnalyticalSpaces().ToList();

            Progress.SetStatus(Localization.GetString("messageGettingSpacialElements"));

            _spatialElementsRvt = _energyAnalysisSpacesFromRevitModel
                .Select (item => new { item = item, room = CollectorUtils.GetElement (_document, item.CADObjectUniqueId) as SpatialElement })
                .Select (c => c.room)
                .ToList ();

            // Room numbers must use the same number of '-' separators throughout, because that
            // count is later used to split element names. For example, if "A-101" is met first,
            // _minusCount becomes 1; "B-2-3" or "105" then fails. While no dashed number has been
            // seen, a one-character number from A to Z also fails.
            bool cond = true;
            foreach (var room in _spatialElementsRvt)
            {
                int ix = room.Number.IndexOf('-');
                if (ix > -1)
                {
                    if (_minusCount <= -1)
                    {
                        _minusCount = room.Number.Split('-').Length - 1;
                    }
                    else
                    {
                        if (room.Number.Split('-').Length - 1 == _minusCount)
                        {

                        }
                        else
                        {
                            cond = false;
                            break;
                        }
                    }
                }
                else
                {
                    if (_minusCount > 0)
                    {
                        if (ix == -1)
                        {
                            cond = false;
                            break;
                        }
                    }
                    else
                    {
                        if (room.Number.Length == 1)
                        {
                            char ch = room.Number[0];
                            if (ch >= 'A' && ch <= 'Z')
                            {
                                cond = false;
                                break;
                            }
                        }
                    }
                }
            }

            if (!cond)
            {
                Progress.Hide();
                UtilitiesBE.ShowMessage("globalCaptionWrongNumbers");
                return Autodesk.Revit.UI.Result.Failed;
            }

            Progress.SetStatus(Localization.GetString("messageGettingSpacialElementsData"));
            Progress.ShowCancelButton();
            foreach (EnergyAnalysisSpace energyAnalysisSpace in _energyAnalysisSpacesFromRevitModel)
            {
                SpatialElement room = CollectorUtils.GetElement(_document,
                    energyAnalysisSpace.CADObjectUniqueId) as SpatialElement;
                try
                {
                    Progress.SetComment(room.Number);
                }
                catch
                {
                }

                // Rooms with an area of 0.001 or less in internal units, or without the
                // EnergyAnalysis flag set, are left out of _energyData and so out of every
                // calculation.
                if (room.Area > 0.001)
                {
                    if (ParameterUtils.GetParameterValueAsBooleanNotNullable(
                        room, EnergyParametersConstantsBE.EnergyAnalysis_ParameterName))
                    {
                        _energyData.AddSpace(room, energyAnalysisSpace, _minusCount);
                    }
                }

                if (Progress.WasTerminatedByUser)
                {
                    return Autodesk.Revit.UI.Result.Failed;
                }
            }

            Progress.HideCancelButton();
            Progress.SetComment("");
            Progress.ProgressMargue();

            if (!SetSpatialElements())
            {
                Progress.Hide();
                return Autodesk.Revit.UI.Result.Failed;
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Accepts the document only when the application supports MEP and Teta_it is bound as an
        /// HVAC temperature to the MEP Spaces category; it then records the HVACTemperature method.
        /// Otherwise it creates the parameter once with a value of 0 °C and checks again. A second
        /// failure shows a message naming the parameter and category and returns false.
        /// </summary>
        private bool CheckParameters()
        {
            if (!GlobalErrorHandler.IsApplicationMepSupported(_uiApp.Application))
            {
                UtilitiesBE.ShowMessage("message005");
                return false;
            }

            bool wasCreate = false;
            ParameterDefinitions pdef = new ParameterDefinitions(_uiApp);

            while (true)
            {
                BindingMap bindingMap = _document.ParameterBindings;

                CategorySet categories = null;
                Definition def = GetParametersDefinition(bindingMap, EnergyParametersConstantsBE.Teta_it_ParameterName, out categories);
                if (def != null)
                {
                    if (def.ParameterType == ParameterType.HVACTemperature)
                    {
                        if (categories != null)
                        {
                            if (categories.Contains(_document.Settings.Categories.get_Item(BuiltInCategory.OST_MEPSpaces)))
                            {
                                _tetaCalculationMethod = EnergyCalculator.TetaCalculationMethodEnum.HVACTemperature;
                                return true;
                            }
                        }
                    }
                }
                // The loop runs at most twice: the check, then a single creation attempt, then the
                // check again. wasCreate stops it from creating the parameter repeatedly.
                if (wasCreate)
                {
                    break;
                }

                double paramValue = MyUnit.CovertToAPI(0.0, DisplayUnitType.DUT_CELSIUS);
                pdef.CreateParametersSpecial(BuiltInCategory.OST_MEPSpaces,
                    EnergyParametersConstantsBE.Teta_it_ParameterName, ParameterType.HVACTemperature, BuiltInParameterGroup.PG_ENERGY_ANALYSIS, paramValue, true);

                wasCreate = true;
            }

            string catName = BraviRix.Revit.Extentions.Utilities.Utilities.GetLabelFor (_document, BuiltInCategory.OST_MEPSpaces);

            UtilitiesBE.ShowMessage("message019", new[] { EnergyParametersConstantsBE.Teta_it_ParameterName, catName });

            return false;
        }

        /// <summary>
        /// Полчение определения параметра заданным именем
        /// </summary>
        /// <param name="categories">Категории на которые распространяется данное определение</param>
        private Definition GetParametersDefinition(BindingMap bm, string name, out CategorySet categories)
        {
            // Walks the binding map and returns the first definition with an exactly matching
            // name. Categories are set only when that binding is an InstanceBinding; a type
            // binding returns the definition with null categories.
            categories = null;

            DefinitionBindingMapIterator defIterator = null;
            defIterator = bm.ForwardIterator();
            while (defIterator.MoveNext())
            {
                if (defIterator.Key != null)
                {
                    if (defIterator.Key.Name == name)
                    {
                        InstanceBinding iBinding = defIterator.Current as InstanceBinding;
                        if (iBinding != null)
                        {
                            categories = iBinding.Categories;
                        }
                        return defIterator.Key;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Runs one calculation pass and returns false on any failed step or on cancel. On the
        /// first round it prepares every space (Dkc, corners, optional FiGain), recalculates
        /// unheated space temperatures, and inside a sub-transaction calculates each heated space,
        /// refreshes room data and writes the weekday/weekend temperatures. For the Energy
        /// algorithm it also recalculates unheated temperatures for later rounds and then Q, before
        /// the sub-transaction is committed.
        /// </summary>
        private bool CalculateEnergy1month()
        {
            Progress.ProgressMargue();
            Progress.SetStatus(Localization.GetString("messageProceedingData"));
            if (_energyCalculator == null)
            {
                _energyCalculator = new EnergyCalculator(_uiApp, _energyData, _tetaCalculationMethod);
            }
            _energyCalculator.UseFiGain4Unheated = UseFiGain4Unheated;
            _energyCalculator.SeasonCalculation = SeasonCalculation;

            // Init receives _firstRound so the calculator can tell the first pass from later ones;
            // a false result stops the pass before anything is written.
            if (!_energyCalculator.Init(_libraryLocation, _firstRound))
            {
                return false;
            }

            _energyCalculator.CoolingP = CoolingP;

            if (_firstRound)
            {
                if (!_energyCalculator.InitIsCalculator(_libraryLocation))
                {
                    return false;
                }

                Progress.SetStatus(Localization.GetString("message0018"));
                Progress.ProgressInit(_energyData.Spaces.Count);
                // One corner counter is shared by all spaces, so corner names get indices that do
                // not repeat within the pass.
                int i = 0;
                foreach (agaEnergyAnalysisSpace space in _energyData.Spaces)
                {
                    agaEnergyAnalysisSpace space1 = space;
                    try
                    {
                        Progress.SetComment(space.SpatialElement.Number);
                    }
                    catch
                    {
                    }

                    SetDkc(space);
                    SetCorners(space, ref i);

                    if (UseFiGain4Unheated)
                    {
                        _energyCalculator.SetFiGain(ref space1);
                    }

                    Progress.ProgressNext();
                }

                Progress.ProgressMargue();
                Progress.SetComment("");
                DocumentRefreshUtils.RegenerateDocument(_document);
                GC.Collect();
                Thread.Sleep(TimeOutTimeInterval);
            }

            DocumentRefreshUtils.RegenerateDocument(_document);
            GC.Collect();
            Thread.Sleep(TimeOutTimeInterval);

            Progress.SetStatus(Localization.GetString("message0017"));
            Progress.ProgressMargue();
            Progress.HideCancelButton();

            List<EnergyAnalysisUnheatedSpacesData> unheatedSpaces = null;
            List<string> unheatedRoomIds = null;
            // Collects the unheated spaces and their room ids. A null list is treated as a
            // failure, while an empty list just skips the Teta_it recalculation below.
            if (!_energyCalculator.RecalculateUnheatedTetaInit(ref unheatedSpaces, ref unheatedRoomIds))
            {
                return false;
            }

            if (unheatedSpaces == null)
            {
                return false;
            }

            if (unheatedSpaces.Count > 0)
            {
                Progress.SetStatus(Localization.GetString("message003"));
                if (!_energyCalculator.RecalculateUnheatedTeta_01(unheatedSpaces, unheatedRoomIds, EnergyParametersConstantsBE.Teta_it_ParameterName, true, 5, null))
                { 
                    return false;
                }
            }
            DocumentRefreshUtils.RegenerateDocument(_document);
            GC.Collect();
            string status1 = Localization.GetString("message001");

            // The sub-transaction groups all per-space writes of this pass so that a cancel can
            // undo them. Revit requires an open transaction on the document for it to start.
            SubTransaction t = new SubTransaction(_document);
            t.Start();

            GC.Collect();
            Thread.Sleep(TimeOutTimeInterval);
            if (_firstRound)
            {
                Progress.SetStatus(status1);
                Progress.ProgressInit(_energyData.Spaces.Count);
                Progress.ShowCancelButton();
                foreach (agaEnergyAnalysisSpace space in _energyData.Spaces)
                {
                    agaEnergyAnalysisSpace space1 = space;
                    if (!space.IsUnheted)
                    {
                        // Spaces with more than 50 surfaces get an extra garbage collection and
                        // pause before and after their calculation.
                        int ic = space.Surfaces.Count;
                        if (ic > 50)
                        {
                            GC.Collect();
                            Thread.Sleep(TimeOutTimeInterval);
                        }
                        try
                        {
                            Progress.SetComment(space.SpatialElement.Number);
                        }
                        catch
                        {
                        }

                        _energyCalculator.CalculateEnergy4Space(ref space1, true, true, true);

                        if (ic > 50)
                        {
                            GC.Collect();
                            Thread.Sleep(TimeOutTimeInterval);
                        }
                    }
                    Progress.ProgressNext();
                    // Cancelling rolls back every value written by the per-space loop and ends the
                    // pass with false.
                    if (Progress.WasTerminatedByUser)
                    {
                        SubTransactionUtilities.RollBack(t);
                        return false;
                    }
                }
                
                Progress.HideCancelButton();
                Progress.SetComment("");
                Progress.ProgressMargue();

                DocumentRefreshUtils.RegenerateDocument(_document);
                GC.Collect();
                Thread.Sleep(TimeOutTimeInterval);

                Progress.SetStatus(Localization.GetString("message017"));
                _energyCalculator.RefreshRoomData();
                DocumentRefreshUtils.RegenerateDocument(_document);
                GC.Collect();
                Thread.Sleep(TimeOutTimeInterval);

                // Runs after RefreshRoomData and a regeneration, so each space's weekday and
                // weekend temperatures are derived from the values just calculated.
                RecalculateTeta(_energyCalculator);
                DocumentRefreshUtils.RegenerateDocument(_document);
                GC.Collect();
                Thread.Sleep(TimeOutTimeInterval);
            }

            if (CalculationAlgorithm == EnergyCalculator.CalculationAlgorithmEnum.Energy)
            {
                // On later months the unheated spaces' weekday and weekend temperatures are
                // recalculated from the new outdoor conditions, because the first-round per-space
                // pass does not run again. A failure rolls back the sub-transaction.
                if (!_firstRound)
                {
                    if (!_energyCalculator.RecalculateUnheatedTeta_01(unheatedSpaces, unheatedRoomIds, EnergyParametersConstantsBE.Teta_it_WD_ParameterName, true, 5, null))
                    { 
                        t.RollBack();
                        return false;
                    }
                    if (!_energyCalculator.RecalculateUnheatedTeta_01(unheatedSpaces, unheatedRoomIds, EnergyParametersConstantsBE.Teta_it_WE_ParameterName, true, 5, null))
                    { 
                        t.RollBack();
                        return false;
                    }
                }

                DocumentRefreshUtils.RegenerateDocument(_document);
                GC.Collect();

                _energyCalculator.RecalculateQ();

                DocumentRefreshUtils.RegenerateDocument(_document);
                GC.Collect();
            }
            t.Commit();
            GC.Collect();

            return true;
        }

        private void SetFi(agaEnergyAnalysisSpace space)
        {
        }

        /// <summary>
        /// For every collected space, asks the calculator for its weekday and weekend Teta_it
        /// values and writes them to the Teta_it_WD and Teta_it_WE parameters, then regenerates
        /// once at the end.
        /// </summary>
        private void RecalculateTeta(EnergyCalculator ec)
        {
            foreach (agaEnergyAnalysisSpace space in _energyData.Spaces)
            {
                double dayValue = 0.0;
                double weekEndValue = 0.0;

                agaEnergyAnalysisSpace space1 = space;
                ec.GetSpaceElementTeta_it_Parameters(ref space1, ref dayValue, ref weekEndValue);

                ec.SetParameterTeta(space.SpatialElement, EnergyParametersConstantsBE.Teta_it_WD_ParameterName, dayValue);
                ec.SetParameterTeta(space.SpatialElement, EnergyParametersConstantsBE.Teta_it_WE_ParameterName, weekEndValue);
            }
            DocumentRefreshUtils.RegenerateDocument(_document);
        }


        /// <summary>
        /// Finds vertical corners between exterior walls of one space. Every polyloop edge of every
        /// exterior wall surface is compared with every other edge; two equal edges from different
        /// walls form a corner, unless exactly one of the two walls is a curtain wall. Each corner
        /// becomes an additional object of type "C", named from both orientations, the room number,
        /// the exposure, the type and the running index.
        /// </summary>
        private void SetCorners(agaEnergyAnalysisSpace space, ref int index)
        {
            var roomName = space.SpatialElement.Name;

            var outerWalls = space.Surfaces
                .Select (item => new { item = item, st = item.EnergyElement.SurfaceType })
                .Where (c => c.st == Autodesk.Revit.DB.Analysis.EnergyAnalysisSurfaceType.ExteriorWall)
                .Select (c => new { item = c.item, id = c.item.OriginatingElement.Id.IntegerValue })
                .ToList ();
            if (outerWalls.Count > 0) {

                List<SurfaceData> sds = new List<SurfaceData>();
                foreach (var sdd in outerWalls) {
                    Polyloop polyLoop = sdd.item.EnergyElement.GetPolyloop();
                    foreach (Line line in PolyLoopUtils.GetLines(_uiApp.Application, polyLoop)) {
                        sds.Add(new SurfaceData(line, sdd.item));
                    }
                }
                // The pairs are checked in O(n²) over all edges. Starting j at i + 1 means each
                // pair is checked once, so a shared edge gives one corner and not two.
                for (int i = 0; i < sds.Count; i++) {
                    for (int j = i + 1; j < sds.Count; j++) {
                        if (LineUtils.AreLinesEqual(sds[i].Line, sds[j].Line)) {
                            if (sds[i].Surface.OriginatingElement is Wall && sds[j].Surface.OriginatingElement is Wall) {
                                if (sds[i].Surface.OriginatingElement.UniqueId != sds[j].Surface.OriginatingElement.UniqueId) {
                                    var wall1 = sds[i].Surface.OriginatingElement as Wall;
                                    var wall2 = sds[j].Surface.OriginatingElement as Wall;
                                    if (wall1 == null || wall2 == null ||
                                        (wall1.WallType.Kind != WallKind.Curtain && wall2.WallType.Kind != WallKind.Curtain) ||
                                        wall1.WallType.Kind == wall2.WallType.Kind) {
                                        List<object> ao = new List<object>();
                                        ao.Add(sds[i].Line);
                                        ao.Add(sds[i].Surface);
                                        ao.Add(sds[j].Surface);

                                        var twall = new agaEnergyAnalysisAdditionalObject (space.SpatialElement, ao,
                                            EnergyAnalysisAdditionalObjectTypeEnum.Corner);
                                        // The description lists the two originating element ids,
                                        // and the corner's height and perimeter are both the
                                        // shared edge length.
                                        twall.Description =
                                                sds[i].Surface.OriginatingElement.Id.ToString() + " - " +
                                                sds[j].Surface.OriginatingElement.Id.ToString();
                                        twall.Height = sds[i].Line.Length;
                                        twall.Perimeter = sds[i].Line.Length;
                                        twall.Type = "C";

                                        twall.Exposure = GetExposure4Corner(sds, sds[i], sds[j]);
                                        index++;
                                        // The name follows the layout read by ParseName1:
                                        // orientations "N" and "E", room 101, exposure "E" and
                                        // index 3 give "NE-101-E-C-3".
                                        twall.Name = sds[i].Surface.Orientation + sds[j].Surface.Orientation + "-" +
                                            space.SpatialElement.Number + "-" + twall.Exposure + "-" + twall.Type + "-" + index.ToString();

                                        space.AddAdditionalObject(twall);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Working record for one wall surface. SetDkc fills Vector with the wall's location
        /// direction; SetCorners and GetExposure4Corner use Line, one polyloop edge of the surface,
        /// and IsVertical records whether that edge is vertical.
        /// </summary>
        private class SurfaceData
        {
            public XYZ  Vector;
            public Line Line;
            public agaEnergyAnalysisSurface Surface;
            public bool IsVertical;

            public SurfaceData()
            {
            }

            public SurfaceData(XYZ Vector, agaEnergyAnalysisSurface Surface)
            {
                this.Vector = Vector;
                this.Surface = Surface;
            }

            public SurfaceData(Line line, agaEnergyAnalysisSurface Surface)
            {
                this.Line = line;
                this.Surface = Surface;
                if (LineUtils.IsLineVertical(line) == Microsoft.VisualBasic.TriState.True)
                {
                    IsVertical = true;
                }
                else
                {
                    IsVertical = false;
                }
            }
        }
        
        /// <summary>
        /// Groups the space's exterior walls by direction and sets the Dkc parameter from the
        /// result: 1.0 when all walls are parallel or no direction has openings, 1.1 when one
        /// direction has openings, and 1.2 when more than one has. A space without exterior walls
        /// gets 1.0. Exceptions are swallowed, and the parameter keeps its previous value.
        /// </summary>
        private void SetDkc(agaEnergyAnalysisSpace space)
        {
            try
            {
                var roomName = space.SpatialElement.Name;
                var exteriorWalls = space.Surfaces
                    .Select (item => new { item = item, st = item.EnergyElement.SurfaceType })
                    .Where (c => c.st == Autodesk.Revit.DB.Analysis.EnergyAnalysisSurfaceType.ExteriorWall)
                    .Select (c => new { item = c.item })
                    .ToList ();
                if (exteriorWalls.Count > 0) {
                    int ixCorners = 0;
                    List<List<SurfaceData>> listLines = new List<List<SurfaceData>>();

                    List<SurfaceData> ser = new List<SurfaceData>();
                    // Directions come from each wall's location curve, so the originating element
                    // of every exterior wall surface has to be a curve-based element.
                    var vector = LocationUtils.GetLocationCurveCurve(exteriorWalls[0].item.OriginatingElement).GetVectorOfCurve();
                    ser.Add(new SurfaceData(vector, exteriorWalls[0].item));
                    listLines.Add(ser);
                    ixCorners++;

                    for (int ii = 1; ii < exteriorWalls.Count; ii++) {
                        var eaSurface = exteriorWalls[ii];
                        var vector1 = LocationUtils.GetLocationCurveCurve(eaSurface.item.OriginatingElement).GetVectorOfCurve();

                        bool isAdded = false;

                        foreach (var ss in listLines) {
                            foreach (var sds in ss) {
                                var vector2 = sds.Vector;
                                var angle = AngleUtils.GetAngleNullable(vector1, vector2);
                                if (angle.HasValue) {
                                    var result = angle.Value;
                                    // Two walls fall into the same group when their angle is
                                    // within 0.001 radians of 0 or of π, so opposite walls of a
                                    // straight façade share a group. The added entry stores the
                                    // group's existing vector.
                                    if (Math.Abs(result) < 0.001 ||
                                        Math.PI - Math.Abs(result) < 0.001) {
                                        ss.Add(new SurfaceData(vector2, eaSurface.item));
                                        isAdded = true;
                                        break;
                                    }
                                }
                            }
                            if (isAdded) {
                                break;
                            }
                        }

                        if (!isAdded) {
                            List<SurfaceData> ser1 = new List<SurfaceData>();
                            var vector3 = LocationUtils.GetLocationCurveCurve(exteriorWalls[ii].item.OriginatingElement).GetVectorOfCurve();
                            ser1.Add(new SurfaceData(vector3, exteriorWalls[ii].item));
                            listLines.Add(ser1);

                            ixCorners++;
                        }
                    }

                    Parameter param = space.SpatialElement.GetParameter(EnergyParametersConstantsBE.Dkc_ParameterName);

                    if (param != null)
                    {
                        if (listLines.Count == 1)
                        {
                            param.Set(1.0);
                        }
                        else
                        {
                            // A direction counts once when the wall with the most openings in it
                            // has at least one. For an L-shaped room with windows on only one wing
                            // this gives one entry and a value of 1.1.
                            List<bool> directionsWithOpenings = new List<bool>();
                            foreach (var line in listLines)
                            {
                                var wallsByOpenings = line
                                    .Select (item => new { item = item, OpeningsCount = item.Surface.Openings.Count () })
                                    .OrderByDescending (c => c.OpeningsCount)
                                    .Select (
                                        c =>
                                            new {
                                                number = c.item.Surface.EnergySpace.SpatialElement.Number,
                                                name = c.item.Surface.EnergySpace.SpatialElement.Name, item = c.item, countOpenings = c.OpeningsCount
                                            })
                                    .ToList ();

                                if (wallsByOpenings.Count > 0)
                                {
                                    if (wallsByOpenings[0].countOpenings > 0)
                                    {
                                        directionsWithOpenings.Add(true);
                                    }
                                }
                            }

                            if (directionsWithOpenings.Count == 0)
                            {
                                param.Set(1.0);
                            }
                            else if (directionsWithOpenings.Count == 1)
                            {
                                param.Set(1.1);
                            }
                            else if (directionsWithOpenings.Count > 1)
                            {
                                param.Set(1.2);
                            }
                        }
                    }
                    else
                    {
                        param.Set(1.0);
                    }
                }
                else
                {
                    ParameterUtils.SetParameterValue(space.SpatialElement, EnergyParametersConstantsBE.Dkc_ParameterName, 1.0);
                }
            }
            catch (Exception ex)
            {
            }
        }

        #region Spatial data
        /// <summary>
        /// Gives every surface a back reference to its space and turns each surface's and opening's
        /// ToRoom number into the matching spatial element. It returns false when the user cancels.
        /// </summary>
        private bool SetSpatialElements()
        {
            Progress.SetStatus(Localization.GetString("message002"));
            Progress.ProgressInit(_energyData.Spaces.Count);
            Progress.ShowCancelButton();

            foreach (var space in _energyData.Spaces)
            {
                try
                {
                    Progress.SetComment(space.SpatialElement.Number);
                }
                catch { }

                foreach (var surface in space.Surfaces)
                {
                    surface.EnergySpace = space;
                    if (surface.ToRoom != null && surface.ToRoom != "")
                    {
                        surface.ToRoomSpatialElement = GetSpatialElement(surface.ToRoom);
                    }

                    foreach (var opening in surface.Openings)
                    {
                        if (opening.ToRoom != null && opening.ToRoom != "")
                        {
                            opening.ToRoomSpatialElement = GetSpatialElement(opening.ToRoom);
                        }
                    }
                }

                if (Progress.WasTerminatedByUser)
                {
                    return false;
                }

                Progress.ProgressNext();
            }

            Progress.SetComment("");
            Progress.HideCancelButton();
            Progress.ProgressMargue();

            return true;
        }

        /// <summary>
        /// Returns the spatial element whose number matches exactly, but only when exactly one
        /// element has that number; no match or a duplicate number gives null.
        /// </summary>
        private SpatialElement GetSpatialElement(string Number)
        {
            SpatialElement rv = null;

            var els = _spatialElementsRvt.Select (item => new { item = item, number = item.Number })
                .Where (c => c.number == Number)
                .Select (c => new { number = c.number, item = c.item })
                .ToList ();
            if (els.Count () == 1) {
                rv = els.First().item;
            }
            return rv;
        }
        #endregion
        #region Analytical data
        /// <summary>
        /// Adds one row per analytical space whose element still resolves, holding the element info
        /// and the space object itself in an extra column added here.
        /// </summary>
        private void FillAnalyticalSpacesData(ref DataTable dt)
        {
            dt.Columns.Add(GlobalConstantsAnalysis.Field_EnergyAnalysisObject,
                typeof(Autodesk.Revit.DB.Analysis.EnergyAnalysisSpace));

            foreach (EnergyAnalysisSpace EnergyAnalysisSpace in _energyAnalysisSpacesFromRevitModel)
            {
                Autodesk.Revit.DB.Element element = CollectorUtils.GetElement(_document,
                    EnergyAnalysisSpace.CADObjectUniqueId);

                if (element != null)
                {
                    DataRow drID = dt.NewRow();
                    ElementInfoCS hid = new ElementInfoCS(element, true);
                    drID["AGAElementHid"] = hid;
                    drID[GlobalConstantsAnalysis.Field_EnergyAnalysisObject] = EnergyAnalysisSpace;
                    dt.Rows.Add(drID);
                }
            }
        }

        /// <summary>
        /// Refills both element collections from the model's analytical spaces, marks every
        /// resolved element as selected, and returns the space list through the last argument.
        /// </summary>
        private void GetAnalyticalSpacesData(ref List<ElementInfoCS> _allElements,
            ref HashSet<ElementInfoCS> _selectedElements, ref List<EnergyAnalysisSpace> energyAnalysisSpace)
        {
            _allElements = new List<ElementInfoCS>();
            _selectedElements = new HashSet<ElementInfoCS>();

            energyAnalysisSpace = Model.GetAnalyticalSpaces().ToList();
            for (int i = 0; i < energyAnalysisSpace.Count; i++)
            {
                EnergyAnalysisSpace eas = energyAnalysisSpace[i];
                Autodesk.Revit.DB.Element element = CollectorUtils.GetElement(_document, eas.CADObjectUniqueId);
                if (element != null)
                {
                    ElementInfoCS cs = new ElementInfoCS(element, true);
                    _allElements.Add(cs);
                    _selectedElements.Add(cs);
                }
            }
        }

        /// <summary>
        /// Pairs an unheated space with its room's unique id in the lists passed to the unheated
        /// temperature recalculation.
        /// </summary>
        public class EnergyAnalysisUnheatedSpacesData
        {
            public agaEnergyAnalysisSpace space;
            public string roomUid;
        }

        /// <summary>
        /// Adds opening nodes under a surface node, grouped by opening type and sorted by name,
        /// with rows in both the type table and a per-opening table. It returns the sum of the
        /// opening areas in display units through areaNetto, which the caller subtracts from the
        /// surface's gross area. A null surface returns zero.
        /// </summary>
        private void SetSurfaces(SpatialElement room, ref EnergyAnalysisSurface surface, ref TreeNode node,
            ref double areaNetto)
        {
            areaNetto = 0.0;
            if (surface == null)
            {
                return;
            }

            var openingsEA = surface.GetAnalyticalOpenings().ToList();
            foreach (var itemOpeningType in openingsEA.Select (item => new { item = item, openingType = item.OpeningType.ToString () })

                .OrderBy (c => c.openingType)
                .Select (c => c.openingType)
                .Distinct ()) {
                var nodeOpeningType = node.Nodes.Add (itemOpeningType);
                var dt = this.GetDataTable ();
                object dtObject = dt;
                nodeOpeningType.Tag = new TreeViewNodeCommands (TreeViewNodeCommandType.WriteDataTable, ref dtObject);
                foreach (var openingEA in openingsEA.Select (item => new { item = item, openingType = item.OpeningType.ToString () })
                    .Select (c => new { typed = c, name = c.item.Name })
                    .Where (c => c.typed.openingType == itemOpeningType)
                    .OrderBy (c => c.name)
                    .Select (s => new { name = s.name, item = s.typed.item })) {

                    var es = openingEA.item;

                    object opening = es;
                    var table = GetDataTable();

                    var rowOpeningType = dt.NewRow ();
                    var rowOpening = table.NewRow ();
                    var description = es.OriginatingElementDescription;
                    rowOpeningType["Description"] = description;
                    rowOpening["Description"] = description;
                    var height = MyUnit.CovertFromAPI (_document, UnitType.UT_Length, es.Height, 3);
                    rowOpeningType["Height"] = height;
                    rowOpening["Height"] = height;
                    var width = MyUnit.CovertFromAPI (_document, UnitType.UT_Length, es.Width, 3);
                    rowOpeningType["Width"] = width;
                    rowOpening["Width"] = width;
                    var area = MyUnit.CovertFromAPI (_document, UnitType.UT_Area, es.GetPolyloop ().ComputeArea (), 3);
                    rowOpeningType["AreaBrutto"] = area;
                    rowOpening["AreaBrutto"] = area;
                    // An opening has no openings of its own, so its net area is written as its
                    // gross area.
                    rowOpeningType["AreaNetto"] = area;
                    rowOpening["AreaNetto"] = area;

                    areaNetto += area;

                    dt.Rows.Add (rowOpeningType);
                    table.Rows.Add (rowOpening);

                    var nodeOpening = nodeOpeningType.Nodes.Add (openingEA.name);
                    var cm = new TreeViewNodeCommands (TreeViewNodeCommandType.TreeListViewForm, ref opening);
                    object tableObject = table;
                    cm.AddCommand (TreeViewNodeCommandType.WriteDataTable, ref tableObject);
                    nodeOpening.Tag = cm;
                }
            }
        }
        #endregion

        #region Low level
        /// <summary>
        /// Builds the path from the normative library and the standard's directory for this
        /// document, then reads the parameter definitions from the XML and text files found there.
        /// A missing path or any exception gives null.
        /// </summary>
        private ParameterDefinitions InitParameterDefinitions()
        {
            try
            {
                string fullPathNormatives = CalculationStandard.GetNormativeLibraryPath(_libraryLocation);
                if (fullPathNormatives != null)
                {
                    string shortPath = CalculationStandard.GetDirectory(_document, fullPathNormatives, true, true);
                    if (shortPath != null)
                    {
                        string fullPath = System.IO.Path.Combine(fullPathNormatives, shortPath);
                        return ParameterDefinitions.DeserializeXml(
                            _uiApp, fullPath, "TransmitionBuiltInParameters.xml", "TransmitionBuiltInParameters.txt");
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }

        /// <summary>
        /// Returns true when every defined parameter exists. Otherwise, if showData is set or
        /// comments were returned, it shows the missing-parameter table sorted by type and name,
        /// and returns false.
        /// </summary>
        private bool CheckParametersAll(ParameterDefinitions oParameterDefinitions, bool showData)
        {
            try
            {
                // Check parameters
                DataTable dt = null;
                string comments = null;
                if (oParameterDefinitions.CheckParameters(ref dt, ref comments))
                {
                    return true;
                }
                else
                {
                    if (showData ||  ! string.IsNullOrEmpty(comments))
                    {
                        if (dt != null)
                        {
                            string title = "Not Found Parameters";
                            if ( ! string.IsNullOrEmpty(comments) )
                            {
                                title = comments;
                            }
                            Progress.Hide ();
                            dt.DefaultView.Sort = "NotFoundType, Name";
                            FormShowData fsd = new FormShowData(dt.DefaultView, title,
                                DataGridViewSelectionMode.FullRowSelect, new[] { false, true, true, false, true },
                                new[] { 10, 100, 200, 10, 200 },
                                new[] { "ParameterDefinition", "Parameter Name", "Categories", "vz", "Comments" },
                                -1, new Size(550, 300), null) { HideCancelButton = true };
                            fsd.ShowDialog();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return false;
        }

        /// <summary>
        /// Collects every missing or empty required value into a table: category-based definitions
        /// with CheckValue set for each collected element, Teta_itwe on every space, project
        /// information values, and the envelope-specific checks. The method returns true only when
        /// no rows are found. Otherwise it shows the table with a "show elements" context menu item
        /// and returns false.
        /// </summary>
        private bool CheckParametersValuesAll(ParameterDefinitions oParameterDefinitions, bool showData)
        {
            try {
                if (Model == null)
                {
                    if (InitModel() != Autodesk.Revit.UI.Result.Succeeded)
                    {
                        return false;
                    }
                }

                if (_energyData == null)
                {
                    return false;
                }
                if (_energyData.Spaces == null)
                {
                    return false;
                }

                Progress.SetStatus(Localization.GetString("message016"));
                Dictionary<string, Autodesk.Revit.DB.Element> elements = _energyData.GetElements();

                DataTable dt = CreateDataTable();

                // Only definitions marked with CheckValue take part in the category and
                // project-information checks.
                var pdcs = oParameterDefinitions.Parameters.Where(pd => pd.CheckValue).ToList();

                foreach (var cats in elements.Values.Select (element => new { element = element, catId = element.Category.Id.IntegerValue })
                    .Select (c => c.catId)
                    .Distinct ()
                    .ToList ())
                {
                    // For one category id, lists the names of the definitions that apply to it;
                    // each element of that category is then checked against all of those names.
                    var catIdsCatId = pdcs
                        .SelectMany (pd => pd.Categories, (pd, pdcatId) => new { pd = pd, pdcatId = pdcatId })
                        .Where (c => (int) c.pdcatId.Id == cats)
                        .Select (c => new { name = c.pd.Name, BItem = c.pdcatId.Id })
                        .ToList ();
                    foreach (var element in elements.Values.Where (el => el.Category.Id.IntegerValue == cats)) {
                        foreach (var c in catIdsCatId) {
                            CheckValue (ref dt, element, c.name);
                        }
                    }
                }

                foreach (agaEnergyAnalysisSpace space in _energyData.Spaces)
                {
                    // checkDouble0 is false here, so a zero Teta_itwe is accepted and only a
                    // missing parameter or missing value is reported.
                    CheckValue(ref dt, space.SpatialElement, EnergyParametersConstantsBE.Teta_itwe_ParameterName, false);
                }

                var projectInfoParameters = pdcs
                    .SelectMany (pd => pd.Categories, (pd, pdcatId) => new { pd = pd, pdcatId = pdcatId })
                    .Where (c => c.pdcatId.Id == BuiltInCategory.OST_ProjectInformation)
                    .Select (c => new { name = c.pd.Name, BItem = c.pdcatId.Id })
                    .ToList ();
                var pi = _document.ProjectInformation;
                foreach (var c in projectInfoParameters) {
                    CheckValue(ref dt, pi, c.name);
                }

                CheckParameterValuesSpecial(ref dt, elements);

                if (dt.Rows.Count > 0)
                {
                    Progress.Hide();
                    string partString = Localization.GetString("message014");
                    var fsd = new FormShowData(dt.DefaultView, partString,
                        DataGridViewSelectionMode.FullRowSelect, new[] { true }, new[] { 75 },
                        null, -1, new Size(550, 300), null) {HideCancelButton = true};
                    fsd.InitGridContextMenuStrip(fsd);
                    fsd.ShowDataAfterShown += CheckParametersValuesAll_ShowDataAfterShown;
                    fsd.ShowDialog();
                }
                else
                {
                    return true;
                }

            }
            catch (Exception ex)
            {
            }

            return false;
        }

        /// <summary>
        /// Adds the "show elements" item to the grid's context menu once the form is shown, because
        /// the menu strip exists only after InitGridContextMenuStrip and the form has been
        /// displayed.
        /// </summary>
        private void CheckParametersValuesAll_ShowDataAfterShown(object sender, EventArgs e)
        {
            FormShowData fs = sender as FormShowData;
            if (fs != null)
            {
                ToolStripMenuItem showElementsItem = new ToolStripMenuItem();
                showElementsItem.Name = "miShowElements";
                showElementsItem.Text = Localization.GetString("menuItemShowElementById");
                showElementsItem.Click += miShowElements_Click;
                fs.GridContextMenuStrip.Items.Add(showElementsItem);
            }
        }


        /// <summary>
        /// Selects and zooms to the elements of the selected grid rows, read from the ElementId
        /// column. Rows that fail to convert or resolve are skipped. The form is expected in the
        /// menu strip's Tag; without it nothing happens. The click sets CommitTransaction and
        /// closes the form.
        /// </summary>
        private void miShowElements_Click(object sender, EventArgs e)
        {
            FormShowData fs = (sender as ToolStripDropDownItem).Owner.Tag as FormShowData;
            if (fs != null)
            {
                ElementSet es = new ElementSet();
                foreach (DataGridViewRow dgv in fs.dataGrid.SelectedRows)
                {
                    try
                    {
                        var id = (int)dgv.Cells["ElementId"].Value;
                        var el = CollectorUtils.GetElement(_document, id);
                        if (el != null)
                        {
                            es.Insert(el);
                        }
                    }
                    catch { }
                }

                SelectionUtils.SelectElements(_uiApp.ActiveUIDocument, es, true);
                _uiApp.ActiveUIDocument.ShowElements(es);

                CommitTransaction = true;

                fs.Close();
            }
        }

        /// <summary>
        /// Checks the building envelope. Every ceiling, door, floor, roof, foundation, wall or
        /// window whose U value is missing is reported. Then the distinct element types are checked
        /// for ki, ke, Rse and Rsi when the Energy algorithm is used. Curtain walls are checked for
        /// their frame and glazing values, and project information for the ground and correction
        /// values.
        /// </summary>
        private void CheckParameterValuesSpecial(ref DataTable dt, Dictionary<string, Autodesk.Revit.DB.Element> elements)
        {
            int iCeilings = (int)BuiltInCategory.OST_Ceilings;
            int iDoors = (int)BuiltInCategory.OST_Doors;
            int iFloors = (int)BuiltInCategory.OST_Floors;
            int iRoofs = (int)BuiltInCategory.OST_Roofs;
            int iStructuralFoundation = (int)BuiltInCategory.OST_StructuralFoundation;
            int iWalls = (int)BuiltInCategory.OST_Walls;
            int iWindows = (int)BuiltInCategory.OST_Windows;

            var envelopeElements = elements.Values
                        .Select (element => new { element = element, catId = element.Category == null ? -1 : element.Category.Id.IntegerValue })
                        .Select (c => new { element = c.element, elementType = c.element.GetObjectTypeAsElementType (), catId = c.catId })
                        .Select (c => new { element = c.element, u = c.element.GetParameterValueAsDoubleNotNullable (EnergyParametersConstantsBE.U_ParameterName), elementType = c.elementType, catId = c.catId })
                        .Select (c => new { element = c.element, u = c.u, uValue = c.elementType.GetParameterValueAsDoubleNotNullable (EnergyParametersConstantsBE.U_Value_ParameterName), elementType = c.elementType, catId = c.catId })
                        .Select (c => new { element = c.element, u = c.u, uValue = c.uValue, ufinal = c.u > 0.0001 ? c.u : c.uValue, elementType = c.elementType, catId = c.catId })
                        .Where (c => c.catId == iCeilings || c.catId == iDoors || c.catId == iFloors || c.catId == iRoofs || c.catId == iStructuralFoundation || c.catId == iWalls || c.catId == iWindows)
                        .Select (c => new { element = c.element, u = c.u, uValue = c.uValue, ufinal = c.ufinal, elementType = c.elementType, catId = c.catId })
                        .ToList ();

            foreach (var envelopeElement in envelopeElements)
            {
                if (envelopeElement.ufinal < 1E-4) {
                    AddRow(ref dt, envelopeElement.element, EnergyParametersConstantsBE.U_Value_ParameterName);
                }
            }

            foreach (var uid in envelopeElements
                .Select (item => new { item = item, name = item.elementType.UniqueId })
                .Select (c => c.name)
                .Distinct ())
            {
                Autodesk.Revit.DB.Element el = null;
                try
                {
                    el = CollectorUtils.GetElement(_document, uid);

                    // Ceilings, doors and windows take part in the U check only. Curtain wall
                    // types are skipped here because they are checked below through their own
                    // parameters.
                    if (el.Category.Id.IntegerValue == iFloors || el.Category.Id.IntegerValue == iRoofs ||
                        el.Category.Id.IntegerValue == iStructuralFoundation || el.Category.Id.IntegerValue == iWalls)
                    {
                        WallType wt = el as WallType;
                        if (wt != null)
                        {
                            if (wt.Kind == WallKind.Curtain)
                            {
                                continue;
                            }
                        }

                        if (CalculationAlgorithm == EnergyCalculator.CalculationAlgorithmEnum.Energy)
                        {
                            CheckValue(ref dt, el, EnergyParametersConstantsBE.ki_ParameterName);
                            CheckValue(ref dt, el, EnergyParametersConstantsBE.ke_ParameterName);
                            CheckValue(ref dt, el, EnergyParametersConstantsBE.Rse_ParameterName);
                            CheckValue(ref dt, el, EnergyParametersConstantsBE.Rsi_ParameterName);
                        }
                    }
                }
                catch { }
            }
            var curtainWalls = elements.Values
                        .Select (element => new { element = element, wall = element as Wall })
                        .Select (c => new { element = c.element, wall = c.wall, walKind = c.wall == null ? WallKind.Unknown : c.wall.WallType.Kind })
                        .Where (c => c.walKind == WallKind.Curtain)
                        .Select (c => c.wall)
                        .ToList ();

            foreach (var wall in curtainWalls)
            {
                // Curtain wall values are checked with checkDouble0 false, so zero is a valid
                // value and only a missing parameter or missing value is reported.
                CheckValue(ref dt, wall, EnergyParametersConstantsBE.Ff_ParameterName, false);
                CheckValue(ref dt, wall, EnergyParametersConstantsBE.Fs_ParameterName, false);
                CheckValue(ref dt, wall, EnergyParametersConstantsBE.Fv_ParameterName, false);
                CheckValue(ref dt, wall, EnergyParametersConstantsBE.Fw_ParameterName, false);
                CheckValue(ref dt, wall, EnergyParametersConstantsBE.Fc_ParameterName, false);
                CheckValue(ref dt, wall, EnergyParametersConstantsBE.g_ParameterName, false);
            }

            Autodesk.Revit.DB.Element pi = _document.ProjectInformation;

            CheckValue(ref dt, pi, EnergyParametersConstantsBE.k_d1_ParameterName, false);
            CheckValue(ref dt, pi, EnergyParametersConstantsBE.k_d2_ParameterName, false);
            CheckValue(ref dt, pi, EnergyParametersConstantsBE.GroundElevation_ParameterName, false);

            CheckValue(ref dt, pi, EnergyParametersConstantsBE.Delta_kh0_ParameterName, false);
            CheckValue(ref dt, pi, EnergyParametersConstantsBE.Delta_kh10_ParameterName, false);
            CheckValue(ref dt, pi, EnergyParametersConstantsBE.Delta_kh30_ParameterName, false);
            CheckValue(ref dt, pi, EnergyParametersConstantsBE.Delta_ko_ParameterName, false);

            CheckValue(ref dt, pi, EnergyParametersConstantsBE.Delta_kw0_ParameterName, false);
            CheckValue(ref dt, pi, EnergyParametersConstantsBE.Delta_kw6_ParameterName, false);

            CheckValue(ref dt, pi, EnergyParametersConstantsBE.ntv_ParameterName, false);
        }

        /// <summary>
        /// Reports a parameter when it is missing, when checHasValue is set and it has no value, or
        /// when checkDouble0 is set and it is a double with an absolute value below 0.00001.
        /// Integer or string parameters holding zero are not reported.
        /// </summary>
        private void CheckValue(ref DataTable dt, Autodesk.Revit.DB.Element el, string name, bool checkDouble0 = true, bool checHasValue = true)
        {
            Parameter param = el.GetParameter(name);

            if (param == null)
            {
                AddRow(ref dt, el, name);
                return;
            }

            if (checHasValue)
            {
                if (!param.HasValue)
                {
                    AddRow(ref dt, el, name);
                    return;
                }
            }
            if (checkDouble0)
            {
                if (param.StorageType == StorageType.Double)
                {
                    if (Math.Abs(param.AsDouble()) < 0.00001)
                    {
                        AddRow(ref dt, el, name);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the result table for value checks and makes sure the parameter data manager
        /// exists, which AddRow needs to look up tooltips.
        /// </summary>
        private DataTable CreateDataTable()
        {
            if (_parameterDataManager == null)
            {
                _parameterDataManager = ParameterDataManager.Init(_uiApp);
            }
            return new DataTable()
            {
                Columns =
                {
                    {"ElementId", typeof(int) },
                    "Category", "Family", "Type", "ParameterName", "ToolTip"
                }

            };
        }

        /// <summary>
        /// Writes the element id, its category, family and type, the parameter name and a tooltip
        /// looked up by parameter name and built-in category name. If any step throws, the row
        /// holds -1 and a crash marker instead, so the failure still shows in the list.
        /// </summary>
        private void AddRow(ref DataTable dt, Autodesk.Revit.DB.Element el, string name)
        {
            try
            {
                ElementInfoCS ei = new ElementInfoCS(el, true);
                var catId = (BuiltInCategory) el.Category.Id.IntegerValue;

                var dataRow = dt.NewRow();
                dataRow["ElementId"] = el.Id.IntegerValue;
                dataRow["Category"] = ei.Category;
                dataRow["Family"] = ei.Family;
                dataRow["Type"] = ei.Type;
                dataRow["ToolTip"] = _parameterDataManager.GetToolTip(name, catId.ToString());
                dataRow["ParameterName"] = name;

                dt.Rows.Add(dataRow);
            }
            catch (Exception ex)
            {
                dt.Rows.Add(new object[] { -1, "***  Crash  *** " });
            }
        }

        /// <summary>
        /// Classifies a corner between two walls as exterior "E" or interior "I". It takes a
        /// horizontal direction along each wall away from the corner point and decides the side
        /// with isOnTheLeft, using the sum of the two surfaces' polyloop directions. It then
        /// measures the angle on the horizontal plane from one direction to the other, and an angle
        /// above π gives "E". Collinear walls, missing directions, an undecided side or any
        /// exception give "".
        /// </summary>
        private string GetExposure4Corner(List<SurfaceData> listSurfaceData, SurfaceData sd, SurfaceData sd1)
        {
            try
            {
                var w1 = sd.Surface.OriginatingElement as Wall;
                var w2 = sd1.Surface.OriginatingElement as Wall;
                var vector1 = sd.Surface.EnergyElement.GetPolyloop().Direction;
                var vector2 = sd1.Surface.EnergyElement.GetPolyloop().Direction;

                var cornerStartPoint = sd.Line.GetEndPoint(0);

                var upVector = new XYZ(0.0, 0.0, 1);

                var pv2 = GetVectorFromPoint(cornerStartPoint, w1, listSurfaceData);
                var sv2 = GetVectorFromPoint(cornerStartPoint, w2, listSurfaceData);
                if (pv2 == null || sv2 == null) return "";

                var angl = pv2.AngleTo(sv2);
                // Directions within 0.001 radians of parallel or opposite mean the walls continue
                // in line, which is not a corner, so the exposure stays empty.
                if (Math.Abs(Math.PI - angl) < 0.001 || Math.Abs(angl) < 0.001) return "";

                angl = 0.0;

                var bbOB1 = w1.get_BoundingBox(null);
                var z11 = bbOB1.Min.Z;
                var z12 = bbOB1.Max.Z;

                var bbOB2 = w2.get_BoundingBox(null);
                var z21 = bbOB2.Min.Z;
                var z22 = bbOB2.Max.Z;

                var cornerStartPoint1 = cornerStartPoint + pv2;

                // The order of the two vectors in the plane angle follows the side result, so the
                // angle is always measured the same way round, whichever wall comes first in the
                // pair.
                var n = VectorUtils.isOnTheLeft(_uiApp.Application, cornerStartPoint, vector1 + vector2, upVector, cornerStartPoint1);
                if (n == Microsoft.VisualBasic.TriState.UseDefault) return "";
                if (n == Microsoft.VisualBasic.TriState.True) {
                    angl = sv2.AngleOnPlaneTo (pv2, upVector);
                } else if (n == Microsoft.VisualBasic.TriState.False) {
                    angl = pv2.AngleOnPlaneTo (sv2, upVector);
                } else return "";
                if (angl > Math.PI) {
                    return "E";
                } else {
                    return "I";
                }
            }
            catch (System.Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// Returns a unit vector from the corner point along the wall. The first horizontal edge of
        /// this wall with an endpoint within 1 internal unit of the point is used. Of its two ends,
        /// exactly one must lie farther than the wall width from the point, and the direction
        /// points to that end. With the corner at (0,0,0), an edge to (10,0,0) and a width of 1,
        /// the result is (1,0,0).
        /// </summary>
        private XYZ GetVectorFromPoint(XYZ intersectionPoint, Wall wall, List<SurfaceData> listSurfaceData)
        {
            try
            {
                var lines = listSurfaceData
                    .Select (item => new { item = item, ll = item.Line })
                    .Select (c => new { item = c.item, ll = c.ll, p00 = c.ll.GetEndPoint (0) })
                    .Select (c => new { item = c.item, ll = c.ll, p00 = c.p00, p01 = c.ll.GetEndPoint (1) })
                    .Select (c => new { item = c.item, ll = c.ll, p00 = c.p00, p01 = c.p01, d00 = c.p00.DistanceTo (intersectionPoint), d01 = c.p01.DistanceTo (intersectionPoint) })
                    .Where (c => c.item.Surface.OriginatingElement.UniqueId == wall.UniqueId && (c.d00 < 1 || c.d01 < 1))
                    .Select (c => new { line = c.item.Line, p00 = c.p00, p01 = c.p01 })
                    .ToList ();

                Curve horizontalLine = null;
                foreach (var l1 in lines)
                {
                    if (l1.line.IsHorizontal())
                    {
                        horizontalLine = l1.line;
                        break;
                    }
                }

                if (horizontalLine == null) return null;

                XYZ startPoint = horizontalLine.GetEndPoint(0);
                XYZ endPoint = horizontalLine.GetEndPoint(1);

                XYZ rv = null;
                int ii = 0;
                if (Math.Abs(intersectionPoint.DistanceTo(startPoint)) > wall.Width)
                {
                    rv = (startPoint - intersectionPoint).Normalize();
                    ii++;
                }
                if (Math.Abs(intersectionPoint.DistanceTo(endPoint)) > wall.Width)
                {
                    rv = (endPoint - intersectionPoint).Normalize();
                    ii++;
                }
                // When both ends or neither lie beyond the wall width, the edge does not start at
                // the corner, so null is returned.
                if (ii == 1)
                {
                    return rv;
                }
                else
                {
                    return null;
                }
            }
            catch (System.Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Writes one surface, opening or additional object into a new row of both the type table
        /// and the item's own table. Lengths, areas and perimeter are converted to display units;
        /// energy values are only rounded to three decimals. The target tables must have the
        /// GetDataTableEnergy columns.
        /// </summary>
        private void SetRow(ref DataTable dtSurfaceType, ref DataTable dtSurface, ref agaDataBase surfaceEA)
        {
            var rowSurfaceType = dtSurfaceType.NewRow();
            var rowSurface = dtSurface.NewRow();

            SetValue(ref rowSurfaceType, ref rowSurface, "Description", surfaceEA.Description);
            double height = MyUnit.CovertFromAPI(_document, UnitType.UT_Length, surfaceEA.Height, 3);
            SetValue(ref rowSurfaceType, ref rowSurface, "Height", height);

            double width = MyUnit.CovertFromAPI(_document, UnitType.UT_Length, surfaceEA.Width, 3);
            rowSurfaceType["Width"] = width;
            rowSurface["Width"] = width;
            double area = MyUnit.CovertFromAPI(_document, UnitType.UT_Area, surfaceEA.AreaBrutto, 3);
            rowSurfaceType["AreaBrutto"] = area;
            rowSurface["AreaBrutto"] = area;

            double areaNetto = MyUnit.CovertFromAPI(_document, UnitType.UT_Area, surfaceEA.AreaNetto, 3);
            rowSurfaceType["AreaNetto"] = areaNetto;
            rowSurface["AreaNetto"] = areaNetto;
            rowSurfaceType["Exposure"] = surfaceEA.Exposure;
            rowSurface["Exposure"] = surfaceEA.Exposure;
            rowSurfaceType["Orientation"] = surfaceEA.Orientation;
            rowSurface["Orientation"] = surfaceEA.Orientation;
            SetValue(ref rowSurfaceType, ref rowSurface, EnergyParametersConstantsBE.Qel_ParameterName, Math.Round(surfaceEA.Qel, 3));
            SetValue(ref rowSurfaceType, ref rowSurface, EnergyParametersConstantsBE.Qpsi_ParameterName, Math.Round(surfaceEA.Qpsi, 3));
            SetValue(ref rowSurfaceType, ref rowSurface, EnergyParametersConstantsBE.Qg_ParameterName, Math.Round(surfaceEA.Qg, 3));
            SetValue(ref rowSurfaceType, ref rowSurface, EnergyParametersConstantsBE.Cm_ParameterName, Math.Round(surfaceEA.Cm, 3));
            SetValue(ref rowSurfaceType, ref rowSurface, EnergyParametersConstantsBE.k_ParameterName, Math.Round(surfaceEA.k, 3));
            SetValue(ref rowSurfaceType, ref rowSurface, EnergyParametersConstantsBE.Qso_ParameterName, Math.Round(surfaceEA.Qso, 3));
            SetValue(ref rowSurfaceType, ref rowSurface, EnergyParametersConstantsBE.Is_ParameterName, Math.Round(surfaceEA.Is, 3));

            rowSurfaceType[EnergyParametersConstantsBE.Hel_ParameterName] = Math.Round(surfaceEA.Hel, 3);
            rowSurface[EnergyParametersConstantsBE.Hel_ParameterName] = Math.Round(surfaceEA.Hel, 3);
            rowSurfaceType[EnergyParametersConstantsBE.Hg_ParameterName] = Math.Round(surfaceEA.Hg, 3);
            rowSurface[EnergyParametersConstantsBE.Hg_ParameterName] = Math.Round(surfaceEA.Hg, 3);
            rowSurfaceType[EnergyParametersConstantsBE.Hge_ParameterName] = Math.Round(surfaceEA.Hge, 3);
            rowSurface[EnergyParametersConstantsBE.Hge_ParameterName] = Math.Round(surfaceEA.Hge, 3);
            rowSurfaceType[EnergyParametersConstantsBE.Hgi_ParameterName] = Math.Round(surfaceEA.Hgi, 3);
            rowSurface[EnergyParametersConstantsBE.Hgi_ParameterName] = Math.Round(surfaceEA.Hgi, 3);
            rowSurfaceType[EnergyParametersConstantsBE.Hpsi_ParameterName] = Math.Round(surfaceEA.Hpsi, 3);
            rowSurface[EnergyParametersConstantsBE.Hpsi_ParameterName] = Math.Round(surfaceEA.Hpsi, 3);
            rowSurfaceType[EnergyParametersConstantsBE.Pel_ParameterName] = Math.Round(surfaceEA.Pel, 3);
            rowSurface[EnergyParametersConstantsBE.Pel_ParameterName] = Math.Round(surfaceEA.Pel, 3);
            rowSurfaceType[EnergyParametersConstantsBE.Pg_ParameterName] = Math.Round(surfaceEA.Pg, 3);
            rowSurface[EnergyParametersConstantsBE.Pg_ParameterName] = Math.Round(surfaceEA.Pg, 3);
            rowSurfaceType[EnergyParametersConstantsBE.Ppsi_ParameterName] = Math.Round(surfaceEA.Ppsi, 3);
            rowSurface[EnergyParametersConstantsBE.Ppsi_ParameterName] = Math.Round(surfaceEA.Ppsi, 3);
            rowSurfaceType[EnergyParametersConstantsBE.U_ParameterName] = Math.Round(surfaceEA.U, 3);
            rowSurface[EnergyParametersConstantsBE.U_ParameterName] = Math.Round(surfaceEA.U, 3);
            rowSurfaceType[EnergyParametersConstantsBE.dw_ParameterName] = Math.Round(surfaceEA.dw, 3);
            rowSurface[EnergyParametersConstantsBE.dw_ParameterName] = Math.Round(surfaceEA.dw, 3);
            rowSurfaceType[EnergyParametersConstantsBE.dt_ParameterName] = Math.Round(surfaceEA.dt, 3);
            rowSurface[EnergyParametersConstantsBE.dt_ParameterName] = Math.Round(surfaceEA.dt, 3);
            rowSurfaceType[EnergyParametersConstantsBE.ka_ParameterName] = Math.Round(surfaceEA.ka, 3);
            rowSurface[EnergyParametersConstantsBE.ka_ParameterName] = Math.Round(surfaceEA.ka, 3);
            rowSurfaceType[EnergyParametersConstantsBE.P_ParameterName] = Math.Round(surfaceEA.P, 3);
            rowSurface[EnergyParametersConstantsBE.P_ParameterName] = Math.Round(surfaceEA.P, 3);

            rowSurfaceType["Material"] = surfaceEA.Material;
            rowSurface["Material"] = surfaceEA.Material;
            double perimeter = MyUnit.CovertFromAPI(_document, UnitType.UT_Length, surfaceEA.Perimeter, 3);
            rowSurfaceType["Perimeter"] = perimeter;
            rowSurface["Perimeter"] = perimeter;
            rowSurfaceType["Type"] = surfaceEA.Type;
            rowSurface["Type"] = surfaceEA.Type;
            dtSurfaceType.Rows.Add(rowSurfaceType);
            dtSurface.Rows.Add(rowSurface);
        }

        /// <summary>
        /// Fills Orientation, ToRoom, Exposure and Type of a row from an element name, using the
        /// same splitting rules as ParseName1. Parts read before a failure stay in the row.
        /// </summary>
        private void ParseName2(SpatialElement room, string name,
            ref DataRow dataRow)
        {
            try
            {
                var number = room.Number;
                var toRoom = "";
                var i = 0;
                var exposure = "";
                var s = name.Split('-');
                dataRow["Orientation"] = s[i];
                i++;
                var toRoomN1 = s[i];
                var secondNumber = "";
                i++;
                var toRoomN2 = s[i];
                if (toRoomN2 == "E" || toRoomN2 == "I" || toRoomN2 == "U")
                {
                    exposure = toRoomN2;
                }
                else
                {
                    secondNumber = toRoomN2;
                    if (toRoomN1 != number)
                    {
                        toRoom = toRoomN1;
                    }
                    else if (secondNumber != number)
                    {
                        toRoom = secondNumber;
                    }
                    i++;
                    exposure = s[i];
                }
                dataRow["ToRoom"] = toRoom;
                dataRow["Exposure"] = exposure;
                i++;
                dataRow["Type"] = s[i];
            }
            catch
            {
            }
        }

        /// <summary>
        /// Columns for tables built from Revit analytical surfaces and openings. Numeric columns
        /// are typed as double so that the viewers can sort them numerically.
        /// </summary>
        private DataTable GetDataTable()
        {
            return new DataTable()
            {
                Columns =
                {
                    "Description",
                    {"Height", typeof(double) },
                    {"Width", typeof(double) },
                    {"AreaBrutto", typeof(double) },
                    {"AreaNetto", typeof(double) },
                    {"Perimeter", typeof(double) },
                    "ToRoom", "Orientation", "Material", "Exposure", "Type"
                }
            };
        }

        /// <summary>
        /// Columns for tables built from the collected energy objects. It has no ToRoom column, but
        /// it has one double column for each energy value that SetRow writes, so any value written
        /// by SetRow needs a matching column here.
        /// </summary>
        private DataTable GetDataTableEnergy()
        {
            return new DataTable()
            {
                Columns =
                {
                    "Description",
                    {"Height", typeof(double) },
                    {"Width", typeof(double) },
                    {"AreaBrutto", typeof(double) },
                    {"AreaNetto", typeof(double) },
                    {"Perimeter", typeof(double) },
                    "Material", "Exposure", "Type",

                    "Orientation",

                    {EnergyParametersConstantsBE.Hel_ParameterName, typeof(double) },
                    {EnergyParametersConstantsBE.Hpsi_ParameterName, typeof(double) },
                    {EnergyParametersConstantsBE.Hg_ParameterName, typeof(double) },
                    {EnergyParametersConstantsBE.Hge_ParameterName, typeof(double) },
                    {EnergyParametersConstantsBE.Hgi_ParameterName, typeof(double) },

                    {EnergyParametersConstantsBE.Pel_ParameterName, typeof(double) },
                    {EnergyParametersConstantsBE.Ppsi_ParameterName, typeof(double) },
                    {EnergyParametersConstantsBE.Pg_ParameterName, typeof(double) },

                    {EnergyParametersConstantsBE.U_ParameterName, typeof(double) },

                    {EnergyParametersConstantsBE.dw_ParameterName, typeof(double) },
                    {EnergyParametersConstantsBE.dt_ParameterName, typeof(double) },
                    {EnergyParametersConstantsBE.ka_ParameterName, typeof(double) },
                    {EnergyParametersConstantsBE.P_ParameterName, typeof(double) },

                    {EnergyParametersConstantsBE.Qel_ParameterName, typeof(double) },
                    {EnergyParametersConstantsBE.Qpsi_ParameterName, typeof(double) },
                    {EnergyParametersConstantsBE.Qg_ParameterName, typeof(double) },

                    {EnergyParametersConstantsBE.Cm_ParameterName, typeof(double) },
                    {EnergyParametersConstantsBE.k_ParameterName, typeof(double) },
                    {EnergyParametersConstantsBE.Qso_ParameterName, typeof(double) },
                    {EnergyParametersConstantsBE.Is_ParameterName, typeof(double) }
                }
            };
        }

        /// <summary>
        /// Adds opening nodes under a collected surface, grouped by the energy element's opening
        /// type and sorted by name, and fills their rows through SetRow. A null surface adds
        /// nothing.
        /// </summary>
        private void SetSurfaces(ref agaEnergyAnalysisSurface eaSurface, ref TreeNode node)
        {
            if (eaSurface == null)
            {
                return;
            }
            var openingsEA = eaSurface.Openings.ToList();
            foreach (var itemOpeningType in openingsEA.Select (item => new { item = item, surfaceType = item.EnergyElement.OpeningType.ToString () })

            .OrderBy (c => c.surfaceType)
            .Select (c => c.surfaceType)
            .Distinct ()) {
                var nodeOpeningType = node.Nodes.Add (itemOpeningType);
                var dt = this.GetDataTableEnergy ();
                object dtObject = dt;
                nodeOpeningType.Tag = new TreeViewNodeCommands (TreeViewNodeCommandType.WriteDataTable, ref dtObject);
                foreach (var openingEA in openingsEA.Select (item => new { item = item, surfaceType = item.EnergyElement.OpeningType.ToString () })
                    .Select (c => new { typed = c, name = c.item.EnergyElement.Name })
                    .Where (c => c.typed.surfaceType == itemOpeningType)
                    .OrderBy (c => c.name)
                    .Select (s => new { name = s.name, item = s.typed.item })) {

                    var s1 = openingEA.item;
                    object surface = s1;
                    var table = GetDataTableEnergy ();

                    agaDataBase baseElement = s1;
                    SetRow (ref dt, ref table, ref baseElement);

                    var nodeSurface = nodeOpeningType.Nodes.Add (openingEA.item.EnergyElement.Name);
                    var cm = new TreeViewNodeCommands (TreeViewNodeCommandType.TreeListViewForm, ref surface);
                    object tableObject = table;
                    cm.AddCommand (TreeViewNodeCommandType.WriteDataTable, ref tableObject);
                    nodeSurface.Tag = cm;
                }
            }
        }

        /// <summary>
        /// Writes the same value into the same field of both rows, keeping the type summary and the
        /// item's own table in step.
        /// </summary>
        private void SetValue(ref DataRow drType, ref DataRow drItem, string fieldName, object value)
        {
            drType[fieldName] = value;
            drItem[fieldName] = value;
        }

        /// <summary>
        /// Reads the Month project parameter and writes that month's normative outdoor temperature
        /// to Teta_et. The normative table must hold exactly one row, and the column name is the
        /// Teta_et parameter name followed by the two-digit month, such as "03" for March. A
        /// missing month, which reads as -1, or a table that is missing, empty or has several rows
        /// shows a message and returns false.
        /// </summary>
        private bool SetMonthData()
        {
            try
            {
                ProjectInfo pi = _document.ProjectInformation;
                int month = ParameterUtils.GetParameterValueAsInteger(pi, EnergyParametersConstantsBE.Month_ParameterName,
                    -1);
                if (month < 0)
                {
                    UtilitiesBE.ShowMessage("message006");
                    return false;
                }

                NormativeData normativeData = new NormativeData(_uiApp, _libraryLocation);
                var dt = normativeData.GetDataTableByCalculationParameterName(NormativeData.PV_A_FileNamePrefix,
                    EnergyParametersConstantsBE.Teta_et_ParameterName);

                if (dt == null)
                {
                    UtilitiesBE.ShowMessage("message007", new[] { EnergyParametersConstantsBE.Teta_et_ParameterName });
                    return false;
                }

                if (dt.Rows.Count == 0)
                {
                    UtilitiesBE.ShowMessage("message007", new[] { EnergyParametersConstantsBE.Teta_et_ParameterName });
                    return false;
                }

                if (dt.Rows.Count != 1)
                {
                    UtilitiesBE.ShowMessage("message008", new[] { EnergyParametersConstantsBE.Teta_et_ParameterName });
                    return false;
                }

                var dr = dt.Rows[0];

                string fieldName = EnergyParametersConstantsBE.Teta_et_ParameterName + string.Format("{0:00}", month);
                double tv = (double)dr[fieldName];
                EnergyCalculator.SetTetaCelcius(pi, EnergyParametersConstantsBE.Teta_et_ParameterName, tv);
                DocumentRefreshUtils.RegenerateDocument(_document);
                return true;

            }
            catch (Exception ex)
            {
            }

            return false;
        }
        #endregion
        #endregion
    }
}
