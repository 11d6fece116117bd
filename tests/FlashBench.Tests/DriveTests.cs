/*
 * Checks how the form and USBInfo turn the WMI file Harness writes into drive details: the two log
 * lines and the serial at start, a refresh that rereads a rewritten file, the detail boxes for
 * drive "/:", and how serial, vendor, VID and PID come out of a non-USB id, an id with a made-up
 * instance part, and an id without a product.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FlashBench.Tests
{
    public class DriveTests
    {
        [Fact]
        public void StartListsTheDrivesAndShowsTheFirstOnesDetails()
        {
            Harness.WriteWmi();
            Harness.OnUiThread(() =>
            {
                FlashBench form = new FlashBench();

                Assert.Equal(new[] { "正在刷新设备。    汉化：某译者", "正在刷新设备。 [完成]" }, Harness.Log(form));
                // The serial is the id's last segment up to its first "&":
                // "...\4C530001230512345678&0" gives Harness.Serial.
                Assert.Equal(Harness.Serial, Harness.Field<TextBox>(form, "tSN").Text);
                form.Dispose();
            });
        }

        [Fact]
        public void RefreshListsTheDrivesAgain()
        {
            Harness.WriteWmi();
            Harness.OnUiThread(() =>
            {
                FlashBench form = Harness.OpenForm();
                // Only the vendor changes; the serial stays, so the hub entry still matches.
                Harness.WriteWmi(pnpDeviceId: @"USBSTOR\DISK&VEN_OTHER&PROD_STICK&REV_2.00\" + Harness.Serial + "&0");

                Harness.Field<Button>(form, "bRefresh").PerformClick();

                // Two lines from creating the form and two from the refresh.
                Assert.Equal(4, Harness.Log(form).Length);
                Assert.Equal("OTHER", Harness.Field<TextBox>(form, "tVendor").Text);
                form.Close();
            });
        }

        [Fact]
        public void ChoosingADriveShowsItsDetails()
        {
            Harness.WriteWmi();
            Harness.OnUiThread(() =>
            {
                FlashBench form = Harness.OpenForm();

                string[] shown = new[] { "tSN", "tVendor", "tProduct", "tModel", "tVID", "tPID", "tSize" }.Select(name => Harness.Field<TextBox>(form, name).Text).ToArray();
                // VID and PID come from the hub id, the model drops " USB Device", and the size is
                // 16008609792 bytes over 1048576, exactly 15267.
                Assert.Equal(new[] { Harness.Serial, "ACME", "SPEEDSTICK", "ACME SpeedStick", "0781", "5567", "15267 Mb" }, shown);
                Assert.Equal("基准/:", Harness.Field<Button>(form, "bBenchmark").Text);
                Assert.True(Harness.Field<Button>(form, "bBenchmark").Enabled);
                // "/" is a fixed drive here, and only removable drives default to sending a report.
                Assert.False(Harness.Field<CheckBox>(form, "cSendReport").Checked);
                form.Close();
            });
        }

        [Fact]
        public void ANonUsbDriveKeepsItsWholeIdAsSerialAndHasNoVidOrPid()
        {
            Harness.WriteWmi(interfaceType: "SCSI", pnpDeviceId: @"SCSI\DISK&VEN_ACME&PROD_SSD\5&1A2B3C&0&000000");

            USBInfo info = new USBInfo("/:", DriveType.Fixed);

            // For a non-USB interface the whole id is the serial, and VEN_ACME is not taken as the
            // vendor.
            Assert.Equal(@"SCSI\DISK&VEN_ACME&PROD_SSD\5&1A2B3C&0&000000", info._serialNumber);
            Assert.Equal("", info._vendor);
            Assert.Equal("", info._vid + info._pid);
            Assert.Equal("ACME SpeedStick", info._Model);
        }

        [Fact]
        public void AUsbDriveWithoutARealSerialTakesNoVidOrPidFromAnotherHub()
        {
            // Windows makes up the instance id "7&1A2B3C4D&0", so the serial is "7", which the
            // other hub's id also contains.
            Harness.WriteWmi(pnpDeviceId: @"USBSTOR\DISK&VEN_ACME&PROD_SPEEDSTICK&REV_1.00\7&1A2B3C4D&0");

            USBInfo info = new USBInfo("/:", DriveType.Removable);

            Assert.Equal("7", info._serialNumber);
            Assert.Equal("", info._vid + info._pid);
        }

        [Fact]
        public void AUsbIdWithoutProductIsLoggedAsAnError()
        {
            Harness.WriteWmi(pnpDeviceId: @"USBSTOR\DISK&VEN_ACME&REV_1.00\" + Harness.Serial + "&0");
            Harness.OnUiThread(() =>
            {
                FlashBench form = new FlashBench();

                // The bad id is logged, not thrown, so the form is still built.
                Assert.Contains("错误: 检测某些设备有问题。", Harness.Log(form));
                form.Dispose();
            });
        }
    }
}
