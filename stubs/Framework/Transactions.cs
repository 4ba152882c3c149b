// Stand-in for the in-house Framework library, which is not in the project: transaction contexts.
using System;
using System.Transactions;

namespace Framework.Transactions
{
    public enum TransactionAffinity { NoDistributed }

    public static class TransactionContextFactory
    {
        /// <summary>
        /// A context holds one local transaction; a command opens one connection at a time, so it is
        /// never made distributed.
        /// </summary>
        public static TransactionContext EnterContext(TransactionAffinity affinity)
        {
            return new TransactionContext();
        }
    }

    /// <summary>
    /// Commits on Dispose only after VoteCommit, else rolls back.
    /// </summary>
    public class TransactionContext : IDisposable
    {
        private readonly TransactionScope scope = new TransactionScope();

        public void VoteCommit()
        {
            scope.Complete();
        }

        public void Dispose()
        {
            scope.Dispose();
        }
    }
}
