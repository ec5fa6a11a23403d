/*
 * Runs a Windows service that periodically downloads mail for a list of configured users, keeping
 * one connector object per user. OnStart reads the global and user settings and stops on a corrupt
 * file. It then starts three background watcher threads, fills the weekday-hour schedule, and
 * calls ThreadsManager, which builds the connectors and a table dThread that spreads user indexes
 * over a bounded number of worker threads. Each worker sleeps xInterval minutes and then runs
 * TaskConnector over its column of that table. Threads coordinate only through static fields:
 * per-user busy flags, plus request flags set by OnCustomCommand and acted on by the watchers once
 * no user is busy.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;
using System.IO;
using System.Threading;
using System.Configuration;
using System.Timers;
using ExchangeConnectorSettings;
using ExchangeConnector;

namespace sharpService
{
	public class sharpService : System.ServiceProcess.ServiceBase
	{
		/// <summary>
		/// Custom command codes handled by OnCustomCommand; they sit in the 128–255 range that
		/// Windows leaves for user-defined service control codes.
		/// </summary>
		enum CmdService : int
		{
			UPDATE_CONFIGURATION = 128, 
			UPDATE_USER_SETTING = 129, 
			DOWNLOAD_NOW = 130, 
			CLEAR_DOWNLOAD_HISTORY = 131
		}
		
		/// <summary>
		/// Indexed [hour 0–23, weekday 0–6 with Sunday as 0, as DayOfWeek gives it]; true means
		/// scheduled downloads may run in that hour.
		/// </summary>
		static private bool[,] CheckHours = new bool[24,7];
		
		/// <summary>
		/// Cell [i, j] holds the user index worker j handles on step i of a pass; HowMAnyX is the
		/// last row in use. In any row after the first, a 0 marks the end of a column, because user
		/// 0 only ever sits in row 0, column 0.
		/// </summary>
		static private int[,] dThread = new int[5000, 5000];
		static private int HowMAnyX = 0;
		
		/// <summary>
		/// Index of the last user, so users run 0..nUser; it stays -1 until ThreadsManager runs,
		/// which makes every loop over users empty.
		/// </summary>
		static private int nUser = -1;
		
		/// <summary>
		/// Minutes each worker sleeps between passes, read from the global configuration by
		/// ThreadsManager.
		/// </summary>
		static private int xInterval = 1;
		
		/// <summary>
		/// True while TaskConnector is working on that user; the watcher threads count these flags
		/// to wait until downloads are idle.
		/// </summary>
		static private bool[] IsBusyDownloadFlag = new bool[5000];

		static private bool UpdateConfigurationRequired = false;
		/// <summary>
		/// While true, TaskConnector ignores the hour schedule, and a second DOWNLOAD_NOW command
		/// is ignored.
		/// </summary>
		static private bool ManualProcessInProgress = false;
		/// <summary>
		/// Clear-history state: 0 idle, 1 requested, 2 picked up by a worker pass, 3 clearing. It
		/// is reset to 0 when clearing ends, when a download fails, or when clearing throws.
		/// </summary>
		static private byte ClearHistoryProcessRequired = 0;
				
		
		/// <summary>
		/// One connector per user index; the size matches the 5000-user cap applied in
		/// ThreadsManager.
		/// </summary>
		private static ExchangeConnector.ExchangeConnectorClass[] MailObject;
		private static ExchangeConnectorSettings.GetUserSettings UserSettingsObject;
		private static ExchangeConnectorSettings.GetConfiguration ConfigurationObject;
		private static ExchangeConnectorSettings.MailHistory MailHistoryObject;
		private static ExchangeConnectorSettings.MailWrongHistory WrongMailHistoryObject;
		
		// Private Variable
		private string strTrialVersionCode;
		private string strDemoExpire;
		private System.ComponentModel.Container components = null; 
		
		/// <summary>
		/// Worker threads created by ThreadsManager, one per column of dThread; null until then.
		/// </summary>
		static private System.Threading.Thread [] threads; 
		
		//Constructor
		public sharpService()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		
		// The main entry point for the process
		private static void Main() 
		{ 		 
			// Hands the single service instance to the service control manager, which then calls
			// OnStart and OnStop.
			System.ServiceProcess.ServiceBase[] ServicesToRun;
			ServicesToRun = new System.ServiceProcess.ServiceBase [] { new sharpService() };
			System.ServiceProcess.ServiceBase.Run(ServicesToRun);
		}		
		//Designer generated Initialize Component
		private void InitializeComponent()
		{ 
			ServiceName = "SolriDex";
		}
		//Dispose
		protected override void Dispose( bool disposing )

		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}		
		//OnStart
		
		protected override void OnStart(string[] args)
		{						
			// With AutoLog set, ServiceBase writes start and stop entries to the Application event
			// log.
			AutoLog = true;
			
			// A missing key makes the AppSettings indexer return null, so ToString throws and the
			// start fails.
			loadAppVariables();
											
			MailObject = new ExchangeConnector.ExchangeConnectorClass[5000];
			UserSettingsObject = new ExchangeConnectorSettings.GetUserSettings("PERMISSION_KEY_PLACEHOLDER");
			ConfigurationObject = new ExchangeConnectorSettings.GetConfiguration();
			MailHistoryObject = new ExchangeConnectorSettings.MailHistory();
			WrongMailHistoryObject = new ExchangeConnectorSettings.MailWrongHistory();
						
			// Both corrupt-file checks run before any thread or connector exists, so after Stop
			// here threads is still null, which OnStop allows for.
			if (ConfigurationObject.GetExeptionDetectFlag)
			{
				string strMessage = "The global configuration file is corrupt. The service is been stopped.";
				ExchangeConnector.EventReg.EventNotify(strMessage, 804);
				LoggerManager("Time: " + System.DateTime.Now + "\r\n" + "Error code: 804" + "\r\n" + "Details:\r\n" + strMessage + "\r\n");
				Stop();
				return;
			}
						
			if (UserSettingsObject.GetExeptionDetectFlag)
			{
				string strMessage = "The user configuration file is corrupt. The service is been stopped.";
				ExchangeConnector.EventReg.EventNotify(strMessage, 803);
				LoggerManager("Time: " + System.DateTime.Now + "\r\n" + "Error code: 803" + "\r\n" + "Details:\r\n" + strMessage + "\r\n");
				Stop();
				return;
			}
									
			/*****************************************
			* Service Initialization event notification
			******************************************/
			LoggerManager("Time : " + System.DateTime.Now + ". Service started." + "\r\n");
			// Thread watch the global configuration variables
			Thread obj1 = new Thread(new ThreadStart(ThreadConfigMethod));
			// Background threads do not keep the process alive once the service stops.
			obj1.IsBackground = true;
			obj1.Start();
			//Thread watch lapsed time when wait for mail download from POP3 server
			Thread obj2 = new Thread(new ThreadStart(ThreadTimeOutMethod));										
			obj2.IsBackground = true;
			obj2.Start();
			//Thread watch the clear history download requested
			Thread obj3 = new Thread(new ThreadStart(ThreadClearHistoryMethod));
			obj3.IsBackground = true;
			obj3.Start();
						
			// Define the weekday-hours for activate the mail downloading process	
						
			SetCheckTime();
			// Initialize the thread array and thread for each downloading process
			ThreadsManager();	
		} 	
		/// <summary>
		/// Thread watch the global configuration variables
		/// </summary>
		public static void ThreadConfigMethod( )
		{ 
			// Polls every 500 ms for a reload request set by the UPDATE_CONFIGURATION or
			// UPDATE_USER_SETTING commands.
			while (true) 
			{ 				
				if (UpdateConfigurationRequired == true)
				{
					int nBusy = 0;
					for (int i = 0; i <= nUser;i++)
					{
						if (IsBusyDownloadFlag[i]==true)
							nBusy++;
					}
					// Reloads only when no user is busy and clearing is not at stage 2 or 3;
					// otherwise the request stays set and is retried on the next poll.
					if ((nBusy==0) && (ClearHistoryProcessRequired < 2) )
					{
						// Workers are aborted and the connectors dropped before both files are
						// re-read, so no pass runs against a half-rebuilt state.
						for (int i = 0; i < threads.Length; i++)
						{
							if (threads[i].IsAlive)
								threads[i].Abort();
						}
						for (int i = 0; i <= nUser;i++)
						{
							MailObject[i] = null;
						}
						MailObject = new ExchangeConnector.ExchangeConnectorClass[5000];
						ConfigurationObject.ReadConfiguration();
						UserSettingsObject.ReadUserSettings();	
									
						// Unlike in OnStart, a corrupt file found during a reload is only
						// reported, and the service keeps running.
						if (ConfigurationObject.GetExeptionDetectFlag)
						{
							string strMessage = "The global configuration file is corrupt.";
							ExchangeConnector.EventReg.EventNotify(strMessage, 804);
							LoggerManager("Time: " + System.DateTime.Now + "\r\n" + "Error code: 804" + "\r\n" + "Details:\r\n" + strMessage + "\r\n");
						}
						
						if (UserSettingsObject.GetExeptionDetectFlag)
						{
							string strMessage = "The users configuration file is corrupt.";
							ExchangeConnector.EventReg.EventNotify(strMessage, 803);
							LoggerManager("Time: " + System.DateTime.Now + "\r\n" + "Error code: 803" + "\r\n" + "Details:\r\n" + strMessage + "\r\n");
						}
						SetCheckTime();
						ThreadsManager();											
						// The request is cleared only after ThreadsManager has built the new
						// connectors and threads.
						UpdateConfigurationRequired = false;
					}
				}
				Thread.Sleep(500);	
			}
		}
		
		//OnStop
		protected override void OnStop()
		{
			LoggerManager("Time : " + System.DateTime.Now + ". Service stopped." + "\r\n");
			AutoLog = true;
			
			// No worker exists when OnStart stopped the service on a corrupt settings file.
			for (int i = 0; threads != null && i < threads.Length; i++)
			{
				// Workers are not background threads, so they are aborted here.
				if (threads[i].IsAlive)
					threads[i].Abort();
			}
			

		}
		
		private void loadAppVariables()
		{
			strTrialVersionCode = ConfigurationSettings.AppSettings["trialversioncode"].ToString();
			strDemoExpire = ConfigurationSettings.AppSettings["demoexpire"].ToString();
		}
	
		
		// Initialize the thread array and thread for each downloading process
		private static int ThreadsManager()
		{
			// Worker count is the smaller of the configured maximum connections and the user
			// count.
			int nThreads = 0;
			int nMaxThread = ConfigurationObject.GetmaxConnections;
			nUser = UserSettingsObject.GetHowManyUsers;
			// Users beyond index 4999 have no connector slot, so only the first 5000 are served.
			if (nUser > 4999)
			{
				string strMessage = "User limit exceeded! The service will limit its activities to only the first 5000 users.";
				ExchangeConnector.EventReg.EventNotify(strMessage, 800);				
				nUser = 4999;
				LoggerManager("Time: " + System.DateTime.Now + "\r\n" + "Error code: 800" + "\r\n" + "Details:\r\n" + strMessage + "\r\n");
			}

			xInterval = ConfigurationObject.Getinterval;
			
			for(int i = 0; i <= nUser; i++)
			{
				// Each connector combines the per-user settings at index i with the shared SMTP
				// and notification settings.
				MailObject[i] = new ExchangeConnector.ExchangeConnectorClass(
					UserSettingsObject.Getrecipient[i]
					,ConfigurationObject.GetsmtpPort
					,ConfigurationObject.GetexchangeServer
					,ConfigurationObject.GetsmtpSsl
					,ConfigurationObject.GetSMTPDeleteUnableMessage
					,UserSettingsObject.Getmailbox_name[i]
					,UserSettingsObject.Getpassword[i]
					,UserSettingsObject.GetserverPort[i]
					,UserSettingsObject.GetserverName[i]
					,UserSettingsObject.Getssl[i]
					,UserSettingsObject.GetIgnoreInvalidCertificate[i]
					,UserSettingsObject.GetAuthenticationMode[i]
					,UserSettingsObject.GetleaveMsgOnPOP3Server[i]
					,UserSettingsObject.GetdaysToLeaveOnServer[i]
					,UserSettingsObject.GetConnectTimeOut[i]
					,UserSettingsObject.GetAutoDetectRecipient[i]
					,UserSettingsObject.GetCustomHeadersList[i]
					,UserSettingsObject.GetRoutingRecipient[i]
					,UserSettingsObject.GetRoutingRules[i]
					,UserSettingsObject.GetImapMode[i]
					,UserSettingsObject.GetImapFolder[i]
					,ConfigurationObject.GetSendServiceMail
					,ConfigurationObject.GetServiceMailTO
					);
				
				// A fresh connector starts not busy, so any worker may take it.
				IsBusyDownloadFlag[i] = false;
			}
						
			// Example: nUser 4 (five users) with a maximum of 2 gives nThreads 2; nUser 0 with a
			// maximum of 3 gives 1.
			nThreads = nMaxThread;
			if (nUser < nMaxThread)
				nThreads = nUser + 1;
						
			int t = 0;
			// The rows of the previous layout are emptied first, so no cell of it is left over.
			Array.Clear(dThread, 0, Math.Min(HowMAnyX + 1, dThread.GetLength(0)) * dThread.GetLength(1));
			// Fills the table row by row with 0, 1, 2 … up to nUser, then sets t to -1 and stops.
			// For five users on two workers the rows are {0,1}, {2,3}, {4}, so worker 0 gets 0, 2,
			// 4 and worker 1 gets 1, 3.
			for(int i = 0; i <= dThread.GetLength(0); i++)
			{
				for(int j = 0; j <= (nThreads - 1); j++)
				{
					dThread[i, j] = t;
					if (t == nUser)
					{
						t = -1;
						break;
					}
					else
					{
						t++;
					}
				}
				// Records the last row written; TaskConnector reads no further than this row.
				HowMAnyX = i;
				if (t<0)
				{
					break;
				}
			}

			
			// Create and start Processing for each thread element			
			threads = new Thread[nThreads];
            for (int i = 0; i < threads.Length; i++)
			{
				// Each thread receives its column index, which Start passes on to TaskConnector.
				threads[i] = new Thread(new ParameterizedThreadStart(Start));
				threads[i].Priority = ThreadPriority.Normal;
				threads[i].Start(i);
			}
			return nThreads;
		}
		
		private static void SetCheckTime()
		{
			// Takes every third item starting at index 2, so the entry for hour x of weekday y is
			// item 2 + 3 × (24y + x); for example, Monday 00:00 reads item 74. Missing or
			// unparsable items leave that hour disabled.
			int i = 2;
			ArrayList MyArray = ConfigurationObject.ReadHoursConfiguration();
			for(int y = 0;y <= 6;y++)
			{
				for(int x = 0;x <= 23;x++)
				{
					try
					{
						CheckHours[x, y] = Convert.ToBoolean(MyArray[i]);						
					}
					catch
					{
						CheckHours[x, y] = false;
					}
					i = i + 3;
				}					
			}			
		}
		
		/// <summary>
		/// Method called by each Thread that Process and download the mail
		/// </summary>
		/// <param name="value">void Thread Reference</param>
		private static void TaskConnector(int value)
		{
			// Walks worker value's column of dThread. Each free user is marked busy and, if
			// enabled and in schedule, gets its history loaded and its download run; errors are
			// gathered into one log entry.
			int[] statusCode = new Int32[5000];
			ArrayList ArrayReadMessageID = new ArrayList();
			ArrayList ArrayReadMessageIDDatetime = new ArrayList();
			ArrayList ArrayReadWrongMessageID = new ArrayList();
			ArrayList ArrayReadWrongMessageIDDatetime = new ArrayList();
			
			string strMessage=String.Empty;
			string strDetailsMessage=String.Empty;

			// A pending clear request moves to stage 2 when a pass begins;
			// ThreadClearHistoryMethod acts only at stage 2.
			if (ClearHistoryProcessRequired == 1)
			{
				ClearHistoryProcessRequired = 2;
			}

			for(int i = 0; i <= HowMAnyX; i++)
			{
				// Row 0 is always processed; in later rows a 0 cell ends this worker's column.
				if ((i > 0) && (dThread[i,value] == 0))
				{
					break;
				}
				else
				{
					// A user already taken by another pass, such as a manual download overlapping
					// a scheduled one, is skipped and not waited for.
					if (IsBusyDownloadFlag[dThread[i,value]] == false)
					{
						// The schedule is checked at this moment, with the hour and weekday as
						// CheckHours indexes.
						bool readmail = CheckHours[System.DateTime.Now.Hour, System.Convert.ToInt32(System.DateTime.Now.DayOfWeek)] || ManualProcessInProgress;
			
						IsBusyDownloadFlag[dThread[i,value]] = true;
						try
						{				
							if (UserSettingsObject.Getenable[dThread[i,value]])
							{
														
								if (readmail)
								{
									// The lists are emptied before each user, so one user's
									// history is not read into the next user's connector.
									ArrayReadMessageID.Clear(); ArrayReadMessageIDDatetime.Clear(); ArrayReadWrongMessageID.Clear(); ArrayReadWrongMessageIDDatetime.Clear();
									MailHistoryObject.ReadIDHistory(UserSettingsObject.Getmailbox_name[dThread[i,value]], UserSettingsObject.GetserverName[dThread[i,value]], ref ArrayReadMessageID, ref ArrayReadMessageIDDatetime);
									MailObject[dThread[i,value]].HistoryReadMessageID = ArrayReadMessageID;
									MailObject[dThread[i,value]].HistoryReadMessageDateTime = ArrayReadMessageIDDatetime;
									
									WrongMailHistoryObject.ReadIDHistory(UserSettingsObject.Getmailbox_name[dThread[i,value]], UserSettingsObject.GetserverName[dThread[i,value]], ref ArrayReadWrongMessageID, ref ArrayReadWrongMessageIDDatetime);
									MailObject[dThread[i,value]].HistoryReadWrongMessageID = ArrayReadWrongMessageID;
									
									statusCode[dThread[i,value]] =  MailObject[dThread[i,value]].ExchangeConnector(out strDetailsMessage);
									
									// A non-empty details text is appended to this pass's log text
									// and cleared for the next user.
									if (!(strDetailsMessage.Length.Equals(0)))
									{
										strMessage = strMessage + "Time : " + System.DateTime.Now + ".\r\n";
										strMessage += "Index N.: " + (dThread[i,value]+1).ToString() + "\r\n";
										strMessage += "Thread N.: " + value.ToString() + "\r\n";
										strMessage += "Downloading process ended with one or more errors.\r\n" + strDetailsMessage + "\r\n";
										strMessage += "-----------------------------------------------------------------------------\r\n";
										strDetailsMessage = String.Empty;
									}
									
									// History is written only on status 0. Any other status resets
									// the clear-history state to 0, which cancels a pending clear.
									if (statusCode[dThread[i,value]] == 0)
									{
										if (MailObject[dThread[i,value]].HistoryWriteMessageID.Count > 0)
										{
											MailHistoryObject.WriteHistory(UserSettingsObject.Getmailbox_name[dThread[i,value]], UserSettingsObject.GetserverName[dThread[i,value]], MailObject[dThread[i,value]].HistoryWriteMessageID, MailObject[dThread[i,value]].HistoryWriteMessageDateTime);
										}
										if (MailObject[dThread[i,value]].HistoryWriteWrongMessageID.Count > 0)
										{
											WrongMailHistoryObject.WriteHistory(UserSettingsObject.Getmailbox_name[dThread[i,value]], UserSettingsObject.GetserverName[dThread[i,value]], MailObject[dThread[i,value]].HistoryWriteWrongMessageID, MailObject[dThread[i,value]].HistoryWriteWrongMessageDateTime);
										}
									}
									else
									{
										ClearHistoryProcessRequired = 0;
									}
								}
							}
						}
						catch(Exception)
						{		
							ClearHistoryProcessRequired = 0;
							// The code is stored as -802; the event notification negates it back
							// to 802.
							statusCode[dThread[i,value]] = -802;
							string strErrorMessage = "Downloading process ended with one or more errors.";
							
							if (!MailObject[dThread[i,value]].DisableNotify) // Check if enable system notification on download failure for user thead 
								EventReg.EventNotify(strErrorMessage, statusCode[dThread[i,value]]*-1);
							
							if (MailObject[dThread[i,value]].EnableSendMail) // If YES automatically send email to server admin
								SendMail.MSendServiceMail(strErrorMessage, ConfigurationObject.GetServiceMailTO, ConfigurationObject.GetexchangeServer, String.Empty, String.Empty);
							
							strMessage += "Time : " + System.DateTime.Now + ".\r\n";
							strMessage += "Thread N.: " + dThread[i,value].ToString() + " (";
							strMessage += "Server name: " + UserSettingsObject.GetserverName[dThread[i,value]];
							strMessage += " User name: " + UserSettingsObject.Getmailbox_name[dThread[i,value]] + ")\r\n";
							strMessage += strErrorMessage + "\r\nError code: 802.\r\n";
						}
						
						// Stop download notify MSG if thead download process is already completed
						MailObject[dThread[i,value]].DisableNotify = false; 
						
						// Cleared whether the download succeeded or threw, so the user is never
						// left blocked.
						IsBusyDownloadFlag[dThread[i,value]] = false;
					}
				}
			}

			// LoggerManager skips an empty string, so a pass without errors writes nothing.
			LoggerManager(strMessage);				
		}
				
		/// <summary>
		/// Method called by each created downloading process thread
		/// </summary>
		/// <remarks>Thread is called only after passed time defined in global variable "xInterval" in minutes</remarks>
		/// <param name="info"></param>
		private static void Start(object info)
		{
			// Sleeps before each pass, so the first download comes xInterval minutes after the
			// thread starts; info is the worker's column index.
			while (true)
			{
				System.Threading.Thread.Sleep(xInterval * 60000);
				TaskConnector((int)info);
			}
		} 		
		//OnCustomCommand
		protected override void OnCustomCommand(int command)
		{
			AutoLog = false;
			
			switch (command)
			{
				case (int) CmdService.DOWNLOAD_NOW :
					
					// Runs every column in turn on the command-handling call itself and returns
					// only when all are done.
					if (ManualProcessInProgress == false)
					{
						ManualProcessInProgress = true;
						LoggerManager("Time : " + System.DateTime.Now + ". Manual download started." + "\r\n");
						for (int i = 0; i <= nUser; i++)
						{
							if (!IsBusyDownloadFlag[i])
							{
								// Idle users are marked so that failures during the manual run
								// raise no event-log notification.
								MailObject[i].DisableNotify = true;
							}							
						}
						
						for (int i = 0; i < threads.Length; i++)
						{
							TaskConnector(i);
						}
						
						ManualProcessInProgress = false;
					}
					
					break;
				
				case (int) CmdService.UPDATE_CONFIGURATION :
					
					// Both update commands only set the same flag; ThreadConfigMethod re-reads
					// both files either way.
					UpdateConfigurationRequired = true;
					break;
				
				case (int) CmdService.UPDATE_USER_SETTING :
					
					UpdateConfigurationRequired = true;
					break;
					
				case (int) CmdService.CLEAR_DOWNLOAD_HISTORY :
					
					// A request is taken only from the idle state, so repeats while one is pending
					// have no effect.
					if (ClearHistoryProcessRequired == 0)
					{
						ClearHistoryProcessRequired = 1;
					}

					break;
			}
		}
		
		/// <summary>
		/// Lapsed time counter for thread connector
		/// </summary>
		public static void ThreadTimeOutMethod()
		{
			// Each second, lowers every connector's MailPOP3LapsTime by 1, never below 0.
			// Exceptions, such as null connectors during a reload, are swallowed, and the loop
			// continues.
			while (true)
			{
				try
				{
					for(int i = 0; i <= nUser; i++)
					{
						MailObject[i].MailPOP3LapsTime = MailObject[i].MailPOP3LapsTime - 1;
						if (MailObject[i].MailPOP3LapsTime < 0)
						{
							MailObject[i].MailPOP3LapsTime = 0;
						}
					}
					System.Threading.Thread.Sleep(1000);
				}
				catch
				{
				}
			}
		}
		
		/// <summary>
		/// Thread wich clear the history [Read mail index] value
		/// </summary>
		public static void ThreadClearHistoryMethod()
		{
			while (true)
			{
				try
				{
					// Clears only after a worker pass has advanced the request to stage 2 and no
					// user is busy.
					if (ClearHistoryProcessRequired == 2)
					{
						int nBusy = 0;
						for (int i = 0; i <= nUser; i++)
						{
							if (IsBusyDownloadFlag[i])
								nBusy++;
						}
						
						if (nBusy == 0)
						{
							ArrayList ArraySetting = new ArrayList();
							// Stage 3 keeps ThreadConfigMethod from reloading while clearing runs.
							ClearHistoryProcessRequired = 3;
							for(Int32 j = 0; j <= nUser; j++)									
							{
								// One entry per user: mailbox, ":", server name, then the enable
								// flag, days to leave on server and leave-on-server flag,
								// separated by "§".
								ArraySetting.Add(UserSettingsObject.Getmailbox_name[j] + ":" + UserSettingsObject.GetserverName[j] + "§" + UserSettingsObject.Getenable[j].ToString() + "§" + UserSettingsObject.GetdaysToLeaveOnServer[j].ToString() + "§" + UserSettingsObject.GetleaveMsgOnPOP3Server[j].ToString());
							}
							MailHistoryObject.ClearHistory(ArraySetting);
							// The failure history file in the same folder is also deleted; a
							// failed delete is ignored.
							if (File.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\VELTADOR\POP3 conneX Exchange Connector\FailureHistory.xml"))
							{	
								try
								{
									File.Delete(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\VELTADOR\POP3 conneX Exchange Connector\FailureHistory.xml");
								}
								catch
								{
								}
							}
							
							ClearHistoryProcessRequired = 0;
							string strMessage = "The mail download history is been cleaned.";
							EventReg.EventNotify(strMessage, 0, (byte)EventReg.eLogEntryType.INFORMATION);
							LoggerManager("Time : " + System.DateTime.Now + ". " + strMessage + "\r\n");						
						}
					}
					System.Threading.Thread.Sleep(1000);
				}
				catch
				{
					// Any failure resets the state to 0, so a new clear request can be accepted.
					ClearHistoryProcessRequired = 0;
					string strMessage = "Cleaning process of the mail download history, failed.";
					EventReg.EventNotify(strMessage, 901);
					LoggerManager("Time : " + System.DateTime.Now + ". Error code: 901. " + strMessage + "\r\n");
				}
			}
		}

		/// <summary>
		/// Write message content delivered by parameters to a Log file into this fixed path: "GetFolderPath(SpecialFolder.CommonApplicationData)+ "\VELTADOR\POP3 conneX Exchange Connector"
		/// </summary>
		/// <remarks>LOG file: EventLog.log</remarks>
		/// <param name="LoggerInfo">Message text for logger write operation</param>
		public static void LoggerManager(string LoggerInfo)
		{
			// Writes only when the global setting enables the log; ConfigurationObject is set in
			// OnStart before the first call here.
			if (ConfigurationObject.GetEnableEventLog)
			{
				if (!LoggerInfo.Length.Equals(0))
				{
					string strFileName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\VELTADOR\POP3 conneX Exchange Connector\EventLog.log";
					// On first use the file is created with a header block; a failure here is
					// ignored, and the append below is still attempted.
					if (!File.Exists(strFileName))
					{
						string strText = "***************************************************************************************\r\nProduct name: POP3conneX - POP3 connector for Ms. Exchange Server." + "\r\nEvent Log  created on: " + System.DateTime.Now + "\r\nThis document describes the behavior of the connector." + "\r\n***************************************************************************************\r\n\r\n";
						try
						{
							File.WriteAllText(strFileName, strText);
						}
						catch
						{
						}
					}
					
					try
					{
						// The file is opened in append mode and closed again for each message;
						// write errors are ignored.
						using (StreamWriter w = new StreamWriter(strFileName, true))
						{
							w.WriteLine(LoggerInfo);
						}
					}
					catch
					{
					}
				}
			}
		}
	}
}
