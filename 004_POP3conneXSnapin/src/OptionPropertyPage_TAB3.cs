/*
 * Hosts OptionPropertyControl_TAB3 in an MMC property page, points the page's help at the
 * connector configuration topic, and lets OK, Apply and Cancel through unconditionally.
 */
using Microsoft.ManagementConsole;
using System.Windows.Forms;

namespace POP3.conneX.Snapin
{
    [SnapInHelpTopic("pop3connex.chm", ApplicationBaseRelative = true)]
    [SnapInLinkedHelpTopic("pop3connex.chm::html/ConfigurationOfTheConnector.htm", ApplicationBaseRelative = true)]
    public class OptionPropertyPage_TAB3 : PropertyPage
    {
        private OptionPropertyControl_TAB3 optionPropertiesControl;

        public OptionPropertyPage_TAB3()
        {
            this.Title = "NULL";
            // The control is built with a reference to this page before it becomes the page's
            // Control.
            this.optionPropertiesControl = new OptionPropertyControl_TAB3(this);
            this.Control = this.optionPropertiesControl;

            base.HelpTopic = "pop3connex.chm::html/ConfigurationOfTheConnector_GrabPage.htm";
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        protected override bool OnApply()
        {
            // Apply only resets the Dirty flag and returns true, so the sheet always treats Apply
            // as successful.
            if (base.Dirty)
            {
                base.Dirty = false;
            }
            return true;
        }

        protected override bool OnOK()
        {
            // OK follows Apply's path, so it also clears Dirty and always succeeds.
            return OnApply();
        }

        protected override bool QueryCancel()
        {
            // Returning true lets Cancel close the sheet without any check.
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
