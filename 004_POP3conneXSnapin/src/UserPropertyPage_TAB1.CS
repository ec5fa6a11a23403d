using System;
using System.Windows.Forms;
using System.Drawing.Design;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;

namespace POP3.conneX.Snapin 
{
    public class PropertyValidator
    {
        //*********************************
        //Server connection configuration
        //*********************************
        /// <summary>
        /// POP3 Max concurrent connections
        /// </summary>
        public static int SetMaxConnection = 0;
        /// <summary>
        /// POP3 reading interval
        /// </summary>
        public static int SetInterval = 0;
        /// <summary>
        /// Telnet Exchange Server Address
        /// </summary>
        public static string SetExchServer;
        /// <summary>
        /// Telnet Exchange Server Port
        /// </summary>
        public static string SetPort;
        /// <summary>
        /// Use of SSL encryption connection
        /// </summary>
        public static bool SetSSL = false;
        /// <summary>
        /// If remailing a message to exchange server fails, message will be deleted from pop3 server.
        /// </summary>
        public static bool SetSMTPDeleteUnableMessage = false;
        /// <summary>
        /// Is e-mail notification?
        /// </summary>
        public static bool SetEnableSendMail = false;
        /// <summary>
        /// E-mail Notification address
        /// </summary>
        public static string SetMailAddress;
        /// <summary>
        /// Is the event log out?
        /// </summary>
        public static bool SetEnableEventLog = false;

        /// <summary>
        /// This function checks the each textbox input control
        /// </summary>
        /// <param name="pPOP3Server">POP3 server Address</param>
        /// <param name="pUserName">Mailbox</param>
        /// <param name="pPassword">Password</param>
        public bool UserDataValidation(string pPOP3Server, string pUserName, string pPassword)
        {
            if (pPOP3Server.Length < 1 || CheckWrongFormat(pPOP3Server) == false) { return false; }
            if (pUserName.Length < 1) { return false; }
            if (pPassword.Length < 1) { return false; }
            return true;
        }
        
        /// <summary>
        /// This function checks wrong format
        /// </summary>
        private bool CheckWrongFormat(string inputSTR)
        {
            System.Text.RegularExpressions.Regex objRegex = new System.Text.RegularExpressions.Regex("^[a-zA-Z0-9_\\-\\.]*$");
            return objRegex.IsMatch(inputSTR);
        }
    }

    [SnapInHelpTopic("pop3connex.chm", ApplicationBaseRelative = true)]
    [SnapInLinkedHelpTopic("pop3connex.chm::html/ConfigurationOfMailboxes.htm", ApplicationBaseRelative = true)]    
    public class UserPropertyPage_TAB1 : PropertyPage
    {
        private string sRecipient;
        private byte sAutoDetectRecipient;
        private string sCustomHeaderList;
        private string sRoutingRecipients;
        private string sRoutingRules;
        private string MEMMailboxName;
        private string MEMServerName;
        private UserPropertiesControl_TAB1 userPropertiesControl;

        public UserPropertyPage_TAB1(int index,
                                     string pMEMMailboxName,
                                     string pMEMServerName,
                                     string mailbox_name,
                                     string password,
                                     string serverName,
                                     string serverPort,
                                     bool ssl,
                                     bool IgnoreInvalidCertificate,
                                     byte AuthenticationMode,
                                     bool enable,
                                     bool leaveMsgOnPOP3Server,
                                     int daysToLeaveOnServer,
                                     int ConnectTimeOut,
                                     bool ImapMode,
                                     string ImapFolder,
                                     string recipient,
                                     byte AutoDetectRecipient,
                                     string CustomHeaderList,
                                     string RoutingRecipient,
                                     string RoutingRules)
        {
            Title = "General";

            MEMMailboxName = pMEMMailboxName;
            MEMServerName = pMEMServerName;
            
            #region Assigning values to the text boxes and check boxes

            userPropertiesControl = new UserPropertiesControl_TAB1(this,
                                                                   index, 
                                                                   mailbox_name, 
                                                                   password,
                                                                   serverName, 
                                                                   serverPort, 
                                                                   ssl,
                                                                   IgnoreInvalidCertificate,
                                                                   AuthenticationMode,
                                                                   enable,
                                                                   leaveMsgOnPOP3Server,
                                                                   daysToLeaveOnServer,
                                                                   ConnectTimeOut,
                                                                   ImapMode,
                                                                   ImapFolder,
                                                                   recipient,
                                                                   AutoDetectRecipient,
                                                                   CustomHeaderList,
                                                                   RoutingRecipient,
                                                                   RoutingRules);

            Control = userPropertiesControl; //Tab Control

            sRecipient = userPropertiesControl.sRecipient;
            sAutoDetectRecipient = userPropertiesControl.sAutoDetectRecipient;
            sCustomHeaderList = userPropertiesControl.sCustomHeaderList;
            sRoutingRecipients = userPropertiesControl.sRoutingRecipients;
            sRoutingRules = userPropertiesControl.sRoutingRules;

            #endregion

            HelpTopic = "pop3connex.chm::html/ConfigurationOfMailboxes_GrabPage.htm";
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        protected override bool OnApply()
        {
            if (Dirty == true)
            {
                MessageBoxParameters msgbox = new MessageBoxParameters();
                msgbox.Caption = "VELTADOR POP3conneX";
                msgbox.Icon = MessageBoxIcon.Error;
                msgbox.Buttons = MessageBoxButtons.OK;

                var propertyValidator = new PropertyValidator();
                if (propertyValidator.UserDataValidation(
                    userPropertiesControl.sPOP3Server,
                    userPropertiesControl.sUserName,
                    userPropertiesControl.sPassword) == false)
                {
                    ParentSheet.SetActivePage(0);
                    msgbox.Text = "Some fields are empty or wrong.";
                    this.ParentSheet.ShowDialog(msgbox);
                    return false;
                }

                // A new profile is appended by the Recipient page's handover, once that page's checks have passed.
                if (MEMMailboxName == string.Empty && sRecipient == null) return true;

                #region UI code

                var UserSettings = new ExchangeConnectorSettings.SetUserSettings();
                // A new profile has no old key yet: it is appended, and one that exists is refused below.
                if ((MEMMailboxName == string.Empty && UserSettings.AppendUserSettings(sRecipient, userPropertiesControl.sUserName,
                    userPropertiesControl.sPassword, userPropertiesControl.sPOP3Server, userPropertiesControl.sPOP3Port, userPropertiesControl.sSSL,
                    userPropertiesControl.sIgnoreInvalidCertificate, userPropertiesControl.sAuthenticationMode, userPropertiesControl.sEnable,
                    userPropertiesControl.sLeaveMsgOnPOP3Server, userPropertiesControl.sDaysToLeaveOnServer, userPropertiesControl.sConnectTimeOut,
                    sAutoDetectRecipient, sCustomHeaderList, sRoutingRecipients, sRoutingRules, userPropertiesControl.sProtocol, userPropertiesControl.sImapFolder))
                    || UserSettings.UpdateUserSettings(
                    MEMMailboxName,
                    MEMServerName,
                    sRecipient,
                    userPropertiesControl.sUserName,
                    userPropertiesControl.sPassword,
                    userPropertiesControl.sPOP3Server,
                    userPropertiesControl.sPOP3Port,
                    userPropertiesControl.sSSL,
                    userPropertiesControl.sIgnoreInvalidCertificate,
                    userPropertiesControl.sAuthenticationMode,
                    userPropertiesControl.sEnable,
                    userPropertiesControl.sLeaveMsgOnPOP3Server,
                    userPropertiesControl.sDaysToLeaveOnServer,
                    userPropertiesControl.sConnectTimeOut,
                    sAutoDetectRecipient,
                    sCustomHeaderList,
                    sRoutingRecipients,
                    sRoutingRules,
                    userPropertiesControl.sProtocol,
                    userPropertiesControl.sImapFolder))
                {
                    MEMMailboxName = userPropertiesControl.sUserName;
                    MEMServerName = userPropertiesControl.sPOP3Server;

                    SampleScopeNode.ProcessWatcher.Refresh();
                    try { SampleScopeNode.UpdateUserSetting(); }
                    catch { }
                }
                else
                {
                    ParentSheet.SetActivePage(0);
                    msgbox.Text = "The user " + userPropertiesControl.sUserName + 
                        " combined with the server " + userPropertiesControl.sPOP3Server + " already exists.";
                    this.ParentSheet.ShowDialog(msgbox);
                    return false;
                }
                UserSettings = null;
                #endregion
                propertyValidator = null;
            }
            Dirty = false;
            return true;
        }
    
        public void UserPropertyPage_TAB2_ButtonApplyClicked(object sender, SettingTAB2UpdateEventArgs e)
        {
            sRecipient = e.Recipient;
            sAutoDetectRecipient = e.AutoDetectRecipient;
            sRoutingRecipients = e.RoutingRecipients;
            sRoutingRules = e.RoutingRules;
            sCustomHeaderList = e.CustomHeaderList;

            Dirty = true;
            OnApply();
        }

        protected override Boolean OnOK()
        {
            return OnApply();
        }

        protected override bool QueryCancel()
        {
            return true;
        }

        protected override void OnCancel()
        {
        }

        protected override void OnDestroy()
        {
        }
    }
}
