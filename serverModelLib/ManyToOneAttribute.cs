/*
 * Marks a field as a many-to-one reference stored in the named column, eagerly fetched by default.
 */
using System;

namespace serverModelLib {
    [AttributeUsage(AttributeTargets.Field, Inherited = false)]
    public class ManyToOneAttribute : OrmMappingAttribute {
        public ManyToOneAttribute(string columnName) {
            this.columnName = columnName;
            // Every instance starts with eager fetching.
            FetchType = serverModelLib.FetchType.EAGER;
        }
    }
} 
