/*
 * Tests TBUtility's three rules against the example's session, with each test changing the static
 * host state that the session sets up. The drawing's Selection list stands for the picked
 * entities, and null entries in it are entities that show no data-model feature.
 */
namespace Autodesk.Map.IM.ContextualTabHelper.Tests
{
    using System;
    using System.Linq;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.Map.IM.Forms;
    using Autodesk.Map.IM.GwsInterface;
    using Xunit;
    using CadApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

    /// <summary>
    /// The host's state is static, so all tests stay in this one class, which xunit runs one test at a time.
    /// </summary>
    public class TBUtilityTests
    {
        /// <summary>
        /// The document OpenSession adds; lookups are compared to this instance.
        /// </summary>
        private readonly Document document;
        private readonly Database drawing;

        /// <summary>
        /// The example's session: schema WATER with WW_PIPE (FIDs 1, 2) and WW_VALVE (FID 3) over tables and
        /// WW_NETWORK over a view of them, and pipe 2 selected through the view.
        /// </summary>
        public TBUtilityTests()
        {
            // xunit makes a new instance for each test, so this reruns every time and restores
            // what earlier tests changed.
            Example.Program.OpenSession();
            document = Application.Active.Documents[0];
            drawing = CadApplication.DocumentManager.MdiActiveDocument.Database;
        }

        private void SelectOnly(string featureClass, params long[] fids)
        {
            // Clearing drops pipe 2, which the session selects through the view.
            drawing.Selection.Clear();
            drawing.Selection.AddRange(fids.Select(fid => new GwsTopobaseFeatureInfo(document.Connection, featureClass, fid)));
        }

        [Fact]
        public void OneFeatureSelectedThroughAViewCountsUnderItsConcreteClass()
        {
            Assert.True(TBUtility.IsOnlyOneFeatureSelectedFrom("WW_PIPE"));
            Assert.True(TBUtility.IsOnlyOneFeatureSelectedFrom("WW_VALVE", "WW_PIPE"));
            // The session's entity is WW_NETWORK FID 2, expected to count as WW_PIPE, whose FIDs
            // hold 2, but not under the view's name.
            Assert.False(TBUtility.IsOnlyOneFeatureSelectedFrom("WW_NETWORK"));
        }

        [Theory]
        [InlineData("WW_VALVE", 3)]
        [InlineData("WW_NETWORK", 99)]
        public void AFeatureOutsideAViewOrWithAnFIDNoClassHoldsKeepsItsOwnClass(string featureClass, long fid)
        {
            // No class holds FID 99, so the stub's GetFeatureClassWithFID throws; the feature must
            // still count under its given class.
            SelectOnly(featureClass, fid);

            Assert.True(TBUtility.IsOnlyOneFeatureSelectedFrom(featureClass));
        }

        [Theory]
        [InlineData(new long[0], 0, false)]
        [InlineData(new long[] { 1, 2 }, 0, false)]
        [InlineData(new long[] { 1 }, 1, true)]
        [InlineData(new long[] { 1 }, 100, false)]
        public void OnlyExactlyOneDataModelFeatureInAtMost100EntitiesCounts(long[] pipes, int otherEntities, bool expected)
        {
            SelectOnly("WW_PIPE", pipes);
            // n nulls add n entities with no feature: one pipe plus one counts, but one pipe plus
            // 100, which makes 101 entities, does not.
            drawing.Selection.AddRange(new GwsTopobaseFeatureInfo[otherEntities]);

            Assert.Equal(expected, TBUtility.IsOnlyOneFeatureSelectedFrom("WW_PIPE"));
        }

        [Fact]
        public void NoActiveApplicationSelectsNothing()
        {
            Application.Active = null;

            Assert.False(TBUtility.IsOnlyOneFeatureSelectedFrom("WW_PIPE"));
        }

        [Theory]
        [InlineData("1", "Planning", true)]
        [InlineData("0", "Planning", false)]
        [InlineData("1", "mAINTENANCE", false)]
        public void TabShowsOnlyWithAnEmbeddedDatabaseOutsideTheMaintenanceWorkspace(string embeddedDb, string workspace, bool expected)
        {
            // Expected true only with the flag "1" and a workspace other than Maintenance, even
            // when it is written as mAINTENANCE.
            CadApplication.SetSystemVariable("DRAWINGCONTAINSEMBEDDEDDB", embeddedDb);
            CadApplication.SetSystemVariable("WSCURRENT", workspace);

            Assert.Equal(expected, TBUtility.ShowIndustryModelToolsContextualTab());
        }

        [Fact]
        public void DocumentIsFoundBySchemaNameInAnyCase()
        {
            Assert.Same(document, TBUtility.GetDocumentFromSchema("water"));
            Assert.Null(TBUtility.GetDocumentFromSchema("GAS"));
            // Expected: lower case finds WATER, an unknown schema gives null, and an empty name
            // throws.
            Assert.Throws<ArgumentNullException>(() => TBUtility.GetDocumentFromSchema(string.Empty));
        }
    }
}
