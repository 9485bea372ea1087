namespace Autodesk.Map.IM.ContextualTabHelper
{
    using System;
    using System.Collections.Generic;
    using JetBrains.Annotations;

    using Autodesk.AutoCAD.EditorInput;

    using Map.IM.Data;
    using Map.IM.Data.DAL;
    using Map.IM.Data.DAL.Schema;
    using Map.IM.Forms;
    using Map.IM.GwsInterface;

    public class TBUtility
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns true and sets fc only when the named class is a view in the schema and the
        /// connection can map the FID to a concrete feature class; otherwise fc stays null.
        /// </summary>
        private static bool GetFeatureClassFromView(TBConnection conn, FeatureClass view, long fid, out FeatureClass fc)
        {
            bool result = false;

            fc = null;

            var schemaInfo = conn.GetSchemaInfo();
            ITable table;

            if (schemaInfo.TryGetTable(view.Name, out table) && table.IsView)
            {
                var fcs = conn.FeatureClasses;

                if (fcs != null)
                {
                    fc = GetFeatureClassWithFID(fcs, fid);

                    result = (fc != null);
                }
            }
            
            return result;
        }

        /// <summary>
        /// An FID the connection cannot place yields null instead of an InvalidFIDException, so a
        /// failed lookup reads as "not a view".
        /// </summary>
        private static FeatureClass GetFeatureClassWithFID(FeatureClasses featureClasses, long fid)
        {
            try
            {
                return featureClasses.GetFeatureClassWithFID(fid);
            }
            catch (InvalidFIDException)
            {
                return null;
            }
        }

        /// <summary>
        /// Resolves the selected feature's class name through the document sharing its data source,
        /// replacing a view with the underlying class when possible. If no document matches or the
        /// class is unknown, the raw name from the feature info is returned.
        /// </summary>
        private static string GetFeatureClassNameAndResolveView([NotNull] Documents docs, GwsTopobaseFeatureInfo featureInfo)
        {
            foreach (var document in docs)
            {
                if (document.Connection.Identifier.EqualsDataSource(featureInfo.DataStoreConnection.Identifier))
                { 
                    var fc = document.Connection.FeatureClasses[featureInfo.FeatureClassName];

                    if (fc == null)
                    {
                        return featureInfo.FeatureClassName;
                    }
                    else
                    {
                        FeatureClass viewFC;

                        // When the lookup fails, fc keeps the original class, so its own name is
                        // returned.
                        if (GetFeatureClassFromView(document.Connection, fc, featureInfo.Fid, out viewFC))
                        {
                            fc = viewFC;
                        }

                        if (fc != null)
                        {
                            return fc.Name;
                        }
                    }
                }
            }

            return featureInfo.FeatureClassName;
        }

        /// <summary>
        /// Determines whether only one feature is currently selected in the AutoCAD MDIActiveDocument.
        /// Doesn't include custom feature (<c>TbAnyRowHolder</c>) selection.
        /// </summary>
        /// <param name="featureClass">Feature class name to search for.</param>
        /// <returns>
        /// <c>true</c> if only one feature is currently selected in the AutoCAD MDIActiveDocument; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsOnlyOneFeatureSelectedFrom([NotNull] string featureClass)
        {
            return IsOnlyOneFeatureSelectedFrom(new[] { featureClass });
        }

        ///  <summary>
        /// Determines whether only one feature is currently selected in the AutoCAD MDIActiveDocument.
        /// Doesn't include custom feature (<c>TbAnyRowHolder</c>) selection.
        ///  </summary>
        ///  <returns>
        ///  <c>true</c> if only one feature is currently selected in the AutoCAD MDIActiveDocument; otherwise, <c>false</c>.
        ///  </returns>
        public static bool IsOnlyOneFeatureSelectedFrom([NotNull] params string[] searchItems)
        {
            var app = Application.Active;
            if (app == null)
            {
                Log.Error("No active Application instance.");
                return false;
            }

            var ws = app.Workspace;
            if (ws == null)
            {
                Log.Error("No Workspace has been opened");
                return false;
            }

            var dwg = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (dwg == null || dwg.Database == null)
            {
                Log.Error("MDIActiveDocument is null");
                return false;
            }

            // selImp.Value is null if nothing is selected
            var selImp = dwg.Editor.SelectImplied();

            // Exit if nothing is selected
            if (selImp.Status == PromptStatus.Error)
            {
                Log.Debug("SelectImplied returned PromptStatus.Error. Mostly means that nothing is selected yet.");
                return false;
            }

            // Short-circuit for large selections, since this is area-sensitive.
            if (selImp.Status == PromptStatus.OK &&
                selImp.Value != null &&
                selImp.Value.Count > 100)
            {
                return false;
            }

            try
            {
                var docs = app.Documents;
                if (docs == null)
                {
                    Log.Error("No Documents are open");
                    return false;
                }

                // Copied to a list so Contains can be used per feature; matching is
                // case-sensitive.
                var searchTable = new List<string>(searchItems);

                // create the global workspace interface
                using (var giface = new GwsInterface(dwg.Database))
                {
                    // FeatureInfo must run inside this lock; the lock is released before the using
                    // blocks dispose the interface.
                    using (dwg.LockDocument(Autodesk.AutoCAD.ApplicationServices.DocumentLockMode.ProtectedAutoWrite, null, null, false))
                    {
                        // get the selected features from global workspace
                        // NOTE: need to call this while document is locked
                        var giRes = giface.FeatureInfo();

                        // didn't get valid feature info, or nothing selected
                        if ((giRes == null) || (giRes.FeatureInfos == null))
                        {
                            Log.Info("GwsFeatureInfoSelectionResult is null");
                            return false;
                        }

                        if (giRes.Status == PromptStatus.Error)
                        {
                            Log.Info("FeatureInfo returned PromptStatus.Error.");
                            return false;
                        }

                        bool retval = true;
                        int count = 0;

                        // gather the results
                        foreach (var info in giRes.FeatureInfos)
                        {
                            if (info.TopobaseInfo != null)
                            {
                                ++count;
                                // A feature class name that resolves outside the search list makes
                                // the whole result false, even though counting continues.
                                if (!searchTable.Contains(GetFeatureClassNameAndResolveView(docs, info.TopobaseInfo)))
                                {
                                    retval = false;
                                }
                            }
                        }

                        // True only when exactly one Topobase feature was found and it matched;
                        // rows without TopobaseInfo are not counted, so an extra non-Topobase
                        // selection does not change the result.
                        return (count == 1) && retval;
                    }
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                Log.Error(string.Format("Runtime Error:{0}", ex.ErrorStatus), ex);
                return false;
            }
            catch (GwsInterfaceException ex)
            {
                Log.Error("GwsInterfaceException Error:", ex);
                return false;
            }
        }

        /// <summary>
        /// Shows the tab only when the drawing holds an embedded database and the current workspace
        /// is not the maintenance workspace, compared without regard to case.
        /// </summary>
        public static bool ShowIndustryModelToolsContextualTab()
        {
            // if not using database as workspace, don't display IM contextual tab
            var embeddedDbStatus = (string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("DRAWINGCONTAINSEMBEDDEDDB");
            // Any value other than "1" hides the tab.
            if (!embeddedDbStatus.Equals("1")) 
            {
                return false;
            }

            // since we know we are using database as workspace, we need to display contextual tab if not in the maintenance workspace
            // NOTE: Even though the FDO connection setting will prevent most of the changes from going through,
            // the GwsEdit command pierces that in order to support maintenance workspace operations.
            var workspaceName = (string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("WSCURRENT");
            // A null WSCURRENT value would throw here.
            return !workspaceName.Equals(Properties.Resources.MaintenanceWorkspaceName, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Returns the document represented by a given schema. Or null if the schema isn't found.
        /// </summary>
        /// <param name="schemaName">Schema of the document to find. Cannot be null or empty.</param>
        /// <returns>Document represented by schemaName</returns>
        /// <exception cref="System.ArgumentNullException">schemaName - cannot be null or empty</exception>
        [CanBeNull]
        public static object GetDocumentFromSchema([NotNull] string schemaName)
        {
            // An empty name is rejected with the same exception type as null.
            if (string.IsNullOrEmpty(schemaName))
            {
                throw new ArgumentNullException("schemaName");
            }

            var app = Application.Active;
            if (app == null)
            {
                Log.Error("No active Application instance.");
                return null;
            }

            // Returns the first document whose name matches the schema name, ignoring case.
            foreach (var document in app.Documents)
            {
                if (document.Name.Equals(schemaName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return document;
                }
            }

            return null;
        }
    }
}
