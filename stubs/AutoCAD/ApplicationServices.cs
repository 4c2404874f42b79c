// Stand-in for the host CAD system's API (namespace Autodesk.AutoCAD.ApplicationServices): the
// open drawings, held in memory. One drawing is open at start. Not the host itself.
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static DocumentCollection DocumentManager
        {
            get { return Core.Application.DocumentManager; }
        }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; private set; }
    }

    public class DocumentCollection
    {
        internal DocumentCollection()
        {
            MdiActiveDocument = new Document("Drawing1.dwg");
        }

        public Document MdiActiveDocument { get; private set; }

        public event DocumentCollectionEventHandler DocumentActivated;

        /// <summary>
        /// Opens a new empty drawing under the name, makes it the active one and raises
        /// DocumentActivated.
        /// </summary>
        public Document Add(string name)
        {
            MdiActiveDocument = new Document(name);
            if (DocumentActivated != null)
                DocumentActivated(this, new DocumentCollectionEventArgs(MdiActiveDocument));
            return MdiActiveDocument;
        }
    }

    public class Document
    {
        internal Document(string name)
        {
            Name = name;
            Database = new Database();
            Editor = new Editor(Database);
        }

        public string Name { get; private set; }
        public Database Database { get; private set; }
        public Editor Editor { get; private set; }

        public DatabaseServices.TransactionManager TransactionManager
        {
            get { return Database.TransactionManager; }
        }

        public IDisposable LockDocument()
        {
            // Nothing is locked in this stub: the object returned does nothing when disposed,
            // unlike AutoCAD, where the document stays locked until the lock is disposed.
            return new DocumentLock();
        }

        private sealed class DocumentLock : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        private static readonly DocumentCollection s_Documents = new DocumentCollection();

        public static DocumentCollection DocumentManager
        {
            get { return s_Documents; }
        }
    }
}
