/*
 * Windows Forms front end for a USB flash drive benchmark: it lists drives, shows details of the
 * selected one, times reads and writes through native functions on a background worker, plots the
 * results and can submit a report over Thrift. RefreshDrives fills the shared devices dictionary
 * and binds its keys to the drive combo box. RefreshInfo reads the selected entry back into the
 * text boxes and enables the benchmark button only when free space exceeds 100 MiB.
 * bBenchmark_Click starts a fresh BackgroundWorker whose DoWork runs three block-size phases and
 * sends log lines and result snapshots to bw_ProgressChanged. bw_RunWorkerCompleted logs the
 * outcome, optionally calls SendReport and shows the returned link, then re-enables the controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Thrift;
using Thrift.Transport;
using Thrift.Protocol;
using System.Text;
using System.Windows.Forms;
using System.Management;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;


namespace FlashBench
{
    /// <summary>
    /// Main window that holds the drive picker, the info box, the log list and the speed diagram,
    /// and drives the whole benchmark run.
    /// </summary>
    public class FlashBench : Form
    {
        #region Dll Import
        /// <summary>
        /// Native entry points from iotest.dll. Each StringBuilder is marshalled as an ANSI buffer
        /// that the native side fills with error text; DoWork treats a non-empty buffer after a
        /// call as failure.
        /// </summary>
        [DllImport("iotest.dll")]
        public static extern void HelloWorld(string pText);

        /// <summary>
        /// Creates the test file at path with a size given in whole megabytes; DoWork passes 100,
        /// 10 and 5 for its three phases.
        /// </summary>
        [DllImport("iotest.dll")]
        public static extern void CreateTestFile(string path, Int32 file_size_mb,[MarshalAs(UnmanagedType.LPStr)] StringBuilder ErrorMessage);

        /// <summary>
        /// Removes the test file; DoWork calls it at the end of each phase and on every early
        /// return.
        /// </summary>
        [DllImport("iotest.dll")]
        public static extern void DeleteTestFile(string path,[MarshalAs(UnmanagedType.LPStr)] StringBuilder ErrorMessage);

        /// <summary>
        /// Writes count blocks of size bytes to the file and returns a duration. DoWork divides the
        /// bytes written by this value, so a larger return means a lower speed.
        /// </summary>
        [DllImport("iotest.dll")]
        public static extern double WriteBench(string path, int size, int count,[MarshalAs(UnmanagedType.LPStr)] StringBuilder ErrorMessage);

        /// <summary>
        /// Read counterpart of WriteBench with the same arguments, return value and error-buffer
        /// use.
        /// </summary>
        [DllImport("iotest.dll")]
        public static extern double ReadBench(string path, int size, int count,[MarshalAs(UnmanagedType.LPStr)] StringBuilder ErrorMessage);
        #endregion

        /// <summary>
        /// Designer container; the context menu is created with it so Dispose can release it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Static map from the combo box display text, such as "[interface] X:\", to the detected
        /// drive details. RefreshDrives clears and refills it, and every later lookup indexes it
        /// with the combo box's selected item.
        /// </summary>
        public static Dictionary<string, USBInfo> devices = new Dictionary<string, USBInfo>();
        /// <summary>
        /// Current worker. It is static because DoWork calls bw.ReportProgress directly, and
        /// bBenchmark_Click replaces it with a new instance for each run.
        /// </summary>
        private static BackgroundWorker bw;
        private ComboBox DeviceLetterBox;
        private Button bRefresh;
        private Label lDrive;
        private GroupBox gInfo;
        private Label lVendor;
        private TextBox tVendor;
        private TextBox tSN;
        private Label lSN;
        private Label lProduct;
        private TextBox tProduct;
        private Label lModel;
        private TextBox tSize;
        private TextBox tVID;
        private TextBox tModel;
        private Label lSize;
        private Label lVID;
        private Button bBenchmark;
        /// <summary>
        /// Log list that LogMessage appends to; it is public, unlike the other controls.
        /// </summary>
        public ListBox lLog;
        /// <summary>
        /// When ticked, starting a run checks the entered names and the finished report is sent;
        /// RefreshInfo ticks it for removable drives.
        /// </summary>
        private CheckBox cSendReport;
        private ContextMenuStrip cMenuLog;
        private ToolStripMenuItem copyAllToolStripMenuItem;
        private LinkLabel lAuthor;
        private Label lInfo;
        private LinkLabel lSite;
        private Label label1;

        /// <summary>
        /// Progress payload passed from the worker to bw_ProgressChanged, carrying a log line, a
        /// results snapshot, or both.
        /// </summary>
        private class bw_obj
        {
            /// <summary>
            /// Message-only payload: results stays empty, so the diagram is left untouched.
            /// </summary>
            public bw_obj(string msg)
            {
                message = msg;
            }

            /// <summary>
            /// Takes a copy of the list, so the UI thread draws a snapshot while the worker keeps
            /// adding to its own list.
            /// </summary>
            public bw_obj(List<SpeedTestResult> rslt, string msg)
            {
                message = msg;
                results = new List<SpeedTestResult>(rslt);
            }
            public string message = "";
            public List<SpeedTestResult> results = new List<SpeedTestResult>();
        }

        private Label lPID;
        private TextBox tPID;
        /// <summary>
        /// Chart control fed with the accumulated SpeedTestResult list after each averaged write or
        /// read result.
        /// </summary>
        private SpeedDiagram speedDiagram1;

        /// <summary>
        /// Standard designer disposal: releases the components container before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The benchmark button starts disabled, and RefreshInfo enables it later.
        /// The vendor, product and model boxes stay editable, with MaxLength 60, 60 and 120, while
        /// the other info boxes are read-only. The log allows no selection and offers a Copy all
        /// menu bound to Ctrl+C.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.DeviceLetterBox = new System.Windows.Forms.ComboBox();
            this.bRefresh = new System.Windows.Forms.Button();
            this.lDrive = new System.Windows.Forms.Label();
            this.gInfo = new System.Windows.Forms.GroupBox();
            this.lSize = new System.Windows.Forms.Label();
            this.lPID = new System.Windows.Forms.Label();
            this.lVID = new System.Windows.Forms.Label();
            this.lModel = new System.Windows.Forms.Label();
            this.lProduct = new System.Windows.Forms.Label();
            this.tSN = new System.Windows.Forms.TextBox();
            this.lSN = new System.Windows.Forms.Label();
            this.tPID = new System.Windows.Forms.TextBox();
            this.tSize = new System.Windows.Forms.TextBox();
            this.tVID = new System.Windows.Forms.TextBox();
            this.tModel = new System.Windows.Forms.TextBox();
            this.tProduct = new System.Windows.Forms.TextBox();
            this.tVendor = new System.Windows.Forms.TextBox();
            this.lVendor = new System.Windows.Forms.Label();
            this.lLog = new System.Windows.Forms.ListBox();
            this.cMenuLog = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bBenchmark = new System.Windows.Forms.Button();
            this.cSendReport = new System.Windows.Forms.CheckBox();
            this.lAuthor = new System.Windows.Forms.LinkLabel();
            this.lInfo = new System.Windows.Forms.Label();
            this.lSite = new System.Windows.Forms.LinkLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.speedDiagram1 = new SpeedDiagram();
            this.gInfo.SuspendLayout();
            this.cMenuLog.SuspendLayout();
            this.SuspendLayout();
            // 
            // DeviceLetterBox
            // 
            this.DeviceLetterBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DeviceLetterBox.Location = new System.Drawing.Point(53, 9);
            this.DeviceLetterBox.Name = "DeviceLetterBox";
            this.DeviceLetterBox.Size = new System.Drawing.Size(82, 21);
            this.DeviceLetterBox.TabIndex = 0;
            this.DeviceLetterBox.DropDown += new System.EventHandler(this.DeviceLetterBox_DropDown);
            this.DeviceLetterBox.SelectionChangeCommitted += new System.EventHandler(this.DeviceLetterBox_SelectionChangeCommitted);
            // 
            // bRefresh
            // 
            this.bRefresh.Location = new System.Drawing.Point(141, 7);
            this.bRefresh.Name = "bRefresh";
            this.bRefresh.Size = new System.Drawing.Size(72, 23);
            this.bRefresh.TabIndex = 1;
            this.bRefresh.Text = "刷新列表";
            this.bRefresh.UseVisualStyleBackColor = true;
            this.bRefresh.Click += new System.EventHandler(this.bRefresh_Click);
            // 
            // lDrive
            // 
            this.lDrive.AutoSize = true;
            this.lDrive.Location = new System.Drawing.Point(12, 12);
            this.lDrive.Name = "lDrive";
            this.lDrive.Size = new System.Drawing.Size(35, 13);
            this.lDrive.TabIndex = 2;
            this.lDrive.Text = "卷标:";
            // 
            // gInfo
            // 
            this.gInfo.Controls.Add(this.lSize);
            this.gInfo.Controls.Add(this.lPID);
            this.gInfo.Controls.Add(this.lVID);
            this.gInfo.Controls.Add(this.lModel);
            this.gInfo.Controls.Add(this.lProduct);
            this.gInfo.Controls.Add(this.tSN);
            this.gInfo.Controls.Add(this.lSN);
            this.gInfo.Controls.Add(this.tPID);
            this.gInfo.Controls.Add(this.tSize);
            this.gInfo.Controls.Add(this.tVID);
            this.gInfo.Controls.Add(this.tModel);
            this.gInfo.Controls.Add(this.tProduct);
            this.gInfo.Controls.Add(this.tVendor);
            this.gInfo.Controls.Add(this.lVendor);
            this.gInfo.Location = new System.Drawing.Point(12, 42);
            this.gInfo.Name = "gInfo";
            this.gInfo.Size = new System.Drawing.Size(200, 164);
            this.gInfo.TabIndex = 2;
            this.gInfo.TabStop = false;
            this.gInfo.Text = "信息";
            // 
            // lSize
            // 
            this.lSize.AutoSize = true;
            this.lSize.Location = new System.Drawing.Point(6, 138);
            this.lSize.Name = "lSize";
            this.lSize.Size = new System.Drawing.Size(30, 13);
            this.lSize.TabIndex = 4;
            this.lSize.Text = "大小:";
            // 
            // lPID
            // 
            this.lPID.AutoSize = true;
            this.lPID.Location = new System.Drawing.Point(102, 113);
            this.lPID.Name = "lPID";
            this.lPID.Size = new System.Drawing.Size(28, 13);
            this.lPID.TabIndex = 4;
            this.lPID.Text = "PID:";
            // 
            // lVID
            // 
            this.lVID.AutoSize = true;
            this.lVID.Location = new System.Drawing.Point(6, 113);
            this.lVID.Name = "lVID";
            this.lVID.Size = new System.Drawing.Size(28, 13);
            this.lVID.TabIndex = 4;
            this.lVID.Text = "VID:";
            // 
            // lModel
            // 
            this.lModel.AutoSize = true;
            this.lModel.Location = new System.Drawing.Point(6, 88);
            this.lModel.Name = "lModel";
            this.lModel.Size = new System.Drawing.Size(39, 13);
            this.lModel.TabIndex = 4;
            this.lModel.Text = "型号:";
            // 
            // lProduct
            // 
            this.lProduct.AutoSize = true;
            this.lProduct.Location = new System.Drawing.Point(6, 63);
            this.lProduct.Name = "lProduct";
            this.lProduct.Size = new System.Drawing.Size(47, 13);
            this.lProduct.TabIndex = 4;
            this.lProduct.Text = "产品:";
            // 
            // tSN
            // 
            this.tSN.Location = new System.Drawing.Point(40, 13);
            this.tSN.Name = "tSN";
            this.tSN.ReadOnly = true;
            this.tSN.Size = new System.Drawing.Size(153, 20);
            this.tSN.TabIndex = 2;
            // 
            // lSN
            // 
            this.lSN.AutoSize = true;
            this.lSN.Location = new System.Drawing.Point(6, 16);
            this.lSN.Name = "lSN";
            this.lSN.Size = new System.Drawing.Size(30, 13);
            this.lSN.TabIndex = 2;
            this.lSN.Text = "S/N:";
            // 
            // tPID
            // 
            this.tPID.Location = new System.Drawing.Point(136, 110);
            this.tPID.Name = "tPID";
            this.tPID.ReadOnly = true;
            this.tPID.Size = new System.Drawing.Size(57, 20);
            this.tPID.TabIndex = 6;
            // 
            // tSize
            // 
            this.tSize.Location = new System.Drawing.Point(40, 135);
            this.tSize.Name = "tSize";
            this.tSize.ReadOnly = true;
            this.tSize.Size = new System.Drawing.Size(153, 20);
            this.tSize.TabIndex = 7;
            // 
            // tVID
            // 
            this.tVID.Location = new System.Drawing.Point(40, 110);
            this.tVID.Name = "tVID";
            this.tVID.ReadOnly = true;
            this.tVID.Size = new System.Drawing.Size(56, 20);
            this.tVID.TabIndex = 6;
            // 
            // tModel
            // 
            this.tModel.Location = new System.Drawing.Point(56, 85);
            this.tModel.MaxLength = 120;
            this.tModel.Name = "tModel";
            this.tModel.Size = new System.Drawing.Size(137, 20);
            this.tModel.TabIndex = 5;
            // 
            // tProduct
            // 
            this.tProduct.Location = new System.Drawing.Point(56, 60);
            this.tProduct.MaxLength = 60;
            this.tProduct.Name = "tProduct";
            this.tProduct.Size = new System.Drawing.Size(137, 20);
            this.tProduct.TabIndex = 4;
            // 
            // tVendor
            // 
            this.tVendor.Location = new System.Drawing.Point(56, 35);
            this.tVendor.MaxLength = 60;
            this.tVendor.Name = "tVendor";
            this.tVendor.Size = new System.Drawing.Size(137, 20);
            this.tVendor.TabIndex = 3;
            // 
            // lVendor
            // 
            this.lVendor.AutoSize = true;
            this.lVendor.Location = new System.Drawing.Point(6, 38);
            this.lVendor.Name = "lVendor";
            this.lVendor.Size = new System.Drawing.Size(44, 13);
            this.lVendor.TabIndex = 0;
            this.lVendor.Text = "供应商:";
            // 
            // lLog
            // 
            this.lLog.ContextMenuStrip = this.cMenuLog;
            this.lLog.FormattingEnabled = true;
            this.lLog.Location = new System.Drawing.Point(220, 7);
            this.lLog.Name = "lLog";
            this.lLog.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.lLog.Size = new System.Drawing.Size(402, 251);
            this.lLog.TabIndex = 10;
            // 
            // cMenuLog
            // 
            this.cMenuLog.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.cMenuLog.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyAllToolStripMenuItem});
            this.cMenuLog.Name = "cMenuLog";
            this.cMenuLog.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.cMenuLog.ShowImageMargin = false;
            this.cMenuLog.Size = new System.Drawing.Size(139, 26);
            // 
            // copyAllToolStripMenuItem
            // 
            this.copyAllToolStripMenuItem.Name = "copyAllToolStripMenuItem";
            this.copyAllToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.copyAllToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.copyAllToolStripMenuItem.Text = "复制全部";
            this.copyAllToolStripMenuItem.Click += new System.EventHandler(this.copyAllToolStripMenuItem_Click);
            // 
            // bBenchmark
            // 
            this.bBenchmark.Enabled = false;
            this.bBenchmark.Location = new System.Drawing.Point(12, 235);
            this.bBenchmark.Name = "bBenchmark";
            this.bBenchmark.Size = new System.Drawing.Size(200, 23);
            this.bBenchmark.TabIndex = 9;
            this.bBenchmark.Text = "基准";
            this.bBenchmark.UseVisualStyleBackColor = true;
            this.bBenchmark.Click += new System.EventHandler(this.bBenchmark_Click);
            // 
            // cSendReport
            // 
            this.cSendReport.AutoSize = true;
            this.cSendReport.Checked = true;
            this.cSendReport.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cSendReport.Location = new System.Drawing.Point(22, 212);
            this.cSendReport.Name = "cSendReport";
            this.cSendReport.Size = new System.Drawing.Size(86, 17);
            this.cSendReport.TabIndex = 8;
            this.cSendReport.Text = "发送报告";
            this.cSendReport.UseVisualStyleBackColor = true;
            // 
            // lAuthor
            // 
            this.lAuthor.AutoSize = true;
            this.lAuthor.Location = new System.Drawing.Point(538, 438);
            this.lAuthor.Name = "lAuthor";
            this.lAuthor.Size = new System.Drawing.Size(84, 13);
            this.lAuthor.TabIndex = 14;
            this.lAuthor.TabStop = true;
            this.lAuthor.Text = "2010 © author.example";
            this.lAuthor.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lAuthor_LinkClicked);
            // 
            // lInfo
            // 
            this.lInfo.AutoSize = true;
            this.lInfo.Location = new System.Drawing.Point(7, 438);
            this.lInfo.Name = "lInfo";
            this.lInfo.Size = new System.Drawing.Size(136, 13);
            this.lInfo.TabIndex = 11;
            this.lInfo.Text = "应用程序部分功能采用 ";
            // 
            // lSite
            // 
            this.lSite.AutoSize = true;
            this.lSite.Location = new System.Drawing.Point(136, 438);
            this.lSite.Name = "lSite";
            this.lSite.Size = new System.Drawing.Size(98, 13);
            this.lSite.TabIndex = 12;
            this.lSite.TabStop = true;
            this.lSite.Text = "reportserver.example";
            this.lSite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lSite_LinkClicked);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(242, 438);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(67, 13);
            this.label1.TabIndex = 13;
            this.label1.Text = "网页服务。";
            // 
            // speedDiagram1
            // 
            this.speedDiagram1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.speedDiagram1.Location = new System.Drawing.Point(12, 269);
            this.speedDiagram1.Name = "speedDiagram1";
            this.speedDiagram1.Size = new System.Drawing.Size(610, 166);
            this.speedDiagram1.TabIndex = 15;
            // 
            // FlashBench
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(634, 460);
            this.Controls.Add(this.cSendReport);
            this.Controls.Add(this.bBenchmark);
            this.Controls.Add(this.speedDiagram1);
            this.Controls.Add(this.lSite);
            this.Controls.Add(this.lLog);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.gInfo);
            this.Controls.Add(this.lAuthor);
            this.Controls.Add(this.lInfo);
            this.Controls.Add(this.lDrive);
            this.Controls.Add(this.bRefresh);
            this.Controls.Add(this.DeviceLetterBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FlashBench";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "USB Flash Benchmark";
            this.gInfo.ResumeLayout(false);
            this.gInfo.PerformLayout();
            this.cMenuLog.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Builds the controls, then scans the drives.
        /// </summary>
        public FlashBench()
        {
            InitializeComponent();
            RefreshDrives();
            // RefreshInfo indexes devices by the selected item, so it only runs when the scan put
            // at least one entry in the combo box.
            if (DeviceLetterBox.Items.Count > 0)
            {
                RefreshInfo();
            }
        }

        /// <summary>
        /// Rebuilds the device list from DriveInfo.GetDrives and rebinds the combo box; the
        /// selection then moves to the first key of the new binding.
        /// </summary>
        public void RefreshDrives()
        {
            LogMessage("正在刷新设备。    汉化：某译者");
            // The dictionary is shared and static, so clearing it drops entries for drives that
            // are no longer present.
            devices.Clear();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                // CD-ROM drives are skipped entirely.
                if (drive.DriveType != DriveType.CDRom)
                {
                    try
                    {
                        string key = drive.RootDirectory.ToString();
                        // The first character of the root path plus ':' gives a letter such as
                        // "E:". DriveFormat throws on a drive that is not ready, which the outer
                        // catch turns into a log line and a skipped drive.
                        USBInfo devInfo = new USBInfo(drive.RootDirectory.ToString()[0] + ":", drive.DriveType, drive.DriveFormat);
                        // The interface type found by USBInfo is prefixed to the root path, so a
                        // USB stick at E: shows up as "[interface] E:\". A repeated key overwrites
                        // the earlier entry.
                        key = "[" + devInfo._interfaceType + "] " + key;
                        devices[key] = devInfo;
                        try 
                        {
                            // AvailableFreeSpace can throw on its own; the drive is then kept but
                            // recorded with zero free space, which later disables benchmarking it.
                            devices[key]._FreeSpace = (ulong)drive.AvailableFreeSpace;
                        }
                        catch
                        {
                            devices[key]._FreeSpace = 0;
                        }
                    }
                    catch
                    {
                        LogMessage("错误: 检测某些设备有问题。");
                    }
                }
            }
            // With no drives found, the combo box keeps whatever DataSource it already had.
            if (devices.Count > 0)
            {
                DeviceLetterBox.DataSource = new BindingSource(devices.Keys, null);
            }
            LogMessage("正在刷新设备。 [完成]");
        }


        /// <summary>
        /// Empty handler kept wired to the DropDown event in InitializeComponent.
        /// </summary>
        private void DeviceLetterBox_DropDown(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A manual refresh rescans and then redisplays the details for the new selection.
        /// </summary>
        private void bRefresh_Click(object sender, EventArgs e)
        {
            RefreshDrives();
            RefreshInfo();
        }

        /// <summary>
        /// Copies the selected device's fields into the info boxes and sets which actions are
        /// allowed for it. The selected item must be a key of devices, which the binding in
        /// RefreshDrives ensures.
        /// </summary>
        public void RefreshInfo()
        {
            if (devices.Count > 0)
            {
                tVendor.Text = devices[(string)(DeviceLetterBox.SelectedItem)]._vendor;
                tSN.Text = devices[(string)(DeviceLetterBox.SelectedItem)]._serialNumber;
                tProduct.Text = devices[(string)(DeviceLetterBox.SelectedItem)]._product;
                tModel.Text = devices[(string)(DeviceLetterBox.SelectedItem)]._Model;
                tVID.Text = devices[(string)(DeviceLetterBox.SelectedItem)]._vid.ToString();
                tPID.Text = devices[(string)(DeviceLetterBox.SelectedItem)]._pid.ToString();
                // Size is shown in whole MiB by dividing by 1024*1024; for example 4,026,531,840
                // bytes shows as "3840 Mb".
                tSize.Text = ((devices[(string)(DeviceLetterBox.SelectedItem)]._Size / (1024 * 1024))).ToString() + " Mb";
                bBenchmark.Text = "基准" + devices[(string)(DeviceLetterBox.SelectedItem)]._driveLetter;
                // 104857600 bytes is 100 MiB, the size of the large test file DoWork creates
                // first. At this size or below, both benchmarking and reporting are disabled.
                if (devices[(string)(DeviceLetterBox.SelectedItem)]._FreeSpace > 104857600)
                {
                    cSendReport.Enabled = true;
                    bBenchmark.Enabled = true;
                }
                else
                {
                    cSendReport.Enabled = false;
                    bBenchmark.Enabled = false;
                    LogMessage("您需要100 MB的可用空间启动基准驱动器。");
                }
                // Only removable drives get report sending ticked by default; fixed and network
                // drives start unticked.
                if (devices[(string)(DeviceLetterBox.SelectedItem)]._DriveType == DriveType.Removable)
                {
                    cSendReport.Checked = true;
                }
                else
                {
                    cSendReport.Checked = false;
                }
            }
        }

        /// <summary>
        /// Fires only on a user-made selection, not on rebinding, which is why RefreshDrives
        /// callers call RefreshInfo themselves.
        /// </summary>
        private void DeviceLetterBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            RefreshInfo();
        }


        /// <summary>
        /// Runs on the UI thread after DoWork returns. Errors inside DoWork set e.Cancel, so they
        /// also arrive here as Cancelled, after their message was already logged through progress.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cancelled is checked first because reading e.Result on a cancelled or failed run
            // throws.
            if (e.Cancelled == true)
            {
                LogMessage("已停止。");
            }
            else if (e.Error != null)
            {
                LogMessage("错误：" + e.Error.Message);
            }
            else
            {
                LogMessage("基准完成。");
                LogMessage("结束在" + DateTime.Now.ToString());
                if (cSendReport.Checked)
                {
                    LogMessage("提交报告。");
                    // SendReport returns either the server's reply string or the fixed
                    // connection-error text, and the comparison below relies on that exact text.
                    string path = SendReport((PerformanceReport)e.Result);
                    
                    if (path == "连接错误。")
                    {
                        // One retry is offered; if it also fails, the error text is logged as the
                        // link and passed to the Report dialog.
                        if (MessageBox.Show("连接失败。", "连接错误", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) == DialogResult.Retry)
                        {
                            path = SendReport((PerformanceReport)e.Result);
                        }
                    }
                    LogMessage("链接: " + path);
                    LogMessage("提交报告。[完成]");

                    // The dialog is modal, so the controls below are re-enabled only after it
                    // closes.
                    Report rForm = new Report(path);
                    rForm.ShowDialog(this);
                }
               
                this.Text = "USB Flash Benchmark";
                this.Enabled = true;
            }
            // These run for every outcome, so after a stop or an error the form is usable again.
            bBenchmark.Text = "重新启动基准";
            bBenchmark.Enabled = true;
            DeviceLetterBox.Enabled = true;
            gInfo.Enabled = true;
            bRefresh.Enabled = true;
            cSendReport.Enabled = true;
        }

        /// <summary>
        /// Runs on the UI thread. An empty message means nothing is logged, and an empty results
        /// list means the diagram is not redrawn.
        /// </summary>
        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (((bw_obj)e.UserState).message.Length > 0)
            {
                LogMessage(((bw_obj)e.UserState).message);
            }
            if (((bw_obj)e.UserState).results.Count > 0)
            {
                // The diagram receives the full snapshot each time, not just the newest result.
                speedDiagram1.UpdateData(((bw_obj)e.UserState).results);
                speedDiagram1.Refresh();
            }
        }

        /// <summary>
        /// Worker body. It runs three phases on one test file path, deleting and recreating the
        /// file between them: 100 MiB with 16 MiB down to 512 KiB blocks, 10 MiB with 256 KiB down
        /// to 32 KiB, and 5 MiB with 16 KiB down to 1 KiB. Each block size is written three times,
        /// then read three times. A cancel request or native error stops the run at the next check,
        /// and success leaves a PerformanceReport in e.Result.
        /// </summary>
        private void DoWork(object sender, DoWorkEventArgs e)
        {
            List<SpeedTestResult> speedResults = new List<SpeedTestResult>();
            // 100 MiB, the same figure RefreshInfo requires as free space.
            long test_size = 104857600;
            bw.ReportProgress(0, new bw_obj("正在基准" + ((USBInfo)e.Argument)._driveLetter + "(" + ((USBInfo)e.Argument)._serialNumber + ")"));
            bw.ReportProgress(0, new bw_obj("开始在" + DateTime.Now.ToString()));
            // One shared error buffer for all native calls; it is replaced after a delete error so
            // later checks do not see stale text.
            StringBuilder ErrorMessage = new StringBuilder(2048);

            string testFilePath = ((USBInfo)e.Argument)._driveLetter + "\\test.tmp";
            bw.ReportProgress(0, new bw_obj("文件名: " + testFilePath));
            bw.ReportProgress(0, new bw_obj("开始大文件的基准。写入 " + (test_size / 1048576) + "MB 的文件。"));
            // The cast applies before the division: 104857600 fits in an int and divides to 100
            // MB. An error left here by CreateTestFile is first noticed by the check after the
            // first WriteBench.
            CreateTestFile(testFilePath, (int)test_size / 1048576, ErrorMessage) ;

            // i runs 14 down to 9, so blocks go 16 MiB, 8 MiB, 4 MiB, 2 MiB, 1 MiB and 512 KiB.
            for (int i = 14; i > 8; i--)
            {
                double maxSpeed = 0;
                double minSpeed = double.MaxValue;
                // 1024 << i is 2^i KiB; for i = 14 that is 16777216 bytes.
                int test_block_size = 1024 << i;
                // Integer division drops the remainder: 104857600 / 16777216 gives 6, so 96 MiB
                // are actually moved at the largest block size.
                int test_count = (int)test_size / test_block_size;
                double timeSum = 0;
                for (int c = 0; c < 3; c++)
                {
                    // Cancellation is polled before each timed run, so a stop request waits for
                    // the current native call to finish.
                    if (((BackgroundWorker)(sender)).CancellationPending == true)
                    {
                        DeleteTestFile(testFilePath, ErrorMessage);
                        e.Result = null;
                        e.Cancel = true;
                        return;
                    }
                    double writetime = WriteBench(testFilePath, test_block_size, test_count, ErrorMessage);
                    timeSum += writetime;
                    // Speed per run is bytes moved divided by the returned time. Max and min are
                    // updated before the error check, so a failed run can still affect them,
                    // though its result is then discarded.
                    maxSpeed = Math.Max(maxSpeed, test_block_size * test_count / writetime);
                    minSpeed = Math.Min(minSpeed, test_block_size * test_count / writetime);
                    if (ErrorMessage.Length > 0)
                    {
                        e.Result = null;
                        // An error is reported as a cancellation with no result, so the completed
                        // handler logs a stop rather than an error.
                        e.Cancel = true;
                        bw.ReportProgress(0, new bw_obj("错误:" + ErrorMessage));
                        DeleteTestFile(testFilePath, ErrorMessage);
                        return;
                    }
                    bw.ReportProgress(0, new bw_obj((test_block_size / 1024) + "k:" + test_count + "写入速度:" + ((test_block_size * test_count / writetime) / 1048576).ToString("0.00") + "MB/秒"));
                }
                SpeedTestResult write = new SpeedTestResult();
                write.TestType = TestTypes.Write;
                write.BlockSize = test_block_size;
                write.Count = test_count;
                write.FileSize = test_block_size * test_count;
                // The average divides the bytes by the mean of the three times, not by the mean of
                // three speeds. Runs of 1, 2 and 3 units over 96 MiB give 48 MiB per unit rather
                // than about 55.
                write.Speed = test_block_size * test_count / (timeSum / 3);
                write.Maxspeed = maxSpeed;
                write.Minspeed = minSpeed;
                speedResults.Add(write);
                // Sends a copy of all results so far, so the diagram grows by one point per
                // averaged test.
                bw.ReportProgress(0, new bw_obj(speedResults, (test_block_size / 1024) + "k:" + test_count + "平均写入速度:" + ((test_block_size * test_count / (timeSum / 3)) / 1048576).ToString("0.00") + "MB/秒"));

                // The counters are reset so the read runs start fresh and do not mix with the
                // write figures.
                timeSum = 0;
                maxSpeed = 0;
                minSpeed = double.MaxValue;
                for (int c = 0; c < 3; c++)
                {
                    if (((BackgroundWorker)(sender)).CancellationPending == true)
                    {
                        DeleteTestFile(testFilePath, ErrorMessage);
                        e.Result = null;
                        e.Cancel = true;
                        return;
                    }
                    double readtime = ReadBench(testFilePath, test_block_size, test_count, ErrorMessage);
                    timeSum += readtime;
                    maxSpeed = Math.Max(maxSpeed, test_block_size * test_count / readtime);
                    minSpeed = Math.Min(minSpeed, test_block_size * test_count / readtime);
                    if (ErrorMessage.Length > 0)
                    {
                        e.Result = null;
                        e.Cancel = true;
                        bw.ReportProgress(0, new bw_obj("错误：" + ErrorMessage));
                        DeleteTestFile(testFilePath, ErrorMessage);
                        return;
                    }
                    bw.ReportProgress(0, new bw_obj((test_block_size / 1024) + "k:" + test_count + " 读取速度:" + ((test_block_size * test_count / readtime) / 1048576).ToString("0.00") + "MB/秒"));
                }
                SpeedTestResult read = new SpeedTestResult();
                read.TestType = TestTypes.Read;
                read.BlockSize = test_block_size;
                read.Count = test_count;
                read.FileSize = test_block_size * test_count;
                read.Speed = test_block_size * test_count / (timeSum / 3);
                read.Maxspeed = maxSpeed;
                read.Minspeed = minSpeed;
                speedResults.Add(read);
                bw.ReportProgress(0, new bw_obj(speedResults, (test_block_size / 1024) + "k:" + test_count + " 平均读取速度：" + ((test_block_size * test_count / (timeSum / 3)) / 1048576).ToString("0.00") + "MB/秒"));
            }
            // End of the large phase. The delete reuses the buffer, and any message is logged and
            // cleared, but the run continues.
            bw.ReportProgress(0, new bw_obj("正在删除文件。"));
            DeleteTestFile(testFilePath, ErrorMessage);
            if (ErrorMessage.Length > 0)
            {
                bw.ReportProgress(0, new bw_obj("错误：" + ErrorMessage));
                ErrorMessage = new StringBuilder(2048);
            }
            // This still divides the old 100 MiB size, so 104857600 / 10485760 prints 10, matching
            // the new test_size set next.
            bw.ReportProgress(0, new bw_obj("开始小文件的基准。写入" + (test_size / (10 * 1048576)) + "MB 的文件。"));
            test_size = 10485760;
            CreateTestFile(testFilePath, (int)test_size / 1048576, ErrorMessage);

            // i from 8 down to 5 gives 256, 128, 64 and 32 KiB blocks; at 256 KiB, 10485760 /
            // 262144 = 40 blocks.
            for (int i = 8; i > 4; i--)
            {
                double maxSpeed = 0;
                double minSpeed = double.MaxValue;
                int test_block_size = 1024 << i;
                int test_count = (int)test_size / test_block_size;
                double timeSum = 0;
                for (int c = 0; c < 3; c++)
                {
                    if (((BackgroundWorker)(sender)).CancellationPending == true)
                    {
                        DeleteTestFile(testFilePath, ErrorMessage);
                        e.Result = null;
                        e.Cancel = true;
                        return;
                    }
                    double writetime = WriteBench(testFilePath, test_block_size, test_count, ErrorMessage);
                    timeSum += writetime;
                    maxSpeed = Math.Max(maxSpeed, test_block_size * test_count / writetime);
                    minSpeed = Math.Min(minSpeed, test_block_size * test_count / writetime);
                    if (ErrorMessage.Length > 0)
                    {
                        e.Result = null;
                        e.Cancel = true;
                        bw.ReportProgress(0, new bw_obj("错误：" + ErrorMessage));
                        DeleteTestFile(testFilePath, ErrorMessage);
                        return;
                    }
                    bw.ReportProgress(0, new bw_obj((test_block_size / 1024) + "k:" + test_count + " 写入速度：" + ((test_block_size * test_count / writetime) / 1048576).ToString("0.00") + "MB/秒"));
                }
                SpeedTestResult write = new SpeedTestResult();
                write.TestType = TestTypes.Write;
                write.BlockSize = test_block_size;
                write.Count = test_count;
                write.FileSize = test_block_size * test_count;
                write.Speed = test_block_size * test_count / (timeSum / 3);
                write.Maxspeed = maxSpeed;
                write.Minspeed = minSpeed;
                speedResults.Add(write);
                bw.ReportProgress(0, new bw_obj(speedResults, (test_block_size / 1024) + "k:" + test_count + " 平均写入速度：" + ((test_block_size * test_count / (timeSum / 3)) / 1048576).ToString("0.00") + "MB/秒"));

                timeSum = 0;
                maxSpeed = 0;
                minSpeed = double.MaxValue;
                for (int c = 0; c < 3; c++)
                {
                    if (((BackgroundWorker)(sender)).CancellationPending == true)
                    {
                        DeleteTestFile(testFilePath, ErrorMessage);
                        e.Result = null;
                        e.Cancel = true;
                        return;
                    }
                    double readtime = ReadBench(testFilePath, test_block_size, test_count, ErrorMessage);
                    timeSum += readtime;
                    maxSpeed = Math.Max(maxSpeed, test_block_size * test_count / readtime);
                    minSpeed = Math.Min(minSpeed, test_block_size * test_count / readtime);
                    if (ErrorMessage.Length > 0)
                    {
                        e.Result = null;
                        e.Cancel = true;
                        bw.ReportProgress(0, new bw_obj("错误：" + ErrorMessage));
                        DeleteTestFile(testFilePath, ErrorMessage);
                        return;
                    }
                    bw.ReportProgress(0, new bw_obj((test_block_size / 1024) + "k:" + test_count + " 读取速度:" + ((test_block_size * test_count / readtime) / 1048576).ToString("0.00") + "MB/秒"));
                }
                SpeedTestResult read = new SpeedTestResult();
                read.TestType = TestTypes.Read;
                read.BlockSize = test_block_size;
                read.Count = test_count;
                read.FileSize = test_block_size * test_count;
                read.Speed = test_block_size * test_count / (timeSum / 3);
                read.Maxspeed = maxSpeed;
                read.Minspeed = minSpeed;
                speedResults.Add(read);
                bw.ReportProgress(0, new bw_obj(speedResults, (test_block_size / 1024) + "k:" + test_count + " 平均读取速度：" + ((test_block_size * test_count / (timeSum / 3)) / 1048576).ToString("0.00") + "MB/秒"));
            }

            bw.ReportProgress(0, new bw_obj("正在删除文件。"));
            DeleteTestFile(testFilePath, ErrorMessage);
            if (ErrorMessage.Length > 0)
            {
                bw.ReportProgress(0, new bw_obj("错误：" + ErrorMessage));
                ErrorMessage = new StringBuilder(2048);
            }

            // 5 MiB for the smallest blocks.
            test_size = 5242880;
            bw.ReportProgress(0, new bw_obj("开始极小文件的基准。写入 " + (test_size / 1048576) + "MB 的文件。"));
            CreateTestFile(testFilePath, (int)test_size / 1048576, ErrorMessage);

            // i from 4 down to 0 gives 16 KiB down to 1 KiB; at 1 KiB that is 5242880 / 1024 =
            // 5120 blocks per run.
            for (int i = 4; i >=0; i--)
            {
                double maxSpeed = 0;
                double minSpeed = double.MaxValue;
                int test_block_size = 1024 << i;
                int test_count = (int)test_size / test_block_size;
                double timeSum = 0;
                for (int c = 0; c < 3; c++)
                {
                    if (((BackgroundWorker)(sender)).CancellationPending == true)
                    {
                        DeleteTestFile(testFilePath, ErrorMessage);
                        e.Result = null;
                        e.Cancel = true;
                        return;
                    }
                    double writetime = WriteBench(testFilePath, test_block_size, test_count, ErrorMessage);
                    timeSum += writetime;
                    maxSpeed = Math.Max(maxSpeed, test_block_size * test_count / writetime);
                    minSpeed = Math.Min(minSpeed, test_block_size * test_count / writetime);
                    if (ErrorMessage.Length > 0)
                    {
                        e.Result = null;
                        e.Cancel = true;
                        bw.ReportProgress(0, new bw_obj("错误：" + ErrorMessage));
                        DeleteTestFile(testFilePath, ErrorMessage);
                        return;
                    }
                    bw.ReportProgress(0, new bw_obj((test_block_size / 1024) + "k:" + test_count + " 写入速度：" + ((test_block_size * test_count / writetime) / 1048576).ToString("0.00") + "MB/秒"));
                }
                SpeedTestResult write = new SpeedTestResult();
                write.TestType = TestTypes.Write;
                write.BlockSize = test_block_size;
                write.Count = test_count;
                write.FileSize = test_block_size * test_count;
                write.Speed = test_block_size * test_count / (timeSum / 3);
                write.Maxspeed = maxSpeed;
                write.Minspeed = minSpeed;
                speedResults.Add(write);
                bw.ReportProgress(0, new bw_obj(speedResults, (test_block_size / 1024) + "k:" + test_count + " 平均写入速度：" + ((test_block_size * test_count / (timeSum / 3)) / 1048576).ToString("0.00") + "MB/秒"));

                timeSum = 0;
                maxSpeed = 0;
                minSpeed = double.MaxValue;
                for (int c = 0; c < 3; c++)
                {
                    if (((BackgroundWorker)(sender)).CancellationPending == true)
                    {
                        DeleteTestFile(testFilePath, ErrorMessage);
                        e.Result = null;
                        e.Cancel = true;
                        return;
                    }
                    double readtime = ReadBench(testFilePath, test_block_size, test_count, ErrorMessage);
                    timeSum += readtime;
                    maxSpeed = Math.Max(maxSpeed, test_block_size * test_count / readtime);
                    minSpeed = Math.Min(minSpeed, test_block_size * test_count / readtime);
                    if (ErrorMessage.Length > 0)
                    {
                        e.Result = null;
                        e.Cancel = true;
                        bw.ReportProgress(0, new bw_obj("错误：" + ErrorMessage));
                        DeleteTestFile(testFilePath, ErrorMessage);
                        return;
                    }
                    bw.ReportProgress(0, new bw_obj((test_block_size / 1024) + "k:" + test_count + " 读取速度:" + ((test_block_size * test_count / readtime) / 1048576).ToString("0.00") + "MB/秒"));
                }
                SpeedTestResult read = new SpeedTestResult();
                read.TestType = TestTypes.Read;
                read.BlockSize = test_block_size;
                read.Count = test_count;
                read.FileSize = test_block_size * test_count;
                read.Speed = test_block_size * test_count / (timeSum / 3);
                read.Maxspeed = maxSpeed;
                read.Minspeed = minSpeed;
                speedResults.Add(read);
                bw.ReportProgress(0, new bw_obj(speedResults, (test_block_size / 1024) + "k:" + test_count + " 平均读取速度：" + ((test_block_size * test_count / (timeSum / 3)) / 1048576).ToString("0.00") + "MB/秒"));
            }

            bw.ReportProgress(0, new bw_obj("正在删除文件。"));
            DeleteTestFile(testFilePath, ErrorMessage);
            if (ErrorMessage.Length > 0) 
            {
                bw.ReportProgress(0, new bw_obj("错误：" + ErrorMessage));
                ErrorMessage = new StringBuilder(2048);
            }

            // Builds the report from the collected results and the device data passed in as the
            // worker argument.
            PerformanceReport performanceReport = new PerformanceReport();
            DeviceInfo deviceInfo= new DeviceInfo();
            // Vendor, product and model come from the editable boxes, read on the UI thread. The
            // Detected* fields keep the values the device itself reported, so both versions are sent.
            deviceInfo.Vendor = ((string)Invoke(new Func<string>(() => tVendor.Text))).Trim();
            // The serial number, revision, IDs, size and format come straight from the USBInfo
            // captured when the run started.
            deviceInfo.SerialNumber = ((USBInfo)(e.Argument))._serialNumber.Trim();
            deviceInfo.Product = ((string)Invoke(new Func<string>(() => tProduct.Text))).Trim();
            deviceInfo.Revision = ((USBInfo)(e.Argument))._revision.Trim();
            deviceInfo.Model = ((string)Invoke(new Func<string>(() => tModel.Text))).Trim();
            deviceInfo.Size = Convert.ToInt64(((USBInfo)(e.Argument))._Size);
            deviceInfo.BpSector = Convert.ToInt32(((USBInfo)(e.Argument))._BytesPerSector);
            deviceInfo.DetectedVendor = ((USBInfo)(e.Argument))._vendor.Trim();
            deviceInfo.DetectedProduct = ((USBInfo)(e.Argument))._product.Trim();
            deviceInfo.DetectedModel = ((USBInfo)(e.Argument))._Model.Trim();
            deviceInfo.DetectedVID = ((USBInfo)(e.Argument))._vid.Trim();
            deviceInfo.DetectedPID = ((USBInfo)(e.Argument))._pid.Trim();
            deviceInfo.InterfaceType = ((USBInfo)(e.Argument))._interfaceType.Trim();
            deviceInfo.DriveType = ((USBInfo)(e.Argument))._DriveType.ToString();
            deviceInfo.DriveFormat = ((USBInfo)(e.Argument))._driveFormat.Trim();
            performanceReport.Tests = speedResults;
            performanceReport.Device = deviceInfo;
            // Set only on the success path; every early return leaves Result null and Cancel true.
            e.Result = performanceReport;
        }

        /// <summary>
        /// Toggles between start and stop based on the button text. With reporting ticked, the
        /// checks run before that branch, so a click on Stop also re-reads the device.
        /// </summary>
        private void bBenchmark_Click(object sender, EventArgs e)
        {
            if (cSendReport.Checked)
            {
                // Re-queries the drive at the same letter; a different serial number means the
                // stick was removed or swapped since the last scan, so the list is rebuilt
                // instead.
                USBInfo newInfo = new USBInfo(devices[(string)(DeviceLetterBox.SelectedItem)]._driveLetter, devices[(string)(DeviceLetterBox.SelectedItem)]._DriveType, "");
                if (newInfo._serialNumber != devices[(string)(DeviceLetterBox.SelectedItem)]._serialNumber)
                {
                    MessageBox.Show("设备已丢失。", "设备信息", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    RefreshDrives();
                    return;
                }
                // Rejects empty names and the generic placeholders checked here, and focuses the
                // box that needs editing. The same pattern follows for product and model.
                if (tVendor.Text.Trim().Length < 1 || tVendor.Text.Trim() == "USB")
                {
                    MessageBox.Show("输入正确供应商名称。 例如 Apacer", "设备信息", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    tVendor.Focus();
                    return;
                }
                if (tProduct.Text.Trim().Length < 1 || tProduct.Text.Trim() == "FLASH_DRIVE")
                {
                    MessageBox.Show("输入正确产品名称。 例如 AH235", "设备信息", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    tProduct.Focus();
                    return;
                }
                if (tModel.Text.Trim().Length < 1 || tModel.Text.Trim() == "USB FLASH DRIVE")
                {
                    MessageBox.Show("请键入正确型号名称。 例如 Apacer AH235", "设备信息", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    tModel.Focus();
                    return;
                }
            }
            if (bBenchmark.Text == "停止")
            {
                // The button stays disabled until bw_RunWorkerCompleted re-enables it, so a second
                // stop cannot be requested.
                bBenchmark.Enabled = false;
                LogMessage("正在请求停止...");
                bw.CancelAsync();
            }
            else
            {
                bBenchmark.Text = "停止";
                // Device choice, info edits, refresh and report option are locked for the run so
                // the worker's argument and the text read back in DoWork stay consistent.
                DeviceLetterBox.Enabled = false;
                gInfo.Enabled = false;
                bRefresh.Enabled = false;
                cSendReport.Enabled = false;
                this.Text = "USB 闪存基准 [性能评测] 测试期间不要任何无关操作！";
                LogMessage("正在开始基准。");
                speedDiagram1.Clear();
                // A new worker is created per run with the handlers attached, and it must be
                // assigned to the static bw before RunWorkerAsync because DoWork reports through
                // it.
                bw = new BackgroundWorker();
                bw.WorkerReportsProgress = true;
                bw.WorkerSupportsCancellation = true;
                bw.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
                bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
                bw.DoWork += new DoWorkEventHandler(DoWork);
                // The USBInfo object itself is passed, and DoWork reads it as e.Argument.
                bw.RunWorkerAsync(devices[(string)(DeviceLetterBox.SelectedItem)]);
            }
        }

        /// <summary>
        /// Appends a line and scrolls so the newest line is at the top of the visible area. It
        /// touches the control directly, so it must run on the UI thread, as it does from the event
        /// handlers.
        /// </summary>
        public void LogMessage(string msg)
        {
            int index = lLog.Items.Add(msg);
            lLog.TopIndex = index;
        }

        /// <summary>
        /// Opens a Thrift socket with the binary protocol, submits the report, and returns the
        /// server's string. Every failure collapses into the fixed connection-error text that
        /// bw_RunWorkerCompleted compares against.
        /// </summary>
        public string SendReport(PerformanceReport report)
        {
            string result = "";
            try
            {

                // The host comes from the FLASHBENCH_SERVER environment variable when it is set,
                // otherwise the built-in default host.
                TTransport socket = new TSocket(Environment.GetEnvironmentVariable("FLASHBENCH_SERVER") ?? "reportserver.example", 8001);
                TBinaryProtocol protocol = new TBinaryProtocol(socket);

                FlashBenchServer.Client client = new FlashBenchServer.Client(protocol);

                try
                {
                    if (!(socket.IsOpen))
                    {
                        socket.Open();
                    }
                }
                catch (TTransportException x)
                {
                    LogMessage("连接失败: " + x.Message);
                    return "连接错误。";
                }
                result = client.SubmitResult(report);

                // Closed only after a successful submit; if SubmitResult throws, the outer catch
                // returns without reaching this line.
                socket.Close();
            }
            catch
            { 
                LogMessage("服务器连接错误");
                return "连接错误。";
            }
            return result;
        }

        /// <summary>
        /// Joins every log line with CRLF and puts the result on the clipboard; clipboard
        /// exceptions are logged rather than raised.
        /// </summary>
        private void copyAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < lLog.Items.Count; i++)
                {
                    sb.Append(lLog.Items[i].ToString());
                    sb.Append("\r\n");
                }
                Clipboard.SetText(sb.ToString());
            }
            catch
            {
                LogMessage("错误： 剪贴板引发的异常。");
            }
        }

        /// <summary>
        /// Opens the link through the shell's default handler.
        /// </summary>
        private void lAuthor_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://author.example");
        }

        /// <summary>
        /// Same as the author link, for the site label.
        /// </summary>
        private void lSite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://reportserver.example");
        }

    }
}
