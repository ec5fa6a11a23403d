using System;

namespace POP3.conneX.Snapin
{
    /// <summary>
    /// Carries a recipients string and a rules string; both are stored as given, including null.
    /// </summary>
    public class RoulesUpdateEventArgs : EventArgs
    {
        private string m1;
        private string m2;

        public RoulesUpdateEventArgs(string s1, string s2)
        {
            m1 = s1;
            m2 = s2;
        }
        public string pRecipients
        {
            get
            {
                return m1;
            }
        }
        public string pRoules
        {
            get
            {
                return m2;
            }
        }

    }
}
