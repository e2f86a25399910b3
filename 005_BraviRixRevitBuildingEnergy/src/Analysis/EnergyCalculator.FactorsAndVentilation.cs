/*
 * Computes per-space heating and cooling factors for Revit rooms and spaces: gain utilisation
 * factors, the time constant, U-values with surface-resistance correction, and the ventilation,
 * infiltration and door-airflow heat-transfer coefficients with their heat loads. Each result is
 * stored in a field of the agaEnergyAnalysisSpace and copied into a parameter of its
 * SpatialElement. Each ventilation method has a ref-space wrapper that calls a worker. The worker
 * computes H from element parameters and class settings, writes it, then calls
 * CalculateAndSetExternalP to get P = H × (room temperature − external temperature).
 * CalculateAndSetPh then sums the P values. Most methods swallow exceptions and return 0.
 */
using Ac;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

using BraviRix.ElementUtils;
using BraviRix.Geometry;
using BraviRix.Revit.UnitUtilities;

using BraviRix.Revit.Extentions.Common;
using BraviRix.Revit.BuildingEnergy.Analysis.EnergyData;
using Autodesk.Revit.DB.Analysis;
namespace BraviRix.Revit.BuildingEnergy.Analysis
{
    public partial class EnergyCalculator
    {
        /// <summary>
        /// Computes alpha once and reuses it with three gama values (general, the _wd variant and
        /// the _we variant), writing each result into the space and its parameters. Any exception
        /// stops the remaining steps silently, so values written before the failure stay and later
        /// ones keep their old contents.
        /// </summary>
        private void SetEta_gn(ref agaEnergyAnalysisSpace space)
        {
            try
            {
                SpatialElement se = space.SpatialElement;

                double alpha = GetAlpha(space);
                space.alphaH = alpha;
                SetParameterDouble(se, EnergyParametersConstantsBE.alphaH_ParameterName, space.alphaH);

                double gama = GetGama(space);
                space.gama = gama;
                SetParameterDouble(se, EnergyParametersConstantsBE.gama_ParameterName, space.gama);

                // The ref arguments let one worker fill whichever heating/cooling field pair
                // belongs to the current gama.
                SetEta_gn(ref space, gama, alpha, ref space.eta_gnH, ref space.eta_gnC);

                SetParameterDouble(se, EnergyParametersConstantsBE.EtaGnh_ParameterName, space.eta_gnH);
                SetParameterDouble(se, EnergyParametersConstantsBE.EtaGnc_ParameterName, space.eta_gnC);

                // The local gama is reused, so each variant passes its own ratio with the same
                // alpha.
                gama = GetGama_wd(space);
                space.gama_wd = gama;
                SetParameterDouble(se, EnergyParametersConstantsBE.gama_wd_ParameterName, space.gama_wd);
                SetEta_gn(ref space, gama, alpha, ref space.eta_gnH_wd, ref space.eta_gnC_wd);
                
                SetParameterDouble(se, EnergyParametersConstantsBE.EtaGnh_wd_ParameterName, space.eta_gnH_wd);
                SetParameterDouble(se, EnergyParametersConstantsBE.EtaGnc_wd_ParameterName, space.eta_gnC_wd);

                gama = GetGama_we(space);
                space.gama_we = gama;
                SetParameterDouble(se, EnergyParametersConstantsBE.gama_we_ParameterName, space.gama_we);
                SetEta_gn(ref space, gama, alpha, ref space.eta_gnH_we, ref space.eta_gnC_we);

                SetParameterDouble(se, EnergyParametersConstantsBE.EtaGnh_we_ParameterName, space.eta_gnH_we);
                SetParameterDouble(se, EnergyParametersConstantsBE.EtaGnc_we_ParameterName, space.eta_gnC_we);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Heating factor for gama &gt; 0 and gama ≠ 1 is (1 − γ^α)/(1 − γ^(α+1)). For example, γ =
        /// 0.5 and α = 2 give 0.75/0.875 ≈ 0.857. At γ = 1 both factors use the limit α/(α+1),
        /// which is 2/3 for α = 2.
        /// </summary>
        private void SetEta_gn(ref agaEnergyAnalysisSpace space, double gama, double alpha, ref double eta_gnH, ref double eta_gnC)
        {
            SpatialElement se = space.SpatialElement;
            eta_gnH = 0;
            // When gama is exactly 0 the heating factor stays 0 from the line above.
            if ((gama > 0) && (gama != 1))
            {
                eta_gnH = (1 - Math.Pow(gama, alpha)) / (1 - Math.Pow(gama, alpha + 1));
            }
            else if (gama == 1)
            {
                eta_gnH = alpha / (alpha + 1);
            }
            else if (gama < 0)
            {
                eta_gnH = 1 / gama;
            }

            // The cooling factor uses the same form with negated exponents. For γ = 0.5 and α = 2,
            // γ^−2 = 4 and γ^−3 = 8, giving (1 − 4)/(1 − 8) ≈ 0.429. When gama is exactly 0 no
            // branch runs and eta_gnC keeps the value passed in.
            if ((gama > 0) && (gama != 1))
            {
                eta_gnC = (1 - Math.Pow(gama, alpha * (-1))) / (1 - Math.Pow(gama, ((alpha + 1) * (-1))));
            }
            else if (gama == 1)
            {
                eta_gnC = alpha / (alpha + 1);
            }
            else if (gama < 0)
            {
                eta_gnC = 1;
            }
        }

        /// <summary>
        /// Chooses between two class-level corrections by floor number. A missing floor parameter
        /// falls back to −25, which is below 6 and so yields _Delta_kw0.
        /// </summary>
        private double GetDKw(SpatialElement room)
        {
            try
            {
                int fno = ParameterUtils.GetParameterValueAsInteger(room, EnergyParametersConstantsBE.FloorNumber_ParameterName, -25);
                if (fno < 6)
                    return _Delta_kw0;
                return _Delta_kw6;
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Only orientations "N", "NE" and "NW" get the _Delta_ko correction. Any other string,
        /// including null, gives 0.
        /// </summary>
        private double GetDKo(string orient)
        {
            try
            {
                if ((orient == "N") || (orient == "NE") || (orient == "NW"))
                {
                    return _Delta_ko;
                }
                return 0;
            }
            catch(Exception)
            {
            }
            return 0;
        }

        private double GetBu(SpatialElement room, Element element, agaDataBase baseElement)
        {
            double Bu = 1;
            return Bu;
        }

        /// <summary>
        /// Appends one Surface entry for the surface, then one Opening entry per opening, all
        /// sharing the same space and toRoomType. A null Openings collection adds only the surface
        /// entry.
        /// </summary>
        private void AddList2RoomItem(ref List<EnergySurfacesData> listToRoom, agaEnergyAnalysisSpace space, agaEnergyAnalysisSurface surface, ToRoomTypeEnum toRoomType)
        {
            listToRoom.Add(new EnergySurfacesData(space, surface, null,null, toRoomType, EnergySurfacesDataTypeEnum.Surface));
            if (surface.Openings != null)
            {
                foreach (agaEnergyAnalysisOpening openingFrom in surface.Openings)
                {
                    listToRoom.Add(new EnergySurfacesData(space, null, openingFrom, null, toRoomType, EnergySurfacesDataTypeEnum.Opening));
                }
            }
        }
        /// <summary>
        /// Returns 0 when there is no originating element or when anything throws.
        /// </summary>
        private double GetUvalue(agaDataBase baseElement)
        {
            try
            {
                Element oe = baseElement.OriginatingElement; 
                if (oe == null)
                    return 0;
                Element objType = ElementInfoUtils.GetObjectTypeAsElement(oe); 
                // The type's U-value parameter is the default. A non-negligible instance U
                // parameter (magnitude above 0.001) overrides it. For example, type 0.30 and
                // instance 0.25 give 0.25, while instance 0 keeps 0.30.
                double uvalue = ParameterUtils.GetParameterValueAsDoubleNotNullable(objType, EnergyParametersConstantsBE.U_Value_ParameterName);
                double uvalue1 = ParameterUtils.GetParameterValueAsDoubleNotNullable(oe, EnergyParametersConstantsBE.U_ParameterName);
                if (Math.Abs(uvalue1) > 0.001)
                    uvalue = uvalue1;
                // Values of magnitude 0.001 or less are returned uncorrected.
                if (Math.Abs(uvalue) > 0.001)
                {
                    // Only exterior walls and roofs are corrected, either directly for a surface
                    // or through the host surface for an opening. Interior surface types keep the
                    // raw value.
                    agaEnergyAnalysisSurface agaAnalaysisSurface = baseElement as agaEnergyAnalysisSurface;
                    if (agaAnalaysisSurface != null)
                    {
                        if (agaAnalaysisSurface.EnergyElement.SurfaceType == AnalyticalSurfaceTypes.ExtWall
                        || (agaAnalaysisSurface.EnergyElement.SurfaceType == AnalyticalSurfaceTypes.Roof))
                        {
                            uvalue = CorrectUinternal(uvalue, objType);
                        }
                    }
                    else
                    {
                        agaEnergyAnalysisOpening agaAnalaysisOpening = baseElement as agaEnergyAnalysisOpening;
                        if (agaAnalaysisOpening != null)
                        {
                            if (agaAnalaysisOpening.EnergySurface.EnergyElement.SurfaceType == AnalyticalSurfaceTypes.ExtWall
                            || (agaAnalaysisOpening.EnergySurface.EnergyElement.SurfaceType == AnalyticalSurfaceTypes.Roof))
                            {
                                uvalue = CorrectUinternal(uvalue, objType);
                            }
                        }
                    }
                }
                
                return uvalue;
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Swaps the external surface resistance for an internal one: 1/(1/U − Rse + Rsi). For
        /// example, U = 0.25 with Rse = 0.04 and Rsi = 0.13 gives 1/(4 − 0.04 + 0.13) = 1/4.09 ≈
        /// 0.2445. Both resistances are read from the element type, not the instance.
        /// </summary>
        private static double CorrectUinternal(double u1, Element objectType)
        {
            try
            {
                double Rse = ParameterUtils.GetParameterValueAsDoubleNotNullable(objectType, EnergyParametersConstantsBE.Rse_ParameterName);
                double Rsi = ParameterUtils.GetParameterValueAsDoubleNotNullable(objectType, EnergyParametersConstantsBE.Rsi_ParameterName);
                return 1 / (1 / u1 - Rse + Rsi);
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Reads Rse from the element's type, the same source CorrectUinternal uses. The
        /// agaDataBase overload delegates here through its OriginatingElement, and any failure
        /// returns 0.
        /// </summary>
        private static double Get_Rse(Element element)
        {
            try
            {
                Element objType = ElementInfoUtils.GetObjectTypeAsElement(element);
                return ParameterUtils.GetParameterValueAsDoubleNotNullable(objType, EnergyParametersConstantsBE.Rse_ParameterName);
            }
            catch (Exception)
            {
            }
            return 0;
        }

        private static double Get_Rse(agaDataBase baseElement)
        {
            try
            {
                return Get_Rse(baseElement.OriginatingElement);
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Unlike Get_Rse, alpha is read from the originating element itself rather than from its
        /// type. A failure returns 0.
        /// </summary>
        private static double Get_alpha(agaDataBase baseElement)
        {
            try
            {
                return Get_alpha(baseElement.OriginatingElement);
            }
            catch (Exception)
            {
            }
            return 0;
        }
        private static double Get_alpha(Element element)
        {
            try
            {
                return ParameterUtils.GetParameterValueAsDoubleNotNullable(element, EnergyParametersConstantsBE.alpha_ParameterName);
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Inclinations below 45 give a factor of 1. Everything from 45 upward, including exactly
        /// 45, gives 0.5.
        /// </summary>
        private static double Get_Ff1(double inclination)
        {
            try
            {
                if (inclination < 45)
                    return 1;
                return 0.5;
            }
            catch (Exception)
            {
            }
            return 0;
        }

        private double GetDKa(SpatialElement room, Element element, SpatialElement roomTo)
        {
            try
            {
                return 1;
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Time constant is Cm divided by 3600 and by the total transfer coefficient Htr + Hve. For
        /// example, Cm = 3,600,000 with Htr + Hve = 100 gives 10.
        /// </summary>
        private void SetTau(ref agaEnergyAnalysisSpace space)
        {
            try
            {
                SpatialElement se = space.SpatialElement;
                double Cm = space.Cm;
                double Htr = space.GetHtr();
                double Hve = space.GetHve();

                double d3600 = 3600;
                double Tau = Cm / d3600 / (Htr + Hve);
                space.tau = Tau;
                SetParameterDouble(se, EnergyParametersConstantsBE.Tau_ParameterName, Tau);

                // Am is held in square metres on the space and converted to Revit internal units
                // before writing. An exception anywhere skips both writes.
                double am = MyUnit.CovertToAPI(space.Am, DisplayUnitType.DUT_SQUARE_METERS);
                ParameterUtils.SetParameterValue(se, EnergyParametersConstantsBE.Am_ParameterName, am);
            }
            catch (Exception)
            {
            }
        }

        private void SetHev(ref agaEnergyAnalysisSpace space)
        {
            SpatialElement se = space.SpatialElement;
            space.Hev = SetHev(se, ref space.Pev);
        }

        /// <summary>
        /// The H parameter is always written, even when the result is 0, so switching ventilation
        /// off clears an earlier value.
        /// </summary>
        private double SetHev(SpatialElement se, ref double Pev)
        {
            try
            {
                double Hev = 0;

                bool MechanicalVentilation = Get_MechanicalVentilation(se);
                bool SupplyAirHeated = Get_SupplyAirHeated(se);
                // Mechanical ventilation only counts here when the supply air is not heated.
                // Natural ventilation in SetHnv covers the case with neither.
                if (MechanicalVentilation && !SupplyAirHeated)
                {
                    double qv_sup = ParameterUtils.GetParameterValueAsDoubleNotNullable(se, BuiltInParameter.ROOM_SUPPLY_AIR_FLOW_PARAM);
                    double qv = MyUnit.CovertFromAPI(DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR, qv_sup);
                    // The supply flow is converted to m³/h, then reduced by the heat-recovery
                    // efficiency. For example, 100 m³/h with _etaHr = 0.6 gives 0.3348 × 100 × 0.4
                    // = 13.392.
                    Hev = 0.3348 * qv * (1- _etaHr);
                }

                // H is written as a raw number with no unit conversion, while the matching P value
                // goes through SetParameterP with a watt conversion.
                Parameter hev_parameter = ParameterUtils.GetParameter(se, EnergyParametersConstantsBE.Hev_ParameterName);
                if (hev_parameter != null)
                    hev_parameter.Set(Hev);
                Pev = CalculateAndSetExternalP(se, Hev, EnergyParametersConstantsBE.Pev_ParameterName);

                return Hev;
            }
            catch (Exception)
            {

            }
            return 0;
        }

        /// <summary>
        /// P is the coefficient times the room-to-external temperature difference. For example, H =
        /// 13.392 with 20 °C inside and −12 °C outside gives 13.392 × 32 ≈ 428.5. P is written and
        /// returned even when parameter writing is disabled.
        /// </summary>
        private double CalculateAndSetExternalP(SpatialElement se, double h, string parameterName)
        {
            double temperatureDiv = GetTemperatureDiference_teta_et(se);
            double p = h * temperatureDiv;
            SetParameterP(se, parameterName, p);
            return p;
        }

        /// <summary>
        /// Sums the P values that the SetHev, SetHin, SetHnv and SetHde paths store on the space,
        /// plus Pel, Pg and Ppsi, then subtracts Fi_gain. It must run after those fields are
        /// filled, or stale values enter the total.
        /// </summary>
        private void CalculateAndSetPh(agaEnergyAnalysisSpace space)
        {
            space.Ph = space.Pev + space.Pin + space.Pnv + space.Pde + space.Pel + space.Pg + space.Ppsi;
            space.Ph = space.Ph - space.Fi_gain;
            SetParameterP(space.SpatialElement, EnergyParametersConstantsBE.Ph_ParameterName, space.Ph);
        }

        /// <summary>
        /// Room temperature comes from GetTetaCelcius and the external design temperature from
        /// _teta_et_Celcius. A failure yields 0, which makes every dependent P value 0.
        /// </summary>
        private double GetTemperatureDiference_teta_et(SpatialElement se)
        {
            try
            {
                double teta_rm = GetTetaCelcius(se);
                teta_rm = teta_rm - _teta_et_Celcius;
                return teta_rm;
            }
            catch (Exception)
            {
            }
            return 0;
        }

        private void SetHnv(ref agaEnergyAnalysisSpace space)
        {
            SpatialElement se = space.SpatialElement;
            space.Hnv = SetHnv(se, ref space.Pnv);
        }

        /// <summary>
        /// Natural ventilation applies only when the room has neither mechanical ventilation nor
        /// heated supply air. Otherwise Hnv is 0 and that 0 is still written.
        /// </summary>
        private double SetHnv(SpatialElement se, ref double Pnv)
        {
            try
            {
                double Hnv = 0;

                bool MechanicalVentilation = Get_MechanicalVentilation(se);
                bool SupplyAirHeated = Get_SupplyAirHeated(se);

                // Under this condition GetDkb always returns 0.1 inside GetLnv, because mechanical
                // ventilation is off.
                if (!MechanicalVentilation && !SupplyAirHeated)
                {
                    double ln = GetLnv(se);
                    double qv = ln;
                    Hnv = 0.3348 * qv;
                }

                Parameter hnv_parameter = ParameterUtils.GetParameter(se, EnergyParametersConstantsBE.Hnv_ParameterName);
                if (hnv_parameter != null)
                    hnv_parameter.Set(Hnv);

                Pnv = CalculateAndSetExternalP(se, Hnv, EnergyParametersConstantsBE.Pnv_ParameterName);

                return Hnv;
            }
            catch (Exception)
            {

            }
            return 0;
        }

        private void SetHin(ref agaEnergyAnalysisSpace space)
        {
            SpatialElement se = space.SpatialElement;
            space.Hin = SetHin(se, ref space.Pin);
        }

        /// <summary>
        /// Infiltration is controlled by a boolean room parameter alone, independent of the
        /// ventilation flags. It adds to Hev or Hnv rather than replacing them.
        /// </summary>
        private double SetHin(SpatialElement se, ref double Pin)
        {
            try
            {
                double Hin = 0;

                bool infiltration = ParameterUtils.GetParameterValueAsBooleanNotNullable(se, EnergyParametersConstantsBE.Infiltration_ParameterName);
                if (infiltration)
                {
                    double ln = GetLin(se);
                    Hin = 0.3348 * ln;
                }

                Parameter hin_parameter = ParameterUtils.GetParameter(se, EnergyParametersConstantsBE.Hin_ParameterName);
                if (hin_parameter != null)
                    hin_parameter.Set(Hin);

                Pin = CalculateAndSetExternalP(se, Hin, EnergyParametersConstantsBE.Pin_ParameterName);
                return Hin;
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Infiltration airflow is _nin × volume (m³) × Dkc × (1 + Dkb) × (1 + Kg). For example,
        /// 0.5 × 50 × 1 × 1.1 × 1.05 = 28.875, so Hin = 0.3348 × 28.875 ≈ 9.67. On any exception
        /// the result is 0.
        /// </summary>
        private double GetLin(SpatialElement se)
        {
            double Lin = 0;
            try
            {
                double rm_Volume = ParameterUtils.GetParameterValueAsDoubleNotNullable(se, BuiltInParameter.ROOM_VOLUME);
                double rm_Volume_m3 = MyUnit.CovertFromAPI(DisplayUnitType.DUT_CUBIC_METERS, rm_Volume);
                double Dkb = GetDkb(se);
                double Dkc = ParameterUtils.GetParameterValueAsDoubleNotNullable(se, EnergyParametersConstantsBE.Dkc_ParameterName);
                double Kg = GetKg(se);
                Lin = _nin * rm_Volume_m3 * Dkc * (1 + Dkb) * (1 + Kg);
            }
            catch (Exception)
            {

            }
            return Lin;
        }

        /// <summary>
        /// Natural-ventilation airflow is the net change rate from GetNnv times the room volume
        /// times the same correction product GetDvz builds, so it shares Dkb, Dkc and Kg with
        /// GetLin.
        /// </summary>
        private double GetLnv(SpatialElement se)
        {
            double Lnv = 0;
            try
            {
                double rm_Volume = ParameterUtils.GetParameterValueAsDoubleNotNullable(se, BuiltInParameter.ROOM_VOLUME);
                double rm_Volume_m3 = MyUnit.CovertFromAPI(DisplayUnitType.DUT_CUBIC_METERS, rm_Volume);
                double NpN = GetNnv(se);
                double Dvz = GetDvz(se);
                Lnv = NpN * rm_Volume_m3 * Dvz;
            }
            catch (Exception)
            {

            }
            return Lnv;
        }

        private double GetDvz(SpatialElement se)
        {
            double Dkb = GetDkb(se);
            double Dkc = ParameterUtils.GetParameterValueAsDoubleNotNullable(se, EnergyParametersConstantsBE.Dkc_ParameterName);
            double Kg = GetKg(se);

            double Dvz = Dkc * (1 + Dkb) * (1 + Kg);

            return Dvz;
        }

        /// <summary>
        /// GetNnv has a side effect: it writes the ntv parameter on every call, even though its
        /// name reads like a getter.
        /// </summary>
        private double GetNnv(SpatialElement se)
        {
            double NnN = 0; //celkovy pocet vymen vzduchu
            // A fixed rate _ntv is used when set. A value below 0.001 counts as unset and switches
            // to the area-based rate.
            if (_ntv < 0.001)
            {
                double rm_Area = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, se.Area);
                double rm_volume = GetVolume4ntv(se);
                double ntvp = MyUnit.CovertFromAPI(DisplayUnitType.DUT_LITERS_PER_SECOND_SQUARE_METER, _ntvp);  
                double ntv_per_h = 1.0 / 3600;
                // This converts the area-specific rate _ntvp (l/s per m2) into air changes per
                // hour. The steps are: multiply by 0.001 to get m3, divide by 1/3600 to get
                // per-hour, then scale by area over volume. For example, 0.5 l/s·m2 with 20 m2 and
                // 50 m3 gives 0.5 × 0.001 × 3600 × 20 / 50 = 0.72 per hour. A room without volume
                // has no air to change.
                NnN = rm_volume > 0 ? ntvp * 0.001 / ntv_per_h * rm_Area / rm_volume : 0;
            }
            else
            {
                NnN = _ntv;
            }
            
            // The parameter receives the total change rate, before infiltration is removed.
            ParameterUtils.SetParameterValue(se, EnergyParametersConstantsBE.ntv_ParameterName, NnN);
            // The returned rate excludes the _nin part that GetLin already counts. For example, a
            // total of 0.72 with _nin = 0.5 leaves 0.22, and a total below _nin gives a negative
            // rate.
            NnN = NnN - _nin;
            return NnN;
        }

        /// <summary>
        /// Adds the volume of a paired room to the room's own volume for the air-change
        /// calculation. Rooms numbered with a trailing "a" or "b" pair with the room whose number
        /// has the same prefix and the other letter, so "12a" pairs with "12b".
        /// </summary>
        private double GetVolume4ntv(SpatialElement se)
        {
            try
            {
                double volume = ParameterUtils.GetParameterValueAsDoubleNotNullable(se, BuiltInParameter.ROOM_VOLUME);
                double extVolume = 0;
                SpatialElement extSe = null;
                try
                {
                    // Single-character numbers are never paired, because stripping the suffix
                    // would leave an empty prefix.
                    if (se.Number.Length > 1)
                    {
                        string lastChar = se.Number.Substring(se.Number.Length - 1);
                        string mainNumber = se.Number.Substring(0, se.Number.Length - 1);

                        // Suffix matching is case-sensitive and only the exact letters "a" and "b"
                        // are considered. Other suffixes keep the room's own volume.
                        switch (lastChar)
                        {
                            case "a":
                                var apartmentAa = _energyData.Spaces.Select(item => new { item, postfix = item.SpatialElement.Number.Substring(item.SpatialElement.Number.Length - 1) })
                                                  .Select(d => new { d, number = d.item.SpatialElement.Number.Substring(0, d.item.SpatialElement.Number.Length - 1) })
                                                  .Where(d => (d.number == mainNumber) && (d.d.postfix == "b"))
                                                  .Select(d => d.d.item.SpatialElement).ToList();

                                // The partner's volume is added only when exactly one match
                                // exists. Zero or several matches leave extVolume at 0.
                                if (apartmentAa.Count == 1)
                                {
                                    extSe = apartmentAa[0];
                                }
                                break;
                            case "b":
                                var apartmentAb = _energyData.Spaces.Select(item => new { item, postfix = item.SpatialElement.Number.Substring(item.SpatialElement.Number.Length - 1) })
                                                 .Select(d => new { d, number = d.item.SpatialElement.Number.Substring(0, d.item.SpatialElement.Number.Length - 1) })
                                                 .Where(d => (d.number == mainNumber) && (d.d.postfix == "a"))
                                                 .Select(d => d.d.item.SpatialElement).ToList();
                                if (apartmentAb.Count == 1)
                                {
                                    extSe = apartmentAb[0];
                                }
                                break;
                        }
                        if (extSe != null)
                        {
                            extVolume = ParameterUtils.GetParameterValueAsDoubleNotNullable(extSe, BuiltInParameter.ROOM_VOLUME);
                        }
                    }
                }
                catch
                {

                }
                // If the pairing lookup threw, the inner catch leaves extVolume at 0 and the
                // room's own volume is still returned. Both volumes are summed in internal units
                // before a single conversion to m³.
                volume = volume + extVolume;

                return MyUnit.CovertFromAPI(DisplayUnitType.DUT_CUBIC_METERS, volume);
            }
            catch (Exception)
            {

            }
	        return 0;
        }

        /// <summary>
        /// Returns 0.1 without mechanical ventilation and −0.1 with it. If the ventilation check
        /// throws after the first assignment, the result is still 0.1.
        /// </summary>
        private double GetDkb(Element se)
        {
            double Dkb = 0;
            try
            {
                Dkb = 0.1;
                if (Get_MechanicalVentilation(se))
                {
                    Dkb = -0.1;
                }
            }
            catch (Exception)
            {

            }
            return Dkb;
        }

        /// <summary>
        /// Height correction grows with distance from the floor at _numberOfFloors / 2 + 1 and is
        /// damped by the square root of the floor count. For example, with 4 floors, floor 1 gives
        /// |2 − 1 + 1| × 0.05 / 2 = 0.05, and floor 3 gives 0. A missing floor parameter counts as
        /// floor 0.
        /// </summary>
        private double GetKg(SpatialElement se)
        {
            double Kg = 0;
            try
            {
                int nofl = ParameterUtils.GetParameterValueAsInteger(se, EnergyParametersConstantsBE.FloorNumber_ParameterName, 0);
                Kg = Math.Abs(_numberOfFloors / 2 - nofl + 1) * 0.05 / Math.Sqrt(_numberOfFloors);
            }
            catch (Exception)
            {

            }
            return Kg;
        }

        /// <summary>
        /// Height below the building's top, in metres: _MaximumElevation minus the element's
        /// location-point elevation. Elements without a location point get 0.
        /// </summary>
        private double GetH(Element se)
        {
            double H = 0;
            try
            {
                XYZ pnt = LocationUtils.GetLocationPointPoint(se);
                if (pnt != null)
                {
                    double height = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, pnt.Z);
                    H = _MaximumElevation - height;
                }

            }
            catch (Exception)
            {
            }
            return H;
        }

        private void SetHde(ref agaEnergyAnalysisSpace space)
        {
            SpatialElement se = space.SpatialElement;
            space.Hde = SetHde(se, ref space.Pde);
        }

        /// <summary>
        /// Door-airflow coefficient, applied only to spaces whose type parameter equals
        /// SpaceType_Value_T. All other spaces write and return 0.
        /// </summary>
        private double SetHde(SpatialElement se, ref double Pde)
        {
            try
            {
                double Hde = 0;

                if (Get_SpaceType(se) == EnergyParametersConstantsBE.SpaceType_Value_T)
                {
                    double Dkc = ParameterUtils.GetParameterValueAsDoubleNotNullable(se, EnergyParametersConstantsBE.Dkc_ParameterName);
                    double spaceArea_m2 = 0;
                    // Area per person comes from the built-in parameter for MEP spaces and from a
                    // custom parameter for architectural rooms. Any other element leaves it at 0.
                    if (se is Autodesk.Revit.DB.Mechanical.Space)
                    {
                        double spaceArea = ParameterUtils.GetParameterValueAsDoubleNotNullable(se, BuiltInParameter.ROOM_AREA_PER_PERSON_PARAM);
                        spaceArea_m2 = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, spaceArea);
                    }
                    if (se is Autodesk.Revit.DB.Architecture.Room)
                    {
                        double spaceArea = ParameterUtils.GetParameterValueAsDoubleNotNullable(se, EnergyParametersConstantsBE.AreaPerson_ParameterName);
                        spaceArea_m2 = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, spaceArea);
                    }

                    double H = GetH(se);

                    // For example, Dkc = 1, _Apd = 10, area per person 20 m², both k factors 1 and
                    // H = 5 give 0.525 × 1 × 0.5 × 1 × 1 × 2 = 0.525.
                    Hde = 0.525 * Dkc * (_Apd / spaceArea_m2) * _k_d1 * _k_d2 * (1 + 0.2 * H);
                }

                Parameter hde_parameter = ParameterUtils.GetParameter(se, EnergyParametersConstantsBE.Hde_ParameterName);
                if (hde_parameter != null)
                    hde_parameter.Set(Hde);

                Pde = CalculateAndSetExternalP(se, Hde, EnergyParametersConstantsBE.Pde_ParameterName);
                return Hde;
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// All P outputs pass through this gate. With WriteParameterQ off nothing is written, but
        /// callers still receive and store the computed values.
        /// </summary>
        public static void SetParameterP(SpatialElement se, string parameterName, double value)
        {
            if (!WriteParameterQ)
                return;
            if (se == null)
                return;
            Parameter p = ParameterUtils.GetParameter(se, parameterName);
            if (p != null)
            {
                // P values are treated as watts and converted to Revit internal power units before
                // writing. A parameter that does not exist is skipped without error.
                double value_ft = MyUnit.CovertToAPI(value, DisplayUnitType.DUT_WATTS);
                p.Set(value_ft);
            }
        }
    }
}
