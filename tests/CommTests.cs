/*
 * Exercises the communication methods over loopback. WiFiMethod talks to a TcpClient playing the
 * phone, BluetoothAdvanced to a TcpListener named in BLUETOOTH_DEVICES, ComManager is driven
 * through its buttons, UartActiveXComm runs over a pseudo-terminal pair, and the serial framing is
 * reached through a UartMethod subclass. Each test builds its own NodeListClass and checks the
 * decoded values on the nodes found by ID. Tests that set BLUETOOTH_DEVICES clear it in finally,
 * so any later discovery finds no devices, and each port that is opened is closed again.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using AxMSCommLib;
using CommMethod;
using XMoveData;
using Xunit;

public class CommTests
{
    /// <summary>
    /// Binding to port 0 lets the system choose an unused port; the listener is stopped at once so
    /// the caller can bind that number itself.
    /// </summary>
    static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    static WiFiMethod OpenWiFi(NodeListClass nodes)
    {
        WiFiMethod wifi = new WiFiMethod();
        wifi.thisNodeListClass = nodes;
        // GetPortList must run before OpenPort, because OpenPort takes an index into Portlist; the
        // loopback entry is chosen so PhoneSends can reach the listener.
        wifi.portNumber = (ushort)FreePort();
        wifi.GetPortList();
        Assert.True(wifi.OpenPort(wifi.Portlist.IndexOf("127.0.0.1")));
        return wifi;
    }

    /// <summary>Writes a packet in two parts, as a stream may deliver it; the first ends inside the accelerometer value.</summary>
    static void SendInTwo(NetworkStream stream, byte[] packet)
    {
        stream.Write(packet, 0, 18);
        // The pause lets the receiver read the first part on its own, so the code that joins a
        // split packet is exercised.
        Thread.Sleep(200);
        stream.Write(packet, 18, packet.Length - 18);
    }

    /// <summary>Connects a phone to the listening WiFiMethod and sends one packet.</summary>
    static TcpClient PhoneSends(WiFiMethod wifi, byte[] packet)
    {
        TcpClient peer = new TcpClient();
        // Connect is retried until it stops throwing SocketException, which covers the time before
        // the listener accepts.
        Assert.True(Packets.Until(() => { try { peer.Connect(IPAddress.Loopback, wifi.portNumber); return true; } catch (SocketException) { return false; } }));
        SendInTwo(peer.GetStream(), packet);
        return peer;
    }

    [Fact]
    public void WiFiReceivesPhonePacketsIntoTheNodeList()
    {
        NodeListClass nodes = new NodeListClass();
        WiFiMethod wifi = OpenWiFi(nodes);

        TcpClient wifiPeer = PhoneSends(wifi, Packets.Phone(1.5f, -9.75f, 0.25f));

        XNodePhone phone = (XNodePhone)nodes.FindNodeByID(NodeID.PhoneNode);
        // AccX is polled because its value straddles the split, so it is only right once both
        // parts have arrived and been joined.
        Assert.True(Packets.Until(() => phone.AccX == -9.75f));
        Assert.Equal(1.5f, phone.GyroX);
        Assert.Equal(0.25f, phone.ComX);
        // A single counted refresh shows that the two parts were decoded as one packet, not as
        // two.
        Assert.Equal(1, phone.RefreshTimeCounter);
        Assert.True(wifi.isConnected());
        int local = wifi.Portlist.IndexOf("127.0.0.1");
        // Opening while already connected throws a plain Exception rather than returning false;
        // xUnit's Throws matches only that exact type.
        Assert.Throws<Exception>(() => wifi.OpenPort(local));
        Assert.True(wifi.CloseCurrentPort());
        Assert.False(wifi.isConnected());
        wifiPeer.ReceiveTimeout = 5000;
        // After CloseCurrentPort the server side has closed the connection, so Read returns 0;
        // ReceiveTimeout keeps the test from hanging if the connection stays open.
        Assert.Equal(0, wifiPeer.GetStream().Read(new byte[1], 0, 1));
        wifiPeer.Close();
        // The same local entry opens again, which shows that closing released the listening port.
        Assert.True(wifi.OpenPort(local));
        wifi.CloseCurrentPort();
    }

    [Fact]
    public void WiFiStopsCountingAPhoneThatLeftAndAcceptsTheNext()
    {
        NodeListClass nodes = new NodeListClass();
        WiFiMethod wifi = OpenWiFi(nodes);
        XNodePhone phone = (XNodePhone)nodes.FindNodeByID(NodeID.PhoneNode);
        try
        {
            TcpClient first = PhoneSends(wifi, Packets.Phone(1f, 1f, 1f));
            Assert.True(Packets.Until(() => phone.RefreshTimeCounter == 1));
            first.Close();
            Assert.True(Packets.Until(() => !wifi.isConnected()));
            // The pause gives a late read time to be counted; the counter must stay at 1, so
            // nothing from the closed peer is decoded again.
            System.Threading.Thread.Sleep(200);
            Assert.Equal(1, phone.RefreshTimeCounter);

            // A second phone is accepted on the same listener after the first one left, and its
            // packet adds to the same PhoneNode counter.
            using (PhoneSends(wifi, Packets.Phone(2f, 2f, 2f)))
            {
                Assert.True(Packets.Until(() => phone.AccX == 2f));
                Assert.Equal(2, phone.RefreshTimeCounter);
            }
        }
        finally
        {
            wifi.CloseCurrentPort();
        }
    }

    [Fact]
    public void BluetoothDiscoversConnectsReceivesAndCloses()
    {
        TcpListener glove = new TcpListener(IPAddress.Loopback, 0);
        glove.Start();
        int port = ((IPEndPoint)glove.LocalEndpoint).Port;
        // The first entry's port has no server behind it, so only index 1, the glove, can connect;
        // index 0 is listed but never opened.
        Environment.SetEnvironmentVariable("BLUETOOTH_DEVICES", "phone=" + FreePort() + ";glove=" + port);
        try
        {
            NodeListClass nodes = new NodeListClass();
            BluetoothAdvanced bluetooth = new BluetoothAdvanced();
            bluetooth.thisNodeListClass = nodes;
            bluetooth.GetPortList();
            // Portlist holds the device names in BLUETOOTH_DEVICES order, not their ports.
            Assert.Equal(new[] { "phone", "glove" }, bluetooth.Portlist);

            Assert.True(bluetooth.OpenPort(1));
            // Connect inside OpenPort completes against the listener's backlog, so this accept can
            // come after OpenPort has returned.
            using (TcpClient link = glove.AcceptTcpClient())
            {
                SendInTwo(link.GetStream(), Packets.Phone(2f, 3f, 4f));
                XNodePhone phone = (XNodePhone)nodes.FindNodeByID(NodeID.PhoneNode);
                Assert.True(Packets.Until(() => phone.ComX == 4f));
                Assert.Equal(3f, phone.AccX);
                Assert.Equal(1, phone.RefreshTimeCounter);
                Assert.True(bluetooth.isOpen());

                Assert.True(bluetooth.CloseCurrentPort());
                Assert.False(bluetooth.isOpen());
                // A zero-byte Read shows that CloseCurrentPort closed the client end of the link.
                Assert.Equal(0, link.GetStream().Read(new byte[1], 0, 1));
            }
        }
        finally
        {
            glove.Stop();
            Environment.SetEnvironmentVariable("BLUETOOTH_DEVICES", null);
        }
    }

    [Fact]
    public void ComManagerNeedsAMethodShowsAFailedOpenAndClosesTheMethodItReplaces()
    {
        TcpListener glove = new TcpListener(IPAddress.Loopback, 0);
        glove.Start();
        Environment.SetEnvironmentVariable("BLUETOOTH_DEVICES", "glove=" + ((IPEndPoint)glove.LocalEndpoint).Port);
        try
        {
            using (Form form = new Form())
            {
                ComManager com = new ComManager();
                com.thisNodeListClass = new NodeListClass();
                form.Controls.Add(com);
                form.Show();
                com.ReflectCreatePart();
                Button search = (Button)com.Controls["buttonSearchPort"];
                Button open = (Button)com.Controls["buttonOpenPort"];
                Control status = com.Controls["labelComSatus"];

                search.PerformClick();
                // A search with no method chosen in ComMethodList leaves CurrentCommMethod null.
                Assert.Null(com.CurrentCommMethod);

                com.ComMethodList.SelectedIndex = com.ComMethodList.Items.IndexOf("标准蓝牙通信");
                search.PerformClick();
                // The single item is the one glove entry of BLUETOOTH_DEVICES.
                Assert.True(Packets.Until(() => com.comboBoxPortList.Items.Count == 1));
                com.comboBoxPortList.SelectedIndex = 0;
                open.PerformClick();
                Assert.Equal("通信已建立", status.Text);
                using (TcpClient link = glove.AcceptTcpClient())
                {
                    // A second open on a method that is already open fails, and the failure
                    // appears in the status label instead of escaping the click handler.
                    open.PerformClick();
                    Assert.Equal("端口开启失败", status.Text);

                    // Searching again replaces the current method; the zero-byte Read on the glove
                    // side shows that the replaced Bluetooth link was closed.
                    search.PerformClick();
                    link.ReceiveTimeout = 5000;
                    Assert.Equal(0, link.GetStream().Read(new byte[1], 0, 1));
                }
            }
        }
        finally
        {
            glove.Stop();
            Environment.SetEnvironmentVariable("BLUETOOTH_DEVICES", null);
        }
    }

    [Fact]
    public void AtlSerialWritesTheControlPacketAndReceivesFrames()
    {
        // The 3 matches the COM3 entry that is opened below.
        using (PtyPair pty = new PtyPair(3))
        {
            NodeListClass nodes = new NodeListClass();
            // The nodes must expect the 0xE7 mode, or the MEMS frames sent below would be refused,
            // as MemsRejectsWrongLengthAndWorkMode shows.
            nodes.SetAllNodeToWorkMode(new NodeWorkMode(BasicState.AlwaysWork, ReceivePickerMode.PatMode, NodeFreshSpeed.Speed132));
            UartActiveXComm atl = new UartActiveXComm();
            atl.thisNodeListClass = nodes;
            atl.thisAxMSComm = new AxMSComm();
            atl.GetPortList();
            Assert.True(atl.OpenPort(atl.Portlist.IndexOf("COM3")));
            Assert.True(atl.isOpen());

            atl.NodeControlMethod();
            // The control packet is 15 bytes: a 0x23 head, one work-mode byte per node, and a 0x24
            // tail.
            byte[] control = pty.Receive(15);
            Assert.Equal(0x23, control[0]);
            Assert.All(control, b => Assert.True(b == 0x23 || b == 0x24 || b == 0xE7));
            Assert.Equal(0x24, control[14]);

            // Two frames in one write, the first split from its tail byte.
            byte[] head = Packets.Mems((byte)NodeID.HeadNode, 0xE7);
            byte[] waist = Packets.Mems((byte)NodeID.WaistNode, 0xE7, gyroHigh: 0x00, gyroLow: 0x10);
            pty.Send(0x23);
            pty.Send(head);
            // This one write ends the head frame and opens the waist frame, so frame boundaries
            // inside a single read must be found from the 0x24 and 0x23 bytes.
            pty.Send(0x24, 0x23);
            pty.Send(waist);
            pty.Send(0x24);
            XNodeMEMS headNode = (XNodeMEMS)nodes.FindNodeByID(NodeID.HeadNode);
            XNodeMEMS waistNode = (XNodeMEMS)nodes.FindNodeByID(NodeID.WaistNode);
            // The waist frame is sent last, so once the waist node is refreshed the head frame has
            // been handled as well.
            Assert.True(Packets.Until(() => waistNode.isRefreshed));
            // 400 and 16 are the raw gyro counts (0x00,0x10 gives 16), each scaled by 0.061.
            Assert.Equal(400 * 0.061f, headNode.GyroX);
            Assert.Equal(16 * 0.061f, waistNode.GyroX);

            Assert.True(atl.CloseCurrentPort());
            Assert.False(atl.isOpen());
        }
    }

    /// <summary>The framing of the serial methods, reached through UartMethod's own members.</summary>
    class FramedUart : UartMethod
    {
        /// <summary>
        /// Feeds bytes straight into UartMethod's framing, with no port opened.
        /// </summary>
        public void Receive(byte[] raw)
        {
            RawBuffer = raw;
            DataProcess();
        }

        public byte[] Control()
        {
            return GetControlMethod();
        }
    }

    /// <summary>
    /// Wraps a payload in one head byte and one tail byte; only 0x23 as head with 0x24 as tail
    /// makes a valid frame.
    /// </summary>
    static byte[] Frame(byte head, byte[] payload, byte tail)
    {
        byte[] raw = new byte[payload.Length + 2];
        raw[0] = head;
        payload.CopyTo(raw, 1);
        raw[raw.Length - 1] = tail;
        return raw;
    }

    [Fact]
    public void SerialFramingPassesGoodFramesOnlyAndWrapsTheControlPacket()
    {
        NodeListClass nodes = new NodeListClass();
        nodes.SetAllNodeToWorkMode(new NodeWorkMode(BasicState.AlwaysWork, ReceivePickerMode.PatMode, NodeFreshSpeed.Speed132));
        FramedUart uart = new FramedUart();
        uart.thisNodeListClass = nodes;
        XNode head = nodes.FindNodeByID(NodeID.HeadNode);

        uart.Receive(Frame(0x24, Packets.Mems((byte)NodeID.HeadNode, 0xE7), 0x24));
        uart.Receive(Frame(0x23, Packets.Mems((byte)NodeID.HeadNode, 0xE7), 0x23));
        // The frames with 0x24 at both ends and 0x23 at both ends were both refused, so the node
        // stays unrefreshed.
        Assert.False(head.isRefreshed);
        uart.Receive(Frame(0x23, Packets.Mems((byte)NodeID.HeadNode, 0xE7), 0x24));
        Assert.True(head.isRefreshed);

        // Mode 0x12 appears at index 5, so LeftArmNode's byte follows four other nodes' bytes
        // after the head.
        nodes.FindNodeByID(NodeID.LeftArmNode).WorkMode = new NodeWorkMode(0x12);
        byte[] expected = { 0x23, 0xE7, 0xE7, 0xE7, 0xE7, 0x12, 0xE7, 0xE7, 0xE7, 0xE7, 0xE7, 0xE7, 0xE7, 0xE7, 0x24 };
        Assert.Equal(expected, uart.Control());
    }
}
