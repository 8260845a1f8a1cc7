using System;
using System.Collections.ObjectModel;

using pclibCS.Database.Model;

namespace serverModelLib
{
	/// <summary>
	/// Provides the default implementation for the IEntityRepository interface.
	/// </summary>
	public class EntityRepository<T> : IEntityRepository<T>
		where T: IEntityBase
	{
		private readonly ServerModel storage;
		private readonly ModelMapper mapper;

		// Get a list of all entity objects
		public ObservableCollection<T> Items { get { return (ObservableCollection<T>)storage.GetEntityCollection(typeof(T)); } }

		/// <summary>
		/// Construct this repository on top of the given server model
		/// </summary>
		public EntityRepository(ServerModel storage, ModelMapper mapper)
		{
			if(storage == null)
				throw new ArgumentNullException("storage");

			this.storage = storage;
			this.mapper = mapper;
		}

		public T New()
		{
			// If the stored items are read-only, no entity is created; the check looks only at the
			// first item.
			if(Items.Count > 0 && Items[0].IsReadOnly)
				return default(T);

			// The entity is built through a non-public constructor taking (ServerModel,
			// ModelMapper), so every entity type needs one.
			T ret = (T)Activator.CreateInstance(typeof(T),
													System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
													null,
													new object[] {storage, mapper},
													null
												);

			// A type that reports itself read-only yields default(T) even on an empty collection.
			return ret.IsReadOnly? default(T): ret;
		}

		public bool Save(T t)
		{
			// Read-only entities are never handed to the storage; false means not saved.
			if(t.IsReadOnly)
				return false;

			return storage.AcceptRow(t);
		}

		public void Delete(T t)
		{
			if(t.IsReadOnly)
				return;

			storage.Delete(t);
		}
	}
}
