/// <summary>
/// Connection state of AsyncClientSocket: None (idle, may connect), Connecting, Connected,
/// Disconnected and Error.
/// </summary>
public enum ENetStatus
{
	None,
	Connecting,
	Connected,
	Disconnected,
	Error
}
