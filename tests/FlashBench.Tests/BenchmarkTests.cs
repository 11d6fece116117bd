/*
 * Runs the form's benchmark button end to end on Harness's UI thread, over a WMI file that maps
 * drive "/:" to a USB stick, pumping messages until the log or the button shows the run's end. It
 * checks that a full run logs one write and one read average per block size and removes its test
 * file, that a run that throws ends in an error line, that stopping mid-run removes the file and
 * re-enables the buttons, and that a failing WriteBench call ends the run. Each test writes the
 * WMI file before creating the form, which reads the drives as it is built.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace FlashBench.Tests
{
    public class BenchmarkTests
    {
        // DoWork's test file on the drive "/:": a file named ":\test.tmp" in "/".
        private const string TestFile = "/:\\test.tmp";

        [Fact]
        public void TheBenchmarkLogsAnAverageWriteAndReadForEachBlockSize()
        {
            Harness.WriteWmi();
            Harness.OnUiThread(() =>
            {
                FlashBench form = Harness.OpenForm();

                Harness.Field<Button>(form, "bBenchmark").PerformClick();
                Harness.PumpUntil(() => Harness.Log(form).Contains("基准完成。"));

                string[] log = Harness.Log(form);
                // Fifteen sizes, halving from 16384 KB to 1 KB; the "k:" after the number keeps
                // each prefix exact, so "1k:" matches neither "128k:" nor "16k:".
                foreach (int kb in new[] { 16384, 8192, 4096, 2048, 1024, 512, 256, 128, 64, 32, 16, 8, 4, 2, 1 })
                {
                    Assert.Single(log, line => line.StartsWith(kb + "k:") && line.Contains("平均写入速度"));
                    Assert.Single(log, line => line.StartsWith(kb + "k:") && line.Contains("平均读取速度"));
                }
                Assert.Contains("开始极小文件的基准。写入 5MB 的文件。", log);
                Assert.False(File.Exists(TestFile));
                Assert.Equal("重新启动基准", Harness.Field<Button>(form, "bBenchmark").Text);
                form.Close();
            });
        }

        [Fact]
        public void ARunThatThrowsIsLoggedAsAnErrorNotAsCompleted()
        {
            Harness.WriteWmi();
            Harness.OnUiThread(() =>
            {
                FlashBench form = Harness.OpenForm();
                // A drive whose format is unknown makes DoWork throw when it builds the report.
                FlashBench.devices.Values.Single(device => device._driveLetter == "/:")._driveFormat = null;
                Button benchmark = Harness.Field<Button>(form, "bBenchmark");

                benchmark.PerformClick();
                // Waits on the button label because a failed run never logs the completion line.
                Harness.PumpUntil(() => benchmark.Text == "重新启动基准");

                string[] log = Harness.Log(form);
                Assert.DoesNotContain("基准完成。", log);
                Assert.StartsWith("错误：", log[log.Length - 1]);
                form.Close();
            });
        }

        [Fact]
        public void StoppingARunDeletesTheTestFile()
        {
            Harness.WriteWmi();
            Harness.OnUiThread(() =>
            {
                FlashBench form = Harness.OpenForm();
                Button benchmark = Harness.Field<Button>(form, "bBenchmark");

                benchmark.PerformClick();
                // Waiting for a first speed line makes sure the test file exists before the second
                // click stops the run.
                Harness.PumpUntil(() => Harness.Log(form).Any(line => line.Contains("写入速度")));
                Assert.Equal("停止", benchmark.Text);
                benchmark.PerformClick();
                Harness.PumpUntil(() => Harness.Log(form).Contains("已停止。"));

                Assert.False(File.Exists(TestFile));
                Assert.DoesNotContain("基准完成。", Harness.Log(form));
                Assert.True(benchmark.Enabled && Harness.Field<Button>(form, "bRefresh").Enabled);
                form.Close();
            });
        }

        [Fact]
        public void AHelperErrorEndsTheRun()
        {
            StringBuilder error = new StringBuilder(2048);
            // A path under a directory that doesn't exist makes WriteBench put a message into the
            // error buffer.
            FlashBench.WriteBench("/nonexistent/test.tmp", 1024, 1, error);
            Assert.NotEqual("", error.ToString());

            // A directory where the test file goes makes the helper fail on it.
            Directory.CreateDirectory(TestFile);
            try
            {
                Harness.WriteWmi();
                Harness.OnUiThread(() =>
                {
                    FlashBench form = Harness.OpenForm();

                    Harness.Field<Button>(form, "bBenchmark").PerformClick();
                    Harness.PumpUntil(() => Harness.Log(form).Contains("已停止。"));

                    string[] log = Harness.Log(form);
                    // The error line is next to last, just before the stopped line.
                    Assert.StartsWith("错误", log[log.Length - 2]);
                    Assert.DoesNotContain(log, line => line.Contains("平均写入速度"));
                    form.Close();
                });
            }
            finally
            {
                // Removed in finally even if the run fails, so later tests can create their test
                // file at that path.
                Directory.Delete(TestFile);
            }
        }
    }
}
