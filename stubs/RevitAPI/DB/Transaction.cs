// Stand-in for the CAD host's API type Transaction.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>Records the document's changes from Start; RollBack undoes them, Commit keeps them.</summary>
    public class Transaction : IDisposable
    {
        private readonly Document document;
        private TransactionStatus status = TransactionStatus.Uninitialized;

        public Transaction(Document document) : this(document, null) { }

        private string name;

        public Transaction(Document document, string name)
        {
            this.document = document;
            this.name = name;
        }

        public TransactionStatus Start()
        {
            document.undo = new List<Action>();
            return status = TransactionStatus.Started;
        }

        /// <summary>
        /// The name is ignored in this stub, so GetName still returns the name given to the
        /// constructor, unlike Revit, where Start with a name sets the transaction's name.
        /// </summary>
        public TransactionStatus Start(string name) => Start();

        public TransactionStatus Commit()
        {
            document.undo = null;
            return status = TransactionStatus.Committed;
        }

        public TransactionStatus RollBack()
        {
            List<Action> steps = document.undo;
            document.undo = null;
            for (int i = steps.Count - 1; i >= 0; i--)
                steps[i]();
            return status = TransactionStatus.RolledBack;
        }

        public TransactionStatus GetStatus() => status;

        private FailureHandlingOptions failureHandlingOptions = new FailureHandlingOptions();
        public FailureHandlingOptions GetFailureHandlingOptions() => failureHandlingOptions;
        public void SetFailureHandlingOptions(FailureHandlingOptions options) => failureHandlingOptions = options;

        /// <summary>A transaction left open is rolled back.</summary>
        public void Dispose()
        {
            if (status == TransactionStatus.Started)
                RollBack();
        }

        public string GetName() => name;
        public void SetName(string name) => this.name = name;
    }
}
