/*
 * Runs a socat pseudo-terminal pair with the SensorDevice program on one end, so a test can open
 * ProgramPort as a serial port and get replies computed from the given arguments. The constructor
 * waits until both link files exist and until SensorDevice prints its first line, which it does
 * only after opening its port; any failure there disposes whatever was started before rethrowing.
 * Bounded caps each blocking call at WAIT.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace MiriLor.Tests
{
    /// <summary>
    /// A socat pair with the sensor stand-in (stubs/SensorDevice) on one end; ProgramPort is the
    /// other end. Both processes are always stopped on Dispose.
    /// </summary>
    public sealed class SensorStandIn : IDisposable
    {
        public static readonly TimeSpan WAIT = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Created by the field initializer, before the constructor body, so a Dispose from the
        /// catch always has a folder to delete.
        /// </summary>
        private readonly string m_folder = Directory.CreateTempSubdirectory("mirilor").FullName;
        private Process m_socat;
        private Process m_device;

        public string ProgramPort { get; }

        public SensorStandIn(params string[] _values)
        {
            string devicePort = Path.Combine(m_folder, "sensor");
            ProgramPort = Path.Combine(m_folder, "program");
            try
            {
                // raw and echo=0 pass bytes unaltered and unechoed, which the binary 1616-byte
                // profile reply needs.
                m_socat = Process.Start("socat", $"pty,raw,echo=0,link={devicePort} pty,raw,echo=0,link={ProgramPort}");
                Assert.True(SpinWait.SpinUntil(() => File.Exists(devicePort) && File.Exists(ProgramPort), WAIT), "socat made no pair");

                ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
                info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "SensorDevice.dll"));
                info.ArgumentList.Add(devicePort);
                foreach (string value in _values)
                {
                    info.ArgumentList.Add(value);
                }
                m_device = Process.Start(info);
                // ReadLineAsync yields null if the process exits before printing anything, which
                // counts as a failure.
                Task<string> ready = m_device.StandardOutput.ReadLineAsync();
                Assert.True(ready.Wait(WAIT) && ready.Result != null, "the stand-in did not open its port");
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Runs a call that may wait on the serial line, failing the test instead of hanging.
        /// </summary>
        public static T Bounded<T>(Func<T> _call)
        {
            Task<T> task = Task.Run(_call);
            Assert.True(task.Wait(WAIT), "no reply in time");
            return task.Result;
        }

        public void Dispose()
        {
            // The device is stopped before socat; Kill(true) also stops any child processes.
            foreach (Process process in new[] { m_device, m_socat })
            {
                if (process != null && !process.HasExited)
                {
                    process.Kill(true);
                    process.WaitForExit(5000);
                }
            }
            Directory.Delete(m_folder, true);
        }
    }
}
