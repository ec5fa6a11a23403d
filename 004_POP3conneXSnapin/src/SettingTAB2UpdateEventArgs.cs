/*
 * The values are set once by the constructor and only read afterwards, so handlers cannot change
 * what the page passed them.
 */
using System;

namespace POP3.conneX.Snapin
{
    /// <summary>
    /// Bundles the Recipient page's input: recipient, auto-detect mode, routing recipients,
    /// routing rules and custom header list, in that constructor order.
    /// </summary>
    public class SettingTAB2UpdateEventArgs : EventArgs
    {
        private string recipient;
        /// <summary>
        /// This is a byte rather than a bool. UserPropertyPage_TAB2 treats 0 as off, sets
        /// sRestoreRBtn for any non-zero value, and demands routing values only when the value is
        /// 1.
        /// </summary>
        private byte autoDetectRecipient;
        private string routingRecipients;
        private string routingRules;
        /// <summary>
        /// The page rejects text containing ",," before building these args, so handlers never
        /// receive a doubled comma here.
        /// </summary>
        private string customHeaderList;

        public SettingTAB2UpdateEventArgs(string pRecipient, byte pAutoDetectRecipient, string pRoutingRecipients, string pRoutingRules, string pCustomHeaderList)
        {
            recipient = pRecipient;
            autoDetectRecipient = pAutoDetectRecipient;
            routingRecipients = pRoutingRecipients;
            routingRules = pRoutingRules;
            customHeaderList = pCustomHeaderList;
        }
        public string Recipient
        {
            get
            {
                return recipient;
            }
        }
        public byte AutoDetectRecipient
        {
            get
            {
                return autoDetectRecipient;
            }
        }
        public string RoutingRecipients
        {
            get
            {
                return routingRecipients;
            }
        }
        public string RoutingRules
        {
            get
            {
                return routingRules;
            }
        }
        public string CustomHeaderList
        {
            get
            {
                return customHeaderList;
            }
        }

    }
}
