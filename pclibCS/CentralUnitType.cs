/*
 * Lists the central unit types, with CENTRAL_HW_UNKNOWN first and so zero.
 */
namespace pclibCS
{
    public enum CentralUnitType
    {
        CENTRAL_HW_UNKNOWN,
        Main
    }
}
