/*
 * Computes monthly energy quantities for the elements and spaces of a Revit model and writes each
 * result both to the in-memory energy data objects and back onto Revit parameters. Solar gains on
 * an element start from an irradiance value returned by the shared Is calculator for the current
 * _month. Space flows multiply a coefficient in W/K or a power in W by a temperature difference or
 * factor, split the month into usage days and weekend days, and turn watt-hours into kWh with the
 * 10^-3 factor. All methods read shared instance state: _month, _calculationStandard, the day
 * counts, the hour settings and the per-area rates. Under the "ISO" standard, SetQh runs
 * CalculateAred before it scales Qh and Qc by the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using BraviRix.Geometry;
using BraviRix.Revit.Extentions;
using BraviRix.ElementUtils;
using BraviRix.Revit.Extentions.Utilities;
using BraviRix.Utilities;

namespace BraviRix.Revit.BuildingEnergy.Analysis
{
    public partial class EnergyCalculator
    {
        #region Sunshine fi_sol
        /// <summary>
        /// Elements without an originating Revit element are skipped. The result type returned by
        /// the Is calculator chooses whether a transparent gain (fi_sol) or an opaque gain (fi_sop)
        /// is computed. A type matching neither branch leaves both values at 0.
        /// </summary>
        public void SetFi_sol(ref EnergyData.agaDataBase baseElement)
        {
            Element oe = baseElement.OriginatingElement;
            if (oe == null) return;

            //Calculate Is

            double Inclination = 0;
            IsCalculator.ResultType resultType = IsCalculator.ResultType.Undefined;
            // GetIs returns the irradiance and fills Inclination and resultType through ref, so
            // both must be read only after this call.
            double Is = this._IsCalculator.GetIs(this._month, baseElement, ref Inclination, ref resultType);

            //Calculate fi_sol
            double area = 0, fi_sol = 0, fi_sop = 0;
            // AreaNetto is held in Revit internal units, so it is converted to m² before it enters
            // either gain formula.
            area = BraviRix.Revit.UnitUtilities.MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, baseElement.AreaNetto);
            
            if (resultType == IsCalculator.ResultType.SOL)  //solarna obrada
            {
                double Ff = ParameterUtils.GetParameterValueAsDoubleNotNullable(oe, Revit.Extentions.Common.EnergyParametersConstantsBE.Ff_ParameterName);
                double Fs = ParameterUtils.GetParameterValueAsDoubleNotNullable(oe, Revit.Extentions.Common.EnergyParametersConstantsBE.Fs_ParameterName);
                double Fw = ParameterUtils.GetParameterValueAsDoubleNotNullable(oe, Revit.Extentions.Common.EnergyParametersConstantsBE.Fw_ParameterName);
                double Fv = ParameterUtils.GetParameterValueAsDoubleNotNullable(oe, Revit.Extentions.Common.EnergyParametersConstantsBE.Fv_ParameterName);
                double Fc = ParameterUtils.GetParameterValueAsDoubleNotNullable(oe, Revit.Extentions.Common.EnergyParametersConstantsBE.Fc_ParameterName);
                double g = ParameterUtils.GetParameterValueAsDoubleNotNullable(oe, Revit.Extentions.Common.EnergyParametersConstantsBE.g_ParameterName);
                
                // For example, with Is = 100, area = 2, g = 0.5 and every F factor 1, this gives
                // 100 * 2 * 0.5 = 100.
                fi_sol = Is * area * g * Fs * Fw * Fv * Fc * Ff;
            }

            if (resultType == IsCalculator.ResultType.SOP)  //suncobrani
            {
                double Uvalue = this.GetUvalue(baseElement);
                double Rse = Get_Rse(baseElement);
                double alpha = Get_alpha(baseElement);
                // Ff1 depends on the inclination that GetIs returned, which ties this branch to
                // the earlier call.
                double Ff1 = Get_Ff1(Inclination);
                double DeltaTetaSSm = 45;
                // Opaque gain uses absorbed radiation minus sky radiation loss, with a fixed 45 K
                // sky temperature difference; it is negative when the sky takes more than the sun gives.
                fi_sop = Rse * Uvalue * area * (alpha * Is - Ff1 * DeltaTetaSSm);
            }
            // Both fields are assigned on every run, so the gain type not computed this time is
            // reset to 0 rather than kept from an earlier month.
            baseElement.Fi_sol = fi_sol;
            baseElement.Fi_sop = fi_sop;

            baseElement.Is= Is;
            // Is and the inclination are also written onto the Revit element so they can be
            // inspected in the model.
            SetParameterIs(oe, Revit.Extentions.Common.EnergyParametersConstantsBE.Is_ParameterName, Is);
            SetParameterAngle(oe, Revit.Extentions.Common.EnergyParametersConstantsBE.Inclination_ParameterName, Inclination);
        }
        #endregion
        #region Kondenzacija
        /// <summary>
        /// The "ISO" comparison is an exact, case-sensitive string match. Any other value uses the
        /// space's own Qh and Qc unscaled.
        /// </summary>
        private void SetQh(ref BraviRix.Revit.BuildingEnergy.Analysis.EnergyData.agaEnergyAnalysisSpace space)
        {
            SpatialElement se = space.SpatialElement;

            if (this._calculationStandard == "ISO")
            {
                // This must run before the scaling below, because it is the method that stores
                // space.ared.
                this.CalculateAred(ref space);
                // The space computes its raw heating and cooling needs here; only the ISO branch
                // then multiplies both by ared.
                space.SetQh();
                space.SetQc();
                //po french metod
                space.Qh = space.Qh * space.ared;
                // ared is at most 1, so this scaling can only keep or reduce the cooling need.
                space.Qc = space.Qc * space.ared;
            }
            else
            {
                space.SetQh();
                space.SetQc();
            }

            SetParameterQ(se, Extentions.Common.EnergyParametersConstantsBE.Qh_ParameterName, space.Qh);
            SetParameterQ(se, Extentions.Common.EnergyParametersConstantsBE.Qc_ParameterName, space.Qc);
        }
        //ared
        private void CalculateAred(ref BraviRix.Revit.BuildingEnergy.Analysis.EnergyData.agaEnergyAnalysisSpace space)
        {
            SpatialElement se = space.SpatialElement;

            if (space.aredCalc == 1)  // If space is defined to use constant temperature, ared does not exist any more
            {
                space.ared = 1;
                return;
            }

            // tauc and a are fixed constants of the reduction formula and are not read from the
            // model.
            double tauc = 15;
            double a = 3;

            // alpha is the share of the 168 hours of a week during which heating runs, and it
            // becomes the lower bound of ared.
            double alpha = (this._DailyHeatingHours * this._UsageDaysPerWeek) / 168;

            double gama = space.gama;
            double tau = space.tau;
            // For example, with tau = 30, gama = 1 and alpha = 0.3: 1 - 3 * (15 / 30) * 1 * 0.7 =
            // -0.05. That falls below alpha, so ared becomes 0.3.
            double ared = 1 - a * (tauc / tau) * gama * (1 - alpha);
            // The result is kept within [alpha, 1].
            if (ared > 1) ared = 1;
            else if (ared <= alpha) ared = alpha;

            space.ared = ared;

            // If the space lacks the ared parameter, a shared Number parameter is created and
            // bound to MEP Spaces, the document is regenerated, and the lookup is repeated. If it
            // is still missing, ared stays only on the in-memory space.
            Parameter p = ParameterUtils.GetParameter(se, Extentions.Common.EnergyParametersConstantsBE.ared_ParameterName);
            if (p == null)
            {
                CategorySet categorySet = new CategorySet();
                Categories categories = this._document.Settings.Categories;
                categorySet.Insert(categories[BuiltInCategory.OST_MEPSpaces]);

                Dictionary<string, SharedParameters.Definition> dictionary = new Dictionary<string, SharedParameters.Definition>();
                SharedParameters.Definition definition = new SharedParameters.Definition(Extentions.Common.EnergyParametersConstantsBE.ared_ParameterName, ParameterType.Number, categorySet, BuiltInParameterGroup.PG_DATA, true, false);
                dictionary.Add(definition.Name, definition);
                SharedParameters.CreateSharedParametersNew(this._document, "ared.txt", "ared", dictionary, true, false, false, false, false, false);
                DocumentRefreshUtils.RegenerateDocument(this._document);

                p = ParameterUtils.GetParameter(se, Extentions.Common.EnergyParametersConstantsBE.ared_ParameterName);
            }

            if (p != null) p.Set(ared);
        }


        /// <summary>
        /// Heated spaces get internal gains as floor area times the per-m² rates _qel and _qop.
        /// Unheated spaces get 0. Any exception is swallowed, so values assigned before a failure
        /// stay as they are.
        /// </summary>
        public void SetInnerSourcesFi(ref BraviRix.Revit.BuildingEnergy.Analysis.EnergyData.agaEnergyAnalysisSpace space)
        {
            try
            {
                SpatialElement se = space.SpatialElement;

                bool heatedSpace = Get_HeatedSpace(se);
                if (heatedSpace)
                {
                    // ROOM_AREA comes back in internal units and is converted to m² on the next
                    // line.
                    double value = ParameterUtils.GetParameterValueAsDoubleNotNullable(se, BuiltInParameter.ROOM_AREA);
                    double area = Revit.UnitUtilities.MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, value);     // m2

                    space.Fi_ap = area * this._qel; //W
                    space.Fi_oc = area * this._qop; //W
                }
                else
                {
                    space.Fi_ap = 0; //W
                    space.Fi_oc = 0; //W
                }

                SetParameterFi(se, Extentions.Common.EnergyParametersConstantsBE.Fi_ap_ParameterName, space.Fi_ap);
                SetParameterFi(se, Extentions.Common.EnergyParametersConstantsBE.Fi_oc_ParameterName, space.Fi_oc);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Repeats the power calculation of SetInnerSourcesFi, then turns the powers into monthly
        /// energy for usage days and weekend days. Exceptions are swallowed, leaving any fields
        /// already set.
        /// </summary>
        private void SetInnerSourcesQ(ref BraviRix.Revit.BuildingEnergy.Analysis.EnergyData.agaEnergyAnalysisSpace space)
        {
            try
            {
                SpatialElement se = space.SpatialElement;

                double value = ParameterUtils.GetParameterValueAsDoubleNotNullable(se, BuiltInParameter.ROOM_AREA);
                double area = Revit.UnitUtilities.MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, value);     // m2


                bool heatedSpace = Get_HeatedSpace(se);
                if (heatedSpace)
                {
                    space.Fi_ap = area * this._qel; //W
                    space.Fi_oc = area * this._qop; //W
                }
                else
                {
                    space.Fi_ap = 0; //W
                    space.Fi_oc = 0; //W
                }

                // Monthly factors for the current _month scale the installed appliance power and
                // the occupancy power.
                double fel = this._nd_fel.GetMonthValue(this._month);
                double fp = this._nd_fp.GetMonthValue(this._month);

                double Qap_W = fel * space.Fi_ap;    //W
                double Qoc_W = fp * space.Fi_oc;  //W

                // Power in W times days times 24 h gives Wh, and 10^-3 turns that into kWh. For
                // example, 500 W over 20 usage days gives 500 * 20 * 24 / 1000 = 240 kWh.
                double Qap_wd = Qap_W * this._UsageDaysPerMonth * 24 * Math.Pow(10, -3);
                double Qap_we = Qap_W * this._WeekendDaysPerMonth * 24 * Math.Pow(10, -3);
                space.Qap = Qap_wd + Qap_we;
                space.Qap_wd = Qap_wd;
                space.Qap_we = Qap_we;


                // Occupancy is weighted by a share of the week divided by _qot: usage days per
                // week for weekdays, and the remaining days of the 7 for weekends.
                double fd = this._UsageDaysPerWeek / this._qot;
                double fd_we = (7 - this._UsageDaysPerWeek) / this._qot;
                double Qoc_wd = Qoc_W * this._UsageDaysPerMonth * 24 * Math.Pow(10, -3) * fd;
                double Qoc_we = Qoc_W * this._WeekendDaysPerMonth * 24 * Math.Pow(10, -3) * fd_we;
                space.Qoc = Qoc_wd + Qoc_we;
                space.Qoc_wd = Qoc_wd;
                space.Qoc_we = Qoc_we;

                // SetQint is called only after Qap and Qoc are stored on the space.
                space.SetQint();

                SetParameterQ(se, Revit.Extentions.Common.EnergyParametersConstantsBE.Qap_ParameterName, space.Qap);
                SetParameterQ(se, Revit.Extentions.Common.EnergyParametersConstantsBE.Qoc_ParameterName, space.Qoc);
                SetParameterQ(se, Revit.Extentions.Common.EnergyParametersConstantsBE.Qint_ParameterName, space.Qint);

                SetParameterFi(se, Revit.Extentions.Common.EnergyParametersConstantsBE.Fi_ap_ParameterName, space.Fi_ap);
                SetParameterFi(se, Revit.Extentions.Common.EnergyParametersConstantsBE.Fi_oc_ParameterName, space.Fi_oc);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Energy through this coefficient is Hde times the temperature difference for the weekday
        /// setpoint over usage days, plus the same for the weekend setpoint over weekend days, in
        /// kWh. The difference is looked up separately for each setpoint parameter.
        /// </summary>
        private void SetQde(ref BraviRix.Revit.BuildingEnergy.Analysis.EnergyData.agaEnergyAnalysisSpace space)
        {
            try
            {
                SpatialElement se = space.SpatialElement;

                double Hde = ParameterUtils.GetParameterValueAsDoubleNotNullable(se, Revit.Extentions.Common.EnergyParametersConstantsBE.Hde_ParameterName);  //W/K
                double TetaEMN = this.GetTemperatureDiferenceTetaEMN(se, Revit.Extentions.Common.EnergyParametersConstantsBE.Teta_it_WD_ParameterName);
                double qde_wd = Hde * TetaEMN * 24 * this._UsageDaysPerMonth * Math.Pow(10, -3);

                // The weekend difference is fetched again with the weekend setpoint parameter, so
                // TetaEMN is reused for a second value.
                TetaEMN = this.GetTemperatureDiferenceTetaEMN(se, Revit.Extentions.Common.EnergyParametersConstantsBE.Teta_it_WE_ParameterName);
                double qde_we = Hde * TetaEMN * 24 * this._WeekendDaysPerMonth * Math.Pow(10, -3);

                double qde = qde_wd + qde_we;

                space.Qde = qde;
                space.Qde_wd = qde_wd;
                space.Qde_we = qde_we;
                SetParameterQ(se, Revit.Extentions.Common.EnergyParametersConstantsBE.Qde_ParameterName, qde);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Same weekday/weekend pattern as SetQde, using Hnv. It also returns the total, or 0 if
        /// any step throws.
        /// </summary>
        private double SetQnv(ref BraviRix.Revit.BuildingEnergy.Analysis.EnergyData.agaEnergyAnalysisSpace space)
        {
            try
            {
                SpatialElement se = space.SpatialElement;

                double Hnv = ParameterUtils.GetParameterValueAsDoubleNotNullable(se, Revit.Extentions.Common.EnergyParametersConstantsBE.Hnv_ParameterName);  //W/K
                double TetaEMN = this.GetTemperatureDiferenceTetaEMN(se, Revit.Extentions.Common.EnergyParametersConstantsBE.Teta_it_WD_ParameterName);
                double qnv_wd = Hnv * TetaEMN * 24 * this._UsageDaysPerMonth * Math.Pow(10, -3);

                TetaEMN = this.GetTemperatureDiferenceTetaEMN(se, Revit.Extentions.Common.EnergyParametersConstantsBE.Teta_it_WE_ParameterName);
                double qnv_we = Hnv * TetaEMN * 24 * this._WeekendDaysPerMonth * Math.Pow(10, -3);

                double qnv = qnv_wd + qnv_we;

                space.Qnv = qnv;
                space.Qnv_wd = qnv_wd;
                space.Qnv_we = qnv_we;
                SetParameterQ(se, Revit.Extentions.Common.EnergyParametersConstantsBE.Qnv_ParameterName, qnv);

                return qnv;
            }
            catch (Exception e)
            {
            }
            return 0;
        }
        /// <summary>
        /// Same weekday/weekend pattern, using Hin. It returns the total, or 0 on an exception.
        /// </summary>
        private double SetQin(ref BraviRix.Revit.BuildingEnergy.Analysis.EnergyData.agaEnergyAnalysisSpace space)
        {
            try
            {
                SpatialElement se = space.SpatialElement;

                double Hin = ParameterUtils.GetParameterValueAsDoubleNotNullable(se, Revit.Extentions.Common.EnergyParametersConstantsBE.Hin_ParameterName);  //W/K
                double TetaEMN = this.GetTemperatureDiferenceTetaEMN(se, Revit.Extentions.Common.EnergyParametersConstantsBE.Teta_it_WD_ParameterName);
                double qin_wd = Hin * TetaEMN * this._UsageDaysPerMonth * 24 * Math.Pow(10, -3);

                TetaEMN = this.GetTemperatureDiferenceTetaEMN(se, Revit.Extentions.Common.EnergyParametersConstantsBE.Teta_it_WE_ParameterName);
                double qin_we = Hin * TetaEMN * this._WeekendDaysPerMonth * 24 * Math.Pow(10, -3);

                double qin = qin_wd + qin_we;

                space.Qin = qin;
                space.Qin_wd = qin_wd;
                space.Qin_we = qin_we;
                SetParameterQ(se, Revit.Extentions.Common.EnergyParametersConstantsBE.Qin_ParameterName, qin);

                return qin;
            }
            catch (Exception e)
            {
            }
            return 0;
        }
        /// <summary>
        /// Qev = Hev × (θint,it - θe,m) × t
        /// </summary>
        private void SetQev(ref BraviRix.Revit.BuildingEnergy.Analysis.EnergyData.agaEnergyAnalysisSpace space)
        {
            try
            {
                SpatialElement se = space.SpatialElement;

                double Hev = ParameterUtils.GetParameterValueAsDoubleNotNullable(se, Revit.Extentions.Common.EnergyParametersConstantsBE.Hev_ParameterName);  //W/K

                // By default the flow counts the configured HVAC hours per day, with separate
                // hours for weekend days.
                double dh = this._DailyHVACHours;
                double dhwe = this._DailyHVACHoursWeekend;

                if (this._calculationStandard == "ISO")
                {
                    // Under ISO, a space with aredCalc == 0 counts all 24 hours on both weekdays
                    // and weekends, instead of the configured hours.
                    if (space.aredCalc == 0)
                    {
                        dh = 24;
                        dhwe = 24;
                    }
                }

                double TetaEMN = this.GetTemperatureDiferenceTetaEMN(se, Revit.Extentions.Common.EnergyParametersConstantsBE.Teta_it_WD_ParameterName);
                // Unlike the other flows this counts the daily HVAC hours dh instead of 24.
                double qev_wd = Hev * TetaEMN * this._UsageDaysPerMonth * dh * Math.Pow(10, -3);

                TetaEMN = this.GetTemperatureDiferenceTetaEMN(se, Revit.Extentions.Common.EnergyParametersConstantsBE.Teta_it_WE_ParameterName);
                double qev_we = Hev * TetaEMN * this._WeekendDaysPerMonth * dhwe * Math.Pow(10, -3);

                double qev = qev_wd + qev_we;

                space.Qev = qev;
                space.Qev_wd = qev_wd;
                space.Qev_we = qev_we;
                SetParameterQ(se, Revit.Extentions.Common.EnergyParametersConstantsBE.Qev_ParameterName, qev);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Computes one monthly flow from H and the weekday and weekend temperature differences of
        /// baseElement. The name chooses which set of fields receives the result; any other name
        /// computes the value but stores nothing.
        /// </summary>
        private void CalculateQ(string name, double H, SpatialElement se, ref EnergyData.agaDataBase baseElement)
        {
            double q = 0;

            double TetaCelcius_WD = this.GetTetaCelcius(se, Revit.Extentions.Common.EnergyParametersConstantsBE.Teta_it_WD_ParameterName);
            double TetaCelcius_WE = this.GetTetaCelcius(se, Revit.Extentions.Common.EnergyParametersConstantsBE.Teta_it_WE_ParameterName);

            double teta_et_wd = 0, teta_et_we = 0;
            // The helper fills both outdoor-related differences through ref, starting from the
            // space's weekday and weekend setpoints in °C.
            this.GetTemperatureDiference_teta_et_Celcius(baseElement, TetaCelcius_WD, TetaCelcius_WE, ref teta_et_wd, ref teta_et_we);

            // Same kWh conversion as the space flows: H * Δθ * days * 24 h * 10^-3.
            double q_wd = H * teta_et_wd * this._UsageDaysPerMonth * 24 * Math.Pow(10, -3);
            double q_we = H * teta_et_we * this._WeekendDaysPerMonth * 24 * Math.Pow(10, -3);
            q = q_wd + q_we;

            switch (name)
            {
                case "Qel":
                    baseElement.Qel = q;
                    baseElement.Qel_wd = q_wd;
                    baseElement.Qel_we = q_we;
                    break;
                case "Qpsi":
                    baseElement.Qpsi = q;
                    baseElement.Qpsi_wd = q_wd;
                    baseElement.Qpsi_we = q_we;
                    break;
            }
        }



        /// <summary>
        /// Finds the highest ceiling among the spaces, taking the Z of the location point plus the
        /// room height. Spaces without a location point are left out of the ordering.
        /// </summary>
        private void SetMaximumElevationEnergyData()
        {
            var sMax = (from item in this._energyData.Spaces
                        let element = item.SpatialElement
                        let lp = BraviRix.Geometry.LocationUtils.GetLocationPointPoint(element)
                        let heigth = ParameterUtils.GetParameterValueAsDoubleNotNullable(element, BuiltInParameter.ROOM_HEIGHT)
                        let ceiling = lp == null ? 0 : lp.Z + heigth
                        where lp != null
                        orderby ceiling descending
                        select new { item, level = lp.Z, heigth, ceiling }).FirstOrDefault();
            // ceiling is still in Revit internal length units at this point.
            double value = sMax.ceiling;

            // The field keeps the elevation in meters, while the project parameter is set with the
            // unconverted internal-unit value.
            this._MaximumElevation = BraviRix.Revit.UnitUtilities.MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, value);
            Parameter p = ParameterUtils.GetParameter(this._document.ProjectInformation, Revit.Extentions.Common.EnergyParametersConstantsBE.MaximumElevation_ParameterName);
            if (p!= null) p.Set(value);
        }
        #endregion
    }
}
