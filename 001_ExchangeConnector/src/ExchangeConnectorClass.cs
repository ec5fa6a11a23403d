/*
 * Pulls mail from a POP3 or IMAP4 mailbox over raw TCP, optionally wrapped in SSL, and relays each
 * message to an SMTP server that it opens once per recipient. ExchangeConnector drives a run:
 * POP3Connect authenticates and returns the message count, the ID and size lists are built, and
 * each message is retrieved, has its header parsed for recipients, and is streamed line by line
 * into an SMTP DATA session. All helpers share one mailbox stream, one reader and the
 * POP3ServerResponse field, so they must be called in protocol order. The Read history lists come
 * from the caller and steer re-download and deletion; the Write lists are filled during a run for
 * the caller to keep. Failures return the error code negated, put text in StrErrorInfo, and may
 * raise an event-log notification or a service mail.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.DirectoryServices;      
using System.IO;
using System.Text;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace ExchangeConnector
{	
	public class ExchangeConnectorClass
	{
		private const int SMTP_TIME_OUT_CONNECTION = 20000;

		/// <summary>
		/// Kept as text and converted with Convert.ToInt32 when connecting; a non-numeric value
		/// throws inside the connect try block and is reported as error 701.
		/// </summary>
		private string SMTPPort = "25";
		private string SMTPAddr = string.Empty;
		/// <summary>
		/// Default recipient: it is the single entry of the recipient list unless routing rules or
		/// catch-all replace it, and it is named in error texts when neither mode is on.
		/// </summary>
		private string SMTPActiveDirectoryUser = string.Empty;
		private bool SMTPSsl = false;
		/// <summary>
		/// When true, a message refused with "554 5.1.0" is deleted after the refusal, and a
		/// message whose ID is in ReadWrongMessageID is deleted without being downloaded again.
		/// </summary>
		private bool SMTPDeleteUnableMessage = false;

		private string POP3Port = "110";
		private string POP3Addr = string.Empty;
		private string POP3User = string.Empty;
		private string POP3Pwd = string.Empty;
		private bool POP3Ssl = false;
		private bool POP3IgnoreInvalidCertificate = false;
		/// <summary>
		/// Selects the login method: 0 picks one automatically, 1 USER/PASS or IMAP LOGIN, 2 APOP
		/// (POP3 only), 3 CRAM-MD5, 4 PLAIN; 5 to 7 end the session as unsupported. When it is 0,
		/// negotiation overwrites it with the chosen mode (3 or 1), so later runs on the same
		/// instance reuse that choice.
		/// </summary>
		private byte POP3AuthenticationMode = 0;
		private bool ImapMode = false;
		/// <summary>
		/// Mailbox name put straight into the IMAP STATUS and SELECT commands.
		/// </summary>
		private string ImapFolder = string.Empty; 

		private TcpClient POP3Client;
		private TcpClient SMTPClient;
		/// <summary>
		/// Plain network stream or SslStream; every mailbox command is written here and every reply
		/// is read through POP3strReader on top of it.
		/// </summary>
		private Stream POP3Stream;
		private ASCIIEncoding POP3enc;
		/// <summary>
		/// Last line read from the mailbox server. Helpers read and overwrite it, and some set it
		/// to string.Empty or "+" as a marker that steers the next protocol step.
		/// </summary>
		private string POP3ServerResponse;
		private StreamReader POP3strReader;
		private Stream SMTPStream;
		private ASCIIEncoding SMTPenc;
		private StreamReader SMTPstrReader;

		/// <summary>
		/// Per-message decision flags, recomputed for each message in ExchangeConnector: delete
		/// from the mailbox, and download and forward.
		/// </summary>
		private bool POP3DelMessageFlag = true;
		private bool POP3DWNLDFlag = true;
		private bool POP3LeaveMsgOnPOP3Server = false;
		/// <summary>
		/// Age in days after which a message already in the read history is deleted; 0 turns that
		/// age-based deletion off.
		/// </summary>
		private int POP3DaysToLeaveOnServer = 0;

		/// <summary>
		/// The Write lists are cleared at the start of each ExchangeConnector run and filled with
		/// IDs and times of messages handled in that run. Each ID list is matched by index with its
		/// DateTime list.
		/// </summary>
		private System.Collections.ArrayList WriteMessageID = new System.Collections.ArrayList();
		/// <summary>
		/// Supplied by the caller as IDs already downloaded; ReadMessageDateTime must hold the
		/// download time at the same index for the age check.
		/// </summary>
		private System.Collections.ArrayList ReadMessageID = new System.Collections.ArrayList();
		private System.Collections.ArrayList WriteMessageDateTime = new System.Collections.ArrayList();
		private System.Collections.ArrayList ReadMessageDateTime = new System.Collections.ArrayList();
		/// <summary>
		/// IDs of messages the SMTP server refused; a match in ReadWrongMessageID keeps a message
		/// from being downloaded again.
		/// </summary>
		private System.Collections.ArrayList WriteWrongMessageID = new System.Collections.ArrayList();
		private System.Collections.ArrayList ReadWrongMessageID = new System.Collections.ArrayList();
		private System.Collections.ArrayList WriteWrongMessageDateTime = new System.Collections.ArrayList();


		/// <summary>
		/// When true, EventReg.EventNotify is not called; error text is still returned in
		/// StrErrorInfo.
		/// </summary>
		private bool SilenteNotify = false;
		/// <summary>
		/// When true, most errors also trigger SendMail.MSendServiceMail to ServiceMailTO through
		/// the SMTPAddr server.
		/// </summary>
		private bool SendServiceMail = false;
		private string ServiceMailTO = string.Empty;

		/// <summary>
		/// Stores the full configuration and opens no connection. pPOP3AutoDetectRecipient picks
		/// recipients: 0 uses pSMTPActiveDirectoryUser, 1 applies routing rules, 2 or more runs
		/// catch-all. pPOP3ConnectTimeOut is copied into POP3LapsTime at the start of each run.
		/// </summary>
		public ExchangeConnectorClass(string pSMTPActiveDirectoryUser,
										string pSMTPPort,
										string pSMTPAddr, 
										bool pSMTPSsl,
										bool pSMTPDeleteUnableMessage,
										string pPOP3User,
										string pPOP3Pwd,
										string pPOP3Port,
										string pPOP3Addr,
										bool pPOP3Ssl,
										bool pPOP3IgnoreInvalidCertificate,
										byte pPOP3AuthenticationMode,
										bool pPOP3LeaveMsgOnPOP3Server,
										int pPOP3DaysToLeaveOnServer,
										int pPOP3ConnectTimeOut,
										byte pPOP3AutoDetectRecipient,
										string pCatchAllCustomHeaderList,
										string pPOP3RoutingRecipient,
										string pPOP3RoutingRules,
										bool pImapMode,
										string pImapFolder,
										bool pSendServiceMail,
										string pServiceMailTO)
		{
			SMTPActiveDirectoryUser = pSMTPActiveDirectoryUser; 
			SMTPPort = pSMTPPort;
			SMTPAddr = pSMTPAddr;
			SMTPSsl = pSMTPSsl;
			SMTPDeleteUnableMessage = pSMTPDeleteUnableMessage;
			
			POP3User = pPOP3User;
			POP3Pwd = pPOP3Pwd;
			POP3Port = pPOP3Port;
			POP3Addr = pPOP3Addr;
			POP3Ssl = pPOP3Ssl;
			POP3IgnoreInvalidCertificate = pPOP3IgnoreInvalidCertificate;
			POP3AuthenticationMode = pPOP3AuthenticationMode;

			ImapMode = pImapMode;
			ImapFolder = pImapFolder;

			POP3LeaveMsgOnPOP3Server = pPOP3LeaveMsgOnPOP3Server;
			POP3DaysToLeaveOnServer = pPOP3DaysToLeaveOnServer;
			// A value of 0 disables the connection time-out check in ExchangeConnector.
			POP3ConnectTimeOut = pPOP3ConnectTimeOut;

			POP3AutoDetectRecipient = pPOP3AutoDetectRecipient;
			CatchAllCustomHeaderList = pCatchAllCustomHeaderList;
			POP3RoutingRecipient = pPOP3RoutingRecipient;
			POP3RoutingRules = pPOP3RoutingRules;

			SendServiceMail = pSendServiceMail;
			ServiceMailTO = pServiceMailTO;
		}

//constructor for SMTP test connections
		public ExchangeConnectorClass(string pSMTPPort,
			string pSMTPAddr,
			bool pSMTPSsl)
		{
			// Sets only what SMTPConnect needs in test mode; every other setting keeps its field
			// default.
			SMTPPort = pSMTPPort;
			SMTPAddr = pSMTPAddr;
			SMTPSsl = pSMTPSsl;
		}

//constructor for POP3 test connections
		public ExchangeConnectorClass(string pPOP3User,
			string pPOP3Pwd,
			string pPOP3Port,
			string pPOP3Addr,
			bool pPOP3Ssl,
			bool pPOP3IgnoreInvalidCertificate,
			byte pPOP3AuthenticationMode,
			bool pImapMode)
		{
			// Sets only what POP3Connect needs for a test login; retention and routing keep their
			// defaults.
			POP3User = pPOP3User;
			POP3Pwd = pPOP3Pwd;
			POP3Port = pPOP3Port;
			POP3Addr = pPOP3Addr;
			POP3Ssl = pPOP3Ssl;
			POP3IgnoreInvalidCertificate = pPOP3IgnoreInvalidCertificate;
			ImapMode = pImapMode;
			POP3AuthenticationMode = pPOP3AuthenticationMode;
		}

		//constructor for test connection
		public ExchangeConnectorClass()
		{}
		
		public string MailSMTPPort
		{
			set{ SMTPPort = value;}
		}

		public string MailSMTPAddr
		{
			set{SMTPAddr = value;}
		}

		public bool MailSMTPDeleteUnableMessage
		{
			set{SMTPDeleteUnableMessage = value;}
		}

		public string MailPOP3Port
		{
			set{POP3Port = value;}
		}

		public string MailPOP3Addr
		{
			set{POP3Addr = value;}
		}

		public bool MailSMTPSsl
		{
			set{SMTPSsl = value;}	
		}

		public bool MailPOP3Ssl
		{
			set{POP3Ssl = value;}
		}
				
		public byte MailPOP3AuthenticationMode
		{
			set {POP3AuthenticationMode = value;}
		}

		/// <summary>
		/// ExchangeConnector reads this flag at every step to choose between IMAP4 and POP3
		/// commands, so it must not change during a run.
		/// </summary>
		public bool MailImapMode
		{
			get{return ImapMode;}
			set{ImapMode = value;}

		}

		public bool DisableNotify
		{
			get{return SilenteNotify;	}
			set{SilenteNotify = value;}
		}

		public bool EnableSendMail
		{
			get {return SendServiceMail;}
			set {SendServiceMail = value;}
		}

		public string MailTOSendMail
		{
			set {ServiceMailTO = value;}
		}

		/// <summary>
		/// Replacing the list swaps the reference the run searches; it is read but never cleared or
		/// added to here.
		/// </summary>
		public System.Collections.ArrayList HistoryReadMessageID
		{
			get{ return ReadMessageID;}
			set{ReadMessageID = value;}
		}

		public System.Collections.ArrayList HistoryReadMessageDateTime
		{
			get{return ReadMessageDateTime;}
			set{ReadMessageDateTime = value;}
		}

		/// <summary>
		/// Read-only view of a list that ExchangeConnector clears at the start of each run, so a
		/// caller must copy or read it before the next run.
		/// </summary>
		public System.Collections.ArrayList HistoryWriteMessageID
		{
			get{ return WriteMessageID;}
		}

		public System.Collections.ArrayList HistoryWriteMessageDateTime
		{
			get{return WriteMessageDateTime;}
		}

		public System.Collections.ArrayList HistoryReadWrongMessageID
		{
			get { return ReadWrongMessageID;}
			set { ReadWrongMessageID = value;}
		}

		public System.Collections.ArrayList HistoryWriteWrongMessageID
		{
			get{return WriteWrongMessageID;}
		}
		public System.Collections.ArrayList HistoryWriteWrongMessageDateTime
		{
			get {return WriteWrongMessageDateTime;}
		}

		/// <summary>
		/// POP3LapsTime is set from POP3ConnectTimeOut at the start of each run and is read only by
		/// the time-out check. In this class nothing lowers it, so error 704 fires only when a
		/// value at or below zero comes in through this setter while POP3ConnectTimeOut is
		/// positive.
		/// </summary>
		public int MailPOP3LapsTime
		{
			get{ return POP3LapsTime;}
			set{POP3LapsTime = value;}
		}

		public int MailPOP3ConnectTimeOut
		{
			set {POP3ConnectTimeOut = value;}
		}

		public byte MailPOP3AutoDetectRecipient
		{
			set {POP3AutoDetectRecipient = value;}
		}

		public string MailPOP3RoutingRecipient
		{
			set {POP3RoutingRecipient = value;}
		}

		public string MailPOP3RoutingRules
		{
			set {POP3RoutingRules = value;}
		}

		public string MailCatchAllCustomHeaderList
		{
			set { CatchAllCustomHeaderList = value;}
		}

		/// <summary>
		/// Debug1 and Debug2 are cleared at the start of each run and written nowhere else in this
		/// class.
		/// </summary>
		public string pDebug1
		{
			get{return Debug1;}
			set{Debug1 = value;}
		}

		public string pDebug2
		{
			get{return Debug2;}
			set{Debug2 = value;}
		}
 
		/// <summary>
		/// Opens the mailbox connection, adds SSL if set, reads the greeting, then hands off to
		/// IMAP4Mode or POP3Mode. The result is the message count, 0, or a negated error code.
		/// ModeTest suppresses event-log notification but not the service mail.
		/// </summary>
		public int POP3Connect(bool ModeTest, out string StrErrorInfo)
		{
			StrErrorInfo = string.Empty; 
//create TCP client from connection Endpoints
			try
			{	
				POP3Client = new TcpClient();					
				// A bad host or a non-numeric port both end in error 601.
				POP3Client.Connect(POP3Addr, System.Convert.ToInt32(POP3Port));
			}
			catch(Exception e)
			{
				string StrMessageInfo = "Unable to establish connection with the remote server "+ POP3Addr + ":" + POP3Port + ".\r\nUser: " + POP3User + ".\r\nDetails: " + e.Message ;
				int ErrorCode = 601;
				if (SilenteNotify == false && ModeTest == false) EventReg.EventNotify(StrMessageInfo, ErrorCode);
				if (SendServiceMail == true) SendMail.MSendServiceMail(StrMessageInfo, ServiceMailTO, SMTPAddr, string.Empty, string.Empty);
				StrErrorInfo = "Error code: " + ErrorCode + ". Description: " + StrMessageInfo;
				return ErrorCode * -1;
			}

			// Wrapping the stream and the TLS handshake are caught apart, so the handshake failure
			// gets its own code, 608.
			if (POP3Ssl == true)
			{
				try
				{
//ignore the anomaly of the certificate
					if (POP3IgnoreInvalidCertificate == true) POP3Stream = new SslStream(POP3Client.GetStream(), false, delegate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors err) { return true; });
					else POP3Stream = new SslStream(POP3Client.GetStream(), false);
				}
				catch(Exception e)
				{
					string StrMessageInfo = "Unable to establish a SSL connection with the remote server "+ POP3Addr + ":" + POP3Port + ".\r\nUser: " + POP3User + ".\r\nDetails: " + e.Message ;
					int ErrorCode = 601;
					if (SilenteNotify == false && ModeTest == false) EventReg.EventNotify(StrMessageInfo, ErrorCode);
					if (SendServiceMail == true) SendMail.MSendServiceMail(StrMessageInfo, ServiceMailTO, SMTPAddr, string.Empty, string.Empty);
					StrErrorInfo = "Error code: " + ErrorCode + ". Description: " + StrMessageInfo;
					POP3Client.Close();
					return ErrorCode * -1; 
				}

				// POP3Addr is the target host name for certificate checking. When
				// POP3IgnoreInvalidCertificate is true, the validation delegate returns true for
				// any certificate, so the handshake succeeds despite policy errors.
				try
				{
					((SslStream)POP3Stream).AuthenticateAsClient(POP3Addr);
				}
				catch(Exception e)
				{
					string StrMessageInfo = "Unable to authenticate with the remote server "+ POP3Addr + ":" + POP3Port + ".\r\nUser: " + POP3User + ".\r\nDetails: " + e.Message;
					int ErrorCode = 608;
					if (SilenteNotify == false && ModeTest == false) EventReg.EventNotify(StrMessageInfo, ErrorCode);
					if (SendServiceMail == true) SendMail.MSendServiceMail(StrMessageInfo, ServiceMailTO, SMTPAddr, string.Empty, string.Empty);
					StrErrorInfo = "Error code: " + ErrorCode + ". Description: " + StrMessageInfo;
					POP3Client.Close();
					return ErrorCode * -1;
				}
			}
			else
			{
				POP3Stream = POP3Client.GetStream();
			}

			// Commands go out as ASCII. Replies are decoded as ISO-8859-1, which maps each byte to
			// one char, so 8-bit message bytes survive the read and are turned back into the same
			// bytes when forwarded.
			POP3enc = new ASCIIEncoding();
			Encoding enc = Encoding.GetEncoding("iso-8859-1");
			POP3strReader = new StreamReader(POP3Stream, enc);

			try
			{
				// The greeting stays in POP3ServerResponse. POP3Mode takes the APOP timestamp from
				// it and checks that it starts with "+".
				POP3ServerResponse = POP3strReader.ReadLine();
			}
			catch(Exception e)
			{
				string StrMessageInfo = "Process of downloading their messages with the server "+ POP3Addr + ":" + POP3Port + " terminated with one or more errors.\r\nUser: " + POP3User + ".\r\nDetails: " + e.Message ;
				int ErrorCode = 604;
				if (SilenteNotify == false && ModeTest == false) EventReg.EventNotify(StrMessageInfo, ErrorCode);
				if (SendServiceMail == true) SendMail.MSendServiceMail(StrMessageInfo, ServiceMailTO, SMTPAddr, string.Empty, string.Empty);
				StrErrorInfo = "Error code: " + ErrorCode + ". Description: " + StrMessageInfo;
				POP3Client.Close();
				return ErrorCode * -1; 
			}

			// Both modes return the message count on success; in test mode they return 0 once
			// login succeeds.
			if(ImapMode == true) return IMAP4Mode(ModeTest, out StrErrorInfo );
			else return POP3Mode(ModeTest, out StrErrorInfo);
		}
		
		/// <summary>
		/// Runs up to five tagged IMAP steps: CAPABILITY, the login command, an optional SASL
		/// continuation, STATUS (LOGOUT in test mode) and SELECT. Every command is tagged
		/// "Client:", and IMAP4DetectEndOfStream stops reading at the line echoing that tag. After
		/// SELECT, the message count is parsed from the "* n EXISTS" reply line.
		/// </summary>
		private int IMAP4Mode(bool ModeTest, out string StrErrorInfo)
		{
			StrErrorInfo = string.Empty;
// Perform the negotiations between SMTP and IMAP4		
			bool user = true;
			bool cramauth = false, plainauth = false, digestmd5auth = false, gssapiauth = false;
			bool kerberosauth = false;

			// Stays -602 unless a step-2 reply is positive, so a test run whose login never
			// succeeded returns -602.
			int iRetCode = -602;
			string Response = string.Empty;
			AuthenticationMethods AM = new AuthenticationMethods();
			// With LOGIN, the i++ inside step 1 moves i to 2 before the reply is checked. The
			// LOGIN reply is therefore judged as step 2, giving success (iRetCode 0) or error 603,
			// and the loop goes on at step 3.
			for(int i=0;i<5;i++)
			{
				string MString = string.Empty;
				bool AuthMod = true;
				Response = string.Empty;
				switch(i)
				{
					case 0:
					{
						MString = "Client: CAPABILITY\r\n";
						break;
					}

					case 1:
					{
						switch(POP3AuthenticationMode)
						{
							case 0:
							{
								// In automatic mode CRAM-MD5 wins if CAPABILITY listed it;
								// otherwise LOGIN is used. The mode field is updated so step 2
								// sends the matching continuation.
								if(cramauth == true)
								{
									MString = "Client: AUTHENTICATE CRAM-MD5\r\n";
									POP3AuthenticationMode = 3;
								}
								else
								{
									MString = "Client: LOGIN " +POP3User + " " + POP3Pwd + "\r\n";
									POP3AuthenticationMode = 1;
									i++;
								}
								break;
							}

							case 1:
							{
								AuthMod = user;
								if(AuthMod == true)
								{
									MString = "Client: LOGIN " +POP3User + " " + POP3Pwd + "\r\n";
									i++;
								}
								else
								{
									MString = "Client: LOGOUT\r\n";
								}
								break;
							}

							// APOP has no IMAP form, so mode 2 sends LOGOUT and marks the method
							// unsupported.
							case 2:
							{
								AuthMod = false;
								MString = "Client: LOGOUT\r\n";
								break;
							}

							case 3:
							{
								AuthMod = cramauth;
								if(AuthMod == true)
									MString = "Client: AUTHENTICATE CRAM-MD5\r\n";
								else
									MString = "Client: LOGOUT\r\n";
								break;
							}

							case 4:
							{
								AuthMod = plainauth;
								if(AuthMod == true)
									MString = "Client: AUTHENTICATE PLAIN\r\n";
								else
									MString = "Client: LOGOUT\r\n";
								break;
							}

							// Modes 5 to 7 only record whether the server listed the mechanism;
							// each still sends LOGOUT and ends with error 606 when the server
							// answers with BYE.
							case 5:
							{
								AuthMod = digestmd5auth;
								MString = "Client: LOGOUT\r\n";
								break;
							}

							case 6:
							{
								AuthMod = gssapiauth;
								MString = "Client: LOGOUT\r\n";
								break;
							}
							case 7:
							{
								AuthMod = kerberosauth;
								MString = "Client: LOGOUT\r\n";
								break;
							}
						}
						break;
					}
					
					case 2:
					{
						switch(POP3AuthenticationMode)
						{
							case 3:
							{
								// POP3ServerResponse holds the last line of the AUTHENTICATE
								// reply, the "+ " challenge, which the CRAM-MD5 answer is computed
								// from.
								MString = AM.CramMD5Auth(POP3ServerResponse, POP3User, POP3Pwd) + "\r\n";
								break;
							}
							case 4:
							{
								// The third argument is false here and true in POP3Mode;
								// AuthenticationMethods decides what it changes.
								MString = AM.PlainAuth(POP3User, POP3Pwd, false) + "\r\n";
								break;
							}

							default:
							{
								MString = "Client: LOGOUT\r\n";
								break;
							}
						}
						break;
					}

					case 3:
					{
						// The STATUS reply is collected but not parsed; the count comes from the
						// SELECT reply in step 4.
						if(ModeTest == true) MString = "Client: LOGOUT\r\n";
						else MString = "Client: STATUS " + ImapFolder + " (UNSEEN)\r\n";
						break;
					}

					case 4:
					{ 
						MString = "Client: SELECT " + ImapFolder + "\r\n";
						break;
					}
				}

				// Every step, including LOGOUT fallbacks, is written before its reply is read, so
				// even an unsupported method gets a reply to classify.
				POP3WriteBuffer = POP3enc.GetBytes(MString);
				POP3Stream.Write(POP3WriteBuffer, 0, POP3WriteBuffer.Length);
				
				try
				{
					// Collects every line of one reply into Response until the tagged completion,
					// a BAD/NO/PREAUTH line or a "+ " continuation. A read time-out or broken
					// stream is reported as 604.
					while (true)
					{
						POP3ServerResponse = POP3strReader.ReadLine();
						Response = Response + POP3ServerResponse + "\r\n";
						if(IMAP4DetectEndOfStream(POP3ServerResponse) == true) break;
					}
				}
				catch(Exception e)
				{
					string StrMessageInfo = "The remote IMAP4 server "+ POP3Addr + ":" + POP3Port + " does not respond within the allotted time.\r\nUser: " + POP3User + ".\r\nDetails: " + e.Message ;
					int ErrorCode = 604;
					if (SilenteNotify == false && ModeTest == false) EventReg.EventNotify(StrMessageInfo, ErrorCode);
					if (SendServiceMail == true) SendMail.MSendServiceMail(StrMessageInfo, ServiceMailTO, SMTPAddr, string.Empty, string.Empty);
					StrErrorInfo = "Error code: " + ErrorCode + ". Description: " + StrMessageInfo;
					return ErrorCode * -1; 
				}
				
				// IMAP4Rserver scans the whole collected reply, so "OK" in any untagged line also
				// counts as success.
				if(IMAP4Rserver(Response) == 0)
				{
					if(i == 0)
					{
						// Step 0 sets the mechanism flags that automatic mode and modes 3 to 7
						// read in step 1.
						AM.IMAP4GetCapabilityList(Response, out plainauth, out digestmd5auth, out gssapiauth, out cramauth, out kerberosauth);
					}
					else if(i == 2)
					{
						iRetCode = 0;
					}
				}
				else
				{
					// After a LOGOUT fallback the server answers with BYE, which is what marks the
					// method as unsupported.
					if(i == 1 && AuthMod == false && IMAP4Rserver(Response) == 1)
					{
						POP3Client.Close();
						string StrMessageInfo = "Unsupported authentication mechanism.\r\nServer: " + POP3Addr + ":" + POP3Port + ".\r\nUser: " + POP3User;
						int ErrorCode = 606;
						if (SilenteNotify == false && ModeTest == false) EventReg.EventNotify(StrMessageInfo, ErrorCode);
						if (SendServiceMail == true) SendMail.MSendServiceMail(StrMessageInfo, ServiceMailTO, SMTPAddr, string.Empty, string.Empty);
						StrErrorInfo = "Error code: " + ErrorCode + ". Description: " + StrMessageInfo;
						return ErrorCode * -1; 
					}
					
					if(IMAP4Rserver(Response) < 0 && i == 2)
					{
						string StrMessageInfo = "Access not allowed.\r\nServer: " + POP3Addr + ":" + POP3Port + ".\r\nUser: " + POP3User;
						int ErrorCode = 603;
						IMAP4Logout();
						if (SilenteNotify == false && ModeTest == false) EventReg.EventNotify(StrMessageInfo, ErrorCode);
						if (SendServiceMail == true) SendMail.MSendServiceMail(StrMessageInfo, ServiceMailTO, SMTPAddr, string.Empty, string.Empty);
						StrErrorInfo = "Error code: " + ErrorCode + ". Description: " + StrMessageInfo;
						return ErrorCode * -1; 
					}
				}
				
				// In test mode the loop ends after the LOGOUT sent at step 3, returning 0 if login
				// succeeded or -602 otherwise.
				if(i == 3 && ModeTest) 
				{
					POP3Client.Close();
					return iRetCode;
				}
			}
			AM = null;
			// Response now holds the SELECT reply. Without an EXISTS line the connection is closed
			// and 0 is returned.
			if(Response.ToUpper().Contains(" EXISTS") == true)
			{
				string[] sep = new string[] { "\r\n" };
				string[] data = Response.Split(sep, StringSplitOptions.None);
				for(int i=0;i<data.Count();i++)
				{
					if(data[i].ToUpper().Contains(" EXISTS")== true)
					{
						// Skips the leading "* " and the trailing " EXISTS" (7 chars). For
						// example, "* 12 EXISTS" has length 11, Substring(2, 2) is "12", and 12 is
						// returned. Text that does not parse gives 0.
						try	{iRetCode = System.Convert.ToInt32(data[i].Substring(2, data[i].Length - (2 + 7)));}
						catch	{iRetCode = 0;}
						break;
					}
				}
			}
			else
			{
				POP3Client.Close();
				return 0;
			}
			return iRetCode;
		}

		/// <summary>
		/// Authenticates over POP3 in three steps, then sends STAT. Step 0 sends APOP, AUTH or
		/// USER; step 1 sends PASS or the SASL answer; step 2 sends STAT, or QUIT in test mode.
		/// Before each step the previous reply must start with "+", otherwise QUIT is sent and 602
		/// or 603 is returned.
		/// </summary>
		private int POP3Mode(bool ModeTest, out string StrErrorInfo)
		{
			StrErrorInfo = string.Empty;
			int HowManyMessage = 0;
// Perform the negotiations between SMTP and POP3		
			string POP3Response = POP3ServerResponse;
			bool user = true;
			bool cramauth = false, plainauth = false, digestmd5auth = false, gssapiauth = false;
			bool kerberosauth = false;
			AuthenticationMethods AM = new AuthenticationMethods();
			string CAPAList = string.Empty;

			// MakeCAPAList ends by setting POP3ServerResponse to "+" so the first step passes the
			// gate. A greeting without "+" is blanked instead, so the first step fails it and
			// returns 602.
			if(POP3RServer(POP3ServerResponse) == true) MakeCAPAList(ref CAPAList);
			else POP3ServerResponse = string.Empty;
			// APOP is a single command, so its i++ skips step 1 and the APOP reply is checked when
			// the STAT step comes.
			for(int i=0;i<3;i++)
			{
				string MString = string.Empty;
				string APOPResponse = string.Empty;
				bool SupportedMethod = true;
				switch(i)
				{
					case 0:
					{
						AM.POP3GetSASL(CAPAList, out plainauth, out digestmd5auth, out gssapiauth, out cramauth, out kerberosauth);

						switch(POP3AuthenticationMode)
						{
							case 0:
							{
								// AM.APOPAuth returns an empty string when no digest can be built;
								// then CRAM-MD5 is tried if CAPA listed it, otherwise USER/PASS.
								APOPResponse = AM.APOPAuth(POP3Response, POP3Pwd);
								if(APOPResponse != string.Empty)
								{
									MString = "APOP " + POP3User + " " + APOPResponse + "\r\n";
									i++;
								}
								else if(cramauth == true)
								{
									MString = "AUTH CRAM-MD5\r\n";
									POP3AuthenticationMode = 3;
								}
								else
								{
									MString = "USER " + POP3User + "\r\n";
									POP3AuthenticationMode = 1;
								}
								break;
							}
							case 1:
							{
								SupportedMethod = user;
								if(SupportedMethod == true)
									MString = "USER " + POP3User + "\r\n";
								else
									MString = "QUIT\r\n";
								break;
							}
							case 2:
							{
								APOPResponse = AM.APOPAuth(POP3Response, POP3Pwd);
								if(APOPResponse == string.Empty)
								{
									MString = "QUIT\r\n";
									SupportedMethod = false;
								}
								else
								{
									MString = "APOP " + POP3User + " " + APOPResponse + "\r\n";
									i++;
								}
								break;
							}
							case 3:
							{
								SupportedMethod = cramauth;
										if(SupportedMethod == true)
									MString = "AUTH CRAM-MD5\r\n";
								else
									MString = "QUIT\r\n";
								break;
							}
							case 4:
							{
								SupportedMethod = plainauth;
								if(SupportedMethod == true)
									MString = "AUTH PLAIN\r\n";
								else
									MString = "QUIT\r\n";
								break;
							}
							// Modes 5 to 7 only note whether the mechanism was listed; each sends
							// QUIT and ends with error 606 after the reply.
							case 5:
							{
								SupportedMethod = digestmd5auth;
								MString = "QUIT\r\n";
								break;
							}

							case 6:
							{
								SupportedMethod = gssapiauth;
								MString = "QUIT\r\n";
								break;
							}
							case 7:
							{
								SupportedMethod = kerberosauth;
								MString = "QUIT\r\n";
								break;
							}
						}
						break;
					}
					
					case 1:
					{
						switch(POP3AuthenticationMode)
						{
							case 1:
							{
								MString = "PASS " + POP3Pwd + "\r\n";
								break;
							}
							case 3:
							{
								MString = AM.CramMD5Auth(POP3ServerResponse, POP3User, POP3Pwd) + "\r\n";
								break;
							}
							case 4:
							{
								MString = AM.PlainAuth(POP3User, POP3Pwd, true) +  "\r\n";
								break;
							}

							default:
							{
								MString = "QUIT\r\n";
								break;
							}
						}
						break;
					}
					
					case 2:
					{
						if(ModeTest == true) MString = "QUIT\r\n";
						else MString = "STAT\r\n";
						break;
					}
				}

				// Taken from the reply before it is replaced, so a server saying "access not
				// allowed" gets 603 instead of 602.
				bool AccessDenied = POP3ServerResponse.ToLower().Contains("access not allowed");
				
				// Each command is sent only if the reply to the previous one was positive; the
				// reply to the last command (STAT) is parsed after the loop.
				if(POP3RServer(POP3ServerResponse) == true)
				{
					POP3WriteBuffer = POP3enc.GetBytes(MString);
					POP3Stream.Write(POP3WriteBuffer, 0, POP3WriteBuffer.Length);

					try
					{
						POP3ServerResponse = POP3strReader.ReadLine();
					}
					catch(Exception e) 
					{
						string StrMessageInfo = "The remote POP3 server "+ POP3Addr + ":" + POP3Port + " does not respond within the allotted time.\r\nUser: " + POP3User + ".\r\nDetails: " + e.Message ;
						int ErrorCode = 604;
						if (SilenteNotify == false && ModeTest == false) EventReg.EventNotify(StrMessageInfo, ErrorCode);
						if (SendServiceMail == true) SendMail.MSendServiceMail(StrMessageInfo, ServiceMailTO, SMTPAddr, string.Empty, string.Empty);
						StrErrorInfo = "Error code: " + ErrorCode + ". Description: " + StrMessageInfo;
						return ErrorCode * -1; 
					}
					
					// The QUIT fallback has been sent and answered; the connection is closed and
					// the run stops with 606.
					if(SupportedMethod == false)
					{
						POP3Client.Close();
						string StrMessageInfo = "Unsupported authentication mechanism.\r\nServer: " + POP3Addr + ":" + POP3Port + ".\r\nUser: " + POP3User;
						int ErrorCode = 606;
						if (SilenteNotify == false && ModeTest == false) EventReg.EventNotify(StrMessageInfo, ErrorCode);
						if (SendServiceMail == true) SendMail.MSendServiceMail(StrMessageInfo, ServiceMailTO, SMTPAddr, string.Empty, string.Empty);
						StrErrorInfo = "Error code: " + ErrorCode + ". Description: " + StrMessageInfo;
						return ErrorCode * -1; 
					}
				}
				else
				{
					POP3WriteBuffer = POP3enc.GetBytes("QUIT\r\n");
					POP3Stream.Write(POP3WriteBuffer, 0, POP3WriteBuffer.Length);

// Some servers go not responding to QUIT; raises an error, catch the error continue the process
					try
					{
						POP3ServerResponse = POP3strReader.ReadLine();
					}
					catch{}
					
					// The mailbox socket is closed here, after the QUIT attempt, whatever its
					// reply.
					POP3Client.Close();
					string StrMessageInfo = "Authentication failed or access not allowed.\r\nServer: " + POP3Addr + ":" + POP3Port + ".\r\nUser: " + POP3User;
					int ErrorCode = 602;
					if(AccessDenied == true) ErrorCode = 603;
					if (SilenteNotify == false && ModeTest == false) EventReg.EventNotify(StrMessageInfo, ErrorCode);
					if (SendServiceMail == true) SendMail.MSendServiceMail(StrMessageInfo, ServiceMailTO, SMTPAddr, string.Empty, string.Empty);
					StrErrorInfo = "Error code: " + ErrorCode + ". Description: " + StrMessageInfo;
					return ErrorCode * -1;
				}
			}
			
			AM = null;
			                
			// In test mode step 2 sent QUIT, so a successful login returns 0 with the socket
			// closed.
			if(ModeTest == true)
			{
				POP3Client.Close();
				return 0;
			}
			// A zero count also sends QUIT and closes the socket; ExchangeConnector then returns 0
			// without touching the stream again.
			HowManyMessage = POP3GetHowManyMessage(POP3ServerResponse);
			if(HowManyMessage == 0)
			{
				POP3WriteBuffer = POP3enc.GetBytes("QUIT\r\n");
				POP3Stream.Write(POP3WriteBuffer, 0, POP3WriteBuffer.Length);
				POP3Client.Close();
			}
			return HowManyMessage;
		}

		/// <summary>
		/// Opens one SMTP session for one recipient and leaves it ready for message data. Returns 0
		/// on success, 100 when no recipient was given (outside test mode), or a negated error. On
		/// 702 or 703 the socket stays open; ExchangeConnector sends QUIT and closes it.
		/// </summary>
		public int SMTPConnect(bool ModeTest, string MailFrom, string TmpRecipient, out string StrErrorInfo)
		{
			byte[] WriteBuffer = new byte[1024];	
			int RetCode = 0;
			string ServerResponse = string.Empty;
			int srvRetCode = 0;
			StrErrorInfo = string.Empty;

			// 100 is not an error: ExchangeConnector takes it to mean keep the message on the
			// mailbox server and forward nothing.
			if((TmpRecipient == null || TmpRecipient == string.Empty) && ModeTest == false) return 100;

//Connect SMTP server and home Exchange service			
			try
			{
				SMTPClient = new TcpClient();					
				SMTPClient.Connect(SMTPAddr, System.Convert.ToInt32(SMTPPort));
			}
			catch(Exception e)
			{
				string StrMessageInfo = "Unable to connect to Exchange server.\r\nRecipient: " + TmpRecipient + "\r\nDetails: " + e.Message  ;
				int ErrorCode = 701;
				if (SilenteNotify == false && ModeTest == false) EventReg.EventNotify(StrMessageInfo, ErrorCode);
				if (SendServiceMail == true) SendMail.MSendServiceMail(StrMessageInfo, ServiceMailTO, SMTPAddr, string.Empty, string.Empty);
				StrErrorInfo = "Error code: " + ErrorCode + ". Description: " + StrMessageInfo;
				return ErrorCode * -1;
			}

			if(SMTPSsl == true)
			{	
				try
				{
					// No validation delegate is given, so the SMTP certificate goes through
					// default validation, unlike the mailbox option.
					SMTPStream = new SslStream(SMTPClient.GetStream(), false);
				}
				catch(Exception e)
				{
					string StrMessageInfo = "Unable to connect to Exchange server.\r\nRecipient: " + TmpRecipient + "\r\nDetails: " + e.Message;
					int ErrorCode = 701;
					if (SilenteNotify == false && ModeTest == false) EventReg.EventNotify(StrMessageInfo, ErrorCode);
					if (SendServiceMail == true) SendMail.MSendServiceMail(StrMessageInfo, ServiceMailTO, SMTPAddr, string.Empty, string.Empty);
					StrErrorInfo = "Error code: " + ErrorCode + ". Description: " + StrMessageInfo;
					return ErrorCode * -1; 
				}

				try
				{
					((SslStream)SMTPStream).AuthenticateAsClient(SMTPAddr);
				}
				catch(Exception e)
				{
					string StrMessageInfo = "Unable to connect to the Exchange server with SSL secure connection.\r\nRecipient: " + TmpRecipient + ".\r\nDetails: " + e.Message;
					int ErrorCode = 701;
					if (SilenteNotify == false && ModeTest == false) EventReg.EventNotify(StrMessageInfo, ErrorCode);
					if (SendServiceMail == true) SendMail.MSendServiceMail(StrMessageInfo, ServiceMailTO, SMTPAddr, string.Empty, string.Empty);
					StrErrorInfo = "Error code: " + ErrorCode + ". Description: " + StrMessageInfo;
					return ErrorCode * -1; 
				}
			}
			else
			{
				SMTPStream = SMTPClient.GetStream();
			}

			// The reader uses its default decoding. Only status lines are read through it, so
			// ASCII replies are enough.
			SMTPstrReader = new StreamReader(SMTPStream);
			SMTPenc = new ASCIIEncoding();
			ServerResponse = SMTPstrReader.ReadLine();
			
			// The greeting must not start with 4 or 5 and must begin with a three-digit code.
			if(SMTPRServer(ServerResponse, ref srvRetCode) == true)
			{
//TEST SMTP
				if(ModeTest == true) 
				{
					// Test mode sends RSET and closes at once; only greeting code 220 counts as
					// success, any other accepted code gives -20.
					WriteBuffer = SMTPenc.GetBytes("RSET\r\n");
					SMTPStream.Write(WriteBuffer, 0 ,WriteBuffer.Length);
					SMTPClient.Close();
					if(srvRetCode == 220) return 0;
					return -20; //Connected but response not valid
				}
//Connect thanks Exchange server
				for(int i=0;i<4;i++)
				{
					// Sends HELO, MAIL FROM, RCPT TO and DATA in order. Each is sent only if the
					// reply read just before it was not 4xx or 5xx. The reply to DATA is read but
					// not judged here, so the stream sits ready for message text.
					string SMTPCommand = string.Empty;
					switch(i)
					{
						case 0:
						{
							// The HELO name is this host's DNS name joined with its domain name by
							// GetFQDN.
							SMTPCommand = "HELO " + GetFQDN() + "\r\n";
							break;
						}
						case 1:
						{
							SMTPCommand = "MAIL FROM: " + MailFrom + "\r\n";
							break;
						}
						case 2:
						{
							SMTPCommand = "RCPT TO: " + TmpRecipient + "\r\n";
							break;
						}
						case 3:
						{
							SMTPCommand = "DATA\r\n";
							break;
						}
					}
					if(SMTPRServer(ServerResponse, ref srvRetCode) == true)
					{
						WriteBuffer = SMTPenc.GetBytes(SMTPCommand);
						SMTPStream.Write(WriteBuffer, 0 ,WriteBuffer.Length);
						ServerResponse = SMTPstrReader.ReadLine();
					}
					else
					{
						// A refusal at HELO, MAIL FROM or RCPT TO is answered with RSET and QUIT.
						// This path raises an event notification but sends no service mail.
						int ErrorCode = 703;
						string strInfo = "The Exchange server has halted operations of downloading messages.\r\nThe message will remain on the POP3 server. (Mail From: " + MailFrom + ", To Recipient: " + TmpRecipient + ")" + "\r\nSMTP Server response: " + ServerResponse;
						WriteBuffer = SMTPenc.GetBytes("RSET\r\n");
						SMTPStream.Write(WriteBuffer, 0 ,WriteBuffer.Length);
						ServerResponse = SMTPstrReader.ReadLine();
						WriteBuffer = SMTPenc.GetBytes("QUIT\r\n");
						SMTPStream.Write(WriteBuffer, 0 ,WriteBuffer.Length);
						ServerResponse = SMTPstrReader.ReadLine();
						if (SilenteNotify == false) EventReg.EventNotify(strInfo, ErrorCode);
						StrErrorInfo = "Error code: " + ErrorCode + ". Description: " + strInfo;
						return ErrorCode * -1; 
					}
				}
			}
			else
			{
				// Reached when the greeting was 4xx, 5xx or had no three-digit code.
				string StrMessageInfo = "Unable to connect to the Exchange server.\r\nRecipient: " + TmpRecipient + ".";
				int ErrorCode = 702;
				if (SilenteNotify == false) EventReg.EventNotify(StrMessageInfo, ErrorCode);
				if (SendServiceMail == true) SendMail.MSendServiceMail(StrMessageInfo, ServiceMailTO, SMTPAddr, string.Empty, string.Empty);
				StrErrorInfo = "Error code: " + ErrorCode + ". Description: " + StrMessageInfo;
				return ErrorCode * -1;  // connected but invalid response
			}
			return RetCode;
		}

		/// <summary>
		/// Runs one full pass: connect, list the messages, then for each message decide from the
		/// history lists whether to download, delete or skip it. It forwards the message to one or
		/// more SMTP recipients and records IDs in the Write lists. Returns 0 after a full pass,
		/// the connect result when it is 0 or negative, or a negated error that aborts the pass.
		/// </summary>
		public int ExchangeConnector(out string StrErrorInfo)
		{
			int RetCode = 0;
			int HowManyMessage = 0;
			string MessageHeader = string.Empty;
			bool WrongMessageFlag = true;
			StrErrorInfo = string.Empty;
							
			// Restarts the time-out budget from the configured value on every run.
			POP3LapsTime = POP3ConnectTimeOut;			
				
			// Clears the output history so it reflects this run only. The Read lists are left as
			// the caller set them.
			WriteMessageID.Clear();
			WriteMessageDateTime.Clear();
			WriteWrongMessageID.Clear();
			WriteWrongMessageDateTime.Clear();
			Debug1 = string.Empty;
			Debug2 = string.Empty;
			
			// A positive result means authenticated with messages waiting. Anything else is
			// returned as-is, because POP3Connect already reported it.
			HowManyMessage = POP3Connect(false, out StrErrorInfo);
			if(HowManyMessage > 0)
			{
				System.Collections.ArrayList POP3MessagesIDList = new System.Collections.ArrayList();
				System.Collections.ArrayList POP3MessagesSizeList = new System.Collections.ArrayList();
				System.Collections.ArrayList IMAP4MessagesIndexList = new System.Collections.ArrayList();
				StrErrorInfo = string.Empty;

				int HowManyPOP3OrIMAP;
				// In IMAP the EXISTS count only bounds how many lines IMAP4MakeOctectList reads;
				// the number of messages processed becomes the count of UIDs found by the search.
				HowManyPOP3OrIMAP = HowManyMessage;
				if(ImapMode == true)
				{
					// IMAP4MakeIDList returns 0 when the search finds nothing; the session is
					// logged out and the run returns 0.
					HowManyMessage = IMAP4MakeIDList(ref POP3MessagesIDList);
					if(HowManyMessage == 0)
					{
						IMAP4Logout();
						return HowManyMessage;
					}
//FirstUID							
					string UID = string.Empty;
					// Index 0 holds a placeholder, so the count is above 1 whenever a UID was
					// found. The fetch range runs from the first to the last UID, for example
					// "4:9", or "4:4" for a single message.
					if(POP3MessagesIDList.Count > 1)
						UID = POP3MessagesIDList[POP3MessagesIDList.Count -1].ToString();
					IMAP4MakeOctectList(POP3MessagesIDList[1].ToString(), UID, HowManyPOP3OrIMAP, ref POP3MessagesSizeList, ref IMAP4MessagesIndexList);
				}
				else
				{
					// Both lists start with a placeholder at index 0, so list[i] lines up with
					// POP3 message number i.
					POP3MakeIDList(ref POP3MessagesIDList);
					POP3MakeOctectList(ref POP3MessagesSizeList);
				}
				
//ExchangeMode
				
				for(int i=1;i<=HowManyMessage;i++)
				{
					// In IMAP the sequence number from the FETCH reply is used for FETCH and
					// STORE, while the loop index only picks list entries.
					int IMAPIndex = i;
					if(ImapMode == true) IMAPIndex = System.Convert.ToInt32(IMAP4MessagesIndexList[i]);
					string MsgID = string.Empty;
					// The ID is used only when the list length fits the message count; otherwise
					// it stays empty and the history match and recording use the empty string.
					if(POP3MessagesIDList.Count == (HowManyMessage + 1))
					{
						MsgID = POP3MessagesIDList[i].ToString();
					}
					DateTime IDDateTime = System.DateTime.Now;
					int SMTPRetCode = 0;

					// Starts at keep. A message not yet in the read history is downloaded; one
					// already in it is not downloaded again.
					POP3DelMessageFlag = false;
					int TempHistoryIndex = -1;
					// A match also loads the recorded time; an unparsable time becomes
					// DateTime.MinValue, so the message counts as old enough to delete.
					for(int j=0; j<this.ReadMessageID.Count;j++)
					{
						if(ReadMessageID[j].ToString() == MsgID)
						{
							try{IDDateTime = System.Convert.ToDateTime(ReadMessageDateTime[j]);}
							catch{IDDateTime = System.DateTime.MinValue;}
							TempHistoryIndex = j;
							break;
						}
					}

					if(TempHistoryIndex == -1)
					{
						POP3DWNLDFlag = true;
					}
					else
					{
						POP3DWNLDFlag = false;
						// Deletes when the recorded time plus the retention days is already past.
						// Example: recorded 10 days ago with 7 days kept means it expired 3 days
						// ago, so it is deleted; with 14 days kept it stays.
						if(IDDateTime.AddDays(POP3DaysToLeaveOnServer).CompareTo(System.DateTime.Now) < 0) POP3DelMessageFlag = true;
						// Zero retention days means a message already downloaded is never deleted
						// by age.
						if(POP3DaysToLeaveOnServer == 0) POP3DelMessageFlag = false;
					}	
							
					// Without leave-on-server every message is deleted, new ones right after
					// successful delivery and known ones at once.
					if(POP3LeaveMsgOnPOP3Server == false) POP3DelMessageFlag = true;
					
					// A refused message is never downloaded again. Whether it is deleted depends
					// only on SMTPDeleteUnableMessage, overriding the age rule.
					for(int j=0; j<ReadWrongMessageID.Count;j++)
					{
						if(ReadWrongMessageID[j].ToString() == MsgID)
						{
							POP3DWNLDFlag = false;
							POP3DelMessageFlag = SMTPDeleteUnableMessage;
							break;
						}
					}
					
					// The size is kept only to decide whether the body is copied into the refusal
					// service mail.
					int Msgsize = 0;
					if(POP3MessagesSizeList.Count == (HowManyMessage + 1))
					{
						try{Msgsize = System.Convert.ToInt32(POP3MessagesSizeList[i].ToString());}
						catch{}
					}
						// Messages that are not downloaded are deleted here at once; downloaded
						// ones are deleted only after delivery.
						if(POP3DelMessageFlag == true && POP3DWNLDFlag == false) POP3_IMAP4_DeleteMessage(IMAPIndex);
						if(POP3DWNLDFlag == true)
						{
							byte[] WriteBuffer = new byte[1024];
							bool WriteToLOG = true;
							byte AutoDetect = POP3AutoDetectRecipient;
							System.Collections.ArrayList RoutRecip = new System.Collections.ArrayList();
							System.Collections.ArrayList RoutRule = new System.Collections.ArrayList();
							System.Collections.ArrayList SMTPRecipientList = new System.Collections.ArrayList();
							// The default single recipient; routing and catch-all clear it and
							// fill their own list.
							SMTPRecipientList.Add(SMTPActiveDirectoryUser);
							// Number of deliveries for this message. Each pass of the recipient
							// loop retrieves the whole message again and opens a new SMTP session.
							int CatchAllCounter = 1;
//AutoDetect mode (1 - ENABLE, 0 - DISABLE - 2 - ENABLE CATCH ALL)
							for(int fCntr = 0; fCntr < CatchAllCounter; fCntr++)
							{
								// Per-delivery state. TempStringBuffer holds one body line at a
								// time before it is written to SMTP.
								int HeaderKeepPoint = 0;
								string TempStringBuffer = string.Empty;
								string SMTPerrorMessage = string.Empty;
								// Reset for each delivery, so only a refusal in this pass marks
								// the message as wrong.
								WrongMessageFlag = false;
//NOTE: EXCHANGE RETURN STRING WITH INDEX WHEN USE FETCH COMMAND IMAP4

								POP3_IMAP4_RetrieveMessage(IMAPIndex);
								// Reads the status line, then header lines up to the blank line.
								// On a bad header it returns an empty string, and the empty-header
								// branch below then drains the message without forwarding it.
								MessageHeader = POP3_IMAP4_GETHeader(ref HeaderKeepPoint, out StrErrorInfo);
								string MessageFrom = MIMEExtratFROM(MessageHeader);
								string MessageTO = MIMEExtratParameter(MessageHeader, "To");
								string MessageCC = MIMEExtratParameter(MessageHeader, "Cc");
								string MessageHeader_Expended = MessageHeader;
								// Routing rules are matched against the lowercased To and Cc
								// values joined together.
								string MessageToCcCat = MessageTO + MessageCC;

								// Routing mode: every recipient whose rule matches To plus Cc gets
								// a copy. AutoDetect is then set to 0, so later passes of the
								// recipient loop reuse the list built here.
								if(AutoDetect == 1)
								{
									SMTPRecipientList.Clear();
									// Empty or null rules are replaced in the fields by "§" and
									// reported as 706. The "§" fails the length check just below,
									// so later messages are reported as 705 instead of 706.
									if(POP3RoutingRecipient == string.Empty || POP3RoutingRules == string.Empty || POP3RoutingRecipient == null || POP3RoutingRules == null)
									{
										POP3RoutingRecipient = "§";
										POP3RoutingRules = "§";
										string StrMessageInfo = "An error was detected in the routing rules format.";
										int ErrorCode = 706;
										if (SilenteNotify == false) EventReg.EventNotify(StrMessageInfo, ErrorCode);
										if (SendServiceMail == true) SendMail.MSendServiceMail(StrMessageInfo, ServiceMailTO, SMTPAddr, string.Empty, string.Empty);
										StrErrorInfo = "Error code: " + ErrorCode + ". Description: " + StrMessageInfo;
									}

									// "§" separates entries. The recipient list and the rule list
									// must split into the same number of parts, matched by
									// position, or the configuration is reported as 705 and
									// nothing is routed.
									if(POP3RoutingRecipient.Contains('§') == true || POP3RoutingRules.Contains('§') == true)
									{
										if(POP3RoutingRecipient.Length > 3 && POP3RoutingRules.Length > 3)
										{
											RoutRecip.AddRange(SplitItems(POP3RoutingRecipient, '§'));
											RoutRule.AddRange(SplitItems(POP3RoutingRules, '§'));
											if(RoutRule.Count != RoutRecip.Count) 
											{
												RoutRecip = null;
												RoutRule = null;
												string StrMessageInfo = "Users configuration file, corrupt.";
												int ErrorCode = 705;
												if (SilenteNotify == false) EventReg.EventNotify(StrMessageInfo, ErrorCode);
												if (SendServiceMail == true) SendMail.MSendServiceMail(StrMessageInfo, ServiceMailTO, SMTPAddr, string.Empty, string.Empty);
												StrErrorInfo = "Error code: " + ErrorCode + ". Description: " + StrMessageInfo;
											}
										}
										else 
										{
											RoutRecip = null;
											RoutRule = null;
											string StrMessageInfo = "Users configuration file, corrupt.";
											int ErrorCode = 705;
											if (SilenteNotify == false) EventReg.EventNotify(StrMessageInfo, ErrorCode);
											if (SendServiceMail == true) SendMail.MSendServiceMail(StrMessageInfo, ServiceMailTO, SMTPAddr, string.Empty, string.Empty);
											StrErrorInfo = "Error code: " + ErrorCode + ". Description: " + StrMessageInfo;
										}
									}
									else 
									{
										// A value without "§" is one recipient paired with one
										// rule.
										RoutRecip.Add(POP3RoutingRecipient);
										RoutRule.Add(POP3RoutingRules);
									}
									
									if(RoutRecip != null && RoutRule != null)
									{
										for(int cnt = 0;cnt < RoutRecip.Count;cnt++)
										{
											bool Rule = true;
											System.Collections.ArrayList RoutRuleClass = new System.Collections.ArrayList();
											// "+" joins rule parts that must all be substrings of
											// To plus Cc; an empty part fails the rule. The header
											// values were lowercased, so a rule part with
											// uppercase letters never matches. Example:
											// "sales+europe" needs both words present.
											RoutRuleClass.AddRange(SplitItems(RoutRule[cnt].ToString(), '+'));
											foreach(string RuleClass in RoutRuleClass)
											{
												if(RuleClass == string.Empty) Rule = false;
												else Rule = Rule & MessageToCcCat.Contains(RuleClass);
											}
											
											if(Rule == true) SMTPRecipientList.Add(RoutRecip[cnt]);
										}
									}

									// With no match a single empty recipient is added. SMTPConnect
									// returns 100 for it, and the message stays on the server,
									// unforwarded.
									if(SMTPRecipientList.Count > 0)
									{
										CatchAllCounter = SMTPRecipientList.Count;
										WriteToLOG = false;
									}
									else SMTPRecipientList.Add(string.Empty);
									// WriteToLOG goes false while several deliveries follow, so
									// history and deletion wait for the last one.
									AutoDetect = 0;								
								}
								else if(AutoDetect >=2)
								{
									// Catch-all mode: every address in To, Cc, Bcc and the listed
									// custom headers that passes ActiveDirectory.ExistADAddress
									// and isEmail gets a copy.
									SMTPRecipientList.Clear();

									// The parts are joined with commas, so splitting below yields
									// one address per item, with empty items where a part was
									// empty.
									string MessageAllTo = MIMEExtratToCcBbc(MessageHeader, "TO") + "," + MIMEExtratToCcBbc(MessageHeader, "CC") + "," + MIMEExtratToCcBbc(MessageHeader, "BCC");
									// Spaces are stripped from the stored field itself, so the
									// list stays without spaces for later messages.
									CatchAllCustomHeaderList = CatchAllCustomHeaderList.Replace(" ", string.Empty);
									if(CatchAllCustomHeaderList.Length > 0)
									{
										System.Collections.ArrayList CatchAllCustHeaderList = new System.Collections.ArrayList();
										CatchAllCustHeaderList.AddRange(SplitItems(CatchAllCustomHeaderList, ','));
										foreach(string HeaderStrVal in CatchAllCustHeaderList)
										{
											if(HeaderStrVal.Length > 0) MessageAllTo = MessageAllTo + MIMEExtratToCcBbc(MessageHeader, HeaderStrVal) + ",";
										}
									}
									
									System.Collections.ArrayList MessageAllToAddress = new System.Collections.ArrayList();
									MessageAllToAddress.AddRange(SplitItems(MessageAllTo, ','));
									foreach(string StrVal in MessageAllToAddress)
									{
										// Empty items and display names fail isEmail, so only
										// valid addresses known to the directory are kept.
										if(ActiveDirectory.ExistADAddress(StrVal) == true && isEmail(StrVal) == true) SMTPRecipientList.Add(StrVal);
									}

//Duplicated Removed
									SMTPRecipientList = RemoveDuplicate(SMTPRecipientList);
									MessageAllToAddress = null;

									// Duplicates were removed first, so an address named in both
									// To and Cc gets one copy.
									if(SMTPRecipientList.Count > 0)
									{
										CatchAllCounter = SMTPRecipientList.Count;
										WriteToLOG = false;
									}
									else SMTPRecipientList.Add(string.Empty);
									AutoDetect = 0;
								}
								
								// Only the last delivery may record history and delete. Example:
								// with three recipients, passes 0 and 1 leave WriteToLOG false and
								// pass 2 sets it true.
								if(fCntr == (CatchAllCounter - 1)) WriteToLOG = true;
								// ExtractRoutingRecipient drops any prefix up to the first
								// backslash before the address goes into RCPT TO.
								SMTPRetCode = SMTPConnect(false, MessageFrom, ExtractRoutingRecipient((string)SMTPRecipientList[fCntr]), out StrErrorInfo);
									// Every branch except the last clears the download flag, so
									// the loop below still reads the body to its end, keeping the
									// mailbox stream in step, but forwards nothing.
									if(SMTPRetCode == 100) 
									{
										POP3DWNLDFlag = false;
										POP3DelMessageFlag =false;
									}
									else if(MessageHeader == string.Empty)
									{
										// An empty header means the retrieve failed. The open SMTP
										// session is closed and the message is neither forwarded
										// nor deleted.
										SMTPClient.Close();
										SMTPStream = null;
										SMTPstrReader = null;
										SMTPenc = null;
										POP3DWNLDFlag = false;
										POP3DelMessageFlag = false;
									}
									else if(SMTPRetCode != 0)
									{
//ForcedConetionClose
										
										try{
										// A failed SMTP session is sent QUIT and closed; if
										// writing QUIT throws, the socket is still closed.
										WriteBuffer = SMTPenc.GetBytes("QUIT\r\n");
										SMTPStream.Write(WriteBuffer, 0 ,WriteBuffer.Length);
 										SMTPClient.Close();} catch {SMTPClient.Close();}
										SMTPStream = null;
										SMTPstrReader = null;
										SMTPenc = null;
										POP3DWNLDFlag = false;
										POP3DelMessageFlag = false;
									}
									else
									{
//Send Header to SMTP server
										WriteBuffer = SMTPenc.GetBytes(MessageHeader);
										// The header already ends with the blank line that
										// separates it from the body, so body lines can follow
										// directly.
										SMTPStream.Write(WriteBuffer, 0 ,WriteBuffer.Length);
									}
								// Pcount starts at the header length and counts the octets
								// consumed; IMAP compares it with the server-reported size to find
								// the end of the body.
								bool ForceRead_End = false;
								long Pcount = MessageHeader.Length;
								long MessageBytes = 0;
								try
								{
									// The size list strings may carry a trailing space, which
									// Convert.ToInt64 accepts; missing entries give 0.
									MessageBytes = System.Convert.ToInt64(POP3MessagesSizeList[i]);
								}
								catch 
								{
									MessageBytes = 0;
								}

								// Reads one mailbox line per turn until the message ends. Each
								// line is forwarded, or only drained when download is off.
								while(true)
								{
									if(ForceRead_End == false)
									{
//Retrieve server Response
										try
										{
											POP3ServerResponse = POP3strReader.ReadLine();
										}
										catch 
										{
											// In IMAP a read failure ends the message instead of
											// aborting the run; in POP3 it becomes null and
											// triggers 604.
											if(ImapMode == true) ForceRead_End = true;
											else POP3ServerResponse = null;
										}
										if(ImapMode == false && POP3ServerResponse == null)
										{
											POP3Client.Close();
											if(POP3DWNLDFlag == true) SMTPClient.Close();
											SMTPStream = null;
											SMTPstrReader = null;
											SMTPenc = null;
											string StrMessageInfo = "Process of downloading their messages with the server "+ POP3Addr + ":" + POP3Port + " terminated with one or more errors.\r\nUser: " + POP3User + ".";
											int ErrorCode = 604;
											if (SilenteNotify == false) EventReg.EventNotify(StrMessageInfo, ErrorCode);
											if (SendServiceMail == true) SendMail.MSendServiceMail(StrMessageInfo, ServiceMailTO, SMTPAddr, string.Empty, string.Empty);
											StrErrorInfo = "Error code: " + ErrorCode + ". Description: " + StrMessageInfo;
											return ErrorCode * -1; 
										}
									}
									
									// In POP3 the lone "." line ends RETR. Its dot-stuffing is the
									// same as SMTP's, so POP3 lines are forwarded as received.
									if((ImapMode == false && POP3ServerResponse == ".") || ForceRead_End == true)
									{
										bool ProcesFinaly = true;
										bool DeletedMessageForceFlag = false;
										// Only a live SMTP session is closed with the end-of-data
										// marker; the reply to it decides success.
										if(POP3DWNLDFlag == true)
										{
// Closing the data flow of the field
											WriteBuffer = SMTPenc.GetBytes("\r\n.\r\n");
											SMTPStream.Write(WriteBuffer, 0 ,WriteBuffer.Length);
											SMTPerrorMessage = SMTPstrReader.ReadLine();
											int srvErrCode = 0;
											// A 4xx or 5xx reply after the data means the message
											// was not accepted. It is not recorded in history, and
											// is not deleted unless forced.
											if(SMTPRServer(SMTPerrorMessage, ref srvErrCode) == false)
											{
												ProcesFinaly = false;
//RSETCommand
												WriteBuffer = SMTPenc.GetBytes("RSET\r\n");
												SMTPStream.Write(WriteBuffer, 0 ,WriteBuffer.Length);
												string ToInfo = string.Empty;
												switch(POP3AutoDetectRecipient)
												{
													case 1: ToInfo = "Autorouting mode";
														break;
													case 2: ToInfo = "Catch all";
														break;
													default: ToInfo = "To Recipient: " + SMTPActiveDirectoryUser;
														break;
												}
												string StrMessageInfo = "Wrong response from Exchange server during download operations.\r\nMail From: " + MessageFrom + "\r\n" + ToInfo + ".\r\nDetails: " + SMTPerrorMessage;
												int ErrorCode = 713;
												// "554 5.1.0" marks the message as wrong. It goes
												// into the wrong-message history and, if
												// SMTPDeleteUnableMessage is set, is deleted anyway.
												if(SMTPerrorMessage.Contains("554 5.1.0") == true)
												{
													WrongMessageFlag = true;
													DeletedMessageForceFlag = SMTPDeleteUnableMessage;
													string DeletedInfo = string.Empty;
													if(SMTPDeleteUnableMessage == true) DeletedInfo = " and deleted";
													StrMessageInfo = "Delivery not authorized, message refused" + DeletedInfo + ". (Recipient:\r\nMail From: " + MessageFrom + "\r\n" + ToInfo + ".\r\nDetails: " + SMTPerrorMessage;
												}
												if (SilenteNotify == false) EventReg.EventNotify(StrMessageInfo, ErrorCode);
												StrErrorInfo = "Error code: " + ErrorCode + ". Description: " + StrMessageInfo;
											}
//Breaking your connection 
											WriteBuffer = SMTPenc.GetBytes("QUIT\r\n");
											SMTPStream.Write(WriteBuffer, 0 ,WriteBuffer.Length);
											SMTPClient.Close();
											
											// History is recorded only when messages stay on the
											// server, the ID is known, delivery succeeded and this
											// is the last recipient.
											if(POP3LeaveMsgOnPOP3Server == true && MsgID != string.Empty && ProcesFinaly != false)
											{
												if(WriteToLOG == true)
												{
													WriteMessageID.Add(MsgID);
													WriteMessageDateTime.Add(System.DateTime.Now.ToString());
												}
											}
										}
										
										// Deletes after a successful delivery when deletion is
										// due, or after a refusal when forced, and only on the
										// final recipient pass.
										if(((POP3DelMessageFlag == true && ProcesFinaly != false) || DeletedMessageForceFlag == true) && WriteToLOG == true) 
											POP3_IMAP4_DeleteMessage(IMAPIndex);
										
										// A refused message is reported by service mail with its
										// header. The body is included and an attachment name
										// given only when the size is between 1 and 7999 bytes.
										if(WrongMessageFlag == true)
										{
											if(SendServiceMail == true)
											{
												string Attachment = string.Empty;
												if(Msgsize > 0 && Msgsize < 8000) Attachment = "ATTCH_Wrong_message.eml";
												string ToInfo = string.Empty;
												switch(POP3AutoDetectRecipient)
												{
													case 1: ToInfo = "Autorouting mode";
														break;
													case 2: ToInfo = "Catch all";
														break;
													default: ToInfo = "To Recipient: " + SMTPActiveDirectoryUser;
														break;
												}
												SendMail.MSendServiceMail("Wrong message.\r\nWrong response from Exchange server during download operations.\r\nDetails:\r\nMail From: " + MessageFrom + "\r\n" + ToInfo, ServiceMailTO, SMTPAddr, MessageHeader_Expended, Attachment);
											}
											WriteWrongMessageID.Add(MsgID);
											WriteWrongMessageDateTime.Add(System.DateTime.Now.ToString());
										}
										
										// The SMTP objects are dropped so the next recipient or
										// message starts a new session.
										SMTPStream = null;
										SMTPstrReader = null;
										SMTPenc = null;
										break;
									}
									
									else
									{
										if(ImapMode == true)
										{
											// IMAP literals are not dot-stuffed, so a leading dot
											// is doubled before the line is sent into SMTP DATA.
											if(POP3ServerResponse.StartsWith(".")) POP3ServerResponse = "." + POP3ServerResponse;
											// Adds the line plus its CRLF. With ISO-8859-1 each
											// char is one byte, so this tracks octets.
											Pcount = Pcount + POP3ServerResponse.Length + 2; // Total octects
											bool Character0;
											try
											{
												Character0 = (POP3ServerResponse[0] == ')');
											}
											catch
											{
												Character0 = false;
											}
											// The body ends when the counted octets come within 6
											// of the size (60 for messages above 80000 bytes) and
											// the line starts with ")" or is the OK FETCH
											// completion. Example: size 1534 and Pcount 1530 gives
											// -4, which is within range. The ending line is not
											// forwarded.
											int TestLapsCount = -6;
											if(MessageBytes > 80000) TestLapsCount = -60;
											if(((Pcount - MessageBytes) >= TestLapsCount && (Character0  == true || POP3ServerResponse.ToUpper().Contains(" OK FETCH "))) || MessageHeader.Length == 0)
											{
												ForceRead_End = true;
											}
											else TempStringBuffer = TempStringBuffer + POP3ServerResponse + "\r\n";
										}
										else TempStringBuffer = TempStringBuffer + POP3ServerResponse + "\r\n";
										
										// One line is written to SMTP per read; a write failure
										// means the SMTP side dropped the connection and aborts
										// the run with 707.
										if(POP3DWNLDFlag == true)
										{
											try
											{
												// The same single-byte encoding used for reading
												// turns each char back into the byte that was read.
												Encoding enc = Encoding.GetEncoding("iso-8859-1");
												WriteBuffer = enc.GetBytes(TempStringBuffer);
												SMTPStream.Write(WriteBuffer, 0 ,WriteBuffer.Length);
											}
											catch
											{
												POP3Client.Close();
												SMTPStream = null;
												SMTPstrReader = null;
												SMTPenc = null;
												string StrMessageInfo = "Download process incomplete. Connection closed by Exchange Server.\r\nRemote server "+ POP3Addr + ":" + POP3Port + ".\r\nUser: " + POP3User ;
												int ErrorCode = 707;
												if (SilenteNotify == false) EventReg.EventNotify(StrMessageInfo, ErrorCode);
												if (SendServiceMail == true) SendMail.MSendServiceMail(StrMessageInfo, ServiceMailTO, SMTPAddr, string.Empty, string.Empty);
												StrErrorInfo = "Error code: " + ErrorCode + ". Description: " + StrMessageInfo;
												return ErrorCode * -1; 
											}
											// Checked after each forwarded line; a positive
											// configured time-out with no budget left aborts the
											// run with 704.
											if(POP3LapsTime <= 0 && POP3ConnectTimeOut > 0)
											{
												POP3Client.Close();
												SMTPClient.Close();
												SMTPStream = null;
												SMTPstrReader = null;
												SMTPenc = null;
												string StrMessageInfo = "Connection time out.\r\nRemote server "+ POP3Addr + ":" + POP3Port + ".\r\nUser: " + POP3User ;
												int ErrorCode = 704;
												if (SilenteNotify == false) EventReg.EventNotify(StrMessageInfo, ErrorCode);
												if (SendServiceMail == true) SendMail.MSendServiceMail(StrMessageInfo, ServiceMailTO, SMTPAddr, string.Empty, string.Empty);
												StrErrorInfo = "Error code: " + ErrorCode + ". Description: " + StrMessageInfo;
												return ErrorCode * -1; 
											}
										}
										// Keeps a copy of small messages for the refusal service
										// mail.
										if(Msgsize > 0 && Msgsize < 8000) MessageHeader_Expended = MessageHeader_Expended + TempStringBuffer;
										TempStringBuffer = string.Empty;
									}
								}
							}
						}
				}
								
				// IMAP CLOSE removes the messages flagged \Deleted, and POP3 QUIT makes the DELE
				// commands take effect, so deletions apply only here at the end of a pass.
				if(ImapMode == true) IMAP4Logout();
				else
				{
					POP3WriteBuffer = POP3enc.GetBytes("QUIT\r\n");
					POP3Stream.Write(POP3WriteBuffer, 0, POP3WriteBuffer.Length);
				}
				POP3Client.Close();
			}
			else return HowManyMessage;
			return RetCode;
		}
		
		/// <summary>
		/// Sends the retrieve command without reading the reply; POP3_IMAP4_GETHeader must be
		/// called next to consume the status line and the header.
		/// </summary>
		private void POP3_IMAP4_RetrieveMessage(int index)
		{
			string Msg = "RETR " + index + "\r\n";
			if(ImapMode == true)
			Msg = "Client: FETCH " + index + " (BODY[])\r\n";
			POP3WriteBuffer = POP3enc.GetBytes(Msg);
			POP3Stream.Write(POP3WriteBuffer, 0, POP3WriteBuffer.Length);
			POP3ServerResponse = string.Empty;
		}

		/// <summary>
		/// Skips lines until a POP3 "+OK" or an IMAP "FETCH ... BODY[]" line. It then collects
		/// lines up to and including the first empty line, so the header ends with CRLF CRLF. The
		/// status line itself is left out. Ten chars or fewer count as a bad header (605); a read
		/// failure gives 607; both return an empty string.
		/// </summary>
		private string POP3_IMAP4_GETHeader(ref int HeaderSeekPoint, out string StrErrorInfo)
		{
			bool HeaderFlag = false;
			POP3ServerResponse = string.Empty;
			string TempBuffer = string.Empty;
			StrErrorInfo = string.Empty;
			do
			{
//Data Stream-> Temp Buffer
				try
				{
					TempBuffer = POP3strReader.ReadLine();
				}
				catch
				{
					string StrMessageInfo = "Wrong message format.\r\nRemote server "+ POP3Addr + ":" + POP3Port + ".\r\nUser: " + POP3User ;
					int ErrorCode = 607;
					if (SilenteNotify == false) EventReg.EventNotify(StrMessageInfo, ErrorCode);
					if (SendServiceMail == true) SendMail.MSendServiceMail(StrMessageInfo, ServiceMailTO, SMTPAddr, string.Empty, string.Empty);
					StrErrorInfo = "Error code: " + ErrorCode + ". Description: " + StrMessageInfo;
					return string.Empty; 
				}
				// The flag is tested before this line is checked, so the status line that sets it
				// is not stored.
				if(HeaderFlag == true)
				{
					POP3ServerResponse = POP3ServerResponse + TempBuffer + "\r\n";
					HeaderSeekPoint = HeaderSeekPoint + 1;
				}
				if(TempBuffer.ToUpper().Contains("+OK") || (TempBuffer.ToUpper().Contains(" FETCH ") && TempBuffer.ToUpper().Contains("BODY[]"))) HeaderFlag = true;
			} while (TempBuffer.Length != 0);
			if(POP3ServerResponse.Length > 10) return POP3ServerResponse;
			else
			{
				string StrMessageInfo = "Wrong message format.\r\nRemote server "+ POP3Addr + ":" + POP3Port + ".\r\nUser: " + POP3User ;
				int ErrorCode = 605;
				if (SilenteNotify == false) EventReg.EventNotify(StrMessageInfo, ErrorCode);
				if (SendServiceMail == true) SendMail.MSendServiceMail(StrMessageInfo, ServiceMailTO, SMTPAddr, string.Empty, string.Empty);
				StrErrorInfo = "Error code: " + ErrorCode + ". Description: " + StrMessageInfo;
				return string.Empty; 
			}
		}

		/// <summary>
		/// Sends CAPA and collects the reply lines, including the first status line, until "." or a
		/// "-ERR" line. It then sets POP3ServerResponse to "+" so POP3Mode's gate passes even when
		/// CAPA is refused. Returns false only on a read exception.
		/// </summary>
		private bool MakeCAPAList(ref string CAPAList)
		{
			CAPAList = string.Empty;
			POP3WriteBuffer = POP3enc.GetBytes("CAPA\r\n");
			POP3Stream.Write(POP3WriteBuffer, 0, POP3WriteBuffer.Length);
			try
			{
				while (true)
				{
					POP3ServerResponse = POP3strReader.ReadLine();
					if(POP3ServerResponse == "." || POP3ServerResponse.ToUpper().Contains("-ERR")) 
					{
						POP3ServerResponse = "+";
						return true;
					}
					CAPAList = CAPAList + POP3ServerResponse + "\r\n";
				}
			}
			catch{return false;}
		}
		
		/// <summary>
		/// Asks UIDL for one message and returns the text after the second space. Example: "+OK 2
		/// abc" gives "abc". A read or parse failure gives an empty string.
		/// </summary>
		private string ExtractMessageID(int index)
		{
			POP3WriteBuffer = POP3enc.GetBytes("UIDL " + index + "\r\n");
			POP3Stream.Write(POP3WriteBuffer, 0, POP3WriteBuffer.Length);
			try
			{
				POP3ServerResponse = POP3strReader.ReadLine();
				int TempDigitPoint = POP3ServerResponse.IndexOf(" ", 0);
				TempDigitPoint = POP3ServerResponse.IndexOf(" ", TempDigitPoint + 1);
				string TempIDPOP3 = POP3ServerResponse.Substring(TempDigitPoint + 1);
				POP3ServerResponse = string.Empty;
				return TempIDPOP3; 
			}
			catch{return string.Empty;}
		}

		/// <summary>
		/// Sends UIDL and skips the first reply line (the status line). From each further line it
		/// keeps the text after the first space until ".", so "1 abc" gives "abc". List position i
		/// is taken to be message i, following the server's listing order.
		/// </summary>
		private bool POP3MakeIDList(ref System.Collections.ArrayList IDList)
		{
			bool FFFlag = false;
			IDList.Add("UIDL - LIST: index0");
			POP3WriteBuffer = POP3enc.GetBytes("UIDL\r\n");
			POP3Stream.Write(POP3WriteBuffer, 0, POP3WriteBuffer.Length);
			
			try
			{
				while (true)
				{
					POP3ServerResponse = POP3strReader.ReadLine();
					if(POP3ServerResponse == ".") 
					{
						POP3ServerResponse = string.Empty;
						return true;
					}
							
					if(FFFlag == true) 
					{	
						int PointDeRepere = POP3ServerResponse.IndexOf(" ") + 1;
						IDList.Add(POP3ServerResponse.Substring(PointDeRepere));
					}
					FFFlag = true;   
				} 
			}   
			catch{return false;}
		}

		/// <summary>
		/// Runs UID SEARCH UNDELETED and fills the list from the untagged "* SEARCH" line. Example:
		/// "* SEARCH 4 7 9" adds "4", "7", "9" and returns 3. The tagged OK before any results, a
		/// read failure, or more than 100 other lines return 0.
		/// </summary>
		private int IMAP4MakeIDList(ref System.Collections.ArrayList IDList)
		{
			IDList.Add("UIDL - LIST: index0");
			POP3WriteBuffer = POP3enc.GetBytes("Client: UID SEARCH UNDELETED\r\n");
			POP3Stream.Write(POP3WriteBuffer, 0, POP3WriteBuffer.Length);
			POP3Stream.Flush();

			try
			{
				for(int i=0;;)
				{
					POP3ServerResponse = POP3strReader.ReadLine();
					if(POP3ServerResponse.ToUpper().Contains("OK SEARCH") == true) 
					{
						POP3ServerResponse = string.Empty;
						return 0;
					}
					
					if(POP3ServerResponse.ToUpper().Contains("* SEARCH ") == true) 
					{	
						// Skips the 9 chars of "* SEARCH " to get the space-separated UIDs.
						string SearchIDs = POP3ServerResponse.Substring(9, POP3ServerResponse.Length - 9);
						if(SearchIDs.Length < 1)	return 0;
						char[] sep = {' '};
						IDList.AddRange(SearchIDs.Split(sep, StringSplitOptions.None));
						return IDList.Count - 1;
					}
					i++; //stop in the absence of "OK SEARCH" end
					if(i > 100) return 0;
				} 
			}   
			catch{return 0;}
		}

		/// <summary>
		/// Sends LIST and fills the sizes the same way as POP3MakeIDList, so "1 1534" gives "1534"
		/// at index 1.
		/// </summary>
		private bool POP3MakeOctectList(ref System.Collections.ArrayList OctectList)
		{
			bool FFFlag = false;
			OctectList.Add("LIST - OTTECT: index0");
			POP3WriteBuffer = POP3enc.GetBytes("LIST\r\n");
			POP3Stream.Write(POP3WriteBuffer, 0, POP3WriteBuffer.Length);
			
			try
			{
				while (true)
				{
					POP3ServerResponse = POP3strReader.ReadLine();
					if(POP3ServerResponse == ".") 
					{
						POP3ServerResponse = string.Empty;
						return true;
					}
							
					if(FFFlag == true) 
					{	
						int PointDeRepere = POP3ServerResponse.IndexOf(" ") + 1;
						OctectList.Add(POP3ServerResponse.Substring(PointDeRepere));
					}
					FFFlag = true;   
				} 
			}   
			catch{return false;}
		}

		/// <summary>
		/// Fetches size and flags for a UID range and builds two lists matched by index: sizes, and
		/// the sequence numbers used for FETCH and STORE. Lines flagged \Deleted are skipped, so
		/// both lists leave those messages out. Reading ends at the completion line or after
		/// HowManyMessage+1 lines.
		/// </summary>
		private bool IMAP4MakeOctectList(string FirstUIDL, string LastUIDL, int HowManyMessage, ref System.Collections.ArrayList IDList, ref System.Collections.ArrayList IMAPIndexSeen)
		{
			string Command = FirstUIDL;
			if(LastUIDL != string.Empty) Command = Command + ":" + LastUIDL;
			IDList.Add("UIDL - LIST: index0");
			IMAPIndexSeen.Add("0");
			POP3WriteBuffer = POP3enc.GetBytes("Client: UID FETCH " + Command + " (UID RFC822.SIZE FLAGS INTERNALDATE)\r\n");
//Sent UID octet list request
			POP3Stream.Write(POP3WriteBuffer, 0, POP3WriteBuffer.Length);
			POP3Stream.Flush();
			string TempValue = string.Empty;
			try
			{
//Write in list message octects
				char[] sep = {' '};
				for(int i=0;i <= HowManyMessage;i++)
				{
					POP3ServerResponse = POP3strReader.ReadLine();
					if(POP3ServerResponse.ToUpper().Contains("UID FETCH")) 
					{
						POP3ServerResponse = string.Empty;
						continue;
					}
					
					if(POP3ServerResponse.ToUpper().Contains(" OK FETCH COMPLETED")) 
					{
						break;
					}

//Extract UID octect message.
					if(POP3ServerResponse.ToUpper().Contains(".SIZE "))
					{	
						if(POP3ServerResponse.ToUpper().Contains("\\DELETED") == false)
						{
							// Example: "* 2 FETCH (UID 7 RFC822.SIZE 1534 FLAGS (\Seen))" gives
							// size "1534 ", with a space appended, and sequence number "2", taken
							// from after "* " up to " FETCH".
							int DigitPoint = POP3ServerResponse.ToUpper().IndexOf(".SIZE ") + 6;
							int DigitLength = POP3ServerResponse.ToUpper().IndexOf(" ", DigitPoint);
							TempValue = POP3ServerResponse.Substring(DigitPoint, POP3ServerResponse.Length - DigitPoint - (POP3ServerResponse.Length - DigitLength)) + " ";
							IDList.Add(TempValue);
							DigitPoint = POP3ServerResponse.IndexOf("*") + 2;
							DigitLength = POP3ServerResponse.ToUpper().IndexOf(" FETCH", DigitPoint);
							TempValue = POP3ServerResponse.Substring(DigitPoint, POP3ServerResponse.Length - DigitPoint - (POP3ServerResponse.Length - DigitLength));
							IMAPIndexSeen.Add(TempValue);
						}
					}
				}
				return true;
			}   
			catch{return false;}
        }
		
		/// <summary>
		/// Flags or marks a message for deletion; removal happens only at IMAP CLOSE or POP3 QUIT.
		/// The one-line reply is read to keep commands and replies in step, and its outcome changes
		/// nothing that follows.
		/// </summary>
		private void POP3_IMAP4_DeleteMessage(int index)
		{	
			if(ImapMode == true) 
			{
				POP3WriteBuffer = POP3enc.GetBytes("Client: STORE " + index + " +FLAGS (\\Deleted)\r\n");
				POP3Stream.Write(POP3WriteBuffer, 0, POP3WriteBuffer.Length);
				POP3ServerResponse = POP3strReader.ReadLine();
				if(IMAP4Rserver(POP3ServerResponse) < 0)
				{}
			}
			else
			{
				POP3WriteBuffer = POP3enc.GetBytes("DELE " + index + "\r\n");
				POP3Stream.Write(POP3WriteBuffer, 0, POP3WriteBuffer.Length);
				POP3ServerResponse = POP3strReader.ReadLine();
				if(POP3RServer(POP3ServerResponse) == false)
				{}
			}
		}
		
		/// <summary>
		/// Sends CLOSE and LOGOUT in one write, then reads until the first line containing "OK".
		/// Returns false if the stream fails first.
		/// </summary>
		private bool IMAP4Logout()
		{
			POP3WriteBuffer = POP3enc.GetBytes("Client: CLOSE\r\nClient: LOGOUT\r\n");
			POP3Stream.Write(POP3WriteBuffer, 0, POP3WriteBuffer.Length);
			
			try
			{
				while (true)
				{
					POP3ServerResponse = POP3strReader.ReadLine();
					if(POP3ServerResponse.ToUpper().Contains("OK")) 
					{
						POP3ServerResponse = string.Empty;
						return true;
					}
				}
			}
			catch{return false;}
		}

		/// <summary>
		/// True for a reply whose first digit is neither 4 nor 5 and whose first three chars parse
		/// as the code. Example: "250 OK" gives true and 250; "554 5.1.0 ..." gives false and 554.
		/// Null gives false; an unparsable code gives false with RetCode -10.
		/// </summary>
		private static bool SMTPRServer(string sResponse, ref int RetCode)
		{
			bool srvRetCode = true;
			if(sResponse == null) return false;
			if(sResponse.Substring(0, 1) == "4" || sResponse.Substring(0, 1) == "5") srvRetCode = false;
			try
			{
				RetCode = System.Convert.ToInt32(sResponse.Substring(0, 3));
			}
			catch{RetCode = -10; srvRetCode= false;}
			return srvRetCode;
		}

		/// <summary>
		/// Classifies an accumulated IMAP reply: 1 if it contains "* BYE", 0 if it contains "OK" or
		/// "+ " anywhere, otherwise -1.
		/// </summary>
		private static int IMAP4Rserver(string sResponse)
		{
			if(sResponse.ToUpper().Contains("* BYE")) return 1;
			else if(sResponse.ToUpper().Contains("OK") || sResponse.ToUpper().Contains("+ ")) return 0;
			else return -1;
		}

		/// <summary>
		/// Ends a reply at the line tagged "Client:", at a BAD, NO or PREAUTH line, or at a "+ "
		/// continuation. A line shorter than two chars that matches none of the earlier tests makes
		/// Substring throw, and the caller's catch reports 604.
		/// </summary>
		private static bool IMAP4DetectEndOfStream(string sResponse)
		{
			if(sResponse.ToUpper().Contains("CLIENT:") || sResponse.Contains(" BAD ") 
			   || sResponse.Contains(" NO ") || sResponse.Contains(" PREAUTH ") 
			   || sResponse.Substring(0, 2) == "+ ") return true;
			else return false;
		}

		/// <summary>
		/// True only when the line starts with "+"; a null or empty line throws inside the try and
		/// gives false.
		/// </summary>
		private static bool POP3RServer(string sResponse)
		{
			bool RetCode = false;
			try
			{
				if(sResponse.Substring(0, 1) == "+") RetCode = true;
			}
			catch {}
			return RetCode;
		}

		/// <summary>
		/// Reads the count from a STAT reply, starting at index 4 and stopping at the next space.
		/// Example: "+OK 3 320" gives 3. "-ERR x" gives an empty text, which fails to parse and
		/// gives 0.
		/// </summary>
		private static int POP3GetHowManyMessage(string mServMsg)
		{ 
			string StrBuff = string.Empty;
			int HowManyMessage = 0;
			if(mServMsg.Contains(" ") == true)
			{
				int i = 4;
				while(mServMsg.Substring(i, 1) != " ")
				{
					StrBuff = StrBuff + mServMsg.Substring(i, 1);
					i++;
				}
			}     
			try
			{
				HowManyMessage = System.Convert.ToInt32(StrBuff);
			}
			catch{HowManyMessage = 0;}
			return HowManyMessage;
		}
			
		private static string MIMEExtratFROM(string sHeader)
		{
			sHeader = sHeader.ToLower();
			if(sHeader.Contains("\r\nfrom:") == true) 
			{
				int StrPoint = sHeader.IndexOf("\r\nfrom:", 0);
				int StrCountPoint = sHeader.IndexOf("\r\n", StrPoint + 7);
				if(sHeader.Substring(StrCountPoint + 2, 1) == "\t") StrCountPoint = sHeader.IndexOf("\r\n", StrCountPoint + 2);
				sHeader = sHeader.Substring(StrPoint, StrCountPoint - StrPoint);
				sHeader = sHeader + ",";
				if(sHeader.Contains("@") == true)
				{
					string Adress = string.Empty;
					for(int i=7; i< sHeader.Length ; i++)
					{
						string Value = sHeader.Substring(i, 1);
						if(Value == " " || Value == "," || Value == ">" || Value == "<")
						{
							Value = string.Empty;
							if(isEmail(Adress) == true) return Adress;
							Adress = string.Empty;
						}
						Adress = Adress + Value;
					}
				}
			}
			return "SYNTAX_ERROR@" + GetFQDN().ToLower();
		}

		private static string MIMEExtratToCcBbc(string sHeader, string WhitchP)
		{
			sHeader = sHeader.ToLower();
			string StrCCTO = "\r\n" + WhitchP.ToLower() + ":";
			string ReStr = string.Empty;
			string StrBuff = string.Empty;
			int Point = StrCCTO.Length;
			// A header with nothing after its colon yields no addresses.
			if(sHeader.Contains(StrCCTO + "\r\n")) return string.Empty;
			else if(sHeader.Contains(StrCCTO) == true)
			{
				int sPoint = sHeader.IndexOf(StrCCTO, 0);
				int ePoint = sHeader.IndexOf(":", sPoint + Point);
				if(ePoint < 0) ePoint = sHeader.Length;
				sHeader = sHeader.Substring(sPoint + Point + 1, ePoint - sPoint - Point - 1);
				sHeader = sHeader.Replace("\r\n", " ");
				if(sHeader.Contains('<') == true && sHeader.Contains('>') == true)
				{
					ReStr = sHeader.Replace(' ', '%');
					ReStr = ReStr.Replace('<', ',');
					ReStr = ReStr.Replace('>', ',');
				}
				else
				{
					ReStr = sHeader.Replace(' ', ',');
				}
				
				System.Collections.ArrayList TempSrt = new System.Collections.ArrayList();
				TempSrt.AddRange(SplitItems(ReStr, ','));
				ReStr = string.Empty;
				foreach(string Testchar in TempSrt)
				{
					string TestStr = Testchar.Replace("\t", string.Empty);
					TestStr = TestStr.Replace("'", string.Empty);
					if(isEmail(TestStr) == true) ReStr = ReStr + TestStr + ",";
				}
				return ReStr.Trim(new char[] {','});
			}
			else return string.Empty;
		}
		
		private static string MIMEExtratParameter(string sHeader, string Parameter)
		{
			char[] EndSTreamChar = {'\r', '\n', ' ', '\t'};
			char DataOnly = '\t';
			Parameter = "\r\n" + Parameter + ":";
			Parameter = Parameter.ToLower();
			sHeader = sHeader.ToLower();
			if(sHeader.Contains(Parameter) == true) 
			{
				string ParameterStr = string.Empty;
				int StrPoint = sHeader.IndexOf(Parameter) + 2;
				int StrEnd = sHeader.IndexOf("\r\n", StrPoint);
				bool Scont = true;
				do
				{
					string tString = sHeader.Substring(StrPoint, StrEnd - StrPoint).Trim(EndSTreamChar);
					ParameterStr = ParameterStr + tString;
					StrPoint = StrEnd + 1;
					StrEnd = sHeader.IndexOf("\r\n", StrPoint);
					if(sHeader.Substring(StrPoint, StrEnd - StrPoint).IndexOf(DataOnly,1) < 0) Scont = false;
				}while(Scont == true);

				if(ParameterStr.Length > Parameter.Length - 2) return ParameterStr.Substring(Parameter.Length - 2).Trim(EndSTreamChar);
			}
			return string.Empty;
		}
			
		private static string ExtractRoutingRecipient(string input)
		{
			if(input.Contains("\\"))
			{
				int cnt = input.IndexOf("\\");
				return input.Substring(cnt + 1, input.Length - cnt - 1);
			}
			else return input;
		}

		/// <summary>
		/// Replaced by the encoded command on every write; the initial 1024-byte array is not
		/// reused.
		/// </summary>
		private byte[] POP3WriteBuffer = new byte[1024];
		private int POP3LapsTime = 0;
		private int POP3ConnectTimeOut = 0;
		/// <summary>
		/// 0 uses the fixed recipient, 1 routing rules, 2 or more catch-all.
		/// </summary>
		private byte POP3AutoDetectRecipient = 0;
		private string POP3RoutingRecipient = string.Empty;
		private string POP3RoutingRules = string.Empty;
		/// <summary>
		/// Comma-separated names of extra headers whose addresses catch-all also collects.
		/// </summary>
		private string CatchAllCustomHeaderList = string.Empty;
		private string Debug1 = string.Empty;
		private string Debug2 = string.Empty;
		
		/// <summary>
		/// Appends the network domain name unless the host name already contains it. Example: host
		/// "mail" in domain "corp.local" gives "mail.corp.local".
		/// </summary>
		public static string GetFQDN()
		{
			string domainName = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().DomainName;
			string hostName = Dns.GetHostName();
			string fqdn = "";
			if (!hostName.Contains(domainName))
				fqdn = hostName + "." + domainName;
			else
				fqdn = hostName;
			return fqdn;
		}

		/// <summary>
		/// Accepts a local part of letters, digits, "_", "-" and ".", then dotted domain labels or
		/// a bracketed numeric form. It ends in 2 to 5 letters or 1 to 3 digits. Null and empty
		/// give false, and so do addresses with "+" or without a dot in the domain.
		/// </summary>
		private static bool isEmail(string inputEmail)
		{
			if(inputEmail == null || inputEmail.Length == 0) 
			{
				return false;
			}
			else
			{
				System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))([a-zA-Z]{2,5}|[0-9]{1,3})(\]?)$");
				return re.IsMatch(inputEmail);
			}
		}

		/// <summary>
		/// Keeps empty items, so "a,,b" gives three parts; callers skip empty parts through isEmail
		/// or the rule check.
		/// </summary>
		private static string[] SplitItems(string SInput, char SplitChar)
		{
			char[] ss = {SplitChar};
			return SInput.Split(ss, StringSplitOptions.None);
		}

		/// <summary>
		/// Keeps the first occurrence of each item in order, comparing with Equals, so string
		/// matching is case-sensitive.
		/// </summary>
		private static System.Collections.ArrayList RemoveDuplicate(System.Collections.ArrayList sourceList)
		{
			System.Collections.ArrayList ss = new System.Collections.ArrayList();
			foreach (var myItem in sourceList)
			{
				if (!ss.Contains(myItem))
				{
					ss.Add(myItem);
				}
			}
			return ss;
		}
	}
}
