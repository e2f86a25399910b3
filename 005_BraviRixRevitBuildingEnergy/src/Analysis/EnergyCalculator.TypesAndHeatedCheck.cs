/*
 * Decides whether a room's space counts as heated, records each answer through Set_WarmSpace, and
 * declares small types the energy calculator uses. IsHeated resolves a spatial element to its
 * analysis space, clears the visited set and starts IsHeated1, which walks across interior walls
 * into neighbouring spaces recursively. A space is heated when Get_HeatedSpace says so. It is
 * unheated when an exterior or underground wall has no room behind it, or when an interior wall
 * leads nowhere or to an unheated space. CalculateEnergy1 separately passes each selected Room to
 * GetSpace.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using BraviRix.Revit.BuildingEnergy.Analysis.EnergyData;

namespace BraviRix.Revit.BuildingEnergy.Analysis
{
public partial class EnergyCalculator
{
   /// <summary>
   /// Carries one space together with a surface, opening or additional object, plus two enum tags;
   /// the parameterless constructor leaves the references null and both enums at their zero member,
   /// Undefined.
   /// </summary>
   private class EnergySurfacesData
   {
      public agaEnergyAnalysisSpace Space;
      public agaEnergyAnalysisSurface Surface;
      public agaEnergyAnalysisOpening Opening;
      public agaEnergyAnalysisAdditionalObject AdditionalObject;
      public ToRoomTypeEnum ToRoomType;
      public EnergySurfacesDataTypeEnum Type;

      public EnergySurfacesData()
      {
      }

      public EnergySurfacesData(agaEnergyAnalysisSpace Space, agaEnergyAnalysisSurface Surface, agaEnergyAnalysisOpening Opening, agaEnergyAnalysisAdditionalObject AdditionalObject, ToRoomTypeEnum ToRoomType, EnergySurfacesDataTypeEnum Type)
      {
         this.Space = Space;
         this.Surface = Surface;
         this.Opening = Opening;
         this.AdditionalObject = AdditionalObject;
         this.ToRoomType = ToRoomType;
         this.Type = Type;
      }
   }
   private enum EnergySurfacesDataTypeEnum
   {
      Surface = 1,
      Opening = 2,
      AdditionalObject = 3,
      Undefined = 0
   }
   public enum CalculationAlgorithmEnum
   {
      Undefined,
      HeatingPower,
      Energy
   }

   public enum TetaCalculationMethodEnum
   {
      Undefined,
      HVACTemperature,
      Numeric
   }

   private enum ToRoomTypeEnum
   {
      Undefined,
      External,
      Heated,
      UnHeated
   }

   private enum GroundCalculationAlgorithmEnum
   {
      Undefined,
      OnGround,
      OnGroundHorizontal,
      OnGroundVertical,
      OnGroundBoth
   }

   #region aux-Heated
   /// <summary>
   /// The spaces IsHeated1 has reached since IsHeated started the check.
   /// </summary>
   private readonly System.Collections.Generic.HashSet<agaEnergyAnalysisSpace> _isHeatedVisited = new System.Collections.Generic.HashSet<agaEnergyAnalysisSpace>();

   /// <summary>
   /// Returns false as soon as one rule fails, setting the space's warm flag first. ret starts
   /// false and turns true only inside the interior-wall loop, so a space that is not flagged
   /// heated and has no interior walls is unheated. Example: A and B share an interior wall,
   /// neither is flagged, and neither has outside walls. A reaches B, B reaches A again and gets
   /// true, so B and then A are heated.
   /// </summary>
   private bool IsHeated1(agaEnergyAnalysisSpace space)
   {
      // An unheated answer ends the whole check at once, so a space reached again is heated or
      // still being checked, and leaves the answer to the other walls; rooms in a ring end.
      if (!_isHeatedVisited.Add(space))
         return true;

      var ret = false;
      var spatialElement = space.SpatialElement;

      if (Get_HeatedSpace(spatialElement))
      {
         ret = true;
         Set_WarmSpace(spatialElement, ret);
         return ret;
      }

      // Any exterior wall with no room behind it makes the space unheated; the projection does not
      // change the count.
      if ((from item in space.Surfaces.Where(item => item.EnergyElement.SurfaceType == EnergyAnalysisSurfaceType.ExteriorWall && item.EnergyElement.Type == gbXMLSurfaceType.ExteriorWall && item.ToRoomSpatialElement == null) select new {item.EnergyElement.SurfaceType, item.EnergyElement.Type, item.ToRoomSpatialElement, item}).Count() > 0)
      {
         ret = false;
         Set_WarmSpace(spatialElement, ret);
         return ret;
      }


      if ((from item in space.Surfaces.Where(item => item.EnergyElement.SurfaceType == EnergyAnalysisSurfaceType.Underground && item.EnergyElement.Type == gbXMLSurfaceType.UndergroundWall && item.ToRoomSpatialElement == null) select new {item.EnergyElement.SurfaceType, item.EnergyElement.Type, item.ToRoomSpatialElement, item}).Count() > 0)
      {
         ret = false;
         Set_WarmSpace(spatialElement, ret);
         return ret;
      }

      foreach (var surfaceData in from item in space.Surfaces.Where(item => item.EnergyElement.SurfaceType == EnergyAnalysisSurfaceType.InteriorWall && item.EnergyElement.Type == gbXMLSurfaceType.InteriorWall) select new {item.EnergyElement.SurfaceType, item.EnergyElement.Type, item.ToRoomSpatialElement, item})
      {
         ret = true;
         if (surfaceData.ToRoomSpatialElement == null)
         {
            ret = false;
            Set_WarmSpace(spatialElement, ret);
            return ret;
         }

         // A neighbour that has no analysis space counts as unheated.
         var rm = GetEnergyAnalysisSpace(surfaceData.ToRoomSpatialElement);

         if (rm == null)
         {
            ret = false;
            Set_WarmSpace(spatialElement, ret);
            return ret;
         }

         if (!IsHeated1(rm))
         {
            ret = false;
            Set_WarmSpace(spatialElement, ret);
            return ret;
         }
      }

      Set_WarmSpace(spatialElement, ret);
      return ret;
   }


   /// <summary>
   /// Entry point of the check; any exception ends it with false, and no warm flag is written.
   /// </summary>
   private bool IsHeated(SpatialElement spatialElement)
   {
      try
      {
         var ret = true;

         if (spatialElement == null)
         {
            ret = false;
            Set_WarmSpace(spatialElement, ret);
            return ret;
         }

         var spq = GetEnergyAnalysisSpace(spatialElement);

         if (spq == null)
         {
            ret = false;
            Set_WarmSpace(spatialElement, ret);
            return ret;
         }

         // Cleared for each check so that spaces from an earlier check are not taken as heated
         // when reached again.
         _isHeatedVisited.Clear();
         if (!IsHeated1(spq))
         {
            ret = false;
            Set_WarmSpace(spatialElement, ret);
            return ret;
         }

         Set_WarmSpace(spatialElement, ret);
         return ret;
      }
      catch (Exception)
      {
      }


      return false;
   }
   #endregion


   public void CalculateEnergy1()
   {
      var list = BraviRix.ElementUtils.SelectionUtils.GetSelectionElements(_uiApp.ActiveUIDocument);

      if (BraviRix.Utilities.CollectionUtils.IsNullOrEmptyIList(list))
         return;

      // Elements that are not Rooms are skipped; a null or empty selection has already returned
      // before this loop.
      foreach (var room in from item in list let rm = item as Autodesk.Revit.DB.Architecture.Room where rm != null select rm)
      {
         GetSpace(room);
      }
   }
}
}
