/*
 * Serial transports that exchange framed packets. UartMethod holds the port list and frame
 * buffers. On receive it checks the head byte and tail byte around each PacketLength-byte payload,
 * strips them, and passes the payload to the node list; it also builds outgoing control frames.
 * UartActiveXComm drives an MSComm ActiveX control and UartSerialComm drives a SerialPort; each
 * receive handler fills RawBuffer and then calls DataProcess. The Original subclasses only change
 * PacketLength and reallocate both buffers to match.
 */
using System;
using System.Collections.Generic;
using XMoveData;
using AxMSCommLib;
using System.Windows.Forms;
using System.IO.Ports;

namespace CommMethod
{
    public class UartMethod : ICommMethod
    {
        #region ICommMethod 成员

        /// <summary>
        /// RawBuffer holds one frame (head, payload, tail); RealBuffer holds the payload alone and
        /// is reused for every frame.
        /// </summary>
        protected byte[] RawBuffer;
        protected byte[] RealBuffer;

		/// <summary>
		/// Changing this requires reallocating both buffers, as the subclass constructors do.
		/// </summary>
		public int PacketLength;
        
      private  List<string> Portlist_;
		public List<string> Portlist
		{
			get { return Portlist_; }
			set { Portlist_ = value; }
		}
		public virtual string PublicName
		{
			get { return "广义串口"; }
		}

        NodeListClass thisNodeListClass_;

        public NodeListClass thisNodeListClass
        {
            get { return thisNodeListClass_; }
            set { thisNodeListClass_ = value; }
        }

        public bool isConnected()
        {
            return isOpen();
        }

		public UartMethod()
        {
			Portlist = new List<string>();
            // The default frame is 18 bytes: a head byte, 16 payload bytes and a tail byte.
            PacketLength = 16;
			RawBuffer = new byte[PacketLength + 2];
			RealBuffer = new byte[PacketLength];
        }

        public void GetPortList()
        {

			// The names are fixed whether or not those ports exist; UartActiveXComm parses the
			// digits after "COM".
			Portlist = new List<string>();

			Portlist.Add("COM1");
			Portlist.Add("COM2");
			Portlist.Add("COM3");
			Portlist.Add("COM4");
			Portlist.Add("COM5");

		}

        /// <summary>
        /// Here true means the port is already open, and false tells the subclass to go on opening
        /// it.
        /// </summary>
        public virtual bool  OpenPort(int index)
        {
            if (isOpen())
                return true;

			return false;
		}

		public virtual bool isOpen()
		{
			return false;
		}

        public void DataProcess()
        {

            // With PacketLength 16 the head byte must be at index 0 and the tail at index 17; a
            // frame that fails either check is dropped without notice.
            if (RawBuffer[0] != XMove_Config.UartPacketHead || RawBuffer[PacketLength+1] != XMove_Config.UartPacketBack)
                return;
            // Copies indexes 1 to 16 into 0 to 15.
            for (int i = 1; i < PacketLength + 1; i++)
            {
                RealBuffer[i - 1] = RawBuffer[i];
            }

            thisNodeListClass.NewDataProcess(RealBuffer);

        }



        #endregion

        #region ICommMethod 成员

        public virtual void NodeControlMethod()
        {
        }

        #endregion

        #region ICommMethod 成员

        public virtual bool CloseCurrentPort()
        {
            return true;
		}

		#endregion

       /// <summary>
       /// The outgoing frame is the head byte, XNodeNum bytes from the node list, then the tail
       /// byte. Its size does not depend on PacketLength, and the node list must return at least
       /// XNodeNum bytes.
       /// </summary>
       protected byte[] GetControlMethod()
       {
           byte[] result = new byte[XMove_Config.XNodeNum + 2];
           result[0]=XMove_Config.UartPacketHead;
           result[XMove_Config.XNodeNum + 1]=XMove_Config.UartPacketBack;
           byte[] workModeBytes=thisNodeListClass.GetBackControlMethod();
           for (int i = 0; i < XMove_Config.XNodeNum;i++ )
           {
               result[i + 1] = workModeBytes[i];
           }
           return result;
       }
    }


    public class UartActiveXComm : UartMethod
    {
        public AxMSComm thisAxMSComm;
        public UartActiveXComm(): base()
        {
        }
        public override string PublicName
        {
            get
            { return "ATL标准串口"; }
        }

		#region ICommMethod 成员

        /// <summary>
        /// Opens the control on the port number of Portlist[index]; OnComm comes when one raw frame
        /// has arrived, and Input then takes that frame.
        /// </summary>
        public override bool OpenPort(int index)
        {
            if (base.OpenPort(index))
                return true;
            // "COM3".Substring(3) gives "3", so the control uses port 3.
            thisAxMSComm.CommPort = short.Parse(Portlist[index].Substring(3));
            // OnComm fires once this many bytes are buffered, and InputLen makes Input return that
            // many: 18 when PacketLength is 16.
            thisAxMSComm.RThreshold = (short)(PacketLength + 2);
            thisAxMSComm.InputLen = (short)(PacketLength + 2);
            // OpenPort adds the handler each time, and CloseCurrentPort removes it.
            thisAxMSComm.OnComm += thisAxMSComm_OnComm;
            thisAxMSComm.PortOpen = true;
            return true;
        }

        public override bool CloseCurrentPort()
        {
            // ComManager hands the same control to every new instance, so the handler goes too.
            thisAxMSComm.OnComm -= thisAxMSComm_OnComm;
            thisAxMSComm.PortOpen = false;

            return true;
        }

        public override bool isOpen()
		{
            return thisAxMSComm.PortOpen;
		}

		#endregion

        private void thisAxMSComm_OnComm(object sender, EventArgs e)
        {
            // Input returns a new array, which replaces the RawBuffer reference rather than
            // filling it.
            RawBuffer = (byte[])thisAxMSComm.Input;
            DataProcess();
        }

        #region ICommMethod 成员

        public override void NodeControlMethod()
        {
            thisAxMSComm.Output = GetControlMethod();
        }

        #endregion
    }


    public class UartActiveXCommOriginal : UartActiveXComm
    {
        public UartActiveXCommOriginal()
            : base()
        {
            // The base constructor has already set 16; this replaces that value and resizes both
            // buffers.
            PacketLength = XMove_Config.XMEMSOriginal_PacketLength;
            RawBuffer = new byte[PacketLength + 2];
            RealBuffer = new byte[PacketLength];
        }
        public override string PublicName
        {
            get { return "ATL兼容串口"; }
        }
    }



    public class UartSerialComm : UartMethod
    {
        public SerialPort thisSerialPort;
        public UartSerialComm()
            : base()
        {
            thisSerialPort = new SerialPort();
            thisSerialPort.DataReceived += new SerialDataReceivedEventHandler(thisSerialPort_DataReceived);
            // This sets when DataReceived fires; where the property is missing, the BytesToRead
            // loop still finds frame boundaries.
            try { thisSerialPort.ReceivedBytesThreshold = PacketLength+2; }
            catch (NotImplementedException) { }//Mono没有实现该属性
        }

        public override string PublicName
        {
            get { return ".NET串口"; }
        }



        private void thisSerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Every whole frame already received is taken in turn; the bytes of a frame still
            // arriving wait for the next event.
            while (thisSerialPort.BytesToRead >= PacketLength + 2)
            {
                thisSerialPort.Read(RawBuffer,0,PacketLength+2);
                // DataReceived runs on a thread-pool thread, so NewDataProcess is called off the
                // UI thread.
                DataProcess();
            }
        }

        #region ICommMethod 成员

        public override bool OpenPort(int index)
        {
            // The base result is not used; an already open port reaches Open, which throws, and
            // ComManager shows the error.
            base.OpenPort(index);

            // Only the baud rate and port name are set; every other setting keeps SerialPort's
            // default.
            thisSerialPort.BaudRate=115200;
            thisSerialPort.PortName = Portlist[index];

            thisSerialPort.Open();

            return true;
        }

        public override void NodeControlMethod()
        {
            byte[] buffers = GetControlMethod();
            thisSerialPort.Write(buffers,0,buffers.Length);
        }
        #endregion

        #region ICommMethod 成员

        public override bool CloseCurrentPort()
        {
            thisSerialPort.Close();
            return true;
        }

        #endregion

        #region ICommMethod 成员

        public override bool isOpen()
        {
            return thisSerialPort.IsOpen;
        }

        #endregion
    }

   public class UartSerialCommOriginal : UartSerialComm
   {
       public UartSerialCommOriginal()
           : base()
       {
           // ReceivedBytesThreshold still holds the value set in the base constructor from
           // PacketLength 16; the BytesToRead loop uses the new length.
           PacketLength = XMove_Config.XMEMSOriginal_PacketLength;
           RawBuffer = new byte[PacketLength + 2];
           RealBuffer = new byte[PacketLength];

       }


       public override string PublicName
       {
           get { return ".NET兼容串口"; }
		}
	}
}
