/*
 * Runs one TCP connection to a server, with socket work on callback threads and all handling on
 * the main thread in DoUpdate. Callbacks read length-prefixed frames and, together with connection
 * changes, queue VReadMessage items under a lock. DoUpdate drains that queue, turns the synthetic
 * connection ids into events, passes real ids to registered handlers, checks pending replies for
 * timeout, then writes queued outgoing frames. Connect arms a timer that DoUpdate checks to retry
 * an unanswered connect, up to the given count. Requests that expect a reply are tracked in a wait
 * list; requests made while not connected go to a fail list and are reported as a disconnect.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

namespace Dalmevia
{
    public class VNetConnect : VLogic
    {
        /// <summary>
        /// Two bytes of message id followed by two bytes of body length, each low byte first.
        /// </summary>
        private const int HEAD_SIZE = 4;

        private string _ip = string.Empty;
        private int _port;

        /// <summary>
        /// Retries left. Connect overwrites it, and DoUpdate counts it down on each expired connect
        /// timer.
        /// </summary>
        private int _reConnectCount = 5;
        /// <summary>
        /// Seconds a connect attempt may take before DoUpdate closes it and retries.
        /// </summary>
        private float _delayCheckInterval = 5f;
        private VTimer _delayCheckTimer;
        /// <summary>
        /// Set from the main thread and from socket callbacks alike.
        /// </summary>
        private EClientState _state;

        public event Action<VNetConnect> onConnectSuccess;
        public event Action<VNetConnect> onConnectFail;
        public event Action<VNetConnect> onDisConnect;
        public event Action<VNetConnect> onNoResponse;
        public string ip { get { return _ip; } }
        public int port { get { return _port; } }
        public EClientState state { get { return _state; } }

        private string _clientAESKey;
        public string clientAESKey { get { return _clientAESKey; } }

        /// <summary>
        /// One tracker per incoming id: its handler, plus a state this class sets to Waiting,
        /// Finish or TimeOut.
        /// </summary>
        private Dictionary<MsgID, VMessageTracker> _msgid2handleDict = new Dictionary<MsgID, VMessageTracker>();
        /// <summary>
        /// Filled from socket threads under a lock on itself. UpdateReceive moves its contents into
        /// _tempReceiveMessageList, so handlers run outside the lock.
        /// </summary>
        private List<VReadMessage> _receiveMessageList = new List<VReadMessage>();
        private List<VReadMessage> _tempReceiveMessageList = new List<VReadMessage>();
        private List<VSendMessage> _sendMessageList = new List<VSendMessage>();
        /// <summary>
        /// Requests awaiting a reply. Finished or timed-out entries are collected in
        /// _temWaitMessageList and removed after the scan.
        /// </summary>
        private List<VWaitMessage> _waitMessageList = new List<VWaitMessage>();
        private List<VWaitMessage> _temWaitMessageList = new List<VWaitMessage>();
        /// <summary>
        /// Requests that timed out or were made while not connected; in this class only
        /// ClearMessage empties it.
        /// </summary>
        private List<VFailMessage> _sendFailMessage = new List<VFailMessage>();
        private TcpClient _tcpClient;

        //不需要加密的消息
        private List<MsgID> _notEncryptReqMsgList = new List<MsgID>();
        /// <summary>
        /// Reply ids that take the unencrypted path in EndRead; request ids are checked against the
        /// list above in UpdateSend.
        /// </summary>
        private List<MsgID> _notEncryptAckMsgList = new List<MsgID>();

        public VNetConnect()
        {
            // The first 32 characters of a new hyphenated Guid string; this class only exposes it.
            _clientAESKey = Guid.NewGuid().ToString().Substring(0, 32);
        }

        /// <summary>
        /// Posts a synthetic connection-event id with no payload, so DoUpdate handles it on the
        /// main thread like a server message.
        /// </summary>
        void MakeNetworkMessage(MsgID msdID)
        {
            AddReceiveMessage(new VReadMessage(null, msdID));
        }

        /// <summary>
        /// Registering the same handler again for an id only logs a warning; a different handler
        /// for an id already registered throws. This class has no way to remove a handler.
        /// </summary>
        public void AddOnMessageHandler(MsgID messageID, Action<VReadMessage> handler, bool isRequest)
        {
            if (_msgid2handleDict.ContainsKey(messageID) && _msgid2handleDict[messageID].Haneld != handler)
            {
                throw new Exception("Repeat add MessageID " + messageID);
            }
            if (!_msgid2handleDict.ContainsKey(messageID))
            {
                _msgid2handleDict.Add(messageID, new VMessageTracker(handler, isRequest));
            }
            else
            {
                Debug.LogWarning("同一函数对同一消息不能多次注册!");
            }
        }

        /// <summary>
        /// Called from socket threads and from the main thread, hence the lock that UpdateReceive
        /// also takes.
        /// </summary>
        void AddReceiveMessage(VReadMessage rm)
        {
            lock (_receiveMessageList)
            {
                _receiveMessageList.Add(rm);
            }
        }

        /// <summary>
        /// Marks NotConnect before closing, so the read failure the close triggers is not reported
        /// as a disconnect (see OnEndRead). Errors from Close are logged and swallowed, and the
        /// client reference is dropped either way.
        /// </summary>
        void ManaulClose()
        {
            _state = EClientState.NotConnect;
            try
            {
                if (_tcpClient != null)
                {
                    _tcpClient.Close();
                }
            }
            catch (Exception e)
            {
                Debug.LogError("close tcpclient fail " + e.ToString());
            }
            _tcpClient = null;
        }

        /// <summary>
        /// Receiving runs first, so a disconnect handled this frame closes the client, and
        /// UpdateSend then discards the queued sends instead of writing them.
        /// </summary>
        public override void DoUpdate()
        {
            UpdateReceive();
            UpdateSend();

            // The timer is cleared before reconnecting, because Connect sets up a new one. It is read
            // once, because a connect callback on a socket thread may clear it meanwhile.
            VTimer delayCheckTimer = _delayCheckTimer;
            if (delayCheckTimer != null && delayCheckTimer.IsExpired(false))
            {
                _delayCheckTimer = null;
                // Once OnEndConnect has set Connected, an expiring timer causes nothing further.
                if (_state != EClientState.Connected)
                {
                    ManaulClose();
                    // Example: Connect(2) gives the first attempt plus two retries, made as
                    // Connect(1) and Connect(0). The next expiry takes the count to -1 and raises
                    // onConnectFail.
                    _reConnectCount--;
                    if (_reConnectCount >= 0)
                    {
                        Connect(_reConnectCount);
                        Debug.Log(GetType() + " " + _delayCheckInterval + " 秒未连接成功,正在尝试重连,IP:" + _ip + ",端口:" + _port);
                    }
                    else
                    {
                        if (onConnectFail != null)
                            onConnectFail(this);
                        Debug.LogError(GetType() + " 多次重连仍未成功!,");
                    }
                }
            }
        }

        /// <summary>
        /// Drains the shared queue under the lock, then handles each message outside it. A
        /// close-type event closes the client, raises its event and ends the batch; the rest of the
        /// batch is discarded when the temp list is cleared.
        /// </summary>
        void UpdateReceive()
        {
            lock (_receiveMessageList)
            {
                _tempReceiveMessageList.AddRange(_receiveMessageList);
                _receiveMessageList.Clear();
            }
            for (int i = 0, len = _tempReceiveMessageList.Count; i < len; i++)
            {
                var message = _tempReceiveMessageList[i];
                MsgID id = message.messageID;
                Debug.Log("收到消息,msgid:" + id);
                if (id == MsgID.CLIENT_DISCONNECT || id == MsgID.CLIENT_CONNECT_FAILED || id == MsgID.CLIENT_NO_RESPONSE)
                {
                    ManaulClose();
                    if (id == MsgID.CLIENT_DISCONNECT && onDisConnect != null)
                    {
                        onDisConnect(this);
                    }
                    if (id == MsgID.CLIENT_CONNECT_FAILED && onConnectFail != null)
                    {
                        onConnectFail(this);
                    }
                    if (id == MsgID.CLIENT_NO_RESPONSE && onNoResponse != null)
                    {
                        onNoResponse(this);
                    }
                    break;
                }
                // CLIENT_CONNECTED raises onConnectSuccess only and is not passed to any
                // registered handler.
                if (id == MsgID.CLIENT_CONNECTED)
                {
                    if (onConnectSuccess != null)
                    {
                        onConnectSuccess(this);
                    }
                    continue;
                }
                // Ids with no registered handler are dropped without a log beyond the receipt
                // line.
                if (_msgid2handleDict.ContainsKey(id))
                {
                    //请求的消息
                    VMessageTracker tracker = _msgid2handleDict[id];
                    try
                    {
                        // Only the first matching wait entry is finished. The tracker, shared by
                        // every wait entry with this reply id, is marked Finish, so the timeout
                        // pass below removes all of them.
                        for (int j = 0, len2 = _waitMessageList.Count; j < len2; j++)
                        {
                            if (_waitMessageList[j] != null && _waitMessageList[j].waitId == id)
                            {
                                tracker.State = EMessageState.Finish;
                                _waitMessageList[j].FinishWait();
                                break;
                            }
                        }

                        // An exception thrown by the handler is logged and does not stop the rest
                        // of the batch.
                        tracker.Haneld(_tempReceiveMessageList[i]);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(this.GetType() + ":" + e.Message + "\n" + e.StackTrace + "\n" + e.TargetSite + "");
                    }
                    continue;
                }
            }

            //等待消息超时检测
            for (int index = 0, len = _waitMessageList.Count; index < len; index++)
            {
                // The tracker is indexed directly, because SendMessage adds a wait entry only for
                // a reply id it found registered.
                if (_msgid2handleDict[_waitMessageList[index].waitId].State == EMessageState.Finish)
                {
                    _temWaitMessageList.Add(_waitMessageList[index]);
                    continue;
                }
                // Each entry ticks its own resend counter. At zero the request moves to the fail
                // list, the tracker is marked TimeOut and CLIENT_NO_RESPONSE is queued for the
                // next frame.
                _waitMessageList[index].Update();
                if (_waitMessageList[index].resendNum <= 0)
                {
                    VFailMessage failMessage = new VFailMessage(_waitMessageList[index].resendID, _waitMessageList[index].waitId, _waitMessageList[index].msg, _waitMessageList[index].only);
                    _sendFailMessage.Add(failMessage);
                    _msgid2handleDict[_waitMessageList[index].waitId].State = EMessageState.TimeOut;
                    _waitMessageList[index].FinishWait();
                    _temWaitMessageList.Add(_waitMessageList[index]);
                    MakeNetworkMessage(MsgID.CLIENT_NO_RESPONSE);
                }
            }
            // Removal waits until after the scan, so the index-based walk is not disturbed.
            for (int i = 0, len = _temWaitMessageList.Count; i < len; i++)
            {
                _waitMessageList.Remove(_temWaitMessageList[i]);
            }
            _temWaitMessageList.Clear();
            _tempReceiveMessageList.Clear();
        }

        /// <summary>
        /// Writes queued requests only while connected; otherwise the queue is discarded at the
        /// end. A write error returns before the clear, leaving the queue for a later frame.
        /// Example frame for id 0x0102 with a 5-byte body: 02 01 05 00, then the 5 body bytes.
        /// </summary>
        void UpdateSend()
        {
            if (_state == EClientState.Connected && _tcpClient != null)
            {
                int count = _sendMessageList.Count;
                for (int i = 0; i < count; i++)
                {
                    //发送消息
                    //2个字节 消息码
                    //2个字节 数据长度
                    //N个字节数据
                    byte[] msg = _sendMessageList[i].Msg;
                    // The payload field is a UInt16; SendMessage refuses longer bodies.
                    UInt16 length = (UInt16)msg.Length;   //包大小
                    UInt16 msgid = (UInt16)_sendMessageList[i].messageID;

                    byte[] encryptMsg = new byte[0];

                    if (V.ConnectsModule<VConnectModule>().encryptNetMsg && !_notEncryptReqMsgList.Contains(_sendMessageList[i].messageID))
                    {
                        length = (ushort)encryptMsg.Length;
                    }
                    else
                    {
                        encryptMsg = msg;
                    }



                    byte[] message = new byte[length + HEAD_SIZE];

                    //协议码
                    message[0] = (byte)(msgid & 0xFF);
                    message[1] = (byte)((msgid >> 8) & 0xFF);
                    //消息长度
                    message[2] = (byte)(length & 0xFF);
                    message[3] = (byte)((length >> 8) & 0xFF);
                    encryptMsg.CopyTo(message, HEAD_SIZE);

                    //异步写数据 注意: 如果没有这个线程发消息会丢失
                    try
                    {
                        // BeginWrite returns at once. Completion and any later error arrive in
                        // OnEndWrite on another thread, with the client passed along to compare
                        // against the current one.
                        var stream = _tcpClient.GetStream();
                        if (stream.CanWrite)
                        {
                            stream.BeginWrite(message, 0, message.Length, OnEndWrite, _tcpClient);
                            Debug.Log(GetType() + ",发送消息:" + _sendMessageList[i].messageID);
                        }
                    }
                    catch (SocketException e)
                    {
                        Debug.LogError(e);
                        // Closing plus a queued disconnect lets UpdateReceive close the client and
                        // raise onDisConnect on the next frame.
                        _state = EClientState.Closing;
                        MakeNetworkMessage(MsgID.CLIENT_DISCONNECT);
                        return;
                    }
                    catch
                    {
                        _state = EClientState.Closing;
                        MakeNetworkMessage(MsgID.CLIENT_DISCONNECT);
                        return;
                    }
                }

            }
            _sendMessageList.Clear();
        }

        /// <summary>
        /// A write error on a client that has since been replaced is not reported.
        /// </summary>
        void OnEndWrite(IAsyncResult ar)
        {
            //回收资源
            TcpClient client = (TcpClient)ar.AsyncState;
            try
            {
                Stream stream = client.GetStream();
                stream.EndWrite(ar);
            }
            catch (SocketException e)
            {
                Debug.LogError(e);
                if (client.Equals(_tcpClient))
                {
                    _state = EClientState.Closing;
                    MakeNetworkMessage(MsgID.CLIENT_DISCONNECT);
                }
            }
            catch
            {
                if (client.Equals(_tcpClient))
                {
                    _state = EClientState.Closing;
                    MakeNetworkMessage(MsgID.CLIENT_DISCONNECT);
                }
            }
        }

        /// <summary>
        /// Only drops event subscribers; the socket is left as it is.
        /// </summary>
        public override void DoDestroy()
        {
            this.onConnectSuccess = null;
            this.onConnectFail = null;
            this.onDisConnect = null;
            this.onNoResponse = null;
        }

        /// <summary>
        /// Changing the address closes any live connection first but does not reconnect.
        /// </summary>
        public void SetAddressInfo(string ip, int port)
        {
            if (_state != EClientState.NotConnect)
            {
                ManaulClose();
            }
            _ip = ip;
            _port = port;
        }

        /// <summary>
        /// Only types in the same namespace as EmptyMsg are accepted. The body is serialized with
        /// protobuf-net and queued, and UpdateSend writes it on the next DoUpdate if connected.
        /// </summary>
        public void SendMessage<T>(MsgID wProtocolID, T msg)
        {
            Type type = typeof(T);
            if (type.Namespace.Equals(typeof(EmptyMsg).Namespace))
            {
                MemoryStream stream = new MemoryStream();
                Serializer.Serialize(stream, msg);
                // 包头的长度只有 2 个字节, 更长的消息无法发送
                if (stream.Length > UInt16.MaxValue)
                {
                    Debug.LogError("消息 " + wProtocolID + " 长度 " + stream.Length + " 超出 65535, 无法发送!");
                    return;
                }
                _sendMessageList.Add(new VSendMessage(stream.ToArray(), wProtocolID));
            }
            else
                Debug.LogError("只允许发送 Protocol 定义的类型对象!");
        }

        /// <summary>
        /// When connected, a request for a registered reply id marks its tracker Waiting, queues
        /// the body and adds a wait entry; an unregistered reply id sends nothing. With only set, a
        /// matching pending request blocks the send. When not connected, the request is added to
        /// the fail list, and a disconnect event is queued unless a connect is in progress.
        /// </summary>
        public void SendMessage<T>(MsgID sendId, MsgID receiveId, T msg, bool openCircle = true, bool only = false)
        {
            Type type = typeof(T);
            if (type.Namespace.Equals(typeof(EmptyMsg).Namespace))
            {
                if (_state == EClientState.Connected)
                {
                    if (only)
                    {
                        for (int i = 0, len = _waitMessageList.Count; i < len; i++)
                        {
                            if (_waitMessageList[i].resendID == sendId && _waitMessageList[i].waitId == receiveId)
                            {
                                Debug.LogWarning("消息 sendID:" + sendId + ",waitID:" + receiveId + "上一次请求还未完成,无法发送!");
                                return;
                            }
                        }
                    }
                    //开启请求超时机制
                    if (_msgid2handleDict.ContainsKey(receiveId))
                    {
                        _msgid2handleDict[receiveId].State = EMessageState.Waiting;
                        SendMessage(sendId, msg);
                        VWaitMessage waitMessage = new VWaitMessage(sendId, receiveId, msg, only);
                        _waitMessageList.Add(waitMessage);
                    }
                    return;
                }

                //网络断掉重发之用
                {
                    if (only)
                    {
                        for (int i = 0, len = _sendFailMessage.Count; i < len; i++)
                        {
                            if (_sendFailMessage[i].resendID == sendId && _sendFailMessage[i].waitId == receiveId)
                            {
                                Debug.LogWarning("消息 sendID:" + sendId + ",waitID:" + receiveId + "上一次请求还未完成,无法发送!");
                                return;
                            }
                        }
                    }
                    VFailMessage failMessage = new VFailMessage(sendId, receiveId, msg, only);
                    _sendFailMessage.Add(failMessage);
                }
                // 正在连接时不打断这次连接
                if (_state != EClientState.Connecting)
                {
                    _state = EClientState.NotConnect;
                    MakeNetworkMessage(MsgID.CLIENT_DISCONNECT);
                }
            }
            else
                Debug.LogError("只允许发送 Protocol 定义的类型对象!");
        }

        /// <summary>
        /// Drops pending and failed requests; queued sends and tracker states are left unchanged.
        /// </summary>
        public void ClearMessage()
        {
            _waitMessageList.Clear();
            _sendFailMessage.Clear();
        }

        /// <summary>
        /// Closes any current client, then starts an asynchronous connect. An empty ip or a
        /// non-positive port only logs and arms no timer. If the connect throws at once, the
        /// failure event is queued and the finally block still arms the retry timer.
        /// </summary>
        public void Connect(int reConnectCount = 500)
        {
            if (_state != EClientState.NotConnect)
            {
                ManaulClose();
            }
            if (string.IsNullOrEmpty(_ip) || _port <= 0)
            {
                Debug.LogError(GetType() + ",无法建立连接,ip:" + _ip + ",port:" + _port);
                return;
            }
            // The count is stored before the attempt, so a retry started from DoUpdate carries the
            // reduced count.
            _reConnectCount = reConnectCount;
            try
            {
                _tcpClient = new TcpClient();
                _tcpClient.NoDelay = true;
                _state = EClientState.Connecting;
                _tcpClient.BeginConnect(_ip, _port, OnEndConnect, _tcpClient);
            }
            catch (SocketException e)
            {
                Debug.Log("Connect failed:" + e);
                _state = EClientState.NotConnect;
                MakeNetworkMessage(MsgID.CLIENT_CONNECT_FAILED);
            }
            catch (Exception e)
            {
                Debug.Log("Connect failed:" + e);
                _state = EClientState.NotConnect;
                MakeNetworkMessage(MsgID.CLIENT_CONNECT_FAILED);
            }
            finally
            {
                // The timer is created on first use and restarted with _delayCheckInterval on each
                // attempt.
                if (_delayCheckTimer == null)
                {
                    _delayCheckTimer = new VTimer(-1f);
                }
                _delayCheckTimer.SetTimer(_delayCheckInterval);
            }
        }

        /// <summary>
        /// Runs on a socket thread. On success it starts the first header read, then marks
        /// Connected and queues CLIENT_CONNECTED; only in that case does the finally block clear
        /// the retry timer.
        /// </summary>
        void OnEndConnect(IAsyncResult ar)
        {
            TcpClient client = (TcpClient)ar.AsyncState;
            try
            {
                client.EndConnect(ar);

                //开始异步收取服务器消息
                var item = new RecvItemObject(client, new byte[HEAD_SIZE], HEAD_SIZE);
                var stream = client.GetStream();
                stream.BeginRead(item.bufs, 0, HEAD_SIZE, OnEndRead, item);

                _state = EClientState.Connected;
                MakeNetworkMessage(MsgID.CLIENT_CONNECTED);
            }
            catch (SocketException e)
            {
                Debug.LogError(GetType() + " 连接服务器失败 error " + e.Message);
                // A failure of a client already replaced by a retry does not touch the new one.
                if (client.Equals(_tcpClient))
                {
                    _state = EClientState.NotConnect;
                    MakeNetworkMessage(MsgID.CLIENT_CONNECT_FAILED);
                }
            }
            catch
            {
                if (client.Equals(_tcpClient))
                {
                    _state = EClientState.NotConnect;
                    MakeNetworkMessage(MsgID.CLIENT_CONNECT_FAILED);
                }
            }
            finally
            {
                if (_state == EClientState.Connected)
                {
                    _delayCheckTimer = null;
                }
            }
        }

        /// <summary>
        /// Read callbacks run on a socket thread. A connection closed by the peer, or a failed
        /// read, ends in an exception here, reported as a disconnect of the current client, as in
        /// OnEndWrite.
        /// </summary>
        void OnEndRead(IAsyncResult ar)
        {
            RecvItemObject item = (RecvItemObject)ar.AsyncState;
            try
            {
                EndRead(ar);
            }
            catch
            {
                // ManaulClose marks the client closed before closing it, so its own close is not
                // reported again.
                if (item.client.Equals(_tcpClient) && _state != EClientState.NotConnect)
                {
                    _state = EClientState.Closing;
                    MakeNetworkMessage(MsgID.CLIENT_DISCONNECT);
                }
            }
        }

        /// <summary>
        /// Read state machine for one client: a 4-byte header read gives the id and body length,
        /// then a body read of that length follows. A short read continues from item.current until
        /// total is reached. Example: header bytes 03 00 0A 00 give id value 3 and a 10-byte body.
        /// </summary>
        void EndRead(IAsyncResult ar)
        {
            RecvItemObject item = (RecvItemObject)ar.AsyncState;
            int size = item.client.GetStream().EndRead(ar);
            // A zero-byte read means the peer closed the connection; OnEndRead reports it.
            if (size == 0)
            {
                throw new Exception("remote close the connection");
            }
            item.current += size;
            if (item.current < item.total)
            {
                item.client.GetStream().BeginRead(item.bufs, item.current, item.total - item.current, OnEndRead, item);
            }
            else
            {
                if (item.state == RecvItemObject.EReadState.ReadHeader)
                {
                    // BinaryReader reads little-endian, the byte order UpdateSend writes.
                    BinaryReader reader = new BinaryReader(new MemoryStream(item.bufs), Encoding.UTF8);
                    item.msgid = (MsgID)reader.ReadUInt16();
                    UInt16 length = reader.ReadUInt16();

                    item.bufs = new byte[length];
                    item.total = length;
                    item.current = 0;
                    item.state = RecvItemObject.EReadState.ReadData;

                    // 长度为 0 的消息没有包体, 不再读取, 直接交给下面处理
                    if (length != 0)
                    {
                        item.client.GetStream().BeginRead(item.bufs, 0, length, OnEndRead, item);
                        return;
                    }
                }
                // Reached either from a finished body read or straight from a header whose length
                // is zero.
                if (item.state == RecvItemObject.EReadState.ReadData)
                {
                    MemoryStream stream = new MemoryStream(item.bufs);
                    BinaryReader reader = new BinaryReader(stream, Encoding.UTF8);
                    int remainLength = (int)stream.Length;
                    byte[] msg = reader.ReadBytes(remainLength);
                    byte[] ms = null;
                    if (V.ConnectsModule<VConnectModule>().encryptNetMsg && !_notEncryptAckMsgList.Contains(item.msgid))
                    {

                    }
                    else
                    {
                        ms = msg;
                    }

                    reader.Close();
                    stream.Close();


                    // The locked queue hands the message to DoUpdate for dispatch on the main
                    // thread.
                    AddReceiveMessage(new VReadMessage(ms, item.msgid));

                    // Resets to a fresh header read and starts it before this callback returns, so
                    // one read at a time is outstanding.
                    item.bufs = new byte[HEAD_SIZE];
                    item.total = HEAD_SIZE;
                    item.current = 0;
                    item.msgid = 0;
                    item.state = RecvItemObject.EReadState.ReadHeader;
                    item.client.GetStream().BeginRead(item.bufs, 0, HEAD_SIZE, OnEndRead, item);
                }
                else
                {
                    throw new Exception("unknown read state");
                }
            }
        }

        /// <summary>
        /// Read progress for one connection, passed as the async state: the buffer, bytes wanted,
        /// bytes read so far and which part of the frame is being read.
        /// </summary>
        private class RecvItemObject
        {
            public byte[] bufs;
            public int total;
            public int current;
            public EReadState state;
            public TcpClient client;
            public MsgID msgid;

            public enum EReadState
            {
                ReadData,
                ReadHeader
            }

            public RecvItemObject(TcpClient client, byte[] bufs, int total)
            {
                this.client = client;
                this.bufs = bufs;
                this.total = total;
                this.current = 0;
                this.state = EReadState.ReadHeader;
                this.msgid = 0;
            }
        }
    }
}
