/*
 * MMC form view whose initialization runs the base setup, keeps the hosted control cast to
 * OptionControl, then calls Refresh, which has an empty body.
 */
using System.Windows.Forms;
using Microsoft.ManagementConsole;

namespace POP3.conneX.Snapin
{
    class OptionFormView : FormView
    {
        private OptionControl optionControl;

        public OptionFormView()
        {

        }


        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);
            this.optionControl = (OptionControl)this.Control;
            Refresh();
        }


        protected void Refresh()
        {
        }
    }
}
