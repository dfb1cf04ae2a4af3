/// <summary>
/// Holds fixed version and build date strings for the bundle.
/// </summary>
public static class CurrentBundleVersion
{
	public static readonly string Version = "0.1";
	public static readonly string BuildDate = "2018-05-09";
}
