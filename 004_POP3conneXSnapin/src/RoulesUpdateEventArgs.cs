/*
 * Read-only event data: the two strings given to the constructor are stored once and returned
 * unchanged by pRecipients and pRoules.
 */
using System;

namespace POP3.conneX.Snapin
{
    public class RoulesUpdateEventArgs : EventArgs
    {
        private string recipients;
        private string roules;

        public RoulesUpdateEventArgs(string routingRecipients, string routingRoules)
        {
            recipients = routingRecipients;
            roules = routingRoules;
        }
        public string pRecipients
        {
            get
            {
                return recipients;
            }
        }
        public string pRoules
        {
            get
            {
                return roules;
            }
        }

    }
}
