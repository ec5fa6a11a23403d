using System;

namespace POP3.conneX.Snapin
{
    /// <summary>
    /// Bundles the Recipient page's input: M1 recipient, M2 auto-detect mode, M3 routing
    /// recipients, M4 routing rules, M5 custom header list, in that constructor order.
    /// </summary>
    public class SettingTAB2UpdateEventArgs : EventArgs
    {
        private string m1;
        private byte m2;
        private string m3;
        private string m4;
        private string m5;

        /// <summary>
        /// Arguments are stored without checks or copying; the order must match
        /// UserPropertyPage_TAB2's call.
        /// </summary>
        public SettingTAB2UpdateEventArgs(string s1, byte s2, string s3, string s4, string s5)
        {
            m1 = s1;
            m2 = s2;
            m3 = s3;
            m4 = s4;
            m5 = s5;
        }
        public string M1
        {
            get
            {
                return m1;
            }
        }
        public byte M2
        {
            get
            {
                return m2;
            }
        }
        public string M3
        {
            get
            {
                return m3;
            }
        }
        public string M4
        {
            get
            {
                return m4;
            }
        }
        public string M5
        {
            get
            {
                return m5;
            }
        }

    }
}
