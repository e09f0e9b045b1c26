using System.Net.Sockets;

/// <summary>
/// AsyncClientSocket's error event, with the socket error code, or SocketError.SocketError (-1)
/// when there is none.
/// </summary>
public delegate void AsyncSocketErrorHandler(object sender, SocketError errorCode);
