// Stand-in for the CAD host's API type TransactionGroup.
namespace Autodesk.Revit.DB
{
    /// <summary>Groups transactions into one undo step; the transactions here commit on their own,
    /// so a group only keeps its status.</summary>
    public class TransactionGroup : System.IDisposable
    {
        private TransactionStatus status = TransactionStatus.Uninitialized;

        public TransactionGroup(Document document, string name) { }

        public TransactionStatus Start() => status = TransactionStatus.Started;
        public TransactionStatus Commit() => status = TransactionStatus.Committed;
        public TransactionStatus Assimilate() => status = TransactionStatus.Committed;
        public TransactionStatus RollBack() => status = TransactionStatus.RolledBack;
        public TransactionStatus GetStatus() => status;
        public bool HasStarted() => status == TransactionStatus.Started;
        public void Dispose() { }
    }
}
