namespace ExchangeConnectorSettings {
    using System;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.IO;

    partial class XMLManager {
        /// <summary>
        ///   This procedure takes the path and XMLfile name along with the node name of the XML
        ///   in order to return an array list with the node values in the order they have been written.
        /// </summary>
        /// <param name="XMLPathFile"> A string containing the path for the XML file </param>
        /// <param name="KeyNode"> A string for the node name from the XML file</param>
        /// <param name="RetFnc"> An out parameter that specifies the results of the procedure 
        /// <list type="">
        ///   <listheader><description>Values</description></listheader>
        ///       <item><term>[0]</term> No error</item>
        ///       <item><term>[1]</term> File not found</item>
        ///       <item><term>[2]</term> Directory not found</item>
        ///       <item><term>[3]</term> XML exception</item>
        ///       <item><term>[4]</term> succesfull completed </item></list>
        /// </param>
        /// <returns> An ArrayList with the nodes values ordered as they where writed </returns>
        public static System.Collections.ArrayList ReadNodeXml(string XMLPathFile, string KeyNode, out byte RetFnc) {
            // Returns the InnerText of every element named KeyNode at any depth, in document
            // order. InnerText joins all descendant text. RetFnc is 0 on success and 1 to 3 for
            // the caught failures, with an empty list in those cases. Only codes 0 to 3 are
            // assigned, and other exception types reach the caller.
            System.Collections.ArrayList listNodes = new System.Collections.ArrayList();
            try {                           
                XmlDocument doc = new XmlDocument();                                        // XML document object 
                XmlTextReader tr = new XmlTextReader(XMLPathFile);                          // XML reader object 
                tr.XmlResolver = null;                                                      // no external entities 
                // Whitespace-only text between elements is not loaded, so it never shows up in
                // InnerText or as nodes.
                tr.WhitespaceHandling = WhitespaceHandling.None;                            // clears blank space 
                doc.Load(tr);                                                               // loads the XML File 
                XmlNodeList list = doc.GetElementsByTagName(KeyNode);                       // gets all requested nodes  

                for (int i = 0; i < list.Count; i++)                                        // iterates in the retrieved nodes and writes the value into the list array  
                    listNodes.Add(list[i].InnerText);            

                tr.Close();                                                                 // closes and disposes XML object 
                tr = null;                                                                  
                RetFnc = 0;                                                                 // returns 0 = success 
            } catch (FileNotFoundException) {                                               // file not found exception
                RetFnc = 1;
            } catch (DirectoryNotFoundException) {                                          // Directory not found exception 
                RetFnc = 2;
            } catch (XmlException) {                                                        // XML excepeption 
                RetFnc = 3;
            }

            return listNodes;                                                               // returns the list 
        }
        
        /// <summary>
        ///   This procedure takes the path and XMLfile name, nodename, and an index 
        ///   in order to return the content of the node for the especified index from the XML file.
        /// </summary>
        /// <param name="XMLPathFile"> A string containing the path for the XML file </param>
        /// <param name="KeyNode"> A string for the node name from the XML file</param>
        /// <param name="RetFnc"> An out parameter that specifies the results of the procedure 
        /// <list type="">
        ///   <listheader><description>Values</description></listheader>
        ///       <item><term>[0]</term> No error</item>
        ///       <item><term>[1]</term> File not found</item>
        ///       <item><term>[2]</term> Directory not found</item>
        ///       <item><term>[3]</term> XML exception</item>
        ///       <item><term>[4]</term> succesfull completed </item></list>
        /// </param>
        /// <param name="index"> An index of the node in list order</param>
        /// <returns> A string with the node values</returns>
        public static string ReadNodeXml(string XMLPathFile, string KeyNode, out byte RetFnc, int index) {
            // Does the same lookup as the list overload but returns only the element at the
            // zero-based index. An index at or past the match count yields an empty string with
            // RetFnc 0, so 0 does not prove the node exists.
            string RetStr = string.Empty; 
            try {
                XmlDocument doc = new XmlDocument();                                // XML Document object 
                XmlTextReader tr = new XmlTextReader(XMLPathFile);                  // XML Reader object 
                tr.XmlResolver = null;                                              // no external entities 
                tr.WhitespaceHandling = WhitespaceHandling.None;                    // clears blank spaces 
                doc.Load(tr);                                                       // load XML     
                XmlNodeList list = doc.GetElementsByTagName(KeyNode);               // gets nodes      

                if (list.Count > index)                                             // if there are nodes increments list           
                    RetStr = list[index].InnerText;
                else
                    RetStr = string.Empty;

                tr.Close();                                                         // closes and disposes XML object 
                tr = null;                                                          
                RetFnc = 0;                                                         // returns 0 = success
            } catch (FileNotFoundException) {
                RetFnc = 1;
            } catch (DirectoryNotFoundException) {
                RetFnc = 2;
            } catch (XmlException) {
                RetFnc = 3;
            }

            return RetStr;
        }
        
        /// <summary>
        ///   This procedure takes the path and XMLfile name, node attribute name 
        ///   in order to return the attribute value of the node from the XML file.
        /// </summary>
        /// <param name="XMLPathFile"> A string containing the path for the XML file </param>
        /// <param name="ParamVoice"> A string with the attribute name.</param>        
        /// <returns> An ArrayList which contains all node attributes in order to initializate the matrix</returns>
        public static System.Collections.ArrayList GetNodeAttributeXml(string XMLPathFile, string ParamVoice) {
            // ParamVoice is an XPath expression. Value is null for element nodes, so only
            // attribute or text results give useful strings; an element result adds a null entry.
            // Any failure returns the entries collected so far, possibly none.
            System.Collections.ArrayList RetFunc = new System.Collections.ArrayList(); 
            try {
                XmlDocument doc = new XmlDocument();            // xml document object 
                XmlTextReader tr = new XmlTextReader(XMLPathFile);      // xml reader object 
                tr.XmlResolver = null;                                  // no external entities 
                tr.WhitespaceHandling = WhitespaceHandling.None;        // clear blank spaces      
                doc.Load(tr);                                           // load xml  
                XmlNodeList list = doc.SelectNodes(ParamVoice);         // gets requested nodes 

                foreach (XmlNode nodo in list) {                    // iterates trough the nodes and writes the values in the returning array 
                    RetFunc.Add(nodo.Value);                    
                }

                tr.Close();                                             // closes and disposes object 
                tr = null;                                              
            } catch { /*EMPTY ON PURPOSE*/}
            return RetFunc;                                             // returns array 
        }
        
        /// <summary>
        ///   This procedure takes the path and XMLfile name, node attribute name aswell as the actuall values to be set
        ///   in order to update the schedule node inside the XML configuration file
        /// </summary>
        /// <param name="XMLPathFile"> A string containing the path for the XML file </param>
        /// <param name="ParamVoice"> A string with the attribute name.</param>        
        /// <returns>always true</returns>
        public static bool SetNodeAttributeXml(string XMLPathFile, string ParamVoice, bool[] ValFlag) {
            // Writes by position. For the n-th matched node (n from 0), attribute 0 gets n % 24,
            // attribute 1 gets (n / 24) % 7, and attribute 2 gets ValFlag[n]. For example, node 30
            // gets 6, 1 and ValFlag[30]. This relies on the hour, day, Action attribute order
            // written by CreateConfigurationXML. Returns true on every path.
            try {
                XmlDocument doc = new XmlDocument();                                 // xml document object 
                doc.XmlResolver = null;                                                     // no external entities 
                doc.Load(XMLPathFile);                                                      // load xml 
                XmlNodeList list = doc.SelectNodes(ParamVoice);                             // gets requested nodes 

                //Inicializates values 
                int contDay = 0; int contHour = 0; int j = 0;

                foreach (XmlNode nodo in list) {                                            // iterates trough the nodes and changes its values            
                    nodo.Attributes[0].Value = contDay.ToString();
                    nodo.Attributes[1].Value = contHour.ToString();
                    // If ValFlag has fewer entries than there are matched nodes, the exception is
                    // swallowed before the save, so the file stays as it was.
                    nodo.Attributes[2].Value = ValFlag[j].ToString();   //transcribes the bool values to the XML file                    
                    // increments j which is the iterator of the bool array and the hour and day iterators                    
                    j++;
                    contDay++;

                    // checks if the hour index is within the 24 hours and resets to 0
                    if (contDay > 23) {
                        contDay = 0;
                        contHour ++;
                    }

                    // checks if the week days have been filled 
                    if (contHour > 6)
                        contHour = 0;
                }

                doc.Save(XMLPathFile);  // saves the XML file                
                doc = null;             // clears the XmlDocument object                
            } catch { /*EMPTY ON PURPOSE*/}
            return true;            // returns
        }
        
        /// <summary>
        ///   This procedure takes the path and XMLfile name aswell as the 3 nodes 1,2 and the node value
        ///   in order to update the node in the corresponding way with the node value. 
        /// </summary>
        /// <param name="XMLPathFile"> A string containing the path for the XML file </param>
        /// <param name="KeyNode_1"> A string with the first node to be looked for.</param>  
        /// <param name="KeyNode_2"> A string with the second node to be looked for</param>
        /// <param name="KeyValue"> A string with the node inner text.</param>  
        /// <returns>true if succesfull, returns false if it fails</returns>
        public static bool UpdateXml(string XMLPathFile, string KeyNode_1, string KeyNode_2, string KeyValue) {
            // Searches only two levels: root children named KeyNode_1, then their direct children
            // named KeyNode_2. Every match gets KeyValue, not just the first. Returns false and
            // leaves the file unchanged when nothing matched.
            bool flag = false;                                                  // flag boolean 
            XmlDocument xdoc = new XmlDocument();                               // xml document object 
            xdoc.XmlResolver = null;                                            // no external entities 
            
            try { xdoc.Load(XMLPathFile); }                                     // try to load xml, returns false if the file is missing 
            catch (System.IO.FileNotFoundException) { return false; }

            XmlNode webConfigNode = xdoc.DocumentElement;                       // gets node from xml 
                        
            // iterates trough the nodes in search of user specified nodes   
            foreach (XmlNode clientPropNode in webConfigNode.ChildNodes) {                           
                if (clientPropNode.Name == KeyNode_1) {                     // if node found iterates trough its values 
                    foreach (XmlNode childNode in clientPropNode.ChildNodes) {
                     
                        if (childNode.Name == KeyNode_2) {                  // once the right node is found sets its value 
                           childNode.InnerText = KeyValue;
                           flag = true;
                        }
                    }
                }
            }

            if (flag)                                   // saves the xml document 
                xdoc.Save(XMLPathFile);

            xdoc = null;//Empties the XML Document Object
            return flag;
        }
        
        /// <summary>
        ///   This procedure takes the path and XMLfile name aswell as all the configuration values
        ///   in order to create the expecified configuration file if it does not exist to store these new values
        /// </summary>
        /// <param name="XMLPathFile"> A string containing the path for the XML file </param>
        /// <param name="maxConnections"> An int containing the configuration for this variable </param>
        /// <param name="interval"> An int with the intervals for downloading </param>  
        /// <param name="exchangeServer"> A string which contains the name of the exchange server</param>
        /// <param name="smtpPort"> A string which contains the port use for sending mail</param>
        /// <param name="smtpSsl"> A string to determines if using ssl for mailing</param>
        /// <param name="SMTPDeleteUnableMessage"> A flag to specify if delete messages was not entregued</param>
        /// <returns>true if succesfull, returns false if it fails</returns>
        public static bool CreateConfigurationXML(string XMLPathFile, int maxConnections, int interval, string exchangeServer,
                        string smtpPort, bool smtpSsl, bool SMTPDeleteUnableMessage, byte SendServiceMail, string ServiceMailTO) {

            // Always overwrites XMLPathFile with a new document: a connection block,
            // changedflag/ischanged set to "true", and a 168-entry schedule with every Action
            // "true". The folder created here is a fixed one under CommonApplicationData. The
            // directory of XMLPathFile itself is not created, so it must already exist.
            string pathDocRoot = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\VELTADOR\POP3 conneX Exchange Connector"; 
            if (!Directory.Exists(pathDocRoot))                                         // checks if directory exists else creates the directory 
                Directory.CreateDirectory(pathDocRoot);

            XmlDocument doc = new XmlDocument();                                        // xml document object 
            XmlTextWriter con = new XmlTextWriter(XMLPathFile, Encoding.UTF8);          // xml writer object so it creates a new XML file setting UTF-8 encoding
            con.Formatting = Formatting.Indented;                                       // sets identation 
            con.WriteProcessingInstruction("xml", "version='1.0' " + "encoding='UTF-8'");
            con.WriteStartElement("AppSettings");                                       // creates the structure for the document 
            // Closing the writer completes the AppSettings root, so the file can be reloaded and
            // filled through the DOM.
            con.Close();                                                                // closes the write object since any configuration method expects the XML to be updated  

            //all in one conectors 
            doc.Load(XMLPathFile);                                                      // loads document
            XmlElement aa = doc.DocumentElement;                                        // creates document tree element
            XmlElement subConnections = doc.CreateElement("connection");                // creates element
            aa.AppendChild(subConnections);                                             // appends the element 

            // The "*" placeholder is replaced by the real value after the node is attached. The
            // same pattern repeats for each setting.
            XmlText valueXml = doc.CreateTextNode("*");                                 // creates a text value 
            XmlElement maxConnectionsElement = doc.CreateElement("maxConnections");     // creates element tree
            subConnections.AppendChild(maxConnectionsElement);                          // appends the element 
            maxConnectionsElement.AppendChild(valueXml);                                // appends the value or text node
            valueXml.Value = maxConnections.ToString();                                 // sets certain value                     

            XmlText valueXml2 = doc.CreateTextNode("*");                                // does the same for each node 
            XmlElement intervalElement = doc.CreateElement("interval");
            subConnections.AppendChild(intervalElement);
            intervalElement.AppendChild(valueXml2);
            valueXml2.Value = interval.ToString();
                       
            XmlText valueXml3 = doc.CreateTextNode("*");                                // text
            XmlElement exchangeServerElement = doc.CreateElement("exchangeServer");     // element
            subConnections.AppendChild(exchangeServerElement);                          // appends element
            exchangeServerElement.AppendChild(valueXml3);                               // appends text value
            valueXml3.Value = exchangeServer;                                           // sets value 

            XmlText valueXml4 = doc.CreateTextNode("*");                                // repeates the process 
            XmlElement smtpPortElement = doc.CreateElement("smtpPort");           
            subConnections.AppendChild(smtpPortElement);
            smtpPortElement.AppendChild(valueXml4);
            valueXml4.Value = smtpPort;

            XmlText valueXml5 = doc.CreateTextNode("*");
            XmlElement smtpSslElement = doc.CreateElement("smtpSsl");            
            subConnections.AppendChild(smtpSslElement);
            smtpSslElement.AppendChild(valueXml5);
            valueXml5.Value = smtpSsl.ToString();

            XmlText valueXml6 = doc.CreateTextNode("*");
            XmlElement subSMTPDeleteUnableMessage = doc.CreateElement("SMTPDeleteUnableMessage");
            subConnections.AppendChild(subSMTPDeleteUnableMessage);
            subSMTPDeleteUnableMessage.AppendChild(valueXml6);
            valueXml6.Value = SMTPDeleteUnableMessage.ToString();

            XmlText valueXml7 = doc.CreateTextNode("*");
            XmlElement subSendServiceMail = doc.CreateElement("SendServiceMail");
            subConnections.AppendChild(subSendServiceMail);
            subSendServiceMail.AppendChild(valueXml7);
            // SendServiceMail is a byte, so it is stored as decimal text; for example, 2 becomes
            // "2".
            valueXml7.Value = SendServiceMail.ToString();

            XmlText valueXml8 = doc.CreateTextNode("*");
            XmlElement subServiceMailTO = doc.CreateElement("ServiceMailTO");
            subConnections.AppendChild(subServiceMailTO);
            subServiceMailTO.AppendChild(valueXml8);
            valueXml8.Value = ServiceMailTO;

            //setting schedule as changed 
            XmlElement bb = doc.DocumentElement;                                //Creates a new document element            
            XmlElement changedflag = doc.CreateElement("changedflag");          //Creates a changedflag
            bb.AppendChild(changedflag);                                        //Appends the chaneflag to the documet as a parent        
            XmlText summaryText3 = doc.CreateTextNode("true");                  //Creates the true value for later on update the schedule
            XmlElement ischanged = doc.CreateElement("ischanged");              //Creates and Ischanged Element
            changedflag.AppendChild(ischanged);                                 //Appends the Ischanged element is a child of the changes flag

            ischanged.AppendChild(summaryText3);                                //Appends the true value            

            //schedule changes 
            XmlElement cc = doc.DocumentElement;                                //Gets the document element 
            XmlElement schedule = doc.CreateElement("schedule");                //Creates an element named schedule
            cc.AppendChild(schedule);                                           //Appends schedule as a child node of the root                        

            int i = 0, day = 0, hour = 0;                                       // creates the variables iterator for day hours and iterator 

            // 168 = 7 days × 24 hours. hour runs from 0 to 23, then day advances. Entry 25 has
            // hour 1, day 1, and the last entry has hour 23, day 6.
            for (i = 0; i < 168; i++) {                                         // iterates until it creates the full week            
                XmlNode matrix = doc.SelectSingleNode("//schedule");            // selects the parent xml node     
                XmlElement subMAtrix = doc.CreateElement("hourPlanner");        // creates the children node            
                XmlAttribute Attrr;                                             // variable to hold te attribute values  
                Attrr = doc.CreateAttribute("hour");                            // sets attribute hour  
                Attrr.Value = (hour).ToString();                                // sets attribute hour value      
                subMAtrix.Attributes.Append(Attrr);                             // Appends attribute        
                Attrr = doc.CreateAttribute("day");                             // sets attribute day  
                Attrr.Value = (day).ToString();                                 // sets attribute day value  
                subMAtrix.Attributes.Append(Attrr);                             // appends attribute             
                Attrr = doc.CreateAttribute("Action");                          // sets attribute Action 
                Attrr.Value = "true";                                           // sets attribute action value             
                subMAtrix.Attributes.Append(Attrr);                             // appends attribute            
                // Appending after the last child keeps the entries in week order.
                // SetNodeAttributeXml depends on this order when it rewrites them by position.
                matrix.InsertAfter(subMAtrix, matrix.LastChild);                // appends children node 

                // iterators increment           
                hour++;                                                         //adds one in the hour

                // checks if the hour iterator is within boundaries if not resets it
                if (hour > 23) {                                                 
                        hour = 0;                                               //Resets the counter
                        day++;                                                  //Adds one to the day
                }

                // checks if the day iterator is within boundaries if not resets it
                if (day > 6)
                    day = 0;                                                    //The day is greater than 6 so it is resetted                           
            }

            doc.Save(XMLPathFile);                                              // saves the xml document 
            con.Close();                                                        // closes the write operation 

            return true;                                                        // returns 
        }        

        /// <summary>
        ///   This procedure takes the path and the XMLfile name
        ///   in order to create the expecified configuration file if it does not exist to store the activation values
        /// </summary>
        /// <param name="XMLPathFile"> A string containing the path for the XML file </param>
        /// <returns>true if succesfull, returns false if it fails</returns>
        public static bool CreateActivationXML(string XMLPathFile, string ProductId, string TrialStartDate, string CustomerOrderDetail,
                        string ActivationCode) {

            // Always replaces XMLPathFile with a products root holding one ITDTEL element that
            // contains ProductId, TrialStartDate, CustomerOrderDetail and ActivationCode. No
            // directory is created, so the folder of XMLPathFile must already exist.
            string pathDocRoot = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ITD\POP3 conneX Exchange Connector";
            XmlDocument doc = new XmlDocument();                                        // xml document object 
            XmlTextWriter ssp = new XmlTextWriter(XMLPathFile, Encoding.UTF8);          // xml writer object so it creates a new XML file setting UTF-8 encoding
            ssp.Formatting = Formatting.Indented;                                       // sets identation 
            ssp.WriteProcessingInstruction("xml", "version='1.0' " + "encoding='UTF-8'");
            ssp.WriteStartElement("products");                                          // creates the structure for the document 
            ssp.Close();                                                                // closes the write object since any configuration method expects the XML to be updated  
            doc.Load(XMLPathFile);                                                      // loads document
            XmlElement product = doc.DocumentElement;                                   // creates document tree element
            XmlElement prod = doc.CreateElement("ITDTEL");                              // creates element
            product.AppendChild(prod);                                                  // appends the element

            XmlText valueXml = doc.CreateTextNode("*");                                 // creates a text value 
            XmlElement subid = doc.CreateElement("ProductId");                          // creates element tree
            prod.AppendChild(subid);                                                    // appends the element 
            subid.AppendChild(valueXml);                                                // appends the value or text node
            valueXml.Value = ProductId;                                                 // sets certain value    

            XmlText valueXml2 = doc.CreateTextNode("*");                                // does the same for each node 
            XmlElement subtrision = doc.CreateElement("TrialStartDate");
            prod.AppendChild(subtrision);
            subtrision.AppendChild(valueXml2);
            valueXml2.Value = TrialStartDate;

            XmlText valueXml3 = doc.CreateTextNode("*");
            XmlElement subordern = doc.CreateElement("CustomerOrderDetail");
            prod.AppendChild(subordern);
            subordern.AppendChild(valueXml3);
            valueXml3.Value = CustomerOrderDetail;

            XmlText valueXml6 = doc.CreateTextNode("*");
            XmlElement subfile = doc.CreateElement("ActivationCode");
            prod.AppendChild(subfile);
            subfile.AppendChild(valueXml6);
            valueXml6.Value = ActivationCode;

            doc.Save(XMLPathFile);                                              // saves the xml document 
            ssp.Close();                                                        // closes the write operation 

            return true;                                                        // returns 
        }

        /// <summary>
        ///   This procedure takes the path and XMLfile name aswell as 4 paramerters to look for and if 
        ///   the nodes specified are found removes the account node (for IMAP the host is taken from the IMAP path). 
        /// </summary>
        /// <param name="XMLPathFile"> A string containing the path for the XML file </param>
        /// <param name="SerchVoiceCrit1"> A string with the first node to be looked for.</param>  
        /// <param name="SerchVoiceValue1"> A string  to look.</param>
        /// <param name="SerchVoiceCrit2"> A string to look.</param>
        /// <param name="SerchVoiceValue2"> A string to look.</param>
        /// <returns>true if succesfull, returns false if it fails</returns>
        public static bool RemoveOrUpdateXml(string XMLPathFile, string SerchVoiceCrit1, string SerchVoiceValue1, 
                        string SerchVoiceCrit2, string SerchVoiceValue2){
            
            // Removes each account element (a direct child of the root) whose SerchVoiceCrit1
            // child has the text SerchVoiceValue1 and whose SerchVoiceCrit2 child matches
            // SerchVoiceValue2. Saves and returns true only when something was removed. Load
            // failures reach the caller.
            bool flag = false;                                                  // creates variable with flag false
            XmlDocument xdoc = new XmlDocument();                               // creates XML document object 
            xdoc.XmlResolver = null;                                            // no external entities 
            xdoc.Load(XMLPathFile);                                             // loads XML file 
            XmlNode webConfigNode = xdoc.DocumentElement;                       // gets XML file node 
            
            string valor2;                                                      // creates string 
            
            foreach (XmlNode clientPropNode in webConfigNode.ChildNodes) {      // iterates trough the xml nodes 
                // cheks for the first search criteria if not continues 
                foreach (XmlNode childNode in clientPropNode.ChildNodes) {
                    if (childNode.Name == SerchVoiceCrit1) {                    // if the node is located checks the values inside    
                        string valor = childNode.InnerText;                     // takes value      

                        if (valor == SerchVoiceValue1) {                        // if its equal to the search criteria looks for the second value     
                            foreach (XmlNode childNode1 in clientPropNode.ChildNodes) {
                                // checks for the  seccond search criteria 
                                if (childNode1.Name == SerchVoiceCrit2) {                            
                                    valor2 = childNode1.InnerText;              // if node found checks for the condition of the third one 
                                    string[] ParamList = new string[3];         // creates array to check for imap path with shape IMAP§host§folder           
                                    
                                    // Stored IMAP servers have the form "IMAP§host§folder", and
                                    // only the host is compared, so "IMAP§h1§Inbox" matches a
                                    // search for "h1". A value that does not split into exactly
                                    // three parts starting with "IMAP" is compared whole.
                                    if (valor2.Contains("IMAP§")) {                     // if node has IMAP in it (in case of PST goes by default)
                                        ParamList = SplitParameters(valor2);            // splits the string 
                                        if ((ParamList.Count()) == 3 && ParamList[0] == "IMAP") {   // check if the split returned 3 strings and Isn't empty and if compares with IMAP                                        
                                            valor2 = ParamList[1];                                      // if all conditions are met replaces valor with valor 2 which should be in [1]                                                                                       
                                        } 
                                    }
                                    if (valor2 == SerchVoiceValue2) {                   // check user input and actual value
                                        xdoc.DocumentElement.RemoveChild(clientPropNode);   // removes the whole account node                                                                                                                  
                                        flag = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (flag)                                                           // finally if the removal was successfull updates the file 
                xdoc.Save(XMLPathFile);                       

            xdoc = null;                                                        // clears the XML document 
            return flag;
        }
        
        /// <summary>
        ///   This procedure takes the path and XMLfile name 2 search parameters and all the account information 
        ///   in order to update the node in the XML if the search criterias are met
        /// </summary>
        /// <param name="XMLPathFile"> A string containing the path for the XML file </param>
        /// <returns>true if succesfull, returns false if it fails</returns>
        public static bool RemoveOrUpdateXml(string XMLPathFile, string SerchVoiceValue1, string SerchVoiceValue2,
                                            string recipient, string mailbox_name, string password, string serverName, 
                                            string serverPort, string ssl, string AuthenticationMode, string enable,
                                            string leaveMsgOnPOP3Server, string daysToLeaveOnServer, string ConnectTimeOut,
                                            string AutoDetectRecipient, string CustomHeaderList, string RoutingRecipient, string RoutingRules,
                                            bool ImapMode, string ImapFolder, bool Mode){

            // Finds the account whose mailbox_name equals SerchVoiceValue1 and whose server host,
            // with the IMAP prefix and folder stripped, equals SerchVoiceValue2, then overwrites
            // its fields. With Mode false only enable is written; with Mode true every listed
            // field is. Saves only when a match was found and the new mailbox_name/serverName pair
            // occurs in at most one account. Otherwise it returns false and the file is unchanged.
            // Load failures reach the caller.
            bool RetFnc = false;                                                        // returns false if was not able to update the node                                    
            int num_dup = 0;                                                            // creates the num_dup iterator to look for suplicates             
            XmlDocument xdoc = new XmlDocument();                                       // creates the XML document object 
            xdoc.XmlResolver = null;                                                    // no external entities 
            xdoc.Load(XMLPathFile);                                                     // loads the XML file 
            XmlNode webConfigNode = xdoc.DocumentElement;                               // get the Node 

            //all in one conectors 
            foreach (XmlNode clientPropNode in webConfigNode.ChildNodes) {              // iterates trough nodes   
                foreach (XmlNode childNode in clientPropNode.ChildNodes) {              
                    if (childNode.Name == "mailbox_name") {                             // ON EVERY NODE IF ITS NOT mailboxname then continues
                        string valor = childNode.InnerText;                             // gets value     
 
                        if (valor == SerchVoiceValue1) {                                // compares the value with the searching criteria in this case mailbox_name 
                            foreach (XmlNode childNode1 in clientPropNode.ChildNodes) { // if the search parameter is met continues to search one if the parameter has the name serverName   
                     
                                // checks for the serverName 
                                if (childNode1.Name == "serverName") {                  //"es el nodo que se esta comparando"
                                    string valor2 = childNode1.InnerText;               // nodo actual en el que esta el ciclo     
                                    
                                    // Chekea si ImapFolder está en el serverName                                
                                    string[] ParamList = new string[3];

                                    // check if the value contains the keyword IMAP to know if its a PST or an IMAP account
                                    if (valor2.Contains("IMAP§")) {
                                        ParamList = SplitParameters(valor2);             // splits the parameters 
                                        if ((ParamList.Count()) == 3 && ParamList[0] == "IMAP") {    // If has three values and the first one is the word IMAP                                        
                                            valor2 = ParamList[1];                       // sets Valor with the hostAddress                                                                                          
                                        } 
                                    }
                                    
                                    if (valor2 == SerchVoiceValue2) {                   // if everything matches and the server name also compares with serachvalue2
                                        // searchs for all the nodes in order to update all because user did not change the property mailbox name 
                                        foreach (XmlNode childNode2 in clientPropNode.ChildNodes) {
                                            // looks for the following nodes and updates its value 
                                            if (childNode2.Name == "recipient" && Mode){
                                                string valor3 = childNode2.InnerText;                                                
                                                childNode2.InnerText = recipient;
                                            }

                                            if (childNode2.Name == "mailbox_name" && Mode) {
                                                string valor3 = childNode2.InnerText;
                                                childNode2.InnerText = mailbox_name;
                                            }

                                            if (childNode2.Name == "password" && Mode){
                                                string valor3 = childNode2.InnerText;
                                                childNode2.InnerText = password;
                                            }

                                            if (childNode2.Name == "serverName" && Mode) {
                                                string valor3 = childNode2.InnerText;
                                                
                                                // checks if IMAP Mode is activated
                                                if (ImapMode){

                                                    // checks if the imapfolder name is empty to ser it as inbox                                                    
                                                    if (ImapFolder == String.Empty)
                                                        ImapFolder = "Inbox";

                                                    // adds the host name property to the hostaddress                            
                                                    serverName = @"IMAP§" + serverName + @"§" + ImapFolder;
                                                }
                                                
                                                // sets the value for either IMAP or PST
                                                childNode2.InnerText = serverName;
                                            }

                                            if (childNode2.Name == "serverPort" && Mode) {
                                                string valor3 = childNode2.InnerText;
                                                childNode2.InnerText = serverPort;
                                            }

                                            if (childNode2.Name == "ssl" && Mode){
                                                string valor3 = childNode2.InnerText;
                                                childNode2.InnerText = ssl;
                                            }

                                            if (childNode2.Name == "disableAPop" && Mode) {
                                                string valor3 = childNode2.InnerText;
                                                childNode2.InnerText = AuthenticationMode;
                                            }

                                            // enable is the only field written whatever the value
                                            // of Mode.
                                            if (childNode2.Name == "enable") {
                                                string valor3 = childNode2.InnerText;
                                                childNode2.InnerText = enable; 
                                            }

                                            if (childNode2.Name == "leaveMsgOnPOP3Server" && Mode) {
                                                string valor3 = childNode2.InnerText;
                                                childNode2.InnerText = leaveMsgOnPOP3Server;
                                            }

                                            if (childNode2.Name == "daysToLeaveOnServer" && Mode) {
                                                string valor3 = childNode2.InnerText;
                                                childNode2.InnerText = daysToLeaveOnServer;
                                            }

                                            if (childNode2.Name == "ConnectTimeOut" && Mode) {
                                                string valor3 = childNode2.InnerText;
                                                childNode2.InnerText = ConnectTimeOut;
                                            }

                                            if (childNode2.Name == "AutoDetectRecipient" && Mode) {
                                                string valor3 = childNode2.InnerText;
                                                string ald = AutoDetectRecipient;
                                                // The stored AutoDetectRecipient is the flag
                                                // followed by the custom headers, all
                                                // comma-separated. For example, "True" with
                                                // "X-A,X-B" gives "True,X-A,X-B". An empty header
                                                // list leaves just the flag.
                                                if (CustomHeaderList.Length>0)
                                                    ald = ald + @"," + CustomHeaderList;

                                                childNode2.InnerText = ald;
                                            }

                                            if (childNode2.Name == "RoutingRecipient" && Mode) {
                                                string valor3 = childNode2.InnerText;
                                                childNode2.InnerText = RoutingRecipient;
                                            }
                                            if (childNode2.Name == "RoutingRules" && Mode) {
                                                string valor3 = childNode2.InnerText;
                                                childNode2.InnerText = RoutingRules;
                                            }
                                             
                                        }
                                        // Counts the accounts whose mailbox_name and full
                                        // serverName text equal the new values. With Mode true the
                                        // updated account counts once, so 2 or more means another
                                        // account already holds that pair.
                                        RetFnc = true;
                                        // checks if the record is duplicated checking if there are 2 nodes with the same mailboxname and serverName
                                        foreach (XmlNode clientPropNode2 in webConfigNode.ChildNodes) {
                                            foreach (XmlNode childNode3 in clientPropNode2.ChildNodes) {
                                                if (childNode3.Name == "mailbox_name") {
                                                    string valor3 = childNode3.InnerText;

                                                    if (valor3 == mailbox_name) {
                                                        foreach (XmlNode childNode4 in clientPropNode2.ChildNodes) {
                                                            if (childNode4.Name == "serverName") {
                                                                string valor4 = childNode4.InnerText;

                                                                if (valor4 == serverName) {                                                                
                                                                    num_dup++;                                                                
                                                                }
                                                            }
                                                        }                                                    
                                                    }
                                                }
                                            }
                                        }                                        
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // if fewer than 2 matching records are found (there should be always one) it will save the XML file 
            // and do the update 
            if (RetFnc && num_dup<2) {
                // The document is saved only here, so a rejected duplicate leaves every in-memory
                // change unsaved.
                xdoc.Save(XMLPathFile);
                RetFnc = true;
            } else
                RetFnc = false;

            xdoc = null;                                                    // cleans the XML object 
            return RetFnc;                                                  // returns  
        }

        /// <summary>
        ///   This procedure takes the path and XMLfile name aswell as all the account parameters
        ///   in order to append the account information in a single node to the XML
        /// </summary>
        /// <param name="XMLPathFile"> A string containing the path for the XML file </param>
        /// <returns>true if succesfull, returns false if it fails</returns>
        public static bool AppendUserXML(string XMLPathFile, string recipient, string mailbox_name, string password, string serverName,
                string serverPort, string ssl, string AuthenticationMode, string enable, string leaveMsgOnPOP3Server, string daysToLeaveOnServer,
                string ConnectTimeOut, string AutoDetectRecipient, string CustomHeaderList, string RoutingRecipient, string RoutingRules, bool ImapMode,
                string ImapFolder) {


            // Adds one mailboxes element, with a fixed child order, under the root. If the file is
            // missing it is created with a usersettings root. Returns false without saving when an
            // account with the same mailbox_name and host already exists, or on any error.
            bool RetFnc = true;                                                 // creates flag  

            try {
                XmlDocument doc2 = new XmlDocument();                           // XML open        
                doc2.XmlResolver = null;                                        // no external entities 

                try{                                                                // try to load the file to see if it exist in order to create it                
                    XmlNode pre0;                                                   // gets the node      
                    string valor;                                                   // variable for storing         
                    // Any load error other than a missing file, such as a missing directory or
                    // malformed XML, goes to the outer catch and returns false.
                    doc2.Load(XMLPathFile);                                         // loads the XML File

                    // iterates trough nodes looking for the nodes whith mailbox_name and serverName 
                    pre0 = doc2.DocumentElement;                                    // Gets the XMl node                
                    foreach (XmlNode clientPropNode in pre0.ChildNodes) {           // iterate between nodes                                
                        foreach (XmlNode childNode in clientPropNode.ChildNodes) {  // dig in each node                    
                            if (childNode.Name == "mailbox_name") {                 // if the node contains mailbox_name  stores de value 
                                valor = childNode.InnerText;
                                // checks if the mailboxname is the same 
                                if (valor==mailbox_name) { 
                                        // if its the same it iterate trough the node looking for the serverName matching the new entry
                                        foreach (XmlNode childNode2 in clientPropNode.ChildNodes) { 
                                            if (childNode2.Name == "serverName") {
                                                string valor2 = childNode2.InnerText;
                                                // Chekea si ImapFolder está en el serverName                                
                                                string[] ParamList = new string[3];

                                                // check if the value contains the keyword IMAP to know if its a PST or an IMAP account
                                                if (valor2.Contains("IMAP§")) {
                                                    ParamList = SplitParameters(valor2);             // splits the parameters 
                                                    if ((ParamList.Count()) == 3 && ParamList[0] == "IMAP") {    // If has three values and the first one is the word IMAP                                        
                                                        valor2 = ParamList[1];                       // sets Valor with the hostAddress                                                                                          
                                                    } 
                                                }
                                                // if its the same it returns with a error meaning there is a duplicated value 
                                                if (valor2==serverName) {
                                                    // The removal happens only in memory, and the method
                                                    // returns before saving, so the file keeps the
                                                    // existing account unchanged.
                                                    doc2.DocumentElement.RemoveChild(clientPropNode);   // Removes the previous node                                                                                                    
                                                    RetFnc = false;                                     // Throughs an error to close this proccess withot restarting process                                     
                                                    return RetFnc;                                      // Throughs an error to close this proccess withot restarting process 
                                                }                                           
                                            }
                                        }
                                }
                            }
                        }
                    }
                }
                catch (System.IO.FileNotFoundException){                            // if no file is found crease a new one                 
                    XmlTextWriter usrcon = new XmlTextWriter(XMLPathFile, Encoding.UTF8);//Creates a XML Write file
                    usrcon.Formatting = Formatting.Indented;   
                    usrcon.WriteProcessingInstruction("xml", "version='1.0' " + "encoding='UTF-8'");
                    usrcon.WriteStartElement("usersettings"); 
                    // Closing the writer completes the empty usersettings root, so the file can be
                    // reloaded.
                    usrcon.Close();
                    doc2.Load(XMLPathFile);                                            // Loads a New XML Document
                }                                        
                
                //all in one conectors
                XmlDocument doc = doc2;
                XmlElement dat = doc.DocumentElement;
                XmlElement datum = doc.CreateElement("mailboxes");
                dat.AppendChild(datum);

                //recipient
                XmlText valueXml1 = doc.CreateTextNode("*");
                XmlElement element11 = doc.CreateElement("recipient");
                datum.AppendChild(element11);
                element11.AppendChild(valueXml1);
                valueXml1.Value = recipient;

                //mailbox_name
                XmlText valueXml = doc.CreateTextNode("*");
                XmlElement element = doc.CreateElement("mailbox_name");
                datum.AppendChild(element);
                element.AppendChild(valueXml);
                valueXml.Value = mailbox_name;

                //password
                XmlText valueXml2 = doc.CreateTextNode("*");
                XmlElement element2 = doc.CreateElement("password");
                datum.AppendChild(element2);
                element2.AppendChild(valueXml2);
                valueXml2.Value = password;

                //serverName         
                XmlText valueXml3 = doc.CreateTextNode("*");
                XmlElement element3 = doc.CreateElement("serverName");
                datum.AppendChild(element3);
                element3.AppendChild(valueXml3);

                // checks if IMAP Mode is activated
                if (ImapMode){

                    // checks if the imapfolder name is empty to ser it as inbox                                    
                    if (ImapFolder == String.Empty)
                        ImapFolder = "Inbox";

                    // adds the host name property to the hostaddress                            
                    serverName = @"IMAP§" + serverName + @"§" + ImapFolder;
                }           
                valueXml3.Value = serverName;

                //serverPort
                XmlText valueXml4 = doc.CreateTextNode("*");
                XmlElement element4 = doc.CreateElement("serverPort");
                datum.AppendChild(element4);
                element4.AppendChild(valueXml4);
                valueXml4.Value = serverPort;

                //ssl
                XmlText valueXml6 = doc.CreateTextNode("*");
                XmlElement element6 = doc.CreateElement("ssl");
                datum.AppendChild(element6);
                element6.AppendChild(valueXml6);
                valueXml6.Value = ssl;

                //disableAPop
                XmlText valueXml7 = doc.CreateTextNode("*");
                XmlElement element7 = doc.CreateElement("disableAPop");
                datum.AppendChild(element7);
                element7.AppendChild(valueXml7);
                valueXml7.Value = AuthenticationMode;

                //enable
                XmlText valueXml8 = doc.CreateTextNode("*");
                XmlElement element8 = doc.CreateElement("enable");
                datum.AppendChild(element8);
                element8.AppendChild(valueXml8);
                valueXml8.Value = enable;

                //leaveMsgOnPOP3Server
                XmlText valueXml9 = doc.CreateTextNode("*");
                XmlElement element9 = doc.CreateElement("leaveMsgOnPOP3Server");
                datum.AppendChild(element9);
                element9.AppendChild(valueXml9);
                valueXml9.Value = leaveMsgOnPOP3Server;

                //daysToLeaveOnServer
                XmlText valueXml10 = doc.CreateTextNode("*");
                XmlElement element10 = doc.CreateElement("daysToLeaveOnServer");
                datum.AppendChild(element10);
                element10.AppendChild(valueXml10);
                valueXml10.Value = daysToLeaveOnServer;

                XmlText valueXml11 = doc.CreateTextNode("*");
                XmlElement element12 = doc.CreateElement("ConnectTimeOut");
                datum.AppendChild(element12);
                element12.AppendChild(valueXml11);
                valueXml11.Value = ConnectTimeOut;

                XmlText valueXml12 = doc.CreateTextNode("*");
                XmlElement element13 = doc.CreateElement("AutoDetectRecipient");
                datum.AppendChild(element13);
                element13.AppendChild(valueXml12);
                string ald = AutoDetectRecipient;
                // Uses the same "flag,headers" format as RemoveOrUpdateXml; for example, "False"
                // with "X-A" is stored as "False,X-A". CustomHeaderList must not be null, because
                // its Length is read; a null ends in the outer catch with false.
                if (CustomHeaderList.Length > 0)
                    ald = ald + @"," + CustomHeaderList;

                valueXml12.Value = ald;


                XmlText valueXml13 = doc.CreateTextNode("*");
                XmlElement element14 = doc.CreateElement("RoutingRecipient");
                datum.AppendChild(element14);
                element14.AppendChild(valueXml13);
                valueXml13.Value = RoutingRecipient;

                XmlText valueXml14 = doc.CreateTextNode("*");
                XmlElement element15 = doc.CreateElement("RoutingRules");
                datum.AppendChild(element15);
                element15.AppendChild(valueXml14);
                valueXml14.Value = RoutingRules;

                doc.Save(XMLPathFile);
                return RetFnc;
            }
            catch {                                                             // any other error returns false 
                return false;
            }
        }

        /// <summary>
        ///   This procedure takes the path and XMLfile name aswell as the new node to be created and
        ///   stores this node and value inside all the nodes encountered in the XML 
        /// </summary>
        /// <param name="XMLPathFile"> A string containing the path for the XML file </param>
        /// <param name="NewNode"> A string with the name of the new node.</param>  
        /// <param name="Value"> A string with the value to be inserted </param>  
        /// <returns> 0 if success, 1 if exists, 2 if fails </returns>
        public static byte UpDateDataBase(string XMLPathFile, string NewNode, string Value){
            // Upgrades account entries written before the fields ConnectTimeOut,
            // AutoDetectRecipient, RoutingRecipient and RoutingRules existed. Returns 1 without
            // changes if any account already has any of them. Returns 0 after adding all four to
            // every root child, and 2 on any error, including a missing file.
            try{
                XmlDocument doc = new XmlDocument();                                // XMLDocument object
                doc.XmlResolver = null;                                             // no external entities 
                doc.Load(XMLPathFile);                                              // Loads XML 
                XmlNode docNode = doc.DocumentElement;                              // Gets node 

                // Looks for the actual node to se if the node is already updated checks for connectimeout
                // autodetec, routing, rules (this ones cannot be put together since they have the "," separated fields)               
                foreach (XmlNode pre0 in docNode.ChildNodes) {                      // Iterates trough the list of nodes 
                    foreach (XmlNode pre2 in pre0.ChildNodes) {                     // iterates trough the nodes            
                        if (pre2.Name == @"ConnectTimeOut" || pre2.Name == @"AutoDetectRecipient" 
                                || pre2.Name == @"RoutingRecipient" || pre2.Name == @"RoutingRules") {   // checks if the node already exists 
                            return 1;                                               // if it does it returns a flag asuming this is already the last version and doesnt update                            
                        }                        
                    }                   
                }
                
                // iterates trough all the nodes to update them in order to the new version 
                foreach (XmlNode pre0add in docNode.ChildNodes) {                   // iterates trough nodes 
                    // Defaults for upgraded accounts are ConnectTimeOut "0", AutoDetectRecipient
                    // "False" and empty routing fields. They are appended after the existing
                    // children, the same order in which AppendUserXML writes them.
                    XmlText summaryTextcon = doc.CreateTextNode("*");               // creates a text element                                     
                    XmlElement connime = doc.CreateElement(@"ConnectTimeOut");      // sets a textnode for connect time out 
                    pre0add.AppendChild(connime);
                    connime.AppendChild(summaryTextcon);
                    summaryTextcon.Value = "0";

                    XmlText summaryTextade = doc.CreateTextNode("*");               // sets a textnode to autodetect  
                    XmlElement autodetect = doc.CreateElement(@"AutoDetectRecipient");
                    pre0add.AppendChild(autodetect);
                    autodetect.AppendChild(summaryTextade);
                    summaryTextade.Value = "False";

                    XmlText summaryTextrc = doc.CreateTextNode("*");                // sets a textnode for recipient 
                    XmlElement routerec = doc.CreateElement(@"RoutingRecipient");
                    pre0add.AppendChild(routerec);
                    routerec.AppendChild(summaryTextrc);
                    summaryTextrc.Value = String.Empty; 

                    XmlText summaryTextru = doc.CreateTextNode("*");                // sets a textnode for rules
                    XmlElement rounrule = doc.CreateElement(@"RoutingRules");
                    pre0add.AppendChild(rounrule);
                    rounrule.AppendChild(summaryTextru);
                    summaryTextru.Value = String.Empty;                    
                }
                // If the root has no children, the file is saved unchanged and 0 is still
                // returned.
                doc.Save(XMLPathFile);                                              // saves the file 
                return 0;                                                           // returns 0 successs
            }
            catch{                                                                  // exception case 
                return 2;                                                           // returns 2 failure 
            }
        }
    }
}
