using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace GPS_Switch.Tests
{
    // Each test starts the built GPS_Switch.exe under Mono, with a fresh registry and the stand-ins
    // beside it, and drives it with the deviceswitch stand-in, as the README does.
    public class JobTests : IDisposable
    {
        static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// A new random directory per test instance keeps each test's registry apart. Dispose
        /// deletes it.
        /// </summary>
        readonly string registry = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Process program;

        string Values => Path.Combine(registry, "LocalMachine", "software", "wow6432node", "o-easy", "values.xml");
        string State => File.ReadAllText(Path.Combine(Dir, "devcon.state")).Trim();
        string Log => File.Exists(Path.Combine(Dir, "devcon.log")) ? File.ReadAllText(Path.Combine(Dir, "devcon.log")) : "";

        void Start(string enableGps)
        {
            // The state and log files sit in the shared build directory, so results from an
            // earlier test are cleared first.
            File.Delete(Path.Combine(Dir, "devcon.state"));
            File.Delete(Path.Combine(Dir, "devcon.log"));
            if (enableGps != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Values));
                File.WriteAllText(Values, "<values><value name=\"EnableGPS\" type=\"string\">" + enableGps + "</value></values>");
            }
            var info = new ProcessStartInfo("mono", "GPS_Switch.exe") { WorkingDirectory = Dir, UseShellExecute = false };
            // Points Mono's registry at the temporary directory instead of the user's own.
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            program = Process.Start(info);
        }

        string DeviceSwitch(string command)
        {
            var info = new ProcessStartInfo(Path.Combine(Dir, "deviceswitch"), command) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var p = Process.Start(info))
            {
                string answer = p.StandardOutput.ReadToEnd().Trim();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                return answer;
            }
        }

        // Mono saves registry values a few seconds after they are set: wait for the expected one.
        string EnableGps(string expected)
        {
            string value = null;
            // Polls up to 100 times, 200 ms apart, so about 20 s at most. The last value read is
            // returned even if it never matched, so the assertion shows what was actually saved.
            for (int i = 0; i < 100 && value != expected; i++, Thread.Sleep(200))
            {
                // A missing file or missing entry gives null. An empty element gives "", so the
                // two cases stay distinct.
                var match = File.Exists(Values) ? Regex.Match(File.ReadAllText(Values), "\"EnableGPS\"\\s+type=\"string\">(\\w*)<") : Match.Empty;
                value = match.Success ? match.Groups[1].Value : null;
            }
            return value;
        }

        public void Dispose()
        {
            // The program does not exit by itself, so it is killed before its registry is removed.
            program.Kill();
            program.WaitForExit();
            Directory.Delete(registry, true);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("0")]
        [InlineData("1")]
        public void StartSetsEnableGpsToZeroAndDisablesTheDevice(string enableGps)
        {
            Start(enableGps);
            DeviceSwitch("sync");
            Assert.Equal("0", EnableGps("0"));
            Assert.StartsWith("disable ", Log);
        }

        [Fact]
        public void SwitchOnEnablesAndRebootsTheDeviceAndOffDisablesIt()
        {
            Start(null);
            Assert.Equal("WM_GPS_SYNC 1 1", DeviceSwitch("on"));
            Assert.Equal("1", EnableGps("1"));
            Assert.Equal("running", State);
            // The reboot is logged some time after switching on, so this waits up to 50 × 200 ms =
            // 10 s.
            for (int i = 0; i < 50 && !Log.Contains("reboot "); i++)
                Thread.Sleep(200);
            Assert.Contains("reboot ", Log);

            Assert.Equal("WM_GPS_SYNC 1 0", DeviceSwitch("off"));
            Assert.Equal("0", EnableGps("0"));
            Assert.Equal("disabled", State);
        }

        [Fact]
        public void SyncAnswersTheDeviceState()
        {
            Start(null);
            Assert.Equal("WM_GPS_SYNC 1 0", DeviceSwitch("sync"));
            File.WriteAllText(Path.Combine(Dir, "devcon.state"), "running");
            Assert.Equal("WM_GPS_SYNC 1 1", DeviceSwitch("sync"));
        }

        [Theory]
        [InlineData("suspend")]
        [InlineData("resume")]
        public void PowerBroadcastDisablesTheDevice(string command)
        {
            Start(null);
            DeviceSwitch("sync");
            File.WriteAllText(Path.Combine(Dir, "devcon.state"), "running");
            Assert.Equal("no WM_GPS_SYNC", DeviceSwitch(command));
            Assert.Equal("disabled", State);
        }
    }
}
