/*
 * Defines the Recipient tab of a mailbox property sheet and passes the current recipient,
 * auto-detect mode, custom headers and routing values to its control. On Apply or OK, when the
 * page is dirty, it validates the control's values. At the first failure it shows an error dialog,
 * switches to page index 1 and keeps the sheet open. Otherwise it clears Dirty and raises
 * SettingTAB2Updated, leaving persistence to the event's handlers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;

namespace POP3.conneX.Snapin
{
    [SnapInHelpTopicAttribute("pop3connex.chm", ApplicationBaseRelative = true)]
    [SnapInLinkedHelpTopicAttribute("pop3connex.chm::html/ConfigurationOfMailboxes.htm", ApplicationBaseRelative = true)]
    public class UserPropertyPage_TAB2 : PropertyPage
    {
        #region Setting TAB event
        public delegate void SettingTAB2UpdateHandler(object sender, SettingTAB2UpdateEventArgs e);
        /// <summary>
        /// Raised once per Apply or OK that passes every check, carrying the validated values.
        /// </summary>
        public event SettingTAB2UpdateHandler SettingTAB2Updated;
        #endregion

        private UserPropertiesControl_TAB2 userPropertiesControl;


        public UserPropertyPage_TAB2(
            int index, String recipient,byte AutoDetectRecipient,
            string CustomHeaderList,
            String RoutingRecipient, String RoutingRules)
        {
            // Initialize the data

            // Initialize the page properties                                                                  
            this.Title = "Recipient";

            // Create an instance of the property page's user control
            this.userPropertiesControl = new UserPropertiesControl_TAB2(this,
                index, recipient,AutoDetectRecipient,CustomHeaderList,
                RoutingRecipient, RoutingRules);

            // Assign the user control to the page
            this.Control = this.userPropertiesControl;

            this.HelpTopic = "pop3connex.chm::html/ConfigurationOfMailboxes_GrabPage.htm";
            
            
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        protected override bool OnApply()
        {
            if (this.Dirty)
            {
                // One parameter object is shared by all checks; only Text is set differently for
                // each failure.
                MessageBoxParameters mbp = new MessageBoxParameters();

                mbp.Caption = "VELTADOR POP3conneX";
                
                    
                mbp.Icon = MessageBoxIcon.Hand;
                mbp.Buttons = MessageBoxButtons.OK;
                
                // Any non-zero mode sets sRestoreRBtn before validation, so it is set even when a
                // later check fails.
                if (userPropertiesControl.sAutoDetectRecipient != 0)
                {
                    userPropertiesControl.sRestoreRBtn = true;

                }

       
                // With auto-detect off (0), a recipient is required. For example, an empty
                // recipient with mode 0 fails here, while an empty recipient with mode 1 passes on
                // to the routing check.
                if (userPropertiesControl.sRecipient.Length.Equals(0) && userPropertiesControl.sAutoDetectRecipient == 0)
                {
                    // The page at index 1 is activated before the dialog. Returning false keeps
                    // the sheet open and leaves Dirty set.
                    this.ParentSheet.SetActivePage(1);
                    mbp.Text = "You haven't selected any user recipient.";
                    ParentSheet.ShowDialog(mbp);
                    return false;

                }
                // Fails when routing recipients are empty or routing rules are null, but only
                // blocks Apply in mode 1; any other mode lets these values stay empty.
                if (userPropertiesControl.sRoutingRecipients.Equals(string.Empty) ||
                    userPropertiesControl.sRoutingRules == null)
                {
                    if (userPropertiesControl.sAutoDetectRecipient == 1)
                    {
                        ParentSheet.SetActivePage(1);
                        mbp.Text = "You haven't selected any routing rule.";
                        ParentSheet.ShowDialog(mbp);
                        return false;
                    }
                }
                // A doubled comma marks an empty entry in the header list, so for example
                // "X-A,,X-B" is rejected.
                if (userPropertiesControl.sCustomHeaderList.Contains(",,"))
                {
                    this.ParentSheet.SetActivePage(1);
                    mbp.Text = "The Customer header field is worng!.";
                    ParentSheet.ShowDialog(mbp);
                    return false;
                }

                // Dirty is cleared only after every check passes, so a failed Apply leaves the
                // changes pending.
                this.Dirty = false;

                // Pass the entered settings to the subscribers
                SettingTAB2UpdateEventArgs se = new
                    SettingTAB2UpdateEventArgs(userPropertiesControl.sRecipient,
                                                userPropertiesControl.sAutoDetectRecipient,
                                                userPropertiesControl.sRoutingRecipients,
                                                userPropertiesControl.sRoutingRules,
                                                userPropertiesControl.sCustomHeaderList);
                // Handlers get the values in the event-args order: recipient, mode, routing
                // recipients, routing rules, then custom headers. This differs from the
                // constructor's order.
                SettingTAB2Updated(this, se);
                }

          
            return true;
        }

        protected override bool OnOK()
        {
            // OK runs the same validation, so a failed check also keeps OK from closing the sheet.
            return this.OnApply();
        }

        protected override bool QueryCancel()
        {
            // Cancel is always accepted, without validation or a prompt.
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
