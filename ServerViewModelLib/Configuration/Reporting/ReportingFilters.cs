namespace ServerViewModelLib.Configuration.Reporting
{
    /// <summary>
    /// A report's call filter, as stored in REPORT: bit flags, a set flag puts the calls of its
    /// kind in the report.
    /// </summary>
    public abstract class ReportingFilterViewModel
    {
        public int Filter { get; set; }

        protected bool Get(int flag)
        {
            return (Filter & flag) != 0;
        }

        protected void Set(int flag, bool on)
        {
            Filter = on ? Filter | flag : Filter & ~flag;
        }
    }

    public class ReportingFilterAlarmViewModel : ReportingFilterViewModel
    {
        public bool Answered { get { return Get(1); } set { Set(1, value); } }
        public bool Unanswered { get { return Get(2); } set { Set(2, value); } }

        /// <summary>
        /// Calls from numbers that belong to no lift.
        /// </summary>
        public bool UnknownCaller { get { return Get(4); } set { Set(4, value); } }
    }

    public class ReportingFilterCheckingViewModel : ReportingFilterViewModel
    {
        public bool Successful { get { return Get(1); } set { Set(1, value); } }
        public bool Failed { get { return Get(2); } set { Set(2, value); } }
    }

    public class ReportingFilterOutgoingViewModel : ReportingFilterViewModel
    {
        public bool Answered { get { return Get(1); } set { Set(1, value); } }
        public bool Unanswered { get { return Get(2); } set { Set(2, value); } }
    }
}
