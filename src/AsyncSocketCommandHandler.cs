/// <summary>
/// Called by AsyncClientSocket at the end of each Update, so queued commands are handled once a
/// frame.
/// </summary>
public delegate void AsyncSocketCommandHandler(object sender);
