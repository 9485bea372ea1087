namespace Autodesk.Map.IM.ContextualTabHelper.Example
{
    using System;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.Map.IM.Data;
    using Autodesk.Map.IM.Data.DAL;
    using Autodesk.Map.IM.Data.DAL.Schema;
    using Autodesk.Map.IM.Forms;
    using Autodesk.Map.IM.GwsInterface;
    using CadApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

    /// <summary>
    /// Does the host's part: sets up in the stand-in host what a user's session would hold, then calls
    /// the three rules as the ribbon would, with the feature class names given on the command line.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// One open data-model document of schema WATER, with classes WW_PIPE and WW_VALVE over tables and
        /// WW_NETWORK over a view of them; a drawing that holds an embedded database, in the Planning
        /// workspace, with pipe 2 selected through the view.
        /// </summary>
        public static void OpenSession()
        {
            var connection = new TBConnection("WATER");
            connection.GetSchemaInfo().AddRange(new[] { new Table("WW_PIPE", false), new Table("WW_VALVE", false), new Table("WW_NETWORK", true) });
            connection.FeatureClasses.AddRange(new[] { new FeatureClass("WW_PIPE", 1, 2), new FeatureClass("WW_VALVE", 3), new FeatureClass("WW_NETWORK") });
            Application.Active = new Application { Workspace = new Workspace() };
            Application.Active.Documents.Add(new Document("WATER", connection));

            var drawing = new Database();
            drawing.Selection.Add(new GwsTopobaseFeatureInfo(connection, "WW_NETWORK", 2));
            CadApplication.DocumentManager.MdiActiveDocument = new AutoCAD.ApplicationServices.Document(drawing);
            CadApplication.SetSystemVariable("DRAWINGCONTAINSEMBEDDEDDB", "1");
            CadApplication.SetSystemVariable("WSCURRENT", "Planning");
        }

        public static void Main(string[] args)
        {
            OpenSession();
            Console.WriteLine("ShowIndustryModelToolsContextualTab(): {0}", TBUtility.ShowIndustryModelToolsContextualTab());
            Console.WriteLine("IsOnlyOneFeatureSelectedFrom({0}): {1}", string.Join(", ", args), TBUtility.IsOnlyOneFeatureSelectedFrom(args));
            var document = (Document)TBUtility.GetDocumentFromSchema("WATER");
            Console.WriteLine("GetDocumentFromSchema(WATER): {0}", document == null ? "null" : "the document of schema " + document.Name);
        }
    }
}
