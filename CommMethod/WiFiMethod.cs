using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using XMoveData;
namespace CommMethod
{
    public partial class WiFiMethod : XCommUserCtl, ICommMethod
    {

        public bool connectFlag = false;//当前是否已经连接
        public bool transFlag = false;
        public bool isConnectedSuccess = false;
        private TcpClient tcpClient;
        private Thread ReceiveThread;
        private NetworkStream networkStream;
        private TcpListener tcpListener;
        private byte[] receiveBytes = new byte[XMove_Config.XPHONE_PACKETLENGTH];
        ushort portNumber_;//端口号
        public ushort portNumber
        {
            get { return portNumber_; }
            set { portNumber_ = value; }
        }
      private    List<String> Portlist_;
        public    List<String> Portlist

		{
			get { return Portlist_; }
			set { Portlist_ = value; }
		}
		public string PublicName
		{
            get { return "WIFI局域网或3G"; }
		}
        NodeListClass _thisNodeListClass;
        public NodeListClass thisNodeListClass
        {
            get { return _thisNodeListClass; }
            set { _thisNodeListClass = value; }
        }

        public WiFiMethod()
        {
            this.InitializeComponent();
            // Binds the text box to portNumber, so typed text updates the property as the user
            // edits it.
            textBox2.DataBindings.Add("Text", this, "portNumber", false, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);
            Portlist = new List<string>();
        }

        /// <summary>
        /// Listens on the local address picked from Portlist at portNumber. Accepting and reading
        /// run on a separate thread, so true only means the listener started, not that a client
        /// connected. connectFlag stays set until CloseCurrentPort.
        /// </summary>
        public bool OpenPort(int index)
        {
            
            // A second open while connected throws instead of returning false.
            if (connectFlag)
            {
				throw new Exception("Transfer already began!");
			}

            try
            {
                tcpListener = new TcpListener(IPAddress.Parse(Portlist[index]), portNumber);
                tcpListener.Start();
                transFlag = true;
                ReceiveThread = new Thread(new ThreadStart(ReceiveMethod));
                ReceiveThread.Start();
                if (tcpListener == null)
                {
                    throw new Exception("错误的IP地址或端口");
                }
                
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                if (tcpListener != null)
                {
                    tcpListener.Stop();
                    tcpListener = null;}
                return false;
			}

            connectFlag = true;

            return true;

		

        }

        public bool isConnected()
        {
            return isConnectedSuccess;
        }


        /// <summary>
        /// The outer loop restarts the listener and waits for a new client after a failed stream;
        /// a listener that fails to start or accept is shown and ends the transfer. The inner loop
        /// reads until the client leaves (a zero-byte read) or a read throws.
        /// </summary>
        private void ReceiveMethod()
        {
            while (transFlag)
            {
                try
                {
                    tcpListener.Start();
                    tcpClient = tcpListener.AcceptTcpClient();
                
                }
                catch (Exception ex)
                {
                    // CloseCurrentPort clears transFlag and stops the listener: the accept it ends
                    // is no error. Any other failure would come again at once.
                    if (transFlag)
                    {
                        RefreshTrans();
                        MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    transFlag = false;
                    continue;
                }
                try
                {
                    networkStream = tcpClient.GetStream();
                    transFlag = true;

                    while (transFlag)
                    {
                        try
                        {
                            // This is set before each blocking read, so isConnected reports true
                            // while a client is attached.
                            isConnectedSuccess = true;

                            // A phone packet is 128 bytes: reads go on until it is whole, or until
                            // a zero-byte read says the client left.
                            int count = 0, read = 1;
                            while (count < XMove_Config.XPHONE_PACKETLENGTH && (read = networkStream.Read(receiveBytes, count, XMove_Config.XPHONE_PACKETLENGTH - count)) != 0)
                                count += read;
                            if (read == 0)
                            {
                                RefreshTrans();
                                break;
                            }
                            thisNodeListClass.NewDataProcess(receiveBytes);

				        }
                        catch (Exception ex)
                        {
                            // CloseCurrentPort clears transFlag first: a read it ends is no error.
                            // A read that fails otherwise ends this client only, and the outer
                            // loop waits for the next.
                            if (transFlag)
                            {
                                RefreshTrans();
                                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            break;
                        }
                    }
                }
                catch
                {
                    RefreshTrans();
                }	
               
            }


        }

        /// <summary>
        /// Releases the stream and client and stops the listener. The listener object is kept so
        /// ReceiveMethod can start it again.
        /// </summary>
        void RefreshTrans()
        {
            if (networkStream != null)
            {
                networkStream.Close();
                networkStream.Dispose();
                networkStream = null;
			}
            if (tcpClient != null)
            {
                tcpClient.Close();
                tcpClient.Dispose();
                tcpClient = null;
			}
            if (tcpListener != null)
            {
                tcpListener.Stop();
			}
            isConnectedSuccess = false;
        

		}
        public bool CloseCurrentPort()
        {
            transFlag = false;
            connectFlag = false;
            RefreshTrans();

            return true;
        }
        public bool isOpen()
        {
            return false;
		}

        /// <summary>
        /// Adds every address of this host. The list is not cleared first, so each repeated call
        /// appends the same addresses again.
        /// </summary>
        public void GetPortList()
        {

            IPHostEntry hostEntry = Dns.Resolve(Dns.GetHostName());

            foreach (IPAddress address in hostEntry.AddressList)
            {
                Portlist.Add(address.ToString());
            }
            

		}

        public void NodeControlMethod()
        {
		}
    }
}
