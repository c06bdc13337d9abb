using System.Diagnostics;
using System.IO;
using Xunit;

namespace AutoDailyDevKit.Tests
{
    public class LaunchTests
    {
        [Fact]
        public void ExitCodesOfLaunchedProgramsAreReturned()
        {
            int exitCode;
            Assert.True(CommonFunc.LaunchExe(out exitCode, "/bin/sh", "-c \"exit 7\""));
            Assert.Equal(7, exitCode);
            Assert.False(CommonFunc.LaunchExe(out exitCode, "/nonexistent/program"));

            // The pseudo-installer is looked up beside AutoDailyDevKit.dll. Unix exit codes are
            // 8-bit, so only the low half of the packed code can be produced here.
            var installer = Path.Combine(Path.GetDirectoryName(typeof(CommonFunc).Assembly.Location), "CALVETO.PseudoInstaller.exe");
            File.WriteAllText(installer, "#!/bin/sh\n[ \"$1\" = \"/Installing\" ] && exit 3\nexit 9\n");
            Process.Start("chmod", "+x \"" + installer + "\"").WaitForExit();
            try
            {
                int detailError;
                Assert.True(CommonFunc.LaunchPseudoInstaller("/Installing", out exitCode, out detailError));
                Assert.Equal(3, exitCode);
                Assert.Equal(0, detailError);
            }
            finally
            {
                File.Delete(installer);
            }
        }
    }
}
