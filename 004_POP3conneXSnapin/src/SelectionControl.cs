/*
 * Shows the stored user profiles as rows in a list view with a quick-search box, for a management
 * console form view, and runs delete, enable and disable on the selected rows. RefreshData reads
 * all profiles through one settings reader and rebuilds the rows, filtering them by the search
 * text, and keeps the selected position where it can. Selection changes are pushed to the parent
 * form view's SelectionData, so the console's actions pane and property sheet follow the list.
 * Delete and enable use each row's mailbox and server cells as the key, then call RefreshData and
 * notify SampleScopeNode. Initialize must run before any list event, since the handlers use
 * selectionFormView.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using ExchangeConnectorSettings;
using System.Collections;

namespace POP3.conneX.Snapin
{
    public class SelectionControl : UserControl, IFormViewControl
    {
        /// <summary>
        /// One reader is kept for the control's lifetime and reused on every refresh.
        /// </summary>
        public GetUserSettings GetUserSettingsObject = new GetUserSettings("YOUR_SETTINGS_KEY");
        /// <summary>
        /// True while the search box shows its grey prompt text; while set, RefreshData shows every
        /// profile whatever the box contains.
        /// </summary>
        bool InitFlag=true;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private TextBox UserTextBox;
        private ListView UserListView;
        private Label label1;
        private GroupBox groupBox1;
        private ImageList imageList1;

        /// <summary>
        /// Set from the first selected row whenever the selection changes; Sindex holds that row's
        /// 1-based Index cell as an int.
        /// </summary>
        public int Sindex;
        public string MEMMailboxName;
        public string MEMServerName;

        SelectionFormView selectionFormView;

        public SelectionControl()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

            this.Dock = DockStyle.Fill;
            // The order matters: image 0 is shown for enabled profiles and image 1 for disabled
            // ones in RefreshData.
            imageList1.Images.Add(Resource1.User);
            imageList1.Images.Add(Resource1.User_UNABLE);

            UserListView.View = System.Windows.Forms.View.Details;
            UserListView.FullRowSelect = true;
            // The list is docked to the top, so its height is set by hand to leave room for the
            // search group box; the Resize handler repeats this.
            UserListView.Height = this.Height - groupBox1.Height;

            // Columns are added in the same order RefreshData adds sub-items: Index, mailbox
            // (sub-item 1), server (sub-item 2), recipient (sub-item 3).
            ColumnHeader header0 = new ColumnHeader();
            header0.Text = "Index"; header0.Width = 65;
            this.UserListView.Columns.Add(header0);

            ColumnHeader header1 = new ColumnHeader();
            header1.Text = "Mail box"; header1.Width = 200;
            this.UserListView.Columns.Add(header1);

            ColumnHeader header2 = new ColumnHeader();
            header2.Text = "POP3/IMAP4 Server"; header2.Width = 200;
            this.UserListView.Columns.Add(header2);

            ColumnHeader header3 = new ColumnHeader();
            header3.Text = "Recipient"; header3.Width = 200;
            this.UserListView.Columns.Add(header3);

            this.UserTextBox.Width = UserListView.Width - label1.Width;
        }

        #region IFormViewControl Members

        void IFormViewControl.Initialize(FormView parentSelectionFormView)
        {
            // The cast means this control only works under a SelectionFormView.
            selectionFormView = (SelectionFormView)parentSelectionFormView;

            // Old items are cleared first so the three actions are not added twice.
            selectionFormView.SelectionData.ActionsPaneItems.Clear();

            // Define your own Actions here
            selectionFormView.SelectionData.ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Delete", "Delete this (or these) User profile(s).",
               8, "DeleteSelection"));

            selectionFormView.SelectionData.ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Enable", "Enable this (or these) User profile(s).",
               9, "EnableSelection"));

            selectionFormView.SelectionData.ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Disable", "Disable this (or these) User profile(s).",
               10, "DisableSelection"));

            selectionFormView.SelectionData.EnabledStandardVerbs = StandardVerbs.Refresh;
            selectionFormView.SelectionData.HelpTopic = "pop3connex.chm::html/UserProfilesList_GrabPage.htm";
        }

        #endregion

        /// <summary>
        /// Rebuilds the list from the stored settings; ResetQuickSearch puts the prompt back in the
        /// search box and shows all profiles, false keeps the current filter.
        /// </summary>
        public void RefreshData(bool ResetQuickSearch)
        {
            ArrayList Mailboxs = new ArrayList();
            ArrayList LastRecipients = new ArrayList();
            ArrayList ServerNames = new ArrayList();
            ArrayList Enables = new ArrayList();
            ArrayList AutoDetectRecipients = new ArrayList();
            int SelectedIndex = 0;
            // Only the position of the first selected row is kept, not the profile itself, so
            // after a refresh the row at that position is selected again.
            for (int e = 0; e < UserListView.Items.Count; e++)
            {
                if (UserListView.Items[e].Selected)
                {
                    SelectedIndex = e;
                    break;
                }
            }

            UserListView.Items.Clear();
            int howmany = 0;

            // When the reader reports an exception, no settings are read, bit value 2 is set in
            // the global error flag and the list stays empty.
            if (GetUserSettingsObject.GetExeptionDetectFlag)
            {
                GlobalErrorManager.ErrorFlag |= 2;
            }
            else
            {
                GetUserSettingsObject.ReadUserSettings();
                // The five lists are parallel: entry i of each describes the same profile.
                howmany = GetUserSettingsObject.GetHowManyUsers;
                Mailboxs.AddRange(GetUserSettingsObject.Getmailbox_name);
                LastRecipients.AddRange(GetUserSettingsObject.Getrecipient);
                ServerNames.AddRange(GetUserSettingsObject.GetserverName);
                Enables.AddRange(GetUserSettingsObject.Getenable);
                AutoDetectRecipients.AddRange(GetUserSettingsObject.GetAutoDetectRecipient);
                string filter = UserTextBox.Text;
                if (ResetQuickSearch)
                {
                    UserTextBox.ForeColor = System.Drawing.Color.Silver;
                    UserTextBox.Text = "Insert a match search key...";
                    filter = string.Empty;
                    UserListView.Focus();
                    InitFlag = true;
                }
                for (int i = 0; i <= howmany; i++)
                {
                    ListViewItem Item = new ListViewItem();
                    // The match is a case-insensitive substring test on the mailbox name, so "BOB"
                    // matches "bob@example"; an empty filter or the prompt state lets every row
                    // through.
                    if (Mailboxs[i].ToString().ToLower().Contains(filter.ToLower()) || filter == string.Empty || InitFlag)
                    {
                        // A row whose data cannot be read shows the message and is left out; the
                        // other rows are still added.
                        try
                        {
                            if ((bool)Enables[i])
                            {
                                Item.ImageIndex = 0;
                            }
                            else
                            {
                                Item.ImageIndex = 1;
                            }
                            // The Index cell is the profile's 1-based position in the stored list,
                            // not in the filtered view: if a filter hides the first two profiles,
                            // the third still shows "3".
                            Item.Text = (i + 1).ToString();
                            Item.SubItems.Add(Mailboxs[i].ToString());
                            Item.SubItems.Add(ServerNames[i].ToString());
                            // Profiles with automatic recipient detection show a fixed label
                            // instead of their stored recipient.
                            if (Convert.ToBoolean(AutoDetectRecipients[i]))
                            {
                                Item.SubItems.Add("Automatic delivery");
                            }
                            else
                            {
                                Item.SubItems.Add(LastRecipients[i].ToString());
                            }
                            UserListView.Items.Add(Item);

                        }
                        catch (System.Exception ex)
                        {
                            System.Windows.Forms.MessageBox.Show(ex.Message);
                        }
                    }
                }
            }

            //clear useless data to free memory
            Mailboxs.Clear();
            LastRecipients.Clear();
            ServerNames.Clear();
            Enables.Clear();
            AutoDetectRecipients.Clear();

            // Restoring the selection: with row 4 (index 4) selected and only 3 rows left after a
            // delete, index 2, the last row, is selected instead.
            if (UserListView.Items.Count > 0)
            {
                if (UserListView.Items.Count > SelectedIndex)
                {
                    UserListView.Items[SelectedIndex].Selected = true;
                }
                else
                {
                    UserListView.Items[UserListView.Items.Count - 1].Selected = true;
                }
            }

        }

        public int CountSelection()
        {
            return UserListView.SelectedItems.Count;
        }

        /// <summary>
        /// Assumes at least one row is selected; returns that row's Index cell text.
        /// </summary>
        public string SingleSelection()
        {
            return UserListView.SelectedItems[0].Text;
        }

        public void DeleteSelection()
        {
            if (UserListView.SelectedItems == null)
            {
                System.Windows.Forms.MessageBox.Show("There are no items selected");
                return;
            }
            else if (UserListView.SelectedItems.Count > 50)
            {
                System.Windows.Forms.MessageBox.Show("Too many items have been selected. You should reduce the number of selected items.", "VELTADOR POP3conneX", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                this.UserListView.Focus();

                return;
            }
            else
            {
                string QuestionString = "Are you sure you want to delete these user profiles permanently?";

                if (UserListView.SelectedItems.Count.Equals(1))
                {
                    QuestionString = "Are you sure you want to delete this user profile permanently?";
                }
                SetUserSettings _SetUserSettingsObject = new SetUserSettings();
                // Button2 makes "No" the default answer.
                DialogResult result = System.Windows.Forms.MessageBox.Show(QuestionString, "VELTADOR POP3conneX",
                                                  System.Windows.Forms.MessageBoxButtons.YesNo,
                                                  System.Windows.Forms.MessageBoxIcon.Question,
                                                  System.Windows.Forms.MessageBoxDefaultButton.Button2);

                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    foreach (ListViewItem lvi in UserListView.SelectedItems)
                    {
                        // Sub-items 1 and 2 are the mailbox and server cells; together they name
                        // the profile to delete.
                        _SetUserSettingsObject.DeleteUserSettings(lvi.SubItems[1].Text, lvi.SubItems[2].Text);
                    }
                    // false keeps the user's current search filter.
                    RefreshData(false);

                    try
                    {
                        // Any exception from this update is caught and dropped; the list has
                        // already been refreshed by then.
                        SampleScopeNode.UpdateUserSetting();
                    }
                    catch (Exception ex)
                    {
                        ex.ToString();
                    }

                }
                _SetUserSettingsObject = null;
            }

        }

        /// <summary>
        /// Same limit and key as DeleteSelection, but with no confirmation; enable is written to
        /// every selected profile.
        /// </summary>
        public void EnableSelection(bool enable)
        {
            if (UserListView.SelectedItems == null)
            {
                System.Windows.Forms.MessageBox.Show("There are no items selected");
                return;
            }
            else if (UserListView.SelectedItems.Count > 50)
            {
                System.Windows.Forms.MessageBox.Show("Too many items have been selected. You must reduce the number of selected items.", "VELTADOR POP3conneX", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                this.UserListView.Focus();

                return;
            }
            else
            {
                SetUserSettings _SetUserSettingsObject = new SetUserSettings();
                foreach (ListViewItem lvi in UserListView.SelectedItems)
                {

                    _SetUserSettingsObject.EnableUserSettings(lvi.SubItems[1].Text, lvi.SubItems[2].Text, enable);
                }
                RefreshData(false);
                try
                {
                    SampleScopeNode.UpdateUserSetting();
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }

                _SetUserSettingsObject = null;

            }

        }

        public void ClearList()
        {
            UserListView.Items.Clear();
        }

        private void UserListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With nothing selected the selection data is cleared, so the console shows no
            // selection.
            if (UserListView.SelectedItems.Count == 0)
            {
                this.selectionFormView.SelectionData.Clear();

                return;
            }

            // The selection object is the Index cells joined by newlines, and the multi-selection
            // flag is set when more than one row is selected.
            this.selectionFormView.SelectionData.Update(GetSelectedUsers(), UserListView.SelectedItems.Count > 1, null, null);

            this.selectionFormView.SelectionData.DisplayName = UserListView.SelectedItems.Count == 1 ? UserListView.SelectedItems[0].Text : "Selected items: " + UserListView.SelectedItems.Count.ToString();
            // Only the first selected row is recorded in these public fields, even when several
            // are selected.
            MEMMailboxName = UserListView.SelectedItems[0].SubItems[1].Text;
            MEMServerName = UserListView.SelectedItems[0].SubItems[2].Text;
            Sindex = Convert.ToInt32(UserListView.SelectedItems[0].Text);

        }

        private string GetSelectedUsers()
        {
            StringBuilder sb = new StringBuilder();
            foreach (ListViewItem lvi in UserListView.SelectedItems)
            {
                sb.Append(lvi.Text + "\n");
            }

            return sb.ToString();
        }


        private void UserListView_MouseClick(object sender, MouseEventArgs e)
        {

            // Open the context menu if the user
            // clicks the right mouse button.
            if (e.Button == MouseButtons.Right)
            {
                // Open the context menu if the user
                // clicked on an item.
                bool itemSelected;
                // The context menu is told an item is selected only if the right click lands on a
                // row that is already selected; clicks on empty space or on an unselected row pass
                // false.
                ListViewItem lvi = UserListView.GetItemAt(e.X, e.Y);
                if ((lvi == null) || !(lvi.Selected))
                {
                    itemSelected = false;
                }
                else
                {
                    itemSelected = true;
                }

                // The click point is converted to screen coordinates before it goes to the form
                // view.
                this.selectionFormView.ShowContextMenu(this.PointToScreen(e.Location), itemSelected);
            }
        }

        private void UserListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // The sheet title uses the Index cell of the first selected row.
            this.selectionFormView.SelectionData.ShowPropertySheet(UserListView.SelectedItems[0].Text + " - Properties");
        }

        /// <summary>
        /// Runs on every text change, so each keystroke rereads the settings and rebuilds the list.
        /// </summary>
        private void UserTextBox_TextChanged(object sender, EventArgs e)
        {
            // The first change after the prompt state switches the box to normal text colour and
            // turns on filtering.
            if (InitFlag)
            {
                UserTextBox.Focus();
                UserTextBox.ForeColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.WindowText);
                InitFlag = false;
            }
            RefreshData(false);
        }

        private void UserTextBox_MouseClick(object sender, MouseEventArgs e)
        {
            // The first click clears the prompt text; setting Text raises TextChanged while
            // InitFlag is still true, which clears the flag and refreshes with an empty filter.
            if (InitFlag )
            {
                UserTextBox.Text = string.Empty;
                UserTextBox.ForeColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.WindowText);
                InitFlag = false;
                UserTextBox.Focus();
            }
        }


        private void SelectionControl_Resize(object sender, EventArgs e)
        {
            // Keeps the list and the bottom group box from overlapping when the control changes
            // size.
            UserListView.Height = this.Height - groupBox1.Height;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components holds the image list, so it is freed here together with the control.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.UserTextBox = new System.Windows.Forms.TextBox();
            this.UserListView = new System.Windows.Forms.ListView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // UserTextBox
            // 
            this.UserTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.UserTextBox.ForeColor = System.Drawing.Color.Silver;
            this.UserTextBox.Location = new System.Drawing.Point(76, 16);
            this.UserTextBox.Name = "UserTextBox";
            this.UserTextBox.Size = new System.Drawing.Size(71, 20);
            this.UserTextBox.TabIndex = 1;
            this.UserTextBox.Text = "Insert a match search key...";
            this.UserTextBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.UserTextBox_MouseClick);
            this.UserTextBox.TextChanged += new System.EventHandler(this.UserTextBox_TextChanged);
            // 
            // UserListView
            // 
            this.UserListView.Alignment = System.Windows.Forms.ListViewAlignment.Default;
            this.UserListView.AllowColumnReorder = true;
            this.UserListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.UserListView.Dock = System.Windows.Forms.DockStyle.Top;
            this.UserListView.FullRowSelect = true;
            this.UserListView.HideSelection = false;
            this.UserListView.Location = new System.Drawing.Point(0, 0);
            this.UserListView.Name = "UserListView";
            this.UserListView.Size = new System.Drawing.Size(150, 150);
            this.UserListView.SmallImageList = this.imageList1;
            this.UserListView.TabIndex = 0;
            this.UserListView.UseCompatibleStateImageBehavior = false;
            this.UserListView.View = System.Windows.Forms.View.Details;
            this.UserListView.SelectedIndexChanged += new System.EventHandler(this.UserListView_SelectedIndexChanged);
            this.UserListView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.UserListView_MouseClick);
            this.UserListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.UserListView_MouseDoubleClick);
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Left;
            this.label1.Location = new System.Drawing.Point(3, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(73, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Quick search:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.UserTextBox);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupBox1.Location = new System.Drawing.Point(0, 111);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(150, 39);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            // 
            // SelectionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.UserListView);
            this.Name = "SelectionControl";
            this.Resize += new System.EventHandler(this.SelectionControl_Resize);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

    }

}
