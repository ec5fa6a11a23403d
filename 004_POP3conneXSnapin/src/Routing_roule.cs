/*
 * A modal editor for one routing rule that reports its result through RouleUpdated once. OK sends
 * the trimmed fields and then closes. Cancel, Esc or the title bar close send two empty strings
 * through FormClosed. The Raised flag makes the first report win: after OK, the FormClosed that
 * Close causes finds Raised set and sends nothing more.
 */
using System;
using System.Windows.Forms;

namespace POP3.conneX.Snapin
{
    /// <summary>
    /// One routing rule: the recipient, and the rule (parts joined by '+' that must all occur in
    /// To or Cc). OK raises RouleUpdated with the two fields; Cancel or closing raises it with two
    /// empty strings, which RoutingRoules ignores.
    /// </summary>
    public class Routing_roule : Form
    {
        public delegate void RouleUpdateHandler(object sender, RouleUpdateEventArgs e);
        public event RouleUpdateHandler RouleUpdated;

        private TextBox TxtRecipient = new TextBox();
        private TextBox TxtRoule = new TextBox();
        private Button CmdOK = new Button();
        private Button CmdCancel = new Button();
        /// <summary>
        /// Set by the first Raise; later calls return at once.
        /// </summary>
        private bool Raised = false;

        public Routing_roule(string Recipient, string Roule)
        {
            Text = "VELTADOR POP3conneX - Routing roule";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(420, 150);

            Controls.Add(new Label { Text = "&Recipient:", Left = 12, Top = 15, Width = 120 });
            TxtRecipient.SetBounds(135, 12, 270, 20);
            Controls.Add(new Label { Text = "Roule (To/Cc, a+b):", Left = 12, Top = 47, Width = 120 });
            TxtRoule.SetBounds(135, 44, 270, 20);
            CmdOK.Text = "OK";
            CmdOK.SetBounds(249, 110, 75, 24);
            CmdCancel.Text = "Cancel";
            CmdCancel.SetBounds(330, 110, 75, 24);
            Controls.AddRange(new Control[] { TxtRecipient, TxtRoule, CmdOK, CmdCancel });
            AcceptButton = CmdOK;
            CancelButton = CmdCancel;

            // The fields start with the values given, so empty strings open an empty rule.
            TxtRecipient.Text = Recipient;
            TxtRoule.Text = Roule;

            // Raise comes before Close, so the OK values, not the empty pair from FormClosed,
            // reach the subscribers.
            CmdOK.Click += delegate { Raise(TxtRecipient.Text.Trim(), TxtRoule.Text.Trim()); Close(); };
            CmdCancel.Click += delegate { Close(); };
            // Covers every other way the form closes.
            FormClosed += delegate { Raise(string.Empty, string.Empty); };
        }

        private void Raise(string recipient, string roule)
        {
            if (Raised) return;
            Raised = true;
            // With no subscriber nothing is raised, but Raised is still set.
            if (RouleUpdated != null)
                RouleUpdated(this, new RouleUpdateEventArgs(recipient, roule));
        }
    }
}
