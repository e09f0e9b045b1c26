/*
 * Wraps a TCP client socket so that status changes and received data reach callers only from
 * Update. Connect resolves the host and starts an asynchronous connect, and ConnectCallback, which
 * may run on another thread, only writes currentStatus. Each Update copies currentStatus into
 * lastStatus, and that setter raises OnConnected, OnDisconnected or OnError. Update then does one
 * non-blocking read, hands any buffered bytes to OnReceived, and calls CommandHandler. Each status
 * has its own lock because the two are written from different threads. Disconnect closes the
 * socket and returns both statuses to None, which Connect requires.
 */
using UnityEngine;
using System;
using System.Net;
using System.Net.Sockets;

public class AsyncClientSocket
{
	/// <summary>
	/// 1024 * 1024 - 1 = 1048575 bytes, the most that one Receive call can read.
	/// </summary>
	private const int ReceiveBufferSize = 1024 * 1024 - 1;

	private Socket socket;
	private byte[] receiveBuffer = new byte[ReceiveBufferSize];
	/// <summary>
	/// Holds bytes read during one Update until they are passed to OnReceived and cleared.
	/// </summary>
	private Packet receivePacket = new Packet();

	private object lastStatusLock = new object();
	/// <summary>
	/// Status already reported to listeners. Changing it is what raises events.
	/// </summary>
	private ENetStatus mLastStatus = ENetStatus.None;
	private object currentStatusLock = new object();
	/// <summary>
	/// Status written by socket operations and callbacks. Update moves it into lastStatus.
	/// </summary>
	private ENetStatus mCurrentStatus = ENetStatus.None;
	/// <summary>
	/// SocketError.SocketError (-1) means no code. SocketError 0 is Success, and the handlers
	/// ignore exceptions that carry it.
	/// </summary>
	private SocketError errorCode = SocketError.SocketError;

	public AsyncSocketCommandHandler CommandHandler = null;

	#region event

	public event AsyncSocketNotify OnConnected;
	public event AsyncSocketNotify OnDisconnected;
	public event AsyncSocketReadHandler OnReceived;
	public event AsyncSocketErrorHandler OnError;

	#endregion

	#region property

	public ENetStatus lastStatus
	{
		get
		{
			lock( lastStatusLock )
			{
				return mLastStatus;
			}
		}
		// Handlers run inside the lock. On Connected, a first read happens before OnConnected
		// fires, so that Update can deliver any early data.
		private set
		{
			lock( lastStatusLock )
			{
				if( mLastStatus == value )
				{
					return;
				}

				Debug.LogWarning( "Last Status " + mLastStatus + " -> " + value );

				mLastStatus = value;

				switch( mLastStatus )
				{
				case ENetStatus.Connected: // notify client on connected.
					Receive();

					if( OnConnected != null )
					{
						OnConnected( this );
					}

					break;

				case ENetStatus.Disconnected: // notify client on disconnected.
					if( OnDisconnected != null )
					{
						OnDisconnected( this );
					}

					break;

				case ENetStatus.Error: // notify client on error.
					if( OnError != null )
					{
						OnError( this, errorCode );
					}

					break;
				}
			}
		}
	}

	public ENetStatus currentStatus
	{
		get
		{
			lock( currentStatusLock )
			{
				return mCurrentStatus;
			}
		}
		private set
		{
			lock( currentStatusLock )
			{
				if( mCurrentStatus == value )
				{
					return;
				}

				// An Error arriving while idle is dropped, so a failure outside a connect attempt
				// does not latch an Error state.
				if( mCurrentStatus == ENetStatus.None && value == ENetStatus.Error )
				{
					return;
				}

				// The error code is appended only when one has been set.
				Debug.LogWarning( "Current Status " + mCurrentStatus + " -> " + value + (errorCode == SocketError.SocketError ? string.Empty : " Error Code = " + errorCode ) );

				mCurrentStatus = value;
			}
		}
	}

	#endregion

	public AsyncClientSocket()
	{
		Disconnect();
	}

	public void Disconnect()
	{
		if( socket != null )
		{
			try
			{
				// Shutdown is attempted only on a connected socket. A socket that never connected
				// is just closed.
				if( socket.Connected )
				{
					socket.Shutdown( SocketShutdown.Both );
				}
			}
			catch( SocketException e )
			{
				Debug.LogError( "Socket Shutdown SocketException" + e.Message );

				if( e.SocketErrorCode != SocketError.Success )
				{
					errorCode = e.SocketErrorCode;
					currentStatus = ENetStatus.Error;
				}
			}
			catch(Exception e)
			{
				Debug.LogError( "Socket Shutdown Exception : " + e.Message );

				errorCode = SocketError.SocketError;
				currentStatus = ENetStatus.Error;
			}

			try
			{
				socket.Close();
			}
			catch( SocketException e )
			{
				Debug.LogError( "Socket Close SocketException" + e.Message );

				if( e.SocketErrorCode != SocketError.Success )
				{
					errorCode = e.SocketErrorCode;
					currentStatus = ENetStatus.Error;
				}
			}
			catch(Exception e)
			{
				Debug.LogError( "Socket Close Exception : " + e.Message );

				errorCode = SocketError.SocketError;
				currentStatus = ENetStatus.Error;
			}

			socket = null;

			errorCode = SocketError.SocketError;
			// OnDisconnected fires here, unless Update already raised it for a connection the server
			// closed. lastStatus then drops to None without another event, and Connect becomes
			// possible again.
			currentStatus = ENetStatus.Disconnected;
			lastStatus = ENetStatus.Disconnected;
		}

		// Every path ends in None, including the constructor's call with no socket, so a later
		// Connect is accepted.
		errorCode = SocketError.SocketError;
		currentStatus = ENetStatus.None;
		lastStatus = ENetStatus.None;
	}

	public void Connect( string host, int port )
	{
		// After an error or a server close, Disconnect must be called before this returns anything
		// but early.
		if( currentStatus != ENetStatus.None )
		{
			return;
		}

		Debug.LogWarning("Connect");

		// Resolution is synchronous, and only the first returned address is used.
		IPAddress[] addrs = Dns.GetHostAddresses(host);
		IPEndPoint endpoint = new IPEndPoint( addrs[0], port );

		try
		{
		    //CreateSocket Check Errorcode.
		    socket = new Socket( endpoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp );
		}
		catch(Exception e)
		{
		    Debug.LogWarning( "Init Exception : " + e.Message );
		}

		try
		{
		    //Connect Check Errorcode.
			errorCode = SocketError.SocketError;
			// Connecting is set before BeginConnect so that an Error from a synchronous failure is
			// not discarded by the None-to-Error rule.
			currentStatus = ENetStatus.Connecting;
			// Connecting raises no event. It only keeps lastStatus in step.
			lastStatus = ENetStatus.Connecting;

			socket.BeginConnect( endpoint, new AsyncCallback( ConnectCallback ), socket );
		}
		catch( SocketException e )
		{
		    Debug.LogError( "Connect SocketException : " + e.Message );

		    if( e.SocketErrorCode != SocketError.Success )
		    {
		        errorCode = e.SocketErrorCode;
		        currentStatus = ENetStatus.Error;
		    }
		}
		catch( Exception e )
		{
		    Debug.LogError( "Connect Exception : " + e.Message );

		    errorCode = SocketError.SocketError;
		    currentStatus = ENetStatus.Error;
		}
	}

	private void ConnectCallback( IAsyncResult ar )
	{
		try
		{
			// No events fire here. Update reports the new currentStatus on its next call.
			socket = (Socket) ar.AsyncState;
			socket.EndConnect( ar );

			errorCode = SocketError.SocketError;
			currentStatus = ENetStatus.Connected;
		}
		catch( SocketException e )
		{
		    Debug.LogError( "ConnectCallback SocketException : " + e.Message );

		    if( e.SocketErrorCode != SocketError.Success )
		    {
		        errorCode = e.SocketErrorCode;
		        currentStatus = ENetStatus.Error;
		    }
		}
		catch( Exception e )
		{
		    Debug.LogError( "ConnectCallback Exception : " + e.Message );

		    errorCode = SocketError.SocketError;
		    currentStatus = ENetStatus.Error;
		}
	}

	/// <summary>
	/// Sends synchronously on the caller's thread. When there is no connected socket, data is
	/// dropped without any notice.
	/// </summary>
	public void Send( byte[] data, int index, int count )
	{
		if( socket == null )
		{
			return;
		}

		if( !socket.Connected )
		{
			return;
		}

		try
		{
			socket.Send( data, index, count, SocketFlags.None );
		}
		catch( SocketException e )
		{
		    Debug.LogError( "Send SocketException : " + e.Message );

		    if( e.SocketErrorCode != SocketError.Success )
		    {
		        errorCode = e.SocketErrorCode;
		        currentStatus = ENetStatus.Error;
		    }
		}
		catch( Exception e )
		{
		    Debug.LogError( "Send Exception : " + e.Message );

		    errorCode = SocketError.SocketError;
		    currentStatus = ENetStatus.Error;
		}
	}

	private void Receive()
	{
		if( socket == null )
		{
			return;
		}

		if( !socket.Connected )
		{
			return;
		}

		// Checking Available keeps the polled Receive from blocking the caller; with nothing
		// available, a readable socket means the server closed it, and Receive then reads 0 bytes.
		if( socket.Available <= 0 && !socket.Poll( 0, SelectMode.SelectRead ) )
		{
			return;
		}
		
		try
		{
			int count = socket.Receive(receiveBuffer);
			// A read of 0 bytes adds nothing. It only marks the close below.
			receivePacket.WriteBytes(receiveBuffer, 0, count);

			if( count == 0 )
			{
				// OnDisconnected fires on the following Update, when lastStatus copies this value.
				currentStatus = ENetStatus.Disconnected;
			}
		}
		catch( SocketException e )
		{
		    Debug.LogError( "Receive SocketException : " + e.Message );

		    if( e.SocketErrorCode != SocketError.Success )
		    {
		        errorCode = e.SocketErrorCode;
		        currentStatus = ENetStatus.Error;
		    }
		}
		catch( Exception e )
		{
		    Debug.LogError( "Receive Exception : " + e.Message );

		    errorCode = SocketError.SocketError;
		    currentStatus = ENetStatus.Error;
		}
	}

	/// <summary>
	/// Call this once per frame from a single thread. Status sync runs first so that listeners
	/// learn of a connect or close before data from the same frame is delivered.
	/// </summary>
	public void Update()
	{
		lastStatus = currentStatus;

		Receive();

		if( receivePacket.Length > 0 )
		{
			if( OnReceived != null )
			{
				// All bytes gathered this call are delivered together. The packet is then cleared,
				// so handlers must copy anything they keep.
				OnReceived( this, receivePacket.GetData(), receivePacket.Length );
			}

			receivePacket.Clear();
		}

		if(CommandHandler != null) {
			// Runs after delivery, so the handler sees this frame's data already dispatched.
			CommandHandler(this);
		}
	}
}
