/*
 * Exposes the first LINES_CFG row and the first LINE_CFG row of their repositories as Lines and
 * Line, and picks them again whenever either collection changes. The local SIP port settings are
 * derived from Lines. The view model listens to the current Lines row's property changes, so edits
 * to local_port made here or elsewhere raise LocalPort and IsLocalPortAutomatic. OnDispose removes
 * every handler it added.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using AppLib;
using serverModelLib.Model;

namespace ServerViewModelLib
{
    /// <summary>
    /// The call server's settings: its lines (LINES_CFG) and the SIP account of its line (LINE_CFG).
    /// </summary>
    public class CallServerViewModel : ViewModelBase
    {
        /// <summary>
        /// The port a local port set by hand starts at.
        /// </summary>
        private const int DefaultSipPort = 5060;
        private readonly ObservableCollection<LINES_CFG> _linesRows;
        private readonly ObservableCollection<LINE_CFG> _lineRows;

        public CallServerViewModel()
        {
            _linesRows = EntityManagerProxy.Manager.GetRepository<LINES_CFG>().Items;
            _lineRows = EntityManagerProxy.Manager.GetRepository<LINE_CFG>().Items;
            _linesRows.CollectionChanged += RowsChanged;
            _lineRows.CollectionChanged += RowsChanged;
            // Runs the selection once with no event, so the rows present at construction are
            // picked up.
            RowsChanged(null, null);
        }

        public LINES_CFG Lines { get; private set; }
        public LINE_CFG Line { get; private set; }

        /// <summary>
        /// The SIP port the server listens on; 0 means automatic.
        /// </summary>
        public int LocalPort
        {
            get { return Lines == null ? 0 : Lines.local_port; }
            set
            {
                // Without a LINES_CFG row the port has nowhere to be stored, and the value is
                // dropped.
                if (Lines != null)
                    Lines.local_port = value;
            }
        }

        public bool IsLocalPortAutomatic
        {
            get { return LocalPort == 0; }
            // Choosing manual always writes 5060: unticking automatic on port 0 gives 5060, and
            // setting false while the port is 5070 also resets it to 5060.
            set { LocalPort = value ? 0 : DefaultSipPort; }
        }

        protected override void OnDispose()
        {
            _linesRows.CollectionChanged -= RowsChanged;
            _lineRows.CollectionChanged -= RowsChanged;
            if (Lines != null)
                Lines.PropertyChanged -= LinesChanged;
        }

        private void RowsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var lines = _linesRows.FirstOrDefault();
            if (lines != Lines)
            {
                // Unhooks the old row first, so a replaced row no longer raises port
                // notifications.
                if (Lines != null)
                    Lines.PropertyChanged -= LinesChanged;
                Lines = lines;
                if (Lines != null)
                    Lines.PropertyChanged += LinesChanged;
                OnPropertyChanged("Lines");
                // Raises the port properties directly, because the new row's port may differ from
                // the old one's without either row raising a change.
                LinesChanged(null, new PropertyChangedEventArgs("local_port"));
            }
            if (_lineRows.FirstOrDefault() != Line)
            {
                Line = _lineRows.FirstOrDefault();
                OnPropertyChanged("Line");
            }
        }

        private void LinesChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "local_port")
            {
                OnPropertyChanged("LocalPort");
                OnPropertyChanged("IsLocalPortAutomatic");
            }
        }
    }
}
