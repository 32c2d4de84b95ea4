// Stand-in for the MSComm ActiveX serial control (AxMSCommLib.AxMSComm): there is no COM under Mono.
// Only the members the project calls. CommPort n opens the device file "COMn" in the working folder
// (a serial device or a pseudo-terminal link to one); a reader thread raises OnComm while at least
// RThreshold bytes wait; Input takes InputLen bytes (all when 0) as byte[]; Output writes a byte[].
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace AxMSCommLib
{
    public class AxMSComm : Control, ISupportInitialize
    {
        FileStream port;
        readonly List<byte> received = new List<byte>();

        public AxHost.State OcxState { get; set; }
        public short CommPort { get; set; }
        public short RThreshold { get; set; }
        public short InputLen { get; set; }
        public event EventHandler OnComm;

        public void BeginInit() { }
        public void EndInit() { }

        public bool PortOpen
        {
            get { return port != null; }
            set
            {
                if (value == PortOpen)
                    return;
                if (!value)
                {
                    port.Dispose();
                    port = null;
                    return;
                }
                port = new FileStream("COM" + CommPort, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
                lock (received) received.Clear();
                Thread reader = new Thread(Read);
                reader.IsBackground = true;
                reader.Start(port);
            }
        }

        public object Input
        {
            get
            {
                lock (received)
                {
                    int count = InputLen == 0 ? received.Count : Math.Min((int)InputLen, received.Count);
                    byte[] result = received.GetRange(0, count).ToArray();
                    received.RemoveRange(0, count);
                    return result;
                }
            }
        }

        public object Output
        {
            set
            {
                byte[] data = (byte[])value;
                port.Write(data, 0, data.Length);
                port.Flush();
            }
        }

        void Read(object state)
        {
            FileStream stream = (FileStream)state;
            byte[] buffer = new byte[256];
            try
            {
                int n, waiting;
                while ((n = stream.Read(buffer, 0, buffer.Length)) > 0 && stream == port)
                {
                    lock (received)
                        for (int i = 0; i < n; i++) received.Add(buffer[i]);
                    // Raised again while a handler takes bytes and a threshold's worth still waits.
                    while (stream == port && RThreshold > 0 && (waiting = Waiting()) >= RThreshold && OnComm != null)
                    {
                        OnComm(this, EventArgs.Empty);
                        if (Waiting() >= waiting) break;
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        int Waiting()
        {
            lock (received) return received.Count;
        }
    }
}
