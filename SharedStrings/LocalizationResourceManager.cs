using System.Resources;

namespace SharedStrings
{
    /// <summary>
    /// The shared string resources as a ResourceManager, for lookups by key.
    /// </summary>
    public static class LocalizationResourceManager
    {
        public static ResourceManager Manager => Resources.ResourceManager;
    }
}
