// Stand-in for the host's feature data-model API, which can't be had here: it keeps the plain state
// that a caller sets (open documents, connections, schemas, feature classes) and answers from it.
namespace Autodesk.Map.IM.Forms
{
    using System.Collections.Generic;
    using Autodesk.Map.IM.Data.DAL;

    public class Application
    {
        public static Application Active { get; set; }

        // Null when no workspace is open.
        public Workspace Workspace { get; set; }

        public Documents Documents { get; } = new Documents();
    }

    public class Workspace;

    public class Documents : List<Document>;

    // Name is the name of the document's schema.
    public record Document(string Name, TBConnection Connection);
}

namespace Autodesk.Map.IM.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    // A class over a view holds no FIDs of its own: its features are those of the tables under it.
    public record FeatureClass(string Name, params long[] Fids);

    public class FeatureClasses : List<FeatureClass>
    {
        public FeatureClass this[string name]
        {
            get { return Find(fc => fc.Name == name); }
        }

        public FeatureClass GetFeatureClassWithFID(long fid)
        {
            return Find(fc => fc.Fids.Contains(fid)) ?? throw new InvalidFIDException(fid);
        }
    }

    public class InvalidFIDException(long fid) : Exception(string.Format("No feature class holds FID {0}.", fid));
}

namespace Autodesk.Map.IM.Data.DAL
{
    using Autodesk.Map.IM.Data;
    using Autodesk.Map.IM.Data.DAL.Schema;

    public class TBConnection(string dataSource)
    {
        private readonly SchemaInfo schemaInfo = new SchemaInfo();

        public ConnectionIdentifier Identifier { get; } = new ConnectionIdentifier(dataSource);

        public FeatureClasses FeatureClasses { get; } = new FeatureClasses();

        public SchemaInfo GetSchemaInfo()
        {
            return schemaInfo;
        }
    }

    public record ConnectionIdentifier(string DataSource)
    {
        public bool EqualsDataSource(ConnectionIdentifier other)
        {
            return Equals(other);
        }
    }
}

namespace Autodesk.Map.IM.Data.DAL.Schema
{
    using System.Collections.Generic;

    public interface ITable
    {
        bool IsView { get; }
    }

    public record Table(string Name, bool IsView) : ITable;

    // The tables and views of a connection's schema.
    public class SchemaInfo : List<Table>
    {
        public bool TryGetTable(string name, out ITable table)
        {
            table = Find(t => t.Name == name);
            return table != null;
        }
    }
}

namespace Autodesk.Map.IM.GwsInterface
{
    using System;
    using System.Collections.Generic;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.Map.IM.Data.DAL;

    public record GwsTopobaseFeatureInfo(TBConnection DataStoreConnection, string FeatureClassName, long Fid);

    // TopobaseInfo is null where the entity is no data-model feature.
    public record GwsFeatureInfo(GwsTopobaseFeatureInfo TopobaseInfo);

    public record GwsFeatureInfoSelectionResult(PromptStatus Status, List<GwsFeatureInfo> FeatureInfos);

    public class GwsInterface(Database database) : IDisposable
    {
        // One feature info per selected entity of the drawing, which must be locked.
        public GwsFeatureInfoSelectionResult FeatureInfo()
        {
            if (database.Locks == 0)
            {
                throw new AutoCAD.Runtime.Exception(AutoCAD.Runtime.ErrorStatus.LockViolation);
            }

            var infos = database.Selection.ConvertAll(info => new GwsFeatureInfo(info));
            return new GwsFeatureInfoSelectionResult(infos.Count == 0 ? PromptStatus.Error : PromptStatus.OK, infos);
        }

        public void Dispose()
        {
        }
    }

    public class GwsInterfaceException : Exception;
}
