/*
 * Checks the decoding in XMoveData and the PublicMethod helpers without any port. Packets built by
 * Packets are fed to NodeListClass.NewDataProcess or to one node directly, and the node fields are
 * compared with the encoded values. WorkingNodes first sets every node to the 0xE7 mode, because a
 * node refuses MEMS packets carrying that mode byte unless it is set to that mode. Other tests
 * cover key edges, the gyro byte formula, packet-rate counting, the work-mode byte, byte
 * conversions and starting an external program.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XMoveConfig;
using XMoveData;
using Xunit;

public class DecodingTests
{
    static NodeListClass WorkingNodes()
    {
        NodeListClass nodes = new NodeListClass();
        nodes.SetAllNodeToWorkMode(new NodeWorkMode(BasicState.AlwaysWork, ReceivePickerMode.PatMode, NodeFreshSpeed.Speed132));
        return nodes;
    }

    [Fact]
    public void RightHandPacketsGiveKeyEdges()
    {
        NodeListClass nodes = WorkingNodes();
        XNodeHand hand = (XNodeHand)nodes.FindNodeByID(NodeID.RightHandNode);
        nodes.NewDataProcess(Packets.Mems((byte)NodeID.RightHandNode, 0xE7, keys: 0x3F));
        // All six bits set is the released state, so the first packet raises no edge.
        Assert.Empty(hand.thisKeyChanged);
        // Key bits are active low: going from 0x3F to 0x1E clears bits 5 and 0, which gives down
        // edges for KEYUP and then KEYCANCEL.
        nodes.NewDataProcess(Packets.Mems((byte)NodeID.RightHandNode, 0xE7, keys: 0x1E));
        Assert.Equal(new[] { KeyBoardChanged.KEYUP_DOWN, KeyBoardChanged.KEYCANCEL_DOWN }, hand.thisKeyChanged.ToArray());
        nodes.NewDataProcess(Packets.Mems((byte)NodeID.RightHandNode, 0xE7, keys: 0x3E));
        // 0x3E sets bit 5 again, so only KEYUP_UP follows; thisKeyChanged holds only the latest
        // packet's edges, while KEYCANCEL stays held.
        Assert.Equal(new[] { KeyBoardChanged.KEYUP_UP }, hand.thisKeyChanged.ToArray());
        Assert.True(hand.thisKeyBoardState.KEYCANCEL);
    }

    [Fact]
    public void GyroTakesTheLowByteUnsignedAndTheHighByteSigned()
    {
        // The high byte is signed and the low byte unsigned: 0x01,0x90 is 1*256+144 = 400, and
        // 0xFF,0x90 is -1*256+144 = -112, each times 0.061.
        Assert.Equal(0x0190 * 0.061f, XNodeMEMS.GyroDataTransform(0x01, 0x90));
        Assert.Equal(-112 * 0.061f, XNodeMEMS.GyroDataTransform(0xFF, 0x90));
    }

    [Fact]
    public void GlovesAtFullRateGiveAPacketRateOfOne()
    {
        NodeListClass nodes = WorkingNodes();
        // 32 packets per node give a rate of exactly 1 in this mode; the hand node is fed the
        // longer XNodeHandOriginal packet with only its ID byte set.
        for (int i = 0; i < 32; i++)
        {
            nodes.NewDataProcess(Packets.Mems((byte)NodeID.HeadNode, 0xE7));
            nodes.NewDataProcess(Packets.Mems((byte)NodeID.RightLegNode, 0xE7));
            byte[] original = new byte[XNodeHandOriginal.WirelessPactetLength];
            original[0] = (byte)NodeID.LeftHandNode;
            nodes.NewDataProcess(original);
        }
        nodes.GetNodeLosePacketRate();
        Assert.Equal(1f, nodes.FindNodeByID(NodeID.HeadNode).PacketLoseRate);
        Assert.Equal(1f, nodes.FindNodeByID(NodeID.RightLegNode).PacketLoseRate);
        Assert.Equal(1f, nodes.FindNodeByID(NodeID.LeftHandNode).PacketLoseRate);
        Assert.Equal(0f, nodes.FindNodeByID(NodeID.WaistNode).PacketLoseRate);
        // GetNodeLosePacketRate also restarts the count, so a second call with no packets in
        // between gives 0.
        nodes.GetNodeLosePacketRate();
        Assert.Equal(0f, nodes.FindNodeByID(NodeID.HeadNode).PacketLoseRate);
    }

    [Fact]
    public void MemsRejectsWrongLengthAndWorkMode()
    {
        XNodeMEMS node = new XNodeMEMS(NodeID.HeadNode);
        byte[] packet = Packets.Mems((byte)NodeID.HeadNode, 0xE7);
        // Until WorkMode is set to 0xE7, even this well-formed packet is refused.
        Assert.False(node.NodePacketProcess(packet));
        node.WorkMode = new NodeWorkMode(BasicState.AlwaysWork, ReceivePickerMode.PatMode, NodeFreshSpeed.Speed132);
        Assert.False(node.NodePacketProcess(packet.Take(15).ToArray()));
        Assert.False(node.NodePacketProcess(Packets.Mems((byte)NodeID.HeadNode, 0xA7)));
        // Refused packets, whether too short or carrying mode byte 0xA7, leave isRefreshed false
        // and the counter at 0.
        Assert.False(node.isRefreshed);
        Assert.Equal(0, node.RefreshTimeCounter);
        Assert.True(node.NodePacketProcess(packet));
        Assert.True(node.isRefreshed);
    }

    [Fact]
    public void PhoneSensorPacketsDecodeSensorsMouseAndKey()
    {
        NodeListClass nodes = new NodeListClass();
        byte[] packet = Packets.Phone(1.25f, -2.5f, 0.75f);
        // Byte 40 holds the mouse event and bytes 41 to 44 the mouse X float; moving X from 10 to
        // 12 leaves the earlier value in LastMouseX.
        packet[40] = 4;
        PublicMethod.FloatToByte(10f).CopyTo(packet, 41);
        nodes.NewDataProcess(packet);
        PublicMethod.FloatToByte(12f).CopyTo(packet, 41);
        nodes.NewDataProcess(packet);
        XNodePhone phone = (XNodePhone)nodes.FindNodeByID(NodeID.PhoneNode);
        Assert.Equal(new[] { 1.25f, -2.5f, 0.75f }, new[] { phone.GyroX, phone.AccX, phone.ComX });
        Assert.Equal(new[] { 10f, 12f }, new[] { phone.LastMouseX, phone.RealMouseX });
        Assert.Equal(4, phone.MouseEvent);
        Assert.Equal(3, phone.KeyEvent);
        Assert.Equal(2, phone.RefreshTimeCounter);

        // After bytes 2 and 4 change, the packet is still counted, which raises RefreshTimeCounter
        // to 3.
        packet[2] = 2;
        packet[4] = 0;
        nodes.NewDataProcess(packet);
        Assert.Equal(1.25f, phone.GyroX);
        Assert.Equal(3, phone.RefreshTimeCounter);
    }

    [Fact]
    public void WorkModeBytePacksAndUnpacks()
    {
        Assert.Equal(0xE7, new NodeWorkMode(BasicState.AlwaysWork, ReceivePickerMode.PatMode, NodeFreshSpeed.Speed132).WorkModeToByte());
        // 0x5A unpacks into StandBy, FastMode1 and speed 10 and packs back to 0x5A, so the three
        // fields round-trip through one byte.
        NodeWorkMode unpacked = new NodeWorkMode((byte)0x5A);
        Assert.Equal(BasicState.StandBy, unpacked.thisBasicState);
        Assert.Equal(ReceivePickerMode.FastMode1, unpacked.thisReceivePickerMode);
        Assert.Equal((NodeFreshSpeed)10, unpacked.thisNodeFreshSpeed);
        Assert.Equal(0x5A, unpacked.WorkModeToByte());
        Assert.Equal(1f, unpacked.GetRefreshTimePerSecondByWorkMode());
        Assert.Equal(0.5f, new NodeWorkMode((byte)0x01).GetRefreshTimePerSecondByWorkMode());
    }

    [Fact]
    public void PublicMethodConvertsBytes()
    {
        // Integers are written least significant byte first, with negatives in two's complement.
        Assert.Equal(new byte[] { 0x78, 0x56, 0x34, 0x12 }, PublicMethod.IntToByte(0x12345678));
        Assert.Equal(new byte[] { 0xFE, 0xFF, 0xFF, 0xFF }, PublicMethod.IntToByte(-2));
        Assert.Equal(new byte[] { 0x34, 0x12 }, PublicMethod.ShortToByte(0x1234));
        Assert.Equal(-3.5f, PublicMethod.ByteToFloat(PublicMethod.FloatToByte(-3.5f), 0));
        Assert.Equal(Math.PI, PublicMethod.ByteToDouble(PublicMethod.DoubleTobyte(Math.PI)));
        byte[] buffer = { 9, 0xFE, 0xFF, 0xFF, 0xFF };
        // Reading starts at offset 1, past the leading 9; both the two-byte and the four-byte
        // reads give -2.
        Assert.Equal(-2.0, PublicMethod.ByteToShort(buffer, 1));
        Assert.Equal(-2.0, PublicMethod.ByteToInt(buffer, 1));
    }

    [Fact]
    public void ProgramRunStartsAProgramFoundOnPathInTheGivenFolder()
    {
        string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        System.IO.Directory.CreateDirectory(folder);
        string program = System.IO.Path.Combine(folder, "xmove-started");
        // The script runs touch with a relative path, so the marker appears in folder only if
        // ProgramRun starts it with folder as its working directory.
        System.IO.File.WriteAllText(program, "#!/bin/sh\ntouch started\n");
        System.Diagnostics.Process.Start("chmod", "+x " + program).WaitForExit();
        string path = Environment.GetEnvironmentVariable("PATH");
        // The folder is put first on PATH, so the program can be found by its bare name.
        Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
        try
        {
            Assert.True(PublicMethod.ProgramRun(folder, "xmove-started"));
            Assert.True(Packets.Until(() => System.IO.File.Exists(System.IO.Path.Combine(folder, "started"))));
        }
        finally
        {
            // PATH is restored even if an assertion fails, so other tests see the original search
            // path.
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }
}
