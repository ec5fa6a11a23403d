using System;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.ManagementConsole;

namespace POP3.conneX.Snapin
{
    /// <summary>
    /// A node of the snap-in's tree. The root and the service status node carry the service
    /// actions and the options sheet, the user profiles node the new profile action, and the event
    /// logging node the log actions. The statics are shared by every page and control.
    /// </summary>
    public class SampleScopeNode : ScopeNode
    {
        /// <summary>
        /// The name the service is installed with (ProjectInstaller).
        /// </summary>
        public static string myServiceName = "VELTADORExchangeConnector";
        public static ServiceController mySC = new ServiceController(myServiceName);

        // Start and stop are shared by the nodes that carry them, and follow the service status.
        private static Microsoft.ManagementConsole.Action StartAction = new Microsoft.ManagementConsole.Action("Start service", "Start the POP3conneX service.", 0, "StartService");
        private static Microsoft.ManagementConsole.Action StopAction = new Microsoft.ManagementConsole.Action("Stop service", "Stop the POP3conneX service.", 1, "StopService");
        private bool NewUserProfile = false;

        static SampleScopeNode()
        {
            OptionControl.ServiceStatusEvent.ServiceStatusUpdate += new EventHandler(ServiceStatus_Update);
        }

        public SampleScopeNode(string displayName, Type viewType, Type controlType)
        {
            DisplayName = displayName;
            if (viewType != null)
            {
                FormViewDescription fvd = new FormViewDescription();
                fvd.DisplayName = displayName;
                fvd.ViewType = viewType;
                fvd.ControlType = controlType;
                ViewDescriptions.Add(fvd);
            }

            if (viewType == typeof(LoggerFormView))
            {
                ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Refresh Event Logging", "Reload the event logging file.", 2, "ReloadLogger"));
                ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Export Event Logging", "Save a copy of the event logging file.", 3, "ExportLogger"));
                ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Delete Event Logging", "Delete the event logging file.", 4, "DeleteLogger"));
            }
            else if (viewType == typeof(SelectionFormView))
            {
                ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("New user profile", "Add a new user profile.", 5, "NewUserProfile"));
                EnabledStandardVerbs = StandardVerbs.Refresh;
            }
            else
            {
                ActionsPaneItems.Add(StartAction);
                ActionsPaneItems.Add(StopAction);
                ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Download now", "Download the mail of every enabled profile now.", 6, "DownloadNow"));
                ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Clear download history", "Clear the mail download history.", 7, "ClearHistory"));
                ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Hours manager", "Choose the hours of the week in which mail is downloaded.", 11, "HoursManager"));
                ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("New user profile", "Add a new user profile.", 5, "NewUserProfile"));
                EnabledStandardVerbs = StandardVerbs.Properties;
            }
        }

        /// <summary>
        /// Tells the service to reload the global settings.
        /// </summary>
        public static void UpdateConfiguration()
        {
            mySC.ExecuteCommand(128);
        }

        /// <summary>
        /// Tells the service to reload the user profiles.
        /// </summary>
        public static void UpdateUserSetting()
        {
            mySC.ExecuteCommand(129);
        }

        private static void ServiceStatus_Update(object sender, EventArgs e)
        {
            StartAction.Enabled = OptionControl.ServiceStartFlag;
            StopAction.Enabled = OptionControl.ServiceStopFlag;
        }

        protected override void OnAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
        {
            try
            {
                switch ((string)action.Tag)
                {
                    case "StartService": mySC.Start(); break;
                    case "StopService": mySC.Stop(); break;
                    case "DownloadNow": mySC.ExecuteCommand(130); break;
                    case "ClearHistory": mySC.ExecuteCommand(131); break;
                    case "HoursManager": new HoursManager().ShowDialog(); break;
                    case "ReloadLogger": ReloadLoggerEv.Refresh(); break;
                    case "ExportLogger": ExportLoggerEv.Refresh(); break;
                    case "DeleteLogger": DeleteLoggerEv.Refresh(); break;
                    case "NewUserProfile":
                        NewUserProfile = true;
                        ShowPropertySheet("New user profile");
                        NewUserProfile = false;
                        break;
                }
            }
            catch (InvalidOperationException e)
            {
                MessageBox.Show(e.Message, "VELTADOR POP3conneX", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected override void OnRefresh(AsyncStatus status)
        {
            ProcessWatcher.Refresh();
        }

        /// <summary>
        /// The options sheet (General, then Miscellaneous), or the pages of a new user profile.
        /// </summary>
        protected override void OnAddPropertyPages(PropertyPageCollection propertyPageCollection)
        {
            if (NewUserProfile)
            {
                // An empty mailbox name as the old key makes the General page append the profile, and a null
                // recipient makes it wait for the Recipient page's checks and handover; both pages are checked.
                UserPropertyPage_TAB1 general = new UserPropertyPage_TAB1(0, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, "110",
                    false, false, 0, true, false, 0, 0, false, "Inbox", null, 0, string.Empty, string.Empty, string.Empty);
                UserPropertyPage_TAB2 recipient = new UserPropertyPage_TAB2(0, string.Empty, 0, string.Empty, string.Empty, string.Empty);
                recipient.SettingTAB2Updated += new UserPropertyPage_TAB2.SettingTAB2UpdateHandler(general.UserPropertyPage_TAB2_ButtonApplyClicked);
                general.Dirty = recipient.Dirty = true;
                propertyPageCollection.Add(general);
                propertyPageCollection.Add(recipient);
            }
            else
            {
                propertyPageCollection.Add(new OptionPropertyPage_TAB1());
                propertyPageCollection.Add(new OptionPropertyPage_TAB2());
            }
        }

        /// <summary>
        /// Publishers of the event logging actions, the user list refresh; subscribers receive a
        /// null sender and EventArgs.Empty.
        /// </summary>
        public static class ExportLoggerEv
        {
            public static event EventHandler ExportLoggerEvent;
            public static void Refresh()
            {
                EventHandler handler = ExportLoggerEvent;
                if (handler != null)
                    handler(null, EventArgs.Empty);
            }
        }

        public static class ReloadLoggerEv
        {
            public static event EventHandler ReloadLoggerEvent;
            public static void Refresh()
            {
                EventHandler handler = ReloadLoggerEvent;
                if (handler != null)
                    handler(null, EventArgs.Empty);
            }
        }

        public static class DeleteLoggerEv
        {
            public static event EventHandler DeleteLoggerEvent;
            public static void Refresh()
            {
                EventHandler handler = DeleteLoggerEvent;
                if (handler != null)
                    handler(null, EventArgs.Empty);
            }
        }

        public static class ProcessWatcher
        {
            public static event EventHandler ProcessWatcherEvent;
            public static void Refresh()
            {
                EventHandler handler = ProcessWatcherEvent;
                if (handler != null)
                    handler(null, EventArgs.Empty);
            }
        }
    }
}
