/// <summary>
/// One row of DownloadUrl_ANDROID.txt: the store URL of an area.
/// </summary>
public class DownloadUrlData
{
	public string Version;
	public string Url;
}
