/*
 * Base panel for transports that show their own settings inside ComManager.
 */
using System.Windows.Forms;


namespace CommMethod
{
    public partial class XCommUserCtl : UserControl
    {
        public XCommUserCtl()
        {
            InitializeComponent();
        }
    }
}
