/*
 * Loads the project-wide energy settings from the Revit project information into calculator
 * fields, and computes each space's workday and weekend internal design temperatures for the
 * chosen calculation standard. Init must run first: it sets the standard code, usage schedule, day
 * counts, set-back flag and Celsius temperatures that GetSpaceElementTeta_it_Parameters reads.
 * Init checks a few required values and returns false, showing a message, when one is missing.
 * GetSpaceElementTeta_it_Parameters then picks a formula by the standard code, or hands off to the
 * ISO variant. SetTetaCelcius is a separate static helper that writes a Celsius value back to an
 * element parameter in internal units.
 */
using System;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using BraviRix.GlobalConstants;

using BraviRix.ElementUtils;
using BraviRix.Revit.Extentions;
using BraviRix.Revit.Extentions.Common;
using BraviRix.Revit.Extentions.Common.Normatives;
using BraviRix.Revit.Extentions.Common.Serializations.ParameterDefinitions;
using BraviRix.Revit.UnitUtilities;

namespace BraviRix.Revit.BuildingEnergy.Analysis
{
    public partial class EnergyCalculator
    {
        #region Public Methods
        /// <summary>
        /// Returns true only if every step succeeds and _energyData is present. On an early false,
        /// the fields assigned so far keep their new values and the rest keep their old ones. Some
        /// failures show a message; the catch-all path and the missing-_energyData path return
        /// false silently.
        /// </summary>
        public bool Init(string libraryLocation, bool _firstRound)
        {
            try
            {
                ProjectInfo projectInfo = this._document.ProjectInformation;

                // The standard parameter holds text whose first word selects the formula branch in
                // GetSpaceElementTeta_it_Parameters.
                string calculationStandard = projectInfo.GetParameterValueString(BraviRix.Revit.Extentions.Common.Normatives.CalculationStandard.CalculationStandard_ParameterName);

                if (string.IsNullOrEmpty(calculationStandard))
                {
                    UtilitiesBE.ShowMessage("message009");
                    return false;
                }

                // Keeps only the text before the first space, so "DIN 4108" becomes "DIN". A value
                // that starts with a space yields an empty first word, which the next check
                // rejects.
                this._calculationStandard = calculationStandard.Split(' ')[0];

                if (string.IsNullOrEmpty(this._calculationStandard))
                {
                    UtilitiesBE.ShowMessage("message009");
                    return false;
                }

                // These numeric values are stored exactly as read, without unit conversion, unlike
                // _Apd, _qel and _qop below.
                this._k_d1 = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.k_d1_ParameterName);
                this._k_d2 = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.k_d2_ParameterName);
                this._liamdaGR = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.LiamdaGR_ParameterName);

                this._etaHr = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.EtaHr_ParameterName);

                this._td = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.td_ParameterName);

                this._nin = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.nin_ParameterName);
                this._ntv = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.ntv_ParameterName);
                this._ntvp = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.ntvp_ParameterName);

                this._numberOfFloors = projectInfo.GetParameterValueAsInteger(EnergyParametersConstantsBE.NumberOfFloors_ParameterName);
                this._month = projectInfo.GetParameterValueAsInteger(EnergyParametersConstantsBE.Month_ParameterName);

                // Uses the current year so that DaysInMonth gives February 29 days in a leap year.
                this._year = DateTime.Now.Year;
                this._m = this._month;

                this._Delta_kw0 = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.Delta_kw0_ParameterName);
                this._Delta_kw6 = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.Delta_kw6_ParameterName);
                this._Delta_ko = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.Delta_ko_ParameterName);
                this._Delta_kh0 = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.Delta_kh0_ParameterName);
                this._Delta_kh10 = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.Delta_kh10_ParameterName);
                this._Delta_kh30 = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.Delta_kh30_ParameterName);

                this._delta = 2.0;

                double Apd1 = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.Apd_ParameterName);

                // The raw parameter value is in Revit internal units and is converted to square
                // meters before use.
                this._Apd = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, Apd1);

                double qel1 = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.qel_ParameterName);

                this._qel = MyUnit.CovertFromAPI(DisplayUnitType.DUT_WATTS_PER_SQUARE_METER, qel1);

                double qop1 = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.qop_ParameterName);

                this._qop = MyUnit.CovertFromAPI(DisplayUnitType.DUT_WATTS_PER_SQUARE_METER, qop1);

                // _qot is not unit-converted, and any value below 0.1, including zero, stops
                // initialization.
                this._qot = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.qot_ParameterName);

                if (this._qot < 0.1)
                {
                    UtilitiesBE.ShowMessage("message018", EnergyParametersConstantsBE.qot_ParameterName);
                    return false;
                }

                // Both normative tables are loaded from libraryLocation only in this mode; a null
                // result for either one aborts Init.
                if (this.UseFiGain4Unheated)
                {
                    //+ fel

                    this._nd_fel = NormativeData.Init_PV_A(_uiApp, libraryLocation, EnergyParametersConstantsBE.fel_ParameterName);

                    if (this._nd_fel == null)
                    {
                        UtilitiesBE.ShowMessage("message007", EnergyParametersConstantsBE.fel_ParameterName);
                        return false;
                    }
                    //- fel

                    //+ fp

                    this._nd_fp = NormativeData.Init_PV_A(_uiApp, libraryLocation, EnergyParametersConstantsBE.fp_ParameterName);

                    if (this._nd_fp == null)
                    {
                        UtilitiesBE.ShowMessage("message007", EnergyParametersConstantsBE.fp_ParameterName);
                        return false;
                    }
                    //- fp
                }

                // Get_krh yields 0 when the parameter is absent or unusable, so _krh then becomes
                // the conversion of 0.
                double krh1 = this.Get_krh();

                this._krh = MyUnit.CovertFromAPI(DisplayUnitType.DUT_WATTS_PER_SQUARE_METER, krh1);

                this._AnnualUsageDays = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.AnnualUsageDays_ParameterName);
                this._DailyUsageTime = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.DailyUsageTime_ParameterName);
                this._UsageDaysPerWeek = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.UsageDaysPerWeek_ParameterName);

                this._DailyHeatingHours = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.DailyHeatingHours_ParameterName);
                this._DailyHVACHours = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.DailyHVACHours_ParameterName);

                this._DailyHeatingHoursWeekend = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.DailyHeatingHoursWeekend_ParameterName);
                this._DailyHVACHoursWeekend = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.DailyHVACHoursWeekend_ParameterName);


                // In season mode the day counts cover the whole heating season instead of one
                // calendar month.
                if (SeasonCalculation)
                {
                    this._DaysPerMonth = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.HeatingSeasonDays_ParameterName);

                    // The season length is turned into months of 30.5 days, and weekend days are
                    // counted as four weeks per month. With 183 season days and 5 usage days per
                    // week: 183/30.5 = 6 months, (7-5)*4*6 = 48 weekend days, and 183-48 = 135
                    // usage days. The read-in _AnnualUsageDays is then replaced by that 135.
                    double seasonMonths = this._DaysPerMonth / 30.5;
                    double weekendDays = (7.0 - this._UsageDaysPerWeek) * 4.0 * seasonMonths;
                    double usageDays = this._DaysPerMonth - weekendDays;

                    this._AnnualUsageDays = usageDays;
                    this._UsageDaysPerMonth = this._AnnualUsageDays;
                    this._WeekendDaysPerMonth = weekendDays;
                }
                else
                {
                    // The annual usage and non-usage days are spread in proportion to the month's
                    // length. For example, with 250 usage days, a _DaysPerYear of 365 and a 31-day
                    // month, this gives about 21.2 usage days and 9.8 weekend days.
                    this._DaysPerMonth = DateTime.DaysInMonth(this._year, _month);
                    this._UsageDaysPerMonth = this._AnnualUsageDays / this._DaysPerYear * this._DaysPerMonth;
                    this._WeekendDaysPerMonth = (this._DaysPerYear - this._AnnualUsageDays) / this._DaysPerYear * this._DaysPerMonth;
                }

                this._Set_back_mode = projectInfo.GetParameterValueAsBooleanNotNullable(EnergyParametersConstantsBE.Set_back_mode_ParameterName);

                // HVACTemperature reads temperatures in internal units and converts them to
                // Celsius. Numeric reads Celsius values directly and converts only the outdoor
                // temperature back to internal units. Any other method leaves all of these fields
                // unchanged.
                switch (this._tetaCalculationMethod)
                {
                    case TetaCalculationMethodEnum.HVACTemperature:
                        this._tetaE = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.Teta_et_ParameterName);
                        this._teta_et_Celcius = MyUnit.CovertFromAPI(DisplayUnitType.DUT_CELSIUS, this._tetaE);

                        Double _tetaETM = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.TetaETM_ParameterName);
                        this._tetaEMCelcius = MyUnit.CovertFromAPI(DisplayUnitType.DUT_CELSIUS, _tetaETM);

                        Double _tetaETMD = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.TetaETMD_ParameterName);
                        this._tetaEMDCelcius = MyUnit.CovertFromAPI(DisplayUnitType.DUT_CELSIUS, _tetaETMD);

                        Double _tetaITM = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.TetaITM_ParameterName);
                        this._tetaIMCelcius = MyUnit.CovertFromAPI(DisplayUnitType.DUT_CELSIUS, _tetaITM);

                        Double deltaTeta = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.Delta_Teta_ihwd_ParameterName);
                        this._Delta_Teta_ihwd_Celcius = MyUnit.CovertFromAPI(DisplayUnitType.DUT_CELSIUS, deltaTeta);

                        deltaTeta = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.Delta_Teta_ic_ParameterName);
                        this._Delta_Teta_ic_Celcius = MyUnit.CovertFromAPI(DisplayUnitType.DUT_CELSIUS, deltaTeta);

                        deltaTeta = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.Delta_Teta_ihwe_ParameterName);
                        this._Delta_Teta_ihwe_Celcius = MyUnit.CovertFromAPI(DisplayUnitType.DUT_CELSIUS, deltaTeta);

                        break;

                    case TetaCalculationMethodEnum.Numeric:
                        this._teta_et_Celcius = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.Teta_e_ParameterName);
                        this._tetaE = MyUnit.CovertToAPI(this._teta_et_Celcius, DisplayUnitType.DUT_CELSIUS);


                        this._tetaEMCelcius = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.TetaEM_ParameterName);
                        this._tetaEMDCelcius = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.TetaEMD_ParameterName);
                        this._tetaIMCelcius = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.TetaIM_ParameterName);
                        this._tetaEMNCelcius = projectInfo.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.TetaEMN_ParameterName);

                        break;
                }

                // Only Numeric mode reads TetaEMN; otherwise it is the outdoor design temperature.
                if (this._tetaCalculationMethod != TetaCalculationMethodEnum.Numeric)
                    this._tetaEMNCelcius = this._teta_et_Celcius;

                // The maximum elevation is taken from the energy data when it exists; the spatial
                // elements are used only as a fallback.
                if (_energyData != null)
                {
                    SetMaximumElevationEnergyData();
                }
                else if (_spatialElements != null)
                {
                    SetMaximumElevationSpatialElements();
                }

                this.bDepartmentAnalysis = this._document.ProjectInformation.GetParameterValueAsBooleanNotNullable(EnergyParametersConstantsBE.DepartmentAnalysis_ParameterName);

                // When department analysis is on, a text Department parameter is created on MEP
                // Spaces so it can be filled in per space.
                if (this.bDepartmentAnalysis)
                {
                    ParameterDefinitions parameterDefinitions = new ParameterDefinitions(_uiApp);

                    parameterDefinitions.CreateParametersSpecial(BuiltInCategory.OST_MEPSpaces,
                        EnergyParametersConstantsBE.Department_ParameterName, ParameterType.Text, BuiltInParameterGroup.PG_TEXT, "", true);
                }

                this.bSpaceAnalysis = this._document.ProjectInformation.GetParameterValueAsBooleanNotNullable(EnergyParametersConstantsBE.SpaceAnalysis_ParameterName);

                // Even after all the settings above are loaded, Init fails here without a message
                // when there is no energy data. This includes the case where only spatial elements
                // were used for the elevation.
                if (_energyData == null)
                    return false;

                // When the static WriteParameterQ flag is set, the energy data's values are
                // cleared before regeneration.
                if (EnergyCalculator.WriteParameterQ)
                {
                    _energyData.SetNullValues();
                }

                // Regenerates the model so that the parameter created above and any cleared values
                // are up to date for the later steps.
                _document.RegenerateDocument();
            }
            catch (Exception ex)
            {
                // Any exception ends Init with false and no message, leaving the fields partly
                // assigned.
                return false;
            }

            return true;
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Returns the raw internal-unit value of the krh project parameter. It returns 0 if the
        /// parameter is missing, has no value or is not stored as a double, so the caller never
        /// gets an exception or null from here.
        /// </summary>
        double Get_krh()
        {
            ProjectInfo projectInfo = this._document.ProjectInformation;

            string paramName = EnergyParametersConstantsBE.krh_ParameterName;

            Parameter parameter = projectInfo.GetParameter(paramName);

            if (parameter == null)
                return 0;

            if (!parameter.HasValue)
                return 0;

            if (parameter.StorageType != StorageType.Double)
                return 0;

            return parameter.AsDouble();

        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Helyiség hőfok paramétereinek lekérdezése
        /// </summary>
        /// <param name="space">Hely objektum (Revit Space, Room)</param>
        /// <param name="θit_WD">double: Munkanapokon időjárástól függő tervezési hőfok</param>
        /// <param name="θit_WE">double: Hétvégén időjárástól függő tervezési hőfok</param>
        public void GetSpaceElementTeta_it_Parameters(ref EnergyData.agaEnergyAnalysisSpace space, ref double θit_WD, ref double θit_WE)
        {
            // Both outputs are reset to 0 first, so a standard code with no matching case leaves
            // them at 0. The temperatures used below are in Celsius.
            SpatialElement spatialElement = space.SpatialElement;

            θit_WD = 0;
            θit_WE = 0;

            // krhTeta comes from the single-argument GetTetaCelcius overload. It is the workday
            // temperature in every formula below, and teta_it_weCelcius is the weekend one.
            double krhTeta = GetTetaCelcius(spatialElement);

            double teta_it_weCelcius = GetTetaCelcius(spatialElement, EnergyParametersConstantsBE.Teta_itwe_ParameterName);

            #region Teta_it
            // The case labels must match the first word kept by Init, and the comparison is
            // case-sensitive.
            switch (this._calculationStandard)
            {
                case "STR":

                    // Takes the hour-weighted average over the 168 hours of a week. Heated hours
                    // count at full temperature and unheated hours at that temperature minus the
                    // set-back. For example, with 5 workdays of 10 h at 20 °C, a 4 °C workday
                    // set-back, 0 heated weekend hours and a 5 °C weekend set-back, the sum is
                    // 1000 + 1120 + 0 + 720 = 2840, and 2840/168 ≈ 16.9 °C. Workday and weekend
                    // results are equal.
                    double hőfok = (this._UsageDaysPerWeek * this._DailyHeatingHours * krhTeta + this._UsageDaysPerWeek * (24.0 - this._DailyHeatingHours) * (krhTeta - (this._Delta_Teta_ihwd_Celcius)) +
                        (7.0 - this._UsageDaysPerWeek) * this._DailyHeatingHoursWeekend * teta_it_weCelcius +
                        (7.0 - this._UsageDaysPerWeek) * (24.0 - this._DailyHeatingHoursWeekend) * (teta_it_weCelcius - (this._Delta_Teta_ihwe_Celcius))) /
                        168.0;

                    //8.2.1

                    θit_WD = hőfok;
                    θit_WE = hőfok;

                    break;

                case "DIN":
                    // Unheated workday hours scale both the K1 reduction and the set-back limit
                    // below.
                    double unheatedHoursWD = (24.0 - this._DailyHeatingHours);

                    double K1 = 0;
                    double C1 = 0;

                    // The space's tau damps the reduction: larger tau gives a smaller
                    // exp(-tau/250) and therefore a smaller K1.
                    double tau1 = space.tau;

                    // Set-back mode uses smaller coefficients than the other mode. At 14 unheated
                    // hours and tau = 250, K1 ≈ 0.0279 and C1 = 0.12 in set-back mode. In the
                    // other mode, K1 ≈ 0.0558 and C1 = 0.24.
                    if (this._Set_back_mode)
                    {
                        K1 = 0.13 * unheatedHoursWD / 24.0 * Math.Exp(-tau1 / 250);
                        C1 = 0.2 * (1 - 0.4 * tau1 / 250);
                    }
                    else
                    {
                        K1 = 0.26 * unheatedHoursWD / 24.0 * Math.Exp(-tau1 / 250);
                        C1 = 0.3 * (1 - 0.2 * tau1 / 250);
                    }
                    // Pulls the workday temperature toward _tetaEMCelcius by the fraction K1. With
                    // krhTeta 20, _tetaEMCelcius 0 and K1 0.0279, the result is about 19.44 °C.
                    double teta_itw_WDNormal1 = krhTeta - K1 * (krhTeta - this._tetaEMCelcius);

                    // This is the workday set-back spread over the unheated share of the day. With
                    // a 4 °C set-back and 14 unheated hours, it gives 20 - 4*14/24 ≈ 17.67 °C. The
                    // larger of this value and the previous one is chosen, which gives 19.44 in
                    // the example.
                    double teta_itw_WDMax = krhTeta - this._Delta_Teta_ihwd_Celcius * unheatedHoursWD / 24;

                    //8.3. Munkanapokon időjárástól függő redukált (szakaszos üzemű) hőfok

                    if (teta_itw_WDNormal1 > teta_itw_WDMax)
                        θit_WD = teta_itw_WDNormal1;
                    else
                        θit_WD = teta_itw_WDMax;

                    //8.4. Hétvégén időjárástól függő redukált (szakaszos üzemű) hőfok

                    double teta_itw_WENormal1 = teta_it_weCelcius - C1 * (teta_it_weCelcius - this._tetaEMCelcius);

                    // Unlike the workday limit, the full weekend set-back is subtracted without
                    // scaling by hours. The larger of this value and the C1-reduced one becomes
                    // the weekend result.
                    double teta_itw_WEMax1 = teta_it_weCelcius - this._Delta_Teta_ihwe_Celcius;

                    if (teta_itw_WENormal1 > teta_itw_WEMax1)
                        θit_WE = teta_itw_WENormal1;
                    else
                        θit_WE = teta_itw_WEMax1;

                    break;

                case "ISO":

                    // The ISO formulas are delegated to a separate method that receives the same
                    // references and sets both outputs itself.
                    GetSpaceElementTeta_it_Parameters_ISO(ref space, ref θit_WD, ref θit_WE);

                    break;


                // An unrecognized standard falls through with both temperatures still at 0.
                default:
                    break;
            }
            #endregion Teta_it
        }
        #endregion Public Methods


        #region Set Parameters
        /// <summary>
        /// Helyiség fokszámmal kapcsolatos paramétereinek beírása
        /// </summary>
        /// <param name="element"></param>
        /// <param name="parameterName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool SetTetaCelcius(Element element, string parameterName, double value)
        {
            // The Celsius value is converted to Revit internal units and written through
            // SetParameterValue. Its return value is passed on, and any exception makes the method
            // return false.
            try
            {
                //+ Belhőfok Celcius -> API
                double value_Feet = MyUnit.CovertToAPI(value, DisplayUnitType.DUT_CELSIUS);
                //- Belhőfok Celcius -> API

                return element.SetParameterValue(parameterName, value_Feet);
            }
            catch (Exception ex)
            {
            }

            return false;
        }
        #endregion Set Parameters
    }
}
