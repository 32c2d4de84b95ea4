/*
 * Builds the main window without showing it and checks the communication methods and programs it
 * lists.
 */
using System.Linq;
using CommMethod;
using MainPocessor;
using ProgramLib;
using Xunit;

public class StartTests
{
    [Fact]
    public void MainWindowListsTheSevenMethodsAndTheProgram()
    {
        XMangaer manager = new XMangaer();
        ComManager comManager = (ComManager)manager.Controls["comManager"];
        ProgramManager programManager = (ProgramManager)manager.Controls["programManager1"];

        // Both lists are sorted, so only the set of seven names matters, not their order.
        string[] names = comManager.ComMethodList.Items.Cast<string>().OrderBy(n => n).ToArray();
        Assert.Equal(new[] { ".NET串口", ".NET兼容串口", "ATL兼容串口", "ATL标准串口", "WIFI局域网或3G", "标准蓝牙通信", "蓝牙虚拟串口" }.OrderBy(n => n), names);
        Assert.Equal(new object[] { "节点数据显示" }, programManager.ProgramList.Items.Cast<object>());
    }
}
