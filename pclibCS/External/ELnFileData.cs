namespace pclibCS.External
{
    /// <summary>
    /// One entry of a remote folder, as FileList gives it.
    /// </summary>
    public class ELnFileData
    {
        public string name;
        public uint size;
        public uint attributes;
        public bool Directory;
    }

    /// <summary>
    /// Bits of ELnFileData.attributes.
    /// </summary>
    public enum eAttrib : uint
    {
        eAttrCorrupt = 1
    }
}
