using System;

namespace pclibCS
{
    public static class Utils
    {
        /// <summary>
        /// Hands the object on as dynamic, so that calls on it bind to its runtime type.
        /// </summary>
        public static dynamic DynamicCast(object obj, Type castTo)
        {
            return obj;
        }
    }

    /// <summary>
    /// Runs a delegate on the thread that owns the UI (or whatever thread the implementation owns).
    /// </summary>
    public interface ILnDispatcher
    {
        void BeginInvoke(object sender, Delegate method, object arg);
    }

    public interface ILnTimer
    {
        int Interval { get; set; }
        event Action Tick;
        void Start();
        void Stop();
    }

    public interface ILnTimerFactory
    {
        /// <summary>
        /// A timer whose Tick comes on the dispatcher's thread.
        /// </summary>
        ILnTimer Create();

        /// <summary>
        /// A timer whose Tick comes on a thread of its own.
        /// </summary>
        ILnTimer CreateNotDispatched();
    }
}
