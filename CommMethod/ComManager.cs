/*
 * Drives the communication-manager panel. ReflectCreatePart lists the display name of each
 * ICommMethod type found in CommMethod.dll. The mode button creates the chosen type, wires it to
 * the node list and settings panel, and searches for ports on a worker thread. The Open and Close
 * buttons then act on CurrentCommMethod with the selected port index. The method combo's index is
 * applied to a fresh AvailableCommList, so both lists rely on enumerating the types in the same
 * order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using XMoveData;
using System.ComponentModel;


namespace CommMethod
{
    public partial class ComManager : UserControl
    {
        public ComManager()
        {
            InitializeComponent();
        }

        private void buttonSearchPort_Click(object sender, EventArgs e)
        {
            if (ComMethodList.SelectedIndex < 0)
                return;

            //通信方法生成
            Type CommMethodType = Type.GetType(AvailableCommList[ComMethodList.SelectedIndex]);
            // Each switch builds a new instance, so nothing the previous instance held carries
            // over.
            object instanceCommMethodApplication = Activator.CreateInstance(CommMethodType);
            ICommMethod commMethodInstance = instanceCommMethodApplication as ICommMethod;
            if (commMethodInstance != null)
            {
                // The method being replaced lets go of its port first.
                if (CurrentCommMethod != null)
                    CurrentCommMethod.CloseCurrentPort();
                CurrentCommMethod = commMethodInstance;
                // Received packets reach the node list only through this reference, so
                // thisNodeListClass must be set before a port is opened.
                CurrentCommMethod.thisNodeListClass = thisNodeListClass;
                // Only ActiveX-based methods get the form's MSComm control, and every such
                // instance shares that same control.
                UartActiveXComm atlInstance = CurrentCommMethod as UartActiveXComm;
                if (atlInstance != null)
                    atlInstance.thisAxMSComm = axMSComm1;
            }

            // Disposing a control removes it from the panel, so index 0 is always the next one and
            // the loop ends with the panel empty.
            while (panelComm.Controls.Count > 0)
                panelComm.Controls[0].Dispose();
            panelComm.Controls.Clear();
            // The same object is both the transport and its settings panel, so edits in that panel
            // change the live instance.
            XCommUserCtl panelInstance = instanceCommMethodApplication as XCommUserCtl;
            if (panelInstance != null)
            {
                panelComm.Controls.Add(panelInstance);
            }

            //开启线程进行搜索
            labelComSatus.Text = "开始搜索端口";
            // Port discovery can block, so it runs off the UI thread; the completion handler runs
            // back on the UI thread and may touch the combo.
            BackgroundWorker backgroundWorker_Combo = new BackgroundWorker();
            backgroundWorker_Combo.WorkerSupportsCancellation = true;
            backgroundWorker_Combo.DoWork += new DoWorkEventHandler(backgroundWorker_Combo_DoWork);

            backgroundWorker_Combo.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_Combo_RunWorkerCompleted);
            backgroundWorker_Combo.RunWorkerAsync();


        }

        private void backgroundWorker_Combo_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            comboBoxPortList.Items.Clear();
            comboBoxPortList.Items.AddRange(CurrentCommMethod.Portlist.ToArray());
            labelComSatus.Text = "端口搜索完成";
        }

        private void backgroundWorker_Combo_DoWork(object sender, DoWorkEventArgs e)
        {
            CurrentCommMethod.GetPortList();
        }
        private void buttonOpenPort_Click(object sender, EventArgs e)
        {
            if (CurrentCommMethod == null)
            {
                MessageBox.Show("请选择通信方法");
                return;
			}

            try
            {
                // A bad index, a busy port or a failed connect throws; the catch shows the error
                // and marks the status failed.
                if (CurrentCommMethod.OpenPort(SelectPortIndex))
                    labelComSatus.Text = "通信已建立";
                else
                    labelComSatus.Text = "端口开启失败";
            }
            catch (Exception ex)
            {
                MessageBox.Show("端口开启错误\n" + ex.ToString());
                labelComSatus.Text = "端口开启失败";
            }
      
   

        }

        private void buttonClosePort_Click(object sender, EventArgs e)
        {
            if (CurrentCommMethod == null)
                return;

            // The close result is ignored, and the status is reset either way.
            CurrentCommMethod.CloseCurrentPort();
            labelComSatus.Text = "通信未连接";

        }

        private void comboBoxPortList_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectPortIndex = comboBoxPortList.SelectedIndex;
        }

        /// <summary>
        /// Each call appends to the method list, so call it once, after thisNodeListClass is set.
        /// </summary>
        public void ReflectCreatePart()
        {
            labelComSatus.Text = "通信未连接";

            foreach (string commMethodName in AvailableCommList)
            {
                //显示通信方法集
                Type CommMethodType = Type.GetType(commMethodName);
                object instanceCommMethodApplication = Activator.CreateInstance(CommMethodType);
                ICommMethod commMethodInstance = instanceCommMethodApplication as ICommMethod;
                if (commMethodInstance != null)
                    ComMethodList.Items.Add(commMethodInstance.PublicName);

            }

            this.Invalidate(true);
        }
    }

}
