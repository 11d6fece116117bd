/*
 * Runs the report path against ReportServer.Program started in this process and reached through
 * FLASHBENCH_SERVER. It checks that a full run sends a report whose saved file matches the form's
 * log, that with nothing listening the connection error is returned and logged, that placeholder
 * vendor, product or model names stop the run before it starts, and that a drive whose serial
 * changed since listing stops the run and refreshes the list.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace FlashBench.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// Set once so the server thread starts only once per process; the tests never run in
        /// parallel.
        /// </summary>
        private static bool serverStarted;

        private static void StartReportServer()
        {
            if (!serverStarted)
            {
                new Thread(() => ReportServer.Program.Main()) { IsBackground = true }.Start();
                serverStarted = true;
            }
            // Polls port 8001 for up to 30 seconds; after the first start it returns at once.
            Harness.PumpUntil(() =>
            {
                try
                {
                    new TcpClient("127.0.0.1", 8001).Close();
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }, 30);
        }

        [Fact]
        public void AfterARunTheReportIsSentAndItsLinkShown()
        {
            StartReportServer();
            Environment.SetEnvironmentVariable("FLASHBENCH_SERVER", "127.0.0.1");
            Harness.WriteWmi();
            Harness.OnUiThread(() =>
            {
                FlashBench form = Harness.OpenForm();
                Harness.Field<CheckBox>(form, "cSendReport").Checked = true;

                // The Report dialog that shows the link is closed too.
                Harness.DismissingMessageBoxes(() =>
                {
                    Harness.Field<Button>(form, "bBenchmark").PerformClick();
                    Harness.PumpUntil(() => Harness.Log(form).Contains("提交报告。[完成]"));
                });

                string[] log = Harness.Log(form);
                // The link line's prefix is four characters, so Substring(4) leaves a file URI
                // whose LocalPath is the saved report.
                string[] saved = File.ReadAllLines(new Uri(log.Single(line => line.StartsWith("链接: ")).Substring(4)).LocalPath);
                Assert.Equal("Model: ACME SpeedStick", saved[2]);
                // Four header lines plus 30 results: 15 block sizes, each with a write and a read.
                Assert.Equal(4 + 30, saved.Length);
                // The first saved speed is the average write with 16 MB blocks, as the log shows it.
                double speed = double.Parse(saved[4].Split(' ')[3]);
                // The saved speed is in bytes per second; dividing by 1048576 and rounding to two
                // places gives the log's figure, as 31457280 gives 30.00.
                Assert.Contains("16384k:6平均写入速度:" + (speed / 1048576).ToString("0.00") + "MB/秒", log);
                form.Close();
            });
        }

        [Fact]
        public void SendReportWithNothingListeningReturnsTheConnectionError()
        {
            // The report server replacement listens on 127.0.0.1 only.
            Environment.SetEnvironmentVariable("FLASHBENCH_SERVER", "127.0.0.2");
            Harness.WriteWmi();
            Harness.OnUiThread(() =>
            {
                FlashBench form = new FlashBench();

                Assert.Equal("连接错误。", form.SendReport(new PerformanceReport()));
                // The third log line, after the two from creating the form.
                Assert.StartsWith("连接失败", Harness.Log(form)[2]);
                form.Dispose();
            });
        }

        /// <summary>
        /// Each row has one placeholder: an empty vendor, vendor "USB", product "FLASH_DRIVE" or
        /// model "USB FLASH DRIVE".
        /// </summary>
        [Theory]
        [InlineData("", "SPEEDSTICK", "ACME SpeedStick")]
        [InlineData("USB", "SPEEDSTICK", "ACME SpeedStick")]
        [InlineData("ACME", "FLASH_DRIVE", "ACME SpeedStick")]
        [InlineData("ACME", "SPEEDSTICK", "USB FLASH DRIVE")]
        public void AReportWithoutRealNamesIsStoppedBeforeTheRun(string vendor, string product, string model)
        {
            Harness.WriteWmi();
            Harness.OnUiThread(() =>
            {
                FlashBench form = Harness.OpenForm();
                Harness.Field<CheckBox>(form, "cSendReport").Checked = true;
                Harness.Field<TextBox>(form, "tVendor").Text = vendor;
                Harness.Field<TextBox>(form, "tProduct").Text = product;
                Harness.Field<TextBox>(form, "tModel").Text = model;

                Harness.DismissingMessageBoxes(() => Harness.Field<Button>(form, "bBenchmark").PerformClick());

                // An unchanged label means the run never started.
                Assert.Equal("基准/:", Harness.Field<Button>(form, "bBenchmark").Text);
                Assert.DoesNotContain("正在开始基准。", Harness.Log(form));
                form.Close();
            });
        }

        [Fact]
        public void ALostDeviceStopsTheRunAndRefreshesTheList()
        {
            Harness.WriteWmi();
            Harness.OnUiThread(() =>
            {
                FlashBench form = Harness.OpenForm();
                Harness.Field<CheckBox>(form, "cSendReport").Checked = true;
                // A new serial, so the chosen drive no longer matches what the list holds.
                Harness.WriteWmi(pnpDeviceId: @"USBSTOR\DISK&VEN_ACME&PROD_SPEEDSTICK&REV_1.00\ANOTHERSTICK&0");

                Harness.DismissingMessageBoxes(() => Harness.Field<Button>(form, "bBenchmark").PerformClick());

                // Two lines from opening plus two from the refresh the lost device triggers.
                Assert.Equal(4, Harness.Log(form).Length);
                Assert.DoesNotContain("正在开始基准。", Harness.Log(form));
                form.Close();
            });
        }
    }
}
