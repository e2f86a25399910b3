/*
 * Totals the heat-transfer coefficients (H), related P values, heat capacity Cm and area Am for a
 * space from its additional objects, openings and bounding surfaces. It can also write these
 * totals to the Revit space's parameters and recalculate the ventilation-related values. The
 * partial class also runs the heating and cooling recalculation over all spaces, with progress
 * reporting. It keeps a month-by-month results DataTable: InitCalculationResults must create the
 * table before SaveCalculationResults fills it, and Export2Excel disposes it afterwards.
 */
using Ac.Mui;
using Ac.ProgressBar;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace BraviRix.Revit.BuildingEnergy.Analysis
{
    /// <summary>
    /// Trida uchovavajici hodnoty o energetickych bilancich
    /// </summary>
    public partial class EnergyCalculator
    {
        #region Metody
        /// <summary>
        /// Metoda provede vypocet spoluprace na bilanci budovoy ar agregovane hodnoty u prostoru
        /// </summary>
        public void CalculateEnergy4Space(ref EnergyData.agaEnergyAnalysisSpace space, bool updateParameters, bool recalculateVentilation, bool calculateSol)
        {
            // All accumulators start at zero. Each H total counts a contribution only when its
            // matching P passes the threshold in AddHvalue, but the P, Cm and Am totals add every
            // contribution.
            double hel = 0, hg = 0, hge = 0, hgi = 0, hpsi = 0, pel = 0, pg = 0, ppsi = 0, cm = 0, am = 0;
            // Prostor
            SpatialElement spasl = ElementUtils.CollectorUtils.GetElement(_document, space.EnergyElement.CADObjectUniqueId) as SpatialElement;
            // Nejprv additional objects - ty jsou ciste vnitrni ale ne uzavrene kompletne, tedy maji integrovanou z nejake casti hranici s vnitrnim prostredim, 
            // do vnitrnich hranic u objektu nespada prestup vzduchu Hv
            if (space.AdditionalObjects != null)
            {
                foreach (EnergyData.agaEnergyAnalysisAdditionalObject ao in space.AdditionalObjects)
                {
                    // The additional object is calculated first, so the values read on the next
                    // lines are already filled in.
                    CalculateEnergy(spasl, ao);
                    AddHvalue(ref hel, ao.Hel, ao.Pel);
                    AddHvalue(ref hpsi, ao.Hpsi, ao.Ppsi);
                    AddHvalue(ref hg, ao.Hg, ao.Pg);
                    // Hge and Hgi use Pg as their threshold value, the same as Hg.
                    AddHvalue(ref hge, ao.Hge, ao.Pg);
                    AddHvalue(ref hgi, ao.Hgi, ao.Pg);
                    // P values are summed whether or not the threshold let the matching H through.
                    pel += ao.Pel;
                    pg += ao.Pg;
                    ppsi += ao.Ppsi;
                    // Tepelna kapacita
                    cm += ao.Cm;
                    // Plocha ctnereho seskupeni Am
                    am += ao.Am;
                }
            }
            // Pote planare uzavirajici objekty graoveho modelu
            foreach (EnergyData.agaEnergyAnalysisSurface es in space.Surfaces)
            {
                // Every opening in the surface is calculated before the query below reads its
                // values.
                foreach (EnergyData.agaEnergyAnalysisOpening eo in es.Openings)
                {
                    CalculateEnergy(spasl, eo);
                }
                // Secist pro otvory ve stene
                foreach (var o in from eo in es.Openings
                                  select new { eo.Hel, eo.Hg, eo.Hpsi, eo.Pel, eo.Pg, eo.Ppsi, eo.Cm, eo.Am })
                {
                    // Openings add only to Hel, Hpsi and Hg. Unlike additional objects and
                    // surfaces, they add nothing to Hge or Hgi.
                    AddHvalue(ref hel, o.Hel, o.Pel);
                    AddHvalue(ref hpsi, o.Hpsi, o.Ppsi);
                    AddHvalue(ref hg, o.Hg, o.Pg);
                    pel += o.Pel;
                    pg += o.Pg;
                    ppsi += o.Ppsi;
                    cm += o.Cm;
                    am += o.Am;
                }
                // Spojeni se sousedicim prostorem
                CalculateEnergy(spasl, es);
                // The surface's own values are added after its openings, using the same threshold
                // rules, and they do include Hge and Hgi.
                AddHvalue(ref hel, es.Hel, es.Pel);
                AddHvalue(ref hpsi, es.Hpsi, es.Ppsi);
                AddHvalue(ref hg, es.Hg, es.Pg);
                AddHvalue(ref hge, es.Hge, es.Pg);
                AddHvalue(ref hgi, es.Hgi, es.Pg);
                pel += es.Pel;
                pg += es.Pg;
                ppsi += es.Ppsi;
                cm += es.Cm;
                am += es.Am;
            }
            space.Hel = hel;
            space.Hg = hg;
            space.Hge = hge;
            space.Hgi = hgi;
            space.Hpsi = hpsi;
            space.Pel = pel;
            // A NaN Pg anywhere makes the whole sum NaN, and then the space keeps its earlier Pg.
            // The NaN leaves hg untouched, because Math.Abs(NaN) > 0.001 is false.
            if (!double.IsNaN(pg)) space.Pg = pg;
            space.Ppsi = ppsi;
            space.Cm = cm;
            space.Am = am;
            // Update parametru v prislusnem prostoru, pokud je to zadane
            if (updateParameters)
            {
                ElementUtils.ParameterUtils.SetParameterValue(spasl, Revit.Extentions.Common.EnergyParametersConstantsBE.Hel_ParameterName, hel);
                ElementUtils.ParameterUtils.SetParameterValue(spasl, Revit.Extentions.Common.EnergyParametersConstantsBE.Hg_ParameterName, hg);
                ElementUtils.ParameterUtils.SetParameterValue(spasl, Revit.Extentions.Common.EnergyParametersConstantsBE.Hge_ParameterName, hge);
                ElementUtils.ParameterUtils.SetParameterValue(spasl, Revit.Extentions.Common.EnergyParametersConstantsBE.Hgi_ParameterName, hgi);
                ElementUtils.ParameterUtils.SetParameterValue(spasl, Revit.Extentions.Common.EnergyParametersConstantsBE.Hpsi_ParameterName, hpsi);
                ElementUtils.ParameterUtils.SetParameterValue(spasl, Revit.Extentions.Common.EnergyParametersConstantsBE.Cm_ParameterName, cm);
                // GetHtr is called only after the totals have been assigned to the space fields
                // above.
                double htrx = space.GetHtr();
                ElementUtils.ParameterUtils.SetParameterValue(spasl, Revit.Extentions.Common.EnergyParametersConstantsBE.Htr_ParameterName, htrx);
                // P values go through SetParameterP instead of SetParameterValue. A NaN Pg is
                // never written.
                SetParameterP(spasl, Revit.Extentions.Common.EnergyParametersConstantsBE.Pel_ParameterName, pel);
                SetParameterP(spasl, Revit.Extentions.Common.EnergyParametersConstantsBE.Ppsi_ParameterName, ppsi);
                if (!double.IsNaN(pg)) SetParameterP(spasl, Revit.Extentions.Common.EnergyParametersConstantsBE.Pg_ParameterName, pg);
            }
            // This block runs even when updateParameters is false, so the Hve parameter is written
            // to the space in either case.
            if (recalculateVentilation)
            {
                // Hev, Hin, Hnv and Hde are set in this order before GetHve is read. Ph, Prh and
                // Tau follow after it.
                SetHev(ref space);
                SetHin(ref space);
                SetHnv(ref space);
                SetHde(ref space);
                double hvex = space.GetHve();
                ElementUtils.ParameterUtils.SetParameterValue(spasl, Revit.Extentions.Common.EnergyParametersConstantsBE.Hve_ParameterName, hvex);
                CalculateAndSetPh(space);
                CalculatePrh(ref space);
                SetTau(ref space);
            }
        }

        /// <summary>
        /// Metoda doplni hodnoty H a P pro dany objekt
        /// </summary>
        /// <param name="spaceH">Prostor</param>
        private void AddHvalue(ref double spaceH, double H, double P)
        {
            // H is added only when |P| > 0.001. For example, P = 0.0005 drops H, while P = -0.002
            // gives 0.002 and keeps it. A NaN P always drops H.
            if (Math.Abs(P) > 0.001)
            {
                // Musi byt spojene prostory
                spaceH += H;
            }
        }

        /// <summary>
        /// Metoda inicializuje ovladani vypocetniho programu
        /// </summary>
        public bool InitIsCalculator(String libraryLocation)
        {
            // Any earlier calculator instance is replaced, and the result of its Init is returned
            // to the caller.
            _IsCalculator = new IsCalculator();
            return _IsCalculator.Init(_uiApp, libraryLocation);
        }

        /// <summary>
        /// Metoda provede vypocet spotreby tepla a chladu
        /// </summary>
        public void RecalculateQ()
        {
            Progress.SetStatus(Localization.GetString("message004"));
            // The progress range equals the number of spaces, and each space advances it by one
            // step.
            Progress.ProgressInit(_energyData.Spaces.Count);
            foreach (var sp in _energyData.Spaces)
            {
                // A foreach iteration variable cannot be passed by ref, so the space is copied
                // into the local d first.
                EnergyData.agaEnergyAnalysisSpace d = sp;
                // If reading the space number throws, the error is ignored so the calculation goes
                // on; only the progress comment is lost.
                try
                { Progress.SetComment(sp.SpatialElement.Number); }
                catch { }
                CalculateQ4space(ref d);
                Progress.ProgressNext();
            }
            Progress.SetComment("");
            Progress.ProgressMargue();
            Progress.SetStatus(Localization.GetString("message020"));
            // Building-level Q aggregation runs only after every space has been recalculated.
            _energyData.AgregateQ(_document);
            Progress.SetComment("");
            Progress.ProgressMargue();
            Progress.SetStatus(Localization.GetString("messageProceedingData"));
        }

        /// <summary>
        /// Creates a new table with two text columns and twelve double columns, M01 to M12. These
        /// names match the keys built in SaveCalculationResults.
        /// </summary>
        public void InitCalculationResults()
        {
            // Inicializace pomocne tabulky apro ukladani vysledku vypoctu
            _calculationResults = new DataTable();
            _calculationResults.Columns.Add("ElementNumber");
            _calculationResults.Columns.Add("ParameterName");
            _calculationResults.Columns.Add("M01", typeof(double));
            _calculationResults.Columns.Add("M02", typeof(double));
            _calculationResults.Columns.Add("M03", typeof(double));
            _calculationResults.Columns.Add("M04", typeof(double));
            _calculationResults.Columns.Add("M05", typeof(double));
            _calculationResults.Columns.Add("M06", typeof(double));
            _calculationResults.Columns.Add("M07", typeof(double));
            _calculationResults.Columns.Add("M08", typeof(double));
            _calculationResults.Columns.Add("M09", typeof(double));
            _calculationResults.Columns.Add("M10", typeof(double));
            _calculationResults.Columns.Add("M11", typeof(double));
            _calculationResults.Columns.Add("M12", typeof(double));
        }

        public void Export2Excel()
        {
            // Once exported, the table is disposed and set to null, so InitCalculationResults must
            // run again before the next SaveCalculationResults.
            BraviRix.Revit.Extentions.Export.Excel.ExportToExcel(_calculationResults);
            // uprat calculationResults..
            _calculationResults.Dispose();
            _calculationResults = null;
            GC.Collect();
        }

        /// <summary>
        /// ulozi do pomocne tabulky vysledky jednotlivych mesicu
        /// </summary>
        public void SaveCalculationResults(int month, bool firstRound)
        {
            // Writes one month's values, as column key, into the results table.
            Ac.ProgressBar.Progress.SetStatus(Ac.Mui.Localization.GetString("message021"));
            // Monitoring
            Int32 lineId = -10;
            if (firstRound == false) lineId = 0;
            // The month is zero-padded to two digits, so month 3 gives "M03". A month outside 1 to
            // 12, such as 13, gives "M13", which is not one of the table's columns.
            String key = "M" + String.Format("{0:00}", month);
            if (lineId < 0)
            {
                DataRow r = _calculationResults.NewRow();
                r["ElementNumber"] = "ProjectInfo";
                _calculationResults.Rows.Add(r);
            }
            else
            { lineId++; }
            // Nejprv projekt
            double tetaEt = GetTetaCelcius(_document.ProjectInformation, Revit.Extentions.Common.EnergyParametersConstantsBE.Teta_et_ParameterName);
            // Project-level values come first, starting with the external temperature read from
            // the project information. Each AddCalculationResultsData call receives lineId by ref.
            AddCalculationResultsData(tetaEt, Revit.Extentions.Common.EnergyParametersConstantsBE.Teta_et_ParameterName, key, ref lineId);
            AddCalculationResultsData(_energyData.Agregate_Qh, Revit.Extentions.Common.EnergyParametersConstantsBE.Qh_ParameterName, key, ref lineId);
            AddCalculationResultsData(_energyData.Agregate_Qc, Revit.Extentions.Common.EnergyParametersConstantsBE.Qc_ParameterName, key, ref lineId);
            AddCalculationResultsData(_energyData.Agregate_Area, Revit.Extentions.Common.EnergyParametersConstantsBE.Area_ParameterName, key, ref lineId);
            AddCalculationResultsData(_energyData.Agregate_Qha, Revit.Extentions.Common.EnergyParametersConstantsBE.Qha_ParameterName, key, ref lineId);
            AddCalculationResultsData(_energyData.Agregate_Qca, Revit.Extentions.Common.EnergyParametersConstantsBE.Qca_ParameterName, key, ref lineId);
            AddCalculationResultsData(_energyData.Agregate_AreaU, Revit.Extentions.Common.EnergyParametersConstantsBE.AreaU_ParameterName, key, ref lineId);
            AddCalculationResultsData(_energyData.Agregate_Qhu, Revit.Extentions.Common.EnergyParametersConstantsBE.Qhu_ParameterName, key, ref lineId);
            AddCalculationResultsData(_energyData.Agregate_Qcu, Revit.Extentions.Common.EnergyParametersConstantsBE.Qcu_ParameterName, key, ref lineId);
            // Department analysis takes priority over space analysis. When neither flag is set,
            // only the project-level rows are written.
            if (bDepartmentAnalysis)
            {
                AddCalculationResultsData4DepartmentAnalysis(key, ref lineId);
            }
            else if (bSpaceAnalysis)
            {
                foreach (EnergyData.agaEnergyAnalysisSpace spx in _energyData.Spaces)
                {
                    // Each space adds its own rows after the project rows, in the order the spaces
                    // are stored.
                    AddCalculationResultsData(spx, key, ref lineId);
                }
            }
            Ac.ProgressBar.Progress.SetComment("");
            Ac.ProgressBar.Progress.ProgressMargue();
            Ac.ProgressBar.Progress.SetStatus(Ac.Mui.Localization.GetString("messageProceedingData"));
        }
        #endregion
    }
}
