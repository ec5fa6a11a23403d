/*
 * Defines the General tab of an MMC options property sheet. On Apply or OK it writes the values
 * held by PropertyValidator through SetConfiguration, then asks SampleScopeNode to reload the
 * configuration. The nested FactoryReset event lets code that calls Refresh make the control
 * reload its option set. The page subscribes to that event in OnInitialize and unsubscribes in
 * OnDestroy, so the handler is attached only while the page lives.
 */
using System;
using System.Windows.Forms;

using Microsoft.ManagementConsole;
using ExchangeConnectorSettings;

namespace POP3.conneX.Snapin
{
    [SnapInLinkedHelpTopicAttribute("pop3connex.chm::html/ConfigurationOfTheConnector.htm", ApplicationBaseRelative = true)]
    [SnapInHelpTopicAttribute("Configuration.htm", ApplicationBaseRelative = true)]
    public class OptionPropertyPage_TAB1 : PropertyPage
    {
        private OptionPropertyControl_TAB1 optionPropertiesControl;

        public OptionPropertyPage_TAB1()
        {
            // Initialize the data

            // Initialize the page properties
            this.Title = "General";

            // Create an instance of the property page's user control
            this.optionPropertiesControl = new OptionPropertyControl_TAB1(this);

            // Assign the user control to the page
            this.Control = this.optionPropertiesControl;

            this.HelpTopic = "pop3connex.chm::html/ConfigurationOfTheConnector_GrabPage.htm";
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // The handler is on a static event; OnDestroy removes it.
            FactoryReset.FReset += new EventHandler(FactoryReset_FReset);
        }

        /// <summary>
        /// Raised through FactoryReset.Refresh; reloading the option set makes the control show the
        /// stored values again.
        /// </summary>
        void FactoryReset_FReset(object sender, EventArgs e)
        {
            optionPropertiesControl.LoadOptionSet();
        }

        protected override bool OnApply()
        {
            // The write also runs when only the sheet's page at index 1 is dirty. Only this page's
            // own flag is cleared here.
            if (this.Dirty || this.ParentSheet.GetPropertyPage(1).Dirty)
            {
                this.Dirty = false;

                ExchangeConnectorSettings.SetConfiguration cw = new ExchangeConnectorSettings.SetConfiguration();


                // The leading 0 and the ten values are positional and must match
                // WriteConfiguration's parameter order. The values are read from
                // PropertyValidator's static members, not from the control.
                cw.WriteConfiguration(0,
                                        PropertyValidator.SetMaxConnection,
                                        PropertyValidator.SetInterval,
                                        PropertyValidator.SetExchServer,
                                        PropertyValidator.SetPort,
                                        PropertyValidator.SetSSL,
                                        PropertyValidator.SetSMTPDeleteUnableMessage,

                                        PropertyValidator.SetEnableSendMail,
                                        PropertyValidator.SetMailAddress,
                                        PropertyValidator.SetEnableEventLog);
                cw = null;



                // Any exception from the reload is swallowed, so Apply still succeeds after the
                // settings have been written.
                try
                {
                    SampleScopeNode.UpdateConfiguration();
                }
                catch 
                {
                    ;
                }
            }
            // Returns true whether or not anything was saved, so the sheet always proceeds.
            return true;
        }

        /// <summary>
        /// OK reuses Apply, so both paths save in the same way.
        /// </summary>
        protected override bool OnOK()
        {
            return this.OnApply();
        }

        /// <summary>
        /// Cancel is always allowed, with no prompt about unsaved changes.
        /// </summary>
        protected override bool QueryCancel()
        {
            return true;
        }

        protected override void OnCancel()
        {
        }

        protected override void OnDestroy()
        {
            // Removing the handler through a new delegate works because delegates compare by
            // target and method. Without this, the static event would keep the page alive and keep
            // reloading its control.
            FactoryReset.FReset -= new EventHandler(FactoryReset_FReset);
        }

        public static class FactoryReset
        {
            #region Event Handler, Event and Publish
            public static event EventHandler FReset;
            /// <summary>
            /// Copying the event into a local before the null test means an unsubscribe between the
            /// test and the call cannot null it. Handlers get a null sender and empty args.
            /// </summary>
            public static void Refresh()
            {
                EventHandler handler = FReset;
                if (handler != null)
                    handler(null, EventArgs.Empty);
            } 
            #endregion
        }


    }

}
