using System.Windows.Forms;

namespace XMoveData
{
    /// <summary>
    /// Node manager panel. It holds the one node list that XMangaer hands to the communication
    /// and program managers.
    /// </summary>
    public class XNodeManager : UserControl
    {
        public NodeListClass thisNodeListClass = new NodeListClass();//节点集合对象
    }
}
