/*
 * Keeps one shared Revit transaction and optional failure-handling options in static fields, so
 * separate insertion steps can start, commit or roll back the same transaction. Each operation
 * does nothing while no transaction is assigned and swallows any exception the transaction throws.
 */
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.InsertElements
{
    public static class GlobalTransaction
    {
        private static Autodesk.Revit.DB.Transaction _transaction;

        private static FailureHandlingOptions failOpt;

        public static FailureHandlingOptions FailOpt
        {
            get { return failOpt; }
            set { failOpt = value; }
        }


        public static Transaction Transaction
        {
            get { return _transaction; }
            set { _transaction = value; }
        }

        public static void StartTransaction()
        {
            if (_transaction == null)
                return;

            try
            {
                _transaction.Start();
            }
            catch { }
        }

        public static void CommitTransaction()
        {
            if (_transaction == null)
                return;

            try
            {
                // Committing immediately reopens the transaction, so callers keep working inside
                // an open transaction after each commit; if Commit throws, the restart is skipped.
                _transaction.Commit();
                _transaction.Start();
            }
            catch { }
        }

        public static void CommitTransactionWallPlus()
        {
            if (_transaction == null)
                return;

            try
            {
                _transaction.Commit();
                _transaction.Start();
                // The stored options are applied to the restarted transaction, and only when they
                // have been set.
                if(FailOpt!=null)
                {
                    _transaction.SetFailureHandlingOptions(FailOpt);
                }
            }
            catch { }
        }

        public static void RollBackTransaction()
        {
            if (_transaction == null)
                return;

            try
            {
                _transaction.RollBack();
            }
            catch { }
        }
    }
}
