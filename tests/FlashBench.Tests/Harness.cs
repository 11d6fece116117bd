/*
 * Gives every test one shared STA thread with a WinForms synchronization context, which runs
 * queued test bodies one after another and hands their failures back to the waiting xunit thread.
 * Helpers write the WMI repository file and point WMI_REPOSITORY at it, open the form with drive
 * "/" chosen, read private controls by reflection, pump messages until a condition holds, and
 * close message boxes. Parallel runs are off because tests share that thread, the one temp file
 * and the process's environment variables.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FlashBench.Tests
{
    /// <summary>
    /// Runs the form as Program does: on an STA thread with the WinForms synchronization context,
    /// over a WMI repository file that the test writes.
    /// </summary>
    static class Harness
    {
        public const string Serial = "4C530001230512345678";

        /// <summary>
        /// Each call overwrites the same file, so a test can change the drive mid-test; the hub id
        /// ends in Serial, the same serial the default disk id carries.
        /// </summary>
        public static void WriteWmi(string interfaceType = "USB", string pnpDeviceId = @"USBSTOR\DISK&VEN_ACME&PROD_SPEEDSTICK&REV_1.00\" + Serial + "&0")
        {
            string path = Path.Combine(Path.GetTempPath(), "flashbench-wmi.txt");
            File.WriteAllText(path, string.Join("\n",
                "[Win32_LogicalDiskToPartition]",
                "Antecedent=\\\\HOST\\root\\cimv2:Win32_DiskPartition.DeviceID=\"Disk #1, Partition #0\"",
                "Dependent=\\\\HOST\\root\\cimv2:Win32_LogicalDisk.DeviceID=\"/:\"",
                "[Win32_DiskDrive]",
                "Name=\\\\.\\PHYSICALDRIVE1",
                "InterfaceType=" + interfaceType,
                "PNPDeviceID=" + pnpDeviceId,
                "Model=ACME SpeedStick USB Device",
                "Size=16008609792",
                "BytesPerSector=512",
                "[Win32_USBHub]",
                "DeviceID=USB\\VID_0781&PID_5567\\" + Serial));
            Environment.SetEnvironmentVariable("WMI_REPOSITORY", path);
        }

        // One UI thread for every test, as the program has: Mono's WinForms synchronization context
        // keeps posting to the thread that first made it.
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        static Harness()
        {
            Thread thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                // Blocks waiting for work; nothing completes the queue, so the thread lasts as
                // long as the process, and IsBackground keeps it from holding the process open.
                foreach (Action action in work.GetConsumingEnumerable())
                {
                    action();
                }
            });
            thread.IsBackground = true;
            // Must be set before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void OnUiThread(Action body)
        {
            ExceptionDispatchInfo failure = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                // The body must not call OnUiThread itself: it would queue work behind itself and
                // wait forever.
                work.Add(() =>
                {
                    try
                    {
                        body();
                    }
                    catch (Exception x)
                    {
                        failure = ExceptionDispatchInfo.Capture(x);
                    }
                    done.Set();
                });
                done.Wait();
            }
            // Rethrows on the caller's thread with the body's original stack trace, so xunit
            // reports the real failure.
            failure?.Throw();
        }

        /// <summary>The form as Program creates it, shown, with the drive "/" chosen.</summary>
        public static FlashBench OpenForm()
        {
            FlashBench form = new FlashBench();
            form.Show();
            ComboBox box = Field<ComboBox>(form, "DeviceLetterBox");
            // First throws if no list entry ends in "] /".
            box.SelectedItem = box.Items.Cast<string>().First(key => key.EndsWith("] /"));
            form.RefreshInfo();
            return form;
        }

        public static T Field<T>(object owner, string name)
        {
            // A wrong name gives null from GetField and a NullReferenceException here.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static string[] Log(FlashBench form)
        {
            return form.lLog.Items.Cast<string>().ToArray();
        }

        public static void PumpUntil(Func<bool> done, int seconds = 300)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                // The caller is on the UI thread, so without DoEvents the form's posted work would
                // never run.
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        /// <summary>Closes every message box that opens while the action runs.</summary>
        public static void DismissingMessageBoxes(Action action)
        {
            // A WinForms timer ticks on this thread only while messages are pumped, so the action
            // must pump, as PumpUntil or a modal box does.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                // ToList takes a copy because closing a form changes OpenForms.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => !(f is FlashBench)).ToList())
                {
                    box.Close();
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
            }
        }
    }
}
