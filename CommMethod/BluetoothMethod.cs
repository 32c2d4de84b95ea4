/*
 * Two transports. BluetoothCom is a serial-port transport that takes all its behaviour from
 * UartSerialComm and changes only its display name. BluetoothAdvanced finds nearby devices into
 * Portlist and connects a socket to the chosen device's service. A background thread then reads
 * fixed-size packets and hands each one to the node list. isConnecting is shared by the UI thread
 * and the receive thread: OpenPort sets it, and CloseCurrentPort or the thread clears it when the
 * link ends. GetPortList must run before OpenPort, because OpenPort indexes the devices array that
 * GetPortList fills.
 */
using System;
using System.Collections.Generic;
using InTheHand.Net.Sockets;
using InTheHand.Net.Bluetooth;
using InTheHand.Net;
using System.Threading;
using System.IO;

using System.Windows.Forms;
using XMoveData;
using System.Runtime.InteropServices;

namespace CommMethod
{
    public class BluetoothCom : UartSerialComm
    {
        [DllImport("BthUtil.dll", SetLastError = true)]
        public static extern int BthGetMode(out RadioMode dwMode);

        [DllImport("BthUtil.dll", SetLastError = true)]
        public static extern int BthSetMode(RadioMode dwMode);
        
        #region ICommMethod 成员

        public override string PublicName
        {
            get { return "蓝牙虚拟串口"; }
        }
        #endregion

        public BluetoothCom()
            : base()
        {
        }


 /// <summary>
 /// This enum is nested in BluetoothCom, so RadioMode.Connectable inside BluetoothAdvanced resolves
 /// to the InTheHand library's enum, not to this one.
 /// </summary>
 public enum RadioMode
    {
        BTH_POWER_OFF = 0,
        BTH_CONNECTABLE = 1,
        BTH_DISCOVERABLE = 2         
    }
    }

   
   public class BluetoothAdvanced : ICommMethod
    {
       /// <summary>
       /// A new client is created for each connection; it is closed by CloseCurrentPort or by the
       /// receive thread when the link ends.
       /// </summary>
       BluetoothClient bluetoothClient;
       Thread ReceiveThread;
       public bool isConnecting=false;
       Guid service = new Guid("{7A51FDC2-FDDF-4c9b-AFFC-98BCD91BF93B}");
       /// <summary>
       /// Used only for discovery, and kept across searches.
       /// </summary>
       BluetoothClient cli = new BluetoothClient();
       /// <summary>
       /// Filled by GetPortList in the same order as Portlist, so a port-combo index picks the
       /// matching device; it is null until the first search.
       /// </summary>
       BluetoothDeviceInfo[] devices;
       private List<String> Portlist_;
		public List<String> Portlist
		{
			get { return Portlist_; }
			set { Portlist_ = value; }
		}
		NodeListClass thisNodeListClass_;

		public NodeListClass thisNodeListClass
		{
			get { return thisNodeListClass_; }
			set { thisNodeListClass_ = value; }
		}

        #region ICommMethod 成员

        public string PublicName
        {
            get
            { return "标准蓝牙通信"; }
        }

        public bool OpenPort(int index)
        {
            // An existing connection is left untouched and false is returned, which ComManager
            // shows as an open failure.
            if (isConnected() == true)
            {
                return false;
            }
            BluetoothRadio.PrimaryRadio.Mode = RadioMode.Connectable;//设置为connectable模式

            bluetoothClient = new BluetoothClient();

            Guid mServiceClass = Guid.Parse("fa87c0d0-afac-11de-8a39-0800200c9a66");//搜索到的蓝牙设备的GUID.
            try
            {
                bluetoothClient.Connect(devices[index].DeviceAddress, mServiceClass);//通过建立蓝牙套接字建立蓝牙连接
             
            }
            catch (Exception ex)
            {
                // Closing here leaves no half-open socket; isConnecting is still false, so
                // OpenPort can be tried again.
                bluetoothClient.Close();
                throw ex;
            }

            isConnecting = true;
            ReceiveThread = new Thread(new ThreadStart(ReceiveMethod));

            ReceiveThread.Start();

            return true;
        }

        public bool isConnected()
        {
            return isConnecting;
        }

        /// <summary>
        /// OpenPort sets isConnecting before this thread starts, so a close that comes first ends
        /// it. A link that ends here is closed here.
        /// </summary>
        public void ReceiveMethod()
        {
            // One buffer is reused for every packet, so NewDataProcess sees the next packet's
            // bytes in the same array if it keeps the reference.
            byte[] ReceiveBytes=new byte[XMove_Config.XPHONE_PACKETLENGTH];

            while (isConnecting)
            {
                try
                {
                    Stream stream = bluetoothClient.GetStream();
                    // A packet is 128 bytes: reads go on until it is whole. A zero-byte read
                    // means the remote side closed the link.
                    int count = 0, read = 1;
                    while (count < XMove_Config.XPHONE_PACKETLENGTH && (read = stream.Read(ReceiveBytes, count, XMove_Config.XPHONE_PACKETLENGTH - count)) != 0)
                        count += read;
                    // read is non-zero only when the loop stopped because count reached the packet
                    // length. Reads of 100 then 28 give a whole packet; reads of 100 then 0 drop
                    // the partial packet and end the link.
                    if (read != 0)
                        thisNodeListClass.NewDataProcess(ReceiveBytes);
                    else
                    {
                        bluetoothClient.Close();
                        isConnecting = false;
                        // The dialog blocks this thread until it is dismissed; the loop then exits
                        // because isConnecting is false.
                        MessageBox.Show("通信已中断");
                    }

                   

                }
                catch (Exception ex)
                {
                     // CloseCurrentPort clears isConnecting first: a read it ends is no error.
                     if (isConnecting)
                     {
                         bluetoothClient.Close();
                         MessageBox.Show (ex.ToString());
                     }
                     isConnecting=false;
                }
               
            }
           }


        /// <summary>
        /// Returns true even when nothing was open.
        /// </summary>
        public bool CloseCurrentPort()
        {
            if (isConnected() == false)
            {
                return true ;
            }

            isConnecting = false;
            bluetoothClient.Close();

            ReceiveThread.Abort();
            
            return true;
        }

        public bool isOpen()
        {
            return isConnected();

        }

        public void GetPortList()
        {
		    Portlist = new List<string>();

			// Discovery blocks until the search ends, which is why ComManager calls GetPortList
			// from a BackgroundWorker.
			devices=cli.DiscoverDevices ();
            for (int i = 0; i < devices.Length; ++i)
            {
                BluetoothDeviceInfo device =  devices[i];
                device.Update();

					device.Refresh();

					Portlist.Add(device.DeviceName);
            }

		}

        /// <summary>
        /// This transport sends no control packets.
        /// </summary>
        public virtual void NodeControlMethod()
        {
        }


        #endregion
    }

}
