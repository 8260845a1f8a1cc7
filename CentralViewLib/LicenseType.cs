namespace CentralViewModelLib
{
    /// <summary>
    /// Whether the licence is shared by all (common) or given per group.
    /// </summary>
    public enum LicenseType
    {
        Common,
        Group
    }
}
