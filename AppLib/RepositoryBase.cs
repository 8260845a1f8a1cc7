using System;
using pclibCS.Protocol;

namespace AppLib
{
    public class RepositoryResultEventArgs : EventArgs
    {
        public bool Success { get; set; }
        public string Info { get; set; }
        public bool DisconnectedByHost { get; set; }
    }

    /// <summary>
    /// Data of a central unit, read from and written to the unit or a file. A device operation
    /// runs in the background and ends with Done, which calls the action given to SetDoneAction;
    /// RepoChanged tells listeners that the data changed.
    /// </summary>
    public abstract class RepositoryBase : IDisposable
    {
        private EventHandler<RepositoryResultEventArgs> _doneAction;

        public event EventHandler<RepositoryResultEventArgs> RepoChanged;

        /// <summary>
        /// The unit the device operations work on, as Sequence.TargetId and Sequence.Tunnel.
        /// </summary>
        public uint? TargetId { get; set; }
        public Tunnel TargetTunnel { get; set; }

        public virtual void LoadFromDevice(EventHandler<RepositoryResultEventArgs> doneAction)
        {
        }

        public virtual void SaveToDevice(EventHandler<RepositoryResultEventArgs> doneAction)
        {
        }

        public virtual bool LoadFromFile(string fileName)
        {
            return false;
        }

        public virtual bool SaveToFile(string fileName)
        {
            return false;
        }

        public virtual void Reset()
        {
        }

        public virtual void Dispose()
        {
        }

        protected void SetDoneAction(EventHandler<RepositoryResultEventArgs> doneAction)
        {
            _doneAction = doneAction;
        }

        protected void Done(RepositoryResultEventArgs args)
        {
            _doneAction?.Invoke(this, args);
        }

        protected void OnRepoChanged(RepositoryResultEventArgs args)
        {
            RepoChanged?.Invoke(this, args);
        }

        protected void OnRepoChanged()
        {
            OnRepoChanged(new RepositoryResultEventArgs { Success = true });
        }
    }

    /// <summary>
    /// A repository whose device data is loaded on demand; LoadFromDevice hands on to
    /// LoadFromDeviceImpl.
    /// </summary>
    public abstract class RepositoryBaseLazy : RepositoryBase
    {
        public abstract bool Ready { get; }

        public abstract bool IsProcessing();

        public override void LoadFromDevice(EventHandler<RepositoryResultEventArgs> doneAction)
        {
            LoadFromDeviceImpl(doneAction);
        }

        protected abstract void LoadFromDeviceImpl(EventHandler<RepositoryResultEventArgs> doneAction);
    }
}
