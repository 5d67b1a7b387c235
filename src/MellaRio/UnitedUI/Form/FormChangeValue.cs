/*
 * A small fixed dialog that requests a jig setting when it loads, shows the reply through
 * DisplayValue and sends a new value when Set is pressed. The two subclasses bind it to I2C speed
 * or to the monitoring interval. Each registers itself and its DisplayValue in shared Define
 * slots, and clears the form slot again once it closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UnitedUI
{
    // Shows a jig setting (answers reach it through Invoke) and sets a new one.
    class FormChangeValue : Form
    {
        private PacketBase.Kinds m_setKind;
        private string m_sUnit;
        internal Label m_lblValue = new Label { Location = new Point(12, 15), Width = 200 };
        private NumericUpDown m_numValue = new NumericUpDown { Location = new Point(12, 45), Width = 80, Maximum = 65535 };
        private Button m_btnSet = new Button { Text = "Set", Location = new Point(100, 44) };

        public FormChangeValue(string title, PacketBase.Kinds readKind, PacketBase.Kinds setKind, string unit)
        {
            Text = title;
            ClientSize = new Size(224, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            m_setKind = setKind;
            m_sUnit = unit;
            Controls.AddRange(new Control[] { m_lblValue, m_numValue, m_btnSet });
            // The spinner is capped at 65535, so the value always fits four hex digits. For
            // example, 400 is sent as "0190".
            m_btnSet.Click += (s, e) => Define.FrmMain.Send(m_setKind, ((int)m_numValue.Value).ToString("X4"));
            // Load runs just before the dialog first shows, so the read request goes out as it
            // opens.
            Load += (s, e) => Define.FrmMain.Send(readKind);
        }

        public void DisplayValue(UInt16 value)
        {
            m_lblValue.Text = string.Format("Current: {0} {1}", value, m_sUnit);
            m_numValue.Value = value;
        }
    }

    class FormChangeI2cSpeed : FormChangeValue
    {
        public FormChangeI2cSpeed() : base("I2C Speed", PacketBase.Kinds.HwReadJigI2cSpeed, PacketBase.Kinds.HwSetJigI2cSpeed, "kHz")
        {
            Define.FrmChangeI2cSpeed = this;
            Define.GV.delDisplaySpeed = DisplayValue;
            FormClosed += (s, e) => Define.FrmChangeI2cSpeed = null;
        }
    }

    class FormChangeMonInterval : FormChangeValue
    {
        public FormChangeMonInterval() : base("Monitoring Interval", PacketBase.Kinds.HwReadMonInterval, PacketBase.Kinds.HwSetMonInterval, "ms")
        {
            Define.FrmChangeMonInterval = this;
            Define.GV.delDisplayMonInterval = DisplayValue;
            FormClosed += (s, e) => Define.FrmChangeMonInterval = null;
        }
    }
}
