/*
 * Declares the contracts for an entity layer over generated tables. A manager hands out one typed
 * repository per entity type and coordinates undo-all, whose availability can come from registered
 * predicates. Entities expose an id, their ORM-mapped fields split into eager and already-fetched
 * lists, collection edits that skip binding, and change and validation notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using NLog;
using pclibCS.Database;
using pclibCS.Database.Model;
using pclibCS.Database.Schema;
using pclibCS.Generated.GeneratedTables;
using serverModelLib.Model;

namespace serverModelLib
{
    /// <summary>
    /// Loading mode carried by mapping attributes such as ManyToOne on entity fields.
    /// </summary>
    public enum FetchType { LAZY, EAGER }

    public interface IEntityManager
    {
        IEntityRepository<T> GetRepository<T>() where T : IEntityBase;

        event Action UndoAllOccured;
        event Action<IEntityBase> RowAccepted;

        void Reset();

        void Init();
        
        void UndoAll();
        
        bool CanUndoAll();

        void RegisterCanUndoAllFunc(Func<bool> func);
        
        void GetEntity(IEntityBase entity);
    }

    public interface IEntityBase : IModelBase, INotifyPropertyChanged, IDataErrorInfo
    {
        UInt32 Id { get; }

        IList<Tuple<FieldInfo, OrmMappingAttribute>> EagerFields { get; }

        IList<Tuple<FieldInfo, OrmMappingAttribute>> FetchedFields { get; }

        /// <summary>
        /// These three change a mapped collection field directly by its FieldInfo, outside the
        /// binding path used by ordinary property setters.
        /// </summary>
        void AddToCollNoBinding(FieldInfo info, object val);
        void ClearCollNoBinding(FieldInfo info);
        void RemFromCollNoBinding(FieldInfo info, object val);

        bool IsBinding { get; }
        IDictionary<Type, Tuple<FieldInfo, OrmMappingAttribute>> MtMProperties { get; }

        void UpdateSimpleProperties();

        void RaisePropertyChanged(string name);

        bool IsReadOnly { get; }

        bool Visited { get; set; }
    }

    public interface IEntityRepository<T> where T : IEntityBase
    {
        System.Collections.ObjectModel.ObservableCollection<T> Items { get; }
        T New();
        bool Save(T t);
        void Delete(T t);
    }
}
