/*
 * Starts named transactions and commits or rolls them back only while they are still Started. A
 * null transaction counts as never started, and GetStatus reports it as Uninitialized, so callers
 * can test any transaction without a null check.
 */
using System;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Transactions that may be missing: a null transaction (none was started) is let be.
    /// </summary>
    public static class TransactionUtilities
    {
        /// <summary>
        /// Started at once; the caller ends it with Commit or RollBack.
        /// </summary>
        public static Transaction Start(Document document, string name)
        {
            Transaction transaction = new Transaction(document, name);
            transaction.Start();
            return transaction;
        }

        public static void Commit(Transaction transaction)
        {
            if (transaction != null && transaction.GetStatus() == TransactionStatus.Started)
                transaction.Commit();
        }

        public static void RollBack(Transaction transaction)
        {
            if (transaction != null && transaction.GetStatus() == TransactionStatus.Started)
                transaction.RollBack();
        }

        public static TransactionStatus GetStatus(Transaction transaction)
        {
            // Null maps to Uninitialized, the status of a transaction that has not started.
            return transaction == null ? TransactionStatus.Uninitialized : transaction.GetStatus();
        }
    }
}
