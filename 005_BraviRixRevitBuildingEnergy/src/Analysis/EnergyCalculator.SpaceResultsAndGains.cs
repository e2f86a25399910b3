/*
 * Turns one space's computed energy quantities into rows of the _calculationResults table, reads
 * and writes the space's flags and type from up to three alternative Revit parameters, and
 * computes heat gains per space. The export walks a fixed, ordered list of quantities and hands
 * each one, with its parameter-name label, to a per-quantity overload; all of them share one row
 * cursor passed by reference. The flag and type getters give priority to the third parameter when
 * the element has it with a value of the expected storage type, and otherwise fall back to the
 * first and second parameters. The gain methods walk every surface of a space and every opening on
 * it, compute per-element values, add them into the space's totals, and then write the totals onto
 * the Revit elements. Each gain method catches and discards any exception, so a failure partway
 * through leaves whatever was already assigned or written.
 */
using System;
using System.Data;
using BraviRix.Revit.BuildingEnergy.Analysis.EnergyData;
using BraviRix.Revit.Extentions.Common;
using Autodesk.Revit.DB;
using BraviRix.ElementUtils;


namespace BraviRix.Revit.BuildingEnergy.Analysis
{
    public partial class EnergyCalculator
    {
        /// <summary>
        /// Добавление результатов вычислений по одному полю
        /// </summary>
        private void AddCalculationResultsData(agaEnergyAnalysisSpace space,
            string field, ref int rowIndex)
        {
            // A negative rowIndex makes this call append a new row holding only the space number;
            // rowIndex itself is not changed by that, so the first per-quantity call still
            // receives the negative value. A non-negative rowIndex is moved one step forward
            // instead. Every call below receives the same rowIndex by reference, so the order of
            // these calls is the order in which the quantities are handed on.
            if (rowIndex < 0)
            {
                DataRow row = _calculationResults.NewRow();
                row["ElementNumber"] = space.SpatialElement.Number;
                _calculationResults.Rows.Add(row);
            }
            else
            {
                rowIndex++;
            }

            // Most quantities come in triples: the total, then the _wd and the _we variant. Each
            // value is paired with its own parameter-name constant, which serves as its label.
            AddCalculationResultsData(space.Q,
                EnergyParametersConstantsBE.Q_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Q_wd,
                EnergyParametersConstantsBE.Q_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Q_we,
                EnergyParametersConstantsBE.Q_we_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.Qap,
                EnergyParametersConstantsBE.Qap_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qap_wd,
                EnergyParametersConstantsBE.Qap_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qap_we,
                EnergyParametersConstantsBE.Qap_we_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.Qc,
                EnergyParametersConstantsBE.Qc_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qc_wd,
                EnergyParametersConstantsBE.Qc_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qc_we,
                EnergyParametersConstantsBE.Qc_we_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.Qde,
                EnergyParametersConstantsBE.Qde_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qde_wd,
                EnergyParametersConstantsBE.Qde_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qde_we,
                EnergyParametersConstantsBE.Qde_we_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.Qel,
                EnergyParametersConstantsBE.Qel_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qel_wd,
                EnergyParametersConstantsBE.Qel_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qel_we,
                EnergyParametersConstantsBE.Qel_we_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.Qem,
                EnergyParametersConstantsBE.Qem_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qem_wd,
                EnergyParametersConstantsBE.Qem_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qem_we,
                EnergyParametersConstantsBE.Qem_we_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.Qeq,
                EnergyParametersConstantsBE.Qeq_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qeq_wd,
                EnergyParametersConstantsBE.Qeq_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qeq_we,
                EnergyParametersConstantsBE.Qeq_we_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.Qev,
                EnergyParametersConstantsBE.Qev_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qev_wd,
                EnergyParametersConstantsBE.Qev_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qev_we,
                EnergyParametersConstantsBE.Qev_we_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.Qg,
                EnergyParametersConstantsBE.Qg_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qg_wd,
                EnergyParametersConstantsBE.Qg_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qg_we,
                EnergyParametersConstantsBE.Qg_we_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.Qgain,
                EnergyParametersConstantsBE.Qgain_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qgain_wd,
                EnergyParametersConstantsBE.Qgain_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qgain_we,
                EnergyParametersConstantsBE.Qgain_we_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.Qh,
                 EnergyParametersConstantsBE.Qh_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qh_wd,
                EnergyParametersConstantsBE.Qh_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qh_we,
                EnergyParametersConstantsBE.Qh_we_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.Qhw,
                EnergyParametersConstantsBE.Qhw_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qhw_wd,
                EnergyParametersConstantsBE.Qhw_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qhw_we,
                EnergyParametersConstantsBE.Qhw_we_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.Qin,
                EnergyParametersConstantsBE.Qin_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qin_wd,
                EnergyParametersConstantsBE.Qin_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qin_we,
                EnergyParametersConstantsBE.Qin_we_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.Qint,
                EnergyParametersConstantsBE.Qint_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qint_wd,
                EnergyParametersConstantsBE.Qint_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qint_we,
                EnergyParametersConstantsBE.Qint_we_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.Qnv,
                EnergyParametersConstantsBE.Qnv_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qnv_wd,
                EnergyParametersConstantsBE.Qnv_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qnv_we,
                EnergyParametersConstantsBE.Qnv_we_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.Qoc,
                EnergyParametersConstantsBE.Qoc_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qoc_wd,
                EnergyParametersConstantsBE.Qoc_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qoc_we,
                EnergyParametersConstantsBE.Qoc_we_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.Qso,
                EnergyParametersConstantsBE.Qso_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qso_wd,
                EnergyParametersConstantsBE.Qso_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qso_we,
                EnergyParametersConstantsBE.Qso_we_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.Qsop,
                EnergyParametersConstantsBE.Qsop_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qsop_wd,
                EnergyParametersConstantsBE.Qsop_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qsop_we,
                EnergyParametersConstantsBE.Qsop_we_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.Qsol,
                EnergyParametersConstantsBE.Qsol_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qsol_wd,
                EnergyParametersConstantsBE.Qsol_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qsol_we,
                EnergyParametersConstantsBE.Qsol_we_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.Qtr,
                EnergyParametersConstantsBE.Qtr_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qtr_wd,
                EnergyParametersConstantsBE.Qtr_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qtr_we,
                EnergyParametersConstantsBE.Qtr_we_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.Qve,
                EnergyParametersConstantsBE.Qve_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qve_wd,
                EnergyParametersConstantsBE.Qve_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qve_we,
                EnergyParametersConstantsBE.Qve_we_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.Qpsi,
                EnergyParametersConstantsBE.Qpsi_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qpsi_wd,
                EnergyParametersConstantsBE.Qpsi_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Qpsi_we,
                EnergyParametersConstantsBE.Qpsi_we_ParameterName, field, ref rowIndex);

            // The P group has no _wd or _we variants, so each of its values appears once.
            AddCalculationResultsData(space.P,
                EnergyParametersConstantsBE.P_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.Pde,
                EnergyParametersConstantsBE.Pde_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Pel,
                EnergyParametersConstantsBE.Pel_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Pev,
                EnergyParametersConstantsBE.Pev_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Ph,
                EnergyParametersConstantsBE.Ph_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Pg,
                EnergyParametersConstantsBE.Pg_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.Pin,
                EnergyParametersConstantsBE.Pin_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Pnv,
                EnergyParametersConstantsBE.Pnv_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Prh,
                EnergyParametersConstantsBE.Prh_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.Ppsi,
                EnergyParametersConstantsBE.Ppsi_ParameterName, field, ref rowIndex);

            // The eta_gnH, eta_gnC and gama groups are triples again. alphaH, tau and ared are
            // single values.
            AddCalculationResultsData(space.eta_gnH,
                EnergyParametersConstantsBE.EtaGnh_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.eta_gnH_wd,
                EnergyParametersConstantsBE.EtaGnh_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.eta_gnH_we,
                EnergyParametersConstantsBE.EtaGnh_we_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.eta_gnC,
                EnergyParametersConstantsBE.EtaGnc_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.eta_gnC_wd,
                EnergyParametersConstantsBE.EtaGnc_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.eta_gnC_we,
                EnergyParametersConstantsBE.EtaGnc_we_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.alphaH,
                EnergyParametersConstantsBE.alphaH_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.gama,
                EnergyParametersConstantsBE.gama_ParameterName, field, ref rowIndex);

            AddCalculationResultsData(space.gama_wd,
                EnergyParametersConstantsBE.gama_wd_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.gama_we,
                EnergyParametersConstantsBE.gama_we_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.tau,
                EnergyParametersConstantsBE.Tau_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(space.ared,
                EnergyParametersConstantsBE.ared_ParameterName, field, ref rowIndex);

            // The last three values are not held on the space object. They are read from the
            // spatial element's parameters through GetTetaCelcius, and the same constant is used
            // both to read each value and to label it.
            Element element = space.SpatialElement;

            AddCalculationResultsData(
                GetTetaCelcius(element, EnergyParametersConstantsBE.Teta_it_ParameterName),
                EnergyParametersConstantsBE.Teta_it_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(
                GetTetaCelcius(element, EnergyParametersConstantsBE.Teta_it_WD_ParameterName),
                EnergyParametersConstantsBE.Teta_it_WD_ParameterName, field, ref rowIndex);
            AddCalculationResultsData(
               GetTetaCelcius(element, EnergyParametersConstantsBE.Teta_it_WE_ParameterName),
               EnergyParametersConstantsBE.Teta_it_WE_ParameterName, field, ref rowIndex);
        }

        /// <summary>
        /// Returns the warm-space flag. When the third parameter name is configured and the element
        /// has that parameter with a value stored as an integer, that value alone decides the
        /// result, even when it is false. Otherwise the result is true if either the first or the
        /// second parameter reads true. For example, with no third parameter, first false and
        /// second true, the result is true.
        /// </summary>
        public static bool Get_WarmSpace(Element element)
        {
            bool result = false;
            // An empty name means the third parameter is not configured, and the method goes
            // straight to the first and second parameters.
            if (!string.IsNullOrEmpty(EnergyParametersConstantsBE.WarmSpace3_ParameterName))
            {
                Parameter parameter = ParameterUtils.GetParameter(
                    element, EnergyParametersConstantsBE.WarmSpace3_ParameterName);
                if ((parameter != null) && parameter.HasValue &&
                    (parameter.StorageType == StorageType.Integer))
                {
                    return ParameterUtils.GetParameterValueAsBooleanNotNullable(
                        element, EnergyParametersConstantsBE.WarmSpace3_ParameterName);
                }
            }

            bool first = ParameterUtils.GetParameterValueAsBooleanNotNullable(element,
                EnergyParametersConstantsBE.WarmSpace1_ParameterName);
            bool second = ParameterUtils.GetParameterValueAsBooleanNotNullable(element,
                EnergyParametersConstantsBE.WarmSpace2_ParameterName);

            if (first || second)
            {
                result = true;
            }
            return result;
        }
      
        /// <summary>
        /// Uses the same precedence as Get_WarmSpace, applied to the three heated-space parameter
        /// names.
        /// </summary>
        public static bool Get_HeatedSpace(Element element)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(EnergyParametersConstantsBE.HeatedSpace3_ParameterName))
            {
                Parameter parameter = ParameterUtils.GetParameter(element,
                    EnergyParametersConstantsBE.HeatedSpace3_ParameterName);
                if ((parameter != null) && parameter.HasValue &&
                    (parameter.StorageType == StorageType.Integer))
                {
                    return ParameterUtils.GetParameterValueAsBooleanNotNullable(element,
                        EnergyParametersConstantsBE.HeatedSpace3_ParameterName);
                }
            }

            bool first = ParameterUtils.GetParameterValueAsBooleanNotNullable(element,
                EnergyParametersConstantsBE.HeatedSpace1_ParameterName);
            bool second = ParameterUtils.GetParameterValueAsBooleanNotNullable(element,
                EnergyParametersConstantsBE.HeatedSpace2_ParameterName);

            if (first || second)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Uses the same precedence as Get_WarmSpace, applied to the three mechanical-ventilation
        /// parameter names.
        /// </summary>
        public static bool Get_MechanicalVentilation(Element element)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(EnergyParametersConstantsBE.MechanicalVentilation3_ParameterName))
            {
                Parameter parameter = ParameterUtils.GetParameter(
                    element, EnergyParametersConstantsBE.MechanicalVentilation3_ParameterName);
                if ((parameter != null) && parameter.HasValue &&
                    (parameter.StorageType == StorageType.Integer))
                {
                    return ParameterUtils.GetParameterValueAsBooleanNotNullable(
                        element, EnergyParametersConstantsBE.MechanicalVentilation3_ParameterName);
                }
            }

            bool first = ParameterUtils.GetParameterValueAsBooleanNotNullable(element,
                EnergyParametersConstantsBE.MechanicalVentilation1_ParameterName);
            bool second = ParameterUtils.GetParameterValueAsBooleanNotNullable(element,
                EnergyParametersConstantsBE.MechanicalVentilation2_ParameterName);

            if (first || second)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Uses the same precedence as Get_WarmSpace, applied to the three supply-air-heated
        /// parameter names.
        /// </summary>
        public static bool Get_SupplyAirHeated(Element element)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(EnergyParametersConstantsBE.SupplyAirHeated3_ParameterName))
            {
                Parameter parameter = ParameterUtils.GetParameter(
                    element, EnergyParametersConstantsBE.SupplyAirHeated3_ParameterName);
                if ((parameter != null) && parameter.HasValue &&
                    (parameter.StorageType == StorageType.Integer))
                {
                    return ParameterUtils.GetParameterValueAsBooleanNotNullable(
                        element, EnergyParametersConstantsBE.SupplyAirHeated3_ParameterName);
                }
            }

            bool first = ParameterUtils.GetParameterValueAsBooleanNotNullable(element,
                EnergyParametersConstantsBE.SupplyAirHeated1_ParameterName);
            bool second = ParameterUtils.GetParameterValueAsBooleanNotNullable(element,
                EnergyParametersConstantsBE.SupplyAirHeated2_ParameterName);

            if (first || second)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Returns the space type. The third parameter wins only if it is configured, present, has
        /// a value and is stored as a string. Otherwise the first non-empty value of the first and
        /// then the second parameter is returned, and null if both are empty. For example, with no
        /// third parameter, first "" and second "Office", the result is "Office".
        /// </summary>
        public static string Get_SpaceType(Element element)
        {
            string result = null;
            if (!string.IsNullOrEmpty(EnergyParametersConstantsBE.SpaceType3_ParameterName))
            {
                Parameter parameter = ParameterUtils.GetParameter(
                    element, EnergyParametersConstantsBE.SpaceType3_ParameterName);
                if ((parameter != null) && parameter.HasValue &&
                    (parameter.StorageType == StorageType.String))
                {
                    return ParameterUtils.GetParameterValueString(
                        element, EnergyParametersConstantsBE.SpaceType3_ParameterName);
                }
            }

            string first = ParameterUtils.GetParameterValueString(element,
                EnergyParametersConstantsBE.SpaceType1_ParameterName);
            // An empty string counts as missing here, so it falls through to the second parameter
            // instead of being returned.
            if (!string.IsNullOrEmpty(first))
            {
                return first;
            }

            string second = ParameterUtils.GetParameterValueString(element,
                EnergyParametersConstantsBE.SpaceType2_ParameterName);
            if (!string.IsNullOrEmpty(second))
            {
                return second;
            }
            return result;
        }

        /// <summary>
        /// Writes the value to every configured warm-space parameter and does not stop after the
        /// first successful write. It returns true when at least one write reported success. Unlike
        /// Get_WarmSpace, it does not check whether the third parameter exists or what type it has;
        /// it only checks that its name is non-empty.
        /// </summary>
        public static bool Set_WarmSpace(Element element, bool value)
        {
            bool result = false;
            bool isSetParameter3 = false;
            if (!string.IsNullOrEmpty(EnergyParametersConstantsBE.WarmSpace3_ParameterName))
            {
                isSetParameter3 = ParameterUtils.SetParameterValue(element, 
                    EnergyParametersConstantsBE.WarmSpace3_ParameterName,value);
            } 
            bool isSetParameter1 = ParameterUtils.SetParameterValue(element, 
                EnergyParametersConstantsBE.WarmSpace1_ParameterName, value);
            bool isSetParameter2 = ParameterUtils.SetParameterValue(element, 
                EnergyParametersConstantsBE.WarmSpace2_ParameterName, value);

            // The result is false only when none of the parameters could be set, for example when
            // the element has none of them.
            if (isSetParameter1 || isSetParameter2 || isSetParameter3)
            {
                result = true;
            }            
            return result;
        }        
        /// <summary>
        /// Вычислить и занести усиление теплопоступлениями в помещении
        /// </summary>
        /// <param name="space">Данные о помещении</param>
        private void SetGain(ref agaEnergyAnalysisSpace space)
        {
            // The space computes its own Qgain before its Fi_gain. Both results are then written
            // onto the Revit spatial element. If anything throws, the values assigned so far stay
            // on the space, and the parameters already written stay on the element.
            try
            {
                SpatialElement spatialElement = space.SpatialElement;
                space.SetQgain();
                space.SetFi_gain();
                SetParameterQ(spatialElement, EnergyParametersConstantsBE.Qgain_ParameterName, space.Qgain);
                SetParameterFi(spatialElement, EnergyParametersConstantsBE.Fi_gain_ParameterName, space.Fi_gain);
            }
            catch (Exception ex)
            {
            }
        }        
        /// <summary>
        /// Вычислить и занести усиление теплопоступлениями в помещении
        /// </summary>
        /// <param name="space">Данные о помещении</param>
        public void SetFiGain(ref agaEnergyAnalysisSpace space)
        {
            // Recomputes Fi_sol for every opening of every surface and for each surface itself,
            // and sums both Fi_sol and Fi_sop over them. Each surface is counted after its
            // openings. For example, two surfaces with one opening on the first give Fi_sol =
            // opening + surface1 + surface2.
            try
            {
                SpatialElement spatialElement = space.SpatialElement;
                double Fi_sol = 0;
                double Fi_sop = 0;

                foreach (agaEnergyAnalysisSurface surface in space.Surfaces)
                {
                    foreach (agaEnergyAnalysisOpening op in surface.Openings)
                    {
                        // The ref parameter of SetFi_sol needs a variable declared exactly as
                        // agaDataBase, which is why the opening is assigned to this local first.
                        // The results are then read back from the same local.
                        agaDataBase baseElement = op;
                        SetFi_sol(ref baseElement);
                        Fi_sol += baseElement.Fi_sol;
                        Fi_sop += baseElement.Fi_sop;
                    }
                    agaDataBase baseElement2 = surface;
                    SetFi_sol(ref baseElement2);
                    Fi_sol += baseElement2.Fi_sol;
                    Fi_sop += baseElement2.Fi_sop;
                }

                // The sums replace the space's previous Fi_sol and Fi_sop rather than adding to
                // them, so calling this again does not double-count.
                space.Fi_sol = Fi_sol;
                space.Fi_sop = Fi_sop;

                // Inner-source values are set after the solar sums are stored and before
                // GetFi_gain runs. Fi_gain is therefore taken from the values just assigned.
                SetInnerSourcesFi(ref space);
                space.Fi_gain = space.GetFi_gain();

                // Fi_gain, Fi_sol and Fi_sop are written only to the spatial element, not to the
                // individual surfaces or openings.
                SetParameterFi(spatialElement, EnergyParametersConstantsBE.Fi_gain_ParameterName, space.Fi_gain);
                SetParameterFi(spatialElement, EnergyParametersConstantsBE.Fi_sol_ParameterName, space.Fi_sol);
                SetParameterFi(spatialElement, EnergyParametersConstantsBE.Fi_sop_ParameterName, space.Fi_sop);
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Вычислить и вернуть усиление теплопоступлениями
        /// </summary>
        /// <param name="baseElement">Данные об элементе</param>
        private void CalculateQgain4Element(agaDataBase baseElement,
            ref double Qgain, ref double Qgain_wd, ref double Qgain_we)
        {
            // Asks the element to compute its own gains, then copies the total, _wd and _we values
            // into the caller's ref variables. If SetQgain throws, the caller's variables keep
            // their earlier values. If a later copy throws, only the values copied before it are
            // updated.
            try
            {
                baseElement.SetQgain();
                Qgain = baseElement.Qgain;
                Qgain_wd = baseElement.Qgain_wd;
                Qgain_we = baseElement.Qgain_we;
            }
            catch (Exception ex)
            {
            }
        }        
        /// <summary>
        /// Вычислить и занести теплопоступление от солнечной радиации в помещение
        /// </summary>
        /// <param name="space">Данные о помещении</param>
        private void SetSolQ(ref agaEnergyAnalysisSpace space)
        {
            // Computes the space's solar gain by summing Qso and Fi_sol over every opening and
            // every surface. Each element is computed through CalculateQsol4Element, which also
            // writes that element's own parameters. Fi_sop is not accumulated here.
            try
            {
                SpatialElement spatialElement = space.SpatialElement;
                // The accumulators are zeroed first because the loop adds into the space's fields
                // directly. Without the reset, a second run would add onto the previous totals.
                space.Qso = 0;
                space.Qso_wd = 0;
                space.Qso_we = 0;
                space.Fi_sol = 0;

                foreach (agaEnergyAnalysisSurface surface in space.Surfaces)
                {
                    foreach (agaEnergyAnalysisOpening op in surface.Openings)
                    {
                        agaDataBase baseElement = op;
                        CalculateQsol4Element(ref baseElement);
                        space.Qso += baseElement.Qso;
                        space.Qso_wd += baseElement.Qso_wd;
                        space.Qso_we += baseElement.Qso_we;
                        space.Fi_sol += baseElement.Fi_sol;
                    }
                    agaDataBase baseElement2 = surface;
                    CalculateQsol4Element(ref baseElement2);
                    space.Qso += baseElement2.Qso;
                    space.Qso_wd += baseElement2.Qso_wd;
                    space.Qso_we += baseElement2.Qso_we;
                    space.Fi_sol += baseElement2.Fi_sol;
                }

                // SetQsol runs only after all contributions have been summed. Afterwards, Qso,
                // Qsol and the summed Fi_sol are written onto the spatial element.
                space.SetQsol();
                SetParameterQ(spatialElement, EnergyParametersConstantsBE.Qso_ParameterName, space.Qso);
                SetParameterQ(spatialElement, EnergyParametersConstantsBE.Qsol_ParameterName, space.Qsol);
                SetParameterFi(spatialElement, EnergyParametersConstantsBE.Fi_sol_ParameterName, space.Fi_sol);
            }
            catch (Exception ex)
            {
               
            }
        }
        /// <summary>
        /// Вычислить и занести теплопоступление от солнечной радиации в элемент
        /// </summary>
        /// <param name="baseElement">Данные об элементе</param>
        private void CalculateQsol4Element(ref agaDataBase baseElement)
        {
            // Computes one element's monthly solar gain from its freshly computed Fi_sol. Weekday
            // and weekend parts are each Fi_sol times the number of days times 24 hours, scaled by
            // 10^-3. The element's Qso and orientation are then written onto its originating Revit
            // element.
            try
            {
                Autodesk.Revit.DB.Element parameterElement = baseElement.OriginatingElement;
                // Fi_sol is recomputed here every time, so the value used below never comes from
                // an earlier run. Fi_sop is updated by this call as well.
                SetFi_sol(ref baseElement);

                double Fi_sol = baseElement.Fi_sol;
                // Worked example: with Fi_sol = 500, 22 usage days and 8 weekend days, Qso_wd =
                // 500 × 22 × 24 × 0.001 = 264 and Qso_we = 500 × 8 × 24 × 0.001 = 96, so Qso =
                // 360.
                double Qso_wd = Fi_sol * _UsageDaysPerMonth * 24 * Math.Pow(10, (-3));
                double Qso_we = Fi_sol * _WeekendDaysPerMonth * 24 * Math.Pow(10, (-3));
                double Qso = Qso_wd + Qso_we;

                baseElement.Qso = Qso;
                baseElement.Qso_wd = Qso_wd;
                baseElement.Qso_we = Qso_we;

                // Only the total Qso becomes a Revit parameter. The _wd and _we parts stay on the
                // data object, where SetSolQ reads them when building the space totals.
                SetParameterQ(parameterElement, EnergyParametersConstantsBE.Qso_ParameterName, baseElement.Qso);
                // Orientation is written to the same originating element. If this throws, the Qso
                // values assigned above have already been kept.
                ParameterUtils.SetParameterValue(parameterElement,
                       EnergyParametersConstantsBE.Orientation_ParameterName, baseElement.Orientation);
            }
            catch (Exception ex)
            {

            }
        }
    }
}
