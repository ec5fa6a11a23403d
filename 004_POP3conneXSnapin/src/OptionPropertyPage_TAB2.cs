/*
 * Defines the Miscellaneous tab of the options sheet. It creates its user control and sets the
 * title and help topic, but persists nothing itself.
 */
using System.Windows.Forms;

using Microsoft.ManagementConsole;

namespace POP3.conneX.Snapin
{
    [SnapInHelpTopicAttribute("pop3connex.chm", ApplicationBaseRelative = true)]
    [SnapInLinkedHelpTopicAttribute("pop3connex.chm::html/ConfigurationOfTheConnector.htm", ApplicationBaseRelative = true)]
    public class OptionPropertyPage_TAB2 : PropertyPage
    {
        private OptionPropertyControl_TAB2 optionPropertiesControl;
        public OptionPropertyPage_TAB2()
        {
            // Initialize the data

            // Initialize the page properties
            this.Title = "Miscellaneous";

            // Create an instance of the property page's user control
            this.optionPropertiesControl = new OptionPropertyControl_TAB2( this );

            
            // Assign the user control to the page
            this.Control = this.optionPropertiesControl;

            this.HelpTopic = "pop3connex.chm::html/ConfigurationOfTheConnector_GrabPage.htm";
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        /// <summary>
        /// Only clears the dirty flag and always returns true, so this page's values are not
        /// written from here.
        /// </summary>
        protected override bool OnApply()
        {
            if (this.Dirty)
            {
                this.Dirty = false;
            }
            return true;
        }

        protected override bool OnOK()
        {
            return this.OnApply();
        }

        protected override bool QueryCancel()
        {
            // Cancel is always permitted.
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
