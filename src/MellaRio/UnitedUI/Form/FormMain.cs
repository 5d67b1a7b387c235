/*
 * The main window builds every control in code and drives the jig over a serial port. Connect
 * opens the port, starts a background ReceiveThread and a 20 ms UI timer, and then requests the
 * jig's identity, relay, I2C address and base register data. Each tick queues any waiting port
 * text in Define.RecvDataQue and drains Define.RpkQue into labels, check boxes and the register
 * list. While monitoring, each tick also redraws the channel grid from Define.MonData. Disconnect,
 * which also runs on close, stops monitoring, the timer and the thread before it closes the port.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using ADLib;
using MellaRio.Properties;

namespace UnitedUI
{
    class FormMain : Form
    {
        private SerialPort m_port;
        private ReceiveThread m_recvThread;
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread, so OnRecvTimer can update controls
        /// directly.
        /// </summary>
        private System.Windows.Forms.Timer m_tmrRecv = new System.Windows.Forms.Timer { Interval = 20 };
        /// <summary>
        /// Set by StartMonitoring and cleared by StopMonitoring. It gates the grid redraw, and
        /// StopMonitoring does nothing while it is false.
        /// </summary>
        private bool m_bMonitoring = false;

        private ComboBox m_cbPort;
        private Button m_btnRefresh, m_btnConnect, m_btnDisconnect;
        internal Label m_lblFwVer, m_lblMakeDate, m_lblTargetIC, m_lblLibVer, m_lblI2cAddr;
        internal CheckBox m_chk12V, m_chk5V, m_chkI2C, m_chkReset;
        private TextBox m_tbI2cAddr;

        private ComboBox m_cbDisplay;
        private CheckBox m_chkOneCh, m_chkLog, m_chkFilter;
        private NumericUpDown m_numSenseLoop, m_numAvgCnt;
        private TextBox m_tbChEnable;
        private DataGridView m_dgvMon;

        private TextBox m_tbReadAddr, m_tbReadCnt, m_tbWriteAddr, m_tbWriteVal;
        internal Label m_lblRegResult;
        internal ListBox m_lbReg;

        public FormMain()
        {
            // Reads Define.LoginId, so this form has to be built after the login dialog has set
            // it.
            Text = string.Format("MellaRio {0} [{1}]", Define.Version, Define.LoginId);
            ClientSize = new Size(700, 440);

            Add(new Label { Text = "Port" }, 10, 13, 35);
            m_cbPort = Add(new ComboBox(), 45, 10, 150);
            m_btnRefresh = Add(new Button { Image = Resources.refresh2 }, 200, 9, 26);
            m_btnConnect = Add(new Button { Text = "Connect" }, 235, 9, 80);
            m_btnDisconnect = Add(new Button { Text = "Disconnect", Enabled = false }, 320, 9, 80);
            m_lblFwVer = Add(new Label(), 10, 45, 130);
            m_lblMakeDate = Add(new Label(), 145, 45, 130);
            m_lblTargetIC = Add(new Label(), 280, 45, 180);
            m_lblLibVer = Add(new Label(), 465, 45, 220);

            m_chk12V = Add(new CheckBox { Text = "12V" }, 10, 75, 55);
            m_chk5V = Add(new CheckBox { Text = "5V" }, 70, 75, 50);
            m_chkI2C = Add(new CheckBox { Text = "I2C" }, 125, 75, 50);
            m_chkReset = Add(new CheckBox { Text = "Reset" }, 180, 75, 65);
            m_lblI2cAddr = Add(new Label(), 260, 79, 90);
            m_tbI2cAddr = Add(new TextBox(), 355, 76, 35);
            Button btnSetI2cAddr = Add(new Button { Text = "Set" }, 395, 75, 45);
            Button btnI2cSpeed = Add(new Button { Image = Resources.settings, Text = "I2C Speed", TextImageRelation = TextImageRelation.ImageBeforeText }, 455, 74, 105);
            Button btnMonInterval = Add(new Button { Text = "Interval" }, 565, 74, 80);

            m_cbDisplay = Add(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, 10, 110, 70);
            m_cbDisplay.Items.AddRange(new object[] { Define.EMonDataDisplay.Touch, Define.EMonDataDisplay.ALL });
            // Index 1 is ALL, so percent monitoring is included by default.
            m_cbDisplay.SelectedIndex = 1;
            m_chkOneCh = Add(new CheckBox { Text = "One CH" }, 90, 110, 70);
            m_chkLog = Add(new CheckBox { Text = "Log" }, 165, 110, 50);
            m_chkFilter = Add(new CheckBox { Text = "FF Filter" }, 220, 110, 80);
            Add(new Label { Text = "Loop" }, 10, 143, 35);
            m_numSenseLoop = Add(new NumericUpDown { Minimum = 1, Maximum = 1000 }, 45, 140, 50);
            Add(new Label { Text = "Avg" }, 100, 143, 30);
            m_numAvgCnt = Add(new NumericUpDown { Minimum = 1, Maximum = 1000 }, 130, 140, 50);
            Add(new Label { Text = "CH En" }, 185, 143, 40);
            m_tbChEnable = Add(new TextBox { Text = "1FF" }, 225, 140, 40);
            Button btnStart = Add(new Button { Text = "Start" }, 10, 170, 70);
            Button btnStop = Add(new Button { Text = "Stop" }, 85, 170, 70);
            Button btnMfm = Add(new Button { Text = "MFM" }, 160, 170, 70);
            m_dgvMon = Add(new DataGridView { AllowUserToAddRows = false, ReadOnly = true, RowHeadersVisible = false, Height = 230 }, 10, 200, 300);
            m_dgvMon.Columns.Add("ch", "CH");
            m_dgvMon.Columns.Add("touch", "Touch");
            m_dgvMon.Columns.Add("percent", "Percent(%)");
            // The row whose index equals DM_CH_CNT is labelled DM. Every other row is labelled CH
            // with its one-based index.
            for (int i = 0; i < Define.MAX_CH_CNT; i++)
            {
                m_dgvMon.Rows.Add(i == Define.DM_CH_CNT ? "DM" : "CH" + (i + 1), "", "");
            }

            Add(new Label { Text = "Addr/Cnt" }, 330, 113, 60);
            m_tbReadAddr = Add(new TextBox { Text = "00" }, 395, 110, 35);
            m_tbReadCnt = Add(new TextBox { Text = "10" }, 435, 110, 35);
            Button btnRead = Add(new Button { Text = "Read" }, 475, 109, 60);
            Add(new Label { Text = "Addr/Val" }, 330, 143, 60);
            m_tbWriteAddr = Add(new TextBox { Text = "00" }, 395, 140, 35);
            m_tbWriteVal = Add(new TextBox { Text = "00" }, 435, 140, 35);
            Button btnWrite = Add(new Button { Text = "Write" }, 475, 139, 60);
            m_lblRegResult = Add(new Label(), 330, 175, 350);
            m_lbReg = Add(new ListBox { Height = 230, Font = new Font(FontFamily.GenericMonospace, 9) }, 330, 200, 350);

            m_btnRefresh.Click += (s, e) => RefreshPorts();
            m_btnConnect.Click += (s, e) => Connect();
            m_btnDisconnect.Click += (s, e) => Disconnect();
            // All four boxes share SetRelay, which sends the state of all four. Click is used
            // rather than CheckedChanged, so setting Checked in code, as ProcessPackets does,
            // sends nothing back.
            foreach (CheckBox chk in new[] { m_chk12V, m_chk5V, m_chkI2C, m_chkReset })
            {
                chk.Click += (s, e) => SetRelay();
            }
            btnSetI2cAddr.Click += (s, e) => SendHex(PacketBase.Kinds.HwSetJigI2cAddr, m_tbI2cAddr);
            btnI2cSpeed.Click += (s, e) => new FormChangeI2cSpeed().ShowDialog(this);
            btnMonInterval.Click += (s, e) => new FormChangeMonInterval().ShowDialog(this);

            m_chkLog.CheckedChanged += (s, e) => Define.GV.gMonLogEnabled = m_chkLog.Checked;
            m_chkFilter.CheckedChanged += (s, e) => Define.PercentFilter = m_chkFilter.Checked;
            m_numSenseLoop.ValueChanged += (s, e) => Define.SenseLoop = (int)m_numSenseLoop.Value;
            m_numAvgCnt.ValueChanged += (s, e) => Define.AvgCnt = (int)m_numAvgCnt.Value;
            // Seeds the shared values, because ValueChanged only fires on later edits.
            Define.SenseLoop = (int)m_numSenseLoop.Value;
            Define.AvgCnt = (int)m_numAvgCnt.Value;
            btnStart.Click += (s, e) => StartMonitoring();
            btnStop.Click += (s, e) => StopMonitoring();
            // Opens a new MFM window only while Define.FrmMfm is null.
            btnMfm.Click += (s, e) => { if (Define.FrmMfm == null) new FormMfm().Show(this); };

            btnRead.Click += (s, e) =>
            {
                // A count that equals "1" once leading zeros are trimmed, such as "1" or "001",
                // sends a single read with the address byte only. Any other count sends both the
                // address and count bytes.
                if (m_tbReadCnt.Text.Trim().TrimStart('0') == "1") SendHex(PacketBase.Kinds.RegSingleRead, m_tbReadAddr);
                else SendHex(PacketBase.Kinds.RegRead, m_tbReadAddr, m_tbReadCnt);
            };
            btnWrite.Click += (s, e) => SendHex(PacketBase.Kinds.RegWrite, m_tbWriteAddr, m_tbWriteVal);

            m_tmrRecv.Tick += (s, e) => OnRecvTimer();
            // Lets closing the window stop monitoring and release the port and thread.
            FormClosing += (s, e) => Disconnect();
            RefreshPorts();
        }

        /// <summary>
        /// Height is passed as 0, but BoundsSpecified leaves it out, so each control keeps its
        /// default height.
        /// </summary>
        private T Add<T>(T control, int x, int y, int width) where T : Control
        {
            control.SetBounds(x, y, width, 0, BoundsSpecified.Location | BoundsSpecified.Width);
            Controls.Add(control);
            return control;
        }

        private void RefreshPorts()
        {
            m_cbPort.Items.Clear();
            m_cbPort.Items.AddRange(SerialPort.GetPortNames());
        }

        private void Connect()
        {
            // Stored before opening, so Define.ComPort holds the chosen name even if the open
            // fails.
            Define.ComPort = m_cbPort.Text.Trim();
            try
            {
                // Runs at 115200 baud; data bits, parity and stop bits keep SerialPort's defaults.
                m_port = new SerialPort(Define.ComPort, 115200);
                m_port.Open();
            }
            catch (Exception e)
            {
                SystemLog.ERROUT(e.Message);
                // Reset to null so Send and Disconnect treat the form as not connected.
                m_port = null;
                MessageBox.Show(this, "Cannot open " + Define.ComPort + ": " + e.Message, Text);
                return;
            }
            m_recvThread = new ReceiveThread();
            // The thread and timer start only once the port is open. The thread is a background
            // thread, so it does not keep the process alive.
            new Thread(m_recvThread.DoWork) { IsBackground = true }.Start();
            m_tmrRecv.Start();
            m_btnConnect.Enabled = false;
            m_btnDisconnect.Enabled = true;

            // The five requests go out back to back; their answers come back later through the
            // timer and ProcessPackets.
            Send(PacketBase.Kinds.HwReadJigFwVer);
            Send(PacketBase.Kinds.HwReadJigLibVer);
            Send(PacketBase.Kinds.HwReadRelayStatus);
            Send(PacketBase.Kinds.HwReadJigI2cAddr);
            Send(PacketBase.Kinds.RegReadBaseInfo);
        }

        private void Disconnect()
        {
            // Returns early when not connected, so FormClosing can call this whatever the state.
            if (m_port == null)
            {
                return;
            }
            // Runs first because sending the stop frames still needs the open port.
            StopMonitoring();
            m_tmrRecv.Stop();
            m_recvThread.Stop();
            m_port.Close();
            m_port = null;
            m_btnConnect.Enabled = true;
            m_btnDisconnect.Enabled = false;
        }

        public void Send(PacketBase.Kinds kind, string data = "")
        {
            // Requests made while not connected are dropped silently.
            if (m_port == null)
            {
                return;
            }
            string frame = PacketBase.MakeFrame(kind, data);
            SystemLog.DBGOUT("[SEND][" + frame + "]");
            m_port.Write(frame);
        }

        // each box holds one hex byte
        private void SendHex(PacketBase.Kinds kind, params TextBox[] boxes)
        {
            string data = "";
            try
            {
                // Each box becomes two uppercase hex characters, so "a" is sent as "0A". An empty,
                // non-hex or over-FF entry throws, and then nothing is sent.
                foreach (TextBox tb in boxes) data += Convert.ToByte(tb.Text.Trim(), 16).ToString("X2");
            }
            catch (Exception)
            {
                MessageBox.Show(this, "Enter hex values 00..FF.", Text);
                return;
            }
            Send(kind, data);
        }

        private void SetRelay()
        {
            // Copies all four boxes into the shared relay state, then sends the string built from
            // it.
            Define.GV.Relay.HW12V = m_chk12V.Checked;
            Define.GV.Relay.HW5V = m_chk5V.Checked;
            Define.GV.Relay.HWI2C = m_chkI2C.Checked;
            Define.GV.Relay.HWReset = m_chkReset.Checked;
            Send(PacketBase.Kinds.HwSetRelay, Define.GV.Relay.GetHWStr());
        }

        private void OnRecvTimer()
        {
            // ReadExisting returns whatever text is buffered, which may be part of a frame or
            // several frames. It is queued unparsed.
            if (m_port != null && m_port.BytesToRead > 0)
            {
                Define.RecvDataQue.Enqueue(m_port.ReadExisting());
            }
            // Runs on every tick, whether or not monitoring is on, so replies to one-off requests
            // are shown.
            ProcessPackets();
            if (m_bMonitoring)
            {
                for (int i = 0; i < Define.MAX_CH_CNT; i++)
                {
                    ChannelData cd = Define.MonData.GetData(i);
                    // Only rows below DM_CH_CNT show a touch flag, as "1" or "0". The DM row and
                    // any rows after it show a blank touch cell, but every row shows its percent.
                    m_dgvMon.Rows[i].Cells[1].Value = i < Define.DM_CH_CNT ? (cd.Touch ? "1" : "0") : "";
                    m_dgvMon.Rows[i].Cells[2].Value = cd.Percent;
                }
            }
        }

        // shows what the receive thread queued for the UI
        internal void ProcessPackets()
        {
            // Drains the whole queue on each call, so replies do not pile up across ticks.
            while (Define.RpkQue.Count > 0)
            {
                Packet rp = Define.RpkQue.Dequeue();
                switch (rp.Kind)
                {
                    case PacketBase.Kinds.HwReadJigFwVer:
                        m_lblFwVer.Text = "FW: " + rp.FWVer;
                        m_lblMakeDate.Text = "Date: " + rp.MakeDate;
                        m_lblTargetIC.Text = "IC: " + rp.FWTargetIC;
                        break;
                    case PacketBase.Kinds.HwReadJigLibVer:
                        m_lblLibVer.Text = "Lib: " + rp.JigLibVer;
                        break;
                    // The boxes are filled from Define.GV.Relay, not from fields of the packet.
                    case PacketBase.Kinds.HwReadRelayStatus:
                        m_chk12V.Checked = Define.GV.Relay.HW12V;
                        m_chk5V.Checked = Define.GV.Relay.HW5V;
                        m_chkI2C.Checked = Define.GV.Relay.HWI2C;
                        m_chkReset.Checked = Define.GV.Relay.HWReset;
                        break;
                    // Both the read and the set answer refresh the label from Define.I2cAddr.
                    case PacketBase.Kinds.HwReadJigI2cAddr:
                    case PacketBase.Kinds.HwSetJigI2cAddr:
                        m_lblI2cAddr.Text = "I2C Addr: " + Define.I2cAddr.ToString("X2");
                        break;
                    case PacketBase.Kinds.RegRead:
                    case PacketBase.Kinds.RegReadBaseInfo:
                    case PacketBase.Kinds.RegSingleRead:
                        // A single read shows a fixed "S" instead of Succ. The list is rebuilt
                        // from RegControl, so it shows every register read so far, sorted by
                        // address.
                        m_lblRegResult.Text = rp.Kind == PacketBase.Kinds.RegSingleRead ? "Read: S" : "Read: " + rp.Succ;
                        m_lbReg.Items.Clear();
                        foreach (var reg in Define.RegControl.GetVals())
                        {
                            m_lbReg.Items.Add(string.Format("0x{0:X2} : 0x{1:X2}", reg.Key, reg.Value));
                        }
                        break;
                    case PacketBase.Kinds.RegWrite:
                        // The verify entries are joined with spaces, and null entries come out as
                        // empty strings.
                        m_lblRegResult.Text = "Write: " + rp.Succ + " " + string.Join(" ", rp.Verify);
                        break;
                }
            }
        }

        private void StartMonitoring()
        {
            // The display mode is read only here, so changing the combo during monitoring takes
            // effect only on the next start.
            Define.MonDataDisplay = (Define.EMonDataDisplay)m_cbDisplay.SelectedItem;
            Define.MonData.SetChEnable(m_tbChEnable.Text);
            Define.MonData.Clear();
            // "01" switches a stream on and StopMonitoring sends "00". Touch is always requested,
            // and percent only in ALL mode, in its one-channel form when One CH is checked.
            Send(PacketBase.Kinds.RegMonTouch, "01");
            if (Define.MonDataDisplay == Define.EMonDataDisplay.ALL)
            {
                Send(m_chkOneCh.Checked ? PacketBase.Kinds.RegMonPercentOneCh : PacketBase.Kinds.RegMonPercent, "01");
            }
            m_bMonitoring = true;
        }

        private void StopMonitoring()
        {
            if (!m_bMonitoring)
            {
                return;
            }
            // Switches off all three streams, whichever ones were started.
            Send(PacketBase.Kinds.RegMonTouch, "00");
            Send(PacketBase.Kinds.RegMonPercent, "00");
            Send(PacketBase.Kinds.RegMonPercentOneCh, "00");
            m_bMonitoring = false;
        }
    }
}
