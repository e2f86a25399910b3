/*
 * Opens part 500 of the sample model and checks the profile PartAnalyzer takes from the face a
 * frame looks at. It covers the outer loop, the inner loops of openings, and the curve model form,
 * from the front and then from the back.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BraviRix.Geometry.DataClasses;
using BraviRix.GeometryAnalyzer.Analyzers;
using Xunit;

namespace BuildingEnergy.Tests
{
    public class PartAnalyzerTests
    {
        /// <summary>
        /// One metre in Revit's internal length units, so that lengths can be compared in metres.
        /// </summary>
        private static readonly double Metre = UnitUtils.ConvertToInternalUnits(1, DisplayUnitType.DUT_METERS);

        [Fact]
        public void PartProfileIsTheOutlineOfTheFaceTheFrameLooksAt()
        {
            var part = (Part)ModelFile.Open(TestSupport.Model("SampleModel.xml")).GetElement(new ElementId(500));
            var front = new FrameVectorBase { Normal = new XYZ(0, -1, 0), LeftToRight = XYZ.BasisX, BottomToTop = XYZ.BasisZ };

            List<Curve> outline = PartAnalyzer.GetPartProfile(part, front, out List<List<Curve>> openings);
            // The outline curves total 6 m and the single opening totals 2 m.
            Assert.Equal(6 * Metre, outline.Sum(c => c.Length), 6);
            Assert.Equal(2 * Metre, openings.Single().Sum(c => c.Length), 6);
            // The overload without openings returns the four outline curves.
            Assert.Equal(4, PartAnalyzer.GetPartProfile(part, front).Count);

            ProfileCurveModel model = PartAnalyzer.GetPartProfileCurveModel(part, front);
            Assert.Equal(2 * Metre, model.OuterLoop.Max(c => c.GetEndPoint(0).X), 6);
            Assert.Equal(1 * Metre, model.OuterLoop.Max(c => c.GetEndPoint(0).Y), 6);
            Assert.Single(model.InnerLoops);

            // Seen along +Y from the back, the face has no openings.
            var back = new FrameVectorBase { Normal = new XYZ(0, 1, 0), LeftToRight = XYZ.BasisX, BottomToTop = XYZ.BasisZ };
            PartAnalyzer.GetPartProfile(part, back, out openings);
            Assert.Empty(openings);
        }
    }
}
