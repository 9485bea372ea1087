// Stand-in for the CAD host's drawing API, which can't be had here: it keeps the plain state that a
// caller sets (the active drawing, its selection and locks, the system variables) and answers from it.
namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    using System.Collections.Generic;

    public static class Application
    {
        private static readonly Dictionary<string, object> SystemVariables = new Dictionary<string, object>();

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static object GetSystemVariable(string name)
        {
            // An unknown name gives null in this stub, whereas AutoCAD throws.
            return SystemVariables.GetValueOrDefault(name);
        }

        public static void SetSystemVariable(string name, object value)
        {
            // This stub stores any name and value, whereas AutoCAD rejects unknown names.
            SystemVariables[name] = value;
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    using System;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.EditorInput;

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; set; }
    }

    public enum DocumentLockMode
    {
        ProtectedAutoWrite
    }

    public class Document(Database database)
    {
        public Database Database { get; } = database;

        public Editor Editor { get; } = new Editor(database);

        /// <summary>
        /// The lock mode, command names and prompt flag are ignored here; this stub only counts
        /// locks, which GwsInterface.FeatureInfo requires.
        /// </summary>
        public IDisposable LockDocument(DocumentLockMode lockMode, string globalCommandName, string localCommandName, bool promptIfFailToLock)
        {
            ++Database.Locks;
            return new DocumentLock(Database);
        }

        private sealed class DocumentLock(Database database) : IDisposable
        {
            public void Dispose()
            {
                --database.Locks;
            }
        }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    using System.Collections.Generic;
    using Autodesk.Map.IM.GwsInterface;

    public class Database
    {
        // The selected entities, each with the data-model feature it shows, or null where it shows none.
        public List<GwsTopobaseFeatureInfo> Selection { get; } = new List<GwsTopobaseFeatureInfo>();

        public int Locks { get; set; }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    using Autodesk.AutoCAD.DatabaseServices;

    public enum PromptStatus
    {
        OK,
        Error
    }

    public record SelectionSet(int Count);

    public record PromptSelectionResult(PromptStatus Status, SelectionSet Value);

    public class Editor(Database database)
    {
        public PromptSelectionResult SelectImplied()
        {
            var count = database.Selection.Count;
            return count == 0
                ? new PromptSelectionResult(PromptStatus.Error, null)
                : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(count));
        }
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    public enum ErrorStatus
    {
        LockViolation
    }

    public class Exception(ErrorStatus errorStatus) : System.Exception(errorStatus.ToString())
    {
        public ErrorStatus ErrorStatus { get; } = errorStatus;
    }
}
