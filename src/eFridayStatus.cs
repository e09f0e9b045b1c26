/// <summary>
/// Result status that the Friday plugin reports as a number in its result JSON.
/// </summary>
public enum eFridayStatus
{
	None,
	Success,
	Fail,
	Cancel,
	Error,
}
