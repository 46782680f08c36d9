using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    public class DemoWindowTests
    {
        /// <summary>
        /// Starts the demo the way its user does, under the X display the test run has (xvfb-run),
        /// and lets it paint for a while: the paint handler calls GetDeviceCaps through the gdi32
        /// stand-in. A failing paint kills the window with a trace on the console.
        /// </summary>
        [Fact]
        public void TheWindowShowsAndPaintsUntilClosed()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WinProgramDemoPrivovanSoft.exe");
            var info = new ProcessStartInfo("mono", "\"" + exe + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            Assert.False(string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")), "run the tests under xvfb-run");
            using (var p = Process.Start(info))
            {
                var output = p.StandardOutput.ReadToEndAsync();
                var errors = p.StandardError.ReadToEndAsync();

                bool exited = p.WaitForExit(5000);
                if (!exited) p.Kill();
                p.WaitForExit();

                Assert.False(exited, "the window closed by itself: " + output.Result + errors.Result);
                Assert.DoesNotContain("Exception", output.Result + errors.Result);
            }
        }
    }
}
