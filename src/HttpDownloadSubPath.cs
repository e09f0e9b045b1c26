/// <summary>
/// One row of ResourcePath_Sub_ANDROID.txt: the resource sub path of an area.
/// </summary>
public class HttpDownloadSubPath
{
	public string Area;
	public string SubPath;
}
