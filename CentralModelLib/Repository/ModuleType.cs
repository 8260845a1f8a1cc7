namespace CentralModelLib.Repository
{
    /// <summary>
    /// Numbers match the line type values reported by the unit, with 0 meaning unknown.
    /// </summary>
    public enum ModuleType
    {
        /// <summary>
        /// Represents undefined line type.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Represents the FXO module.
        /// </summary>
        Fxo = 1,

        /// <summary>
        /// Represents the GSM module.
        /// </summary>
        Gsm = 2,

        /// <summary>
        /// Represents the IP module.
        /// </summary>
        Ip = 3      
    }
}
