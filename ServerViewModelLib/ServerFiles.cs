using System;
using NLog;
using pclibCS.Protocol;
using pclibCS.Protocol.Transactions;

namespace ServerViewModelLib
{
    /// <summary>
    /// Runs file transactions on the server's own files over the session's connection.
    /// </summary>
    internal static class ServerFiles
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Runs the transactions one after another, then done; each transaction's Error tells how it went.
        /// </summary>
        public static void Run(Action done, params Transaction[] transactions)
        {
            var sequence = new Sequence(true, s =>
            {
                foreach (var transaction in transactions)
                    if (transaction.Error)
                        _logger.Error(transaction.GetType().Name + " failed: " + transaction.ErrorString);
                done();
            });
            foreach (var transaction in transactions)
                sequence.Add(transaction);
            sequence.Start();
        }
    }
}
