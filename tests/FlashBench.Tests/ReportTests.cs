using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace FlashBench.Tests
{
    public class ReportTests
    {
        private static bool serverStarted;

        private static void StartReportServer()
        {
            if (!serverStarted)
            {
                new Thread(() => ReportServer.Program.Main()) { IsBackground = true }.Start();
                serverStarted = true;
            }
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

        private static PerformanceReport Report()
        {
            return new PerformanceReport
            {
                Device = new DeviceInfo { Vendor = "ACME", Product = "SPEEDSTICK", Model = "ACME SpeedStick", SerialNumber = Harness.Serial },
                Tests = new List<SpeedTestResult>
                {
                    new SpeedTestResult { TestType = TestTypes.Write, BlockSize = 16777216, Speed = 12582912.25 },
                    new SpeedTestResult { TestType = TestTypes.Read, BlockSize = 1024, Speed = 3145728.75 },
                },
            };
        }

        [Fact]
        public void SendReportSubmitsTheReportAndReturnsTheLinkToIt()
        {
            StartReportServer();
            Environment.SetEnvironmentVariable("FLASHBENCH_SERVER", "127.0.0.1");
            Harness.WriteWmi();
            Harness.OnUiThread(() =>
            {
                FlashBench form = new FlashBench();

                string link = form.SendReport(Report());
                string second = form.SendReport(Report());

                string saved = File.ReadAllText(new Uri(link).LocalPath);
                Assert.Contains("ACME SpeedStick", saved);
                Assert.Contains(12582912.25.ToString(), saved);
                Assert.Contains(3145728.75.ToString(), saved);
                Assert.NotEqual(link, second);
                form.Dispose();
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

                Assert.Equal("连接错误。", form.SendReport(Report()));
                Assert.StartsWith("连接失败", Harness.Log(form)[2]);
                form.Dispose();
            });
        }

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
                Harness.WriteWmi(pnpDeviceId: @"USBSTOR\DISK&VEN_ACME&PROD_SPEEDSTICK&REV_1.00\ANOTHERSTICK&0");

                Harness.DismissingMessageBoxes(() => Harness.Field<Button>(form, "bBenchmark").PerformClick());

                Assert.Equal(4, Harness.Log(form).Length);
                Assert.DoesNotContain("正在开始基准。", Harness.Log(form));
                form.Close();
            });
        }
    }
}
