using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

/// <summary>Packets as the nodes send them, and waiting for what a worker thread does.</summary>
static class Packets
{
    /// <summary>A 16-byte MEMS packet: ID, work-mode byte, key byte, then the gyro X bytes at 4 and 5.</summary>
    public static byte[] Mems(byte id, byte workMode, byte keys = 0x3F, byte gyroHigh = 0x01, byte gyroLow = 0x90)
    {
        byte[] packet = new byte[16];
        packet[0] = id;
        packet[1] = workMode;
        packet[2] = keys;
        packet[4] = gyroHigh;
        packet[5] = gyroLow;
        return packet;
    }

    /// <summary>A 128-byte phone sensor packet: ID 0, type 1, gyro at 4, accelerometer at 16, compass at 28.</summary>
    public static byte[] Phone(float gyroX, float accX, float comX)
    {
        byte[] packet = new byte[128];
        packet[2] = 1;
        BitConverter.GetBytes(gyroX).CopyTo(packet, 4);
        BitConverter.GetBytes(accX).CopyTo(packet, 16);
        BitConverter.GetBytes(comX).CopyTo(packet, 28);
        packet[49] = 3;
        return packet;
    }

    /// <summary>Waits up to five seconds for the condition, handling window messages meanwhile.</summary>
    public static bool Until(Func<bool> condition)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition())
        {
            if (watch.ElapsedMilliseconds > 5000)
                return false;
            Application.DoEvents();
            Thread.Sleep(10);
        }
        return true;
    }
}
