namespace ExchangeConnectorSettings {
    using System;
    using System.Collections;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.IO;
    partial class XMLManager {

        /// <summary>
        ///   This procedure takes the path and XMLfile name aswell as 4 elements to be stored or created if doesn't exist
        ///   in order to write the HistoryData.
        /// </summary>
        /// <param name="XMLPathFile"> A string containing the path for the XML file </param>
        /// <param name="mailbox_name"> A string containing the user file </param>
        /// <param name="serverName"> A string containing the serverName file </param>
        /// <param name="InID"> An ArrayList containing the ID located </param>
        /// <param name="InDateTime"> An ArrayList containing the DateTime of the messages located </param>
        /// <returns>always true</returns>
        public static bool AppendHistory(string XMLPathFile, string mailbox_name, string serverName, ArrayList InID, ArrayList InDateTime) {
            // Appends one message element per InID entry under the maildownloadHistory root,
            // pairing InID[i] with InDateTime[i], so InDateTime needs at least as many entries as
            // InID. The result is true on every path, including when nothing was written, so it
            // cannot tell the caller whether the write happened.
            bool RetFunc = true;                                    // result flag                       
            try{                                                    // try to  load the file to check if it exist in order to create it                
                XmlDocument doc = new XmlDocument();                // creates document              
                doc.XmlResolver = null;                             // no external entities 
                // if the file couln't be open a filenot found exception is thrown in order to create the file 
                try {
                    // Only a missing file leads to creation below. A missing directory or
                    // malformed XML goes to the outer catch, and the history file is left as it
                    // was.
                    doc.Load(XMLPathFile);
                }
                catch (System.IO.FileNotFoundException) {
                // since the file is new it creates it                
                XmlTextWriter Hiscon = new XmlTextWriter(XMLPathFile, Encoding.UTF8);   //Creates a XML Write file
                Hiscon.Formatting = Formatting.Indented;                                // writes the xml terms 
                Hiscon.WriteProcessingInstruction("xml", "version='1.0' " + "encoding='UTF-8'");
                Hiscon.WriteStartElement("maildownloadHistory");
                // Closing the writer completes the open root element, so the reload below sees an
                // empty maildownloadHistory root.
                Hiscon.Close();
                doc.Load(XMLPathFile);                              // loads dthe new XML Document
                }
                
                // writes the history elements 
                XmlNode historyNode;
                XmlElement messageMatrix;
                XmlAttribute Attrr;                
                for (int i = 0; i < InID.Count; i++) {
                    // New entries go after the last child, so the file keeps insertion order.
                    historyNode = doc.SelectSingleNode("//maildownloadHistory");
                    messageMatrix = doc.CreateElement("message");
                    Attrr = doc.CreateAttribute("id");
                    Attrr.Value = InID[i].ToString();
                    messageMatrix.Attributes.Append(Attrr);
                    Attrr = doc.CreateAttribute("user");
                    // The user key is "mailbox:server". ReadIDHistory and ClearHistory match on
                    // this exact text; for example, mailbox "bob" on server "h1" is stored as
                    // "bob:h1".
                    Attrr.Value = mailbox_name + ":" + serverName;
                    messageMatrix.Attributes.Append(Attrr);
                    Attrr = doc.CreateAttribute("datetime");
                    Attrr.Value = InDateTime[i].ToString();
                    messageMatrix.Attributes.Append(Attrr);
                    historyNode.InsertAfter(messageMatrix, historyNode.LastChild);
                }
                // Saving happens once, after the loop, so an exception on any entry leaves the
                // file untouched.
                doc.Save(XMLPathFile);
                doc = null;
            }
            catch{    // in case of any error the history is not written               
                return RetFunc; 
            }
            return RetFunc;
        }        

        /// <summary>
        ///   This procedure takes the path and XMLfile name aswell as the mailbox and the server name to 
        ///   inserts in 2 arrays all the messages on that specific account 
        /// </summary>
        /// <param name="XMLPathFile"> A string containing the path for the XML file </param>        
        /// <param name="mailbox_name"> A string to search for the mailbox account </param>
        /// <param name="serverName"> A string to search for the mailbox account  </param>
        /// <param name="OutID"> An outparameter where the content of the function in this case the array of id's is retured  </param>
        /// <param name="OutDateTime"> An out paramter with the array where the function returns the date  </param>
        /// <returns>true if succesfull, returns false if it fails</returns>
        public static bool ReadIDHistory(string XMLPathFile, string mailbox_name, string serverName, ref ArrayList OutID,ref ArrayList OutDateTime) {
            // Adds matching id and datetime values to the caller's lists without clearing them
            // first. The two lists grow in step, one pair per message whose user attribute equals
            // "mailbox:server". On failure it returns false, and the lists may already hold some
            // entries.
            bool RetFunc = true;                                                                // starts as sucessfull                 
            try {
                XmlDocument doc = new XmlDocument();                                            // creates XML document object 
                XmlTextReader tr = new XmlTextReader(XMLPathFile);                              // creates XML reader object 
                tr.XmlResolver = null;                                                          // no external entities 
                doc.Load(tr);                                                                   // load XML 

                string serchVoice = @"/maildownloadHistory/message";                            // creates the search criteria in the XML 
                XmlNodeList list = doc.SelectNodes(serchVoice);                                 // selects the node using the search criteria 
                
                // iterates trough the nodes            
                foreach (XmlNode nodo in list) {
                    // if the node has the same value as the criteria the id and datetime is added to the list
                    if (nodo.Attributes["user"].Value == mailbox_name + ":" + serverName) {
                        OutID.Add(nodo.Attributes["id"].Value);
                        OutDateTime.Add(nodo.Attributes["datetime"].Value);
                    }
                }
                
                tr.Close();     // closes and disposes 
                tr = null;                
            } catch {           // if any exception error returns false                
                RetFunc = false;
            }

            return RetFunc;     // returns 
        }

        /// <summary>
        ///   This procedure takes the path and XMLfile name aswell as the list of Clear History 
        ///   in order to clean the XML elements and avoid an overflow in the XML file 
        /// </summary>
        /// <param name="XMLPathFile"> A string containing the path for the XML file </param>        
        /// <param name="UserList"> A string list containing the rules for the deployment of the history content    </param>        
        /// <returns>true if succesfull, returns false if it fails</returns>
        public static bool ClearHistory(string XMLPathFile, ArrayList UserList) {
            // Each UserList entry is a '§'-separated rule: [0] the "mailbox:server" key, [1]
            // "true" to allow expiry, [2] the days to keep, [3] whether the date check applies.
            // Messages whose user matches no rule are removed. Matched messages are removed only
            // when expired. The file is saved only if something was removed.
            bool RetFunc = true;    // defines as flag for success

            string[] splitDT = new string[4];   // splitted list for the datetime results retrieved 
            try {
                XmlDocument doc;                // xml document object 
                doc = new XmlDocument();        // implements xml document object 
                doc.XmlResolver = null;         // no external entities 
                doc.Load(XMLPathFile);          // load file 

                string serchVoice = @"/maildownloadHistory/message";                    // search criteria 
                XmlNodeList list = doc.SelectNodes(serchVoice);                         // list of nodes 
                bool Flagslave = false;                                                 // flag

                // iterate trough the nodes           
                foreach (XmlNode nodo in list) {   
                    bool itercont = false;                                              // iterconttest variable                 
                    string valor = nodo.Attributes["user"].Value;                       //attribute name variable               
                    
                    // clean the UserList 
                    for (int i = 0; i < UserList.Count; i++) {     // iterates trough the user list                        
                        splitDT = SplitParameters(UserList[i].ToString());  // split values                                                     
                        
                        // checks if the values are bool                        
                        bool isDate;                                            // falg for date 
                        try {                            
                            // A missing or non-boolean fourth field counts as true, so a rule with
                            // only three fields still gets the date check.
                            isDate = Convert.ToBoolean(splitDT[3]);             //try to convert                           
                        }
                        catch {                                                 //if fails is true                            
                            isDate = true;
                        }
                        
                        // if the attribute match the value of the node given enters                        
                        if (valor == splitDT[0]) { 
                            itercont = true;
                
                            // if the node is the date ignored the node with this flag                 
                            if (isDate) {   
                                // gets the days amount, 0 if it is not a number 
                                int days;
                                try {
                                    days = Convert.ToInt32(splitDT[2]);
                                }
                                catch {
                                    // A non-numeric days value turns off expiry for that rule,
                                    // because days must be above 0.
                                    days = 0;
                                }
                                // checks if the flag for delete is true and if the days amount is bigger than 0  
                                if ((splitDT[1].ToLower() == "true") && (days > 0)) {
                                    DateTime dtx = DateTime.Now;
                                    // gets the date for revision                                     
                                    DateTime dtVerifil;                                    
                                    try {
                                        // Worked example: a message stamped at time T with days =
                                        // 3 is removed once now is later than T + 24 h + 3 days,
                                        // that is, T + 4 days.
                                        dtVerifil = Convert.ToDateTime(nodo.Attributes["datetime"].Value).AddHours(24);
                                    }
                                    catch {
                                        // An unparseable datetime is treated as now + 24 h, so it
                                        // is never past the limit and the message is kept.
                                        dtVerifil = DateTime.Now.AddHours(24);
                                    }                                    
                                    if (dtVerifil.AddDays(days).CompareTo(dtx) < 0){ //The < 0  dt < dtVerifil	Dt is less than dtVerifil
                                            // if the message has pased the datetime is removed ...                    
                                            nodo.ParentNode.RemoveChild(nodo);                                            
                                            Flagslave = true;                                            
                                    }
                                }                                                                
                            }
                        }                        
                    }                                        
                    // Messages for accounts that have no rule in UserList are dropped whatever
                    // their age.
                    if (!itercont) {
                        nodo.ParentNode.RemoveChild(nodo);
                        Flagslave = true;
                    }             
                }
                
                // updates the XML 
                if (Flagslave)
                    doc.Save(XMLPathFile);                
                doc = null;
            } catch {
                RetFunc = false;
            }

            return RetFunc;
        }
        
        /// <summary>
        ///   This is a element for split the history keys created as node attributes  
        /// </summary>
        /// <param name="SInput"> A string containing the splitable values. </param>
        /// <returns>A string array containing the splitted values</returns>
        public static string[] SplitParameters(string SInput) {     // procedure to split the values            
            // Split keeps empty fields and has no part limit. "IMAP§host§folder" gives three
            // parts, and a value without '§' gives a single part.
            char[] Schar = { '§' };                                     // splits in 3 values using the signal           
            return SInput.Split(Schar);                                 // returns the string splitted    
        }
    }
}
