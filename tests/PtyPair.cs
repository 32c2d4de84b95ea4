using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// A socat pseudo-terminal pair in a fresh folder that becomes the working folder: COMn for the
/// program and DEVn for the test, which plays the device.
/// </summary>
sealed class PtyPair : IDisposable
{
    readonly Process socat;
    readonly string oldFolder = Environment.CurrentDirectory;
    public readonly FileStream Device;

    public PtyPair(int n)
    {
        string folder = Path.Combine(Path.GetTempPath(), "pty" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        Environment.CurrentDirectory = folder;
        socat = Process.Start("socat", string.Format("pty,raw,echo=0,link=COM{0} pty,raw,echo=0,link=DEV{0}", n));
        for (int i = 0; i < 100 && !(File.Exists("COM" + n) && File.Exists("DEV" + n)); i++)
            Thread.Sleep(50);
        Device = new FileStream("DEV" + n, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
    }

    public void Send(params byte[] data)
    {
        Device.Write(data, 0, data.Length);
        Device.Flush();
    }

    /// <summary>Reads count bytes the program wrote, failing after five seconds.</summary>
    public byte[] Receive(int count)
    {
        Task<byte[]> read = Task.Run(() =>
        {
            byte[] data = new byte[count];
            for (int got = 0; got < count; )
                got += Device.Read(data, got, count - got);
            return data;
        });
        if (!read.Wait(5000))
            throw new TimeoutException("no bytes from the program");
        return read.Result;
    }

    public void Dispose()
    {
        Environment.CurrentDirectory = oldFolder;
        socat.Kill();
        socat.WaitForExit();
    }
}
