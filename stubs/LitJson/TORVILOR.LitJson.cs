/*
 * Stand-in for the maker's copy of LitJson, which the game names as TORVILOR.LitJson. The served
 * LitJson package does the work: the game project imports its namespace (a global using), so
 * JsonMapper and JsonData resolve to it; this file only gives the game's namespace a home.
 */
namespace TORVILOR.LitJson
{
    public static class PackageNote
    {
        public const string Package = "LitJson";
    }
}
