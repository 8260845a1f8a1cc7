using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using pclibCS.Protocol.Transactions;

namespace pclibCS.Protocol
{
    /// <summary>
    /// Where a transaction's failure came from: the local side, the connection, the host's
    /// answer, or the host ending the connection.
    /// </summary>
    public enum TransactionErrorSourceType
    {
        None,
        Local,
        Network,
        Host,
        DisconnectedByHost
    }

    /// <summary>
    /// The way through the server to a central unit; a sequence with it works on that unit's files.
    /// </summary>
    public class Tunnel
    {
        public Tunnel(uint unitId)
        {
            UnitId = unitId;
        }

        public uint UnitId { get; }
    }

    public abstract class TransactionCollBase
    {
        /// <summary>
        /// No transaction failed.
        /// </summary>
        public bool Success { get; protected set; }
    }

    public abstract class TransactionsColl : TransactionCollBase
    {
        public List<Transaction> Transactions { get; } = new List<Transaction>();
    }

    /// <summary>
    /// Runs its transactions one after another over the connection, then calls doneCb with
    /// itself. The callbacks come where the connection's answers come (its Dispatcher when set).
    /// While it runs, the connection reports it busy with BusyString.
    /// </summary>
    public class Sequence : TransactionsColl
    {
        private readonly Action<TransactionCollBase> _doneCb;
        private readonly Action<Transaction, bool, TransactionErrorSourceType> _tranDoneCb;
        private readonly Action<Transaction, int> _progressCb;
        private string _busyString;
        private bool _busy;

        /// <param name="mode">either value runs every transaction and keeps each one's result: the
        /// callers of both rely on that (with true, a configuration load reads the notifications
        /// after a missing optional IO file; with false, a diagnostic package takes every file
        /// that arrived)</param>
        /// <param name="tranDoneCb">after each transaction: it, whether it failed, and where from</param>
        /// <param name="progressCb">after each transaction: it, and the percentage of the sequence done</param>
        /// <param name="protocol">the connection to run over; null is DpProtocol.GetInstance()</param>
        public Sequence(bool mode = true, Action<TransactionCollBase> doneCb = null, Action<Transaction, bool, TransactionErrorSourceType> tranDoneCb = null,
            Action<Transaction, int> progressCb = null, DpProtocol protocol = null)
        {
            _doneCb = doneCb;
            _tranDoneCb = tranDoneCb;
            _progressCb = progressCb;
            Protocol = protocol ?? DpProtocol.GetInstance();
        }

        public DpProtocol Protocol { get; }

        /// <summary>
        /// The central unit whose files the transactions work on; with neither this nor Tunnel,
        /// the server's own files.
        /// </summary>
        public uint? TargetId { get; set; }
        public Tunnel Tunnel { get; set; }

        public string BusyString
        {
            get { return _busyString; }
            set
            {
                _busyString = value;
                if (_busy)
                    Protocol.OnSequenceBusyStringChanged(value);
            }
        }

        public void Add(Transaction transaction)
        {
            Transactions.Add(transaction);
        }

        public void Start()
        {
            _busy = true;
            Protocol.OnSequenceStarted(BusyString);
            Run();
        }

        protected void Run()
        {
            foreach (var transaction in Transactions)
                transaction.Reset();
            RunFrom(0);
        }

        /// <summary>
        /// Every transaction has run.
        /// </summary>
        protected virtual void Finished()
        {
            Done();
            EndBusy();
        }

        protected void Done()
        {
            _doneCb?.Invoke(this);
        }

        protected void EndBusy()
        {
            if (!_busy)
                return;
            _busy = false;
            Protocol.OnSequenceDone();
        }

        private void RunFrom(int index)
        {
            if (index == Transactions.Count)
            {
                Success = Transactions.All(t => !t.Error);
                Finished();
                return;
            }

            var transaction = Transactions[index];
            JsonObject request;
            try
            {
                request = transaction.Request();
            }
            catch (Exception e)
            {
                transaction.Fail(e.Message, TransactionErrorSourceType.Local);
                Protocol.Post(() => Completed(index));
                return;
            }
            var target = TargetId ?? Tunnel?.UnitId;
            if (target != null)
                request["target"] = target;
            Protocol.Send(request, answer =>
            {
                transaction.Complete(answer);
                Completed(index);
            });
        }

        private void Completed(int index)
        {
            var transaction = Transactions[index];
            _tranDoneCb?.Invoke(transaction, transaction.Error, transaction.ErrorSource);
            _progressCb?.Invoke(transaction, (index + 1) * 100 / Transactions.Count);
            RunFrom(index + 1);
        }
    }

    /// <summary>
    /// A sequence that runs again periodMs after each run ended, calling back after every run,
    /// until Cancel (which its own callback may call) or a failed run. It is busy from Start to
    /// its end.
    /// </summary>
    public class PeriodicSequence : Sequence
    {
        private readonly int _periodMs;
        private Timer _timer;
        private volatile bool _cancelled;

        public PeriodicSequence(bool mode, int periodMs, Action<TransactionCollBase> doneCb, DpProtocol protocol = null)
            : base(mode, doneCb, null, null, protocol)
        {
            _periodMs = periodMs;
        }

        /// <summary>
        /// Stops the runs; no callback comes after it.
        /// </summary>
        public void Cancel()
        {
            _cancelled = true;
            _timer?.Dispose();
            EndBusy();
        }

        protected override void Finished()
        {
            if (_cancelled)
                return;
            Done();
            if (!Success)
                Cancel();
            if (_cancelled)
                return;
            _timer?.Dispose();
            _timer = new Timer(state => Protocol.Post(() =>
            {
                if (!_cancelled)
                    Run();
            }), null, _periodMs, Timeout.Infinite);
        }
    }
}
