namespace POP3.conneX.Snapin
{
    using System;

    public class RouleUpdateEventArgs : EventArgs
    {
        private string m1;
        private string m2;

        /// <summary>
        /// The first argument becomes pRecipient and the second pRoule; both are strings, so
        /// swapped arguments still compile.
        /// </summary>
        public RouleUpdateEventArgs(string s1, string s2)
        {
            this.m1 = s1;
            this.m2 = s2;
        }

        public string pRecipient
        {
            get
            {
                return this.m1;
            }
        }

        public string pRoule
        {
            get
            {
                return this.m2;
            }
        }
    }
}
