using System.Windows.Forms;

namespace POP3.conneX.Snapin
{
    public partial class FrmConnectionTest : Form
    {
        public FrmConnectionTest()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Title replaces the caption, and CustomMsg replaces the "Connection test in progress..."
        /// text.
        /// </summary>
        public FrmConnectionTest(string Title, string CustomMsg)
        {
            InitializeComponent();
            this.Text = Title;
            label1.Text = CustomMsg;
        }
    }
}
