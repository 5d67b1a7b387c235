/*
 * A fixed login dialog that offers four roles in a drop-down list, with the first one preselected.
 * OK, or Enter through AcceptButton, stores the chosen role in Define.LoginId as the dialog closes
 * with OK. Cancel, Escape or the close box leave LoginId as it was.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UnitedUI
{
    class FormLogin : Form
    {
        private ComboBox m_cbLoginId = new ComboBox { Location = new Point(12, 12), Width = 200, DropDownStyle = ComboBoxStyle.DropDownList };
        private Button m_btnOk = new Button { Text = "OK", Location = new Point(12, 45), DialogResult = DialogResult.OK };
        private Button m_btnCancel = new Button { Text = "Cancel", Location = new Point(137, 45), DialogResult = DialogResult.Cancel };

        public FormLogin()
        {
            Text = "MellaRio Login";
            ClientSize = new Size(224, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            foreach (Define.LoginIds id in new[] { Define.LoginIds.Engineer, Define.LoginIds.Test, Define.LoginIds.Work, Define.LoginIds.Admin })
            {
                m_cbLoginId.Items.Add(id);
            }
            // The DropDownList style forbids free text, and an index is preset, so SelectedItem is
            // never null when the OK handler casts it.
            m_cbLoginId.SelectedIndex = 0;
            m_btnOk.Click += (s, e) => Define.LoginId = (Define.LoginIds)m_cbLoginId.SelectedItem;
            Controls.AddRange(new Control[] { m_cbLoginId, m_btnOk, m_btnCancel });
            AcceptButton = m_btnOk;
            CancelButton = m_btnCancel;
        }
    }
}
