// Stand-in for the CAD host's API type SubTransaction.
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>A part of the open transaction that can be undone on its own.</summary>
    public class SubTransaction : IDisposable
    {
        private readonly Document document;
        private int start = -1;

        public SubTransaction(Document document) { this.document = document; }

        private TransactionStatus status = TransactionStatus.Uninitialized;
        public TransactionStatus GetStatus() => status;

        public TransactionStatus Start()
        {
            start = document.undo.Count;
            return status = TransactionStatus.Started;
        }

        public TransactionStatus Commit()
        {
            start = -1;
            return status = TransactionStatus.Committed;
        }

        /// <summary>Undoes the changes made since Start.</summary>
        public TransactionStatus RollBack()
        {
            for (int i = document.undo.Count - 1; i >= start; i--)
            {
                document.undo[i]();
                document.undo.RemoveAt(i);
            }
            start = -1;
            return status = TransactionStatus.RolledBack;
        }

        public void Dispose()
        {
            if (start >= 0)
                RollBack();
        }
    }
}
