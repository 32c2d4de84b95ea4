/*
 * Shows live sensor readings from the node list as a read-only text panel. ConfigNodeWorkMode puts
 * every node into one working mode. Each ProgramProcess call rebuilds the text from the nodes
 * whose isRefreshed flag is set, and CloseProgram sets every node back to a default-constructed
 * NodeWorkMode. thisNodeListClass must be assigned before any of the three calls, because each one
 * reads it.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using XMoveData;

namespace ProgramLib
{
    /// <summary>
    /// Shows, at each step, one line per node that has sent data: its ID, its packet rate and its
    /// gyro, accelerometer and compass readings.
    /// </summary>
    public partial class NodeDataProgram : UserControl, IProgram
    {
        NodeListClass thisNodeListClass_;
        public NodeListClass thisNodeListClass
        {
            get { return thisNodeListClass_; }
            set { thisNodeListClass_ = value; }
        }

        public string PublicName
        {
            get { return "节点数据显示"; }
        }

        public NodeDataProgram()
        {
            InitializeComponent();
        }

        public void ConfigNodeWorkMode()
        {
            // AlwaysWork, PatMode, Speed132 packs to 0xE7, the byte MEMS packets carry.
            thisNodeListClass.SetAllNodeToWorkMode(new NodeWorkMode(BasicState.AlwaysWork, ReceivePickerMode.PatMode, NodeFreshSpeed.Speed132));
        }

        public void ProgramProcess()
        {
            List<string> lines = new List<string>();
            foreach (XNode item in thisNodeListClass.NodeList)
            {
                // A node whose isRefreshed is false gets no line in this call, even if it had one
                // in the call before.
                if (!item.isRefreshed)
                    continue;
                // Only XNodeMEMS and XNodePhone carry the nine readings, so a refreshed node of
                // any other type gets no line.
                XNodeMEMS mems = item as XNodeMEMS;
                XNodePhone phone = item as XNodePhone;
                if (mems != null)
                    lines.Add(NodeLine(item, mems.GyroX, mems.GyroY, mems.GyroZ, mems.AccX, mems.AccY, mems.AccZ, mems.ComX, mems.ComY, mems.ComZ));
                else if (phone != null)
                    lines.Add(NodeLine(item, phone.GyroX, phone.GyroY, phone.GyroZ, phone.AccX, phone.AccY, phone.AccZ, phone.ComX, phone.ComY, phone.ComZ));
            }
            // Setting Lines replaces the whole text on each call; when no node is refreshed, the
            // box becomes empty.
            textBoxNodeData.Lines = lines.ToArray();
        }

        public void CloseProgram()
        {
            thisNodeListClass.SetAllNodeToWorkMode(new NodeWorkMode());
        }

        /// <summary>
        /// The readings must come as gyro, accelerometer and compass, each in X, Y, Z order; fewer
        /// than nine throws IndexOutOfRangeException.
        /// </summary>
        static string NodeLine(XNode item, params float[] readings)
        {
            return string.Format("{0} 包率{1:F2} 陀螺仪 {2:F2},{3:F2},{4:F2} 加速度 {5:F2},{6:F2},{7:F2} 磁力计 {8:F2},{9:F2},{10:F2}",
                item.ID, item.PacketLoseRate, readings[0], readings[1], readings[2], readings[3], readings[4], readings[5], readings[6], readings[7], readings[8]);
        }
    }
}
