/// <summary>
/// Names an area, and TW is its only value.
/// </summary>
public enum EArea
{
	TW,
}
