namespace L8Version
{
    /// <summary>
    /// The product version; the server's act_version.ver must name it on its first line.
    /// </summary>
    public static class L8Version
    {
        public static readonly string Version5 = "5.0.0";
    }
}
