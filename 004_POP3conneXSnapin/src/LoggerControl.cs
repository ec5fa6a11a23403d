/*
 * Shows the connector's event log file in a read-only text box, with its size and a warning icon
 * in a bottom panel. On load it reads the enable flag from configuration into
 * PropertyValidator.SetEnableEventLog, which every public method checks before touching the file.
 * It also starts a 25-second timer that calls RefreshLogger. RefreshLogger loads the text, or
 * hands very large files to notepad.exe and stops the automatic refresh. ExportLogger copies the
 * file to a user-chosen path, and DeleteLogger can export first and then removes the file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using ExchangeConnectorSettings;
using System.Timers;


namespace POP3.conneX.Snapin
{
    public partial class LoggerControl : UserControl
    {
        #region Attributes
        /// <summary>
        /// Path of the log file under the common application data folder; it is read by all three
        /// public methods.
        /// </summary>
        private string PathFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\EventLog.log";
        /// <summary>
        /// Cleared when the file exceeds 2,000,000 bytes so timer ticks stop reloading it; set
        /// again by a normal refresh or a delete.
        /// </summary>
        private bool EnableAutoRefreshing = true;
        #endregion
        
        #region Default Methods
        public LoggerControl()
        {
            InitializeComponent();
            // Dock Fill makes the control fill its parent; the Resize handler then sizes the text
            // box.
            this.Width = 1000;
            this.Dock = DockStyle.Fill;
        }
        /// <summary>
        /// Returns true only when the user picks a file name and the copy completes. A missing file
        /// makes Length throw, FileSize stays 0, and the same warning is shown as when logging is
        /// disabled.
        /// </summary>
        public bool ExportLogger()
        {
            long FileSize = 0;
            System.IO.FileInfo FileLog = new System.IO.FileInfo(PathFile);
            try
            {
                FileSize = FileLog.Length;
            }
            catch { }

            if (FileSize > 0 && PropertyValidator.SetEnableEventLog)
            {
                SaveFileDialog saveFileDialog1 = new SaveFileDialog();
                saveFileDialog1.Filter = "txt files (*.txt)|*.txt";
                if (saveFileDialog1.ShowDialog() == DialogResult.OK && saveFileDialog1.FileName.Length > 0)
                {
                    // The true argument overwrites an existing file at the chosen path.
                    FileLog.CopyTo(saveFileDialog1.FileName, true);
                    return true;
                }
            }
            else
            {
                MessageBox.Show("Event Logging Service unavailable.", "VELTADOR POP3conneX", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return false;
        }
        /// <summary>
        /// Loads the log and sets the size label and icon. For example, 1,600,000 bytes gives the
        /// warning icon and text but still loads the file, while 2,500,000 bytes also opens
        /// notepad.exe instead of loading it.
        /// </summary>
        public void RefreshLogger()
        {
            //Proceed if Event logging is enabled
            if (PropertyValidator.SetEnableEventLog)
            {
                try
                {
                    System.IO.FileInfo FileLog = new System.IO.FileInfo(PathFile);
                    LbFileSize.Text = "Event Logging Size: " + ToByteString(FileLog.Length) + ".";
                    if (FileLog.Length > 1500000)
                    {
                        picDanger.Image = Resource1.app_error;
                        LbFileSize.Text += " The file log is too large.  It is recommended to delete it.";
                    }
                    else
                    {
                        picDanger.Image = Resource1.Info_Logger;
                    }

                    // Reading a file this large into the text box every 25 seconds is avoided by
                    // turning auto-refresh off. Only an explicit RefreshLogger call reaches this
                    // branch again, and each such call starts notepad.exe again.
                    if (FileLog.Length > 2000000) //> 2MB
                    {
                        EnableAutoRefreshing = false;
                        try
                        {
                            System.Diagnostics.Process.Start("notepad.exe", PathFile);
                            TxtLogger.Text = "No imformation available in this text area, because the excessive size of the log file may cause overload of snap-in. So, the event items can only be viewed in Notepad, clicking on \"Refresh Event Logging\".";
                        }
                        catch (Exception Err)
                        {
                            MessageBox.Show("Notepad is required. Check if is it properly installed on your server.\r\n" + Err.Message, "VELTADOR POP3conneX", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    else
                    {
                        TxtLogger.Text = File.ReadAllText(PathFile);
                        EnableAutoRefreshing = true;
                    }
                }
                catch
                {
                    // Any failure above, including a missing file, is shown as an empty log.
                    TxtLogger.Text = "No errors or warnings detected.";
                    LbFileSize.Text = "Event Logging Size: 0 Bytes.";
                }
            }
            else
            {
                TxtLogger.Text = "Event Logging disabled. Consult help (\"Configuration of the connector\" topic) for more information on how to enable or disable Event Logging Service";
                LbFileSize.Text = "Event Logging Size: 0 Bytes.";
            }
        }
        /// <summary>
        /// Yes exports and then deletes, No deletes without a copy, and Cancel leaves the file
        /// alone. A missing or empty file, or disabled logging, only shows a warning.
        /// </summary>
        public void DeleteLogger()
        {
            long FileSize = 0;
            System.IO.FileInfo FileLog = new System.IO.FileInfo(PathFile);
            try
            {
                FileSize = FileLog.Length;
            }
            catch { }

            if (FileSize > 0 && PropertyValidator.SetEnableEventLog)
            {
                DialogResult dr = MessageBox.Show("Do you want save a copy of Event Logging contents before deleting it?", "VELTADOR POP3conneX",
                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

                /*-----------------------------------------------------------*/
                if (dr == DialogResult.Yes)
                {
                    // Exporting runs first so the copy is taken before the file is removed; a
                    // cancelled save keeps the file.
                    if (!ExportLogger()) return;
                }
                /*-----------------------------------------------------------*/
                if (dr == DialogResult.Yes || dr == DialogResult.No)
                {
                    try
                    {
                        FileLog.Delete();
                        TxtLogger.Text = "No errors or warnings detected.";
                        LbFileSize.Text = "Event Logging Size: 0 Bytes.";
                        picDanger.Image = Resource1.Info_Logger;
                        EnableAutoRefreshing = true;
                    }
                    catch (IOException ioex)
                    {
                        // A failed delete is written only to the console; the displayed text and
                        // size stay as they were.
                        Console.WriteLine(ioex.Message);
                    }
                }
                /*-----------------------------------------------------------*/
            }
            else
            {
                MessageBox.Show("Event Logging Service unavailable.", "VELTADOR POP3conneX", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        #endregion

        #region Support Methods
        /// <summary>
        /// Each threshold is a strict greater-than, so exactly 1024 gives "1024 Bytes" and 2048
        /// gives "2.00 KB". A value of 1,500,000 divided by 1,048,576 gives "1.43 MB".
        /// </summary>
        private static String ToByteString(long bytes)
        {
            const long ONE_KB = 1024;
            const long ONE_MB = ONE_KB * ONE_KB;
            const long ONE_GB = ONE_KB * ONE_MB;
            const long ONE_TB = ONE_KB * ONE_GB;
            if (bytes > ONE_TB)
            {
                double temp = (double)bytes / ONE_TB;
                return temp.ToString("0.00 TB");
            }
            if (bytes > ONE_GB)
            {
                double temp = (double)bytes / ONE_GB;
                return temp.ToString("0.00 GB");
            }
            if (bytes > ONE_MB)
            {
                double temp = (double)bytes / ONE_MB;
                return temp.ToString("0.00 MB");
            }
            if (bytes > ONE_KB)
            {
                double temp = (double)bytes / ONE_KB;
                return temp.ToString("0.00 KB");
            }
            return bytes.ToString() + " Bytes";
        }
        #endregion

        #region Events
        /// <summary>
        /// The log text is not loaded here, so the first timer refresh comes 25 seconds after load
        /// unless RefreshLogger is called sooner. The timer is disposed with the control.
        /// </summary>
        private void LoggerControl_Load(object sender, EventArgs e)
        {
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.Interval = 25000; // 25 seconds
            // SynchronizingObject marshals Elapsed onto the control's thread, so onElapsedTime can
            // update the text box and labels directly.
            timer.SynchronizingObject = this;
            timer.Enabled = true;
            timer.Elapsed += new System.Timers.ElapsedEventHandler(onElapsedTime);
            timer.Start();
            this.Disposed += delegate { timer.Dispose(); };

            GetConfiguration ConfigParam = new GetConfiguration();
            PropertyValidator.SetEnableEventLog = ConfigParam.GetEnableEventLog;
        }
        /// <summary>
        /// Does nothing while auto-refresh is off. When the caret sits at the end of the text the
        /// log is reloaded as it is. Otherwise the selection is saved, reloaded and restored, and
        /// the view is scrolled to it, so a reader keeps their place.
        /// </summary>
        private void onElapsedTime(object source, ElapsedEventArgs e)
        {
            if (EnableAutoRefreshing)
            {
                //if cursor is at end of text, refresh

                if (TxtLogger.SelectionStart == TxtLogger.Text.Length)
                {
                    RefreshLogger();
                    return;
                }

                //if user has moved cursor or clicked elsewhere in text, refresh
                //and place cursor back to where it was with original length

                int Start = TxtLogger.SelectionStart;
                int Length = TxtLogger.SelectionLength;
                RefreshLogger();
                TxtLogger.SelectionStart = Start;
                TxtLogger.SelectionLength = Length;
                TxtLogger.ScrollToCaret();
            }
        }
        #endregion

        private void LoggerControl_Resize(object sender, EventArgs e)
        {
            // Keeps the text box filling the space above the bottom panel.
            this.TxtLogger.Height = this.Height - this.PnlBottom.Height;
        }

    }    
}
