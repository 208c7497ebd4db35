using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

// The program's classes keep their state in static fields, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KC200H_Konfigurasyon.Tests
{
    /// <summary>
    /// A stand-in serial line for one test: socat links a pty as Port, with the device stand-in of
    /// the given DeviceType on its other end, or with nothing (0) for a silent line.
    /// </summary>
    sealed class Line : IDisposable
    {
        public readonly string Port;
        private readonly Process Socat;

        public Line(int DeviceType)
        {
            string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Folder);
            Port = Path.Combine(Folder, "ttyUSB0");
            string Device = DeviceType == 0 ? "pty,raw,echo=0"
                : "EXEC:\"mono " + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StandIn.exe") + " " + DeviceType + "\"";
            Socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + Port + " " + Device)
            {
                UseShellExecute = false,
                RedirectStandardError = true
            });
            if (DeviceType != 0)
                Assert.Contains("ready", Socat.StandardError.ReadLine());
            for (int i = 0; i < 50 && !File.Exists(Port); i++)
                Thread.Sleep(100);
        }

        public void Dispose()
        {
            Socat.Kill();
            Socat.WaitForExit();
        }
    }
}
