using System;

namespace serverModelLib
{
	public class OrmAttribute: Attribute
	{
	}

	///<summary>
	/// Indicates how a field is mapped to the database
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, Inherited = false)]
	public abstract class OrmMappingAttribute : OrmAttribute
	{
		/// <summary>
		/// Decides whether a field's data is loaded with the entity or fetched on first access.
		/// </summary>
		public FetchType FetchType { get; set; }

		/// <summary>
		/// Set by subclass constructors; the base class has no way to assign it.
		/// </summary>
		protected string columnName;
		public string ColumnName { get { return columnName; } }
	}

	/// <summary>
	/// Indicates a many to many mapping from this entity to another
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, Inherited = false)]
	public class ManyToManyAttribute: OrmMappingAttribute
	{
		Type mappingTableType;
		string inverseColumnName;
		/// <summary>
		/// All values are fixed at construction; the attribute offers no setters for them.
		/// </summary>
		string inverseFieldName;
		/// <summary>
		/// Table
		/// </summary>
		public Type MappingTableType { get { return mappingTableType; } }

		/// <summary>
		/// Column in the table that references these entities
		/// </summary>
		public string InverseColumnName { get { return inverseColumnName; } }

		/// <summary>
		/// For reverse lookup
		/// </summary>
		public string InverseFieldName { get { return inverseFieldName; } }

		// This is a positional argument
		public ManyToManyAttribute(Type mappingTableType, string columnName, string inverseColumnName, string inverseFieldName)
		{
			this.mappingTableType = mappingTableType;
			// For a many-to-many link this is the column in the mapping table that points to the
			// owning entity.
			this.columnName = columnName;
			this.inverseColumnName = inverseColumnName;
			this.inverseFieldName = inverseFieldName;
		}
	}
}
