using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Linq;
  
 
namespace POP3.conneX.Snapin
{
    /// <summary>
    /// HourManager class
    /// </summary>
    /// <remarks>
    /// Allows the user to set the "work times" during which POP3 mail retrieval will be 
    /// successfully performed.
    /// </remarks> 
    public class HoursManager : Form
    {
         /// <summary>
        /// Array of 24 X 7 check boxes, mapping hours of the day by days of the week
        /// </summary>
        private static CheckBox[,] CheckHours = new CheckBox[24,7];

        /// <summary>
        /// Array of hourly buttons 
        /// </summary>
        /// <remarks>
        /// When pressed, inverts the selection of all the days of the week during that particular hour
        /// </remarks> 
        private static Button[] ButtonHours = new Button[24];

        /// <summary>
        /// Array of daily buttons 
        /// </summary>
        /// <remarks>
        /// When pressed, inverts the selection of all the hours of the day during that particular day
        /// </remarks> 
        private static Button[] ButtonDays = new Button[7];

     
        /// <summary>
        /// Constructor method for the HoursManager class
        /// </summary>
        /// <remarks>
        /// Initilizes the component
        /// </remarks>
        public HoursManager()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Looads the HoursManager class
        /// </summary>
        /// <remarks>
        /// Creates the table of checkboxes and buttons, and checks the current scheduling configuration. 
        /// </remarks> 
        private void HoursManager_Load(object sender, System.EventArgs e)
        {
            int Top = 50;
            int LeftLabel = 50;
            int Left = 100;
            int Width = 98;
            Text = "VELTADOR POP3conneX - Hours manager";
            ExchangeConnectorSettings.GetConfiguration ConfigurationFile = new ExchangeConnectorSettings.GetConfiguration();
            ArrayList Values = ConfigurationFile.ReadHoursConfiguration();
            // The '&' marks each day's Alt-key mnemonic. Each day uses a different letter, so
            // Tuesday/Thursday and Saturday/Sunday do not clash.
            string[] Days = { "&Sunday", "&Monday", "&Tuesday", "&Wednesday", "T&hursday", "&Friday", "Sat&urday" };
            int k = 2;
            int TabIndex = 2;
            for (int a = 0; a < Days.Count(); a++) 
            {
                for (int b = 0; b <= 23; b++) 
                {
                    // Hour buttons are created only during the first day's pass, so each of the 24
                    // columns gets exactly one button above the grid.
                    if (a == 0) 
                    {
                        ButtonHours[b] = new Button();
                        ButtonHours[b].AutoSize = false;
                        ButtonHours[b].Width = 16;
                        ButtonHours[b].Top = Top - 25;
                        ButtonHours[b].Left = Left - 1;
                        ButtonHours[b].Height = 25;
                        ButtonHours[b].Visible = true;
                        ButtonHours[b].Name = "cmdBtnHours" + b.ToString();
                        ButtonHours[b].TabIndex = TabIndex;
                        ButtonHours[b].Click += ButtonHours_Click;
                        this.Controls.Add(ButtonHours[b]);
                        Width += ButtonHours[b].Width;
                    }
                    
                    //Build Check Box Array of Values
                    CheckHours[b, a] = new CheckBox();
                    CheckHours[b, a].Text = string.Empty;
                    CheckHours[b, a].AutoSize = false;
                    CheckHours[b, a].Width = 14; 
                    CheckHours[b, a].Top = Top;
                    CheckHours[b, a].Left = Left;
                    // The boxes are left out of the tab order. Keyboard users toggle them through
                    // the day and hour buttons instead.
                    CheckHours[b, a].TabStop = false;
                    
                    try 
                    {
                        // Each cell takes every third entry of the list, starting at index 2, with
                        // cells in day-major order. Monday 01:00 (a = 1, b = 1) is cell 25, so it
                        // reads Values[2 + 3 * 25] = Values[77]. A missing or unconvertible entry
                        // leaves the box unchecked, so a short or damaged list never stops the
                        // dialog from loading.
                        CheckHours[b, a].Checked = Convert.ToBoolean(Values[k]);
                    }
                    catch 
                    {
                        CheckHours[b, a].Checked = false;
                    }
                    CheckHours[b, a].Visible = true;
                    this.Controls.Add(CheckHours[b, a]);
                    // Each column is 14 px wide with a 1 px gap, giving a 15 px step. The 16 px
                    // hour button placed at Left - 1 spans its column.
                    Left += CheckHours[b, a].Width + 1;
                    k += 3;
                }

                //Build Buttons of Days
                ButtonDays[a] = new Button();
                ButtonDays[a].TextAlign = ContentAlignment.MiddleCenter;
                ButtonDays[a].Text = Days[a];
                ButtonDays[a].AutoSize = false;
                ButtonDays[a].Width = 80;
                // LeftLabel starts at the same 50 px as Top and grows by 25 per row, so each day
                // button lines up with its row of boxes.
                ButtonDays[a].Top = LeftLabel;
                ButtonDays[a].Left = 15;
                ButtonDays[a].Height = 25;
                ButtonDays[a].Name = "cmdBtnDay" + a.ToString();
                ButtonDays[a].TabIndex = TabIndex;
                ButtonDays[a].UseMnemonic = true;
                ButtonDays[a].Visible = true;
                ButtonDays[a].Click += ButtonDays_Click;
                this.Controls.Add(ButtonDays[a]);
                
                LeftLabel += ButtonDays[a].Height;
                // The column position resets for the next day, and each row sits 25 px lower, the
                // same as one day button's height.
                Left = 100; 
                Top += 25;
            }

            cmdAll.Text = "&All";
            cmdAll.AutoSize = false;
            cmdAll.Width = 80;
            // Places the All button one button height above Sunday, in the same band as the hour
            // buttons.
            cmdAll.Top = ButtonDays[0].Top - ButtonDays[0].Height;
            cmdAll.Left = 15;
            cmdAll.Height = 25;
            cmdAll.Visible = true;
            
            pictureBox1.Left = ButtonHours[0].Left;
            // The hour-scale image sits 1 px above the hour buttons and starts at the first
            // column.
            pictureBox1.Top = ButtonHours[0].Top - pictureBox1.Height -1;

            // The values are cleared once the grid is built, because nothing reads them after
            // Load.
            Values.Clear();
            ConfigurationFile = null;
        } //HoursManager_Load

   
        /// <summary>
        /// A button to set the day's hours
        /// </summary>
        /// <remarks>
        /// Checks all the buttons from a day's row. Unchecks them if 
        /// all of the checkboxes were checked
        /// </remarks>
        /// <param name="sender">An object that describes an event sender</param>
        /// <param name="e">An event</param>
        private void ButtonDays_Click(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            // A byte is enough because a row holds at most 24 checked boxes.
            byte checkCount = 0; //number of checked boxes in the row
            
            for (int day = 0; day < ButtonDays.Length; day++)
            {
                // Buttons are matched by Name, which holds the day index, so the names must stay
                // unique per day.
                if (button.Name.Equals(ButtonDays[day].Name))
                {
                    for (int hour = 0; hour < ButtonHours.Length; hour++)
                    {
                        if (CheckHours[hour,day].Checked)
                        {
                            checkCount++;
                        }
                    }

                    // If every box in the row is checked, the row is cleared. Otherwise the whole
                    // row is checked, so a partly filled row becomes full rather than inverted.
                    bool check = true;
                    if (checkCount == ButtonHours.Length)
                    {
                        check = false;
                    }
                    for (int hour = 0; hour < ButtonHours.Length; hour++)
                    {
                        CheckHours[hour, day].Checked = check;
                    }
                    return;
                }
                
            } //for
        }//ButtonDays_Click

        /// <summary>
        /// A button to set the hour daily hours
        /// </summary>
        /// <remarks>
        /// Checks all the buttons from an hour's column. Unchecks them if 
        /// all of the checkboxes were checked
        /// </remarks>
        /// <param name="sender">An object that describes an event sender</param>
        /// <param name="e">An event</param>
        private void ButtonHours_Click(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            byte checkCount = 0;
            
            for (int hour = 0; hour < ButtonHours.Length; hour++)
            {
                if (button.Name.Equals(ButtonHours[hour].Name))
                {
                    for (int day = 0; day < ButtonDays.Length; day++)
                    {
                        if (CheckHours[hour, day].Checked)
                        {
                            checkCount++;
                        }
                    }

                    // Same rule as the day buttons: a full column is cleared, and any other column
                    // is filled.
                    bool check = true;
                    if (checkCount == ButtonDays.Length)
                    {
                        check = false;
                    }
                    for (int day = 0; day < ButtonDays.Length; day++)
                    {
                        CheckHours[hour, day].Checked = check;
                    }
                    return;
                }
                
            } //for

        }//ButtonHours_Click

        /// <summary>
        /// A button to cancel current settings, and close the dialog
        /// </summary>
        /// <remarks>
        /// Closes the dialog
        /// </remarks>
        /// <param name="sender">An object that describes an event sender</param>
        /// <param name="e">An event</param>
        private void cmdCancel_Click(object sender, EventArgs e)
        {
            Close();
        } //cmdCancel_Click

         /// <summary>
        /// A button to accept and save the current settings, and close the dialog
        /// </summary>
        /// <remarks>
        /// Writes the new settings to the configuration file, and closes the dialog
        /// </remarks>
        /// <param name="sender">An object that describes an event sender</param>
        /// <param name="e">An event</param>
        private void cmdOK_Click(object sender, EventArgs e)
        {
            ExchangeConnectorSettings.SetConfiguration ConfigurationFile = new ExchangeConnectorSettings.SetConfiguration();
            // 7 days × 24 hours = 168 flags, written day-major to match the order used when
            // loading. Monday 01:00 lands at index 1 * 24 + 1 = 25.
            bool[] All = new bool[168];
            int k = 0;
            for (int days = 0; days < ButtonDays.Length; days++)
            {
                for (int hours = 0; hours < ButtonHours.Length; hours++)
                {
                    All[k] = CheckHours[hours, days].Checked;
                    k++;
                }
            }
            ConfigurationFile.WriteHoursConfiguration(All);
            // The settings are already written before the dialog closes. Any failure in the
            // refresh that follows is discarded, so the saved schedule stands even if the refresh
            // does not run.
            Close();
            try 
            { 
                SampleScopeNode.UpdateConfiguration(); 
            }
            catch { }

            ConfigurationFile = null;
        }//cmdOK_Click

        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
        {
            try
            {
                // Escape closes the dialog without saving, which is the same as Cancel.
                if (msg.WParam.ToInt32() == (int)System.Windows.Forms.Keys.Escape)
                {
                    this.Close();
                }
                else
                {
                    // Call the base class
                    return base.ProcessCmdKey(ref msg, keyData);
                } //else
            }
            catch (Exception err)
            {
                MessageBox.Show("Key Overrided Events Error:" + err.Message);
            }

            // Pass this along to the base class
            return base.ProcessCmdKey(ref msg, keyData);
        } //ProcessCmdKey

        /// <summary>
        /// A button to select or deselect all buttons
        /// </summary>
        /// <remarks>
        /// Checks or unchecks all the buttons
        /// </remarks>
        /// <param name="sender">An object that describes an event sender</param>
        /// <param name="e">An event</param>
        private void cmdAll_Click(object sender, EventArgs e)
        {
            int counter = 0;
            for (int days = 0; days <= 6; days++)
            {
                for (int hours = 0; hours <= 23; hours++)
                {
                    if (CheckHours[hours, days].Checked)
                    {
                        counter++;
                    }
                }
            }

            // Clears the grid only when all 168 boxes are checked. Any other state checks them
            // all.
            bool check = true;
            if (counter == (ButtonDays.Length * ButtonHours.Length))
            {
                check = false;
            }

            for (int days = 0; days <= 6; days++)
            {
                for (int hours = 0; hours <= 23; hours++)
                {
                    CheckHours[hours, days].Checked = check;
                }
            }
        }

        /// <summary>
        /// "Help button clicked" event 
        /// </summary>
        /// <remarks>
        /// Opens the Help on a page shown by the HelpNavigator
        /// </remarks>
        /// <param name="sender">An object that describes an event sender</param>
        /// <param name="e">An event</param>
        private void HoursManager_HelpButtonClicked(object sender, CancelEventArgs e)
        {          
            // Cancelling the event keeps the form from entering its context-help mode and opens
            // the help page instead.
            e.Cancel = true;
            Help.ShowHelp(this, Release.GetHelpPath(), HelpNavigator.Topic, @"/html/Scheduler.htm");
        }

        private void InitializeComponent()
        {
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdAll = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // cmdCancel
            // 
            this.cmdCancel.Location = new System.Drawing.Point(437, 233);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 1;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdOK
            // 
            this.cmdOK.Location = new System.Drawing.Point(357, 233);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 23);
            this.cmdOK.TabIndex = 0;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdAll
            // 
            this.cmdAll.Location = new System.Drawing.Point(12, 12);
            this.cmdAll.Name = "cmdAll";
            this.cmdAll.Size = new System.Drawing.Size(75, 23);
            this.cmdAll.TabIndex = 2;
            this.cmdAll.Text = "-";
            this.cmdAll.UseVisualStyleBackColor = true;
            this.cmdAll.Visible = false;
            this.cmdAll.Click += new System.EventHandler(this.cmdAll_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::POP3.conneX.Snapin.Resource1.hours;
            this.pictureBox1.Location = new System.Drawing.Point(147, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(362, 16);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            // 
            // HoursManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(524, 264);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.cmdAll);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.cmdCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "HoursManager";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "HoursManager";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.HoursManager_HelpButtonClicked);
            this.Load += new System.EventHandler(this.HoursManager_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        } //InitializeComponent

        #region User Added Variables

        private IContainer components;
        private Button cmdCancel;
        private Button cmdOK;
        private Button cmdAll;
        private PictureBox pictureBox1;

        #endregion User Added Variables
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    } //HoursManager
} //POP3.conneX.Snapin
