/// <summary>
/// Compile-time build switches and version constants. CLIENT_VERSION must stay an integer string
/// because GetClientVer parses it.
/// </summary>
public class Globals
{
    public const bool SHOW_LOG = false;
    public const bool IS_ASSETBUNDLE = true;
    public const bool DEBUG = false;

    public const int PUBLISHER_VERSION = 2;
    public const int PUBLISHER_NATION = 2;
    public const string CLIENT_VERSION = "48";
    public const string BUNDLE_VERSION = "131";
    public const string BUILD_DATE = "181121";
}
