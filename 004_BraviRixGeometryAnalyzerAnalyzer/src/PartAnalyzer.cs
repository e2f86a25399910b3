/*
 * Derives a Revit part's profile from its front face, which is chosen by the frame vector's
 * normal; every method finds that face the same way and differs only in the form of its result.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Autodesk.Revit.DB;
using BraviRix.Geometry;
using BraviRix.Geometry.DataClasses;
using BraviRix.ElementUtils.ElementUtilityMethods;
using BraviRix.ElementUtils.PartUtilities;
using BraviRix.GeometryAnalyzer.ValueObjects;

namespace BraviRix.GeometryAnalyzer.Analyzers
{
   public static class PartAnalyzer
   {
      /// <summary>
      /// gets the profile curve model of the front face of a part
      /// </summary>
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      public static ProfileCurveModel GetPartProfileCurveModel(Part part, FrameVectorBase fv)
      {
         // fv must be non-null because its members are read directly; fv.LeftToRight and
         // fv.BottomToTop set the model's orientation.
         return ProfileCurveUtils.GetFaceProfileModel(
            PartUtilities.GetPartFrontFace(fv.Normal, part), fv.LeftToRight, fv.BottomToTop, true);
      }

      public static List<Curve> GetPartProfile(Part part, FrameVectorBase fv)
      {
         // Delegates to the CurveArray method, so both overloads return the same outer loop.
         return GetPartOuterEdgeLoopCurveArray(part, fv).ToList();
      }

      public static List<Curve> GetPartProfile(Part part, FrameVectorBase fv,
         out List<List<Curve>> innerLoops)
      {
         var face = PartUtilities
            .GetPartFrontFace(fv.Normal, part);
         var outerLoop = BaseProfileManager.CalculateProfileFromFace(face);

         // Inner loops come from the same face as the outer loop, so both rest on one face lookup.
         innerLoops = BaseProfileManager.CalculateInnerLoopsFromFace(face);
         return outerLoop.ToList();
      }
      public static CurveArray GetPartOuterEdgeLoopCurveArray(Part part, FrameVectorBase fv)
      {
         var frontFace = PartUtilities
            .GetPartFrontFace(fv.Normal, part);
         return BaseProfileManager.CalculateProfileFromFace(frontFace);
      }
   }
}
