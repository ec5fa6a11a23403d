/*
 * Builds the Miscellaneous tab and loads its four values straight from GetConfiguration in the
 * constructor. Any later change copies all four into the PropertyValidator statics and marks the
 * owning page dirty. The tab itself writes nothing. The mail address box is enabled only while the
 * send-mail box is checked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ExchangeConnectorSettings;

namespace POP3.conneX.Snapin
{
    /// <summary>
    /// Miscellaneous tab of the options: undeliverable messages, service mail and event logging.
    /// Every edit is copied into the PropertyValidator statics, which the General page writes.
    /// </summary>
    public class OptionPropertyControl_TAB2 : UserControl
    {
        private OptionPropertyPage_TAB2 optionPropertyPage;
        private CheckBox ChkDeleteUnable = new CheckBox();
        private CheckBox ChkSendMail = new CheckBox();
        private TextBox TxtMailAddress = new TextBox();
        private CheckBox ChkEventLog = new CheckBox();
        /// <summary>
        /// Starts true, and the handlers are attached only after the fill, so filling the controls
        /// counts as no edit.
        /// </summary>
        private bool Loading = true;

        public OptionPropertyControl_TAB2(OptionPropertyPage_TAB2 parentPropertyPage)
        {
            optionPropertyPage = parentPropertyPage;
            Size = new Size(420, 260);

            ChkDeleteUnable.Text = "&Delete the messages the Exchange server refuses";
            ChkSendMail.Text = "Send the service &messages by mail to:";
            ChkEventLog.Text = "Enable &event logging";
            ChkDeleteUnable.SetBounds(15, 20, 390, 24);
            ChkSendMail.SetBounds(15, 60, 390, 24);
            TxtMailAddress.SetBounds(35, 88, 360, 20);
            ChkEventLog.SetBounds(15, 130, 390, 24);
            Controls.AddRange(new Control[] { ChkDeleteUnable, ChkSendMail, TxtMailAddress, ChkEventLog });

            // This read is separate from the General tab's LoadOptionSet, which also fills the
            // statics for these four values.
            GetConfiguration configuration = new GetConfiguration();
            ChkDeleteUnable.Checked = configuration.GetSMTPDeleteUnableMessage;
            ChkSendMail.Checked = configuration.GetSendServiceMail;
            TxtMailAddress.Text = configuration.GetServiceMailTO;
            ChkEventLog.Checked = configuration.GetEnableEventLog;
            // The enabled state is set here by hand because Edited is not wired yet.
            TxtMailAddress.Enabled = ChkSendMail.Checked;
            Loading = false;

            // Attached after the fill on purpose, so the assignments above raise no edit.
            ChkDeleteUnable.CheckedChanged += new EventHandler(Edited);
            ChkSendMail.CheckedChanged += new EventHandler(Edited);
            TxtMailAddress.TextChanged += new EventHandler(Edited);
            ChkEventLog.CheckedChanged += new EventHandler(Edited);
        }

        private void Edited(object sender, EventArgs e)
        {
            if (Loading) return;
            // Recomputed on every edit, so ticking or clearing the send-mail box enables or
            // disables the address box at once.
            TxtMailAddress.Enabled = ChkSendMail.Checked;
            // All four values are copied even if only one changed.
            PropertyValidator.SetSMTPDeleteUnableMessage = ChkDeleteUnable.Checked;
            PropertyValidator.SetEnableSendMail = ChkSendMail.Checked;
            PropertyValidator.SetMailAddress = TxtMailAddress.Text;
            PropertyValidator.SetEnableEventLog = ChkEventLog.Checked;
            optionPropertyPage.Dirty = true;
        }
    }
}
