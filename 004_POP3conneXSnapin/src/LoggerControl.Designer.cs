using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace POP3.conneX.Snapin
{
    partial class LoggerControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox TxtLogger;
        private System.Windows.Forms.Panel PnlBottom;
        private System.Windows.Forms.Label LbFileSize;
        private System.Windows.Forms.PictureBox picDanger;

        ///<summary>
        ///Clean up any resources being used.
        ///</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vs Windows Form Designer generated code
        ///<summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        ///</summary>
        private void InitializeComponent()
        {
            this.TxtLogger = new System.Windows.Forms.TextBox();
            this.PnlBottom = new System.Windows.Forms.Panel();
            this.picDanger = new System.Windows.Forms.PictureBox();
            this.LbFileSize = new System.Windows.Forms.Label();
            this.PnlBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picDanger)).BeginInit();
            this.SuspendLayout();
            // 
            // TxtLogger
            // 
            this.TxtLogger.BackColor = System.Drawing.Color.GhostWhite;
            this.TxtLogger.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TxtLogger.Dock = System.Windows.Forms.DockStyle.Top;
            this.TxtLogger.ForeColor = System.Drawing.Color.Black;
            this.TxtLogger.Location = new System.Drawing.Point(0, 0);
            this.TxtLogger.Multiline = true;
            this.TxtLogger.Name = "TxtLogger";
            this.TxtLogger.ReadOnly = true;
            this.TxtLogger.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.TxtLogger.Size = new System.Drawing.Size(150, 122);
            this.TxtLogger.TabIndex = 0;
            this.TxtLogger.Text = "No information available...";
            // 
            // PnlBottom
            // 
            this.PnlBottom.BackColor = System.Drawing.Color.White;
            this.PnlBottom.Controls.Add(this.picDanger);
            this.PnlBottom.Controls.Add(this.LbFileSize);
            this.PnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.PnlBottom.Location = new System.Drawing.Point(0, 122);
            this.PnlBottom.Name = "PnlBottom";
            this.PnlBottom.Size = new System.Drawing.Size(150, 28);
            this.PnlBottom.TabIndex = 1;
            // 
            // picDanger
            // 
            this.picDanger.Cursor = System.Windows.Forms.Cursors.Default;
            this.picDanger.Image = global::POP3.conneX.Snapin.Resource1.Info_Logger;
            this.picDanger.Location = new System.Drawing.Point(5, 6);
            this.picDanger.Name = "picDanger";
            this.picDanger.Size = new System.Drawing.Size(16, 15);
            this.picDanger.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picDanger.TabIndex = 1;
            this.picDanger.TabStop = false;
            // 
            // LbFileSize
            // 
            this.LbFileSize.AutoSize = true;
            this.LbFileSize.Location = new System.Drawing.Point(23, 6);
            this.LbFileSize.Name = "LbFileSize";
            this.LbFileSize.Size = new System.Drawing.Size(123, 13);
            this.LbFileSize.TabIndex = 0;
            this.LbFileSize.Text = "Event Log Size: 0 Bytes.";
            // 
            // LoggerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.PnlBottom);
            this.Controls.Add(this.TxtLogger);
            this.Name = "LoggerControl";
            this.Load += new System.EventHandler(this.LoggerControl_Load);
            this.Resize += new System.EventHandler(this.LoggerControl_Resize);
            this.PnlBottom.ResumeLayout(false);
            this.PnlBottom.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picDanger)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
