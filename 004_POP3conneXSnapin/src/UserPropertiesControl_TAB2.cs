/*
 * Builds a property-page tab where the user chooses between delivering messages to one Active
 * Directory recipient and routing them automatically, optionally as a catch-all keyed on custom
 * headers. The constructor loads the stored settings into the controls and into public fields.
 * Each control handler then keeps those fields, the enabled state of dependent controls and the
 * parent page's Dirty flag in step. The two radio buttons sit in different group boxes, so their
 * handlers enforce the either-or choice themselves. Routing rules are edited in a separate modal
 * dialog, whose update event copies the results back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Security.Principal;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Runtime.InteropServices;
using VELTADOR.POP3conneX;

namespace POP3.conneX.Snapin {
    public class UserPropertiesControl_TAB2 : UserControl {

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// A reference to the parent property page
        /// </summary>
        UserPropertyPage_TAB2 userPropertyPage;
        /// <summary>
        /// Current settings of the tab; the constructor seeds them and the handlers below overwrite
        /// them as controls change.
        /// </summary>
        public string sRecipient;
        /// <summary>
        /// Encodes the mode as the handlers compute it: 0 for single recipient, 1 for automatic
        /// delivery, 2 for automatic delivery with catch-all.
        /// </summary>
        public byte sAutoDetectRecipient;        
        public string  sCustomHeaderList;
        public string sRoutingRecipients;
        public string sRoutingRules;
        public bool sRestoreRBtn;

        /// <summary>
        /// Used only by the constructor, which treats an empty theme name as no visual style being
        /// active.
        /// </summary>
        [DllImport("uxtheme.dll", CharSet = CharSet.Auto)]
        private static extern int GetCurrentThemeName(
        StringBuilder pszThemeFileName, int dwMaxNameChars,
        StringBuilder pszColorBuff, int dwMaxColorChars,
        StringBuilder pszSizeBuff, int cchMaxSizeChars
);

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
                
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.RadioSingleR = new System.Windows.Forms.RadioButton();
            this.txtRecipient = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.btnRecipient = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.RadioAutoR = new System.Windows.Forms.RadioButton();
            this.CustomHeadersBox = new System.Windows.Forms.CheckBox();
            this.TxtCustoHeaderList = new System.Windows.Forms.TextBox();
            this.CatchAllBox = new System.Windows.Forms.CheckBox();
            this.cmdUser = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.RadioSingleR);
            this.groupBox1.Controls.Add(this.txtRecipient);
            this.groupBox1.Controls.Add(this.label16);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.btnRecipient);
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(422, 189);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Active Directory Recipient";
            // 
            // RadioSingleR
            // 
            this.RadioSingleR.AutoSize = true;
            this.RadioSingleR.Location = new System.Drawing.Point(25, 30);
            this.RadioSingleR.Name = "RadioSingleR";
            this.RadioSingleR.Size = new System.Drawing.Size(332, 17);
            this.RadioSingleR.TabIndex = 29;
            this.RadioSingleR.TabStop = true;
            this.RadioSingleR.Text = "&Deliver the messages to selected Active Directory single recipient";
            this.RadioSingleR.UseVisualStyleBackColor = true;
            this.RadioSingleR.CheckedChanged += new System.EventHandler(this.RadioSingleR_CheckedChanged);
            // 
            // txtRecipient
            // 
            this.txtRecipient.Location = new System.Drawing.Point(25, 125);
            this.txtRecipient.Name = "txtRecipient";
            this.txtRecipient.ReadOnly = true;
            this.txtRecipient.Size = new System.Drawing.Size(367, 20);
            this.txtRecipient.TabIndex = 25;
            this.txtRecipient.TextChanged += new System.EventHandler(this.txtRecipient_TextChanged);
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(22, 101);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(55, 13);
            this.label16.TabIndex = 26;
            this.label16.Text = "Recipient:";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(59, 61);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(333, 26);
            this.label8.TabIndex = 28;
            this.label8.Text = "You can utilize a single recipient to deliver the message to the correct\r\nActive " +
                "Directory recipient.";
            // 
            // btnRecipient
            // 
            this.btnRecipient.Location = new System.Drawing.Point(252, 151);
            this.btnRecipient.Name = "btnRecipient";
            this.btnRecipient.Size = new System.Drawing.Size(140, 24);
            this.btnRecipient.TabIndex = 27;
            this.btnRecipient.Text = "&Select...";
            this.btnRecipient.UseVisualStyleBackColor = true;
            this.btnRecipient.Click += new System.EventHandler(this.btnRecipient_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.RadioAutoR);
            this.groupBox2.Controls.Add(this.CustomHeadersBox);
            this.groupBox2.Controls.Add(this.TxtCustoHeaderList);
            this.groupBox2.Controls.Add(this.CatchAllBox);
            this.groupBox2.Controls.Add(this.cmdUser);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Location = new System.Drawing.Point(3, 195);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(419, 192);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Recipients routing";
            // 
            // RadioAutoR
            // 
            this.RadioAutoR.AutoSize = true;
            this.RadioAutoR.Checked = true;
            this.RadioAutoR.Location = new System.Drawing.Point(22, 19);
            this.RadioAutoR.Name = "RadioAutoR";
            this.RadioAutoR.Size = new System.Drawing.Size(111, 17);
            this.RadioAutoR.TabIndex = 29;
            this.RadioAutoR.TabStop = true;
            this.RadioAutoR.Text = "&Automatic delivery";
            this.RadioAutoR.UseVisualStyleBackColor = true;
            this.RadioAutoR.CheckedChanged += new System.EventHandler(this.RadioAutoR_CheckedChanged);
            // 
            // CustomHeadersBox
            // 
            this.CustomHeadersBox.AutoSize = true;
            this.CustomHeadersBox.Location = new System.Drawing.Point(186, 98);
            this.CustomHeadersBox.Name = "CustomHeadersBox";
            this.CustomHeadersBox.Size = new System.Drawing.Size(203, 17);
            this.CustomHeadersBox.TabIndex = 28;
            this.CustomHeadersBox.Text = "Custom Header, separated by comma";
            this.CustomHeadersBox.UseVisualStyleBackColor = true;
            this.CustomHeadersBox.CheckedChanged += new System.EventHandler(this.CustomHeadersBox_CheckedChanged);
            // 
            // TxtCustoHeaderList
            // 
            this.TxtCustoHeaderList.Location = new System.Drawing.Point(38, 121);
            this.TxtCustoHeaderList.MaxLength = 255;
            this.TxtCustoHeaderList.Name = "TxtCustoHeaderList";
            this.TxtCustoHeaderList.Size = new System.Drawing.Size(351, 20);
            this.TxtCustoHeaderList.TabIndex = 27;
            this.TxtCustoHeaderList.TextChanged += new System.EventHandler(this.TxtCustoHeaderList_TextChanged);
            // 
            // CatchAllBox
            // 
            this.CatchAllBox.AutoSize = true;
            this.CatchAllBox.Location = new System.Drawing.Point(38, 98);
            this.CatchAllBox.Name = "CatchAllBox";
            this.CatchAllBox.Size = new System.Drawing.Size(67, 17);
            this.CatchAllBox.TabIndex = 26;
            this.CatchAllBox.Text = "Catch-all";
            this.CatchAllBox.UseVisualStyleBackColor = true;
            this.CatchAllBox.CheckedChanged += new System.EventHandler(this.CatchAllBox_CheckedChanged);
            // 
            // cmdUser
            // 
            this.cmdUser.Location = new System.Drawing.Point(249, 147);
            this.cmdUser.Name = "cmdUser";
            this.cmdUser.Size = new System.Drawing.Size(140, 24);
            this.cmdUser.TabIndex = 24;
            this.cmdUser.Text = "&Routing roules...";
            this.cmdUser.UseVisualStyleBackColor = true;
            this.cmdUser.Click += new System.EventHandler(this.cmdUser_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(54, 45);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(335, 39);
            this.label7.TabIndex = 25;
            this.label7.Text = "You can utilize the Routing Rules with the Content Filters (using fields \r\nTo or C" +
                "c as a condition for determining a rule) to deliver the message\r\nto the correct " +
                "recipient(s).";
            // 
            // UserPropertiesControl_TAB2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "UserPropertiesControl_TAB2";
            this.Size = new System.Drawing.Size(425, 390);
            this.Load += new System.EventHandler(this.UserPropertiesControl_TAB2_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private GroupBox groupBox1;
        private RadioButton RadioSingleR;
        private TextBox txtRecipient;
        private Label label16;
        private Label label8;
        private Button btnRecipient;
        private GroupBox groupBox2;
        private RadioButton RadioAutoR;
        private CheckBox CustomHeadersBox;
        private TextBox TxtCustoHeaderList;
        private CheckBox CatchAllBox;
        private Button cmdUser;
        private Label label7;

        /// <summary>
        /// The order of the assignments below matters, because setting Checked or Text on these
        /// controls raises their handlers synchronously and those handlers rewrite the public
        /// fields.
        /// </summary>
        public UserPropertiesControl_TAB2(UserPropertyPage_TAB2 parentPropertyPage, int index, string recipient, byte AutoDetectRecipient, string CustomHeaderList,string RoutingRecipient,string RoutingRules) {
            this.InitializeComponent();
            userPropertyPage = parentPropertyPage;
            this.Dock = System.Windows.Forms.DockStyle.Fill;

            StringBuilder StBThemeColor = new StringBuilder(512);
            GetCurrentThemeName(StBThemeColor, StBThemeColor.Capacity, null, 0, null, 0);

            // Classic look gets the plain control color; a themed look gets the lighter color.
            if (StBThemeColor.ToString() == String.Empty) {
                this.BackColor = Color.FromKnownColor(KnownColor.Control);
            }
            else {
                this.BackColor = Color.FromKnownColor(KnownColor.ControlLightLight);
            }
            
            // Masking with 0xfffd clears only the bit of value 2 among the low 16 bits of the
            // shared error flag.
            GlobalErrorManager.ErrorFlag &= 0xfffd;

            txtRecipient.Text = recipient;
            // Any nonzero stored mode selects automatic delivery; for example, both 1 and 2 check
            // RadioAutoR.
            RadioAutoR.Checked = (AutoDetectRecipient > 0);
            RadioSingleR.Checked = !RadioAutoR.Checked;
            btnRecipient.Enabled = RadioSingleR.Checked;
            txtRecipient.Enabled = RadioSingleR.Checked;

            sRecipient = recipient;
            sAutoDetectRecipient = AutoDetectRecipient;
            sCustomHeaderList = CustomHeaderList;
            bool CustomHeaders = false;

            sRoutingRecipients = RoutingRecipient;

            if (sCustomHeaderList.Length > 0) {
                TxtCustoHeaderList.Text = sCustomHeaderList;
                CustomHeaders = true;
            }
            else {
                // The box is disabled first, so TextChanged does not copy this default list into
                // sCustomHeaderList.
                TxtCustoHeaderList.Enabled = false;
                TxtCustoHeaderList.Text = "Delivered-To, Envelope-To, X-Original-To";
            }

            sRoutingRules = RoutingRules;

            try {
                 // Setting this to true raises CatchAllBox_CheckedChanged, which recomputes
                 // sAutoDetectRecipient as 1 + 1 = 2, matching the stored value.
                 CatchAllBox.Checked = (sAutoDetectRecipient == 2);
            } catch {  }

            cmdUser .Enabled = (!CatchAllBox.Checked && RadioAutoR.Checked);
            CustomHeadersBox.Enabled = (CatchAllBox.Checked && RadioAutoR.Checked);
            // The header list stays editable only when a list was stored and catch-all is active
            // in automatic mode.
            TxtCustoHeaderList.Enabled = (CustomHeaders && CustomHeadersBox.Enabled);
            // Checking the box raises CustomHeadersBox_CheckedChanged, which copies the stored
            // list back into sCustomHeaderList.
            CustomHeadersBox.Checked = TxtCustoHeaderList.Enabled;

        }

        /// <summary>
        /// Always reports false, whatever the fields hold.
        /// </summary>
        public bool CanApplyChanges() {
            return false;            
        }

        private void UserPropertiesControl_TAB2_Load(object sender, EventArgs e) {

        }

        private void cmdUser_Click(object sender, EventArgs e) {
            RoutingRoules RoutingRoulesForm = new RoutingRoules(sRoutingRecipients, sRoutingRules);
            // The dialog works on copies passed in. The fields change only if it raises
            // RoulesUpdated before ShowDialog returns.
            RoutingRoulesForm.RoulesUpdated += new RoutingRoules.RoulesUpdateHandler(RoutingRoules_ButtonClicked);
            RoutingRoulesForm.Activate();
            RoutingRoulesForm.ShowDialog();
            RoutingRoulesForm.Dispose();

        }

        /// <summary>
        /// Takes both the recipients and the rules from the dialog and marks the page changed.
        /// </summary>
        void RoutingRoules_ButtonClicked(object sender, RoulesUpdateEventArgs e) {
            sRoutingRecipients = e.pRecipients;
            sRoutingRules = e.pRoules;
            userPropertyPage.Dirty = true;
        }


        private void RadioSingleR_CheckedChanged(object sender, EventArgs e) {
            // When sRestoreRBtn is set, the change is consumed as a restore. If the radio had just
            // become checked, unchecking it re-enters this handler with the flag already cleared,
            // so the normal path runs first. The Dirty = false afterwards is what leaves the page
            // clean.
            if (sRestoreRBtn) {
                sRestoreRBtn = false;
                RadioSingleR.Checked = false;
                userPropertyPage.Dirty = false;
                return;
            }

            // This triggers RadioAutoR_CheckedChanged, which assigns RadioSingleR the value it
            // already has. No further event follows, so the mutual calls stop after one bounce.
            RadioAutoR.Checked = !RadioSingleR.Checked;

            CatchAllBox.Enabled = RadioAutoR.Checked;
            cmdUser.Enabled = !CatchAllBox.Checked && RadioAutoR.Checked;
            CustomHeadersBox.Enabled = CatchAllBox.Checked && RadioAutoR.Checked;
            TxtCustoHeaderList.Enabled = CatchAllBox.Checked && RadioAutoR.Checked && CustomHeadersBox.Enabled && CustomHeadersBox.Checked;

            txtRecipient.Enabled = RadioSingleR.Checked;
            btnRecipient.Enabled = RadioSingleR.Checked;

            try {
                userPropertyPage.Dirty = true;
            } catch {  }
        }

        /// <summary>
        /// Mirror of RadioSingleR_CheckedChanged; also recomputes the stored mode.
        /// </summary>
        private void RadioAutoR_CheckedChanged(object sender, EventArgs e) {
            RadioSingleR.Checked = !RadioAutoR.Checked;

            txtRecipient.Enabled = !RadioAutoR.Checked; 
            btnRecipient.Enabled = !RadioAutoR.Checked; 

            cmdUser.Enabled = !CatchAllBox.Checked && RadioAutoR.Checked;
            CustomHeadersBox.Enabled = CatchAllBox.Checked && RadioAutoR.Checked;
            
            try {
                userPropertyPage.Dirty = true;
                sAutoDetectRecipient = 0;
                if (RadioAutoR.Checked) {
                    // Convert.ToByte(bool) yields 0 or 1, so automatic delivery with catch-all
                    // gives 1 + 1 = 2, and without it gives 1.
                    sAutoDetectRecipient = Convert.ToByte(Convert.ToByte(CatchAllBox.Checked) + 1);
                }
            } catch {  }
        }

        /// <summary>
        /// The box is read-only, so its text changes only from code: a picker result or the
        /// restored previous value.
        /// </summary>
        private void txtRecipient_TextChanged(object sender, EventArgs e) {
            try {
                userPropertyPage.Dirty = true;
                sRecipient = txtRecipient.Text;
            } catch {  }
        }

        private void btnRecipient_Click(object sender, EventArgs e) {
            string ResultRecUser = String.Empty;
            string DispNameRecUser = String.Empty;

            string txtU = txtRecipient.Text;

            // On success only the display name is shown and stored through
            // txtRecipient_TextChanged.
            if (UserPicker.PickerSelect(out ResultRecUser, out DispNameRecUser)) {
                txtRecipient.Text = DispNameRecUser;
                userPropertyPage.Dirty = true;
            }
            else {
                MessageBox.Show("Unable to locate the selected object. Check the type and location of the selected object and make sure you typed the object name correctly, or remove the object from the selection.", "VELTADOR POP3conneX", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Puts back the text saved before the picker opened and returns focus to the box.
                txtRecipient.Text = txtU;
                txtRecipient.Focus();
            }
        }

        private void CatchAllBox_CheckedChanged(object sender, EventArgs e) {
            userPropertyPage.Dirty = true;
            // Adds the automatic flag and the catch-all flag; for example, automatic with
            // catch-all checked gives 1 + 1 = 2.
            sAutoDetectRecipient = Convert.ToByte(Convert.ToByte(RadioAutoR.Checked) + Convert.ToByte(CatchAllBox.Checked));
            cmdUser.Enabled = !CatchAllBox.Checked && RadioAutoR.Checked;
            CustomHeadersBox.Enabled = CatchAllBox.Checked && RadioAutoR.Checked;
            TxtCustoHeaderList.Enabled = CatchAllBox.Checked && RadioAutoR.Checked && CustomHeadersBox.Enabled && CustomHeadersBox.Checked;
        }

        private void CustomHeadersBox_CheckedChanged(object sender, EventArgs e) {
            try {
                TxtCustoHeaderList.Enabled = CustomHeadersBox.Checked;
                // Unchecking clears the stored list. Checking stores whatever the box shows, which
                // may be the default list the constructor put there when nothing was stored.
                sCustomHeaderList = String.Empty;
                if (TxtCustoHeaderList.Enabled == true) {
                    sCustomHeaderList = TxtCustoHeaderList.Text;
                }
                userPropertyPage.Dirty = true;
            } catch {  }
        }

        private void TxtCustoHeaderList_TextChanged(object sender, EventArgs e) {
            try {
                // Text set while the box is disabled is not stored, but the page is still marked
                // changed.
                if (TxtCustoHeaderList.Enabled == true) {
                    sCustomHeaderList = TxtCustoHeaderList.Text;
                }
                userPropertyPage.Dirty = true;
            } catch {  }
        }
    }
}
