// Stand-in for the Bluetooth stack and radio (namespaces InTheHand.Net, .Sockets and .Bluetooth):
// the library is not served and this machine has no radio. Only the members the project calls.
// The devices come from one setting, the environment variable BLUETOOTH_DEVICES: "name=port"
// entries separated by ';', each port a TCP server on this machine that plays the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using InTheHand.Net.Bluetooth;

namespace InTheHand.Net
{
    /// <summary>A device's address: here the loopback port of the server that plays it.</summary>
    public class BluetoothAddress
    {
        public readonly int Port;

        public BluetoothAddress(int port)
        {
            Port = port;
        }
    }
}

namespace InTheHand.Net.Bluetooth
{
    public enum RadioMode
    {
        PowerOff,
        Connectable,
        Discoverable
    }

    public class BluetoothRadio
    {
        public static readonly BluetoothRadio PrimaryRadio = new BluetoothRadio();

        public RadioMode Mode { get; set; }
    }
}

namespace InTheHand.Net.Sockets
{
    public class BluetoothDeviceInfo
    {
        public BluetoothDeviceInfo(BluetoothAddress address)
        {
            DeviceAddress = address;
        }

        public BluetoothAddress DeviceAddress { get; private set; }
        public string DeviceName { get; internal set; }

        public void Update() { }
        public void Refresh() { }
    }

    public class BluetoothClient
    {
        System.Net.Sockets.TcpClient link;

        /// <summary>The devices of BLUETOOTH_DEVICES, in the order given.</summary>
        public BluetoothDeviceInfo[] DiscoverDevices()
        {
            List<BluetoothDeviceInfo> devices = new List<BluetoothDeviceInfo>();
            string setting = Environment.GetEnvironmentVariable("BLUETOOTH_DEVICES") ?? "";
            foreach (string entry in setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = entry.Split('=');
                BluetoothDeviceInfo device = new BluetoothDeviceInfo(new BluetoothAddress(int.Parse(parts[1])));
                device.DeviceName = parts[0];
                devices.Add(device);
            }
            return devices.ToArray();
        }

        /// <summary>Connects to the device's server; the service class is not checked here.</summary>
        public void Connect(BluetoothAddress address, Guid service)
        {
            link = new System.Net.Sockets.TcpClient();
            link.Connect(IPAddress.Loopback, address.Port);
        }

        public Stream GetStream()
        {
            return link.GetStream();
        }

        public void Close()
        {
            link.Close();
        }
    }
}
