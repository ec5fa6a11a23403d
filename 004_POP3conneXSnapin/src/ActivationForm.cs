/*
 * Builds a fixed dialog that shows the stored order detail and the trial days left, then takes a
 * code and stores it only if it passes ProductActivation.ValidationActivationCode. The constructor
 * reads the ProductActivation statics once, so the labels keep those values while the dialog is
 * open. The click handler runs three steps in order: validate, write through SetConfiguration,
 * then set the two activation flags. If either of the first two fails, the flags stay untouched
 * and the dialog stays open.
 */
using System;
using System.Windows.Forms;
using ExchangeConnectorSettings;

namespace POP3.conneX.Snapin
{
    /// <summary>
    /// Shows the order detail and the days left of the trial, and takes the activation code. Only
    /// a code that ProductActivation.ValidationActivationCode accepts is stored.
    /// </summary>
    public class ActivationForm : Form
    {
        private TextBox TxtCode = new TextBox();
        private Button CmdActivate = new Button();
        private Button CmdClose = new Button();

        public ActivationForm()
        {
            Text = "VELTADOR POP3conneX - Activation";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(440, 190);

            // The day count comes from the stored trial start and picks the next label's text: 12
            // gives "Trial period: 12 days left of " followed by TimeExpired, while 0 or less
            // gives the expired text.
            int days = ProductActivation.TrialPeriodElapsed(ProductActivation.TrialStartDate);
            Controls.Add(new Label { Text = "Order detail: " + ProductActivation.CustomerOrderDetail, Left = 12, Top = 15, Width = 415 });
            Controls.Add(new Label { Text = days > 0 ? "Trial period: " + days + " days left of " + ProductActivation.TimeExpired + "." : "The trial period has expired.", Left = 12, Top = 42, Width = 415 });
            Controls.Add(new Label { Text = "&Activation code (XXXXX-XXXXX-XXXXX-XXXXX-XXXXX):", Left = 12, Top = 78, Width = 415 });
            TxtCode.SetBounds(12, 100, 415, 20);
            // Letters are turned to upper case as they are typed, so the text that is checked and
            // stored is upper case.
            TxtCode.CharacterCasing = CharacterCasing.Upper;
            CmdActivate.Text = "Acti&vate";
            CmdActivate.SetBounds(271, 150, 75, 24);
            CmdClose.Text = "Close";
            CmdClose.SetBounds(352, 150, 75, 24);
            // Close carries DialogResult.Cancel, so it ends a modal ShowDialog with Cancel without
            // a click handler; as CancelButton it also answers Esc.
            CmdClose.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { TxtCode, CmdActivate, CmdClose });
            // Enter runs the activation click.
            AcceptButton = CmdActivate;
            CancelButton = CmdClose;

            CmdActivate.Click += new EventHandler(CmdActivate_Click);
        }

        private void CmdActivate_Click(object sender, EventArgs e)
        {
            // The trimmed text is both the one validated and the one written, so spaces pasted
            // around the code do no harm.
            string code = TxtCode.Text.Trim();
            if (!ProductActivation.ValidationActivationCode(code))
            {
                MessageBox.Show("The activation code is not valid.", "VELTADOR POP3conneX", MessageBoxButtons.OK, MessageBoxIcon.Error);
                TxtCode.Focus();
                return;
            }
            // Writing happens only after validation; a false result leaves the flags unset.
            if (!new SetConfiguration().WriteActivationCode(code))
            {
                MessageBox.Show("The activation code could not be stored.", "VELTADOR POP3conneX", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The flags are set only after the code is stored, so in this handler they always
            // follow a written code.
            ProductActivation.ActivationBooked = true;
            ProductActivation.RegistredActivation = true;
            MessageBox.Show("The product is activated.", "VELTADOR POP3conneX", MessageBoxButtons.OK, MessageBoxIcon.Information);
            // OK tells the ShowDialog caller that activation succeeded; Close then ends the
            // dialog.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
