/*
 * Holds a string constant naming a version file for shared use.
 */
namespace serverModelLib
{
	public class FileSystemDefs
	{
		public const string ActVersionFile = "act_version.ver";
	}
}
