/*
 * Three license check outcomes; NotValid is 0, the default value.
 */
namespace CentralModelLib.Repository
{
    public enum CheckLicenseResult
    {
        NotValid,
        SerialNumberNotMatch,
        Valid
    }
}
