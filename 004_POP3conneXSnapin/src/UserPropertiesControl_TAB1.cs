/*
 * Builds the account settings form in code, fills it from the constructor's arguments, and copies
 * every control into the public s* fields through ReadControls. The parent page reads those fields
 * when it saves. Once construction ends, each change to a control re-reads all of them and marks
 * the parent page Dirty. The Test button builds an ExchangeConnectorClass from the current fields
 * and hands its POP3Connect to FrmConnectionTest. The recipient and routing values are only stored
 * and never shown or edited here.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ExchangeConnector;

namespace POP3.conneX.Snapin
{
    /// <summary>
    /// General tab of a user profile: the POP3/IMAP4 account and how its mail is downloaded. The
    /// public s* fields hold the values the parent page saves; the five recipient fields are kept
    /// as handed in, for the page to save with them.
    /// </summary>
    public class UserPropertiesControl_TAB1 : UserControl
    {
        /// <summary>
        /// The page whose Dirty flag Edited sets on every change.
        /// </summary>
        private UserPropertyPage_TAB1 userPropertyPage;

        public string sUserName;
        public string sPassword;
        public string sPOP3Server;
        public int sPOP3Port;
        public bool sSSL;
        public bool sIgnoreInvalidCertificate;
        public byte sAuthenticationMode;
        public bool sEnable;
        public bool sLeaveMsgOnPOP3Server;
        public int sDaysToLeaveOnServer;
        public int sConnectTimeOut;
        /// <summary>
        /// True when IMAP4 is chosen, as read from RadioIMAP4 in ReadControls.
        /// </summary>
        public bool sProtocol;
        public string sImapFolder;

        public string sRecipient;
        public byte sAutoDetectRecipient;
        public string sCustomHeaderList;
        public string sRoutingRecipients;
        public string sRoutingRules;

        private TextBox TxtUserName = new TextBox();
        private TextBox TxtPassword = new TextBox();
        private TextBox TxtServer = new TextBox();
        private NumericUpDown NumPort = new NumericUpDown();
        private RadioButton RadioPOP3 = new RadioButton();
        private RadioButton RadioIMAP4 = new RadioButton();
        private TextBox TxtImapFolder = new TextBox();
        private CheckBox ChkSSL = new CheckBox();
        private CheckBox ChkIgnoreCertificate = new CheckBox();
        private ComboBox CmbAuthentication = new ComboBox();
        private CheckBox ChkEnable = new CheckBox();
        private CheckBox ChkLeave = new CheckBox();
        private NumericUpDown NumDays = new NumericUpDown();
        private NumericUpDown NumTimeOut = new NumericUpDown();
        private Button CmdTest = new Button();
        /// <summary>
        /// Edited ignores events while this is true. It turns false at the end of the constructor.
        /// </summary>
        private bool Loading = true;

        public UserPropertiesControl_TAB1(UserPropertyPage_TAB1 parentPropertyPage, int index, string mailbox_name, string password, string serverName,
            string serverPort, bool ssl, bool IgnoreInvalidCertificate, byte AuthenticationMode, bool enable, bool leaveMsgOnPOP3Server,
            int daysToLeaveOnServer, int ConnectTimeOut, bool ImapMode, string ImapFolder, string recipient, byte AutoDetectRecipient,
            string CustomHeaderList, string RoutingRecipient, string RoutingRules)
        {
            userPropertyPage = parentPropertyPage;
            Size = new Size(425, 390);

            sRecipient = recipient;
            sAutoDetectRecipient = AutoDetectRecipient;
            sCustomHeaderList = CustomHeaderList;
            sRoutingRecipients = RoutingRecipient;
            sRoutingRules = RoutingRules;

            TxtPassword.PasswordChar = '*';
            // The maxima are raised before the values are assigned below. NumericUpDown's default
            // maximum is 100, and a larger Value would throw.
            NumPort.Maximum = 65535;
            NumDays.Maximum = 3650;
            NumTimeOut.Maximum = 86400;
            // The & marks the following letter as the control's keyboard mnemonic.
            RadioPOP3.Text = "POP&3";
            RadioIMAP4.Text = "&IMAP4, folder:";
            ChkSSL.Text = "Use &SSL";
            ChkIgnoreCertificate.Text = "Ignore an in&valid certificate";
            CmbAuthentication.DropDownStyle = ComboBoxStyle.DropDownList;
            // The index in this list is the stored byte: 0 Automatic, 1 USER/PASS, 2 APOP, 3
            // CRAM-MD5, 4 AUTH PLAIN. Reordering the list changes what saved profiles mean.
            CmbAuthentication.Items.AddRange(new object[] { "Automatic (APOP, CRAM-MD5, USER/PASS)", "USER/PASS", "APOP", "CRAM-MD5", "AUTH PLAIN" });
            ChkEnable.Text = "&Enable this profile";
            ChkLeave.Text = "&Leave the messages on the server, days (0 = always):";
            CmdTest.Text = "&Test connection";

            // AddRow puts the label at x 15 and the control at x 150. Rows are 28 pixels apart,
            // apart from the two checkbox rows.
            AddRow("Mailbox name:", TxtUserName, 15, 220);
            AddRow("Password:", TxtPassword, 43, 220);
            AddRow("POP3/IMAP4 server:", TxtServer, 71, 220);
            AddRow("Port:", NumPort, 99, 80);
            AddRow("Protocol:", RadioPOP3, 127, 60);
            // The IMAP4 button and its folder box share the POP3 row. They are placed by hand and
            // added at 151 without labels.
            RadioIMAP4.SetBounds(210, 127, 105, 20);
            TxtImapFolder.SetBounds(318, 127, 92, 20);
            AddRow(string.Empty, ChkSSL, 155, 220);
            AddRow(string.Empty, ChkIgnoreCertificate, 180, 220);
            AddRow("Authentication:", CmbAuthentication, 207, 220);
            AddRow("Connection time out (s):", NumTimeOut, 235, 80);
            ChkLeave.SetBounds(15, 265, 330, 20);
            NumDays.SetBounds(345, 265, 65, 20);
            ChkEnable.SetBounds(15, 295, 330, 20);
            CmdTest.SetBounds(270, 330, 140, 24);
            // Every control must be in Controls before the loop below, since only direct children
            // get the change handlers.
            Controls.AddRange(new Control[] { RadioIMAP4, TxtImapFolder, ChkLeave, NumDays, ChkEnable, CmdTest });

            TxtUserName.Text = mailbox_name;
            TxtPassword.Text = password;
            TxtServer.Text = serverName;
            int port;
            // "995" gives 995, while "abc", "" or "70000" fall back to 110.
            NumPort.Value = int.TryParse(serverPort, out port) && port >= 0 && port <= 65535 ? port : 110;
            RadioIMAP4.Checked = ImapMode;
            RadioPOP3.Checked = !ImapMode;
            TxtImapFolder.Text = ImapFolder;
            ChkSSL.Checked = ssl;
            ChkIgnoreCertificate.Checked = IgnoreInvalidCertificate;
            // Modes beyond the list are kept as stored until another one is chosen.
            if (AuthenticationMode < CmbAuthentication.Items.Count) CmbAuthentication.SelectedIndex = AuthenticationMode;
            ChkEnable.Checked = enable;
            ChkLeave.Checked = leaveMsgOnPOP3Server;
            // Clamped into the control's range, so -5 becomes 0 and 5000 becomes 3650 instead of
            // throwing.
            NumDays.Value = Math.Min(NumDays.Maximum, Math.Max(0, daysToLeaveOnServer));
            NumTimeOut.Value = Math.Min(NumTimeOut.Maximum, Math.Max(0, ConnectTimeOut));
            // Fills the s* fields and sets which dependent controls are enabled.
            ReadControls();
            // When the mode is beyond the list (say 7), SelectedIndex stays -1 and ReadControls
            // leaves the field at 0. Assigning it here keeps the stored 7.
            sAuthenticationMode = AuthenticationMode;
            Loading = false;

            // CheckBox, RadioButton and NumericUpDown are hooked on both TextChanged and their
            // value event. The ComboBox is hooked separately below.
            foreach (Control control in Controls)
            {
                control.TextChanged += new EventHandler(Edited);
                if (control is CheckBox) ((CheckBox)control).CheckedChanged += new EventHandler(Edited);
                if (control is RadioButton) ((RadioButton)control).CheckedChanged += new EventHandler(Edited);
                if (control is NumericUpDown) ((NumericUpDown)control).ValueChanged += new EventHandler(Edited);
            }
            CmbAuthentication.SelectedIndexChanged += new EventHandler(Edited);
            CmdTest.Click += new EventHandler(CmdTest_Click);
        }

        /// <summary>
        /// An empty label adds no Label, which the checkbox rows use.
        /// </summary>
        private void AddRow(string label, Control control, int top, int width)
        {
            if (label.Length > 0)
                Controls.Add(new Label { Text = label, Left = 15, Top = top + 3, Width = 135 });
            control.SetBounds(150, top, width, 20);
            Controls.Add(control);
        }

        /// <summary>
        /// Besides copying values, this enables the folder box only for IMAP4, the certificate
        /// option only with SSL, and the days box only when messages are left on the server.
        /// </summary>
        private void ReadControls()
        {
            sUserName = TxtUserName.Text;
            sPassword = TxtPassword.Text;
            sPOP3Server = TxtServer.Text;
            sPOP3Port = (int)NumPort.Value;
            sProtocol = RadioIMAP4.Checked;
            sImapFolder = TxtImapFolder.Text;
            sSSL = ChkSSL.Checked;
            sIgnoreInvalidCertificate = ChkIgnoreCertificate.Checked;
            // With no selection, the mode read earlier is kept.
            if (CmbAuthentication.SelectedIndex >= 0) sAuthenticationMode = (byte)CmbAuthentication.SelectedIndex;
            sEnable = ChkEnable.Checked;
            sLeaveMsgOnPOP3Server = ChkLeave.Checked;
            sDaysToLeaveOnServer = (int)NumDays.Value;
            sConnectTimeOut = (int)NumTimeOut.Value;
            TxtImapFolder.Enabled = RadioIMAP4.Checked;
            ChkIgnoreCertificate.Enabled = ChkSSL.Checked;
            NumDays.Enabled = ChkLeave.Checked;
        }

        /// <summary>
        /// Every change re-reads all controls, not just the sender, so the s* fields always match
        /// the form.
        /// </summary>
        private void Edited(object sender, EventArgs e)
        {
            if (Loading) return;
            ReadControls();
            userPropertyPage.Dirty = true;
        }

        /// <summary>
        /// Logs on to the mailbox as entered and reports the answer.
        /// </summary>
        private void CmdTest_Click(object sender, EventArgs e)
        {
            // The s* fields already hold the latest edits because Edited re-reads the controls on
            // each change. The first argument is the "server:port" text.
            FrmConnectionTest.Run(sPOP3Server + ":" + sPOP3Port, delegate(out string StrErrorInfo)
            {
                // The port goes back to the connector as text.
                return new ExchangeConnectorClass(sUserName, sPassword, sPOP3Port.ToString(), sPOP3Server, sSSL, sIgnoreInvalidCertificate, sAuthenticationMode, sProtocol).POP3Connect(true, out StrErrorInfo);
            });
        }
    }
}
