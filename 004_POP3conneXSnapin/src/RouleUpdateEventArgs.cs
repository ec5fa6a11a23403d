/*
 * Packages a recipient string and a roule string as event data. Both are set once in the
 * constructor and returned unchanged by read-only properties.
 */
namespace POP3.conneX.Snapin
{
    using System;

    public class RouleUpdateEventArgs : EventArgs
    {
        private string recipient;
        private string roule;

        /// <summary>
        /// Null or empty arguments are stored as given, with no checking.
        /// </summary>
        public RouleUpdateEventArgs(string routingRecipient, string routingRoule)
        {
            this.recipient = routingRecipient;
            this.roule = routingRoule;
        }

        public string pRecipient
        {
            get
            {
                return this.recipient;
            }
        }

        public string pRoule
        {
            get
            {
                return this.roule;
            }
        }
    }
}
