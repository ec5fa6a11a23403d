/*
 * Shows a small topmost progress window while a caller-supplied connection check runs on the
 * calling thread, then closes it and reports the outcome in a message box. Run is the entry point.
 */
using System;
using System.Windows.Forms;

namespace POP3.conneX.Snapin
{
    public partial class FrmConnectionTest : Form
    {
        public FrmConnectionTest()
        {
            InitializeComponent();
        }
        public FrmConnectionTest(string Title, string CustomMsg)
        {
            InitializeComponent();
            this.Text = Title;
            label1.Text = CustomMsg;
        }

        /// <summary>
        /// The test returns 0 for success and any other value for failure; on failure StrErrorInfo
        /// is shown to the user.
        /// </summary>
        public delegate int ConnectionTest(out string StrErrorInfo);

        /// <summary>
        /// Shows this form while the test runs (0 is success), then the answer.
        /// </summary>
        public static void Run(string target, ConnectionTest test)
        {
            string StrErrorInfo;
            FrmConnectionTest frmTest = new FrmConnectionTest("VELTADOR POP3conneX", "Connecting to " + target + "...");
            frmTest.Show();
            // Paints the form at once, because the test then blocks this thread and no paint
            // messages get processed.
            frmTest.Refresh();
            int result;
            try
            {
                result = test(out StrErrorInfo);
            }
            catch (Exception ex)
            {
                // An exception from the test counts as failure, with its message as the error
                // text.
                result = -1;
                StrErrorInfo = ex.Message;
            }
            frmTest.Close();
            if (result == 0)
                MessageBox.Show("Connection test succeeded.", "VELTADOR POP3conneX", MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
                MessageBox.Show("Connection test failed.\r\n" + StrErrorInfo, "VELTADOR POP3conneX", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
