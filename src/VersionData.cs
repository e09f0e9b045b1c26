/// <summary>
/// One row of ResourcePath_ANDROID.txt: the data version that a binary version uses.
/// </summary>
public class VersionData
{
	public string ExeVer;
	public string DataVer;
}
