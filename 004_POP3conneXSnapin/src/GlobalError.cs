using System;
using System.IO;
using System.Windows.Forms;
using ExchangeConnectorSettings;

namespace POP3.conneX.Snapin
{
    /// <summary>
    /// Maintenance: the errors and warnings the status page shows, the network interfaces, a ping
    /// of the Exchange server, the restore of the default settings and the update of an old users
    /// file.
    /// </summary>
    public class GlobalError : Form
    {
        private TextBox TxtInfo = new TextBox();

        public GlobalError()
        {
            Text = "VELTADOR POP3conneX - Maintenance";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(620, 480);
            TxtInfo.Multiline = true;
            TxtInfo.ReadOnly = true;
            TxtInfo.ScrollBars = ScrollBars.Both;
            TxtInfo.Dock = DockStyle.Fill;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
            buttons.Controls.Add(NewButton("&Ping Exchange server", delegate { PingExchangeServer(); }));
            buttons.Controls.Add(NewButton("&Restore default settings", delegate { RestoreDefaultSettings(); }));
            buttons.Controls.Add(NewButton("&Update users file", delegate { UpdateUsersFile(); }));
            buttons.Controls.Add(NewButton("Close", delegate { Close(); }));
            Controls.Add(TxtInfo);
            Controls.Add(buttons);
            TxtInfo.Text = Diagnosis() + "\r\n" + NetworkUtility.NetworkInterfaceInfo() + "\r\n";
        }

        private static Button NewButton(string text, EventHandler click)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Every set bit of the error and warning flags, with its text.
        /// </summary>
        public static string Diagnosis()
        {
            string details = string.Empty;
            for (int n = 0; n < GlobalErrorManager.ErrorDetails.Length; n++)
                if ((GlobalErrorManager.ErrorFlag & (1 << n)) != 0) details += "Error: " + GlobalErrorManager.ErrorDetails[n] + "\r\n";
            for (int n = 0; n < GlobalErrorManager.WarningDetails.Length; n++)
                if ((GlobalErrorManager.WarningFlag & (1 << n)) != 0) details += "Warning: " + GlobalErrorManager.WarningDetails[n] + "\r\n";
            return details.Length > 0 ? details : "No errors or warnings detected.\r\n";
        }

        private void PingExchangeServer()
        {
            string server = new GetConfiguration().GetexchangeServer;
            TxtInfo.AppendText("\r\nPing " + server + ": " + (NetworkUtility.PingHost(server) ? "the server answers." : "no answer.") + "\r\n");
        }

        /// <summary>
        /// Writes AppSettings.xml anew with the defaults, reloads the open options page and tells
        /// the service.
        /// </summary>
        public void RestoreDefaultSettings()
        {
            if (MessageBox.Show("Restore the default settings? The options and the hours of download are reset.", "VELTADOR POP3conneX",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes) return;
            File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\AppSettings.xml");
            new GetConfiguration();
            OptionPropertyPage_TAB1.FactoryReset.Refresh();
            try { SampleScopeNode.UpdateConfiguration(); }
            catch { }
            TxtInfo.AppendText("\r\nThe default settings are restored.\r\n");
        }

        /// <summary>
        /// Adds the fields of version 3 to a users file that lacks them.
        /// </summary>
        public void UpdateUsersFile()
        {
            switch (new SetUserSettings().UpdateTo3XVersion())
            {
                case 0: TxtInfo.AppendText("\r\nThe users file is updated.\r\n"); break;
                case 1: TxtInfo.AppendText("\r\nThe users file is already up to date.\r\n"); break;
                default: TxtInfo.AppendText("\r\nThe users file could not be updated.\r\n"); break;
            }
        }
    }
}
