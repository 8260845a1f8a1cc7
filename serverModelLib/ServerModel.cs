/*
 * Keeps in-memory collections of model entities in step with the row events a ModelMapper raises,
 * and links related entities however their rows arrive. Rows become entities through reflection.
 * Each entity type exposes a static RowType field, and the collections, lazy-load flags and
 * pending queues are keyed by that row type or by the model type. When a row is created, updated
 * or accepted, Fetch resolves its many-to-one and many-to-many fields against the loaded
 * collections. Targets it cannot find are recorded as RelEdge entries in mappingQueue, and the
 * entity waits in mappingDoneCheckQueue. Update later serves those entries when the awaited entity
 * appears, and doBfs settles entities that only wait on one another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using pclibCS;
using pclibCS.Database.DataBase;
using pclibCS.Database.Model;
using pclibCS.Generated.GeneratedTables;
using pclibCS.SqlQueries;
using NLog;

namespace serverModelLib
{
    /// <summary>
    /// Implements IEntityManager; all state below is per instance and is filled mostly from the
    /// mapper events subscribed in the constructor.
    /// </summary>
    public class ServerModel : IEntityManager
    {
        /// <summary>
        /// Bookkeeping for an entity that waits for many-to-one targets; it joins its collection
        /// only once MissingEdges is empty.
        /// </summary>
        private class DoneCheckQueuItem
        {
            public IEntityBase Entity;
            /// <summary>
            /// Number of unresolved many-to-one targets; Update and Fetch compare it with 0.
            /// </summary>
            public int MissingRel
            {
                get { return MissingEdges.Count; }
            }
            public IList<RelEdge> MissingEdges = new List<RelEdge>();
            /// <summary>
            /// Removal goes through RelEdge.Equals, so a probe edge that carries only the target's
            /// row type and id removes the matching entry.
            /// </summary>
            public void RemoveEdge(RelEdge edge)
            {
                MissingEdges.Remove(edge);
            }
        }

        /// <summary>
        /// One relation endpoint: RowType and Id name an entity row, while FieldInfo and Attribute
        /// name the field that should hold the relation. Depending on the queue, the row is either
        /// the waiting entity or the awaited target.
        /// </summary>
        private class RelEdge
        {
            public RelEdge(Type type, uint id, FieldInfo fieldInfo,
                OrmMappingAttribute attribute)
            {
                RowType = type;
                this.Id = id;
                FieldInfo = fieldInfo;
                Attribute = attribute;
            }

            /// <summary>
            /// Equality looks only at RowType and Id, so edges for different fields of the same
            /// entity are equal, and List.Remove matches probe edges built with a null field and
            /// attribute.
            /// </summary>
            public override bool Equals(object obj)
            {
                var other = obj as RelEdge;
                if (other == null)
                {
                    return false;
                }
                return RowType.Equals(other.RowType) && Id == other.Id;
            }
            public override int GetHashCode()
            {
                // Uses the same two members as Equals, so equal edges hash alike; Id 3 gives three
                // times the type's hash, and every edge with Id 0 hashes to 0.
                return RowType.GetHashCode() * (int)Id;
            }

            public Type RowType;
            public uint Id;
            public FieldInfo FieldInfo;
            public OrmMappingAttribute Attribute;
        }

        /// <summary>
        /// Source of row events, and the target of reads, deletes and Init; never null after
        /// construction.
        /// </summary>
        private ModelMapper _mapper;

        /// <summary>
        /// Raised by UndoAll; the model itself does no undo work.
        /// </summary>
        public event Action UndoAllOccured;

        /// <summary>
        /// Raised after an entity's own AcceptRow succeeds, before the entity is added to its
        /// collection.
        /// </summary>
        public event Action<IEntityBase> RowAccepted;


        /// <summary>
        /// Row type → collection of the matching entity type, rebuilt by SetCollections.
        /// </summary>
        private Dictionary<Type, object> _collections;

        /// <summary>
        /// Predicates polled by CanUndoAll.
        /// </summary>
        private List<Func<bool>> _canUndoAll;

        /// <summary>
        /// Model type → EntityRepository of that type, built once in the constructor.
        /// </summary>
        private IDictionary<Type, object> repos;

        /// <summary>
        /// Row type → entity id → entity that still waits for many-to-one targets that are not
        /// loaded yet.
        /// </summary>
        private IDictionary<Type, IDictionary<uint, DoneCheckQueuItem>> mappingDoneCheckQueue;

        /// <summary>
        /// Awaited type → column name → (inverse column, id → edges waiting on that id). Under the
        /// "Id" column the inverse is null and the id is a target entity's id. Under a many-to-many
        /// column the type is the mapping table's, and the inverse names the other end.
        /// </summary>
        private IDictionary<Type, IDictionary<string, Tuple<string, IDictionary<uint, ICollection<RelEdge>>>>> mappingQueue;

        /// <summary>
        /// Mapping type → column name → (inverse column, owner id → owner edge); UpdateAfterRemove
        /// uses it to unlink an owner when a mapping row is deleted.
        /// </summary>
        private IDictionary<Type, IDictionary<string,
            Tuple<string, IDictionary<uint, RelEdge>>>> mappingRemoveQueue;

        /// <summary>
        /// Row type → whether its collection has been requested; false means GetAll has not yet
        /// been issued for it.
        /// </summary>
        private Dictionary<Type, bool> _userWanted;

        /// <summary>
        /// Column key in mappingQueue for waits on an entity's own id.
        /// </summary>
        private const string ID_STRING = "Id";

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set by Reset and cleared by Init; while it is set, the create, update and delete
        /// handlers and Update return early.
        /// </summary>
        private bool _reseted;

        /// <summary>
        /// Drops every loaded entity and pending relation and recreates empty collections.
        /// SetCollections also sets every lazy-load flag back to false, so the next
        /// GetEntityCollection call reloads.
        /// </summary>
        public void Reset()
        {
            _reseted = true;
            _collections.Clear();
            mappingDoneCheckQueue.Clear();
            mappingQueue.Clear();
            mappingRemoveQueue.Clear();
            SetCollections();
        }

        public void Init()
        {
            _reseted = false;
            // The flag is cleared first, so rows the mapper reports during its own Init are
            // processed.
            _mapper.Init();
        }

        /// <summary>
        /// Returns true as soon as one predicate returns true, without calling the rest; with none
        /// registered it returns false.
        /// </summary>
        public bool CanUndoAll()
        {
            foreach (var func in _canUndoAll)
            {
                if (func())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only notifies subscribers; nothing here changes model state.
        /// </summary>
        public void UndoAll()
        {
            if (UndoAllOccured != null)
                UndoAllOccured();
        }

        public void RegisterCanUndoAllFunc(Func<bool> func)
        {
            _canUndoAll.Add(func);
        }

        /// <summary>
        /// type must declare a static RowType field. The first request for a row type sets its flag
        /// and starts GetAll, whose rows come in through RowCreated, so the returned collection may
        /// still be empty.
        /// </summary>
        public IModelCollectionBase GetEntityCollection(Type type)
        {
            var rowType = (Type)type.GetField("RowType").GetValue(null);
            object ret = null;
            _collections.TryGetValue(rowType, out ret);

            // lazy load
            if (!_userWanted[rowType])
            {
                // Set before GetAll, so a GetEntityCollection call made while the read runs does
                // not start a second read.
                _userWanted[rowType] = true;
                GetAll(rowType);
            }

            return (IModelCollectionBase)ret;
        }

        public IEntityRepository<T> GetRepository<T>() where T : IEntityBase
        {
            // The dictionary indexer throws KeyNotFoundException for a type that got no repository
            // in the constructor.
            return (IEntityRepository<T>)repos[typeof(T)];
        }

        /// <summary>
        /// Throws on a null mapper. The handlers look collections up by row type, so they rely on
        /// SetCollections, which runs last here.
        /// </summary>
        public ServerModel(ModelMapper mapper)
        {
            if (mapper == null)
            {
                throw new ArgumentNullException("mapper");
            }
            _mapper = mapper;

            _reseted = false;

            _collections = new Dictionary<Type, object>();

            _canUndoAll = new List<Func<bool>>();

            // add event handlers
            _mapper.RowCreated += _mapper_RowCreated;
            _mapper.RowDeleted += _mapper_RowDeleted;
            _mapper.RowUpdated += _mapper_RowUpdated;
            _mapper.RowError += mapper_RowError;

            mappingDoneCheckQueue = new Dictionary<Type, IDictionary<uint, DoneCheckQueuItem>>();
            mappingQueue = new Dictionary<Type, IDictionary<string, Tuple<string, IDictionary<uint, ICollection<RelEdge>>>>>();
            mappingRemoveQueue = new Dictionary<Type, IDictionary<string, Tuple<string, IDictionary<uint, RelEdge>>>>();
            _userWanted = new Dictionary<Type, bool>();

            // setup repositories
            repos = new Dictionary<Type, object>();

            // Every type in this assembly whose namespace contains ".Model" gets a repository,
            // constructed with this manager and the mapper.
            var types = Assembly.GetExecutingAssembly().GetTypes().Where(
                    t => t.Namespace.Contains(".Model"));
            foreach (var type in types)
            {
                repos[type] = Activator.CreateInstance(
                    typeof(EntityRepository<>).MakeGenericType(type), this, _mapper);
            }

            SetCollections();
        }

        private void _mapper_RowRead(GenTableBase obj)
        {
        }

        /// <summary>
        /// Re-wraps the changed row in its existing entity, lets Update serve pending links,
        /// re-resolves only the many-to-one field tied to the changed column, clears that column's
        /// error and notifies listeners. Rows whose entity is not in the collection yet are
        /// ignored.
        /// </summary>
        private void _mapper_RowUpdated(GenTableBase obj, string column)
        {
            if (_reseted)
            {
                return;
            }
            object collection = null;
            _collections.TryGetValue(obj.GetType(), out collection);
            var coll = ((IModelCollectionBase)collection);
            var modelObj = coll.GetRow(obj) as IEntityBase;
            if (modelObj == null)
            {
                return;
            }
            // The entity object stays the same instance, so bindings to it keep working while it
            // reads the new row.
            modelObj.SwitchRow(obj);
            logger.Trace("updated entity {0}:{1}", modelObj.GetType().Name, modelObj.Id);

            Update(modelObj);
            // Field names carry a one-character prefix, so a field "_Owner" matches column
            // "Owner". Only fields in FetchedFields count, and addToColl is false because the
            // entity is already in its collection.
            Fetch(modelObj, modelObj.FetchedFields.Where(
                t => t.Item2 is ManyToOneAttribute && (t.Item1.Name.Substring(1) == column)).ToList(), false);

            // for entries that are not mapped to an entity
            modelObj.OnDataError(column, null);

            // Raised after the relations and error state are updated, so handlers see the new
            // values.
            modelObj.RaisePropertyChanged(column);
        }


        /// <summary>
        /// Removes the row's entity from its collection, then hands the deleted row's values to
        /// UpdateAfterRemove and drops any pending done-check entry for that id.
        /// </summary>
        private void _mapper_RowDeleted(GenTableBase obj)
        {
            if (_reseted)
            {
                return;
            }
            object collection = null;
            _collections.TryGetValue(obj.GetType(), out collection);
            ((IModelCollectionBase)collection).RemoveRow(obj);
            // This is a new instance wrapping the deleted row, not the one just removed from the
            // collection; it is used only to read that row's values.
            var modelObj = CreateModelObject(obj);
            logger.Trace("server deleted entity {0}:{1}", modelObj.GetType().Name, modelObj.Id);

            UpdateAfterRemove(modelObj);

            if (mappingDoneCheckQueue.ContainsKey(modelObj.GetRow().GetType()))
            {
                // Keeps Update from later completing an entity whose row no longer exists.
                mappingDoneCheckQueue[modelObj.GetRow().GetType()].Remove(modelObj.Id);
            }
        }

        /// <summary>
        /// Entities without eager relations join their collection at once; otherwise Fetch adds
        /// them only after every many-to-one target is found.
        /// </summary>
        private void _mapper_RowCreated(GenTableBase obj)
        {
            if (_reseted)
            {
                return;
            }
            object collection = null;
            _collections.TryGetValue(obj.GetType(), out collection);
            var modelObj = CreateModelObject(obj);
            logger.Trace("server created entity {0}:{1}", modelObj.GetType().Name, modelObj.Id);

            // Runs before the entity becomes visible. Links waiting on this row as a mapping row
            // are served, and for an entity without eager fields, entities waiting on its id are
            // released.
            Update(modelObj);

            if (modelObj.EagerFields.Count == 0)
            {
                ((IModelCollectionBase)collection).AddItem(modelObj);
            }
            else
            {
                // The two-argument overload passes addToColl true.
                Fetch(modelObj, modelObj.EagerFields);
            }
        }

        /// <summary>
        /// Forwards a mapper error to the entity that wraps the row; unlike the other handlers it
        /// does not check the reset flag.
        /// </summary>
        private void mapper_RowError(GenTableBase obj, string name, string desc)
        {
            object collection = null;
            _collections.TryGetValue(obj.GetType(), out collection);
            var modelObj = ((IModelCollectionBase)collection).GetRow(obj);
            // maybe the row was for example deleted before the onDataError was invoked
            if (modelObj == null)
                return;
            
            (modelObj).OnDataError(name, desc);
        }

        /// <summary>
        /// Returns the mappingQueue entry for type, creating and storing an empty one on first use
        /// so callers can add to it directly.
        /// </summary>
        private IDictionary<string, Tuple<string, IDictionary<uint, ICollection<RelEdge>>>> getColNametoTupleDict(Type type)
        {
            IDictionary<string, Tuple<string, IDictionary<uint, ICollection<RelEdge>>>> colNameToTupleDict;
            if (!mappingQueue.TryGetValue(type, out colNameToTupleDict))
            {
                colNameToTupleDict = new Dictionary<string, Tuple<string, IDictionary<uint, ICollection<RelEdge>>>>();
                mappingQueue[type] = colNameToTupleDict;
            }
            return colNameToTupleDict;
        }

        /// <summary>
        /// One-shot handler set by AcceptRow. It detaches itself before retrying, so a retry that
        /// fails again subscribes exactly once more.
        /// </summary>
        private void onUpdateBeforeAccept(IModelBase row, string property, object value)
        {
            var mapEntity = (IEntityBase)row;
            mapEntity.UpdateColumnBeforeAccept -= onUpdateBeforeAccept;
            AcceptRow(mapEntity);
        }

        /// <summary>
        /// Full type names must start with "serverModelLib.Model", and each such type must expose a
        /// static RowType field that keys its collection and lazy-load flag. Existing keys are
        /// overwritten, which is what Reset depends on.
        /// </summary>
        private void SetCollections()
        {
            var typesAssem = this.GetType().Assembly;
            var entityTypes = typesAssem.GetTypes().Where(
                    t => t.ToString().StartsWith("serverModelLib.Model"));
            foreach (var type in entityTypes)
            {
                IModelCollectionBase entColl;
                entColl = ModelCollectionBase<IEntityBase>.CreateInstance(type);
                var rowType = (Type)type.GetField("RowType").GetValue(null);
                _collections[rowType] = entColl;
                _userWanted[rowType] = false;
            }
        }

        /// <summary>
        /// Throws on null. If the entity refuses acceptance, it retries on its next
        /// UpdateColumnBeforeAccept event and this returns false. Otherwise it raises RowAccepted,
        /// adds the entity to its collection, resolves its eager fields and returns true.
        /// </summary>
        public bool AcceptRow(IEntityBase row)
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }
            if (!row.AcceptRow())
            {
                // Remove-then-add keeps a single subscription, however often acceptance fails.
                row.UpdateColumnBeforeAccept -= onUpdateBeforeAccept;
                row.UpdateColumnBeforeAccept += onUpdateBeforeAccept;
                return false;
            }
            if (RowAccepted != null)
                RowAccepted(row);

            object collection;
            if (!_collections.TryGetValue(row.GetRow().GetType(), out collection))
            {
                // A row type unknown to SetCollections gets a collection built from the entity's
                // own type.
                collection = ModelCollectionBase<IEntityBase>.CreateInstance(row.GetType());
                _collections[row.GetRow().GetType()] = collection;
            }
            ((IModelCollectionBase)collection).AddItem(row);
            // Registers the new entity's relations as a created row's, so later link rows reach it.
            Fetch(row, row.EagerFields, false);
            return true;
        }

        public void GetAll(Type rowType)
        {
            // ReadDone ignores the returned rows, so this call only starts the read.
            _mapper.Read(ReadDone, rowType);
        }

        /// <summary>
        /// Reads one row by its type and the entity's id; as with GetAll, the callback does nothing
        /// with the result.
        /// </summary>
        public void GetEntity(IEntityBase row)
        {
            _mapper.Read(ReadDone, row.GetRow().GetType(), row.Id, true);
        }

        private void ReadDone(GenTableBase[] rows)
        {
        }

        /// <summary>
        /// Null is ignored. Each many-to-many collection is emptied item by item while a copy is
        /// iterated, so the original is never enumerated while it changes. The entity then leaves
        /// its collection. Accepted entities are deleted through the mapper; unaccepted ones only
        /// cancel the pending new row.
        /// </summary>
        public void Delete(IEntityBase instance)
        {
            if (instance == null)
            {
                return;
            }
            foreach (var tuple in instance.MtMProperties.Values)
            {
                var collection = Utils.DynamicCast(tuple.Item1.GetValue(instance), tuple.Item1.FieldType);
                // The copy is a new, empty instance of the same collection type.
                var copyObj = Utils.DynamicCast(Activator.CreateInstance(collection.GetType()), collection.GetType());
                foreach (IEntityBase obj in collection)
                {
                    copyObj.Add(Utils.DynamicCast(obj, obj.GetType()));
                }
                foreach (var cleanupObj in copyObj)
                {
                    collection.Remove(cleanupObj);
                }
            }
            ((IModelCollectionBase)_collections[instance.GetRow().GetType()]).RemoveItem(instance);
            logger.Trace("deleted entity {0}:{1}", instance.GetType().Name, instance.Id);
            if (instance.Accepted)
            {
                _mapper.Delete(instance);
            }
            else
            {
                _mapper.NewRowCanceledByUser();
            }
        }

        private void InitCollections()
        {
        }

        /// <summary>
        /// Instantiates the collection's item type through its non-public constructor taking
        /// (manager, mapper, row); the row type must already have a collection.
        /// </summary>
        private IEntityBase CreateModelObject(GenTableBase row)
        {
            return (IEntityBase)Activator.CreateInstance(((IModelCollectionBase)
                _collections[row.GetType()]).GetItemType(),
                BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { this, _mapper, row }, null);
        }

        /// <summary>
        /// For each item, creates one mapping entity whose ColumnName is entity.Id and whose
        /// InverseColumnName is item.Id, accepts it, and mirrors entity into the item's inverse
        /// collection without triggering bindings. The inverse field is looked up on the first
        /// element's type, so iList must not be empty.
        /// </summary>
        internal void CreateMapping(IEntityBase entity, IList iList, ManyToManyAttribute attr)
        {
            var propEntity = attr.MappingTableType.GetProperty(attr.ColumnName);
            var propInvCol = attr.MappingTableType.GetProperty(attr.InverseColumnName);
            var invField = iList[0].GetType().GetField(attr.InverseFieldName,
                BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (IEntityBase item in iList)
            {
                // Mapping entities are built without a row; AcceptRow decides whether they join
                // their collection now or after a later column update.
                var map = Activator.CreateInstance(attr.MappingTableType,
                    BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { this, _mapper },
                    null);
                propEntity.SetValue(map, entity.Id, null);
                propInvCol.SetValue(map, item.Id, null);
                AcceptRow((IEntityBase)map);
                // Items whose type has no such inverse field get only the mapping entity.
                if (invField != null)
                {
                    item.AddToCollNoBinding(invField, entity);
                }
            }
        }

        /// <summary>
        /// Collects the mapping entities first and deletes them afterwards, so the mapping
        /// collection does not change while it is enumerated. A null iList removes every mapping
        /// whose ColumnName equals entity.Id. Otherwise, for each item only the first mapping that
        /// matches both ends is removed, and entity is dropped from that item's inverse collection.
        /// </summary>
        internal void DeleteMapping(IEntityBase entity, IList iList, ManyToManyAttribute attr)
        {
            var propEntity = attr.MappingTableType.GetProperty(attr.ColumnName);
            var propInvCol = attr.MappingTableType.GetProperty(attr.InverseColumnName);
            // The mapping model type's static RowType keys its collection.
            var tableType = (Type)attr.MappingTableType.GetField("RowType").GetValue(null);
            List<IEntityBase> toRemove = new List<IEntityBase>();
            if (iList == null)
            {
                foreach (IEntityBase map in (IModelCollectionBase)_collections[tableType])
                {
                    if (entity.Id == (uint)propEntity.GetValue(map, null))
                    {
                        toRemove.Add(map);
                    }
                }
            }
            else
            {
                var invField = iList[0].GetType().GetField(attr.InverseFieldName,
                    BindingFlags.NonPublic | BindingFlags.Instance);
                // found table elements that match the propEntity property value
                IEnumerable<dynamic> tableItems = Utils.DynamicCast(_collections[tableType],
                    typeof(ModelCollectionBase<>).MakeGenericType(attr.MappingTableType));
                // A typed delegate for the ColumnName getter is called once per mapping row in the
                // nested loop, and its result is compared with entity.Id.
                var entGetter = propEntity.GetGetMethod();
                var entType = typeof(Func<,>).MakeGenericType(attr.MappingTableType, propEntity.PropertyType);
                var getter = Utils.DynamicCast(Delegate.CreateDelegate(entType, entGetter), entType);
                foreach (IEntityBase item in iList)
                {
                    foreach (var tableItem in tableItems)
                    {
                        if (entity.Id == getter(tableItem) &&
                            item.Id == (uint)propInvCol.GetValue(tableItem, null))
                        {
                            // add to delete list
                            toRemove.Add(tableItem);
                            // At most one mapping per item is removed, even if duplicates exist.
                            break;
                        }
                    }
                    if (invField != null)
                    {
                        item.RemFromCollNoBinding(invField, entity);
                        logger.Trace("MtM (OtM) relationship deleted " +
                            "{0}:{1} xx=> {2}:{3}", item.GetType().Name,
                            item.Id, entity.GetType().Name, entity.Id);
                    }
                }
              }
            foreach (IEntityBase map in toRemove)
            {
                Delete(map);
            }
        }

        /// <summary>
        /// Resolves the given fields and, once nothing is missing, adds the entity to its
        /// collection.
        /// </summary>
        internal void Fetch(IEntityBase ent, ICollection<Tuple<FieldInfo, OrmMappingAttribute>> fieldsData)
        {
            Fetch(ent, fieldsData, true);
        }
        
        /// <summary>
        /// Records the field as fetched, so later RowUpdated events re-resolve it, then resolves
        /// only that field without adding the entity to its collection.
        /// </summary>
        internal void Fetch(IEntityBase ent, Tuple<FieldInfo, OrmMappingAttribute> fieldData)
        {
            ent.FetchedFields.Add(fieldData);
            Fetch(ent, new List<Tuple<FieldInfo,OrmMappingAttribute>>() { fieldData }, false);
        }
        
        /// <summary>
        /// A many-to-one target that is already loaded is assigned at once. A target that is not
        /// loaded becomes a missing edge plus an entry in mappingQueue under the target type's
        /// "Id". A many-to-many field is rebuilt from loaded mapping rows and registered so that
        /// later mapping rows extend it. The done-check item is then replaced. With nothing
        /// missing, the entity may join its collection; otherwise doBfs checks for a cycle.
        /// </summary>
        internal void Fetch(IEntityBase ent, ICollection<Tuple<FieldInfo, OrmMappingAttribute>> fieldsData,
            bool addToColl)
        {
            IDictionary<uint, DoneCheckQueuItem> innerDict;
            if (!mappingDoneCheckQueue.TryGetValue(ent.GetRow().GetType(), out innerDict))
            {
                innerDict = new Dictionary<uint, DoneCheckQueuItem>();
                mappingDoneCheckQueue[ent.GetRow().GetType()] = innerDict;
            }
            var missingEdges = new List<RelEdge>();
            foreach (var tuple in fieldsData)
            {
                uint id;
                Type entityInterfaceType;
                ManyToManyAttribute mtMAttr = null;
                if (tuple.Item2 is ManyToOneAttribute)
                {
                    // The foreign key is a uint field on the row named by ColumnName; 0 means the
                    // relation is unset.
                    id = (uint)ent.GetRow().GetType().GetField(tuple.Item2.ColumnName).GetValue(ent.GetRow());

                    if (id == 0)
                    {
                        // unset relation
                        tuple.Item1.SetValue(ent, null);
                        // For example, field "_Parent" raises a change for "Parent".
                        ent.RaisePropertyChanged(tuple.Item1.Name.Substring(1));
                        continue;
                    }

                    entityInterfaceType = tuple.Item1.FieldType;
                    // This may start the lazy load of the target type; rows loaded later are
                    // matched through mappingQueue.
                    var entityCollection = GetEntityCollection(entityInterfaceType);
                    IEnumerable<dynamic> entities = Utils.DynamicCast(entityCollection,
                        typeof(ModelCollectionBase<>).MakeGenericType(entityInterfaceType));
                    if (entities != null)
                    {
                        dynamic foundEntity = entities.FirstOrDefault(e => e.Id == id);
                        if (foundEntity != null)
                        {
                            tuple.Item1.SetValue(ent, foundEntity);

                            logger.Trace("MtO relation created {0}:{1} => {2}:{3}", ent.GetType().Name,
                                ent.Id, foundEntity.GetType().Name, foundEntity.Id);
                            ent.RaisePropertyChanged(tuple.Item1.Name.Substring(1));
                            // A target found here creates no queue entry.
                            continue;
                        }
                    }

                    // The edge names the awaited target by row type and id, so the RemoveEdge
                    // probe in Update for that target matches it.
                    var rowType = (Type)entityInterfaceType.GetField("RowType").GetValue(null);
                    missingEdges.Add(new RelEdge(rowType, id, tuple.Item1, tuple.Item2));
                    
                    // fallthrough
                }
                else
                {
                    // many-to-many
                    mtMAttr = (ManyToManyAttribute)tuple.Item2;
                    // For many-to-many, waits are keyed on the owner's own id in the mapping
                    // table's ColumnName.
                    id = ent.Id;
                    
                    entityInterfaceType = mtMAttr.MappingTableType;
                    Type mappingRowType = (Type)entityInterfaceType.GetField("RowType").GetValue(null);
                    
                    IDictionary<string, Tuple<string, IDictionary<uint, RelEdge>>> rmQueue;
                    if (!mappingRemoveQueue.TryGetValue(entityInterfaceType, out rmQueue))
                    {
                        rmQueue = new Dictionary<string, Tuple<string, IDictionary<uint, RelEdge>>>();
                        mappingRemoveQueue[entityInterfaceType] = rmQueue;
                    }
                    Tuple<string, IDictionary<uint, RelEdge>> rmTuple;
                    if (!rmQueue.TryGetValue(mtMAttr.ColumnName, out rmTuple))
                    {
                        // Storing the inverse column lets UpdateAfterRemove find the other end of
                        // a deleted mapping row.
                        rmTuple = new Tuple<string,IDictionary<uint,RelEdge>>(mtMAttr.InverseColumnName,new Dictionary<uint, RelEdge>());
                        rmQueue[mtMAttr.ColumnName] = rmTuple;
                    }

                    // map Ids that WILL be removed
                    rmTuple.Item2[ent.Id] = new RelEdge(ent.GetRow().GetType(),
                        ent.Id, tuple.Item1, mtMAttr);
                    
                    // this will be updated anyway
                    ent.ClearCollNoBinding(tuple.Item1);

                    // check for the case there already are entries in the mapping table
                    if (_collections.ContainsKey(mappingRowType))
                    {
                        // Only mapping rows already loaded are scanned here; later ones are
                        // handled by Update.
                        IEnumerable<dynamic> mappingTableItems = Utils.DynamicCast(_collections[mappingRowType],
                                typeof(ModelCollectionBase<>)
                                .MakeGenericType(entityInterfaceType));

                        // The field is a generic collection whose single type argument is the
                        // related entity type.
                        Type entIfType = tuple.Item1.FieldType.GetGenericArguments()[0];
                        IEnumerable<dynamic> entityCollection = Utils.DynamicCast(GetEntityCollection(entIfType),
                            typeof(ModelCollectionBase<>).MakeGenericType(entIfType));

                        var propEnt = entityInterfaceType.GetProperty(mtMAttr.ColumnName);
                        var invColumnProp = entityInterfaceType.GetProperty(mtMAttr.InverseColumnName);

                        var propGetMethod = propEnt.GetGetMethod();
                        var type = typeof(Func<,>).MakeGenericType(entityInterfaceType, propEnt.PropertyType);
                        var getter = Utils.DynamicCast(Delegate.CreateDelegate(type, propGetMethod), type);

                        // find related ids
                        var idSet = mappingTableItems.Where(
                                (e) => ent.Id == getter(e))
                            .Select(
                                (e) => (uint)invColumnProp.GetValue(e, null)
                            );

                        // iteriere entries
                        foreach (var item in entityCollection)
                        {
                            // A loaded related entity is added once if any mapping row of this
                            // owner points at its id; mapping rows (5 → 7) and (5 → 9) add
                            // entities 7 and 9 to owner 5.
                            foreach (var invId in idSet)
                            {
                                // eintrag matched
                                if (invId == item.Id)
                                {
                                    // hinzufuegen
                                    ent.AddToCollNoBinding(tuple.Item1, item);
                                    logger.Trace("MtM (OtM) relation created {0}:{1} => {2}:{3}", ent.GetType().Name, ent.Id, item.GetType().Name, item.Id);
                                    break;
                                }
                            }
                        }
                    }
                }
                // Both kinds register a wait here: many-to-one under (target type, "Id", target
                // id), and many-to-many under (mapping type, ColumnName, owner id) together with
                // the inverse column.
                var curQueueOuterDict = getColNametoTupleDict(entityInterfaceType);
                
                string invCol = null;
                // nop is unchangeable for existing entries
                var nopColName = ID_STRING;
                if (mtMAttr != null)
                {
                    nopColName = mtMAttr.ColumnName;
                    invCol = mtMAttr.InverseColumnName;
                }
                
                Tuple<string, IDictionary<uint, ICollection<RelEdge>>> curQueueInnerDict;
                // The inverse column is fixed when the entry is first created; later fields with
                // the same key reuse it.
                if (!curQueueOuterDict.TryGetValue(nopColName, out curQueueInnerDict))
                {
                    curQueueInnerDict = new Tuple<string, IDictionary<uint, ICollection<RelEdge>>>(invCol,
                        new Dictionary<uint, ICollection<RelEdge>>());
                    curQueueOuterDict[nopColName] = curQueueInnerDict;
                }
                var usedDict = curQueueInnerDict.Item2;
                
                ICollection<RelEdge> listCollection;
                if (!usedDict.TryGetValue(id, out listCollection))
                {
                    listCollection = new List<RelEdge>();
                    usedDict[id] = listCollection;
                }
                // The edge names this entity, so Update can find it in its collection or in the
                // done-check queue.
                listCollection.Add(new RelEdge(ent.GetRow().GetType(), ent.Id,
                    tuple.Item1, tuple.Item2));

                // this should trigger the done-check
                GetEntityCollection(entityInterfaceType);
            }

            // Replaces any earlier entry for this id, together with the edges from a previous
            // fetch.
            innerDict[ent.Id] = new DoneCheckQueuItem()
            {
                Entity = ent,
                MissingEdges = missingEdges
            };
            if (missingEdges.Count == 0)
            {
                // AcceptRow, RowUpdated and the single-field overload pass false because the
                // entity is already in its collection; in that case Update is not called here
                // either.
                if (addToColl)
                {
                ((IModelCollectionBase)_collections[ent.GetRow().GetType()]).AddItem(ent);

                    logger.Trace("all dependencies done for {0}:{1}", ent.GetType().Name, ent.Id);
                    Update(ent);
                }
            }
            else
            {
                doBfs(ent);
            }
        }
        
        /// <summary>
        /// Handles a deleted mapping row. It reads the row's ColumnName value, finds the owner
        /// registered under that id, looks up the other end through the inverse column, and removes
        /// the other end from the owner's collection field. Types without entries and null column
        /// values are skipped.
        /// </summary>
        private void UpdateAfterRemove(IEntityBase ent)
        {
            // handling many-to-many updates
            IDictionary<string, Tuple<string, IDictionary<uint, RelEdge>>> curChkListDict;
            if (mappingRemoveQueue.TryGetValue(ent.GetType(), out curChkListDict))
            {
                foreach (var curChkList in curChkListDict)
                {
                    var otherCol = curChkList.Value.Item1;
                    var usedDict = curChkList.Value.Item2;

                    var valObj = ent.GetType().GetProperty(curChkList.Key).GetValue(ent, null);
                    if (valObj != null)
                    {
                        var thisId = (uint)valObj;

                        RelEdge curEntry;
                        if (usedDict.TryGetValue(thisId, out curEntry))
                        {
                            var inv = ent.GetType().GetProperty(otherCol);
                            var entType = curEntry.FieldInfo.FieldType.GetGenericArguments()[0];
                            var otherId = (uint)inv.GetValue(ent, null);
                            // The other end is searched in the collection of the owner field's
                            // element type.
                            var otherEnt = GetEntityCollection(entType).GetRow(otherId);
                            object otherColl;
                            if (otherEnt != null && _collections.TryGetValue(curEntry.RowType, out otherColl))
                            {
                                // grabs existing entry from the collection
                                var owner = ((IModelCollectionBase)otherColl).GetRow(curEntry.Id);
                                if (owner != null)
                                {
                                    ((IEntityBase)owner).RemFromCollNoBinding(curEntry.FieldInfo,
                                        otherEnt);
                                    logger.Trace("MtM (OtM) relationship deleted " +
                                        "{0}:{1} xx=> {2}:{3}", owner.GetType().Name,
                                        ((IEntityBase)owner).Id, otherEnt.GetType().Name, ((IEntityBase)otherEnt).Id);
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Called when ent appears or changes. First, if owners wait on ent as a mapping row, each
        /// owner gets the other end added, and the owner edges are copied under the other end's
        /// "Id". Second, if ent itself is complete, the edges waiting on its id are served.
        /// Many-to-many owners get ent added, many-to-one waiters get the field set, and waiters
        /// left with no missing edge are updated recursively and added to their collection.
        /// </summary>
        private void Update(IEntityBase ent)
        {
            if (_reseted)
            {
                return;
            }
            IDictionary<string, Tuple<string, IDictionary<uint, ICollection<RelEdge>>>> colNameToTupleDict;
            if (mappingQueue.TryGetValue(ent.GetType(), out colNameToTupleDict))
            {
                foreach (var chkList in colNameToTupleDict)
                {
                    var otherCol = chkList.Value.Item1;
                    var usedDict = chkList.Value.Item2;

                    // Only many-to-many columns carry an inverse column; waits under "Id" are
                    // handled in the second part.
                    if (otherCol == null)
                        continue;

                    var valObj = ent.GetType().GetProperty(chkList.Key).GetValue(ent, null);
                    if (valObj != null)
                    {
                        var thisId = (uint)valObj;

                        ICollection<RelEdge> curList;
                        if (!usedDict.TryGetValue(thisId, out curList) || curList.Count == 0)
                        {
                            continue;
                        }
                        // The element type of the first waiting edge's collection field is taken
                        // as the type of the other end.
                        var otherType = curList.First().FieldInfo.FieldType.GetGenericArguments()[0];
                        var inv = ent.GetType().GetProperty(otherCol);
                        var otherId = (uint)inv.GetValue(ent, null);

                        // Copying the edges under the other entity's id lets the second part of
                        // Update add that entity to the owners once it arrives.
                        var dictOuter = getColNametoTupleDict(otherType);

                        Tuple<string, IDictionary<uint, ICollection<RelEdge>>> dictInner;
                        if (!dictOuter.TryGetValue(ID_STRING, out dictInner))
                        {
                            dictInner = new Tuple<string, IDictionary<uint, ICollection<RelEdge>>>(null,
                                new Dictionary<uint, ICollection<RelEdge>>());
                            dictOuter[ID_STRING] = dictInner;
                        }

                        ICollection<RelEdge> idList;
                        if (!dictInner.Item2.TryGetValue(otherId, out idList))
                        {
                            idList = new List<RelEdge>();
                            dictInner.Item2[otherId] = idList;
                        }
                        foreach (var elem in curList)
                        {
                            idList.Add(elem);
                        }

                        foreach (var waitingEdge in curList)
                        {
                            IDictionary<uint, DoneCheckQueuItem> waiterDict;
                            DoneCheckQueuItem found;
                            // An owner may still be waiting in the done-check queue rather than in
                            // its collection, so both places are searched.
                            IEntityBase someOtherEnt = (IEntityBase)((IModelCollectionBase)_collections[waitingEdge.RowType]).GetRow(waitingEdge.Id);
                            if (someOtherEnt == null)
                                if (mappingDoneCheckQueue.TryGetValue(waitingEdge.RowType, out waiterDict))
                                    if (waiterDict.TryGetValue(waitingEdge.Id, out found))
                                        someOtherEnt = found.Entity;
                            
                            var otherRow = GetEntityCollection(otherType).GetRow(otherId);
                            // If the other end is not loaded yet, the copied edges serve it later.
                            if (someOtherEnt != null && otherRow != null)
                            {
                                someOtherEnt.AddToCollNoBinding(waitingEdge.FieldInfo, otherRow);
                                logger.Trace("MtM (OtM) relation created {0}:{1} => {2}:{3}", someOtherEnt.GetType().Name,
                                    someOtherEnt.Id, otherRow.GetType().Name, ((IEntityBase)otherRow).Id);
                            }
                        }
                    }
                }

                IDictionary<uint, DoneCheckQueuItem> innerDict;
                DoneCheckQueuItem queueItem;
                // An entity with eager relations releases its waiters only after its own
                // done-check item shows no missing edge.
                if (ent.EagerFields.Count == 0 ||
                    (mappingDoneCheckQueue.TryGetValue(ent.GetRow().GetType(), out innerDict) &&
                    innerDict.TryGetValue(ent.Id, out queueItem) &&
                    queueItem.MissingRel == 0))
                {
                    Tuple<string, IDictionary<uint, ICollection<RelEdge>>> curChkList;
                    ICollection<RelEdge> curColl;
                    if (colNameToTupleDict.TryGetValue(ID_STRING, out curChkList) &&
                        curChkList.Item2.TryGetValue(ent.Id, out curColl))
                    {
                        // Count is read on every pass, so edges appended during recursive Update
                        // calls are handled too; curColl.Clear afterwards drops them all.
                        for (var i = 0; i < curColl.Count; ++i)
                        {
                            // A Reset raised from a handler stops processing at once.
                            if (_reseted)
                        {
                            return;
                        }
                            var waitingEdge = curColl.ElementAt(i);
                            DoneCheckQueuItem waiter;
                            // Waiters without a done-check entry, for example because their row
                            // was deleted, are skipped.
                            if (!mappingDoneCheckQueue[waitingEdge.RowType].TryGetValue(waitingEdge.Id, out waiter))
                            {
                                continue;
                            }

                            if (waitingEdge.Attribute is ManyToManyAttribute)
                            {
                                waiter.Entity.AddToCollNoBinding(waitingEdge.FieldInfo, ent);
                                logger.Trace("MtM (OtM) relation created {0}:{1} => {2}:{3}", waiter.Entity.GetType().Name, waiter.Entity.Id, ent.GetType().Name, ent.Id);
                            }
                            else // ManyToOne
                            {
                                waitingEdge.FieldInfo.SetValue(waiter.Entity, ent);
                                // The probe matches by row type and id only, so it removes the
                                // edge for this target.
                                waiter.RemoveEdge(new RelEdge(ent.GetRow().GetType(), ent.Id, null, null));
                                logger.Trace("MtO relation created {0}:{1} => {2}:{3}", waiter.Entity.GetType().Name,
                                    waiter.Entity.Id, ent.GetType().Name, ent.Id);
                                if (waiter.MissingRel == 0)
                                {
                                    // The waiter is now complete: Update releases what waits on
                                    // it, and then it joins its collection.
                                    Update(waiter.Entity);
                                    ((IModelCollectionBase)_collections[waiter.Entity.GetRow().GetType()]).AddItem(waiter.Entity);

                                    logger.Trace("all dependencies done for {0}:{1}",
                                        waiter.Entity.GetType().Name, waiter.Entity.Id);
                                }
                                else
                                {
                                    // Targets are still missing, so this checks whether the rest
                                    // form a cycle of pending entities.
                                    doBfs(waiter.Entity);
                                }
                            }
                        }
                        curColl.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Walks breadth-first from entity across missing edges through the done-check queue. If
        /// every reachable target is itself pending, entity's missing fields are filled with those
        /// pending targets and entity is completed. If any target is not pending, nothing changes
        /// and entity keeps waiting. If A waits on B and B on A, the walk goes A, B, then A already
        /// visited; A gets B, joins its collection, and Update(A) can then release B.
        /// </summary>
        private void doBfs(IEntityBase entity)
        {
            IDictionary<uint, DoneCheckQueuItem> innerDict;
            DoneCheckQueuItem queueItem;

            bool hasUnqueuedTarget = false;
            List<IEntityBase> entList = new List<IEntityBase>();
            var queue = new LinkedList<IEntityBase>();
            // do bfs to test if we can resolve circle
            queue.AddLast(entity);
            while (queue.Count > 0)
            {
                var outerEnt = queue.First.Value;
                // Visited marks stop the walk from circling a cycle; the loop after the walk
                // resets them for every entity in entList.
                if (!outerEnt.Visited)
                {
                    foreach (var otherEdge in mappingDoneCheckQueue[outerEnt.GetRow().GetType()][outerEnt.Id].MissingEdges)
                    {
                        if (mappingDoneCheckQueue.TryGetValue(otherEdge.RowType, out innerDict) &&
                            innerDict.TryGetValue(otherEdge.Id, out queueItem))
                        {
                            queue.AddLast(queueItem.Entity);
                        }
                        else
                        {
                            // Clearing the queue ends the while loop; the first entry is not
                            // removed afterwards because the queue is already empty.
                            queue.Clear();
                            // can't do anything with this edges connected to it missing
                            hasUnqueuedTarget = true;
                            logger.Trace("could not resolve circular dependencies.");
                            break;
                        }
                    }
                    // Marking happens even after an aborted scan, so the reset loop below also
                    // covers this entity.
                    outerEnt.Visited = true;
                    entList.Add(outerEnt);
                }
                if (!hasUnqueuedTarget)
                {
                    queue.RemoveFirst();
                }
            }

            foreach (var ent in entList)
            {
                ent.Visited = false;
            }

            if (hasUnqueuedTarget)
            {
                // there is nothing more that can be done... drop entity
                return;
            }

            logger.Trace("circular dependency for {0}:{1} can be resolved", entity.GetType().Name, entity.Id);
            var edges = mappingDoneCheckQueue[entity.GetRow().GetType()][entity.Id].MissingEdges;
            foreach (var edge in edges)
            {
                // Each target is in the done-check queue, because the walk has just checked it.
                var tmpEnt = mappingDoneCheckQueue[edge.RowType][edge.Id].Entity;
                edge.FieldInfo.SetValue(entity, tmpEnt);
                logger.Trace("MtO relation created {0}:{1} => {2}:{3}", entity.GetType().Name, entity.Id,
                    tmpEnt.GetType().Name, tmpEnt.Id);
                // Removes entity's waiting edge from the target's "Id" list, so a later Update of
                // the target does not set the field again.
                mappingQueue[tmpEnt.GetType()][ID_STRING].Item2[tmpEnt.Id].Remove(new RelEdge(entity.GetRow().GetType(), entity.Id, null, null));
            }
            // Clearing the list makes MissingRel 0 for entity before Update checks it.
            edges.Clear();
            
            Update(entity);
            ((IModelCollectionBase)_collections[entity.GetRow().GetType()]).AddItem(entity);
            logger.Trace("all dependencies done for {0}:{1}", entity.GetType().Name, entity.Id);
        }
    }
}
