/*
 * Base class for server-side entities that wrap a generated table row of type T, with S the
 * concrete entity type whose fields and properties are read by reflection. Once per type pair, a
 * static constructor builds maps of ORM-annotated fields: all mapped fields, eager ones and
 * many-to-many ones. Each instance starts with its eager fields marked as fetched. UpdateColumn
 * turns many-to-one references into id columns, bindEvents sends many-to-many collection changes
 * to CreateMapping and DeleteMapping on the ServerModel, and the NoBinding helpers edit those
 * collections without sending them. CheckLazy fetches lazy fields on demand, and change and error
 * notifications sit alongside.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

using pclibCS.Database.Model;
using pclibCS.Generated.GeneratedTables;
using static pclibCS.Utils;

namespace serverModelLib
{
	public class EntityBase<T, S> : ModelBase<T>, IEntityBase
		where T: GenTableBase, new() where S: IEntityBase
	{
		static protected IDictionary<string, Tuple<FieldInfo, OrmMappingAttribute>> mappedProperties = new Dictionary<string, Tuple<FieldInfo, OrmMappingAttribute>>();
		static protected IList<PropertyInfo> simpleProperties;
		static protected IList<Tuple<FieldInfo, OrmMappingAttribute>> eagerProperties = new List<Tuple<FieldInfo, OrmMappingAttribute>>();
		static protected IDictionary<Type, Tuple<FieldInfo, OrmMappingAttribute>> mTMProperties = new Dictionary<Type, Tuple<FieldInfo, OrmMappingAttribute>>();
		protected IList<Tuple<FieldInfo, OrmMappingAttribute>> fetchedProperties = new List<Tuple<FieldInfo, OrmMappingAttribute>>();
		protected IDictionary<object, ManyToManyAttribute> mTMCollToAttrDict;
		protected IDictionary<string, string> dataErrorDict = new Dictionary<string, string>();

		bool disableEvents;
		ServerModel model;

		static EntityBase()
		{
			// Only public properties of S whose type is a value type or string count as simple;
			// UpdateSimpleProperties raises a change notification for each of them.
			simpleProperties = typeof(S).GetProperties().Where(p => p.PropertyType.IsValueType || p.PropertyType.Equals(typeof(string))).ToList();

			// Mapped fields are the non-public instance fields of S that carry an
			// OrmMappingAttribute declared directly on them.
			foreach(var info in typeof(S).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
			{
				foreach(var attribute in info.GetCustomAttributes(typeof(OrmMappingAttribute), false))
				{
					var mapping = attribute as OrmMappingAttribute;

					mappedProperties[info.Name] = new Tuple<FieldInfo, OrmMappingAttribute>(info, mapping);

					if(mapping.FetchType == FetchType.EAGER)
						eagerProperties.Add(new Tuple<FieldInfo, OrmMappingAttribute>(info, mapping));

					// The field type must be generic here, because its first type argument becomes
					// the dictionary key.
					if(mapping is ManyToManyAttribute)
						mTMProperties[info.FieldType.GetGenericArguments()[0]] = new Tuple<FieldInfo, OrmMappingAttribute>(info, mapping);
				}
			}
		}

		protected EntityBase(ServerModel model, ModelMapper mapper) : base (mapper)
		{
			init(model);
		}

		protected EntityBase(ServerModel model, ModelMapper mapper, T row) : base(mapper, row)
		{
			init(model);
		}

		private void init(ServerModel model)
		{
			this.model = model;
			// Errors reported through DataErrorEvent feed dataErrorDict, which Error and the
			// indexer read.
			DataErrorEvent += OnDataError;

			foreach(var field in eagerProperties)
				fetchedProperties.Add(field);
		}

		protected string GetStringColumnValue(byte[] cols)
		{
			return ModelMapper.GetEncodedString(cols);
		}

		protected override void UpdateColumn(string name, object value)
		{
			Tuple<FieldInfo, OrmMappingAttribute> field;

			if(mappedProperties.TryGetValue(name, out field))
			{
				// Mapped fields of other mapping kinds are not written here; only unmapped names
				// go straight to the base.
				if(field.Item2 is ManyToOneAttribute)
				{
					var att = field.Item2 as ManyToOneAttribute;
					// A null reference is stored as id 0.
					uint id = 0;

					if(value != null)
					{
						IEntityBase val = (IEntityBase)value;

						// An entity not yet accepted by the model has no usable id, so assigning
						// it is refused.
						if(!val.Accepted)
							throw new InvalidOperationException("Assigned entity not managed by ServerModel yet.");

						id = val.Id;
					}

					base.UpdateColumn(att.ColumnName, id);
				}
            }
            else
                base.UpdateColumn(name, value);
		}

		public uint Id { get { return _row.id; } }
		public IList<Tuple<FieldInfo, OrmMappingAttribute>> EagerFields { get { return eagerProperties; } }

		protected void bindEvents()
		{
			// Must run after the collection fields hold their instances, because each current
			// collection object becomes the key that collChanged uses to find its attribute.
			mTMCollToAttrDict = new Dictionary<object, ManyToManyAttribute>();

			foreach(var val in mTMProperties.Values)
			{
				dynamic coll = DynamicCast(val.Item1.GetValue(this), val.Item1.FieldType);

				dynamic info = coll.GetType().GetEvent("CollectionChanged");
				// Binds the private collChanged method by name to the collection's
				// CollectionChanged event.
				info.AddEventHandler(coll, Delegate.CreateDelegate(info.EventHandlerType, this, "collChanged"));

				mTMCollToAttrDict[coll] = val.Item2 as ManyToManyAttribute;
			}
		}

		public void AddToCollNoBinding(FieldInfo info, object val)
		{
			lock(this)
			{
				// The flag makes collChanged ignore the events this edit raises, so the change is
				// not sent to the model as a new mapping.
				disableEvents = true;
				dynamic coll = DynamicCast(info.GetValue(this), info.FieldType);
				dynamic item = DynamicCast(val, info.FieldType.GetGenericArguments()[0]);

				// The add is skipped when the item is already present, so repeated calls add it
				// only once.
				if(!coll.Contains(item))
					coll.Add(item);

				disableEvents = false;
			}
		}
		public void RemFromCollNoBinding(FieldInfo info, object val)
		{
			lock(this)
			{
				disableEvents = true;
				dynamic coll = DynamicCast(info.GetValue(this), info.FieldType);
				coll.Remove(DynamicCast(val, info.FieldType.GetGenericArguments()[0]));
				disableEvents = false;
			}
		}

		public void ClearCollNoBinding(FieldInfo info)
		{
			lock(this)
			{
				disableEvents = true;
				dynamic coll = DynamicCast(info.GetValue(this), info.FieldType);
				coll.Clear();
				disableEvents = false;
			}
		}

		void collChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			lock(this)
				if(disableEvents)
					return;

			if(!Accepted)
				throw new InvalidOperationException("Entity not managed by ServerModel yet.");

			// The sender is the collection instance registered in bindEvents.
			ManyToManyAttribute attr = mTMCollToAttrDict[sender];

			switch(e.Action)
			{
				case NotifyCollectionChangedAction.Add:

					// New items become mappings through the model; removals and resets go to
					// DeleteMapping with the old items.
					model.CreateMapping(this, e.NewItems, attr);
					break;

				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Reset:

					model.DeleteMapping(this, e.OldItems, attr);
					break;

				case NotifyCollectionChangedAction.Replace: // No support for this
				case NotifyCollectionChangedAction.Move: // No support for this
					break;
			}
		}

		protected void CheckLazy(string fieldName)
		{
			// A name that is not a mapped field throws KeyNotFoundException; a lazy field not yet
			// in fetchedProperties is loaded through the model.
			if(mappedProperties[fieldName].Item2.FetchType == FetchType.LAZY)
				if(!fetchedProperties.Contains(mappedProperties[fieldName]))
					model.Fetch(this, mappedProperties[fieldName]);
		}

		public IList<Tuple<FieldInfo, OrmMappingAttribute>> FetchedFields { get { return fetchedProperties; } }

		[Conditional("DEBUG")]
		[DebuggerStepThrough]
		public void VerifyPropertyName(string propertyName)
		{
			// Checks the name against the properties TypeDescriptor reports for this object;
			// because of the Conditional attribute, calls are dropped in builds without DEBUG.
			if(TypeDescriptor.GetProperties(this)[propertyName] == null)
			{
				string msg = "Invalid property name: " + propertyName;

				// ThrowOnInvalidPropertyName is false unless a subclass overrides it, so by
				// default no exception is thrown.
				if(ThrowOnInvalidPropertyName)
					throw new Exception(msg);
			}
		}

		protected virtual bool ThrowOnInvalidPropertyName { get; private set; }

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Copying the handler first keeps a handler removed on another thread from leaving a
			// null delegate between the check and the call.
			var handler = PropertyChanged;

			if(handler != null)
			{
				var e = new PropertyChangedEventArgs(propertyName);
				handler(this, e);
			}
		}

		public virtual bool IsBinding { get { return false; } }
		public virtual bool Visited { get; set; }
		public IDictionary<Type, Tuple<FieldInfo, OrmMappingAttribute>> MtMProperties { get { return mTMProperties; } }

		public void UpdateSimpleProperties()
		{
			foreach(var property in simpleProperties)
				OnPropertyChanged(property.Name);
		}

		public void RaisePropertyChanged(string name)
		{
			OnPropertyChanged(name);
		}

		#region IDataErrorInfo

		void OnDataError(string name, string description)
		{
			// A null description clears the error for that name; any other value replaces it.
			if(description == null)
				dataErrorDict.Remove(name);
			else
				dataErrorDict[name] = description;
		}

		public string Error
		{
			get
			{
				if(dataErrorDict.Count == 0)
					return string.Empty;
				else
					return dataErrorDict.First().Value;
			}
		}

		public string this[string columnName]
		{
			get
			{
				string description = string.Empty;
				// TryGetValue overwrites the empty default, so a column with no recorded error
				// yields null.
				dataErrorDict.TryGetValue(columnName, out description);
				return description;
			}
		}

		#endregion

		public virtual bool IsReadOnly{ get { return false; } }
	}
}
