/*
 * Exercises element-level helpers against an in-memory Revit model loaded from an XML sample: a
 * provider of all elements of a class, a host/inserted pair store, a line comparer, the virtual
 * grid type lookup, grouping by space, a failure preprocessor and a debug drawing command. Tests
 * that need a document open it anew through Model or the sample host. Add is the shared step that
 * puts an element into the document before attaching its text parameters.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using BraviRix.Common.ValueProviders.Implementations.ElementValues;
using BraviRix.ElementExtentions.StorageClasses;
using BraviRix.Geometry;
using BraviRix.Revit.Extentions.Forms;
using BraviRix.Revit.Extentions.InsertElements.VirtualGrid;
using Xunit;

namespace BuildingEnergy.Tests
{
    public class ElementLayerTests
    {
        /// <summary>
        /// Opens SampleModel.xml; the provider test relies on its walls having ids 100 to 105 and
        /// on it having no ceilings.
        /// </summary>
        private static Document Model()
        {
            return ModelFile.Open(TestSupport.Model("SampleModel.xml"));
        }

        /// <summary>
        /// Adds the element to the document first and only then attaches each name/value pair as a
        /// text parameter, so the element is already in the document when its parameters are
        /// created. With no pairs it is only added. It returns the same element so callers can
        /// assign it directly.
        /// </summary>
        private static T Add<T>(Document doc, T element, params (string name, string value)[] texts) where T : Element
        {
            doc.Add(element);
            foreach (var t in texts) element.AddParameter(new InternalDefinition(t.name, ParameterType.Text), StorageType.String, DisplayUnitType.DUT_GENERAL, t.value);
            return element;
        }

        [Fact]
        public void ProviderGivesEveryElementOfTheClass()
        {
            var doc = Model();
            var walls = new ElementsProviderOfType(typeof(Wall)).Provide(doc);
            // Assert.Equal compares sequences, so the provider must also yield the walls in this
            // id order.
            Assert.Equal(new[] { 100, 101, 102, 103, 104, 105 }, walls.Select(w => w.Id.IntegerValue));
            // A class with no instances in the model gives an empty result rather than null, since
            // Assert.Empty would fail on null.
            Assert.Empty(new ElementsProviderOfType(typeof(Ceiling)).Provide(doc));
        }

        [Fact]
        public void InsertedElementDataDeletesOnlyTheFirstPairOfTheInsertedElement()
        {
            var doc = Model();
            var host = doc.GetElement(new ElementId(100));
            var inserted = Add(doc, new FamilyInstance());
            var data = new InsertedElementData();
            data.AddItem(host, inserted);
            data.AddItem(doc.ProjectInformation, inserted);
            // Setting Items to null shows that AddItem starts a new list when there is none
            // instead of failing; the two pairs added before are dropped.
            data.Items = null;
            data.AddItem(host, inserted);
            data.AddItem(doc.ProjectInformation, inserted);
            // Both pairs share the inserted element, and Delete removes only the first match, the
            // host pair, leaving the project information pair.
            data.Delete(inserted);
            Assert.Same(doc.ProjectInformation, data.Items.Single().RelatedElement);
        }

        [Fact]
        public void LineComparerMergesLinesWithTheSameEndsInEitherOrder()
        {
            XYZ a = new XYZ(0, 0, 0), b = new XYZ(1, 2, 0);
            // The first two lines have equal ends built as separate XYZ instances, and the third
            // runs from b back to a; the comparer treats all three as one line.
            var lines = new[] { Line.CreateBound(a, b), Line.CreateBound(new XYZ(0, 0, 0), new XYZ(1, 2, 0)), Line.CreateBound(b, a) };
            Assert.Single(lines.Distinct(new LineComparer()));
            // The added line differs from the others only in one end's Z, by 1, so it stays
            // distinct: three equal lines plus it give a count of 2.
            Assert.Equal(2, lines.Concat(new[] { Line.CreateBound(a, new XYZ(1, 2, 1)) }).Distinct(new LineComparer()).Count());
        }

        [Fact]
        public void GridTypeIsReadFromTheTypeParametersAndFallsBackToReturn()
        {
            var doc = Model();
            // Local helper that makes a family symbol carrying one text parameter with the given
            // name and value.
            FamilySymbol Symbol(string name, string value) => Add(doc, new FamilySymbol(), (name, value));
            // Supply is read from the classification parameter and Sprinkler from the
            // sub-component parameter. A classification value that matches no grid type, or a null
            // symbol, falls back to Return.
            Assert.Equal(VirtualGridType.Supply, VirtualGridTypeUtilities.GetGridType(Symbol(GlobalParametersVG.VirtualGridClassificationTypeParameter, "Supply")));
            Assert.Equal(VirtualGridType.Sprinkler, VirtualGridTypeUtilities.GetGridType(Symbol(GlobalParametersVG.VirtualGridSubComponentParameter, "Sprinkler")));
            Assert.Equal(VirtualGridType.Return, VirtualGridTypeUtilities.GetGridType(Symbol(GlobalParametersVG.VirtualGridClassificationTypeParameter, "Other")));
            Assert.Equal(VirtualGridType.Return, VirtualGridTypeUtilities.GetGridType(null));
        }

        [Fact]
        public void GroupingManagerFindsTheGroupsInstancesInTheSpace()
        {
            var doc = Model();
            var space = Add(doc, new Space());
            var other = Add(doc, new Space());
            // Makes a family instance tagged with the group id and placed in space s by setting
            // its SpaceId.
            FamilyInstance Instance(Space s, string group)
            {
                var fi = Add(doc, new FamilyInstance(), (BraviRix.Revit.Extentions.InsertElements.VirtualGrid.Grouping.RvtGroup.GroupIdParameter, group));
                fi.SpaceId = s.Id;
                return fi;
            }
            var inGroup = Instance(space, "G1");
            Instance(space, "G2");
            Instance(other, "G1");
            // Of the three instances, only the one in the given space with the given group id is
            // returned. G2 in the same space and G1 in the other space are both excluded.
            Assert.Equal(new[] { inGroup }, new VirtualGridGroupingManager().GetGroupElementsVG(space, "G1"));
        }

        [Fact]
        public void SwallowerRollsBackAfterThreeAttemptsOrOnAFailedTypeAndLetsOthersThrough()
        {
            var doc = Model();
            // Runs one transaction with the swallower as failure preprocessor. It sets Month to 7,
            // posts the failure and returns the commit status followed by Month as read after the
            // commit, so a rollback shows the earlier value 1.
            string Run(FailureMessage failure)
            {
                var t = new Transaction(doc, "swallow");
                t.SetFailureHandlingOptions(t.GetFailureHandlingOptions().SetFailuresPreprocessor(new CantReplaceWarningSwallower()));
                t.Start();
                doc.ProjectInformation.LookupParameter("Month").Set(7);
                doc.PostFailure(failure);
                return t.Commit() + " " + doc.ProjectInformation.LookupParameter("Month").AsInteger();
            }
            var retried = new FailureMessage(new FailureDefinitionId(System.Guid.NewGuid()));
            // Three recorded attempted resolutions make the failure count as already retried three
            // times. The swallower then rolls back and shows one dialog.
            retried.AttemptedResolutions.AddRange(new[] { FailureResolutionType.Default, FailureResolutionType.DeleteElements, FailureResolutionType.FixElements });
            int dialogs = TaskDialog.Shown.Count;
            Assert.Equal("RolledBack 1", Run(retried));
            Assert.Equal(dialogs + 1, TaskDialog.Shown.Count);
            // A failure with the CannotMakeTypeCB definition also rolls back, but the unchanged
            // dialog count shows that no dialog is shown for it.
            Assert.Equal("RolledBack 1", Run(new FailureMessage(BuiltInFailures.FamilyFailures.CannotMakeTypeCB)));
            Assert.Equal(dialogs + 1, TaskDialog.Shown.Count);
            // Any other new failure passes through, so the transaction commits and Month keeps 7.
            Assert.Equal("Committed 7", Run(new FailureMessage(new FailureDefinitionId(System.Guid.NewGuid()))));
        }
    
        [Fact]
        public void DebugCommandDrawsTheSelectedInstancesFacingAndHandVectors()
        {
            var host = TestSupport.SampleHost();
            // With element 400 selected, the command draws exactly two model lines for that window
            // instance.
            Assert.Equal(Result.Succeeded, host.Run("cvzDebug", 400));
            var lines = host.Document.Elements.OfType<ModelCurve>().Select(c => c.GeometryCurve).ToList();
            Assert.Equal(2, lines.Count);
            var window = (FamilyInstance)host.Document.GetElement(new ElementId(400));
            // The first line starts at the window's location point and points along -Y. The second
            // points along -X. Both are checked within a tolerance of 1e-9.
            Assert.True(lines[0].GetEndPoint(0).IsAlmostEqualTo(((LocationPoint)window.Location).Point));
            Assert.True(((Line)lines[0]).Direction.IsAlmostEqualTo(new XYZ(0, -1, 0), 1e-9));
            Assert.True(((Line)lines[1]).Direction.IsAlmostEqualTo(new XYZ(-1, 0, 0), 1e-9));

            // With nothing selected, the command still succeeds but makes no change to the
            // document.
            var nothing = TestSupport.SampleHost();
            Assert.Equal(Result.Succeeded, nothing.Run("cvzDebug"));
            Assert.Empty(nothing.Changes());
        }
    }
}
