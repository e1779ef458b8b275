/*
 * Starts sub-transactions and ends them only while their status is Started. Commit or RollBack on
 * a null or already ended sub-transaction does nothing.
 */
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Sub-transactions that may be missing: a null one (none was started) is let be.
    /// </summary>
    public static class SubTransactionUtilities
    {
        /// <summary>
        /// The caller owns the result and ends it with Commit or RollBack.
        /// </summary>
        public static SubTransaction Start(Document document)
        {
            SubTransaction subTransaction = new SubTransaction(document);
            subTransaction.Start();
            return subTransaction;
        }

        public static void Commit(SubTransaction subTransaction)
        {
            // The status check keeps a second Commit, or a Commit after RollBack, from reaching
            // the API.
            if (subTransaction != null && subTransaction.GetStatus() == TransactionStatus.Started)
                subTransaction.Commit();
        }

        public static void RollBack(SubTransaction subTransaction)
        {
            if (subTransaction != null && subTransaction.GetStatus() == TransactionStatus.Started)
                subTransaction.RollBack();
        }
    }
}
