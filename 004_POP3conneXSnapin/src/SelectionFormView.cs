/*
 * Hosts the user profiles list and routes console events to SelectionControl. Initialization takes
 * the hosted control, enables Properties for selections, runs a first refresh and subscribes to
 * ProcessWatcher, so a refresh of the scope node also reloads the list. The console's own Refresh
 * passes true to RefreshData, while the watcher path passes false. OnAddPropertyPages reads the
 * selected profile's stored settings and builds two linked pages from them.
 */
using System;
using Microsoft.ManagementConsole;
using ExchangeConnectorSettings;

namespace POP3.conneX.Snapin
{
    /// <summary>
    /// The user profiles view: the list of SelectionControl, its selection actions and the
    /// property sheet of the selected profile.
    /// </summary>
    public class SelectionFormView : FormView
    {
        private SelectionControl selectionControl;

        public SelectionFormView()
        {
        }

        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);
            // Control is an instance of the type given as the node's ControlType, so this cast
            // expects a SelectionControl.
            selectionControl = (SelectionControl)Control;
            // The control offers Refresh; the selected profile also has its property sheet.
            SelectionData.EnabledStandardVerbs |= StandardVerbs.Properties;
            Refresh();
            // The static event keeps a reference to this view.
            SampleScopeNode.ProcessWatcher.ProcessWatcherEvent += new EventHandler(ProcessWatcher_Refresh);
        }

        private void ProcessWatcher_Refresh(object sender, EventArgs e)
        {
            Refresh();
        }

        protected void Refresh()
        {
            selectionControl.RefreshData(false);
        }

        protected override void OnRefresh(AsyncStatus status)
        {
            selectionControl.RefreshData(true);
        }

        protected override void OnSelectionAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
        {
            // Tags not listed here are ignored.
            switch ((string)action.Tag)
            {
                case "DeleteSelection": selectionControl.DeleteSelection(); break;
                case "EnableSelection": selectionControl.EnableSelection(true); break;
                case "DisableSelection": selectionControl.EnableSelection(false); break;
            }
        }

        /// <summary>
        /// The General and Recipient pages of the selected profile (Sindex counts from 1).
        /// </summary>
        protected override void OnAddPropertyPages(PropertyPageCollection propertyPageCollection)
        {
            // Sindex counts from 1 and the read takes a zero-based index, so Sindex 3 reads entry
            // 2. The arguments below use element 0 of each getter after this read.
            GetUserSettings settings = new GetUserSettings("PERMISSION_KEY_PLACEHOLDER");
            settings.ReadUserSettings(selectionControl.Sindex - 1);

            // The General page receives Sindex and the control's MEMMailboxName and MEMServerName
            // together with every stored field, the recipient fields included.
            UserPropertyPage_TAB1 general = new UserPropertyPage_TAB1(selectionControl.Sindex, selectionControl.MEMMailboxName, selectionControl.MEMServerName,
                settings.Getmailbox_name[0], settings.Getpassword[0], settings.GetserverName[0], settings.GetserverPort[0], settings.Getssl[0],
                settings.GetIgnoreInvalidCertificate[0], settings.GetAuthenticationMode[0], settings.Getenable[0], settings.GetleaveMsgOnPOP3Server[0],
                settings.GetdaysToLeaveOnServer[0], settings.GetConnectTimeOut[0], settings.GetImapMode[0], settings.GetImapFolder[0],
                settings.Getrecipient[0], settings.GetAutoDetectRecipient[0], settings.GetCustomHeadersList[0], settings.GetRoutingRecipient[0], settings.GetRoutingRules[0]);
            // The Recipient page receives the same index and only the recipient and routing
            // fields.
            UserPropertyPage_TAB2 recipient = new UserPropertyPage_TAB2(selectionControl.Sindex, settings.Getrecipient[0], settings.GetAutoDetectRecipient[0],
                settings.GetCustomHeadersList[0], settings.GetRoutingRecipient[0], settings.GetRoutingRules[0]);
            // The Recipient page hands its values to the General page, which saves the profile.
            recipient.SettingTAB2Updated += new UserPropertyPage_TAB2.SettingTAB2UpdateHandler(general.UserPropertyPage_TAB2_ButtonApplyClicked);
            // General is added first, so it is the first tab of the sheet.
            propertyPageCollection.Add(general);
            propertyPageCollection.Add(recipient);
        }
    }
}
