/*
 * Derives the ground-related quantities for energy-analysis surfaces: equivalent thicknesses, a
 * characteristic dimension B' from net area and perimeter, and each element's heat capacity Cm and
 * area Am. It also gives each element's heat flows from a temperature difference. Geometry and
 * U-values come from the surface's own energy space, and widths, areas and temperatures are
 * converted from Revit internal units through MyUnit before use. Cm is taken from a ki or ke type
 * parameter. For interior walls, the side is chosen by probing the room or space a wall-width away
 * from the wall centroid. CalculateP needs Hel and Hpsi already set on the element.
 */
using System;
using System.Linq;
using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using BraviRix.Revit.BuildingEnergy;
using BraviRix.UI;
using BraviRix.Revit.Extentions.Utilities;
using BraviRix.Revit.Extentions.Dialogs;
using BraviRix.Revit.UnitUtilities;
using BraviRix.Revit.Extentions.Common;
using BraviRix.Revit.BuildingEnergy.Resources;
using BraviRix.Revit.BuildingEnergy.Analysis.EnergyData;
using BraviRix.ElementUtils;
using BraviRix.Geometry;
namespace BraviRix.Revit.BuildingEnergy.Analysis
{
    public partial class EnergyCalculator//ФункцияРасчетБилдинЕнержи
    {
        #region Methods

        /// <summary>
        /// Returns a wall width in meters plus _liamdaGR / U. For an underground wall, the width is
        /// its own and U is the highest U-value among the space's underground slabs with
        /// orientation "B". For a floor, the width comes from the narrowest qualifying wall in the
        /// same space. Example: w = 0.3 m, _liamdaGR = 2.0, U = 0.5 gives 0.3 + 2.0 * 2 = 4.3.
        /// </summary>
        private double Get_dt(EnergyData.agaEnergyAnalysisSurface sur, bool underground)
        {
            // w stays 0 when no wall qualifies, so the result is then only the _liamdaGR / U term.
            double w = 0;
            double U_u = 0;
            //определяне дебелина на стената до сградата, ако това е външна стена
            if (underground == true)
            {
                Wall wall = sur.OriginatingElement as Wall;
                if (wall != null)
                {
                    w = wall.Width;
                    //Get U-value of the envelope between the buildinng and underground (we need wall or slab type as input)
                    var firstOrdered = from d in sur.EnergySpace.Surfaces.Select(item => new { item, Uv = GetUvalue(item) })
                                       where d.item.EnergyElement.Type == gbXMLSurfaceType.UndergroundSlab && d.item.Orientation == "B"
                                       orderby d.Uv descending
                                       select new { d.item, d.Uv };
                    // With no underground slab of orientation "B" in the space, the wall falls
                    // back to its own U-value.
                    if (firstOrdered.Count() == 0)
                    {
                        U_u = GetUvalue(sur);
                    }
                    else
                    {
                        U_u = firstOrdered.First().Uv;
                    }
                }//if
                else if (sur.OriginatingElement is Floor)
                {
                    //Get (the bottom level 1.5m or more) W of the first Wall or Df :=   Di + 0.5*Dw
                    var firstOrdered_W_of = from d in sur.EnergySpace.Surfaces.Select(item => new { item, wall = item.OriginatingElement as Wall }).Select(d => new { d, width = d.wall == null ? 0 : d.wall.Width })
                                            where d.d.item.EnergyElement.Type == gbXMLSurfaceType.UndergroundWall && d.d.wall != null
                                            orderby d.width//ascending
                                            select new { d.d.item, d.width };
                    // Ordering is ascending by width, so First() is the narrowest underground
                    // wall, not the first one met. With no underground walls the thickness term is
                    // 0.
                    if (firstOrdered_W_of.Count() == 0)
                    {
                        w = 0;
                    }
                    else
                    {
                        w = firstOrdered_W_of.First().width;
                    }
                    //Get U-value of the envelope between the buildinng and adjecyated building or ground :=  u (we need slab or floor type as input)
                    U_u = GetUvalue(sur);
                }//else floor
            }
            else
            {
                // Above ground only floors get a width, taken from the narrowest wall that is both
                // an ExteriorWall surface type and an ExteriorWall gbXML type.
                if (sur.OriginatingElement is Floor)
                {
                    //Get (the bottom level 1.5m or more) W of the first Wall or Df :=   Di + 0.5*Dw
                    var firstOrdered_W_of = from d in sur.EnergySpace.Surfaces.Select(item => new { item, wall = item.OriginatingElement as Wall }).Select(d => new { d, width = d.wall == null ? 0 : d.wall.Width })
                                            where d.d.wall != null && d.d.item.EnergyElement.SurfaceType == EnergyAnalysisSurfaceType.ExteriorWall && d.d.item.EnergyElement.Type == gbXMLSurfaceType.ExteriorWall
                                            orderby d.width
                                            select new { d.d.item, d.width };

                    if (firstOrdered_W_of.Count() == 0)
                    {
                        w = 0;
                    }
                    else
                    {
                        w = firstOrdered_W_of.First().width;
                    }
                    U_u = GetUvalue(sur);
                }
            }//else
            // Only w is converted from Revit internal length units to meters; _liamdaGR and U_u
            // are used as they are.
            double x = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, w) + _liamdaGR * (1 / U_u);
            return x;
        }//Get_dt

        /// <summary>
        /// Same resistance term as Get_dt but with no wall thickness added, e.g. _liamdaGR = 2.0
        /// and U = 0.4 give 5.0.
        /// </summary>
        private double Get_dw(EnergyData.agaEnergyAnalysisSurface sur)
        {
            double U_u = GetUvalue(sur);
            double x = _liamdaGR * (1 / U_u);
            return x;
        }

        /// <summary>
        /// Shorthand for the underground perimeter rule.
        /// </summary>
        private double GetBprim(EnergyData.agaEnergyAnalysisSurface sur)
        {
            return GetBprim(sur, true);
        }

        /// <summary>
        /// B' is the net area in square meters divided by half the perimeter P in meters. For
        /// example, 100 m² with P = 40 m gives 100 / 20 = 5.
        /// </summary>
        private double GetBprim(EnergyData.agaEnergyAnalysisSurface sur,bool undeground)
        {
            //left
            double P = GetP(sur, undeground);
            // AreaNetto is converted from internal units to square meters so that it matches the
            // meter perimeter from GetP.
            double left = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, sur.AreaNetto);
            //right 
            return left / (0.5 * P);
        }

        /// <summary>
        /// Shorthand for the underground perimeter rule.
        /// </summary>
        private double GetP(EnergyData.agaEnergyAnalysisSurface sur)
        {
            return GetP(sur, true);
        }

        /// <summary>
        /// Builds the exposed perimeter by summing Width over the space's surfaces. In underground
        /// mode it takes only underground walls with exposure "U"; otherwise it takes every surface
        /// with exposure "E", whatever its type.
        /// </summary>
        private double GetP(EnergyData.agaEnergyAnalysisSurface sur, bool undeground)
        {

            double p = 0;
            if (undeground)
            {
                foreach (var Wall in from item in sur.EnergySpace.Surfaces
                                     where item.EnergyElement.Type == gbXMLSurfaceType.UndergroundWall
                                     select new { item })
                {
                    if (Wall.item.Exposure == "U")
                    {
                        p += Wall.item.Width;
                    }
                }
            }
            else
            {
                foreach (var Wall in from item in sur.EnergySpace.Surfaces
                                     select new { item })
                {
                    if (Wall.item.Exposure == "E")
                    {
                        p += Wall.item.Width;
                    }
                }
            }

            // A sum that is effectively zero means no surface matched, so the perimeter of this
            // surface's own polyloop is used instead. The threshold is checked before the unit
            // conversion.
            if (Math.Abs(p) < .001)
            {
                p = PolyLoopUtils.GetPerimeter(sur.EnergyElement.GetPolyloop());
            }
            // The sum or polyloop perimeter is converted to meters only here, once, at the end.
            return MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, p);
        }

        /// <summary>
        /// Picks the heat-capacity coefficient k from the element type's ki or ke parameter. It
        /// sets k, Cm = k * net area, and Am on the passed element. Any exception is swallowed,
        /// leaving the element's fields as they were.
        /// </summary>
        private void CalculateCm(SpatialElement room, ref EnergyData.agaDataBase baseElement)
        {
            try
            {
                // Additional objects get no Cm values at all, and their fields are left untouched.
                if (baseElement is agaEnergyAnalysisAdditionalObject)
                {
                    return;
                }
                // k stays 0 for any type code other than F, R or W, or when no rule matches. That
                // gives Cm = 0 and leaves Am unset.
                double k = 0;
                Element revitAPIObject = baseElement.OriginatingElement;
                if (revitAPIObject != null)
                {
                    // Both parameters are read from the element type, not the instance, so all
                    // instances of a type share k.
                    Element revitTypeObject = ElementInfoUtils.GetObjectTypeAsElement(revitAPIObject);
                    if (revitTypeObject != null)
                    {
                        switch (baseElement.Type)
                        {
                            // For floors, orientation "T" takes ki and "B" takes ke. Any other
                            // orientation leaves k at 0.
                            case "F":
                                if (baseElement.Orientation == "T")
                                {
                                    k = ParameterUtils.GetParameterValueAsDoubleNotNullable(revitTypeObject, EnergyParametersConstantsBE.ki_ParameterName);
                                }
                                else if (baseElement.Orientation == "B")
                                {
                                    k = ParameterUtils.GetParameterValueAsDoubleNotNullable(revitTypeObject, EnergyParametersConstantsBE.ke_ParameterName);
                                }
                                break;
                            case "R":
                                k = ParameterUtils.GetParameterValueAsDoubleNotNullable(revitTypeObject, EnergyParametersConstantsBE.ki_ParameterName);
                                break;
                            // Walls with exposure "E" or "U" always use ki. Exposure "I" needs the
                            // side test below to choose between ki and ke.
                            case "W":
                                if (baseElement.Exposure == "E" || baseElement.Exposure == "U")
                                {
                                    k = ParameterUtils.GetParameterValueAsDoubleNotNullable(revitTypeObject, EnergyParametersConstantsBE.ki_ParameterName);
                                }
                                else if (baseElement.Exposure == "I")
                                {
                                    // Only surfaces can run the side test. Other "I" elements keep
                                    // k = 0.
                                    agaEnergyAnalysisSurface agaEnergyAnalysisSurface = baseElement as agaEnergyAnalysisSurface;
                                    if (agaEnergyAnalysisSurface != null)
                                    {
                                        Wall wall = revitAPIObject as Wall;
                                        if (wall == null)
                                        {
                                            // Returns before k, Cm and Am are written, so a
                                            // non-Wall element keeps its previous values.
                                            return;
                                        }
                                        // The test point sits one wall width from the surface
                                        // centroid along the wall's normalized orientation. That
                                        // puts it just past the wall's thickness on that side.
                                        XYZ normWall = wall.Orientation.Normalize();
                                        bool isReversWall = false;
                                        Polyloop wallPolyloop = agaEnergyAnalysisSurface.EnergyElement.GetPolyloop();
                                        double wallWidth = wall.Width;
                                        XYZ pointTestVersus1 = wallPolyloop.Centroid + normWall * wallWidth;
                                        Phase wallPhase = PhaseUtils.GetPhase(revitAPIObject);
                                        SpatialElement tspatialElement = GetSpatialElementAtPoint(pointTestVersus1, wallPhase);
                                        // With no room or space on the orientation side, the point
                                        // is mirrored to the opposite side and the result is
                                        // flagged as reversed.
                                        if (tspatialElement == null)
                                        {
                                            pointTestVersus1 = wallPolyloop.Centroid + normWall * wallWidth * -1;
                                            tspatialElement = GetSpatialElementAtPoint(pointTestVersus1, wallPhase);
                                            isReversWall = true;
                                        }
                                        // If neither side hits a room or space, k stays 0.
                                        if (tspatialElement != null)
                                        {
                                            // On the reversed side, a match with the adjoining
                                            // room means this room is on the external side, so ke
                                            // is used. A match with this room gives ki, whether or
                                            // not an adjoining room is set.
                                            if (isReversWall)
                                            {
                                                if (agaEnergyAnalysisSurface.ToRoomSpatialElement != null)
                                                {
                                                    if (tspatialElement.UniqueId == agaEnergyAnalysisSurface.ToRoomSpatialElement.UniqueId)
                                                    {
                                                        k = ParameterUtils.GetParameterValueAsDoubleNotNullable(revitTypeObject, EnergyParametersConstantsBE.ke_ParameterName);
                                                    }
                                                    else if (tspatialElement.UniqueId == room.UniqueId)
                                                    {
                                                        k = ParameterUtils.GetParameterValueAsDoubleNotNullable(revitTypeObject, EnergyParametersConstantsBE.ki_ParameterName);
                                                    }
                                                }
                                                else
                                                {
                                                    if (tspatialElement.UniqueId == room.UniqueId)
                                                    {
                                                        k = ParameterUtils.GetParameterValueAsDoubleNotNullable(revitTypeObject, EnergyParametersConstantsBE.ki_ParameterName);
                                                    }
                                                    else if (agaEnergyAnalysisSurface.ToRoomSpatialElement != null && tspatialElement.UniqueId == agaEnergyAnalysisSurface.ToRoomSpatialElement.UniqueId)
                                                    {
                                                        k = ParameterUtils.GetParameterValueAsDoubleNotNullable(revitTypeObject, EnergyParametersConstantsBE.ki_ParameterName);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // On the orientation side, finding this room itself
                                                // means ke is used. Finding the adjoining room means
                                                // ki is used.
                                                if (tspatialElement.UniqueId == room.UniqueId)
                                                {
                                                    k = ParameterUtils.GetParameterValueAsDoubleNotNullable(revitTypeObject, EnergyParametersConstantsBE.ke_ParameterName);
                                                }
                                                else if (agaEnergyAnalysisSurface.ToRoomSpatialElement != null && tspatialElement.UniqueId == agaEnergyAnalysisSurface.ToRoomSpatialElement.UniqueId)
                                                {
                                                    k = ParameterUtils.GetParameterValueAsDoubleNotNullable(revitTypeObject, EnergyParametersConstantsBE.ki_ParameterName);
                                                }
                                            }

                                        }
                                    }
                                }
                                break;
                        }
                        // Area is converted to square meters, so Cm is in k units per square meter
                        // times m².
                        double areaNetto = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, baseElement.AreaNetto);
                        baseElement.k = k;
                        baseElement.Cm = k * areaNetto;
                        // The guard avoids division by zero. Algebraically Am equals the net area:
                        // k = 10 and A = 20 give Cm = 200 and Am = 40000 / (20 * 100) = 20.
                        if (Math.Abs(k) > 0.0001)
                        {
                            baseElement.Am = Math.Pow(baseElement.Cm, 2) / (areaNetto * Math.Pow(k, 2));
                        }
                    }
                }
            }
            catch (System.Exception e)
            {

            }
        }//calculateCm

        /// <summary>
        /// Returns the MEP space at the point when the application supports MEP, otherwise the
        /// architectural room. It returns null when nothing is found or a Revit call throws.
        /// </summary>
        private SpatialElement GetSpatialElementAtPoint(XYZ point, Phase phase)
        {
            try
            {
                SpatialElement spatialElement = null;
                if (GlobalErrorHandler.IsApplicationMepSupported(_uiApp.Application))
                {
                    spatialElement = _document.GetSpaceAtPoint(point, phase);
                }
                else
                {
                    spatialElement = _document.GetRoomAtPoint(point, phase);
                }
                return spatialElement;
            }
            catch (System.Exception e)
            {

            }
            return null;
        }

        /// <summary>
        /// Heat flows are the element's Hel and Hpsi times the temperature difference. For example,
        /// Hel = 5 and dt = 30 give Pel = 150. Both H values must be set before this runs.
        /// </summary>
        private void CalculateP(SpatialElement room, ref EnergyData.agaDataBase baseElement)
        {
            double tempDiff = GetTemperatureDiference_2spaceElement_or_teta_et_Celcius(room, baseElement);
            baseElement.Pel = baseElement.Hel * tempDiff;
            baseElement.Ppsi = baseElement.Hpsi * tempDiff;
        }

        /// <summary>
        /// Gives the room temperature minus either the external design temperature or the adjoining
        /// room's temperature, all in Celsius. Example: 20 - (-10) = 30.
        /// </summary>
        private double GetTemperatureDiference_2spaceElement_or_teta_et_Celcius(SpatialElement se, EnergyData.agaDataBase baseElement)
        {
            double teta_int = GetTetaCelcius(se);
            double dt = 0;
            // With no adjoining room, the element counts as facing outside and _teta_et_Celcius is
            // the reference.
            if (baseElement.ToRoomSpatialElement == null)
            {
                dt = teta_int - _teta_et_Celcius;
            }
            else
            {
                double teta_int2 = GetTetaCelcius(baseElement.ToRoomSpatialElement);
                dt = teta_int - teta_int2;
            }
            return dt;
        }
        /// <summary>
        /// Reads the internal temperature of a room or space according to _tetaCalculationMethod.
        /// Any other method value returns 0, which silently zeroes the later difference terms.
        /// </summary>
        private double GetTetaCelcius(SpatialElement element)
        {
            double tetaCelcius = 0;
            switch (_tetaCalculationMethod)
            {
                // The HVAC parameter holds a value in Revit internal temperature units, so it is
                // converted to Celsius.
                case TetaCalculationMethodEnum.HVACTemperature:
                    double tetaInternal = ParameterUtils.GetParameterValueAsDoubleNotNullable(element, EnergyParametersConstantsBE.Teta_it_ParameterName);
                    tetaCelcius = MyUnit.CovertFromAPI(DisplayUnitType.DUT_CELSIUS, tetaInternal);
                    break;
                // The numeric parameter is taken to be already in Celsius and is used unchanged.
                case TetaCalculationMethodEnum.Numeric:
                    tetaCelcius = ParameterUtils.GetParameterValueAsDoubleNotNullable(element, EnergyParametersConstantsBE.InternalTemperatureNumeric_ParameterName);
                    break;
                default:
                    break;
            }//switch
            return tetaCelcius;
        }

        /// <summary>
        /// Same method switch as the overload above, but for any element and a parameter name
        /// chosen by the caller.
        /// </summary>
        private double GetTetaCelcius(Element element, string parameterName)
        {
            double tetaCelcius = 0;
            switch (_tetaCalculationMethod)
            {
                case TetaCalculationMethodEnum.HVACTemperature:
                    double tetaInternal = ParameterUtils.GetParameterValueAsDoubleNotNullable(element, parameterName);
                    tetaCelcius = MyUnit.CovertFromAPI(DisplayUnitType.DUT_CELSIUS, tetaInternal);
                    break;
                case TetaCalculationMethodEnum.Numeric:
                    tetaCelcius = ParameterUtils.GetParameterValueAsDoubleNotNullable(element, parameterName);
                    break;
                default:
                    break;
            }//switch
            return tetaCelcius;
        }
        #endregion
    }





}
