/*
 * Edits a table of routing entries, each a recipient paired with a rule, held as two parallel
 * ArrayLists. The constructor keeps two '§'-separated strings, Load splits them into the lists,
 * and InitListView draws one row per entry. Add, Edit and Delete change the lists and redraw the
 * table. Add and Edit open a Routing_roule dialog modally and read the values that its
 * RouleUpdated handler stored. OK joins the lists back into two '§'-separated strings and raises
 * RoulesUpdated, while Cancel and Escape close without raising it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using System.Linq;

namespace POP3.conneX.Snapin
{
    public partial class RoutingRoules : System.Windows.Forms.Form
    {

        #region Attributes
        /// <summary>
        /// Parallel to ALRoutingRules: index i of both lists forms one entry, so every add, remove
        /// or clear is applied to both.
        /// </summary>
        private ArrayList ALRoutingRecipients = new ArrayList();
        private ArrayList ALRoutingRules = new ArrayList();
        /// <summary>
        /// Last recipient and rule sent by the Routing_roule dialog; AddUser and EditUser read them
        /// after ShowDialog returns.
        /// </summary>
        private string sRoutingRecipient;
        private string sRoutingRule;
        /// <summary>
        /// Incoming '§'-separated values, kept until Load parses them; OK overwrites both with the
        /// rebuilt strings.
        /// </summary>
        private string sRoutingRecipients;
        private string sRoutingRules;
        #endregion

        #region Events and Delegates
        /// <summary>
        /// RoulesUpdated carries the joined recipient and rule strings out to the caller when OK is
        /// clicked.
        /// </summary>
        public delegate void RoulesUpdateHandler(object sender, RoulesUpdateEventArgs e);
        public event RoulesUpdateHandler RoulesUpdated;
        #endregion


        #region Constructor
        /// <summary>
        /// Constructor
        /// /param name = "RoutingRecipients" Saved Recipients
        /// /param name = "RoutingRules" Saved RoutingRules
        /// </summary>
        public RoutingRoules(string RoutingRecipients, string RoutingRules)
        {
            // Only stores the strings; splitting waits until the Load event.
            sRoutingRecipients = RoutingRecipients;
            sRoutingRules = RoutingRules;
            InitializeComponent();
        }

        # endregion

        #region Events Forms

        //Carrega todos os itens da tabela Exchange/POP3 Routing
        private void RoutingRoules_Load(object sender, System.EventArgs e)
        {
            this.Text = "VELTADOR POP3conneX - Routing roules";
            //Creates the new headers
            listView1.Columns.Add("Recipient", 200);
            listView1.Columns.Add("Roules", 200);

            if (sRoutingRecipients != null && sRoutingRules != null)
            {
                // The strings are split when either contains '§'. Otherwise each whole string is
                // one entry, e.g. "a@x" and "r1" give a single row, and two empty strings none.
                if (sRoutingRecipients.Contains('§') || sRoutingRules.Contains('§'))
                {
                    ALRoutingRecipients.AddRange(SplitParameters(sRoutingRecipients));
                    ALRoutingRules.AddRange(SplitParameters(sRoutingRules));
                    // Both strings must split into the same number of parts. For example, "a§b"
                    // with "r1" gives 2 against 1, so both lists are emptied, a warning is shown,
                    // and the form is closed.
                    if (ALRoutingRules.Count != ALRoutingRecipients.Count)
                    {
                        ALRoutingRecipients.Clear();
                        ALRoutingRules.Clear();
                        MessageBox.Show("The users setting file can to be corrupted.", "VELTADOR POP3conneX", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        this.Close();
                    }
                }
                else if (sRoutingRecipients != string.Empty)
                {
                    ALRoutingRecipients.Add(sRoutingRecipients);
                    ALRoutingRules.Add(sRoutingRules);
                }
            }

            InitListView();
        }
        //Monta a tablea
        private void InitListView()
        {
            listView1.Items.Clear();
            if (ALRoutingRecipients.Count > 0)
            {
                for (int i = 0; i < ALRoutingRecipients.Count; i++)
                {
                    // Entries with an empty recipient, such as the empty part after a trailing
                    // '§', stay in the lists but get no row.
                    if (ALRoutingRecipients[i].ToString().Length > 0)
                    {
                        ListViewItem item1 = new ListViewItem(ALRoutingRecipients[i].ToString());
                        ListViewItem.ListViewSubItem RuleSubItem = new ListViewItem.ListViewSubItem(item1, ALRoutingRules[i].ToString());
                        item1.SubItems.Add(RuleSubItem);
                        listView1.Items.Add(item1);
                    }
                }
            }
        }
        //Overrites KeyDown Events
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            try
            {
                // The raw WParam of the message is compared with the Escape, F1 and Delete key
                // codes. Escape empties the lists and closes without raising RoulesUpdated. After
                // a handled key, the final base call still runs.
                if (msg.WParam.ToInt32() == (int)Keys.Escape) //Occurs when user presses the ESCAPE key
                {
                    ALRoutingRecipients.Clear();
                    ALRoutingRules.Clear();
                    this.Close();
                }
                else if (msg.WParam.ToInt32() == (int)Keys.F1) //Occurs when user presses the HELP key
                {
                    HelpToken();
                }
                else if (msg.WParam.ToInt32() == (int)Keys.Delete) //Occurs when user presses the DELETE key
                {
                    // Delete anywhere in the form removes the selected rows, with the same
                    // confirmations as the Delete button.
                    DeleteUser();
                }
                else
                {
                    return base.ProcessCmdKey(ref msg, keyData);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Key Overrided Events Error:" + ex.Message);
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        private void RoutingRoules_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            // Cancelling keeps the form out of the "?" pointer help mode; the help topic opens
            // directly instead.
            e.Cancel = true; //avoid condition Help "?"
            HelpToken();
        }

        #endregion

        #region Methods
        private void HelpToken()
        {
            Help.ShowHelp(this, Release.GetHelpPath(), HelpNavigator.Topic, "/html/RoutingRoules.htm");
        }
        private static string[] SplitParameters(string SInput)
        {
            char[] MySplitChars = { '§' };
            // Split keeps empty parts, so "a§§b" gives "a", "" and "b".
            return SInput.Split(MySplitChars);
        }
        #endregion

        #region Button Clicked Events
        private void cmdCancel_Click(object sender, EventArgs e)
        {
            // Closes without raising RoulesUpdated, so the caller keeps its original strings.
            this.Dispose();
        }
        private void cmdOK_Click(object sender, System.EventArgs e)
        {
            // Entries with an empty recipient or rule are left out, and a separator follows each
            // kept entry that is not at the last index. For example, ["a","b"] with ["r1","r2"]
            // gives "a§b" and "r1§r2".
            sRoutingRecipients = string.Empty;
            sRoutingRules = string.Empty;
            for (int i = 0; i < ALRoutingRecipients.Count; i++)
            {
                if (ALRoutingRecipients[i].ToString() != string.Empty && ALRoutingRules[i].ToString() != string.Empty)
                {
                    sRoutingRecipients += ALRoutingRecipients[i].ToString();
                    sRoutingRules += ALRoutingRules[i].ToString();
                    if (i < ALRoutingRecipients.Count - 1)
                    {
                        sRoutingRecipients += '§';
                        sRoutingRules += '§';
                    }
                }
            }
            RoulesUpdateEventArgs evt_args = new RoulesUpdateEventArgs(sRoutingRecipients, sRoutingRules);
            // The event is invoked without a null check, so the caller must attach a handler
            // before OK is clicked.
            RoulesUpdated(this, evt_args);
            ALRoutingRecipients.Clear();
            ALRoutingRules.Clear();
            this.Dispose();
        }
        private void cmdDelete_Click(object sender, System.EventArgs e)
        {
            DeleteUser();
        }
        /// <summary>
        /// Needs exactly one selected row. The duplicate check skips the row's own index p, so
        /// saving an entry unchanged is accepted. A clash with another entry warns and reopens the
        /// dialog through recursion, prefilled from the unchanged row.
        /// </summary>
        private void EditUser()
        {
            try
            {
                if (listView1.SelectedIndices.Count == 1)
                {
                    // p indexes the two lists as well as the table, which relies on rows matching
                    // list positions one to one.
                    int p = listView1.SelectedItems[0].Index;
                    string EditRecipient = listView1.Items[p].Text;
                    string EditRule = listView1.Items[p].SubItems[1].Text;

                    Routing_roule RouleForm = new Routing_roule(EditRecipient, EditRule);
                    RouleForm.RouleUpdated += new Routing_roule.RouleUpdateHandler(Routing_roule_ButtonClicked);
                    RouleForm.Activate();
                    RouleForm.ShowDialog();

                    if (sRoutingRecipient != string.Empty && sRoutingRule != string.Empty)
                    {
                        bool ValTemp = false;
                        for (int i = 0; i < ALRoutingRules.Count; i++)
                        {
                            if (ALRoutingRecipients[i].ToString() == sRoutingRecipient && ALRoutingRules[i].ToString() == sRoutingRule && i != p)
                            {
                                ValTemp = true;
                            }
                        }

                        if (ValTemp == true)
                        {
                            MessageBox.Show("This criteria all ready exist", "VELTADOR POP3conneX", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            EditUser();
                        }
                        else
                        {
                            ALRoutingRecipients[p] = sRoutingRecipient;
                            ALRoutingRules[p] = sRoutingRule;
                            InitListView();
                            // Rebuilding the table clears the selection, so the edited row is
                            // selected again.
                            listView1.Items[p].Selected = true;
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Select a profile (just one) from the list.", "VELTADOR POP3conneX", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch { MessageBox.Show("No item selected in the list!", "VELTADOR POP3conneX", MessageBoxButtons.OK, MessageBoxIcon.Warning); }
        }
        /// <summary>
        /// An entry is a duplicate only when both recipient and rule match an existing one. For
        /// example, "a@x" with a new rule is added, while "a@x" with its existing rule warns and
        /// reopens the dialog by recursion. The table is redrawn at the end whatever the outcome.
        /// </summary>
        private void AddUser()
        {

            Routing_roule RouleForm = new Routing_roule(string.Empty, string.Empty);
            RouleForm.RouleUpdated += new Routing_roule.RouleUpdateHandler(Routing_roule_ButtonClicked);
            RouleForm.Activate();
            RouleForm.ShowDialog();

            if (sRoutingRecipient != string.Empty && sRoutingRule != string.Empty)
            {

                bool ValTemp = false;
                for (int i = 0; i < ALRoutingRules.Count; i++)
                {
                    if (ALRoutingRecipients[i].ToString() == sRoutingRecipient && ALRoutingRules[i].ToString() == sRoutingRule)
                    {
                        ValTemp = true;
                    }
                }

                if (ValTemp == true)
                {
                    MessageBox.Show("This criteria all ready exist", "VELTADOR POP3conneX", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    AddUser();
                }
                else
                {
                    ALRoutingRecipients.Add(sRoutingRecipient);
                    ALRoutingRules.Add(sRoutingRule);
                }
            }
            InitListView();
        }

        /// <summary>
        /// Stores the dialog's values so that AddUser or EditUser can read them after ShowDialog
        /// returns.
        /// </summary>
        private void Routing_roule_ButtonClicked(object sender, RouleUpdateEventArgs e)
        {
            sRoutingRecipient = e.pRecipient;
            sRoutingRule = e.pRoule;
        }

        /// <summary>
        /// One selected row is removed after confirmation, and a selection covering every entry
        /// clears both lists. Any other multi-selection rebuilds the lists from the rows left
        /// unselected. The confirmation defaults to No.
        /// </summary>
        private void DeleteUser()
        {
            if (listView1.SelectedIndices.Count > 0)
            {
                int p = listView1.SelectedItems[0].Index;

                if (listView1.SelectedIndices.Count == 1)
                {
                    DialogResult dr = MessageBox.Show("Are you shure to delete this rule?", "VELTADOR POP3conneX", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                    if (dr == DialogResult.Yes)
                    {
                        ALRoutingRecipients.RemoveAt(p);
                        ALRoutingRules.RemoveAt(p);
                        InitListView();
                    }
                }
                else if (listView1.SelectedIndices.Count == ALRoutingRecipients.Count)
                {
                    DialogResult dr2 = MessageBox.Show("Delete all rules?", "VELTADOR POP3conneX", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                    if (dr2 == DialogResult.Yes) { ALRoutingRecipients.Clear(); ALRoutingRules.Clear(); InitListView(); }
                }
                else
                {
                    DialogResult dr3 = MessageBox.Show("Delete selected rules?", "VELTADOR POP3conneX", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                    if (dr3 == DialogResult.Yes)
                    {
                        // The lists are rebuilt from the table, which still shows the old rows
                        // until InitListView runs.
                        ALRoutingRecipients.Clear();
                        ALRoutingRules.Clear();

                        ArrayList L2 = new ArrayList();
                        for (int p2 = 0; p2 < listView1.Items.Count; p2++)
                        {
                            try
                            {
                                // p2 runs up to the row count, but SelectedIndices is shorter;
                                // indexes past its end throw and are skipped, so L2 holds just the
                                // selected indices.
                                int pp = listView1.SelectedIndices[p2];
                                L2.Add(pp);
                            }
                            catch { }
                        }
 
                        // Keeps each row not in L2. For example, with 4 rows and rows 1 and 3
                        // selected, L2 is {1,3} and rows 0 and 2 remain.
                        for (int p3 = 0; p3 < listView1.Items.Count; p3++)
                        {
                            bool val = false;
                            foreach (int pp3 in L2)
                            {
                                if (p3 == pp3)
                                {
                                    val = true;
                                }
                            }
                            if (!val)
                            {
                                ALRoutingRecipients.Add(listView1.Items[p3].Text);
                                ALRoutingRules.Add(listView1.Items[p3].SubItems[1].Text);
                            }
                        }
                        InitListView();
                    }
                }
            }
            else
            {
                MessageBox.Show("No item selected in the list!", "VELTADOR POP3conneX", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        private void cmdEdit_Click(object sender, System.EventArgs e)
        {
            EditUser();
        }
        /// <summary>
        /// A double-click edits the selected row, the same as the Edit button.
        /// </summary>
        private void listView1_DoubleClick(object sender, System.EventArgs e)
        {
            EditUser();
        }
        private void cmdAdd_Click(object sender, System.EventArgs e)
        {
            AddUser();
        }
        #endregion
    }
}
