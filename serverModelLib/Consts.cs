/*
 * Shared constants: a password, a default map API key and common query attributes for map URIs.
 */
namespace serverModelLib
{
    public static class Consts
    {
        public const string Password = "PASSWORD_PLACEHOLDER";
        public const string DefaultMapApiKey = "YOUR_MAP_API_KEY";
        public const string CommonrMapUriAttributes = "scalebar=true&defaultMarker=marker";
    }
}
