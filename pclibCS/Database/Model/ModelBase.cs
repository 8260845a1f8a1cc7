using System;

namespace pclibCS.Database.Model
{
    /// <summary>
    /// A row of a server table; every table keys its rows by id.
    /// </summary>
    public abstract class GenTableBase
    {
        public uint id;
    }

    public interface IModelBase
    {
        bool Accepted { get; }
        bool AcceptRow();
        GenTableBase GetRow();
        void SwitchRow(GenTableBase row);
        void OnDataError(string name, string description);
        event Action<IModelBase, string, object> UpdateColumnBeforeAccept;
    }

    /// <summary>
    /// A row as the model sees it: column edits go to the host once the row is accepted, and
    /// errors the host reports on a column come back through DataErrorEvent.
    /// </summary>
    public abstract class ModelBase<T> : IModelBase where T : GenTableBase, new()
    {
        protected T _row;
        private readonly ModelMapper _mapper;

        public event Action<string, string> DataErrorEvent;
        public event Action<IModelBase, string, object> UpdateColumnBeforeAccept;

        protected ModelBase(ModelMapper mapper)
        {
            _mapper = mapper;
            _row = new T();
        }

        protected ModelBase(ModelMapper mapper, T row)
        {
            _mapper = mapper;
            _row = row;
            Accepted = true;
        }

        public bool Accepted { get; private set; }

        /// <summary>
        /// Creates the row on the host; its id is set before this returns.
        /// </summary>
        public bool AcceptRow()
        {
            if (!Accepted)
                Accepted = _mapper.Create(_row);
            return Accepted;
        }

        public GenTableBase GetRow()
        {
            return _row;
        }

        public void SwitchRow(GenTableBase row)
        {
            _row = (T)row;
        }

        public void OnDataError(string name, string description)
        {
            DataErrorEvent?.Invoke(name, description);
        }

        /// <summary>
        /// Writes the column into the row, then to the host; before acceptance the edit stays local
        /// and UpdateColumnBeforeAccept is raised.
        /// </summary>
        protected virtual void UpdateColumn(string name, object value)
        {
            var field = typeof(T).GetField(name);
            field.SetValue(_row, ModelMapper.ToColumnValue(value, field.FieldType));

            if (Accepted)
                _mapper.Update(_row, name);
            else
                UpdateColumnBeforeAccept?.Invoke(this, name, value);
        }
    }
}
