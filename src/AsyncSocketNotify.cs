/// <summary>
/// AsyncClientSocket's connected and disconnected events; sender is the socket.
/// </summary>
public delegate void AsyncSocketNotify(object sender);
