/*
 * Hosts a LoggerControl inside an MMC form view and passes export, reload and delete requests,
 * raised as static events on SampleScopeNode, on to that control. OnInitialize must run first: it
 * binds the control, loads its contents once and subscribes the three handlers, and the
 * subscriptions are dropped when the control is disposed.
 */
using System;
using Microsoft.ManagementConsole;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Management;

namespace POP3.conneX.Snapin
{
    class LoggerFormView : Microsoft.ManagementConsole.FormView
    {
        private LoggerControl loggerControl;

        public LoggerFormView()
        {
        }

        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);
            // MMC has already created the hosted control by this point; the cast throws if it is
            // not a LoggerControl, and every later call relies on this field being set.
            loggerControl = (LoggerControl)Control;
            Refresh();
            // These events are static, so the handlers are removed when the view's control is
            // disposed.
            SampleScopeNode.ExportLoggerEv.ExportLoggerEvent += new EventHandler(Logger_Export);
            SampleScopeNode.ReloadLoggerEv.ReloadLoggerEvent += new EventHandler(Logger_Update);
            SampleScopeNode.DeleteLoggerEv.DeleteLoggerEvent += new EventHandler(Logger_Delete);
            loggerControl.Disposed += delegate
            {
                // A new delegate over the same instance and method compares equal to the one added
                // earlier, so -= removes that earlier subscription.
                SampleScopeNode.ExportLoggerEv.ExportLoggerEvent -= new EventHandler(Logger_Export);
                SampleScopeNode.ReloadLoggerEv.ReloadLoggerEvent -= new EventHandler(Logger_Update);
                SampleScopeNode.DeleteLoggerEv.DeleteLoggerEvent -= new EventHandler(Logger_Delete);
            };

        }

        private void Logger_Export(object sender, EventArgs e)
        {
            Export();
        }

        private void Logger_Update(object sender, EventArgs e)
        {
            Refresh();
        }

        private void Logger_Delete(object sender, EventArgs e)
        {
            Delete();
        }

        protected void Export()
        {
            loggerControl.ExportLogger();
        }

        protected void Refresh()
        {
            loggerControl.RefreshLogger();
        }

        protected void Delete()
        {
            loggerControl.DeleteLogger();   
        }


    }
}
