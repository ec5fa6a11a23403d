/*
 * Builds the General options tab and keeps the PropertyValidator statics in step with its
 * controls. LoadOptionSet reads a fresh GetConfiguration into nine statics, including the four the
 * Miscellaneous tab shows, and then fills the controls under the Loading guard. Any later change
 * runs Edited, which copies all five General values into the statics and marks the owning page
 * dirty. The test button builds a connector from the current, unsaved text rather than from the
 * stored options.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ExchangeConnectorSettings;
using ExchangeConnector;

namespace POP3.conneX.Snapin
{
    /// <summary>
    /// General tab of the options: connections, download interval and the Exchange server. Every
    /// edit is copied into the PropertyValidator statics, which the page writes on Apply.
    /// </summary>
    public class OptionPropertyControl_TAB1 : UserControl
    {
        /// <summary>
        /// The owning page; edits set its Dirty flag.
        /// </summary>
        private OptionPropertyPage_TAB1 optionPropertyPage;
        private NumericUpDown NumMaxConnections = new NumericUpDown();
        private NumericUpDown NumInterval = new NumericUpDown();
        private TextBox TxtExchServer = new TextBox();
        private TextBox TxtPort = new TextBox();
        private CheckBox ChkSSL = new CheckBox();
        private Button CmdTest = new Button();
        // True while the stored values are put into the controls, so that loading is no edit.
        private bool Loading = false;

        public OptionPropertyControl_TAB1(OptionPropertyPage_TAB1 parentPropertyPage)
        {
            optionPropertyPage = parentPropertyPage;
            Size = new Size(420, 260);

            // These ranges also bound the stored values in LoadOptionSet, because a NumericUpDown
            // rejects a Value outside Minimum..Maximum.
            NumMaxConnections.Minimum = 1;
            NumMaxConnections.Maximum = 100;
            NumInterval.Minimum = 1;
            NumInterval.Maximum = 1440;
            ChkSSL.Text = "Use &SSL";
            CmdTest.Text = "&Test connection";
            CmdTest.Width = 140;

            // Each row puts the label at x 15 and the control at x 190 on the given top.
            AddRow("Max concurrent connections:", NumMaxConnections, 20);
            AddRow("Download interval (minutes):", NumInterval, 50);
            AddRow("Exchange server:", TxtExchServer, 100);
            AddRow("SMTP port:", TxtPort, 130);
            AddRow(string.Empty, ChkSSL, 160);
            AddRow(string.Empty, CmdTest, 195);

            // All five controls share Edited, so one change copies every General field, not only
            // the one that changed.
            NumMaxConnections.ValueChanged += new EventHandler(Edited);
            NumInterval.ValueChanged += new EventHandler(Edited);
            TxtExchServer.TextChanged += new EventHandler(Edited);
            TxtPort.TextChanged += new EventHandler(Edited);
            ChkSSL.CheckedChanged += new EventHandler(Edited);
            CmdTest.Click += new EventHandler(CmdTest_Click);

            // The handlers are already attached here, so LoadOptionSet depends on the Loading flag
            // to keep the fill from counting as an edit.
            LoadOptionSet();
        }

        private void AddRow(string label, Control control, int top)
        {
            // An empty label adds no label; the check box and the button carry their own text.
            if (label.Length > 0)
                Controls.Add(new Label { Text = label, Left = 15, Top = top + 3, Width = 170 });
            control.Left = 190;
            control.Top = top;
            // Only the text and numeric boxes get the 200 pixel width; the button keeps the 140
            // set above.
            if (control is TextBox || control is NumericUpDown) control.Width = 200;
            Controls.Add(control);
        }

        /// <summary>
        /// Reads the stored options into the controls and every PropertyValidator static, those of
        /// the Miscellaneous tab included.
        /// </summary>
        public void LoadOptionSet()
        {
            GetConfiguration configuration = new GetConfiguration();
            PropertyValidator.SetMaxConnection = configuration.GetmaxConnections;
            PropertyValidator.SetInterval = configuration.Getinterval;
            PropertyValidator.SetExchServer = configuration.GetexchangeServer;
            PropertyValidator.SetPort = configuration.GetsmtpPort;
            PropertyValidator.SetSSL = configuration.GetsmtpSsl;
            PropertyValidator.SetSMTPDeleteUnableMessage = configuration.GetSMTPDeleteUnableMessage;
            PropertyValidator.SetEnableSendMail = configuration.GetSendServiceMail;
            PropertyValidator.SetMailAddress = configuration.GetServiceMailTO;
            PropertyValidator.SetEnableEventLog = configuration.GetEnableEventLog;

            // While Loading is true, the change events that filling the controls raises return at
            // once in Edited, so the page is not marked dirty.
            Loading = true;
            // The value is clamped before it is assigned: a stored 0 shows as 1, and a stored 150
            // shows as 100.
            NumMaxConnections.Value = Math.Max(NumMaxConnections.Minimum, Math.Min(NumMaxConnections.Maximum, PropertyValidator.SetMaxConnection));
            NumInterval.Value = Math.Max(NumInterval.Minimum, Math.Min(NumInterval.Maximum, PropertyValidator.SetInterval));
            TxtExchServer.Text = PropertyValidator.SetExchServer;
            TxtPort.Text = PropertyValidator.SetPort;
            ChkSSL.Checked = PropertyValidator.SetSSL;
            Loading = false;
        }

        private void Edited(object sender, EventArgs e)
        {
            if (Loading) return;
            PropertyValidator.SetMaxConnection = (int)NumMaxConnections.Value;
            PropertyValidator.SetInterval = (int)NumInterval.Value;
            PropertyValidator.SetExchServer = TxtExchServer.Text;
            PropertyValidator.SetPort = TxtPort.Text;
            PropertyValidator.SetSSL = ChkSSL.Checked;
            // A dirty page lets the console enable Apply for it.
            optionPropertyPage.Dirty = true;
        }

        /// <summary>
        /// Connects to the Exchange server as entered and reports the answer.
        /// </summary>
        private void CmdTest_Click(object sender, EventArgs e)
        {
            // The caption is server and port as typed, for example "exch01:25". The delegate reads
            // the text boxes only when FrmConnectionTest calls it.
            FrmConnectionTest.Run(TxtExchServer.Text + ":" + TxtPort.Text, delegate(out string StrErrorInfo)
            {
                // The constructor takes port, server and the SSL flag in that order; the
                // connection error text comes back through StrErrorInfo.
                return new ExchangeConnectorClass(TxtPort.Text, TxtExchServer.Text, ChkSSL.Checked).SMTPConnect(true, string.Empty, string.Empty, out StrErrorInfo);
            });
        }
    }
}
