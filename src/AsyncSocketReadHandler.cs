/// <summary>
/// AsyncClientSocket's received event: the first size bytes of data are the stream bytes read since the
/// last poll.
/// </summary>
public delegate void AsyncSocketReadHandler(object sender, byte[] data, int size);
