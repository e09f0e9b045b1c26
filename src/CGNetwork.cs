/*
 * Keeps one scene-wide network component that owns an asynchronous client socket, cuts its
 * incoming byte stream into framed commands and sends framed commands back. Received bytes are
 * un-XORed and appended to recPacket, then Decode_Packet cuts them into frames. Finished commands
 * wait in a static queue until the socket's CommandHandler event drains them through
 * Handle_Commands into onCommand. SendPacket builds the same frame shape in the shared sendPacket,
 * XORs it and hands it to the socket. Start must run before socket callbacks can reach this
 * component, and static helpers reach it through instance, which finds or creates it.
 */
using UnityEngine;
using System;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;

using UnityEngine.Networking;

using LuaInterface;

public class CGNetwork : MonoBehaviour
{
    #region 參數 Field

    private const int MAX_COMMANDS = 1024;

    /// <summary>
    /// The one socket every static call reuses; Connect and Reset disconnect it before doing
    /// anything else.
    /// </summary>
    private AsyncClientSocket asyncClient = new AsyncClientSocket();

    /// <summary>
    /// Every byte of a frame is XORed with this value on send and again on receive, and applying it
    /// twice restores the original byte.
    /// </summary>
    private const byte COMMAND_XOR_BYTE = 0xA8;

    /// <summary>
    /// A frame header is six bytes: the two marker bytes, a 16-bit total frame length that counts
    /// the header itself, then one main-kind byte and one sub-kind byte.
    /// </summary>
    private const byte COMMAND_HEADER_LENGTH = 6;
    private const byte COMMAND_HEADER_BYTE1 = 123;  // ASCII : "{"
    private const byte COMMAND_HEADER_BYTE2 = 125;    // ASCII : "}"
    private const ushort COMMAND_HEADER_USHORT = 32123; // == 123 | ( 125 << 8 )

    /// <summary>
    /// Receive buffer; it may hold a partial frame between socket callbacks until the rest arrives.
    /// </summary>
    private Packet recPacket = new Packet();
    /// <summary>
    /// Reused for every outgoing frame and cleared at the start of each SendPacket, so only one
    /// frame is built in it at a time.
    /// </summary>
    private Packet sendPacket = new Packet();

    /// <summary>
    /// Static, so decoded commands wait here in arrival order until Handle_Commands drains them.
    /// </summary>
    private static Queue<Command> commands = new Queue<Command>();

#region Debug
    /// <summary>
    /// When this and Is_Debug_UIShow are both true, Connect ignores its address and uses
    /// ConnectIP_Str instead.
    /// </summary>
    private static bool Is_Debug_Mode = false;
    /// <summary>
    /// Parsed as host or host:port; without a part after the colon the caller's port is kept.
    /// </summary>
    private static string ConnectIP_Str = "127.0.0.1";
    private static string Debug_Mode_Str = "是否連接到 {0} : {1}" ;
    private static bool Is_Debug_UIShow = false;
#endregion

    #endregion

    #region 事件 Events

    /// <summary>
    /// Static hooks raised from the socket callbacks below; each is invoked only when something has
    /// subscribed to it.
    /// </summary>
    public static Action onSocketError;
    public static Action onSocketConnected;
    public static Action onSocketDisconnected;
    public static CommandHandler onCommand;

    #endregion



    #region Instance

    private static CGNetwork m_Instance = null;

    /// <summary>
    /// Lazy accessor: returns the cached component, else one found in the scene, else a fresh
    /// component on a new GameObject named after the type.
    /// </summary>
    public static CGNetwork instance
    {
        get
        {
            // 尋找
            if (m_Instance == null)
            {
                m_Instance = GameObject.FindObjectOfType<CGNetwork>();

                // 建立
                if (m_Instance == null)
                {
                    m_Instance = new GameObject(typeof(CGNetwork).ToString()).AddComponent<CGNetwork>();
                }
            }
            return m_Instance;
        }
    }

    #endregion

    #region 建立 Setup

    /// <summary>
    /// Caches itself as the instance, replacing any component cached before.
    /// </summary>
    void Awake()
    {
        m_Instance = this;
    }

    /// <summary>
    /// The CommandHandler subscription is what finally delivers queued commands to onCommand;
    /// before Start runs, socket events have no handler here.
    /// </summary>
    void Start()
    {
        asyncClient.OnConnected += OnSocketConnect;
        asyncClient.OnDisconnected += OnSocketDisconnect;
        asyncClient.OnReceived += OnSocketRecieve;
        asyncClient.OnError += OnSocketError;
        asyncClient.CommandHandler += Handle_Commands;
    }

    #endregion

    #region 結束 Terminate

    void OnDestroy()
    {
        asyncClient.Disconnect();
    }

    #endregion

    #region 每幀更新 Per Update

    void Update()
    {
        asyncClient.Update();
    }

    #endregion

    #region 靜態基本函數 Sthatic Function

    #region 連接 Connect

    public static void Connect(string address, int port)
    {
#region Debug IP
        if ( Is_Debug_Mode && Is_Debug_UIShow )   //Debug Mode
        {
            string [] arySplit = ConnectIP_Str.Split( ':' );
            address = arySplit[0];
            if ( arySplit.Length > 1 )
                port = Convert.ToInt32( arySplit[1] );

            instance.asyncClient.Disconnect();
            instance.asyncClient.Connect( address, port );
            return;
        }
#endregion
        // Disconnect comes before Connect in both branches, so repeated calls retarget the one
        // socket.
        instance.asyncClient.Disconnect();
        instance.asyncClient.Connect(address, port);
    }

    #endregion

    #region 網路是否可用 NetworkAvailible

    public static bool NetworkAvailible()
    {
        return !Network.player.ipAddress.Equals("0.0.0.0");
    }

    #endregion

    #region 重置 Reset

    /// <summary>
    /// Drops the connection and both buffers, discarding any partial received frame and any frame
    /// being built.
    /// </summary>
    public static void Reset()
    {
        instance.asyncClient.Disconnect();
        instance.recPacket.Clear();
        instance.sendPacket.Clear();
    }

    #endregion


    #endregion





    #region 事件Callback Events Handlers

    /// <summary>
    /// Runs for each chunk from the socket; size, not data.Length, bounds the valid bytes, and the
    /// XOR is undone in place in the caller's array.
    /// </summary>
    private void OnSocketRecieve(object sender, byte[] data, int size)
    {
        if (data == null || data.Length <= 0 || size <= 0) return;

        // 反XOR
        for (int i = 0; i < size; i++)
        {
            data[i] ^= COMMAND_XOR_BYTE;
        }

        // 寫入
        recPacket.WriteBytes(data, 0, size);
    
        // 解碼 處理完所有封包
        while (recPacket.Length > 0)
        {
            // 解碼
            Command command = null;
            // Each pass tries to take one whole frame from the read position, so several frames in
            // one chunk are decoded in turn.
            EDecodeResult eDecodeResult = Decode_Packet(out command, ref recPacket);

            switch(eDecodeResult)
            {
                // 解碼成功
                case EDecodeResult.Success:
                // The command is only queued here; onCommand runs later, from Handle_Commands.
                commands.Enqueue(command);
                break;
                
                // Header Code 解析前兩個 Byte 是否為控端標頭
                case EDecodeResult.ERR_HeaderCode:
                // 資料錯誤 清除所有資料
                recPacket.Clear();
                // After the buffer is emptied, decoding resumes with the next chunk, which is then
                // expected to begin at a frame's marker bytes.
                break;
                
                // Length 封包長度錯誤
                case EDecodeResult.ERR_Length:
                // 等待下個封包
                // The partial frame moves to the front first, so consumed bytes do not pile up.
                recPacket.MoveDataToHead();
                // Returning here keeps the partial frame for the next chunk to complete.
                return;
            }

        }

        // 封包尚未處理完畢
        if (recPacket.ReadIndex > 0 && recPacket.Length > 0)
        {
            // Shifts the unread bytes to the front so consumed data does not keep growing the
            // buffer.
            recPacket.MoveDataToHead();
        }
        else
        {
            // Nothing unread remains, so the buffer is reset.
            recPacket.Clear();
        }
    }
    

    private void OnSocketConnect(object sender = null)
    {
        Debug.LogWarning("Socket Connected");

        if (onSocketConnected != null)
        {
            onSocketConnected();
        }
    }

    private void OnSocketDisconnect(object sender)
    {
        Debug.LogWarning("Socket Disconnected");

        if (onSocketDisconnected != null)
        {
            onSocketDisconnected();
        }
    }

    private void OnSocketError(object sender, SocketError errorCode)
    {
        Debug.LogWarning("Socket Error " + errorCode);

        // Both buffers are dropped on error so stale partial data is not decoded together with
        // later bytes.
        recPacket.Clear();
        sendPacket.Clear();

        if (onSocketError != null)
        {
            onSocketError();
        }

    }

    #endregion
    //======================================================================


    #region 命令 Commands

    public delegate void CommandHandler(double mainKind, double subKind, Packet packet);

    #endregion

    //======================================================================

    #region 解碼 Decode Packet

    private EDecodeResult Decode_Packet(out Command command, ref Packet recPacket)
    {
        // The read position moves only after every check passes, so an ERR_Length result can be
        // retried unchanged once more bytes arrive.
        command = null;

        if (recPacket.Length < COMMAND_HEADER_LENGTH)
        {
            // 等待下個封包
            return EDecodeResult.ERR_Length;
        }

        // Peeks without advancing; '{' followed by '}' reads as 32123 on a little-endian platform.
        var usHeader = BitConverter.ToUInt16(recPacket.GetData(), recPacket.ReadIndex);

        //  { == 123 | } << 8 == 125
        if (usHeader != COMMAND_HEADER_USHORT)
        {
            // 不是控端封包
            return EDecodeResult.ERR_HeaderCode;
        }

        // 取得封包長度
        UInt16 frameLength = BitConverter.ToUInt16(recPacket.GetData(), recPacket.ReadIndex + 2);

        // A length under six cannot cover the header, so it is handled like a bad marker and the
        // buffer is dropped.
        if (frameLength < COMMAND_HEADER_LENGTH)
        {
            // 封包長度小於標頭長度 資料錯誤
            return EDecodeResult.ERR_HeaderCode;
        }

        // 實際長度 - 封包標頭長度
        int length = frameLength - COMMAND_HEADER_LENGTH;

        // Example: frameLength 10 means a 4-byte body, so decoding waits until at least 10 unread
        // bytes are buffered.
        if (recPacket.Length < length + COMMAND_HEADER_LENGTH)
        {
            // 等待下個封包
            return EDecodeResult.ERR_Length;
        }
#region
        // 讀取 NetWork Header
        ushort siPacketLength = recPacket.Read<byte>();            // 封包長度

        // This read, the one before it and the next one consume the four bytes already checked
        // above: the two marker bytes and the 16-bit length.
        byte usEncode = recPacket.Read<byte>();                    // 加解密值

        ushort usHashValue = recPacket.Read<ushort>();             // 識別碼
#endregion

        // 建立 Client Command
        command = new Command();

        // 讀取 主次命令
        command.mainKind = recPacket.Read<byte>();                 //主命令
        // After the two kind bytes the read position sits at the body, whose length bytes go into
        // the command's own packet below.
        command.subKind = recPacket.Read<byte>();         //次命令

        // 寫入 封包 Packet
#region

        // ========== 自 recPacket 讀入至 command.packet ===========
        command.packet.WriteInt32(recPacket, length);
#endregion
        // 解碼成功
        return EDecodeResult.Success;
    }

    /// <summary>
    /// Result of one decode attempt, which OnSocketRecieve uses to queue the command, drop the
    /// buffer or wait for more data.
    /// </summary>
    private enum EDecodeResult
    {
        Success,
        ERR_HeaderCode,
        ERR_Length
    }

#endregion

    //======================================================================
    #region 處理 Commands

    private void Handle_Commands(object sender)
    {
        // Each command is dequeued before its handler runs, so a throwing handler is logged and
        // the rest of the queue is still dispatched.
        while (commands.Count > 0)
        {
            Command command = commands.Dequeue();

            try
            {
                if (onCommand != null)
                {
                    onCommand(command.mainKind, command.subKind, command.packet);
                }
            }
            catch (System.Exception exception)
            {
                Debug.LogException(exception);
            }
        }
    }

    #endregion


    //==============================================================
    //==============================================================
    #region 封包 Packet

    public static void SendPacket(byte mainKind, byte subKind, Packet packet)
    {
        // Get Length
        int sendLength = packet != null ? packet.Length : 0;

        // Clear
        instance.sendPacket.Clear();

        // ========== *寫入封包標頭* =====================
        instance.sendPacket.Write(COMMAND_HEADER_BYTE1);                //標頭字元 = { 123

        instance.sendPacket.Write(COMMAND_HEADER_BYTE2);                //標頭字元 = } 125
        // ========== *寫入封包標頭* =====================


        // ========== **寫入 Header** =====================
        instance.sendPacket.Write((ushort)(COMMAND_HEADER_LENGTH + sendLength));   //封包長度

        // Example: a 4-byte body makes the length field 10; the ushort cast keeps only 16 bits, so
        // the field can express totals up to 65535.
        instance.sendPacket.Write(mainKind);

        instance.sendPacket.Write(subKind);

        // ========== **寫入 Header** =====================


        // ========== ***寫入資料 Packet*** ==============
        if (sendLength > 0)
        {
            // A null packet or empty body yields a six-byte header-only frame; the whole frame,
            // header included, is then XORed so the receiver's single XOR pass restores it.
            instance.sendPacket.WriteInt32(packet, sendLength);
        }
        // ========== ***寫入資料 Packet*** ==============

        //XOR
        instance.sendPacket.XOR(COMMAND_XOR_BYTE, COMMAND_HEADER_LENGTH+ sendLength);// 把標頭到最後都做XOR
        // Send
        instance.asyncClient.Send(instance.sendPacket.GetData(), instance.sendPacket.ReadIndex, instance.sendPacket.Length);
    }

    #endregion


    #region Web 操作

        #region 從網頁下載 DownloadFromPage
    
        // 外部服務器
        public static void DownloadFromPage(string iUrl, LuaFunction iLuaCallback)
        {
            // Without a callback there is nowhere to report a result, so no download is started.
            if (iLuaCallback == null) return;
    
            // A null or empty URL is reported through the callback as a message string instead of
            // a boolean.
            if (iUrl == null || iUrl == string.Empty)
            {
                iLuaCallback.Call("iUrl is null");
                return;
            }
    
            // Started on the singleton component, so the coroutine stops if that component's
            // GameObject is destroyed.
            instance.StartCoroutine(IEnumerator_DownloadFromPage(iUrl, iLuaCallback));
        }
    
        /// <summary>
        /// Callback contract: false alone on a request error, otherwise true with the response as
        /// text and as raw bytes; the request is disposed in both cases.
        /// </summary>
        public static IEnumerator IEnumerator_DownloadFromPage(string iUrl, LuaFunction iLuaCallback)
        {
            using (var _Request = UnityWebRequest.Get(iUrl))
            {
                _Request.downloadHandler = new DownloadHandlerBuffer();
                yield return _Request.Send();
                if (_Request.isError)
                {
                    Debug.LogError("2018.02.13 - DownloadFromPage _Request Error : " + _Request.error);
                    Debug.LogError("2018.02.13 - DownloadFromPage _Request iUrl : " + iUrl);
                    Debug.LogError("2018.02.13 - DownloadFromPage _Request.downloadHandler.text : " + _Request.downloadHandler.text);
                    iLuaCallback.Call(false);
                    yield break;
                }
                iLuaCallback.Call(true, _Request.downloadHandler.text, _Request.downloadHandler.data);
            }
        }
        #endregion
    #endregion
}
