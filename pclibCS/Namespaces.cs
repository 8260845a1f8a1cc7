// Namespaces of the library that the given files import without using a type from them; each
// needs one public type to exist.
namespace pclibCS.Database { public static class DatabaseNamespace { } }
namespace pclibCS.Database.Schema { public static class SchemaNamespace { } }
namespace pclibCS.Database.DataBase { public static class DataBaseNamespace { } }
namespace pclibCS.Database.Connection { public static class ConnectionNamespace { } }
namespace pclibCS.Database.Orm { public static class OrmNamespace { } }
namespace pclibCS.Generated.GeneratedUpdates { public static class GeneratedUpdatesNamespace { } }
namespace pclibCS.SqlQueries { public static class SqlQueriesNamespace { } }
namespace pclibCS.Linq { public static class LinqNamespace { } }
namespace pclibCS.Model { public static class ModelNamespace { } }
namespace pclibCS.Utilities { public static class UtilitiesNamespace { } }
