using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;

namespace pclibCS.Database.Model
{
    public interface IModelCollectionBase : IEnumerable
    {
        IModelBase GetRow(GenTableBase row);
        IModelBase GetRow(uint id);
        void AddItem(IModelBase item);
        void RemoveItem(IModelBase item);
        void RemoveRow(GenTableBase row);
        Type GetItemType();
    }

    /// <summary>
    /// The rows of one table as model objects, one per id.
    /// </summary>
    public class ModelCollectionBase<T> : ObservableCollection<T>, IModelCollectionBase where T : IModelBase
    {
        /// <summary>
        /// A collection whose items are of the given type.
        /// </summary>
        public static IModelCollectionBase CreateInstance(Type itemType)
        {
            return (IModelCollectionBase)Activator.CreateInstance(typeof(ModelCollectionBase<>).MakeGenericType(itemType));
        }

        public IModelBase GetRow(GenTableBase row)
        {
            return GetRow(row.id);
        }

        public IModelBase GetRow(uint id)
        {
            return this.FirstOrDefault(i => i.GetRow().id == id);
        }

        /// <summary>
        /// An item whose id is already here is not added again.
        /// </summary>
        public void AddItem(IModelBase item)
        {
            if (GetRow(item.GetRow()) == null)
                Add((T)item);
        }

        public void RemoveItem(IModelBase item)
        {
            Remove((T)item);
        }

        public void RemoveRow(GenTableBase row)
        {
            var item = GetRow(row);
            if (item != null)
                Remove((T)item);
        }

        public Type GetItemType()
        {
            return typeof(T);
        }
    }
}
