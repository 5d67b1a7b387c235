/*
 * Shows each channel's MFM values as one monospaced line apiece, rebuilt every 200 ms from
 * Define.MonData. Loading the window publishes it in Define.FrmMfm, sets Define.MonMfm and sends
 * RegMonMfm "01" through the main form before the timer starts. Closing undoes the same steps in
 * reverse order and sends "00".
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UnitedUI
{
    class FormMfm : Form
    {
        // a label in a scrolling panel: a new text keeps the panel's scroll, a text box would go back to the top left
        internal Panel m_pnlMfm = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
        internal Label m_lblMfm = new Label { AutoSize = true, Font = new Font(FontFamily.GenericMonospace, 9) };
        private Timer m_tmrRefresh = new Timer { Interval = 200 };

        public FormMfm()
        {
            Text = "MFM";
            // Admins get a 900-pixel-wide client area; every other login gets 300.
            ClientSize = new Size(Define.LoginId == Define.LoginIds.Admin ? 900 : 300, 200);
            m_pnlMfm.Controls.Add(m_lblMfm);
            Controls.Add(m_pnlMfm);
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
                // The timer stops first, so no refresh runs after the form has left Define.FrmMfm.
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
                // Index DM_CH_CNT is labelled "DM ", and every other index gets "CH" plus its
                // one-based number, so index 0 gives "CH1".
                lines[i] = (i == Define.DM_CH_CNT ? "DM " : "CH" + (i + 1)) + Define.MonData.GetData(i).GetMfmDataString();
            }
            m_lblMfm.Text = string.Join(Environment.NewLine, lines);
        }
    }
}
