/*
 * Reads and writes the connector's XML stores under the machine-wide CommonApplicationData folder:
 * per-mailbox download and failure histories, the list of user mailbox settings, the application
 * settings and the activation data. Every method builds a fixed file path and hands the actual XML
 * work to XMLManager, while Cripto encrypts or decrypts stored passwords and activation values.
 * GetUserSettings and GetConfiguration load everything in their constructors into fields exposed
 * by read-only properties. SetUserSettings packs typed values into the string forms that the
 * readers parse back. GetConfiguration must read AppSettings.xml before Activation.xml, because
 * the activation reader depends on a flag taken from the settings.
 */
using System;
using System.Security.Cryptography;
using System.Collections;
using System.Linq;
using System.Xml.XPath;

namespace ExchangeConnectorSettings
{
    /// <summary>
    /// Records message IDs that were already downloaded, keyed by mailbox name and server name, in
    /// MailDownloadHistory.xml.
    /// </summary>
    public class MailHistory
    {
        public MailHistory()
        {
         
        }
        /// <summary>
        /// Passes the list of users to XMLManager.ClearHistory and returns its result; the
        /// filtering by user happens there.
        /// </summary>
        public bool ClearHistory(ArrayList UserList)
        {
            return XMLManager.ClearHistory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\MailDownloadHistory.xml", UserList);
        }
        
        /// <summary>
        /// messageID and Dtime are passed through as parallel lists, so each ID is expected to sit
        /// at the same index as its download time.
        /// </summary>
        public bool WriteHistory(string mailbox_name,string serverName, ArrayList messageID, ArrayList Dtime )
        {
            return XMLManager.AppendHistory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\MailDownloadHistory.xml", mailbox_name, serverName, messageID,Dtime);
        }
        
         /// <summary>
         /// Both ref lists are filled by XMLManager for the given mailbox and server pair; the bool
         /// result comes straight from that call.
         /// </summary>
         public bool ReadIDHistory(string mailbox_name, string serverName, ref ArrayList OutID, ref ArrayList OutDateTime)
        {
             return XMLManager.ReadIDHistory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\MailDownloadHistory.xml", mailbox_name, serverName, ref OutID, ref OutDateTime);
        }
        
        
    }


    /// <summary>
    /// Loads every user mailbox entry from UserSettings.xml into parallel arrays, where index i in
    /// each array describes the same user row.
    /// </summary>
    public class GetUserSettings
    {
        /// <summary>
        /// The constructor argument is compared with this value, and only a match lets stored
        /// passwords be decrypted; otherwise passwords are returned empty.
        /// </summary>
        private string PermissionKey = "PERMISSION_KEY_PLACEHOLDER";
        /// <summary>
        /// Each array holds up to 5000 rows; the bulk reader fills rows 0 to HowManyUsers, and the
        /// single-user reader overwrites only row 0.
        /// </summary>
        private string[] recipient = new string[5000];
        private string[] mailbox_name = new string[5000];
        private string[] password = new string[5000];
        private string[] serverName = new string[5000];
        private string[] serverPort = new string[5000];
        private bool[] ssl = new bool[5000];
        private bool[] IgnoreInvalidCertificate = new bool[5000];
        private byte[] AuthenticationMode = new byte[5000];
        private bool[] enable = new bool[5000];
        private bool[] leaveMsgOnPOP3Server = new bool[5000];
        private int[] daysToLeaveOnServer = new int[5000];
        private int[] ConnectTimeOut = new int[5000];
        private byte[] AutoDetectRecipient = new byte[5000];
        private string[] CustomHeadersList = new string[5000];
        private string[] RoutingRecipient = new string[5000];
        private string[] RoutingRules = new string[5000];
        private bool[] ImapMode = new bool[5000];
        private string[] ImapFolder = new string[5000];

        /// <summary>
        /// Holds the index of the last loaded row, not a count: three users give 2, and an empty
        /// file gives -1.
        /// </summary>
        private int HowManyUsers = 0;
        
        private bool PermissionFlag = false;
        /// <summary>
        /// Set when any XMLManager read reports error code 3, and never cleared after the
        /// constructor resets it.
        /// </summary>
        private bool ExeptionDetectFlag = false;
        /// <summary>
        /// The position of each attribute name here is the column index used by the parsing in
        /// ReadUserSettings, so reordering it changes which field each column fills. Column 6 feeds
        /// AuthenticationMode, and column 11 carries both AutoDetectRecipient and the custom header
        /// list.
        /// </summary>
        private string[] GlobalUsersVoice = {"recipient", "mailbox_name", "password", "serverName", "serverPort", "ssl", "disableAPop", "enable", "leaveMsgOnPOP3Server", "daysToLeaveOnServer", "ConnectTimeOut", "AutoDetectRecipient", "RoutingRecipient", "RoutingRules"};
        /// <summary>
        /// Display labels returned by GetConfigurationVoice; they are not used when parsing the
        /// XML.
        /// </summary>
        private string[] GlobalConfigurationVoice = { "User Name", "POP3/IMAP4 Server Name", "Password", "Port", "Protocol", "A.D. Recipient", "Enable", "Authentication Mode", "Recipient Management", "Connection Time Out", "Days on the Server", "Custom Header", "IMAP Folder", "Scope" };



        /// <summary>
        /// The permission check must come before ReadUserSettings, because the password decryption
        /// there reads PermissionFlag.
        /// </summary>
        public GetUserSettings(string pPermissionKey)
        {
            if (pPermissionKey == PermissionKey) PermissionFlag = true;
            ExeptionDetectFlag = false;
            ReadUserSettings();
        }
            
        public bool GetExeptionDetectFlag
        {
            get{return ExeptionDetectFlag;}
        }


                /// <summary>
                /// These properties return the internal arrays themselves, so a caller that writes
                /// into a returned array changes this object's data.
                /// </summary>
                public string[] Getrecipient
                {
                    get{return recipient;}
                }

                public string[] Getmailbox_name
                {
                    get{return mailbox_name;}
                }

                public string[] Getpassword
                {
                    get{return password;}
                }

                public string[] GetserverName
                {
                    get{return serverName;}
                }

                public string[] GetserverPort
                {
                    get{return serverPort;}
                }
                
                public bool[] Getssl
                {
                    get{return ssl;}
                }
            
                public bool[] GetIgnoreInvalidCertificate
                {
                    get { return IgnoreInvalidCertificate; }
                }       
             
                public byte[] GetAuthenticationMode
                {
                    get { return AuthenticationMode; }
                }                   
                public bool[] Getenable
                {
                    get {return enable;}
                }

                public bool[] GetleaveMsgOnPOP3Server
                {
                    get{return leaveMsgOnPOP3Server;}
                }

                public int[] GetdaysToLeaveOnServer
                {
                    get{ return daysToLeaveOnServer;}
                }

                public int[] GetConnectTimeOut
                {
                    get { return ConnectTimeOut; }
                }
        
                public byte[] GetAutoDetectRecipient
                {
                    get { return AutoDetectRecipient; }
                }
                public string[] GetCustomHeadersList
                {
                    get { return CustomHeadersList; }
                }

                public string[] GetRoutingRecipient
                {
                    get{return RoutingRecipient;}
                }

                public string[] GetRoutingRules
                {
                    get{return RoutingRules;}
                }
                public bool[] GetImapMode
                {
                    get { return ImapMode; }
                }
                public string[] GetImapFolder
                {
                    get { return ImapFolder; }
                }          
                /// <summary>
                /// Callers should loop up to and including this value, since it is the last row
                /// index.
                /// </summary>
                public int GetHowManyUsers
                {
                    get{return HowManyUsers;}
                }   
	    public string[] GetConfigurationVoice()
        {
            return GlobalConfigurationVoice;
        }

        /// <summary>
        /// Reads each attribute column for all users, then converts the strings row by row into the
        /// typed arrays. The returned bool is true when the last attribute read reported a nonzero
        /// error code, so an error on an earlier column only shows through ExeptionDetectFlag.
        /// </summary>
        public bool ReadUserSettings()
        {
            ArrayList insideUsersSettings = new ArrayList();

            string[] myLocalUsersVoice = GlobalUsersVoice;
            byte ByteErrorResult = 0;
            
            // One row per user and one column per attribute name in GlobalUsersVoice.
            string[,] ResultUsersTable = new string[5000, myLocalUsersVoice.Count()];
            // Starts at the capacity and is lowered by any column that returns fewer than 5000
            // values, so the last such column decides how many rows are parsed.
            int RowCounter = 5000;


         //**********************************
         //Ctlrl part
         //         reading users's XML attributes

            for (int j = 0; j < myLocalUsersVoice.Count(); j++)
            {

                //reading users's XML attributes 
               insideUsersSettings = XMLManager.ReadNodeXml(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\UserSettings.xml", myLocalUsersVoice[j], out ByteErrorResult);

               // Error code 3 is kept in the flag; other codes only affect the return value when
               // they come from the last column.
               if (ByteErrorResult == 3) ExeptionDetectFlag = true;
              
               // For example, a column with 12 values sets RowCounter to 12, and HowManyUsers
               // later becomes 11.
               if (insideUsersSettings.Count < 5000) RowCounter = insideUsersSettings.Count;
 
                //copiing collected data in to the output array
               for (int i = 0; i < RowCounter; i++)
                {
                    // Fills column j of each row with the j-th value of that attribute, so rows
                    // line up only if XMLManager returns values in the same user order for every
                    // attribute.
                    ResultUsersTable[i, j] = insideUsersSettings[i].ToString();
                }

            }
        //***************** end ctrl part

            HowManyUsers = RowCounter - 1;
            
            
        //*****************
        //Parsing part
          
                //users properties parsing
         
                for (int i = 0; i <= HowManyUsers; i++)
                {

                    // An empty attribute leaves the array slot unchanged, which for a new object
                    // means null for strings and the default for value types.
                    if (ResultUsersTable[i, 0] != string.Empty) recipient[i] = ResultUsersTable[i, 0];
                    if (ResultUsersTable[i, 1] != string.Empty) mailbox_name[i] = ResultUsersTable[i, 1];
                    // Stored passwords are encrypted; without permission the slot is set to empty
                    // instead of being decrypted.
                    if (ResultUsersTable[i, 2] != string.Empty) { if (PermissionFlag == true)password[i] = Cripto.DecryptString(ResultUsersTable[i, 2]); else password[i] = string.Empty; }
                    
                    // A server value containing the "IMAP§" marker is split into mode, host and
                    // folder; any other value is a plain host name for POP3.
                    if (ResultUsersTable[i, 3] != string.Empty)
                    {
                        string[] temp = new string[3];
                       
                        serverName[i] = ResultUsersTable[i, 3];
                        if (serverName[i].Contains("IMAP§"))
                        {
                            // SplitParameters must return exactly three parts with "IMAP" first,
                            // for example IMAP, a host and a folder; anything else clears the
                            // server name.
                            temp = XMLManager.SplitParameters(serverName[i]);
                            if (temp.Count() == 3 && temp[0] == "IMAP")
                            {
                                ImapMode[i] = true;
                                serverName[i] = temp[1];
                                ImapFolder[i] = temp[2];
                            }
                            else serverName[i] = string.Empty;
                            
                        } else {ImapMode[i] = false;}
                    }
                    // The port stays a string here, while SetUserSettings takes it as an int and
                    // writes its string form.
                    if (ResultUsersTable[i, 4] != string.Empty) serverPort[i] = ResultUsersTable[i, 4];
                    // The ssl column comes in two formats: the words true or false, and a small
                    // number whose bits hold the flags.
                    if (ResultUsersTable[i, 5] != string.Empty)
                    { 
                        
                        // The word form sets only ssl and always clears IgnoreInvalidCertificate.
                        if ((ResultUsersTable[i, 5].ToLower() == "true") || (ResultUsersTable[i, 5].ToLower() == "false"))
                        {
                            //parsing old parameters for backward compatibility
                            try{ssl[i] = Convert.ToBoolean(ResultUsersTable[i, 5]);
                            IgnoreInvalidCertificate[i] = false;}
                            catch
                            {ssl[i] = false;IgnoreInvalidCertificate[i] = false;}
                        }
                        else
                        {
                         // In the numeric form bit 1 is IgnoreInvalidCertificate and bit 0 is ssl,
                         // matching how SetUserSettings packs them: "3" gives both true, "2" only
                         // ignore-certificate, "1" only ssl. A non-numeric value clears both.
                         try{
                                IgnoreInvalidCertificate[i] = Convert.ToBoolean(Convert.ToByte(ResultUsersTable[i, 5]) & 2);
                                ssl[i]= Convert.ToBoolean(Convert.ToByte(ResultUsersTable[i, 5]) & 1);}
                         catch
                            {IgnoreInvalidCertificate[i] = false;ssl[i] = false;}
                        }   
                    }
                    if (ResultUsersTable[i, 6] != string.Empty)
                    {
                        // The words true and false are mapped to 1 and 0 so that the byte
                        // conversion below accepts them; other values must already be a byte
                        // number, or the mode becomes 0.
                        if (ResultUsersTable[i, 6].ToLower() == "true") ResultUsersTable[i, 6] = "1";
                        else if (ResultUsersTable[i, 6].ToLower() == "false") ResultUsersTable[i, 6] = "0";
                        try{AuthenticationMode[i] = Convert.ToByte(ResultUsersTable[i, 6]);
                        }catch{AuthenticationMode[i] = 0;}
                    }
                    //enable
                    if (ResultUsersTable[i, 7] != string.Empty) { try{enable[i] = Convert.ToBoolean(ResultUsersTable[i, 7]);}catch{enable[i] = false;} }
                    //leaveMsgOnPOP3Server
                    if (ResultUsersTable[i, 8] != string.Empty) { try{leaveMsgOnPOP3Server[i] = Convert.ToBoolean(ResultUsersTable[i, 8]);}catch{leaveMsgOnPOP3Server[i] = false;} }
                    //daysToLeaveOnServer
                    if (ResultUsersTable[i, 9] != string.Empty){ try{daysToLeaveOnServer[i] = Convert.ToInt32(ResultUsersTable[i, 9]);} catch{daysToLeaveOnServer[i] = 0;}}
                    // Unparseable numbers for days or timeout fall back to 0 rather than leaving
                    // an earlier value.
                    if (ResultUsersTable[i, 10] != string.Empty) { try{ConnectTimeOut[i] = Convert.ToInt32(ResultUsersTable[i, 10]);}catch{ConnectTimeOut[i] = 0;} }


                    // Reset for every row, since the header list only comes from the
                    // AutoDetectRecipient column when it uses the comma form.
                    CustomHeadersList[i] = string.Empty;
                    // This column holds either the words true or false, or a digit optionally
                    // followed by a comma and a custom header list.
                    if (ResultUsersTable[i, 11] != string.Empty)
                    {
                        if (ResultUsersTable[i, 11].ToLower() == "false")
                        {
                            AutoDetectRecipient[i] = 0;
                        }
                        else if (ResultUsersTable[i, 11].ToLower() == "true")
                        {
                            AutoDetectRecipient[i] = 1;
                        }
                        else
                        {
                            // Only the first character is read as the mode, so "2,X-Header" gives
                            // mode 2; a non-digit first character gives 0.
                            try
                            {
                                AutoDetectRecipient[i] = Convert.ToByte(ResultUsersTable[i, 11].Substring(0, 1));
                            }
                            catch { AutoDetectRecipient[i] = 0; }

                            try
                            {
                                // Everything after the comma at position 1 becomes the header
                                // list, so "2,X-Header" gives "X-Header"; a value like "2" with no
                                // comma leaves the list empty.
                                if ((ResultUsersTable[i, 11].Length > 1) && (ResultUsersTable[i, 11].Substring(1, 1) == ","))
                                {
                                    CustomHeadersList[i] = ResultUsersTable[i, 11].Substring(2);
                                }
                            }
                            catch
                            { }
                        }
                    }

                    // Routing values are copied as stored; the try blocks only wrap plain
                    // assignments.
                    if (ResultUsersTable[i, 12] != string.Empty) {try{RoutingRecipient[i] = ResultUsersTable[i, 12];} catch{RoutingRecipient[i] = string.Empty;}}
                    if (ResultUsersTable[i, 13] != string.Empty) { try { RoutingRules[i] = ResultUsersTable[i, 13]; } catch { RoutingRules[i] = string.Empty; } } 
                
                }
                // parsing complete
                //************************
            
             
            return Convert.ToBoolean(ByteErrorResult);
        }

 /// <summary>
 /// Loads the single user entry at the given index into row 0 of the arrays, replacing whatever the
 /// bulk read put there, and returns true when the last attribute read reported a nonzero error
 /// code.
 /// </summary>
 public bool ReadUserSettings(int index)
        {
            // Only string fields and the IMAP folder are reset before reading; bool, byte and int
            // slots keep their earlier values when the matching attribute is empty.
            recipient[0] = string.Empty;
            mailbox_name[0] = string.Empty;
            password[0] = string.Empty;
            serverName[0] = string.Empty;
            serverPort[0] = string.Empty;
            RoutingRecipient[0] = string.Empty;
            RoutingRules[0] = string.Empty;
            // Default folder used when the server value does not carry an IMAP folder.
            ImapFolder[0] = "Inbox";




           // Must keep the same order as GlobalUsersVoice, because the parsing below uses the same
           // column numbers.
           string[] UserSettings = {"recipient", "mailbox_name", "password", "serverName", "serverPort", "ssl", "disableAPop", "enable","leaveMsgOnPOP3Server","daysToLeaveOnServer","ConnectTimeOut", "AutoDetectRecipient","RoutingRecipient","RoutingRules"};

	    byte ByteErrorResult = 0;
        // Sized for the 14 attribute names above.
        string[] OutputUserSettings = new string[14];

            for (int i = 0; i < UserSettings.Count(); i++)
	        {
                // This overload takes an index and returns one string instead of a list for all
                // users.
                OutputUserSettings[i] = XMLManager.ReadNodeXml(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\UserSettings.xml", UserSettings[i], out ByteErrorResult,index);
                if (ByteErrorResult == 3) ExeptionDetectFlag = true;
	        }


            if (OutputUserSettings[0] != string.Empty) recipient[0] = OutputUserSettings[0];
            if (OutputUserSettings[1] != string.Empty) mailbox_name[0] = OutputUserSettings[1];
            // Unlike the bulk reader, a missing permission leaves the password as the empty string
            // set above rather than assigning it again.
            if (OutputUserSettings[2] != string.Empty) { if (PermissionFlag == true) password[0] = Cripto.DecryptString(OutputUserSettings[2]); }
            
            if (OutputUserSettings[3] != string.Empty)
            {
                string[] temp = new string[3];

                serverName[0] = OutputUserSettings[3];
                // Same IMAP split rule as the bulk reader: three parts with "IMAP" first,
                // otherwise the server name is cleared.
                if (serverName[0].Contains("IMAP§"))
                {
                    temp = XMLManager.SplitParameters(serverName[0]);
                    if (temp.Count() == 3 && temp[0] == "IMAP")
                    {
                        ImapMode[0] = true;
                        serverName[0] = temp[1];
                        ImapFolder[0] = temp[2];
                    }
                    else serverName[0] = string.Empty;
                }
                else { ImapMode[0] = false; }
            }
            if (OutputUserSettings[4] != string.Empty) serverPort[0] = OutputUserSettings[4];
            // Same two formats as the bulk reader: legacy true or false, or bit 0 for ssl and bit
            // 1 for ignoring invalid certificates.
            if (OutputUserSettings[5] != string.Empty)
            {

                if ((OutputUserSettings[5].ToLower() == "true") || (OutputUserSettings[5].ToLower() == "false"))
                {
                    //parsing old parameters for backward compatibility
                    try{
                        ssl[0] = Convert.ToBoolean(OutputUserSettings[5]);
                        IgnoreInvalidCertificate[0] = false;
                    }
                    catch
                    {
                        ssl[0] = false;
                        IgnoreInvalidCertificate[0] = false;
                    }
                }
                else
                {
                    try{
                        IgnoreInvalidCertificate[0] = Convert.ToBoolean(Convert.ToByte(OutputUserSettings[5]) & 2);
                        ssl[0] = Convert.ToBoolean(Convert.ToByte(OutputUserSettings[5]) & 1);
                    }
                    catch
                    {
                        IgnoreInvalidCertificate[0] = false;
                        ssl[0] = false;
                    }
                }
            }
            // true and false become 1 and 0 before the byte conversion; anything that is not a
            // byte number gives mode 0.
            if (OutputUserSettings[6] != string.Empty)
            {
                if (OutputUserSettings[6].ToLower() == "true") OutputUserSettings[6] = "1";
                else if (OutputUserSettings[6].ToLower() == "false") OutputUserSettings[6] = "0";
                try
                {
                    AuthenticationMode[0] = Convert.ToByte(OutputUserSettings[6]);
                }
                catch { AuthenticationMode[0] = 0; }
            }
            //enable
            if (OutputUserSettings[7] != string.Empty) { try { enable[0] = Convert.ToBoolean(OutputUserSettings[7]); } catch { enable[0] = false; } }
            //leaveMsgOnPOP3Server
            if (OutputUserSettings[8] != string.Empty) { try { leaveMsgOnPOP3Server[0] = Convert.ToBoolean(OutputUserSettings[8]); } catch { leaveMsgOnPOP3Server[0] = false; } }
            //daysToLeaveOnServer
            if (OutputUserSettings[9] != string.Empty) { try { daysToLeaveOnServer[0] = Convert.ToInt32(OutputUserSettings[9]); } catch { daysToLeaveOnServer[0] = 0; } }
            if (OutputUserSettings[10] != string.Empty) { try { ConnectTimeOut[0] = Convert.ToInt32(OutputUserSettings[10]); } catch { ConnectTimeOut[0] = 0; } }

            // Cleared first so that a value without the comma form leaves no header list from an
            // earlier read.
            CustomHeadersList[0] = string.Empty;
            if (OutputUserSettings[11] != string.Empty)
            {
                if (OutputUserSettings[11].ToLower() == "false")
                {
                    AutoDetectRecipient[0] = 0;
                }
                else if (OutputUserSettings[11].ToLower() == "true")
                {
                    AutoDetectRecipient[0] = 1;
                }
                else
                {
                    try
                    {
                        // For example "1,X-A,X-B" gives mode 1 here and the header list "X-A,X-B"
                        // below.
                        AutoDetectRecipient[0] = Convert.ToByte(OutputUserSettings[11].Substring(0, 1));
                    }
                    catch { AutoDetectRecipient[0] = 0; }

                    try
                    {
                        if ((OutputUserSettings[11].Length > 1) && (OutputUserSettings[11].Substring(1, 1) == ","))
                        {
                            CustomHeadersList[0] = OutputUserSettings[11].Substring(2);
                        }
                    }
                    catch
                    { }
                }
            }

            if (OutputUserSettings[12] != string.Empty) 
                {
                    try
                    {RoutingRecipient[0] = OutputUserSettings[12];} 
                    catch
                    {RoutingRecipient[0] = string.Empty;  }
                }
            if (OutputUserSettings[13] != string.Empty) 
                {
                    try{RoutingRules[0] = OutputUserSettings[13]; } 
                    catch{ RoutingRules[0] = string.Empty;  } 
                }
	
	   // Reflects only the error code of the last attribute read in the loop.
	   return Convert.ToBoolean(ByteErrorResult);
        }


    }

    /// <summary>
    /// Same history format as MailHistory, but stored in FailureHistory.xml, and without a clear
    /// method.
    /// </summary>
    public class MailWrongHistory
    {
        public MailWrongHistory()
        {
        }
        
        public bool WriteHistory(string mailbox_name, string serverName, ArrayList messageID, ArrayList Dtime)
        {
            return XMLManager.AppendHistory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\FailureHistory.xml", mailbox_name, serverName, messageID, Dtime);
        }

        public bool ReadIDHistory(string mailbox_name, string serverName, ref ArrayList OutID, ref ArrayList OutDateTime)
        {
            return XMLManager.ReadIDHistory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\FailureHistory.xml", mailbox_name, serverName, ref OutID, ref OutDateTime);
        }

    }

    /// <summary>
    /// Writes user entries into UserSettings.xml in the string forms that GetUserSettings parses
    /// back.
    /// </summary>
    public class SetUserSettings
    {
        /// <summary>
        /// Plain stored values exposed through the MEM properties; no method in this class reads
        /// them.
        /// </summary>
        private string MEMmailbox_name = string.Empty;
        private string MEMserverName = string.Empty;

        public SetUserSettings()
        {
        }

        public string MEMMailboxName
        {
            get { return MEMmailbox_name; }
            set { MEMmailbox_name = value; }
        }

        public string MEMServerName
        {
            get { return MEMserverName; }
            set { MEMserverName = value; }
        }

        /// <summary>
        /// Prepares the values and appends a new user entry; the header list and the packed flags
        /// follow the formats GetUserSettings expects.
        /// </summary>
        public bool AppendUserSettings(string recipient, string mailbox_name, string password, string serverName, int serverPort, bool ssl, bool IgnoreInvalidCertificate, byte AuthenticationMode, bool enable, bool leaveMsgOnPOP3Server, int daysToLeaveOnServer, int ConnectTimeOut, byte AutoDetectRecipient, string CustomHeaderList, string RoutingRecipient, string RoutingRules, Boolean ImapMode,string ImapFolder)
        {
            // A header list that is blank or contains an empty item between commas is stored as
            // empty.
            CustomHeaderList = CheckStringIntegrity(CustomHeaderList);
            // The password is stored encrypted, and GetUserSettings decrypts it only when its
            // permission check passes.
            password = Cripto.EncryptString(password);
            // Packs the two flags as IgnoreInvalidCertificate times 2 plus ssl: ssl alone gives
            // "1", both give "3", neither gives "0".
            string sslFlags = (Convert.ToByte(IgnoreInvalidCertificate) * 2 + Convert.ToByte(ssl)).ToString();
            // AutoDetectRecipient and the header list are passed separately here, while the reader
            // expects them combined in one attribute as digit, comma, list.
            return XMLManager.AppendUserXML(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\UserSettings.xml", recipient, mailbox_name, password, serverName, serverPort.ToString(), sslFlags, AuthenticationMode.ToString(), enable.ToString(), leaveMsgOnPOP3Server.ToString(), daysToLeaveOnServer.ToString(), ConnectTimeOut.ToString(), AutoDetectRecipient.ToString(), CustomHeaderList, RoutingRecipient, RoutingRules, ImapMode, ImapFolder);
        }

        /// <summary>
        /// The entry is found by the pair of mailbox name and server name.
        /// </summary>
        public bool DeleteUserSettings(string mailbox_name, string serverName)
        {
            return XMLManager.RemoveOrUpdateXml(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\UserSettings.xml", "mailbox_name", mailbox_name, "serverName", serverName);
        }

        /// <summary>
        /// OldKeyMBN and OldKeySN locate the existing entry by its old mailbox and server names, so
        /// both can change in the same call.
        /// </summary>
        public bool UpdateUserSettings(string OldKeyMBN, string OldKeySN, string recipient, string mailbox_name, string password, string serverName, int serverPort, bool ssl, bool IgnoreInvalidCertificate, byte AuthenticationMode, bool enable, bool leaveMsgOnPOP3Server, int daysToLeaveOnServer, int ConnectTimeOut, byte AutoDetectRecipient, string CustomHeaderList, string RoutingRecipient, string RoutingRules, Boolean ImapMode,string ImapFolder)
        {
            CustomHeaderList = CheckStringIntegrity(CustomHeaderList);
            password = Cripto.EncryptString(password);
            string sslFlags = (Convert.ToByte(IgnoreInvalidCertificate) * 2 + Convert.ToByte(ssl)).ToString();
            // The final true selects update mode in XMLManager.RemoveOrUpdateXml, unlike the false
            // passed by EnableUserSettings.
            return XMLManager.RemoveOrUpdateXml(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\UserSettings.xml", OldKeyMBN, OldKeySN, recipient, mailbox_name, password, serverName, serverPort.ToString(), sslFlags, AuthenticationMode.ToString(), enable.ToString(), leaveMsgOnPOP3Server.ToString(), daysToLeaveOnServer.ToString(), ConnectTimeOut.ToString(), AutoDetectRecipient.ToString(), CustomHeaderList, RoutingRecipient, RoutingRules, ImapMode, ImapFolder, true);
        }

        /// <summary>
        /// Changes only the enable flag of the entry located by mailbox and server name.
        /// </summary>
        public bool EnableUserSettings(string mailbox_name, string serverName, bool enable)
        {
            // All other fields are passed as empty strings and the last argument is false; how
            // these are treated is decided inside RemoveOrUpdateXml.
            return XMLManager.RemoveOrUpdateXml(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\UserSettings.xml", mailbox_name, serverName, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, enable.ToString(), string.Empty,string.Empty,string.Empty,string.Empty, string.Empty,string.Empty, string.Empty, true, string.Empty, false);
        }

        /// <summary>
        /// Asks XMLManager to bring UserSettings.xml up to date with a ConnectTimeOut attribute
        /// whose default is "0", and returns its byte status.
        /// </summary>
        public byte UpdateTo3XVersion()
        {
            return XMLManager.UpDateDataBase(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\UserSettings.xml" , "ConnectTimeOut", "0");
        }

        /// <summary>
        /// Returns an empty string for a blank header list or one with an empty item, otherwise the
        /// input unchanged.
        /// </summary>
        private string CheckStringIntegrity(string InputStrI)
        {
            bool ResultState = true;

            // ResultState stays true only if every character is a space, so "" and "   " both
            // count as blank.
            foreach (char si in InputStrI)
            {
                //checkintegrity
                // check EmptyFields
                if (si != ' ') ResultState = false;
            }
            // For example "X-A,X-B" is kept, while "X-A,,X-B" and "  " become empty.
            if ((ResultState == true) || (InputStrI.Contains(",,"))) return string.Empty;
            else return InputStrI;
        }
    }
    /// <summary>
    /// Loads application settings from AppSettings.xml and, when a customer detail is given,
    /// activation data from Activation.xml, creating either file with defaults if the read reports
    /// it missing.
    /// </summary>
    public class GetConfiguration
    {
                /// <summary>
                /// These initial values are the defaults written when AppSettings.xml has to be
                /// created and kept when a stored value cannot be parsed.
                /// </summary>
                private int maxConnections = 5;
                private int interval = 15;
                private string exchangeServer = "localhost";
                private string smtpPort = "25";
                private bool smtpSsl = false;
                private bool SMTPDeleteUnableMessage = false;
                private bool SendServiceMail = false;
                private string ServiceMailTO = string.Empty;
                private bool EnableEventLog = false;


                //Activation part
                private string ProductId = string.Empty;
                /// <summary>
                /// Fallback start date, one year before construction, used when no valid date is
                /// stored.
                /// </summary>
                private DateTime TrialStartDate = DateTime.Now.AddYears(-1);
                private string CustomerOrderDetail = string.Empty;
                /// <summary>
                /// Default code, also written encrypted into a newly created Activation.xml.
                /// </summary>
                private string ActivationCode = "00000-00000-00000-00000-00000";

                /// <summary>
                /// Parsed from the ischanged setting; the value written as "TRUE" by ReadActivation
                /// sets this flag on a later read.
                /// </summary>
                private bool IsChanged = false;
                /// <summary>
                /// True only when the stored ischanged value contains the upper-case word TRUE, and
                /// it controls the start date that ReadActivation writes.
                /// </summary>
                private bool IsActivatorInstalled =false;

                /// <summary>
                /// Set when any XMLManager read reports error code 3.
                /// </summary>
                private bool ExeptionDetectFlag = false;
 
     //***************************
            public GetConfiguration(string CustomerOrderDetail)
           {
                ExeptionDetectFlag = false;
                // ReadConfiguration must run before ReadActivation, since it sets
                // IsActivatorInstalled.
                ReadConfiguration();
                ReadActivation(CustomerOrderDetail);
            }

            public GetConfiguration()
            {
                // This constructor skips the activation data, so the activation properties keep
                // their initial values.
                ExeptionDetectFlag = false;
                ReadConfiguration();
            }
      //******************************
 
    
                public bool GetExeptionDetectFlag
                {
                    // Covers errors from both settings files read by the constructors.
                    get{return ExeptionDetectFlag;}
                }

                public int GetmaxConnections
                {
                get {return maxConnections;}
                }
                public int Getinterval
                {
                    get {return interval;}
                }
                public string GetexchangeServer
                {
                    get{return exchangeServer;}
                }
                public string GetsmtpPort
                {
                    get{return smtpPort;}
                }
                public bool GetsmtpSsl
                {
                    get{return smtpSsl;}
                }
                public bool GetSMTPDeleteUnableMessage
                {
                    get { return SMTPDeleteUnableMessage; }
                }
                public bool GetSendServiceMail
                {
                    get { return SendServiceMail; }
                }
                public string GetServiceMailTO
                {
                    get { return ServiceMailTO; }
                }
                public bool GetEnableEventLog
                {
                    get { return EnableEventLog; }
                }
                /// <summary>
                /// Mirrors the ischanged setting, true when its value contains the word true in any
                /// case.
                /// </summary>
                public bool GetIsChanged
                {
                    get { return IsChanged; }
                }

        // Activation part
                public string GetProductId
                {
                    get { return ProductId; }
                }
                /// <summary>
                /// Either the decrypted stored date or the fallback of one year before
                /// construction.
                /// </summary>
                public DateTime GetTrialStartDate
                {
                    get { return TrialStartDate; }
                }
                public string GetCustomerOrderDetail
                {
                    get { return CustomerOrderDetail; }
                }
                public string GetActivationCode
                {
                    get { return ActivationCode; }
                }
 

            //***********************************************************
            public byte ReadConfiguration()
            {
                // Holds one string per property in myProperties, filled by the read loop and then
                // parsed into the fields.
                string[] PropertiesArray = new string[10];
                ArrayList Answ = new ArrayList();
                byte ByteErrorResult = 0;


                // The index of each name is the PropertiesArray index parsed below.
                string[] myProperties = {"maxConnections", "interval", "exchangeServer", "smtpPort", "smtpSsl", "SMTPDeleteUnableMessage", "SendServiceMail", "ServiceMailTO", "ischanged"};

                for (int j = 0; j < myProperties.Count(); j++)
                {
                    // Each property is read by name and only its first returned value is used.
                    Answ = XMLManager.ReadNodeXml(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\AppSettings.xml", myProperties[j], out ByteErrorResult);
                    // Codes 1 and 2 are treated as a missing file and code 3 as an exception;
                    // after the loop the return value is the code from the last property read.
                    switch (ByteErrorResult)
                    {
                        // Assumes the read returned at least one value when the code is 0.
                        case 0:
                            { PropertiesArray[j] = Answ[0].ToString(); break; }
                        // Writes a new settings file from the current field values, which are
                        // still the defaults because parsing happens only after this loop. This
                        // runs for each property read that reports code 1 or 2.
                        case 1:
                        case 2:
                        {
                            //file not found
                            //creating with default parameters
                            PropertiesArray[j] = string.Empty;
                            // Packs two flags as EnableEventLog times 2 plus SendServiceMail, the
                            // same layout the SendServiceMail parsing below unpacks.
                            int ConfigurationFlags = Convert.ToByte(EnableEventLog) * 2 + Convert.ToByte(SendServiceMail);
                            
                            XMLManager.CreateConfigurationXML(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\AppSettings.xml", maxConnections, interval, exchangeServer, smtpPort, smtpSsl, SMTPDeleteUnableMessage, (byte)ConfigurationFlags, ServiceMailTO);

                            break;
                        }
                        // The value is left empty so its field keeps the default.
                        case 3:
                        {ExeptionDetectFlag = true; PropertiesArray[j] = string.Empty; break;}
                    }
                }
                

                //Max Connections
                if (PropertiesArray[0] != string.Empty)
                {
                    // Unparseable numbers leave the default, for example 5 connections or an
                    // interval of 15.
                    try
                    {maxConnections = Convert.ToInt32(PropertiesArray[0]);}
                    catch
                    {}
                }
                    //Interval
                if (PropertiesArray[1] != string.Empty)
                {
                    try
                    {interval = Convert.ToInt32(PropertiesArray[1]);}
                    catch
                    {}
                }
                    //ExchangeServer
                    if (PropertiesArray[2] != string.Empty) exchangeServer = PropertiesArray[2];
                    //SMTPPort
                    if (PropertiesArray[3] != string.Empty) smtpPort = PropertiesArray[3];
                    //SSL
                    if (PropertiesArray[4] != string.Empty)
                    {
                        // Convert.ToBoolean accepts only true or false text here; anything else
                        // keeps false.
                        try
                        {smtpSsl = Convert.ToBoolean(PropertiesArray[4]);}
                        catch
                        {}
                    }
                    //SMTPDeleteUnableMessage
                    if (PropertiesArray[5] != string.Empty)
                    {
                        try { SMTPDeleteUnableMessage = Convert.ToBoolean(PropertiesArray[5]); }
                        catch { }
                    }
                    //SendServiceMail
                    if (PropertiesArray[6] != string.Empty)
                    {
                        // Accepts either the word true or the packed number, where bit 0 enables
                        // service mail and any value above 1 enables the event log: "3" sets both,
                        // "2" only the event log.
                        if (PropertiesArray[6].ToLower() == "true") SendServiceMail = true;
                        else
                        {
                            // The word false fails the byte conversion and leaves both flags at
                            // their defaults.
                            try
                            {
                                SendServiceMail = Convert.ToBoolean(Convert.ToByte(PropertiesArray[6]) & 1);
                                EnableEventLog = (Convert.ToByte(PropertiesArray[6]) > 1);
                            }
                            catch { }

                        }
                    }

                    //ServiceMailTO
                    if (PropertiesArray[7] != string.Empty) ServiceMailTO = PropertiesArray[7];
                    //ischanged
                    if (PropertiesArray[8] != string.Empty)
                    {
                        try
                        {
                            // A case-insensitive match, so "True" and "TRUE" both mark the
                            // configuration as changed.
                            IsChanged = ((PropertiesArray[8]).ToLower().Contains("true"));
                            // A case-sensitive match: only the upper-case "TRUE" sets this flag.
                            IsActivatorInstalled = (PropertiesArray[8]).Contains("TRUE");
                        }
                        catch 
                        {}
                    } 

                  
                // Only the code from the last property read is returned.
                return ByteErrorResult;
            }
      //********* End ReadConfiguration
            public byte ReadActivation(string PCustomerOrderDetail)
            {
                // Holds the four activation values, still encrypted except the product id.
                string[] PropertiesArray = new string[4];
                ArrayList Answ = new ArrayList();
                byte ByteErrorResult = 0;
                DateTime TempDateTime;
                string TempString;

                // ProductId is stored in plain text; the other three are stored encrypted.
                string[] myProperties = { "ProductId", "TrialStartDate", "CustomerOrderDetail", "ActivationCode" };
                
                for (int j = 0; j < myProperties.Count(); j++)
                {
                    // Every property is read from Activation.xml, and a code of 1 or 2 on any read
                    // recreates the file.
                    Answ = XMLManager.ReadNodeXml(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\Activation.xml", myProperties[j], out ByteErrorResult);
                    switch (ByteErrorResult)
                    {
                        // Assumes at least one value came back when the code is 0.
                        case 0:
                            { PropertiesArray[j] = Answ[0].ToString(); break; }
                        // The new file gets the product id, the start date with a "§§" marker, the
                        // customer detail passed in and the current activation code, each value
                        // after the id encrypted.
                        case 1:
                        case 2:
                            {
                                //file not found
                                //creating with default parameters

                                TempDateTime = DateTime.Now;

                                // With IsActivatorInstalled set, the written start date is a year
                                // in the past; otherwise today's date is used and ischanged in
                                // AppSettings.xml is set to "TRUE", which sets
                                // IsActivatorInstalled on a later ReadConfiguration.
                                if (IsActivatorInstalled == true)
                                    TempDateTime = DateTime.Now.AddYears(-1);
                                else
                                    XMLManager.UpdateXml(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\AppSettings.xml", "changedflag", "ischanged", "TRUE");

                                // Leaves this property's field at its initial value for this run.
                                PropertiesArray[j] = string.Empty;
                                XMLManager.CreateActivationXML(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\Activation.xml", "POP3conneX", Cripto.EncryptString(TempDateTime.ToString() + "§§"), Cripto.EncryptString(PCustomerOrderDetail), Cripto.EncryptString(ActivationCode));


                                break;
                            }
                        // The value is left unset, and only the flag records the error.
                        case 3:
                            { ExeptionDetectFlag = true; break; }
                    }
                }


                //ProductId
                if (PropertiesArray[0] != string.Empty)
                {
                    try
                    { ProductId = PropertiesArray[0]; }
                    catch
                    { }
                }
                //TrialStartDate
                if (PropertiesArray[1] != string.Empty)
                {
                    // The decrypted date must contain the "§§" marker written with it; without the
                    // marker, the start date is set to one year before now.
                    try
                    {

                        TempString = Cripto.DecryptString(PropertiesArray[1]);
                        if (TempString.Contains("§§"))
                        {
                            TempString = TempString.Replace("§§",string.Empty);
                            // The text was written with DateTime.ToString, so it is parsed with
                            // the current culture; a failed parse keeps the fallback date.
                            TrialStartDate = Convert.ToDateTime(TempString);
                        }
                        else
                            TrialStartDate = DateTime.Now.AddYears(-1); 
                    
                    }
                    catch
                    { }
                }

                //CustomerOrderDetail
                if (PropertiesArray[2] != string.Empty)
                {
                    // Decryption failures leave the initial empty value.
                    try
                    {CustomerOrderDetail = Cripto.DecryptString(PropertiesArray[2]);}
                    catch
                    {}
                }

                //ActivationCode
                if (PropertiesArray[3] != string.Empty)
                {
                    // A failed decryption keeps the default activation code.
                    try
                    {ActivationCode = Cripto.DecryptString(PropertiesArray[3]);}
                    catch
                    {}
                }
 

                // Returns the code of the last property read, not of every read.
                return ByteErrorResult;
            }
      //********* End ReadActivation



    public ArrayList ReadHoursConfiguration()
    {
        ArrayList ResultItems = new ArrayList();
        // An XPath union that selects every attribute of the hourPlanner node together with its
        // text content.
        string ConfigurationPath = "/AppSettings/schedule/hourPlanner/@* | /AppSettings/schedule/hourPlanner/text()";
        // The list built above is replaced by the one XMLManager returns.
        ResultItems = XMLManager.GetNodeAttributeXml(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VELTADOR\\POP3 conneX Exchange Connector\\AppSettings.xml", ConfigurationPath);
        
        // Items come back in the order the XPath query yields them, with no parsing into hours.
        return ResultItems;
    }
    }
}
