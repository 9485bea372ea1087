namespace Autodesk.Map.IM.ContextualTabHelper.Tests
{
    using System;
    using System.Linq;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.Map.IM.Data;
    using Autodesk.Map.IM.Data.DAL;
    using Autodesk.Map.IM.Data.DAL.Schema;
    using Autodesk.Map.IM.Forms;
    using Autodesk.Map.IM.GwsInterface;
    using Xunit;
    using CadApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

    /// <summary>
    /// The host's state is static, so all tests stay in this one class, which xunit runs one test at a time.
    /// </summary>
    public class TBUtilityTests
    {
        private readonly TBConnection connection = new TBConnection("WATER");
        private readonly Database drawing = new Database();
        private readonly Document document;

        /// <summary>
        /// A drawing with an embedded database, outside the maintenance workspace, and the open data-model
        /// document of schema WATER: classes WW_PIPE and WW_VALVE over tables, WW_NETWORK over a view of them.
        /// </summary>
        public TBUtilityTests()
        {
            connection.GetSchemaInfo().AddRange(new[] { new Table("WW_PIPE", false), new Table("WW_VALVE", false), new Table("WW_NETWORK", true) });
            connection.FeatureClasses.AddRange(new[] { new FeatureClass("WW_PIPE", 1, 2), new FeatureClass("WW_VALVE", 3), new FeatureClass("WW_NETWORK") });
            document = new Document("WATER", connection);
            Application.Active = new Application { Workspace = new Workspace() };
            Application.Active.Documents.Add(document);
            CadApplication.DocumentManager.MdiActiveDocument = new AutoCAD.ApplicationServices.Document(drawing);
            CadApplication.SetSystemVariable("DRAWINGCONTAINSEMBEDDEDDB", "1");
            CadApplication.SetSystemVariable("WSCURRENT", "Planning");
        }

        private void Select(string featureClass, long fid)
        {
            drawing.Selection.Add(new GwsTopobaseFeatureInfo(connection, featureClass, fid));
        }

        [Fact]
        public void OneFeatureSelectedThroughAViewCountsUnderItsConcreteClass()
        {
            Select("WW_NETWORK", 2);

            Assert.True(TBUtility.IsOnlyOneFeatureSelectedFrom("WW_PIPE"));
            Assert.True(TBUtility.IsOnlyOneFeatureSelectedFrom("WW_VALVE", "WW_PIPE"));
            Assert.False(TBUtility.IsOnlyOneFeatureSelectedFrom("WW_NETWORK"));
        }

        [Theory]
        [InlineData("WW_VALVE", 3, "WW_VALVE")]
        [InlineData("WW_NETWORK", 99, "WW_NETWORK")]
        public void AFeatureOutsideAViewOrWithAnFIDNoClassHoldsKeepsItsOwnClass(string featureClass, long fid, string expected)
        {
            Select(featureClass, fid);

            Assert.True(TBUtility.IsOnlyOneFeatureSelectedFrom(expected));
        }

        [Theory]
        [InlineData(0, 0, false)]
        [InlineData(2, 0, false)]
        [InlineData(1, 1, true)]
        [InlineData(1, 100, false)]
        public void OnlyExactlyOneDataModelFeatureInAtMost100EntitiesCounts(int features, int otherEntities, bool expected)
        {
            foreach (var fid in Enumerable.Range(1, features))
            {
                Select("WW_PIPE", fid);
            }

            drawing.Selection.AddRange(new GwsTopobaseFeatureInfo[otherEntities]);

            Assert.Equal(expected, TBUtility.IsOnlyOneFeatureSelectedFrom("WW_PIPE"));
        }

        [Fact]
        public void NoActiveApplicationSelectsNothing()
        {
            Select("WW_PIPE", 1);
            Application.Active = null;

            Assert.False(TBUtility.IsOnlyOneFeatureSelectedFrom("WW_PIPE"));
        }

        [Theory]
        [InlineData("1", "Planning", true)]
        [InlineData("0", "Planning", false)]
        [InlineData("1", "mAINTENANCE", false)]
        public void TabShowsOnlyWithAnEmbeddedDatabaseOutsideTheMaintenanceWorkspace(string embeddedDb, string workspace, bool expected)
        {
            CadApplication.SetSystemVariable("DRAWINGCONTAINSEMBEDDEDDB", embeddedDb);
            CadApplication.SetSystemVariable("WSCURRENT", workspace);

            Assert.Equal(expected, TBUtility.ShowIndustryModelToolsContextualTab());
        }

        [Fact]
        public void DocumentIsFoundBySchemaNameInAnyCase()
        {
            Assert.Same(document, TBUtility.GetDocumentFromSchema("water"));
            Assert.Null(TBUtility.GetDocumentFromSchema("GAS"));
            Assert.Throws<ArgumentNullException>(() => TBUtility.GetDocumentFromSchema(string.Empty));
        }
    }
}
