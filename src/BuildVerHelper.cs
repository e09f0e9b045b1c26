/// <summary>
/// Exposes one compile-time integer constant, BuildCount, set to 192.
/// </summary>
public class BuildVerHelper
{
    public const int BuildCount = 192;
}
