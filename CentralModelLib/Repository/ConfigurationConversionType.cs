/*
 * Three kinds of configuration conversion change; REMOVED is 0, the default.
 */
namespace CentralModelLib.Repository
{
    public enum ConfigurationConversionType
    {
        REMOVED,
        ADDED,
        TRUNCATION
    }
}
