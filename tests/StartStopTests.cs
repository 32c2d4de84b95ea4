/*
 * Drives the main window end to end over a pseudo-terminal. Start is refused until a port is open
 * and a program loaded. Once started, the program sends a frame to the device, and a MEMS packet
 * sent back appears in the node data program. Stop closes the port and ends the display.
 */
using System.Windows.Forms;
using CommMethod;
using MainPocessor;
using ProgramLib;
using XMoveData;
using Xunit;

public class StartStopTests
{
    [Fact]
    public void StartRunsTheLoadedProgramAndStopEndsIt()
    {
        using (PtyPair pty = new PtyPair(2))
        using (Form form = new Form())
        {
            XMangaer manager = new XMangaer();
            form.Controls.Add(manager);
            form.Show();
            ComManager com = (ComManager)manager.Controls["comManager"];
            ProgramManager programs = (ProgramManager)manager.Controls["programManager1"];
            NodeListClass nodes = ((XNodeManager)manager.Controls["xNodeManager1"]).thisNodeListClass;
            Button start = (Button)manager.Controls["buttonSTART"];

            start.PerformClick();
            // With no port open and no program loaded, start leaves the manager stopped.
            Assert.False(manager.isStarted);

            com.ComMethodList.SelectedIndex = com.ComMethodList.Items.IndexOf("ATL标准串口");
            ((Button)com.Controls["buttonSearchPort"]).PerformClick();
            // The port list may fill only later, so wait for five entries.
            Assert.True(Packets.Until(() => com.comboBoxPortList.Items.Count == 5));
            com.comboBoxPortList.SelectedIndex = com.comboBoxPortList.Items.IndexOf("COM2");
            ((Button)com.Controls["buttonOpenPort"]).PerformClick();
            programs.ProgramList.SelectedIndex = 0;
            programs.buttonLoadProgram.PerformClick();

            start.PerformClick();
            Assert.True(manager.isStarted);
            // Start writes a 15-byte frame: 0x23, thirteen 0xE7 bytes, then 0x24.
            Assert.Equal(new byte[] { 0x23, 0xE7, 0xE7, 0xE7, 0xE7, 0xE7, 0xE7, 0xE7, 0xE7, 0xE7, 0xE7, 0xE7, 0xE7, 0xE7, 0x24 }, pty.Receive(15));
            // The reply is framed the same way, with one MEMS packet from the right hand node
            // between the markers.
            pty.Send(0x23);
            pty.Send(Packets.Mems((byte)NodeID.RightHandNode, 0xE7));
            pty.Send(0x24);
            TextBox shown = ((NodeDataProgram)programs.CurrentProgram).textBoxNodeData;
            // The default gyro bytes 0x01 0x90 (400) show as 24.40, while the packet rate still
            // reads 0.00.
            Assert.True(Packets.Until(() => shown.Text.StartsWith("RightHandNode 包率0.00 陀螺仪 24.40,")));
            // One packet in the first second of Speed132 (32 a second).
            Assert.True(Packets.Until(() => shown.Text.StartsWith("RightHandNode 包率0.03 ")));

            ((Button)manager.Controls["buttonSTOP"]).PerformClick();
            Assert.False(manager.isStarted);
            Assert.False(com.CurrentCommMethod.isOpen());
            // Stop leaves the first node's work mode at 0xA7.
            Assert.Equal(0xA7, nodes.NodeList[0].WorkMode.WorkModeToByte());
            shown.Text = "";
            // Until returns false after five seconds, showing nothing writes to the box once
            // stopped.
            Assert.False(Packets.Until(() => shown.Text != ""));
        }
    }
}
