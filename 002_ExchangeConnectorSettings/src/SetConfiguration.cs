/*
 * Writes the connector's settings to AppSettings.xml in the machine-wide common application data
 * folder, and an activation code to Activation.xml beside it, all through XMLManager. Each method
 * rebuilds the full path itself, so instances hold no state and calls need no set order.
 */
using System;

namespace ExchangeConnectorSettings
{
    public class SetConfiguration
    {
        public SetConfiguration()
        {
        }
        /// <summary>
        /// Only index 0 writes anything, one XMLManager.UpdateXml call per value under the
        /// "connection" node. Index 1 and any other index leave the file untouched. The method
        /// returns true whatever UpdateXml reports.
        /// </summary>
        public bool WriteConfiguration(int index, int maxConnections, int interval, string exchangeServer, string smtpPort, bool smtpSsl, bool SMTPDeleteUnableMessage, bool SendServiceMail, string ServiceMailTO, bool EnableEventLog)
        {
            int sendMail;
            // Packs two flags into one number, EnableEventLog as the 2 bit and SendServiceMail as
            // the 1 bit. For example, event log on and service mail off gives 1*2 + 0 = 2, and
            // both on gives 3.
            sendMail = (Convert.ToByte(EnableEventLog) * 2) + Convert.ToByte(SendServiceMail);
            switch (index)
            {
                case 0:
                    XMLManager.UpdateXml(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\AppSettings.xml", "connection", "maxConnections", maxConnections.ToString());
                    XMLManager.UpdateXml(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\AppSettings.xml", "connection", "interval", interval.ToString());
                    XMLManager.UpdateXml(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\AppSettings.xml", "connection", "exchangeServer", exchangeServer);
                    XMLManager.UpdateXml(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\AppSettings.xml", "connection", "smtpPort", smtpPort);
                    XMLManager.UpdateXml(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\AppSettings.xml", "connection", "smtpSsl", smtpSsl.ToString());
                    XMLManager.UpdateXml(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\AppSettings.xml", "connection", "SMTPDeleteUnableMessage", SMTPDeleteUnableMessage.ToString());
                    // The "SendServiceMail" entry receives the packed value from above, not the
                    // SendServiceMail flag alone.
                    XMLManager.UpdateXml(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\AppSettings.xml", "connection", "SendServiceMail", sendMail.ToString());
                    XMLManager.UpdateXml(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\AppSettings.xml", "connection", "ServiceMailTO", ServiceMailTO);
                    break;
                case 1:

                    break;
            }
            return true;
        }

        /// <summary>
        /// Passes the whole flag array to the hourPlanner node under AppSettings/schedule. How the
        /// flags are laid out as attributes is left to XMLManager.SetNodeAttributeXml.
        /// </summary>
        public void WriteHoursConfiguration(bool[] ValFlag)
        {
            string IdentificadorXML = "AppSettings/schedule/hourPlanner";
            XMLManager.SetNodeAttributeXml(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\AppSettings.xml", IdentificadorXML, ValFlag);
        }
        /// <summary>
        /// Sets changedflag/ischanged to "True".
        /// </summary>
        public void UpdateFlag()
        {
            XMLManager.UpdateXml(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\AppSettings.xml", "changedflag", "ischanged", "True");
        }
       /// <summary>
       /// Writes the same node as UpdateFlag, but with the upper-case text "TRUE".
       /// </summary>
       public void UpdateFlagActivator()
        {
            XMLManager.UpdateXml(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\AppSettings.xml", "changedflag", "ischanged", "TRUE");
        }
        /// <summary>
        /// The code is encrypted with Cripto.EncryptString before it is stored. The return value is
        /// UpdateXml's result, unlike WriteConfiguration.
        /// </summary>
        public bool WriteActivationCode(string ActivationCode)
        {
            return (XMLManager.UpdateXml(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\Activation.xml", "ITDTEL", "ActivationCode", Cripto.EncryptString(ActivationCode)));
        }
    }
}
