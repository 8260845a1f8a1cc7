namespace AppLib
{
    /// <summary>
    /// The style set the main window uses for its size; Unknown until it picks one.
    /// </summary>
    public enum Resolutions
    {
        Unknown,
        Width1024,
        Width1366,
        Standard
    }
}
