using System;
using System.Drawing;
using System.Windows.Forms;

namespace UnitedUI
{
    class FormMfm : Form
    {
        private TextBox m_tbMfm = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, WordWrap = false, ScrollBars = ScrollBars.Both, Font = new Font(FontFamily.GenericMonospace, 9) };
        private Timer m_tmrRefresh = new Timer { Interval = 200 };

        public FormMfm()
        {
            Text = "MFM";
            ClientSize = new Size(Define.LoginId == Define.LoginIds.Admin ? 900 : 300, 200);
            Controls.Add(m_tbMfm);
            m_tmrRefresh.Tick += (s, e) => RefreshMfm();
            Load += (s, e) =>
            {
                Define.FrmMfm = this;
                Define.MonMfm = true;
                Define.FrmMain.Send(PacketBase.Kinds.RegMonMfm, "01");
                m_tmrRefresh.Start();
            };
            FormClosed += (s, e) =>
            {
                m_tmrRefresh.Stop();
                Define.FrmMain.Send(PacketBase.Kinds.RegMonMfm, "00");
                Define.MonMfm = false;
                Define.FrmMfm = null;
            };
        }

        private void RefreshMfm()
        {
            string[] lines = new string[Define.MAX_CH_CNT];
            for (int i = 0; i < Define.MAX_CH_CNT; i++)
            {
                lines[i] = (i == Define.DM_CH_CNT ? "DM " : "CH" + (i + 1)) + Define.MonData.GetData(i).GetMfmDataString();
            }
            m_tbMfm.Lines = lines;
        }
    }
}
