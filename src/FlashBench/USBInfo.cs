/*
 * Gathers the identity and geometry of the physical disk behind one drive letter through WMI. The
 * constructor maps the letter to a disk number through Win32_LogicalDiskToPartition and reads that
 * disk's Win32_DiskDrive row. For USB disks it then splits the PNPDeviceID into serial, vendor,
 * product and revision, and looks up VID and PID in Win32_USBHub by that serial. Results go to
 * public fields, which keep their empty or zero defaults when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Management;
using System.Windows.Forms;

namespace FlashBench
{
    public class USBInfo
    {
        public string _serialNumber = "";
        public string _vendor = "";
        public string _product = "";
        public string _revision = "";
        public string _interfaceType = "";
        public string _driveFormat = "";
        public string _vid = "";
        public string _pid = "";
        public string _driveLetter = "";
       
        public uint _BytesPerSector;
        public ulong _Size;
        public ulong _FreeSpace;
        public string _Model="";
        public DriveType _DriveType;

        /// <summary>
        /// Throws on a null drive letter. "e" and "E:" both normalise to "E:", so the later
        /// comparison with the WMI drive id matches.
        /// </summary>
        public USBInfo(string __driveLetter, DriveType __driveType, string __driveFormat = "")
        {
            _driveLetter = __driveLetter.ToUpper();
            _DriveType = __driveType;
            _driveFormat = __driveFormat;

            if (!_driveLetter.Contains(":")) _driveLetter += ":";

            ManagementObjectSearcher partitionSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDiskToPartition");
            string[] antArr;
            string pName;

            foreach (ManagementObject partitionObject in partitionSearcher.Get())
            {
                // Both properties are WMI object paths. The quoted part of Dependent is the drive
                // id, such as "E:", and the quoted part of Antecedent is the partition id.
                string dVal = getValueInQuotes(partitionObject["Dependent"].ToString());
                string aVal = getValueInQuotes(partitionObject["Antecedent"].ToString());
                antArr = aVal.Split(new char[] { ',' });
                // Drops the first six characters of the part before the comma, so "Disk #1,
                // Partition #0" yields the disk number "1".
                pName = antArr[0].Remove(0, 6).Trim();

                if (dVal == _driveLetter)
                {
                    ManagementObjectSearcher diskSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
                    foreach (ManagementObject diskObject in diskSearcher.Get())
                    {
                        // With pName "1" this matches only the disk named \\.\PHYSICALDRIVE1.
                        if (diskObject["Name"].ToString() == @"\\.\PHYSICALDRIVE" + pName)
                        {
                            _interfaceType = diskObject["InterfaceType"].ToString();

                            // Only USB disks have their PNPDeviceID split into parts. Any other
                            // interface keeps the whole id as its serial, and that also keeps the
                            // VID/PID lookup below from running.
                            if (_interfaceType == "USB")
                                parsePNPDeviceID(diskObject["PNPDeviceID"].ToString());
                            else _serialNumber = diskObject["PNPDeviceID"].ToString();

                            _BytesPerSector = Convert.ToUInt32(diskObject["BytesPerSector"]);
                            // Strips a trailing " USB Device" suffix, so "Foo USB Device" becomes
                            // "Foo". A model that starts with the suffix is kept whole, because
                            // the index must be above 0.
                            if (diskObject["Model"].ToString().LastIndexOf(" USB Device") > 0)
                                _Model = diskObject["Model"].ToString().Substring(0,diskObject["Model"].ToString().LastIndexOf(" USB Device"));
                            else _Model = diskObject["Model"].ToString();
                            
                            _Size = Convert.ToUInt64(diskObject["Size"]);
                        }
                    }
                }
            }
            //Read VID-PID
            if (_serialNumber.Length > 0 && _interfaceType == "USB")
            {
                // Backslashes and double quotes are escaped so the serial can sit inside the
                // quoted WQL string literal.
                string escapedSerial = _serialNumber.Replace("\\", "\\\\").Replace("\"", "\\\"");
                // The LIKE pattern matches any hub whose DeviceID contains the serial. Only a hub
                // whose last segment is the serial is parsed, and each one overwrites VID and PID,
                // so the last one wins.
                ManagementObjectSearcher USBHubSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_USBHub WHERE DeviceID LIKE \"%" + escapedSerial + "%\"");

                foreach (ManagementObject hubObject in USBHubSearcher.Get())
                {
                    if (hubObject["DeviceID"].ToString().EndsWith("\\" + _serialNumber, StringComparison.OrdinalIgnoreCase))
                        parseVIDPID(hubObject["DeviceID"].ToString());
                }
            }
        }

        /// <summary>
        /// Reads the second-to-last backslash segment of a hub DeviceID, for example
        /// "VID_1234&amp;PID_5678" from "USB\VID_1234&amp;PID_5678\SN", and splits it into
        /// KEY_value pairs. A missing VID or PID key throws KeyNotFoundException.
        /// </summary>
        private void parseVIDPID(string deviceId)
        {
            Console.WriteLine(deviceId);

            string[] splitDeviceId = deviceId.Split(new char[] { '\\' });
            var properties = new Dictionary<string, string>();

            int devIdValPos = splitDeviceId.Length - 1;

            string[] vidPidArr = splitDeviceId[devIdValPos - 1].Split(new char[] { '&' });
            foreach (var item in vidPidArr)
            {
                var keyval = item.Split(new char[] { '_' });

                if (keyval.Length > 1)
                    properties[keyval[0]] = item.Substring(keyval[0].Length + 1);
            }

            _vid = properties["VID"];
            _pid = properties["PID"];
        }

        /// <summary>
        /// Takes the last segment, up to its first '&amp;', as the serial, and the segment before
        /// it as VEN_, PROD_ and REV_ pairs. Each value is everything after the first underscore,
        /// so "PROD_USB_DISK" gives "USB_DISK". A missing key throws KeyNotFoundException.
        /// </summary>
        private void parsePNPDeviceID(string deviceId)
        {
            Console.WriteLine(deviceId);

            string[] splitDeviceId = deviceId.Split(new char[] { '\\' });
            var properties = new Dictionary<string, string>();

            int devIdValPos = splitDeviceId.Length -1;

            string[] SNArr = splitDeviceId[devIdValPos].Split(new char[] { '&' });
            _serialNumber = SNArr[0];
            string[] venProdArr = splitDeviceId[devIdValPos-1].Split(new char[] { '&' });

            foreach (var item in venProdArr)
            {
                var keyval = item.Split(new char[] { '_' });

                if (keyval.Length > 1)
                    properties[keyval[0]] = item.Substring(keyval[0].Length + 1);
            }

            _vendor = properties["VEN"];
            _product = properties["PROD"];
            _revision = properties["REV"];
        }

        /// <summary>
        /// Returns the text between the first two double quotes, for example "E:" from a path
        /// ending DeviceID="E:". With fewer than two quotes the length goes negative and Substring
        /// throws.
        /// </summary>
        private string getValueInQuotes(string inValue)
        {
            int first = inValue.IndexOf("\"");
            int second = inValue.IndexOf("\"",first+1);

            return inValue.Substring(first+1, second - first-1);
        }
    }
}
