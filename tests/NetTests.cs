using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Dalmevia;
using UnityEngine;
using Xunit;

public class NetTests
{
    static VNetConnect Register()
    {
        // The game names no server, so no client is registered by the program: the test registers
        // one through the module's own AddLogic, which wires its events into the module.
        VConnectModule module = V.ConnectsModule();
        typeof(VConnectModule).GetMethod("AddLogic", BindingFlags.Instance | BindingFlags.NonPublic)
            .MakeGenericMethod(typeof(VNetConnect)).Invoke(module, null);
        return V.NetConnect<VNetConnect>();
    }

    static bool RunUntil(Func<bool> done)
    {
        for (int i = 0; i < 500 && !done(); i++) { StandIn.Frame(StandIn.FrameTime); System.Threading.Thread.Sleep(5); }
        return done();
    }

    static byte[] ReadExactly(NetworkStream stream, int count)
    {
        var buffer = new byte[count];
        int read = 0;
        stream.ReadTimeout = 5000;
        while (read < count) read += stream.Read(buffer, read, count - read);
        return buffer;
    }

    static byte[] Frame(Dalmevia.MsgID id, byte[] body)
    {
        return new byte[] { (byte)((int)id & 0xFF), (byte)((int)id >> 8), (byte)(body.Length & 0xFF), (byte)(body.Length >> 8) }.Concat(body).ToArray();
    }

    [Fact]
    public void ConnectSendsFramesDispatchesRepliesTracksWaitsAndReportsDisconnects()
    {
        World.Start();
        VNetConnect net = Register();
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int connected = 0, noResponse = 0, disconnected = 0;
        V.ConnectsModule().onConnectSuccess += c => connected++;
        V.ConnectsModule().onNoResponse += c => noResponse++;
        V.ConnectsModule().onDisConnect += c => disconnected++;
        net.SetAddressInfo("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        net.Connect(1);
        TcpClient server = listener.AcceptTcpClient();
        Assert.True(RunUntil(() => connected == 1));
        Assert.Equal(EClientState.Connected, net.state);
        NetworkStream stream = server.GetStream();

        net.SendMessage(Dalmevia.MsgID.ERIC_TEST, new EmptyMsg());
        StandIn.Frame(StandIn.FrameTime);
        Assert.Equal(new byte[] { 0xED, 0x03, 0, 0 }, ReadExactly(stream, 4));

        VReadMessage received = null;
        net.AddOnMessageHandler(Dalmevia.MsgID.ERIC_TEST, m => received = m, false);
        // The module routes no id to a connection, so registering through it adds nothing.
        V.ConnectsModule().AddOnMessageHandler(Dalmevia.MsgID.ERIC_TEST, m => received = null, false);
        byte[] reply = Frame(Dalmevia.MsgID.ERIC_TEST, new byte[] { 1, 2, 3 });
        stream.Write(reply, 0, reply.Length);
        Assert.True(RunUntil(() => received != null));
        Assert.Equal(Dalmevia.MsgID.ERIC_TEST, received.messageID);
        // A frame with an empty body arrives as a message too.
        received = null;
        byte[] empty = Frame(Dalmevia.MsgID.ERIC_TEST, new byte[0]);
        stream.Write(empty, 0, empty.Length);
        Assert.True(RunUntil(() => received != null));

        // A request whose reply comes clears its wait: no no-response later.
        received = null;
        net.SendMessage(Dalmevia.MsgID.ERIC_TEST, Dalmevia.MsgID.ERIC_TEST, new EmptyMsg());
        StandIn.Frame(StandIn.FrameTime);
        ReadExactly(stream, 4);
        stream.Write(reply, 0, reply.Length);
        Assert.True(RunUntil(() => received != null));
        World.Wait(12);
        Assert.Equal(0, noResponse);

        // A type outside the protocol namespace is refused and nothing is sent.
        net.SendMessage(Dalmevia.MsgID.ERIC_TEST, "not a protocol type");
        StandIn.Frame(StandIn.FrameTime);
        Assert.True(World.Logged("只允许发送 Protocol 定义的类型对象!"));
        System.Threading.Thread.Sleep(50);
        Assert.Equal(0, server.Available);

        // A request whose reply never comes ends in no-response, which closes the connection.
        net.SendMessage(Dalmevia.MsgID.ERIC_TEST, Dalmevia.MsgID.ERIC_TEST, new EmptyMsg());
        World.Wait(12);
        Assert.Equal(1, noResponse);
        Assert.Equal(EClientState.NotConnect, net.state);

        // The server closing the socket raises the disconnect.
        net.Connect(1);
        TcpClient second = listener.AcceptTcpClient();
        Assert.True(RunUntil(() => connected == 2));
        second.Close();
        Assert.True(RunUntil(() => disconnected == 1));
        Assert.Equal(EClientState.NotConnect, net.state);
        listener.Stop();

        // A request sent while the connection is still being made does not end that attempt:
        // a full backlog holds the handshake until the queued connection is accepted.
        var slow = new TcpListener(IPAddress.Loopback, 0);
        slow.Start(0);
        int slowPort = ((IPEndPoint)slow.LocalEndpoint).Port;
        var queued = new TcpClient("127.0.0.1", slowPort);
        net.SetAddressInfo("127.0.0.1", slowPort);
        net.Connect(1);
        Assert.Equal(EClientState.Connecting, net.state);
        net.SendMessage(Dalmevia.MsgID.ERIC_TEST, Dalmevia.MsgID.ERIC_TEST, new EmptyMsg());
        StandIn.Frame(StandIn.FrameTime);
        Assert.Equal(1, disconnected);
        for (int i = 0; i < 2; i++)
        {
            Assert.True(slow.Server.Poll(5000000, SelectMode.SelectRead));
            slow.AcceptTcpClient();
        }
        Assert.True(RunUntil(() => connected == 3));
        slow.Stop();
    }

    [Fact]
    public void ConnectingToAClosedPortFailsAfterTheRetries()
    {
        World.Start();
        VNetConnect net = Register();
        int port = World.FreePort();
        int failed = 0;
        V.ConnectsModule().onConnectFail += c => failed++;
        net.SetAddressInfo("127.0.0.1", port);
        net.Connect(2);
        Assert.True(RunUntil(() => failed == 1));
        for (int attempt = 0; attempt < 3; attempt++)
        {
            World.Wait(5.1f);
            RunUntil(() => failed >= attempt + 2);
        }
        Assert.True(World.Logged("多次重连仍未成功"));
        Assert.Equal(EClientState.NotConnect, net.state);
    }
}
