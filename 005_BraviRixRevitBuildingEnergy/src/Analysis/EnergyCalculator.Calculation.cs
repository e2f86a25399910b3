/*
 * Computes energy totals for each space and writes the key totals back to Revit element
 * parameters. CalculateQ4space first computes each additional object, opening and surface through
 * CalculateQ4SurfaceElements. It then adds their Qel, Qpsi and Qg values (with _wd and _we
 * variants) into the space and runs a fixed chain of setters that ends in SetQh. The SetParameter*
 * helpers convert a value into Revit internal units before writing it, and most of them do nothing
 * unless WriteParameterQ is set. The ratio helpers return 0 for divisors near zero and on
 * exceptions. The AddCalculationResults* helpers either append rows to _calculationResults or
 * update its existing rows in order through a shared row index.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using BraviRix.Revit.BuildingEnergy.Analysis.EnergyData;
using BraviRix.ElementUtils;
using BraviRix.Revit.Extentions.Common;
using BraviRix.Revit.UnitUtilities;

namespace BraviRix.Revit.BuildingEnergy.Analysis
{
    /// <summary>
    /// Calculation methods for EnergyCalculator
    /// </summary>
    public partial class EnergyCalculator
    {
        /// <summary>
        /// Sets a parameter value
        /// </summary>
        public static void SetParameterQ(Element spatialElement, string parameterName, double value)
        {
            // When WriteParameterQ is false nothing is written, so the space fields still hold
            // their results but the model is left unchanged.
            if (!WriteParameterQ)
                return;
            if (spatialElement == null)
                return;
            var parameter = ParameterUtils.GetParameter(spatialElement, parameterName);
            if (parameter != null)
            {
                // The value is read as kilowatt-hours and converted to internal units; a name that
                // matches no parameter is skipped silently.
                double dValue = MyUnit.CovertToAPI(value, DisplayUnitType.DUT_KILOWATT_HOURS);
                parameter.Set(dValue);
            }
        }

        /// <summary>
        /// Sets angle parameter
        /// </summary>
        static void SetParameterAngle(Element spatialElement, string parameterName, double value)
        {
            // This is the one setter here that does not check WriteParameterQ, so angles are
            // written whenever the element and parameter exist.
            if (spatialElement == null)
                return;
            var parameter = ParameterUtils.GetParameter(spatialElement, parameterName);
            if (parameter != null)
            {
                // Converts from degrees before writing.
                double dValue = MyUnit.CovertToAPI(value, DisplayUnitType.DUT_DEGREES_AND_MINUTES);
                parameter.Set(dValue);
            }
        }

        /// <summary>
        /// Sets double parameter
        /// </summary>
        public static void SetParameterDouble(Element spatialElement, string parameterName, double value)
        {
            if (!WriteParameterQ)
                return;
            // No unit conversion is done, so the caller must already pass a value in Revit
            // internal units.
            var parameter = ParameterUtils.GetParameter(spatialElement, parameterName);
            if (parameter != null)
                parameter.Set(value);
        }

        /// <summary>
        /// Sets heat flow parameter
        /// </summary>
        public static void SetParameterFi(Element spatialElement, string parameterName, double value)
        {
            if (!WriteParameterQ)
                return;
            var parameter = ParameterUtils.GetParameter(spatialElement, parameterName);
            if (parameter != null)
            {
                // Converts from watts to internal units before writing.
                double dValue = MyUnit.CovertToAPI(value, DisplayUnitType.DUT_WATTS);
                parameter.Set(dValue);
            }
        }

        /// <summary>
        /// Sets irradiance parameter
        /// </summary>
        public static void SetParameterIs(Element spatialElement, string parameterName, double value)
        {
            if (!WriteParameterQ)
                return;
            var parameter = ParameterUtils.GetParameter(spatialElement, parameterName);
            if (parameter != null)
            {
                // Converts from watts per square metre to internal units before writing.
                double dValue = MyUnit.CovertToAPI(value, DisplayUnitType.DUT_WATTS_PER_SQUARE_METER);
                parameter.Set(dValue);
            }
        }

        /// <summary>
        /// Returns Gama for space
        /// </summary>
        double GetGama(agaEnergyAnalysisSpace space)
        {
            try
            {
                // Gama is Qgain divided by Q, e.g. 500 / 2000 = 0.25. A Q below 0.01 in magnitude
                // gives 0 instead of a huge or infinite ratio.
                if (Math.Abs(space.Q) < 0.01)
                    return 0;
                return space.Qgain / space.Q;
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Returns Gama WD for space
        /// </summary>
        double GetGama_wd(agaEnergyAnalysisSpace space)
        {
            try
            {
                // Same ratio built from the _wd totals, with the same 0.01 cutoff.
                if (Math.Abs(space.Q_wd) < 0.01)
                    return 0;
                return space.Qgain_wd / space.Q_wd;
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Returns Gama WE for space
        /// </summary>
        double GetGama_we(agaEnergyAnalysisSpace space)
        {
            try
            {
                // Same ratio built from the _we totals, with the same 0.01 cutoff.
                if (Math.Abs(space.Q_we) < 0.01)
                    return 0;
                return space.Qgain_we / space.Q_we;
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Returns Alpha for space
        /// </summary>
        double GetAlpha(agaEnergyAnalysisSpace space)
        {
            try
            {
                // Alpha = a + tau / tau0. With tau = 48: the default gives 1 + 48/15 = 4.2, season
                // mode gives 0.8 + 48/30 = 2.4, and DIN in season mode gives 0.8 + 48/16 = 3.8.
                double tau = space.tau;
                double a = 1;
                double tau0 = 15;
                if (SeasonCalculation)
                {
                    a = 0.8;
                    tau0 = 30;
                }
                // The DIN check comes after the season branch, so it overrides tau0 in both modes
                // but leaves a unchanged.
                if (_calculationStandard == "DIN")
                    tau0 = 16;
                return a + (tau / tau0);
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Returns Fi gain for element
        /// </summary>
        double CalculateFi_gain4Element(agaDataBase baseElement)
        {
            try
            {
                // SetFi_gain must run before Fi_gain is read; any exception makes the result 0.
                baseElement.SetFi_gain();
                return baseElement.Fi_gain;
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Calculates Q-s for space
        /// </summary>
        void CalculateQ4space(ref agaEnergyAnalysisSpace space)
        {
            double qel = 0;
            double qel_wd = 0;
            double qel_we = 0;
            double qpsi = 0;
            double qpsi_wd = 0;
            double qpsi_we = 0;
            double qg = 0;
            double qg_wd = 0;
            double qg_we = 0;
            // The "as" cast yields null when the element is missing or not spatial. The space
            // totals are still computed, and SetParameterQ then skips the writes for a null
            // element.
            var se = CollectorUtils.GetElement(_document, space.EnergyElement.CADObjectUniqueId) as SpatialElement;

            // Additional objects are optional; when present, each one is computed and added to the
            // same nine running totals as openings and surfaces.
            if (space.AdditionalObjects != null)
            {
                foreach (var ao in space.AdditionalObjects)
                {
                    CalculateQ4SurfaceElements(se, ao);
                    qel += ao.Qel;
                    qel_wd += ao.Qel_wd;
                    qel_we += ao.Qel_we;
                    qpsi += ao.Qpsi;
                    qpsi_wd += ao.Qpsi_wd;
                    qpsi_we += ao.Qpsi_we;
                    qg += ao.Qg;
                    qg_wd += ao.Qg_wd;
                    qg_we += ao.Qg_we;
                }
            }

            foreach (var surface in space.Surfaces)
            {
                // Every opening of a surface is computed before its values are summed, so the
                // totals read freshly set fields.
                foreach (var op in surface.Openings)
                    CalculateQ4SurfaceElements(se, op);

                foreach (var item in surface.Openings
                    .Select(item => new
                    {
                        item.Qel,
                        item.Qpsi,
                        item.Qel_wd,
                        item.Qpsi_wd,
                        item.Qel_we,
                        item.Qpsi_we,
                        item.Qg,
                        item.Qg_wd,
                        item.Qg_we,
                    }))
                {
                    qel += item.Qel;
                    qel_wd += item.Qel_wd;
                    qel_we += item.Qel_we;
                    qpsi += item.Qpsi;
                    qpsi_wd += item.Qpsi_wd;
                    qpsi_we += item.Qpsi_we;
                    qg += item.Qg;
                    qg_wd += item.Qg_wd;
                    qg_we += item.Qg_we;
                }

                // The surface itself is computed after its openings and then added, so each space
                // total includes both openings and their host surfaces.
                CalculateQ4SurfaceElements(se, surface);
                qel += surface.Qel;
                qel_wd += surface.Qel_wd;
                qel_we += surface.Qel_we;
                qpsi += surface.Qpsi;
                qpsi_wd += surface.Qpsi_wd;
                qpsi_we += surface.Qpsi_we;
                qg += surface.Qg;
                qg_wd += surface.Qg_wd;
                qg_we += surface.Qg_we;
            }

            // The sums overwrite the space's earlier values instead of adding to them, so running
            // the method again does not double-count.
            space.Qel = qel;
            space.Qel_wd = qel_wd;
            space.Qel_we = qel_we;
            space.Qpsi = qpsi;
            space.Qpsi_wd = qpsi_wd;
            space.Qpsi_we = qpsi_we;
            space.Qg = qg;
            space.Qg_wd = qg_wd;
            space.Qg_we = qg_we;

            SetParameterQ(se, EnergyParametersConstantsBE.Qel_ParameterName, qel);
            SetParameterQ(se, EnergyParametersConstantsBE.Qpsi_ParameterName, qpsi);
            SetParameterQ(se, EnergyParametersConstantsBE.Qg_ParameterName, qg);

            // From here on the setters run in a fixed order, and Qtr, Qve and Q are each written
            // to a parameter right after their setter runs.
            space.SetQtr();
            SetParameterQ(se, EnergyParametersConstantsBE.Qtr_ParameterName, space.Qtr);

            // Qev, Qin, Qnv and Qde are set before SetQve, and SetQ follows SetQve.
            SetQev(ref space);
            SetQin(ref space);
            SetQnv(ref space);
            SetQde(ref space);
            space.SetQve();
            SetParameterQ(se, EnergyParametersConstantsBE.Qve_ParameterName, space.Qve);

            space.SetQ();
            SetParameterQ(se, EnergyParametersConstantsBE.Q_ParameterName, space.Q);

            // Solar and inner-source quantities are set after Q, followed by gain, Eta_gn and
            // finally Qh.
            SetSolQ(ref space);
            SetInnerSourcesQ(ref space);

            SetGain(ref space);
            SetEta_gn(ref space);
            SetQh(ref space);
        }

        /// <summary>
        /// Calculates Qs for surface element
        /// </summary>
        void CalculateQ4SurfaceElements(SpatialElement se, agaDataBase baseElement)
        {
            try
            {
                // Qel is computed from Hel, then Qpsi from Hpsi, then Qg. An exception stops the
                // remaining steps for this element only, and the caller still sums whatever values
                // the element holds.
                CalculateQ("Qel", baseElement.Hel, se, ref baseElement);
                CalculateQ("Qpsi", baseElement.Hpsi, se, ref baseElement);
                CalculateQg(se, ref baseElement);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds calculation results data row
        /// </summary>
        void AddCalculationResultsData(agaEnergyAnalysisSpace space, string parameterName, string field, ref int rowIndex)
        {
            // A negative rowIndex means build mode, where a new row is appended for each call.
            // Otherwise the row at rowIndex is updated and the index moves on by one.
            if (rowIndex < 0)
            {
                var row = _calculationResults.NewRow();

                var type = typeof(agaEnergyAnalysisSpace);
                // The value is read by reflection from the public field of agaEnergyAnalysisSpace
                // named parameterName and stored as text.
                var fieldInfo = type.GetField(parameterName);
                row["ParameterName"] = parameterName;
                row[field] = fieldInfo.GetValue(space).ToString();
                _calculationResults.Rows.Add(row);
            }
            else
            {
                var row = _calculationResults.Rows[rowIndex];
                var type = typeof(agaEnergyAnalysisSpace);
                var fieldInfo = type.GetField(parameterName);

                // The cell is written only when the row's ParameterName matches. The index still
                // advances on a mismatch, so calls must come in the same order as when the rows
                // were built.
                if (row["ParameterName"].ToString() == parameterName)
                {
                    row[field] = fieldInfo.GetValue(space).ToString();
                }
                rowIndex++;
            }
        }

        /// <summary>
        /// Adds calculation results data row
        /// </summary>
        void AddCalculationResultsDataString(double value, string parameterName, string field, ref int rowIndex)
        {
            // Rounds to three decimals and stores the value as text, e.g. 12.34567 becomes
            // "12.346".
            var dValue = Math.Round(value, 3);
            if (rowIndex < 0)
            {
                var row = _calculationResults.NewRow();

                var type = typeof(agaEnergyAnalysisSpace);
                var fieldInfo = type.GetField(parameterName);
                row["ParameterName"] = parameterName;
                row[field] = dValue.ToString();
                _calculationResults.Rows.Add(row);
            }
            else
            {
                var row = _calculationResults.Rows[rowIndex];
                var type = typeof(agaEnergyAnalysisSpace);
                var fieldInfo = type.GetField(parameterName);

                if (row["ParameterName"].ToString() == parameterName)
                {
                    row[field] = dValue.ToString();
                }
                rowIndex++;
            }
        }

        /// <summary>
        /// Adds calculation results data row
        /// </summary>
        void AddCalculationResultsData(double value, string parameterName, string field, ref int rowIndex)
        {
            // Same rounding as the string variant, but the number is stored as a double so the
            // column keeps a numeric value.
            var dValue = Math.Round(value, 3);
            if (rowIndex < 0)
            {
                var row = _calculationResults.NewRow();

                var type = typeof(agaEnergyAnalysisSpace);
                var fieldInfo = type.GetField(parameterName);
                row["ParameterName"] = parameterName;
                row[field] = dValue;
                _calculationResults.Rows.Add(row);
            }
            else
            {
                var row = _calculationResults.Rows[rowIndex];
                var type = typeof(agaEnergyAnalysisSpace);
                var fieldInfo = type.GetField(parameterName);

                if (row["ParameterName"].ToString() == parameterName)
                {
                    row[field] = dValue;
                }
                rowIndex++;
            }
        }

        /// <summary>
        /// Finds a space in energy data
        /// </summary>
        agaEnergyAnalysisSpace GetEnergyAnalysisSpace(SpatialElement spatialElement)
        {
            try
            {
                // Linear search matching on UniqueId; it returns null when no space matches or
                // when an exception occurs, such as a null argument.
                var uid = spatialElement.UniqueId;
                foreach (var space in _energyData.Spaces)
                {
                    if (space.SpatialElement.UniqueId == uid)
                        return space;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

    }
}
