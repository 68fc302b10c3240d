/// <summary>
/// The source revision the game was built from, shown beside the version in the options screen.
/// </summary>
public static class VersionUtil
{
    public const string Revision = "0";
}
