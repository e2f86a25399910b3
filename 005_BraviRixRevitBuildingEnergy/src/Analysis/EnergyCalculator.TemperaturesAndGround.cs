/*
 * Computes per-space heating and cooling loads, interior design temperatures and ground
 * heat-transfer figures, and writes several of them back to the Revit model. Values are read from
 * and written to element parameters in Revit internal units, while the arithmetic runs in metres,
 * square metres, watts and degrees Celsius through MyUnit conversions. A ground surface goes
 * through CalculateHgWall or CalculateHgFloorWithWalls, which fill U, Hg, Hge, Hgi and Pg on the
 * element. CalculateQg then combines those coefficients with GetBeta's phase shift into monthly
 * weekday and weekend energy. Outdoor and ground temperatures, the usage schedule, _liamdaGR and
 * _delta are shared through calculator fields, and many helpers swallow exceptions and return 0.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Architecture;
using BraviRix.ElementUtils;
using BraviRix.Geometry;
using BraviRix.Revit.Extentions.Common;
using BraviRix.Revit.UnitUtilities;
using BraviRix.Utilities;
using BraviRix.Revit.BuildingEnergy.Analysis.EnergyData;

namespace BraviRix.Revit.BuildingEnergy.Analysis 
{
  public partial class EnergyCalculator
  {
    #region method

    /// <summary>
    /// Finds the highest ceiling among all spatial elements, taken as the location point Z plus the
    /// room height parameter. For example, a room at Z 6.0 with height 3.0 gives a ceiling of 9.0,
    /// which beats a room at Z 0 with height 4.0.
    /// </summary>
    private void SetMaximumElevationSpatialElements()
    {
      var maxEl = _spatialElements.Select(item => new { item, pt = item.GetLocationPointPoint() })
                .Select(d => new { d, heigth = d.item.GetParameterValueAsDoubleNotNullable(BuiltInParameter.ROOM_HEIGHT) })
                .Select(d => new { d, ceiling = (d.d.pt.Z + d.heigth) })
                .OrderByDescending(d => d.ceiling)
                .Select(d => new { item = d.d.d.item, z = d.d.d.pt.Z, heigth = d.d.heigth, ceiling = d.ceiling })
                .FirstOrDefault().ceiling;
      // The field keeps metres, while the project parameter below receives the raw internal-unit
      // value, because Set expects API units.
      _MaximumElevation = MyUnit.CovertFromAPI(Autodesk.Revit.DB.DisplayUnitType.DUT_METERS, maxEl);
      var pMaxElevation = _document.ProjectInformation.GetParameter(EnergyParametersConstantsBE.MaximumElevation_ParameterName);
      if (pMaxElevation != null) pMaxElevation.Set(maxEl);
      // Regeneration makes the newly set project parameter visible to later reads in the same
      // transaction.
      _document.RegenerateDocument();
    }
    /// <summary>
    /// Matches an analysis space to a room by comparing the UniqueId of the element behind each
    /// space's CADObjectUniqueId. The query is deferred, so Count and First each re-run GetElement
    /// over all spaces.
    /// </summary>
    private EnergyAnalysisSpace GetSpace(Room room)
    {
      var spaces = _spaces.Select(item => new { item, element = CollectorUtils.GetElement(_document, item.CADObjectUniqueId) })
        .Where(d => d.element.UniqueId == room.UniqueId).Select(d => d.item);
      // Zero matches or an ambiguous match of two or more both yield null.
      if (spaces.Count() == 1)
      {
        return spaces.First();
      }
      return null;
    }
    private void CalculatePrh(ref agaEnergyAnalysisSpace space)
    {
      var se = space.SpatialElement;
      CalculatePrh(ref space, ref space.Prh, space.Fi_gain);
    }
    /// <summary>
    /// Adds the intermittent-heating surcharge to the design heat load and stores the result both
    /// on the space and in the Prh parameter. Any exception is swallowed, so parameters written
    /// before the failure stay written.
    /// </summary>
    private void CalculatePrh(ref agaEnergyAnalysisSpace space, ref double Prh, double spaceFi_gain)
    {
      try
      {
        var se = space.SpatialElement;
        var Ph = space.Ph;
        var Ph_internal = Ph.CovertToAPI(DisplayUnitType.DUT_WATTS);
        double Qrh = 0; // dodatak temperature uslijed povremenog grijanja prostora
        if (Get_HeatedSpace(se))
        {
          var Area = se.GetParameterValueAsDoubleNotNullable(BuiltInParameter.ROOM_AREA);
          // The surcharge base is the floor area in m², and it stays 0 for unheated spaces, so Prh
          // equals Ph for them.
          Qrh = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, Area); // površina prostora »
        }

        // Worked example: Ph = 2000 W, area 20 m² and _krh = 10 give Prh = 2000 + 20 * 10 = 2200.
        Prh = Ph + Qrh * _krh;
        space.Prh = Prh;

        var Prh_internal = Prh.CovertToAPI(DisplayUnitType.DUT_WATTS);
        se.SetParameterValue(EnergyParametersConstantsBE.Prh_ParameterName, Prh_internal);
        // In cooling mode the room's cooling load is the negated sum of Ph and the internal gains.
        // In heating mode the built-in heat load receives Ph, not Prh.
        if (CoolingP)
        {
          var value = (Ph + space.Fi_gain) * -1;
          var cooling_internal = value.CovertToAPI(DisplayUnitType.DUT_WATTS);
           se.SetParameterValue(BuiltInParameter.ROOM_COOL_LOAD, cooling_internal);
        }
        else
        {
          se.SetParameterValue(BuiltInParameter.ROOM_HEAT_LOAD, Ph_internal);
        }
      }
      catch (Exception)
      {

      }
    }
    /// <summary>
    /// Returns 0, not the neutral 1, if any of the correction lookups throws.
    /// </summary>
    private double GetK1(Autodesk.Revit.DB.SpatialElement se, agaDataBase baseElement)
    {
      // korekcijski faktor za horizontalne plohe toplinskog omotača zgrade djelomično izložene vanjskom okruženju
      try
      {
        var floorOrientation = GetDKo(baseElement.Orientation);
        var wallOrientation = GetDKw(se);
        var underTerrain = se.GetParameterValueAsDoubleNotNullable( EnergyParametersConstantsBE.Delta_kh_ParameterName);
        var k1 = 1 + floorOrientation + wallOrientation + underTerrain;
        return k1;
      }
      catch (Exception )
      {
      }
      return 0;
    }
    /// <summary>
    /// Weekday design temperature minus the weekend temperature parameter, giving the weekend
    /// setback in °C. A failed lookup yields 0.
    /// </summary>
    private double GetDelta_Teta_itwe_Celcius(Autodesk.Revit.DB.SpatialElement element)
    {
      try
      {
        var a = GetTetaCelcius(element);
        var b = GetTetaCelcius(element, EnergyParametersConstantsBE.Teta_itwe_ParameterName);
        var delta_teta_itwe_Celcius = a - b;
        return delta_teta_itwe_Celcius;
      }
      catch (Exception )
      {
      }
      return 0;
    }
    /// <summary>
    /// Chooses the effective weekday and weekend interior temperatures from the time constant tau
    /// and sets space.aredCalc to 1 when either averaging rule applied, otherwise 0. Both out
    /// values are reset to 0 first but are always overwritten below.
    /// </summary>
    private void GetSpaceElementTeta_it_Parameters_ISO(ref agaEnergyAnalysisSpace space, ref double θit_WD, ref double θit_WE)
    {
      var se = space.SpatialElement;

      θit_WD = 0;
      θit_WE = 0;
      //сondition: When selecting one of the standards (defined property = ISO 13790-2008), virtual rooms should be avoided:
      //the calculation interior temperature processes (T_int) should be taken in accordance with the table immediately, THE FIELDS IN THIS TABLE ARE ONLY INFORMATIVE AND NOT STORED ANYWHERE.    
      var teta_it_WD_Celcius_base = GetTetaCelcius(se);
      var teta_it_WE_Celcius_base = GetTetaCelcius(se, EnergyParametersConstantsBE.Teta_itwe_ParameterName);
      var aredCalc = 1;
      // Hour-weighted weekly mean over 168 h. Example: 5 days, 10 h at 20 °C, setback 4, weekend 0
      // h at 20 °C with setback 4 gives (1000 + 5*14*16 + 0 + 2*24*16) / 168 = 2888 / 168 ≈ 17.19
      // °C.
      var celciusMiddle = (_UsageDaysPerWeek * _DailyHeatingHours * teta_it_WD_Celcius_base +
          _UsageDaysPerWeek * (24 - _DailyHeatingHours) * (teta_it_WD_Celcius_base - _Delta_Teta_ihwd_Celcius) +
          (7 - _UsageDaysPerWeek) * _DailyHeatingHoursWeekend * teta_it_WE_Celcius_base +
          (7 - _UsageDaysPerWeek) * (24 - _DailyHeatingHoursWeekend) * (teta_it_WE_Celcius_base - _Delta_Teta_ihwe_Celcius)) / (24 * 7);

      var tau = space.tau;
      bool doCalc = false;

      // With 10 heating hours and 5 usage days, tauMin1 = 2.8 and tauMin2 = 9.6. A tau of 2, or
      // any setback below 3 K, selects the weekly mean.
      var tauMin1 = 0.2 * (24 - _DailyHeatingHours);
      var tauMin2 = 0.2 * (7 - _UsageDaysPerWeek) * 24;

      if ((tau < tauMin1 && tau < tauMin2) ||
          _Delta_Teta_ihwd_Celcius < 3)
      {
        θit_WD = celciusMiddle;
        θit_WE = celciusMiddle;
        doCalc = true;
      }
      else
      {
        // Same example: tauMax1 = 42 and tauMax2 = 144, so only tau above 144 takes this branch.
        // Both outputs then take the weekday set point, and the weekend set point is not used.
        var tauMax1 = 3 * (24 - _DailyHeatingHours);
        var tauMax2 = 3 * (7 - _UsageDaysPerWeek) * 24;
        if (tau > tauMax1 && tau > tauMax2)
        {
          θit_WD = teta_it_WD_Celcius_base;
          θit_WE = teta_it_WD_Celcius_base;
          doCalc = true;
        }
      }
      // A tau between the two bands also falls back to the weekday set point but marks the space
      // as not averaged.
      if (!doCalc)
      {
        θit_WD = teta_it_WD_Celcius_base;
        θit_WE = teta_it_WD_Celcius_base;
        aredCalc = 0;
      }
      space.aredCalc = aredCalc;
    }
    /// <summary>
    /// Subtracts the adjacent room's stored weekday and weekend temperatures when the element
    /// borders another room, and subtracts _tetaEMNCelcius otherwise. On an exception the ref
    /// outputs keep whatever they held.
    /// </summary>
    private void GetTemperatureDiferenceTetaEMN1(agaDataBase baseElement, double θit_WD, double θit_WE, ref double td_θit_WD, ref double td_θit_WE)
    {
      try
      {
        if (baseElement.ToRoomSpatialElement != null)
        {
          Autodesk.Revit.DB.Element se = baseElement.ToRoomSpatialElement;
          var teta_it_WD_pear_Celcius = GetTetaCelcius(se, EnergyParametersConstantsBE.Teta_it_WD_ParameterName);
          var teta_it_WE_pear_Celcius = GetTetaCelcius(se, EnergyParametersConstantsBE.Teta_it_WE_ParameterName);

          td_θit_WD = θit_WD - teta_it_WD_pear_Celcius;
          td_θit_WE = θit_WE - teta_it_WE_pear_Celcius;

        }
        else
        {
          td_θit_WD = θit_WD - _tetaEMNCelcius;
          td_θit_WE = θit_WE - _tetaEMNCelcius;
        }
      }
      catch (Exception )
      {
      }
    }
    /// <summary>
    /// Same neighbour-or-outdoor split as the EMN variant, but the outdoor reference here is
    /// _teta_et_Celcius.
    /// </summary>
    private void GetTemperatureDiference_teta_et_Celcius(agaDataBase baseElement, double θit_WD, double θit_WE, ref double td_θit_WD, ref double td_θit_WE)
    {
      try
      {
        if (baseElement.ToRoomSpatialElement != null)
        {
          Autodesk.Revit.DB.Element se = baseElement.ToRoomSpatialElement;
          var teta_it_WD_pear_Celcius = GetTetaCelcius(se, EnergyParametersConstantsBE.Teta_it_WD_ParameterName);
          var teta_it_WE_pear_Celcius = GetTetaCelcius(se, EnergyParametersConstantsBE.Teta_it_WE_ParameterName);

          td_θit_WD = θit_WD - teta_it_WD_pear_Celcius;
          td_θit_WE = θit_WE - teta_it_WE_pear_Celcius;

        }
        else 
        {
          td_θit_WD = θit_WD - _teta_et_Celcius;
          td_θit_WE = θit_WE - _teta_et_Celcius;
        }
      }
      catch (Exception )
      {
      }
    }

    private double GetTemperatureDiferenceTetaEMN(double tetaIc)
    {
      try
      {
        return tetaIc - _tetaEMNCelcius;
      }
      catch (Exception )
      {
      }
      return 0;
    }
    /// <summary>
    /// Uses a named temperature parameter of the element instead of its default design temperature.
    /// </summary>
    private double GetTemperatureDiferenceTetaEMN(Autodesk.Revit.DB.SpatialElement se, string parameterName)
    {
      try
      {
        var tetaIc = GetTetaCelcius(se, parameterName);
        return tetaIc - _tetaEMNCelcius;
      }
      catch (Exception )
      {
      }
      return 0;
    }

    /// <summary>
    /// Difference against _tetaEMCelcius, the temperature also used as the ground-loss reference in
    /// Pg and Qg.
    /// </summary>
    private double GetTemperatureDiferenceTetaEM(Autodesk.Revit.DB.SpatialElement se)
    {
      try
      {
        var teta_Celcius = GetTetaCelcius(se);
        var dTeta = teta_Celcius - _tetaEMCelcius;
        return dTeta;
      }
      catch (Exception )
      {
      }
      return 0;
    }

    private double GetTemperatureDiferenceTetaEMN(Autodesk.Revit.DB.SpatialElement se)
    {
      try
      {
        var teta_Celcius = GetTetaCelcius(se);
        var dTeta = teta_Celcius - _tetaEMNCelcius;
        return dTeta;
      }
      catch (Exception )
      {
      }
      return 0;
    }

    /// <summary>
    /// Monthly ground heat flow, split into weekday and weekend parts that use their own set points
    /// and day counts. Hg, Hgi and Hge must already be filled by one of the CalculateHg methods.
    /// </summary>
    private void CalculateQg(Autodesk.Revit.DB.SpatialElement se, ref agaDataBase baseElement)
    {
      // gubitak ili dobitak topline (Q ili Qh ili Qc) koji prodire od 
      //               referentne-Spatialelement-a kroz omotač prema okolišu 

      double Hg = baseElement.Hg;
      double Hgi = baseElement.Hgi;
      double Hge = baseElement.Hge;
      double beta = GetBeta(baseElement);
      var teta_i_WD_Celcius = GetTetaCelcius(se, EnergyParametersConstantsBE.Teta_it_WD_ParameterName);
      // The steady term Hg*(θi−θem) is corrected by two cosine terms over month _m, and the Hge
      // term is delayed by beta months. Hours are days*24, and the factor 0.001 turns Wh into kWh.
      var Qg_wd = ((Hg * (teta_i_WD_Celcius - _tetaEMCelcius) - Hgi * _tetaIMCelcius * Math.Cos((2.0 * Math.PI) * ((_m - 1) / 12)) + Hge * _tetaEMDCelcius * Math.Cos((2.0 * Math.PI) * ((_m - 1 - beta) / 12))) * _UsageDaysPerMonth * 24) * 0.001;

      var teta_i_WE_Celcius = GetTetaCelcius(se, EnergyParametersConstantsBE.Teta_it_WE_ParameterName);
      var Qg_we = ((Hg * (teta_i_WE_Celcius - _tetaEMCelcius) - Hgi * _tetaIMCelcius * Math.Cos((2.0 * Math.PI) * ((_m - 1) / 12)) + Hge * _tetaEMDCelcius * Math.Cos((2.0 * Math.PI) * ((_m - 1 - beta) / 12))) * _WeekendDaysPerMonth * 24) * 0.001;

      baseElement.Qg = Qg_wd + Qg_we;
      baseElement.Qg_wd = Qg_wd;
      baseElement.Qg_we = Qg_we;
    }

    // поправка на замену параметра: тип соседней зоны укрытие в краткие ограждения
    private double GetBeta(agaDataBase baseElement)
    {
      double beta = 0;
      try
      {
        // Only underground energy-analysis surfaces get a lag. Any other element, or an unmatched
        // algorithm, keeps 0.
        var eS = baseElement as agaEnergyAnalysisSurface;
        if (eS != null)
        {
          var element = eS.EnergyElement;
          if (element != null && element.SurfaceType == EnergyAnalysisSurfaceType.Underground)
          {
            if (element.Type == gbXMLSurfaceType.UndergroundWall)
            {
              return 1;
            }
            else if (element.Type == gbXMLSurfaceType.UndergroundSlab)
            {
              var hgType = GetHgFloorAlgorithm(eS);
              switch (hgType)
              {
                case GroundCalculationAlgorithmEnum.OnGround: return 1;
                case GroundCalculationAlgorithmEnum.OnGroundHorizontal: return 1;
                // Floors handled with both ground algorithms get a two-month lag, while
                // single-algorithm slabs and underground walls get one.
                case GroundCalculationAlgorithmEnum.OnGroundBoth: return 2;
                default:
                  break;
              }
            }
          }
        }
        return beta;
      }
      catch (Exception )
      {
      }
      return 0;
    }

    /// <summary>
    /// baseElement must be an agaEnergyAnalysisSurface, because the cast result is dereferenced
    /// directly and the method has no try block.
    /// </summary>
    private void CalculateHgWall(ref agaDataBase baseElement)
    {
      var eS = baseElement as agaEnergyAnalysisSurface;
      var dt = Get_dt(eS);
      var dw = Get_dw(eS);
      var height = eS.Height;
      var h_meters = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, height);
      // Example: λ = 2, h = 2 m, dt = 1, dw = 0.5 give 0.6366 * 1.1667 * ln 5 ≈ 1.195 W/m²K.
      var U = ((2.0 * _liamdaGR / (Math.PI * h_meters)) * (1.0 + 0.5 * (dt / (dt + h_meters))) * Math.Log((h_meters / dw + 1)));
      baseElement.U = U;
      baseElement.dt = dt;
      baseElement.dw = dw;
      var area = eS.AreaNetto;
      var A = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, area);
      baseElement.Hg = A * U;
      var Width = baseElement.Width;
      // The surface width in metres serves as the exposed perimeter P for Hge and Hgi.
      var P = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, Width);
      baseElement.P = P;

      //Gubitak topline zbog prodiranja vode preko oborinskog oticanja  
      var Hge = 0.37 * P * _liamdaGR * (2.0 * (1.0 - Math.Exp(-1.0 * (h_meters / _delta))) * Math.Log(_delta / dw + 1.0));
      baseElement.Hge = Hge;
      //Gubitak topline zbog prozračivanjagrunta koji okružuje strukturu
      var Hgi = h_meters * P * (_liamdaGR / dw) * Math.Sqrt(2.0 / (Math.Pow((1.0 + _delta / dw), 2.0) + 1.0));
      baseElement.Hgi = Hgi;
      //Gubitak topline uslijed provođenja topline u tlu
      var teta_i_Celcius = GetTetaCelcius(eS.EnergySpace.SpatialElement);
      // Pg is the steady ground loss in watts, using the owning space's default design
      // temperature.
      var Pg = baseElement.Hg * (teta_i_Celcius - _tetaEMCelcius) + baseElement.Hge * _tetaEMDCelcius;
      baseElement.Pg = Pg;
    }

    /// <summary>
    /// Treats the surface as a floor sunk below ground. The depth z' is the project ground
    /// elevation minus the level elevation plus the room's lower offset, and it enters U, Hge and
    /// Hgi. Unlike the wall case, dw is not set here.
    /// </summary>
    private void CalculateHgFloorWithWalls(ref agaDataBase baseElement)
    {
      var eS = baseElement as agaEnergyAnalysisSurface;

      var Bprim = GetBprim(eS);
      var dt = Get_dt(eS);
      var groundElevation = _document.ProjectInformation.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.GroundElevation_ParameterName);
      var level = eS.OriginatingElement.Level();
      var elevation = level.Elevation;
      var def = eS.OriginatingElement.GetParameterValueAsDoubleNotNullable(BuiltInParameter.ROOM_LOWER_OFFSET);
      var d = groundElevation - (elevation + def);
      var zprim_meters = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, d);
      // Example: λ = 2, B' = 5, dt = 1 and z' = 2 give 4 / (15.708 + 2) * ln(15.708 / 2 + 1) ≈
      // 0.226 * 2.18 ≈ 0.49.
      var U = ((2.0 * _liamdaGR / (Math.PI * Bprim + dt + 0.5 * zprim_meters)) * Math.Log((Math.PI * Bprim) / (dt + 0.5 * zprim_meters) + 1));
      baseElement.U = U;
      baseElement.dt = dt;
      var area = eS.AreaNetto;
      var A = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, area);
      baseElement.Hg = A * U;

      var P = GetP(eS);
      baseElement.P = P;

      //Gubitak topline zbog prodiranja vode preko oborinskog oticanja  
      var Hge = 0.37 * P * _liamdaGR * (Math.Exp(-1.0 * (zprim_meters / _delta)) * Math.Log(_delta / dt + 1.0));
      baseElement.Hge = Hge;
      //Gubitak topline zbog prozračivanjagrunta koji okružuje strukturu
      var Hgi = A * (_liamdaGR / dt) * Math.Sqrt(2.0 / (Math.Pow((1.0 + _delta / dt), 2.0) + 1.0));
      baseElement.Hgi = Hgi;
      //Gubitak topline uslijed provođenja topline u tlu
      var teta_i_Celcius = GetTetaCelcius(eS.EnergySpace.SpatialElement);
      var Pg = baseElement.Hg * (teta_i_Celcius - _tetaEMCelcius) + baseElement.Hge * _tetaEMDCelcius;
      baseElement.Pg = Pg;
    }

    /// <summary>
    /// The Dv, Dh, d_v and d_h readers convert to metres. The two conductivity readers return the
    /// raw parameter value.
    /// </summary>
    private static double GetDv(Autodesk.Revit.DB.Element element)
    {
      var dv = element.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.Dv_ParameterName);
      return MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, dv);
    }
    private static double GetDh(Autodesk.Revit.DB.Element element)
    {
      var dh = element.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.Dh_ParameterName);
      return MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, dh);
    }
    private static double Get_d_v(Autodesk.Revit.DB.Element element)
    {
      var d_v = element.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.d_v_ParameterName);
      return MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, d_v);
    }
    private static double Get_d_h(Autodesk.Revit.DB.Element element)
    {
      var d_h = element.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.d_h_ParameterName);
      return MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, d_h);
    }
    private static double GetLiamda_h(Autodesk.Revit.DB.Element element)
    {
      return element.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.Liamda_h_ParameterName);
    }
    private static double GetLiamda_v(Autodesk.Revit.DB.Element element)
    {
      return element.GetParameterValueAsDoubleNotNullable(EnergyParametersConstantsBE.Liamda_v_ParameterName);
    }
    /// <summary>
    /// Example: λ = 2, B' = 5, dt = 1 give 4 / 16.708 * ln 16.708 ≈ 0.674. With B' = 1 and dt = 1
    /// the dt ≥ B' branch applies: 2 / 1.457 ≈ 1.373.
    /// </summary>
    private double GetUo(double Bprim, double dt)
    {
      double U0 = ((2.0 * _liamdaGR / (Math.PI * Bprim + dt)) * Math.Log((Math.PI * Bprim) / dt + 1));
      if (dt >= Bprim) //Hoće li unutar standardizirane metode biti moguće iskoristiti U0 = λ / (0.457 B’ + dn), koja je u principu za račun manje točna, no sačuvala bi renomiranost čitave metode..
      {
        U0 = _liamdaGR / (0.457 * Bprim + dt);  // 11.3.9
      }
      return U0;
    }//U_0
    /// <summary>
    /// Dh and d_hPrim are returned through ref so the caller can reuse the insulation width and
    /// equivalent thickness.
    /// </summary>
    private double GetDeltaPsiHorizontal(Autodesk.Revit.DB.Element element, double dt, ref double Dh, ref double d_hPrim)
    {
      //ekvivalentna debljina stijene podrumskog dijela zgrade uz horizontalnu izolaciju, m
      Dh = GetDh(element);
      var d_h = Get_d_h(element);
      var liamda_h = GetLiamda_h(element);
      // The insulation's extra resistance is converted into an equivalent ground thickness.
      // Example: d = 0.1, λh = 0.04, λgr = 2 give (2.5 − 0.05) * 2 = 4.9 m.
      var Lh = d_h / liamda_h - d_h / _liamdaGR;
      d_hPrim = Lh * _liamdaGR;//11.3.19
      // Edge insulation correction: the same term with dt increased by d' less ln(D/dt + 1), a
      // negative value, so insulation lowers U. A zero liamda_h gives infinity in Lh.
      return -(_liamdaGR / Math.PI) * (Math.Log((Dh / dt) + 1) - Math.Log(Dh / (dt + d_hPrim) + 1));//11.3.17
    }
    private double GetDeltaPsiVertical(Autodesk.Revit.DB.Element element, double dt, ref double Dv, ref double d_vPrim)
    {
      //ekvivalentna debljina stijene podrumskog dijela zgrade uz vertikalnu izolaciju, m
      Dv = GetDv(element);
      var d_v = Get_d_v(element);
      var liamda_v = GetLiamda_v(element);
      var Lv = d_v / liamda_v - d_v / _liamdaGR;
      d_vPrim = Lv * _liamdaGR;//11.3.20
      // The vertical form uses 2·Dv. Example: Dv = 1, dt = 1, d' = 4.9 and λ = 2 give −0.6366 *
      // (ln 3 − ln 1.339) ≈ −0.513.
      return -(_liamdaGR / Math.PI) * (Math.Log(2 * Dv / dt + 1) - Math.Log((2 * Dv / (dt + d_vPrim) + 1)));//11.3.18
    }

    /// <summary>
    /// Convenience overload that always passes true to the two-argument Get_dt.
    /// </summary>
    private double Get_dt(agaEnergyAnalysisSurface sur)
    {
      return Get_dt(sur, true);
    }

    #endregion // method

  }
}
