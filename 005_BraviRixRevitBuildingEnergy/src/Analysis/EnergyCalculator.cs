/*
 * Computes heat-transfer quantities for Revit energy-analysis spaces. It balances conductances to
 * estimate the temperature of unheated spaces, and it derives ground-contact coefficients for
 * underground slabs. An instance is built from the active Revit document and holds climate, ground
 * and schedule values as shared fields, which the formulas read, so those fields must be filled
 * before any calculation runs. The unheated-space methods sum each surface's coefficients weighted
 * by the temperatures on their far side, solve for one temperature, write it back to the space
 * parameters and regenerate the model. The ground methods choose an edge-insulation case for a
 * slab with no underground walls and store U, Hg, Hge, Hgi and Pg on the element; CalculateHg then
 * zeroes Hel wherever a ground coefficient was produced.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;

using BraviRix.ElementUtils;
using BraviRix.Revit.UnitUtilities;
using BraviRix.Revit.BuildingEnergy.Analysis.EnergyData;

using static BraviRix.Revit.Extentions.Common.EnergyParametersConstantsBE;
using Ac.ProgressBar;
using BraviRix.Revit.Extentions.Common;
using BraviRix.Revit.Extentions.Common.Normatives;

namespace BraviRix.Revit.BuildingEnergy.Analysis
{

	public partial class EnergyCalculator
	{
		private IsCalculator _IsCalculator;
		private agaEnergyData _energyData;
		private List<SpatialElement> _spatialElements;
		private UIApplication _uiApp;
		private Document _document;
		private IList<EnergyAnalysisSpace> _spaces;
		private List<EnergySurfacesData> _listToRoom;
		private string _calculationStandard;
		private double _MaximumElevation;
		private double _Apd;
		private double _tetaE;
		private double _m;
		private double _qel;
		private double _qop;
		private double _qot;
		/// <summary>
		/// Celsius temperatures read by the balance and ground formulas. _teta_et_Celcius is the
		/// far-side temperature of a surface with no adjacent room, _tetaEMCelcius multiplies Hg,
		/// and _tetaEMDCelcius is subtracted from the space temperature for Hge. No method in this
		/// part assigns them, so they must already hold values.
		/// </summary>
		private double _teta_et_Celcius;
		private double _tetaEMCelcius;
		private double _tetaEMDCelcius;
		private double _tetaIMCelcius;
		private double _tetaEMNCelcius;
		private double _td;
		private double _etaHr;
		private double _k_d1;
		private double _k_d2;
		/// <summary>
		/// _liamdaGR multiplies every Hge and Hgi result, and _delta appears only as the ratio
		/// delta/dt or delta/(dt + dPrim). Both must be set before a ground calculation.
		/// </summary>
		private double _liamdaGR;
		private double _nin;
		private double _ntv;
		private double _ntvp;
		private double _numberOfFloors;
		private int _month;
		private int _year;
		private double _Delta_kw0;
		private double _Delta_kw6;
		private double _Delta_ko;
		private double _Delta_kh0;
		private double _Delta_kh10;
		private double _Delta_kh30;
		private double _delta;
		private double _krh;
		private double _AnnualUsageDays;
		private double _DailyUsageTime;
		private double _UsageDaysPerWeek;
		private double _DailyHeatingHours;
		private double _DailyHVACHours;
		private double _DailyHVACHoursWeekend;
		private double _DailyHeatingHoursWeekend;
		private double _DaysPerMonth;
		private double _UsageDaysPerMonth;
		private double _WeekendDaysPerMonth;
		private double _Delta_Teta_ihwd_Celcius;
		private double _Delta_Teta_ic_Celcius;
		private double _Delta_Teta_ihwe_Celcius;
		private bool _Set_back_mode;
		private NormativeData _nd_fel;
		private NormativeData _nd_fp;

		private bool bDepartmentAnalysis;
		private bool bSpaceAnalysis;
		private DataTable _calculationResults;

		private const double c = 0.279;          // specific thermal capacity of air [Wh/(m3K)]
		private const double roi = 1.2;         // density of air  [kg/m3]

		/// <summary>
		/// Decides how temperature parameters are read and written: HVACTemperature converts
		/// between Celsius and Revit internal units, while Numeric uses the stored number as it is.
		/// </summary>
		private TetaCalculationMethodEnum _tetaCalculationMethod;
		/// <summary>
		/// When true, the Fhg argument of RecalculateUnheatedTeta4Space is ignored and the spaces'
		/// Fi_gain values are used instead.
		/// </summary>
		public bool UseFiGain4Unheated;
		public bool CoolingP;
		public bool SeasonCalculation;
		/// <summary>
		/// One watt expressed in Revit internal units.
		/// </summary>
		double _1Watt = 1d.CovertToAPI(DisplayUnitType.DUT_WATTS);
		double _DaysPerYear = 365;
		/// <summary>
		/// Static, so one value is shared by every instance.
		/// </summary>
		public static bool WriteParameterQ;
		public EnergyCalculator(UIApplication uiApp, TetaCalculationMethodEnum tetaCalculationMethod)
		{
			_uiApp = uiApp;
			// Requires an open active document, because ActiveUIDocument is dereferenced directly.
			_document = uiApp.ActiveUIDocument.Document;
			_tetaCalculationMethod = tetaCalculationMethod;
			// Stays null when the document has no main energy analysis detail model, because of
			// the null-conditional call.
			_spaces = EnergyAnalysisDetailModel.GetMainEnergyAnalysisDetailModel(_document)?.GetAnalyticalSpaces();
		}
		public EnergyCalculator(UIApplication uiApp, agaEnergyData energyData, TetaCalculationMethodEnum tetaCalculationMethod)
			: this(uiApp, tetaCalculationMethod)
		{
			// Runs the first constructor, then keeps the energy data.
			_energyData = energyData;
		}
		/// <summary>
		/// Solves the steady heat balance of one unheated space for its temperature, stores the
		/// result in tetaParameterName, and returns false only when the user cancelled the progress
		/// bar.
		/// </summary>
		bool RecalculateUnheatedTeta4Space(agaEnergyAnalysisSpace sp, List<EnergySurfacesData> listToRoom, double Fhg, string tetaParameterName, bool calculateEnergy4Space)
		{
			if (UseFiGain4Unheated)
				Fhg = sp.Fi_gain;
			agaEnergyAnalysisSpace space = sp;
			// space is passed by ref, so GetHv below reads whatever object this call leaves in
			// space.
			if (calculateEnergy4Space)
				CalculateEnergy4Space(ref space, true, true, false);

			double sumH = 0;
			double sumPs = 0;

			#region Dovnitr
			// Only the entries whose Space is this exact object take part.
			foreach (EnergySurfacesData data in listToRoom.Where(vv => vv.Space == sp))
			{
				SpatialElement associedSpatialElement = null;
				double _Hel = 0;
				double _Hpsi = 0;
				double _Hg = 0;
				double _Hge = 0;
				switch (data.Type)
				{
					case EnergySurfacesDataTypeEnum.Surface:
						double area2 = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, data.Surface.AreaNetto);
						associedSpatialElement = data.Surface.ToRoomSpatialElement;
						Element l2 = data.Surface.OriginatingElement;
						_Hel = data.Surface.Hel;
						_Hpsi = data.Surface.Hpsi;
						_Hg = data.Surface.Hg;
						_Hge = data.Surface.Hge;
						break;
					case EnergySurfacesDataTypeEnum.Opening:
						double area3 = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, data.Opening.AreaNetto);
						associedSpatialElement = data.Opening.ToRoomSpatialElement;
						Element l3 = data.Opening.OriginatingElement;
						_Hel = data.Opening.Hel;
						_Hpsi = data.Opening.Hpsi;
						_Hg = data.Opening.Hg;
						_Hge = data.Opening.Hge;
						break;
					case EnergySurfacesDataTypeEnum.AdditionalObject:
						double area4 = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, data.AdditionalObject.AreaNetto);
						associedSpatialElement = data.AdditionalObject.ToRoomSpatialElement;
						Element l4 = data.AdditionalObject.OriginatingElement;
						_Hel = data.AdditionalObject.Hel;
						_Hpsi = data.AdditionalObject.Hpsi;
						_Hg = data.AdditionalObject.Hg;
						_Hge = data.AdditionalObject.Hge;
						break;
				}

				// The far-side temperature comes from the adjacent room's parameter, converted
				// from internal units in HVACTemperature mode. With no adjacent room it is the
				// outdoor temperature, and with an unlisted method it stays 0.
				double teta_i = 0;
				if (associedSpatialElement != null)
				{
					switch (_tetaCalculationMethod)
					{
						case TetaCalculationMethodEnum.HVACTemperature:
							double _teta_it = associedSpatialElement.GetParameterValueAsDoubleNotNullable(tetaParameterName);
							teta_i = MyUnit.CovertFromAPI(DisplayUnitType.DUT_CELSIUS, _teta_it);
							break;
						case TetaCalculationMethodEnum.Numeric:
							teta_i = associedSpatialElement.GetParameterValueAsDoubleNotNullable(tetaParameterName);
							break;
					}
				}
				else
					teta_i = _teta_et_Celcius;

				#region Hsums
				// Every coefficient adds to sumH, and sumPs gets that coefficient times its
				// driving temperature. Hel and Hpsi use the neighbour temperature, and Hg uses
				// _tetaEMCelcius.
				sumH += _Hel;
				sumPs += (_Hel * teta_i);

				sumH += _Hpsi;
				sumPs += (_Hpsi * teta_i);

				sumH += _Hg;
				sumPs += (_Hg * _tetaEMCelcius);
				// Type=Element
				sumH += _Hge;

				// Hge is weighted by the space's own current temperature minus _tetaEMDCelcius, so
				// the result depends on the value the parameter held before this call.
				var teta_e = GetTetaCelcius(space.SpatialElement, tetaParameterName) - _tetaEMDCelcius;

				sumPs += _Hge * teta_e;
				#endregion
			}
			#endregion

			MyUnit.CovertFromAPI(DisplayUnitType.DUT_CUBIC_METERS, sp.EnergyElement.AnalyticalVolume);

			double _H_v = space.GetHv();
			// Weighted mean of all driving temperatures plus the gain term. For example, sumH =
			// 10, sumPs = 150, H_v = 5, outdoor -12 and Fhg = 0 give (150 - 60 + 0) / 15 = 6. If
			// sumH + H_v is 0, the division yields NaN or infinity.
			double tetaCalculated = (sumPs + _H_v * _teta_et_Celcius + Fhg) / (sumH + _H_v);

			SpatialElement spE_ = sp.SpatialElement;

			// In HVACTemperature mode the converted value is also copied into
			// Teta_itwe_ParameterName. Numeric mode writes only tetaParameterName.
			switch (_tetaCalculationMethod)
			{
				case TetaCalculationMethodEnum.HVACTemperature:

					var _teta_it = tetaCalculated.CovertToAPI(DisplayUnitType.DUT_CELSIUS);

					spE_.SetParameterValue(tetaParameterName, _teta_it);
					spE_.SetParameterValue(Teta_itwe_ParameterName, _teta_it);

					break;
				case TetaCalculationMethodEnum.Numeric:

					spE_.SetParameterValue(tetaParameterName, tetaCalculated);
					break;
			}

			// Regenerating lets later reads of the parameter, including neighbouring spaces'
			// balances, see the new temperature.
			spE_.Document.Regenerate();

			// A cancel is reported only after the temperature has been written.
			if (Progress.WasTerminatedByUser)
				return false;
			return true;
		}
		/// <summary>
		/// Treats a group of spaces as one unheated zone: coefficients, gains and H_v of all
		/// members are pooled, and a single temperature is written to every member.
		/// </summary>
		bool RecalculateUnheatedTeta4Space(List<agaEnergyAnalysisSpace> spList, List<EnergySurfacesData> listToRoom, double Fhg, string tetaParameterName, bool calculateEnergy4Space)
		{
			// The group's gain is the sum of the members' Fi_gain and replaces the passed Fhg.
			if (UseFiGain4Unheated)
			{
				Fhg = 0;
				foreach (var sp in spList)
				{
					Fhg += sp.Fi_gain;
				}
			}

			if (calculateEnergy4Space)
			{
				foreach (var sp in spList)
				{
					agaEnergyAnalysisSpace space = sp;
					// The fourth argument here is true, unlike the single-space overload, which
					// passes false.
					CalculateEnergy4Space(ref space, true, true, true);
				}
			}


			double sumH = 0;
			double sumPs = 0;

			// Gathers the surface entries of all member spaces into one list before summing.
			List<EnergySurfacesData> listToRoom_ = new List<EnergySurfacesData>();
			foreach (var item in spList)
			{
				foreach (EnergySurfacesData data in listToRoom.Where(vv => vv.Space == item))
				{
					listToRoom_.Add(data);
				}
			}
			foreach (EnergySurfacesData data in listToRoom_)
			{
				SpatialElement associedSpatialElement = null;
				double _Hel = 0;
				double _Hpsi = 0;
				double _Hg = 0;
				double _Hge = 0;
				// Each entry's own space supplies the Hge weighting temperature below, so members
				// with different current temperatures contribute differently.
				agaEnergyAnalysisSpace sp = data.Space;
				switch (data.Type)
				{
					case EnergySurfacesDataTypeEnum.Surface:
						double area2 = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, data.Surface.AreaNetto);
						associedSpatialElement = data.Surface.ToRoomSpatialElement;
						Element l2 = data.Surface.OriginatingElement;
						_Hel = data.Surface.Hel;
						_Hpsi = data.Surface.Hpsi;
						_Hg = data.Surface.Hg;
						_Hge = data.Surface.Hge;
						break;
					case EnergySurfacesDataTypeEnum.Opening:
						double area3 = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, data.Opening.AreaNetto);
						associedSpatialElement = data.Opening.ToRoomSpatialElement;
						Element l3 = data.Opening.OriginatingElement;
						_Hel = data.Opening.Hel;
						_Hpsi = data.Opening.Hpsi;
						_Hg = data.Opening.Hg;
						_Hge = data.Opening.Hge;
						break;
					case EnergySurfacesDataTypeEnum.AdditionalObject:
						double area4 = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, data.AdditionalObject.AreaNetto);
						associedSpatialElement = data.AdditionalObject.ToRoomSpatialElement;
						Element l4 = data.AdditionalObject.OriginatingElement;
						_Hel = data.AdditionalObject.Hel;
						_Hpsi = data.AdditionalObject.Hpsi;
						_Hg = data.AdditionalObject.Hg;
						_Hge = data.AdditionalObject.Hge;
						break;
				}
				double teta_i = 0;
				if (associedSpatialElement != null)
				{
					switch (_tetaCalculationMethod)
					{
						case TetaCalculationMethodEnum.HVACTemperature:
							double _teta_it = associedSpatialElement.GetParameterValueAsDoubleNotNullable(tetaParameterName);
							teta_i = MyUnit.CovertFromAPI(DisplayUnitType.DUT_CELSIUS, _teta_it);
							break;
						case TetaCalculationMethodEnum.Numeric:
							teta_i = associedSpatialElement.GetParameterValueAsDoubleNotNullable(tetaParameterName);
							break;
					}
				}
				else
					teta_i = _teta_et_Celcius;

				#region Hsums
				// Type=Outside, Surface, Opening
				sumH += _Hel;
				sumPs += (_Hel * teta_i);

				sumH += _Hpsi;
				sumPs += (_Hpsi * teta_i);

				sumH += _Hg;
				sumPs += (_Hg * _tetaEMCelcius);
				// Type=Element

				sumH += _Hge;

				var teta_e = GetTetaCelcius(sp.SpatialElement, tetaParameterName) - _tetaEMDCelcius;

				sumPs += _Hge * teta_e;
				#endregion
			}

			// Heat capacity of element
			double _H_v = 0;
			double _Volume = 0;

			foreach (var sp in spList)
			{
				_Volume += MyUnit.CovertFromAPI(DisplayUnitType.DUT_CUBIC_METERS, sp.EnergyElement.AnalyticalVolume);
				// H_v is pooled the same way as the surface coefficients, so the equation below
				// mirrors the single-space case.
				_H_v += sp.GetHv();
			}

			// Same balance as the single-space version, applied once to the pooled sums.
			double tetaCalculated = (sumPs + _H_v * _teta_et_Celcius + Fhg) / (sumH + _H_v);

			foreach (var sp in spList)
			{
				SpatialElement spE_ = sp.SpatialElement;

				switch (_tetaCalculationMethod)
				{
					case TetaCalculationMethodEnum.HVACTemperature:

						var _teta_it = tetaCalculated.CovertToAPI(DisplayUnitType.DUT_CELSIUS);

						spE_.SetParameterValue(tetaParameterName, _teta_it);
						spE_.SetParameterValue(Teta_itwe_ParameterName, _teta_it);

						break;
					case TetaCalculationMethodEnum.Numeric:

						spE_.SetParameterValue(tetaParameterName, tetaCalculated);
						break;
				}
				// Each member is flagged as unheated after it receives the shared temperature.
				sp.IsUnheted = true;
			}
			// The document is regenerated once, after every member has been written.
			_document.RegenerateDocument();

			if (Progress.WasTerminatedByUser)
				return false;
			return true;
		}
		/// <summary>
		/// Fills the ground coefficients of an underground wall or slab surface. Other surface
		/// types and non-surface elements pass straight to the Hel check.
		/// </summary>
		private void CalculateHg(ref agaDataBase baseElement)
		{
			if (baseElement is agaEnergyAnalysisSurface surface)
			{
				switch (surface.EnergyElement.Type)
				{
					case gbXMLSurfaceType.UndergroundWall:
						CalculateHgWall(ref baseElement);
						break;
					case gbXMLSurfaceType.UndergroundSlab:
						CalculateHgFloor(ref baseElement);
						break;
				}
			}

			// A ground coefficient above 1E-3 replaces the direct external one. The balance sums
			// add both Hel and Hg, so the element would otherwise count twice.
			if (Math.Abs(baseElement.Hg) > 1E-3)
				baseElement.Hel = 0;
		}
		/// <summary>
		/// A slab whose space has no underground walls takes the walls-free path. Otherwise it
		/// takes the path that accounts for the walls.
		/// </summary>
		private void CalculateHgFloor(ref agaDataBase baseElement)
		{
			List<agaEnergyAnalysisSurface> ss = GetUndergroundWalls(baseElement as agaEnergyAnalysisSurface);
			if (ss.Count == 0)
			{
				CalculateHgFloorWithoutWalls(ref baseElement);
				return;
			}
			CalculateHgFloorWithWalls(ref baseElement);
		}
		/// <summary>
		/// Returns the surfaces of the same energy space that are underground walls under both
		/// classifications, the gbXML type and the analysis surface type. The list is empty when
		/// none match.
		/// </summary>
		public static List<agaEnergyAnalysisSurface> GetUndergroundWalls(agaEnergyAnalysisSurface sur)
		{
			List<agaEnergyAnalysisSurface> result = new List<agaEnergyAnalysisSurface>();
            var list = sur.EnergySpace
                .Surfaces.Where(item => item.EnergyElement.Type == gbXMLSurfaceType.UndergroundWall &&
                                        item.EnergyElement.SurfaceType == EnergyAnalysisSurfaceType.Underground)
                .Select(item => new {item}).ToList();

			foreach (var item in list)
			{
                result.Add(item.item);
			}
			return result;
		}
		/// <summary>
		/// If the algorithm comes back Undefined, no branch runs and the element keeps its previous
		/// values.
		/// </summary>
		private void CalculateHgFloorWithoutWalls(ref agaDataBase baseElement)
		{
			agaEnergyAnalysisSurface sur = baseElement as agaEnergyAnalysisSurface;
			List<string> warn = new List<string>();
			var algorithm = GetHgFloorAlgorithm(sur);

			switch (algorithm)
			{
				case GroundCalculationAlgorithmEnum.OnGround:
					CalculateHgFloorWithoutWallsOnGround(ref baseElement);
					break;
				case GroundCalculationAlgorithmEnum.OnGroundHorizontal:
				case GroundCalculationAlgorithmEnum.OnGroundVertical:
				case GroundCalculationAlgorithmEnum.OnGroundBoth:
					CalculateHgFloorWithoutWallsOnGroundHorizontal(ref baseElement, algorithm);
					break;

			}

		}
		/// <summary>
		/// Reads the depth, thickness and conductivity of the horizontal and vertical edge
		/// insulation from the slab's originating element.
		/// </summary>
		private GroundCalculationAlgorithmEnum GetHgFloorAlgorithm(agaEnergyAnalysisSurface sur)
		{
			try
			{
				double dh = GetDh(sur.OriginatingElement);
				double d_h = Get_d_h(sur.OriginatingElement);
				double liamda_h = GetLiamda_h(sur.OriginatingElement);

				double dv = GetDv(sur.OriginatingElement);
				double d_v = Get_d_v(sur.OriginatingElement);
				double liamda_v = GetLiamda_v(sur.OriginatingElement);

				// Each edge insulation counts only when all three of its values are non-zero.
				bool hasHorizontalInsulation = Math.Abs(dh) > 1E-6 && Math.Abs(d_h) > 1E-6 && Math.Abs(liamda_h) > 1E-6;
				bool hasVerticalInsulation = Math.Abs(dv) > 1E-6 && Math.Abs(d_v) > 1E-6 && Math.Abs(liamda_v) > 1E-6;

				if (hasHorizontalInsulation && hasVerticalInsulation)
					return GroundCalculationAlgorithmEnum.OnGroundBoth;

				if (hasHorizontalInsulation)
					return GroundCalculationAlgorithmEnum.OnGroundHorizontal;

				if (hasVerticalInsulation)
					return GroundCalculationAlgorithmEnum.OnGroundVertical;

				return GroundCalculationAlgorithmEnum.OnGround;
			}
			catch (Exception)
			{
			}
			// Reached only when reading any of the six values throws, which leaves the slab
			// uncalculated.
			return GroundCalculationAlgorithmEnum.Undefined;
		}
		/// <summary>
		/// Ground coefficients for a slab with no edge insulation. U comes from the characteristic
		/// dimension B' and the equivalent thickness dt, and both are stored on the element.
		/// </summary>
		private void CalculateHgFloorWithoutWallsOnGround(ref agaDataBase baseElement)
		{

			var sur = baseElement as agaEnergyAnalysisSurface;

			double Bprim = GetBprim(sur, false);
			double dt = Get_dt(sur, false);

			var z = _document.ProjectInformation.GetParameterValueAsDoubleNotNullable(GroundElevation_ParameterName);
			var z_ = sur.OriginatingElement.Level().Elevation;
			var uupel = sur.OriginatingElement.GetParameterValueAsDoubleNotNullable(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);

			var zDiff = (z - (z_ + uupel));
			MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, zDiff);

			double _U = GetUo(Bprim, dt);

			baseElement.U = _U;
			baseElement.dt = dt;

			double A = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, sur.AreaNetto);
			// Hg is the slab's net area in square metres times U.
			baseElement.Hg = A * _U;

			double p = GetP(sur, false);
			baseElement.P = p;
			// For example, p = 40, _liamdaGR = 2, _delta = 3 and dt = 1 give 0.37 * 40 * 2 *
			// ln(4), which is about 41.0.
			baseElement.Hge = 0.37 * p * this._liamdaGR * Math.Log(this._delta / dt + 1);
			// With A = 100 and the same values, 100 * 2 * sqrt(2 / (16 + 1)) is about 68.6. A dt
			// of 0 makes the ratios infinite.
			baseElement.Hgi = A * (this._liamdaGR / dt) * Math.Sqrt(2 / (Math.Pow(1 + this._delta / dt, 2.0) + 1));


			double teta = GetTetaCelcius(sur.EnergySpace.SpatialElement);

			// Pg combines the Hg loss from the space temperature down to _tetaEMCelcius with the
			// Hge term at _tetaEMDCelcius.
			baseElement.Pg = baseElement.Hg * (teta - this._tetaEMCelcius) + baseElement.Hge * this._tetaEMDCelcius;
		}
		/// <summary>
		/// Ground coefficients for a slab with horizontal, vertical or both kinds of edge
		/// insulation. The base U is corrected by the edge term deltaPSI spread over B'.
		/// </summary>
		private void CalculateHgFloorWithoutWallsOnGroundHorizontal(ref agaDataBase baseElement, GroundCalculationAlgorithmEnum algor)
		{
			agaEnergyAnalysisSurface sur = baseElement as agaEnergyAnalysisSurface;

			double Bprim = GetBprim(sur, false);
			double dt = Get_dt(sur, false);

			GroundCalculationAlgorithmEnum algorithm = algor;

			double U = GetUo(Bprim, dt);

			double D = 0;
			double dPrim = 0;
			double deltaPSI = 0;

			switch (algor)
			{
				case GroundCalculationAlgorithmEnum.OnGroundHorizontal:
					// The delta-psi getters also return the insulation extent D and the added
					// thickness dPrim through the ref arguments, and the Hge formula below uses
					// both.
					deltaPSI = GetDeltaPsiHorizontal(sur.OriginatingElement, dt, ref D, ref dPrim);
					break;
				case GroundCalculationAlgorithmEnum.OnGroundVertical:
					deltaPSI = GetDeltaPsiVertical(sur.OriginatingElement, dt, ref D, ref dPrim);
					break;
				case GroundCalculationAlgorithmEnum.OnGroundBoth:

					double D_horizontal = 0;
					double dPrim_horizontal = 0;
					double deltaPSI_horizontal = GetDeltaPsiHorizontal(sur.OriginatingElement, dt, ref D_horizontal, ref dPrim_horizontal);
					double UHor = U + 2 * deltaPSI_horizontal / Bprim;

					double D_vertical = 0;
					double dPrim_vertical = 0;
					double deltaPSI_vertical = GetDeltaPsiVertical(sur.OriginatingElement, dt, ref D_vertical, ref dPrim_vertical);
					double UVert = U + 2 * deltaPSI_vertical / Bprim;

					// When both insulations are present, the one with the lower corrected U is
					// used, and algorithm is set to it so that Hge uses the matching formula below. On a
					// tie, horizontal is chosen.
					if (UHor <= UVert)
					{
						deltaPSI = deltaPSI_horizontal;
						D = D_horizontal;
						dPrim = dPrim_horizontal;
						algorithm = GroundCalculationAlgorithmEnum.OnGroundHorizontal;
					}
					else
					{
						deltaPSI = deltaPSI_vertical;
						D = D_vertical;
						dPrim = dPrim_vertical;
						algorithm = GroundCalculationAlgorithmEnum.OnGroundVertical;
					}

					break;
			}

			// For example, U = 0.4, deltaPSI = -0.1 and B' = 5 give 0.4 - 0.04 = 0.36.
			double _U = U + 2 * deltaPSI / Bprim;

			baseElement.U = _U;
			baseElement.dt = dt;

			double A = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, sur.AreaNetto);
			double p = GetP(sur, false);

			// The same edge term is also added along the perimeter. With A = 100 and p = 40, the
			// example above gives 36 - 4 = 32.
			baseElement.Hg = A * _U + p * deltaPSI;
			baseElement.P = p;
			// If algorithm matches neither case, Hge keeps the value it already had.
			switch (algorithm)
			{
				// With D = 0 both exponentials equal 1, and Hge reduces to the uninsulated form.
				// With D = 1.5 and _delta = 3, the plain term keeps weight Exp(-0.5), about 0.61,
				// for horizontal insulation and Exp(-1), about 0.37, for vertical.
				case GroundCalculationAlgorithmEnum.OnGroundHorizontal:
					// The horizontal formula uses Exp(-D/delta), while the vertical one uses
					// Exp(-2*D/delta); the two formulas are kept separate to match each insulation
					// type.
					baseElement.Hge = 0.37 * p * _liamdaGR * ((1 - Math.Exp(-D / _delta)) * Math.Log(_delta / (dt + dPrim) + 1) + Math.Exp(-D / _delta) * Math.Log(_delta / dt + 1));
					break;
				case GroundCalculationAlgorithmEnum.OnGroundVertical:
					baseElement.Hge = 0.37 * p * _liamdaGR * ((1 - Math.Exp(-2 * D / _delta)) * Math.Log(_delta / (dt + dPrim) + 1) + Math.Exp(-2 * D / _delta) * Math.Log(_delta / dt + 1));
					break;
			}
			// Hgi uses only dt, not the insulation values, so it matches the uninsulated formula.
			baseElement.Hgi = A * (this._liamdaGR / dt) * Math.Sqrt(2 / (Math.Pow(1 + this._delta / dt, 2.0) + 1));

			double teta = GetTetaCelcius(sur.EnergySpace.SpatialElement);
			// Pg is built as in the uninsulated case, but from the corrected Hg and the
			// insulation-aware Hge.
			baseElement.Pg = baseElement.Hg * (teta - this._tetaEMCelcius) + baseElement.Hge * this._tetaEMDCelcius;
		}
	}
}
