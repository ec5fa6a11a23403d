/*
 * Shows a monitor page for a Windows service and its Exchange and Active Directory environment,
 * and lets the user change the service's start mode. Loading the control starts two timers that
 * run on the control's own thread. A one-second tick polls the service controller held by
 * SampleScopeNode. A half-second tick counts down to a ten-second refresh of the Exchange,
 * directory and activation checks. Both paths set or clear bits in the shared GlobalErrorManager
 * masks, and the refresh turns those bits into the status text, icon and numbered error list.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Management; // For services
using ExchangeConnectorSettings; // Allows interaction with the Exchange Connector's setting

namespace POP3.conneX.Snapin
{


	/// <summary>
	/// User control that displays service status and error notifications.
	/// </summary>
	public class OptionControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.Panel PSI2;
		private System.Windows.Forms.Panel PSI1;
		private System.Windows.Forms.Panel PSS1;
		private System.Windows.Forms.Panel panel1;

		// Required designer variable.
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// ServiceMonitor sets these on each poll. Running allows only stop, Stopped allows only
		/// start, and any other state or a failed read allows neither.
		/// </summary>
		public static bool ServiceStartFlag = false;
		public static bool ServiceStopFlag  = false;
		/// <summary>
		/// Lets the timer hide the activation button once, on the first tick after activation is
		/// booked, rather than on every tick.
		/// </summary>
		private bool FlagSemaphore = true;
		/// <summary>
		/// Cleared after a report is sent, so the report button stays disabled while errors remain.
		/// It is reset to true only when a refresh finds no error bits, which re-arms the button
		/// for the next errors.
		/// </summary>
		private bool FlagErrorState=true;
		/// <summary>
		/// These are the two backgrounds the report button switches between as the refresh enables
		/// or disables it.
		/// </summary>
		private System.Drawing.Color ENABLE_COLOR = System.Drawing.Color.FromArgb(0, 0, 68);
		private System.Drawing.Color DISABLE_COLOR = System.Drawing.Color.FromArgb(100, 100, 100);
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.PictureBox imgLogo;
		private System.Windows.Forms.PictureBox IconServiceStatus;
		private System.Windows.Forms.Label LbService;
		private System.Windows.Forms.Label LbExchVersion;
		private System.Windows.Forms.Label LbOrganInfo;
		private System.Windows.Forms.Label LbForest;
		private System.Windows.Forms.Panel PSST;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel PSI3;
		private System.Windows.Forms.Panel PSIT;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Panel PDS1;
		private System.Windows.Forms.Label LbErrorState;

		private System.Windows.Forms.Panel PDST;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Panel PDS2;
		private System.Windows.Forms.Label LbErrorCode;

		private System.Windows.Forms.PictureBox IconAppState;
		private System.Windows.Forms.Panel PDS3;
		private System.Windows.Forms.Panel PSI4;
		private System.Windows.Forms.Label LbExchaServerName;
		private System.Windows.Forms.TextBox TxtErrorDetails;
		private System.Windows.Forms.PictureBox imgLogoMan;
		private System.Windows.Forms.PictureBox imgBackGround;
		private System.Windows.Forms.Button CMDMaintenance;
		private System.Windows.Forms.Button CMDActivation;
		private System.Windows.Forms.Button CMDCheckForUpdate;
		private System.Windows.Forms.Button CMDSendReport;

		/// <summary>
		/// Both timers use the control as SynchronizingObject, so Elapsed is marshaled onto the UI
		/// thread and the handlers can write to labels directly. The timers live only in locals, so
		/// the Disposed handler is what stops them when the control goes away.
		/// </summary>
		private void OptionControl_Load(object sender, System.EventArgs e)
		{
			System.Timers.Timer myTimer;
			myTimer = new System.Timers.Timer();
			myTimer.Interval=500;
			myTimer.SynchronizingObject = this;
			myTimer.Enabled=true;
			myTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.onElapsedTime );
			myTimer.Start();
			System.Timers.Timer myTimerSRC;
			myTimerSRC = new System.Timers.Timer();
			myTimerSRC.Interval=1000;
			myTimerSRC.SynchronizingObject = this;
			myTimerSRC.Enabled=true;
			myTimerSRC.Elapsed += new System.Timers.ElapsedEventHandler(this.onElapsedSRCTime);
			myTimerSRC.Start();
			this.Disposed += delegate { myTimer.Dispose(); myTimerSRC.Dispose(); };
			// If the service's start mode is Auto, checking the box here raises CheckedChanged,
			// which writes Automatic back through WMI. Any other mode leaves the box in its
			// default unchecked state, so no event fires.
			GetServiceStartUp();
		}
		/// <summary>
		/// Static relay for the service state. It is raised after every poll with a null sender and
		/// empty args, and the null check skips raising it when nobody has subscribed.
		/// </summary>
		public static class ServiceStatusEvent
		{
			/// <summary>
			/// Handler for notifying subscribers of changes to service status.
			/// </summary>
			public static event System.EventHandler ServiceStatusUpdate;
 

			/// <summary>
			/// Call to refresh service status.
			/// </summary>
			public static void ServiceStatusRefresh()
			{
				if (ServiceStatusUpdate != null)
					ServiceStatusUpdate(null, System.EventArgs.Empty);
			}
		}
		/// <summary>
		/// Lays out the page by hand after the designer code. Each section panel gets the tab
		/// control's width less 12. Panels stack with 2-pixel gaps inside a section and 20 pixels
		/// between sections. With the designer heights of 20 for a title and 25 for a row, PSST at
		/// 60 puts PSS1 at 82 and PSIT at 127.
		/// </summary>
		public OptionControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			this.Width = 1000;
			this.Dock=DockStyle.Fill;

			PSST.Width=tabControl1.Width-12;
			PSS1.Width=tabControl1.Width-12;
			PSIT.Width=tabControl1.Width-12;
			PSI1.Width=tabControl1.Width-12;
			PSI2.Width=tabControl1.Width-12;
			PSI3.Width=tabControl1.Width-12;
			PSI4.Width=tabControl1.Width-12;
			PDST.Width=tabControl1.Width-12;
			PDS1.Width=tabControl1.Width-12;
			PDS2.Width=tabControl1.Width-12;
			PDS3.Width=tabControl1.Width-12;
			imgLogo.Top=1;
			imgLogoMan.Top=1;

			imgBackGround.Top=imgLogo.Top;
			imgBackGround.Left=1;
			imgBackGround.Width=this.Width-imgLogoMan.Width-2;
			imgLogoMan.BringToFront();
			imgLogo.BringToFront();

			PSST.Top=imgLogoMan.Top+imgLogoMan.Height+2;
			PSS1.Left=1;PSI1.Left=1;PSI2.Left=1;PSI3.Left=1;PSI4.Left=1;PSST.Left=1;PSIT.Left=1;
			PDST.Left=1;PDS1.Left=1;PDS2.Left=1;PDS3.Left=1;
       
			// This fixed top replaces the value computed from the logo two lines above; Resize
			// later recomputes the top from the logo position.
			PSST.Top=60;
			PSS1.Top=PSST.Top+PSST.Height+2;
			PSIT.Top=PSS1.Top+PSS1.Height+20;

			PSI1.Top=PSIT.Top+PSIT.Height+2;
			PSI2.Top=PSI1.Top+PSI1.Height+2;
			PSI3.Top=PSI2.Top+PSI2.Height+2;
			PSI4.Top=PSI3.Top+PSI3.Height+2;

			PDST.Top=PSI4.Top+PSI4.Height+20;
			PDS1.Top=PDST.Top+PDST.Height+2;
			PDS2.Top=PDS1.Top+PDS1.Height+2;
			PDS3.Top=PDS2.Top+PDS2.Height+2;
			panel1.Left=0;
			panel1.Top=this.Height-panel1.Height-6;
			panel1.Width=this.Width;
			panel1.BringToFront();

			// The report button starts disabled until a refresh finds error bits.
			CMDSendReport.BackColor=DISABLE_COLOR;
			CMDSendReport.Enabled=false;
			// The buttons are laid left to right after the checkbox with 2-pixel gaps. The
			// activation button is visible only while the product is not registered.
			CMDMaintenance.Left=checkBox1.Width+10;
			CMDCheckForUpdate.Left=CMDMaintenance.Left+CMDMaintenance.Width+2;
			CMDSendReport.Left=CMDCheckForUpdate.Left+CMDCheckForUpdate.Width+2;
			CMDActivation.Visible=!ProductActivation.RegistredActivation;
			CMDActivation.Left=CMDSendReport.Left+CMDSendReport.Width+2;
		}

 
		/// <summary>
		/// Repeats the constructor's width and stacking rules, but first picks a header layout. If
		/// the control is wider than both logos plus 10 pixels (394 with the designer sizes 170 and
		/// 214), the second logo sits at the right edge on the same row. Otherwise it drops below
		/// the first logo at the left, and the background strip grows to cover both. The section
		/// stack starts 2 pixels below that logo, so it moves down in the narrow layout.
		/// </summary>
		private void OptionControl_Resize(object sender, System.EventArgs e)
		{
			PSST.Width=tabControl1.Width-12;
			PSS1.Width=tabControl1.Width-12;
			PSIT.Width=tabControl1.Width-12;
			PSI1.Width=tabControl1.Width-12;
			PSI2.Width=tabControl1.Width-12;
			PSI3.Width=tabControl1.Width-12;
			PSI4.Width=tabControl1.Width-12;
			PDST.Width=tabControl1.Width-12;
			PDS1.Width=tabControl1.Width-12;
			PDS2.Width=tabControl1.Width-12;
			PDS3.Width=tabControl1.Width-12;
			imgLogo.Top=1;
			if(this.Width>(imgLogo.Width+imgLogoMan.Width+10))
			{
				imgLogoMan.Top=1;
				imgLogoMan.Left=this.Width-imgLogoMan.Width-10;
				imgBackGround.Height=imgLogoMan.Height;
				imgBackGround.Width=this.Width-imgLogoMan.Width-12;
			}
			else
			{
				imgLogoMan.Top=imgLogo.Top+imgLogo.Height;
				imgLogoMan.Left=1;
				imgBackGround.Height=imgLogoMan.Height+imgLogo.Height;
				imgBackGround.Width=this.Width;
			}
			PSST.Top=imgLogoMan.Top+imgLogoMan.Height+2;
			PSS1.Top=PSST.Top+PSST.Height+2;
			PSIT.Top=PSS1.Top+PSS1.Height+20;

			PSI1.Top=PSIT.Top+PSIT.Height+2;
			PSI2.Top=PSI1.Top+PSI1.Height+2;
			PSI3.Top=PSI2.Top+PSI2.Height+2;
			PSI4.Top=PSI3.Top+PSI3.Height+2;

			PDST.Top=PSI4.Top+PSI4.Height+20;
			PDS1.Top=PDST.Top+PDST.Height+2;
			PDS2.Top=PDS1.Top+PDS1.Height+2;
			PDS3.Top=PDS2.Top+PDS2.Height+2;
			panel1.Left=0;
			panel1.Top=this.Height-panel1.Height-26;
			panel1.Width=this.Width-2;
		}

 
		/// <summary>
		/// Reads the service's StartMode through WMI, addressing the instance by a
		/// Win32_Service.Name key path. WMI reports automatic start as "Auto", the only value that
		/// checks the box. If the instance can't be read, for example because the service is not
		/// installed, the box is disabled.
		/// </summary>
		private void GetServiceStartUp(){
			string necessaryStringName = "Win32_Service.Name='" + SampleScopeNode.myServiceName + "'";
			ManagementPath myManagementPath = new ManagementPath(necessaryStringName);
			ManagementObject myManagementObject = new ManagementObject( myManagementPath );
			try
			{
				if(myManagementObject["StartMode"].ToString()=="Auto")
					checkBox1.CheckState=CheckState.Checked;
				else
					checkBox1.CheckState=CheckState.Unchecked;
			}
			catch
			{
				checkBox1.Enabled=false;
			}
			myManagementPath=null;
			myManagementObject=null;
		}

		/// <summary>
		/// Runs both on user clicks and when GetServiceStartUp sets the state. It calls
		/// Win32_Service.ChangeStartMode, which takes "Automatic" or "Manual" rather than the
		/// "Auto" form read back. Any exception disables the checkbox for the rest of the control's
		/// life.
		/// </summary>
		private void checkBox1_CheckedChanged(object sender, System.EventArgs e)
		{
			string necessaryStringName = "Win32_Service.Name='" + SampleScopeNode.myServiceName + "'";
			ManagementPath myManagementPath = new ManagementPath(necessaryStringName);
			ManagementObject myManagementObject = new ManagementObject( myManagementPath );
			string StartMode="Manual";
			try
			{
				object[] MethodArgs = new object[1];
				if(checkBox1.CheckState==CheckState.Checked)
					StartMode="Automatic";
				MethodArgs[0]=StartMode;
				myManagementObject.InvokeMethod("ChangeStartMode", MethodArgs);
			}
			catch
			{
				checkBox1.Enabled=false;
			}
		}

		/// <summary>
		/// One-second poll of the service state.
		/// </summary>
		private void onElapsedSRCTime(object source, System.Timers.ElapsedEventArgs e)
		{
			ServiceMonitor();
		}

        /// <summary>
        /// Holds the last Exchange server name shown, so the directory lookups for version and
        /// organization run only when that name changes.
        /// </summary>
        private string MemExchServerName=string.Empty;
		/// <summary>
		/// Countdown in 500 ms ticks. Starting at 2, the first full refresh runs on the second
		/// tick, about one second after load. It is then reset to 20, which gives a refresh every
		/// ten seconds.
		/// </summary>
		private int ElapsedUpdateInfo=2;
		private void onElapsedTime(object source, System.Timers.ElapsedEventArgs e)
		{
			ElapsedUpdateInfo--;
			if(FlagSemaphore && ProductActivation.ActivationBooked)
			{
				FlagSemaphore=false;
				CMDActivation.Visible=false;
			}
			if(ElapsedUpdateInfo.Equals(0))
			{
				ElapsedUpdateInfo=20;
				// Flag value 32 marks an expired trial on an unregistered product; this method
				// only sets it.
				if(!ProductActivation.RegistredActivation && ProductActivation.IsExpiredTrial(ProductActivation.TrialStartDate))
					GlobalErrorManager.ErrorFlag |=((int)Math.Pow(2,5));
				string ServerExhchName ="Not found.";
				// GetExchangeServer
				if((GlobalErrorManager.ErrorFlag & 1).Equals(0))
				{
					ExchangeConnectorSettings.GetConfiguration ExchangServer = new ExchangeConnectorSettings.GetConfiguration();
					if(ExchangServer.GetExeptionDetectFlag)
						GlobalErrorManager.ErrorFlag |=1;
					ServerExhchName = ExchangServer.GetexchangeServer.ToUpper();
					// A loopback name is replaced by the local machine name. The name was
					// upper-cased first, so the localhost test lowers it again.
					if(ServerExhchName.ToLower().Equals("localhost") || ServerExhchName.Equals("127.0.0.1"))
						ServerExhchName=System.Environment.MachineName;
					ExchangServer=null;
				}
				if(!this.MemExchServerName.Equals(ServerExhchName))
				{
					this.MemExchServerName=ServerExhchName;
					string VersInfo = ActiveDirectory.GetExchangeInfo(ServerExhchName);
					string OrganName=ActiveDirectory.GetExchangeOrgName();
					if(VersInfo.ToLower().Equals("not found.") && ServerExhchName.Contains("."))
						VersInfo = ActiveDirectory.GetExchangeInfo (ActiveDirectory.GetHostNameFromIP(ServerExhchName));
					LbExchVersion.Text="Exchange Server version: "+VersInfo;
					LbOrganInfo.Text="Exchange Organization Name: "+OrganName;
					LbExchaServerName.Text="Exchange Server Machine Name (or IP address): "+ServerExhchName;
					// Flag value 8 marks a missing Exchange organization. 65527 clears that bit
					// and keeps the other low 16 bits.
					if(OrganName.ToLower().Equals("not found."))
						GlobalErrorManager.ErrorFlag |=((int)Math.Pow(2,3));
					else
						GlobalErrorManager.ErrorFlag &=65527; //~8
				}
				// Check the Active Directory base
				try
				{
					// Flag value 4 marks a host with no Active Directory domain. It is cleared
					// when at least one domain is enumerated and the current FQDN is non-empty.
					// The "level" shown is the count of enumerated domains.
					System.Collections.ArrayList DomainArray = ActiveDirectory.EnumerateDomains();
					string ForestFunctionalLevel="No forest detected";
					string CurrentDomain=ActiveDirectory.GetFQDN(true); // Current domain
					if(((DomainArray.Count)>0) && (!CurrentDomain.Equals(string.Empty)))
					{
						ForestFunctionalLevel =(DomainArray.Count)+" level detected";
						LbForest.Text="Courrent Active Directory Domain: "+CurrentDomain+"  (Forest functional level: "+ForestFunctionalLevel+")";
						GlobalErrorManager.ErrorFlag &= 65531; //~4
					}
					else
					{
						LbForest.Text="Active Directory Domain not installed. Host name = "+System.Environment.MachineName;
						GlobalErrorManager.ErrorFlag |= ((int)Math.Pow(2,2));
					}
					DomainArray.Clear();
				}
				catch(System.Data.SyntaxErrorException SE)
				{
					LbForest.Text=SE.Message;
				}
				// End Checking the Active Directory base
				int ErrorCounter=0;
				int GlobalErrorValue=GlobalErrorManager.ErrorFlag;
				string ErrorDetails=string.Empty;
				for(int n=0;n<32;n++)
				{
					if(!(GlobalErrorValue&1).Equals(0))
					{
						ErrorCounter++;
						ErrorDetails=ErrorDetails+"Error #"+ErrorCounter+": "+GlobalErrorManager.ErrorDetails[n]+"\r\n";
					}
					GlobalErrorValue>>=1;
				}
				// Errors take precedence: warnings are listed the same way, from WarningFlag and
				// WarningDetails, only when no error bit is set.
				if(GlobalErrorManager.ErrorFlag.Equals(0))
				{
					ErrorCounter=0;
					int GlobalErrorValueW=GlobalErrorManager.WarningFlag;
					string ErrorDetailsW=string.Empty;
					for(int n=0;n<32;n++)
					{
						if(!(GlobalErrorValueW&1).Equals(0))
						{
							ErrorCounter++;
							ErrorDetailsW=ErrorDetailsW+"Warning #"+ErrorCounter+": "+GlobalErrorManager.WarningDetails[n]+"\r\n";
						}
						GlobalErrorValueW>>=1;
					}
					if(GlobalErrorManager.WarningFlag.Equals(0))
					{
						LbErrorState.Text="Status: OK";
						LbErrorCode.Text=string.Empty;
						TxtErrorDetails.Text=string.Empty;
						IconAppState.Image = Resource1.app_ok;
					}
					else
					{
						LbErrorState.Text=ErrorCounter+" Warning detected.";
						LbErrorCode.Text="Warning code: #WEA004."+GlobalErrorManager.WarningFlag;
						TxtErrorDetails.Text=string.Empty;
						for(int n2=0;n2<ErrorCounter;n2++)
						{
                            TxtErrorDetails.Text=ErrorDetailsW;
						}
						IconAppState.Image = Resource1.app_warning;
					}
					// A clean or warning-only state keeps the report button disabled now and
					// re-arms it for the next errors.
					FlagErrorState=true;
					CMDSendReport.Enabled=false;
					CMDSendReport.BackColor=DISABLE_COLOR;
				}
				else
				{
					LbErrorState.Text=ErrorCounter+" Errors detected.";
					// The label shows the raw error mask in decimal, so the example above reads
					// "#EEA004.20".
					LbErrorCode.Text="Error/s code: #EEA004."+GlobalErrorManager.ErrorFlag;
					TxtErrorDetails.Text=string.Empty;
					for(int n2=0;n2<ErrorCounter;n2++)
					{
						TxtErrorDetails.Text=ErrorDetails;
					}
					IconAppState.Image = Resource1.app_error;
					// The button is enabled only if no report has been sent since the last
					// error-free refresh.
					CMDSendReport.Enabled=FlagErrorState;
					if(FlagErrorState)
						CMDSendReport.BackColor=ENABLE_COLOR;
					else
						CMDSendReport.BackColor=DISABLE_COLOR;
				}
			}
		}
		
		/// <summary>
		/// Shows the activation dialog modally, then hides the button if activation was booked
		/// while the dialog was open.
		/// </summary>
		private void CMDActivation_Click_1(object sender, System.EventArgs e)
		{
			ActivationForm as_loc = new ActivationForm();
			as_loc.Activate();
			as_loc.ShowDialog();
			CMDActivation.Visible=!ProductActivation.ActivationBooked;
		}

		/// <summary>
		/// Opens the maintenance dialog modally; nothing is read back from it.
		/// </summary>
		private void CMDMaintenance_Click(object sender, System.EventArgs e)
		{
			GlobalError GE_loc = new GlobalError();
			GE_loc.Activate();
			GE_loc.ShowDialog();
		}
		/// <summary>
		/// Starts a browser process on an update page whose query carries the assembly version and
		/// platform. If the process cannot start, the exception message is shown instead.
		/// </summary>
		private void CMDCheckForUpdate_Click(object sender, System.EventArgs e)
		{
			try
			{
				Process.Start("IExplore", " http://updates.example/update.php?release="+Release.GetAssemblyVersion()+"&Product=VELTADOR POP3conneX&Platform="+Release.APP_PLATFORM());
			}
			catch(Exception E) {
				MessageBox.Show("The Update Manager System, requires that Internet Explorer is properly installed on your server.\r\n"+E.Message, "VELTADOR POP3conneX",MessageBoxButtons.OK,MessageBoxIcon.Hand);
			}

		}
		/// <summary>
		/// Works like the update check, but the query also carries the current error mask.
		/// FlagErrorState is cleared even when the browser fails to start, so the button is
		/// disabled from the next refresh until the errors clear.
		/// </summary>
		private void CMDSendReport_Click(object sender, System.EventArgs e)
		{
			try
			{
				Process.Start("IExplore", " http://updates.example/problemreport.php?release="+Release.GetAssemblyVersion()+"&Product=VELTADOR POP3conneX&Platform="+Release.APP_PLATFORM()+"&Nshol=CodeN-"+GlobalErrorManager.ErrorFlag);
			}
			catch(Exception E) 
			{
				MessageBox.Show("The Sending Error Report System, requires that Internet Explorer is properly installed on your server.\r\n"+E.Message, "VELTADOR POP3conneX",MessageBoxButtons.OK,MessageBoxIcon.Hand);
			}
			FlagErrorState=false;
		}

		// Update service status
		private void ServiceMonitor()
		{
			// Refresh discards the cached status so that Status reflects the service now. If the
			// status or display name read throws, flag value 16 is set and the error icon shown.
			// The state string then matches no case, so both start and stop flags are cleared.
			SampleScopeNode.mySC.Refresh();
			string ServiceState=string.Empty;
			string serviceDisplayname = String.Empty;
			try
			{
				ServiceState=SampleScopeNode.mySC.Status.ToString();
                serviceDisplayname = " - "+SampleScopeNode.mySC.DisplayName;
				GlobalErrorManager.ErrorFlag &= 65519; //~16
			}
			catch
			{
				ServiceState="Service anvailable";
                serviceDisplayname = string.Empty;
				GlobalErrorManager.ErrorFlag |= 16;
				IconServiceStatus.Image = Resource1.error;
			}
			LbService.Text=ServiceState+" - \\\\"+System.Environment.MachineName+ serviceDisplayname;

			switch(ServiceState)
			{
				// Warning value 1 means the service is stopped. It is set on Stopped and cleared
				// on Running, while states such as StartPending leave it unchanged.
				case("Running"): IconServiceStatus.Image = Resource1.start;GlobalErrorManager.WarningFlag &=65534; //~1
					ServiceStartFlag=false; //START->NO
					ServiceStopFlag=true; // STOP->OK
					break;
				case("Stopped"): IconServiceStatus.Image = Resource1.stop;GlobalErrorManager.WarningFlag |= 1;
					ServiceStartFlag=true; //START->OK
					ServiceStopFlag=false; //STOP->NO
					break;
				default: ServiceStartFlag=false;ServiceStopFlag=false;break; //NO SERVICE
			}
			// Subscribers are notified after every poll, whether or not the state changed.
			ServiceStatusEvent.ServiceStatusRefresh();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here; the timers are disposed by the
			// Disposed handler added in OptionControl_Load.
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.CMDSendReport = new System.Windows.Forms.Button();
            this.CMDCheckForUpdate = new System.Windows.Forms.Button();
            this.CMDActivation = new System.Windows.Forms.Button();
            this.CMDMaintenance = new System.Windows.Forms.Button();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.PSI4 = new System.Windows.Forms.Panel();
            this.LbExchaServerName = new System.Windows.Forms.Label();
            this.PDS3 = new System.Windows.Forms.Panel();
            this.TxtErrorDetails = new System.Windows.Forms.TextBox();
            this.PDS2 = new System.Windows.Forms.Panel();
            this.LbErrorCode = new System.Windows.Forms.Label();
            this.PDS1 = new System.Windows.Forms.Panel();
            this.LbErrorState = new System.Windows.Forms.Label();
            this.PDST = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.PSIT = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.PSST = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.PSI3 = new System.Windows.Forms.Panel();
            this.LbOrganInfo = new System.Windows.Forms.Label();
            this.PSI2 = new System.Windows.Forms.Panel();
            this.LbForest = new System.Windows.Forms.Label();
            this.PSI1 = new System.Windows.Forms.Panel();
            this.LbExchVersion = new System.Windows.Forms.Label();
            this.PSS1 = new System.Windows.Forms.Panel();
            this.LbService = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.imgBackGround = new System.Windows.Forms.PictureBox();
            this.imgLogoMan = new System.Windows.Forms.PictureBox();
            this.IconAppState = new System.Windows.Forms.PictureBox();
            this.imgLogo = new System.Windows.Forms.PictureBox();
            this.IconServiceStatus = new System.Windows.Forms.PictureBox();
            this.tabPage1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.PSI4.SuspendLayout();
            this.PDS3.SuspendLayout();
            this.PDS2.SuspendLayout();
            this.PDS1.SuspendLayout();
            this.PDST.SuspendLayout();
            this.PSIT.SuspendLayout();
            this.PSST.SuspendLayout();
            this.PSI3.SuspendLayout();
            this.PSI2.SuspendLayout();
            this.PSI1.SuspendLayout();
            this.PSS1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgBackGround)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgLogoMan)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.IconAppState)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.IconServiceStatus)).BeginInit();
            this.SuspendLayout();
            // 
            // tabPage1
            // 
            this.tabPage1.BackColor = System.Drawing.Color.White;
            this.tabPage1.Controls.Add(this.imgBackGround);
            this.tabPage1.Controls.Add(this.panel1);
            this.tabPage1.Controls.Add(this.imgLogoMan);
            this.tabPage1.Controls.Add(this.PSI4);
            this.tabPage1.Controls.Add(this.PDS3);
            this.tabPage1.Controls.Add(this.PDS2);
            this.tabPage1.Controls.Add(this.PDS1);
            this.tabPage1.Controls.Add(this.PDST);
            this.tabPage1.Controls.Add(this.PSIT);
            this.tabPage1.Controls.Add(this.PSST);
            this.tabPage1.Controls.Add(this.PSI3);
            this.tabPage1.Controls.Add(this.imgLogo);
            this.tabPage1.Controls.Add(this.PSI2);
            this.tabPage1.Controls.Add(this.PSI1);
            this.tabPage1.Controls.Add(this.PSS1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(492, 474);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Service Monitor";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.CMDSendReport);
            this.panel1.Controls.Add(this.CMDCheckForUpdate);
            this.panel1.Controls.Add(this.CMDActivation);
            this.panel1.Controls.Add(this.CMDMaintenance);
            this.panel1.Controls.Add(this.checkBox1);
            this.panel1.Location = new System.Drawing.Point(11, 382);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(486, 93);
            this.panel1.TabIndex = 8;
            // 
            // CMDSendReport
            // 
            this.CMDSendReport.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(64)))));
            this.CMDSendReport.Cursor = System.Windows.Forms.Cursors.Hand;
            this.CMDSendReport.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.CMDSendReport.ForeColor = System.Drawing.Color.White;
            this.CMDSendReport.Location = new System.Drawing.Point(392, 4);
            this.CMDSendReport.Name = "CMDSendReport";
            this.CMDSendReport.Size = new System.Drawing.Size(82, 82);
            this.CMDSendReport.TabIndex = 23;
            this.CMDSendReport.Text = "&Send a report";
            this.CMDSendReport.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.CMDSendReport.UseVisualStyleBackColor = false;
            this.CMDSendReport.Click += new System.EventHandler(this.CMDSendReport_Click);
            // 
            // CMDCheckForUpdate
            // 
            this.CMDCheckForUpdate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(64)))));
            this.CMDCheckForUpdate.Cursor = System.Windows.Forms.Cursors.Hand;
            this.CMDCheckForUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.CMDCheckForUpdate.ForeColor = System.Drawing.Color.White;
            this.CMDCheckForUpdate.Location = new System.Drawing.Point(308, 4);
            this.CMDCheckForUpdate.Name = "CMDCheckForUpdate";
            this.CMDCheckForUpdate.Size = new System.Drawing.Size(82, 82);
            this.CMDCheckForUpdate.TabIndex = 22;
            this.CMDCheckForUpdate.Text = "&Check for Update";
            this.CMDCheckForUpdate.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.CMDCheckForUpdate.UseVisualStyleBackColor = false;
            this.CMDCheckForUpdate.Click += new System.EventHandler(this.CMDCheckForUpdate_Click);
            // 
            // CMDActivation
            // 
            this.CMDActivation.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(64)))));
            this.CMDActivation.Cursor = System.Windows.Forms.Cursors.Hand;
            this.CMDActivation.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.CMDActivation.ForeColor = System.Drawing.Color.White;
            this.CMDActivation.Location = new System.Drawing.Point(139, 4);
            this.CMDActivation.Name = "CMDActivation";
            this.CMDActivation.Size = new System.Drawing.Size(82, 82);
            this.CMDActivation.TabIndex = 21;
            this.CMDActivation.Text = "&Product Activation";
            this.CMDActivation.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.CMDActivation.UseVisualStyleBackColor = false;
            this.CMDActivation.Click += new System.EventHandler(this.CMDActivation_Click_1);
            // 
            // CMDMaintenance
            // 
            this.CMDMaintenance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(64)))));
            this.CMDMaintenance.Cursor = System.Windows.Forms.Cursors.Hand;
            this.CMDMaintenance.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.CMDMaintenance.ForeColor = System.Drawing.Color.White;
            this.CMDMaintenance.Location = new System.Drawing.Point(224, 4);
            this.CMDMaintenance.Name = "CMDMaintenance";
            this.CMDMaintenance.Size = new System.Drawing.Size(82, 82);
            this.CMDMaintenance.TabIndex = 20;
            this.CMDMaintenance.Text = "&Maintenance";
            this.CMDMaintenance.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.CMDMaintenance.UseVisualStyleBackColor = false;
            this.CMDMaintenance.Click += new System.EventHandler(this.CMDMaintenance_Click);
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(6, 62);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(234, 17);
            this.checkBox1.TabIndex = 1;
            this.checkBox1.Text = "St&art service automatically at system start up";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // PSI4
            // 
            this.PSI4.AutoSize = true;
            this.PSI4.BackColor = System.Drawing.Color.WhiteSmoke;
            this.PSI4.Controls.Add(this.LbExchaServerName);
            this.PSI4.Location = new System.Drawing.Point(1, 271);
            this.PSI4.Name = "PSI4";
            this.PSI4.Size = new System.Drawing.Size(340, 25);
            this.PSI4.TabIndex = 17;
            // 
            // LbExchaServerName
            // 
            this.LbExchaServerName.AutoSize = true;
            this.LbExchaServerName.Location = new System.Drawing.Point(5, 6);
            this.LbExchaServerName.Name = "LbExchaServerName";
            this.LbExchaServerName.Size = new System.Drawing.Size(10, 13);
            this.LbExchaServerName.TabIndex = 4;
            this.LbExchaServerName.Text = "-";
            // 
            // PDS3
            // 
            this.PDS3.AutoSize = true;
            this.PDS3.BackColor = System.Drawing.Color.WhiteSmoke;
            this.PDS3.Controls.Add(this.TxtErrorDetails);
            this.PDS3.Location = new System.Drawing.Point(3, 387);
            this.PDS3.Name = "PDS3";
            this.PDS3.Size = new System.Drawing.Size(385, 86);
            this.PDS3.TabIndex = 16;
            // 
            // TxtErrorDetails
            // 
            this.TxtErrorDetails.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.TxtErrorDetails.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TxtErrorDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TxtErrorDetails.Location = new System.Drawing.Point(0, 0);
            this.TxtErrorDetails.Multiline = true;
            this.TxtErrorDetails.Name = "TxtErrorDetails";
            this.TxtErrorDetails.ReadOnly = true;
            this.TxtErrorDetails.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.TxtErrorDetails.Size = new System.Drawing.Size(385, 86);
            this.TxtErrorDetails.TabIndex = 0;
            // 
            // PDS2
            // 
            this.PDS2.AutoSize = true;
            this.PDS2.BackColor = System.Drawing.Color.WhiteSmoke;
            this.PDS2.Controls.Add(this.LbErrorCode);
            this.PDS2.Location = new System.Drawing.Point(3, 356);
            this.PDS2.Name = "PDS2";
            this.PDS2.Size = new System.Drawing.Size(337, 25);
            this.PDS2.TabIndex = 15;
            // 
            // LbErrorCode
            // 
            this.LbErrorCode.AutoSize = true;
            this.LbErrorCode.Location = new System.Drawing.Point(5, 6);
            this.LbErrorCode.Name = "LbErrorCode";
            this.LbErrorCode.Size = new System.Drawing.Size(10, 13);
            this.LbErrorCode.TabIndex = 5;
            this.LbErrorCode.Text = "-";
            // 
            // PDS1
            // 
            this.PDS1.AutoSize = true;
            this.PDS1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.PDS1.Controls.Add(this.IconAppState);
            this.PDS1.Controls.Add(this.LbErrorState);
            this.PDS1.Location = new System.Drawing.Point(3, 330);
            this.PDS1.Name = "PDS1";
            this.PDS1.Size = new System.Drawing.Size(337, 25);
            this.PDS1.TabIndex = 14;
            // 
            // LbErrorState
            // 
            this.LbErrorState.AutoSize = true;
            this.LbErrorState.Location = new System.Drawing.Point(29, 6);
            this.LbErrorState.Name = "LbErrorState";
            this.LbErrorState.Size = new System.Drawing.Size(107, 13);
            this.LbErrorState.TabIndex = 5;
            this.LbErrorState.Text = "Awaiting the results...";
            // 
            // PDST
            // 
            this.PDST.AutoSize = true;
            this.PDST.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
            this.PDST.Controls.Add(this.label3);
            this.PDST.Location = new System.Drawing.Point(3, 304);
            this.PDST.Name = "PDST";
            this.PDST.Size = new System.Drawing.Size(337, 20);
            this.PDST.TabIndex = 13;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(5, 2);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(88, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "System diagnosis";
            // 
            // PSIT
            // 
            this.PSIT.AutoSize = true;
            this.PSIT.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
            this.PSIT.Controls.Add(this.label2);
            this.PSIT.Location = new System.Drawing.Point(3, 146);
            this.PSIT.Name = "PSIT";
            this.PSIT.Size = new System.Drawing.Size(337, 20);
            this.PSIT.TabIndex = 12;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(5, 2);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(61, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "System info";
            // 
            // PSST
            // 
            this.PSST.AutoSize = true;
            this.PSST.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
            this.PSST.Controls.Add(this.label1);
            this.PSST.Location = new System.Drawing.Point(1, 50);
            this.PSST.Name = "PSST";
            this.PSST.Size = new System.Drawing.Size(348, 20);
            this.PSST.TabIndex = 11;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(5, 2);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(76, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Service Status";
            // 
            // PSI3
            // 
            this.PSI3.AutoSize = true;
            this.PSI3.BackColor = System.Drawing.Color.WhiteSmoke;
            this.PSI3.Controls.Add(this.LbOrganInfo);
            this.PSI3.Location = new System.Drawing.Point(1, 240);
            this.PSI3.Name = "PSI3";
            this.PSI3.Size = new System.Drawing.Size(340, 25);
            this.PSI3.TabIndex = 12;
            // 
            // LbOrganInfo
            // 
            this.LbOrganInfo.AutoSize = true;
            this.LbOrganInfo.Location = new System.Drawing.Point(5, 6);
            this.LbOrganInfo.Name = "LbOrganInfo";
            this.LbOrganInfo.Size = new System.Drawing.Size(10, 13);
            this.LbOrganInfo.TabIndex = 4;
            this.LbOrganInfo.Text = "-";
            // 
            // PSI2
            // 
            this.PSI2.AutoSize = true;
            this.PSI2.BackColor = System.Drawing.Color.WhiteSmoke;
            this.PSI2.Controls.Add(this.LbForest);
            this.PSI2.Location = new System.Drawing.Point(0, 205);
            this.PSI2.Name = "PSI2";
            this.PSI2.Size = new System.Drawing.Size(340, 25);
            this.PSI2.TabIndex = 11;
            // 
            // LbForest
            // 
            this.LbForest.AutoSize = true;
            this.LbForest.Location = new System.Drawing.Point(5, 6);
            this.LbForest.Name = "LbForest";
            this.LbForest.Size = new System.Drawing.Size(10, 13);
            this.LbForest.TabIndex = 5;
            this.LbForest.Text = "-";
            // 
            // PSI1
            // 
            this.PSI1.AutoSize = true;
            this.PSI1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.PSI1.Controls.Add(this.LbExchVersion);
            this.PSI1.Location = new System.Drawing.Point(1, 175);
            this.PSI1.Name = "PSI1";
            this.PSI1.Size = new System.Drawing.Size(339, 25);
            this.PSI1.TabIndex = 10;
            // 
            // LbExchVersion
            // 
            this.LbExchVersion.AutoSize = true;
            this.LbExchVersion.Location = new System.Drawing.Point(5, 6);
            this.LbExchVersion.Name = "LbExchVersion";
            this.LbExchVersion.Size = new System.Drawing.Size(10, 13);
            this.LbExchVersion.TabIndex = 5;
            this.LbExchVersion.Text = "-";
            // 
            // PSS1
            // 
            this.PSS1.AutoSize = true;
            this.PSS1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.PSS1.Controls.Add(this.LbService);
            this.PSS1.Controls.Add(this.IconServiceStatus);
            this.PSS1.Location = new System.Drawing.Point(3, 76);
            this.PSS1.Name = "PSS1";
            this.PSS1.Size = new System.Drawing.Size(479, 25);
            this.PSS1.TabIndex = 9;
            // 
            // LbService
            // 
            this.LbService.AutoSize = true;
            this.LbService.Location = new System.Drawing.Point(29, 6);
            this.LbService.Name = "LbService";
            this.LbService.Size = new System.Drawing.Size(103, 13);
            this.LbService.TabIndex = 3;
            this.LbService.Text = "Service anavailable.";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(500, 500);
            this.tabControl1.TabIndex = 7;
            // 
            // imgBackGround
            // 
            this.imgBackGround.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(25)))), ((int)(((byte)(65)))));
            this.imgBackGround.Location = new System.Drawing.Point(346, 107);
            this.imgBackGround.Name = "imgBackGround";
            this.imgBackGround.Size = new System.Drawing.Size(136, 82);
            this.imgBackGround.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.imgBackGround.TabIndex = 19;
            this.imgBackGround.TabStop = false;
            // 
            // imgLogoMan
            // 
            this.imgLogoMan.Image = Resource1.logoVELTADOR_S;
            this.imgLogoMan.Location = new System.Drawing.Point(269, 3);
            this.imgLogoMan.Name = "imgLogoMan";
            this.imgLogoMan.Size = new System.Drawing.Size(214, 62);
            this.imgLogoMan.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.imgLogoMan.TabIndex = 18;
            this.imgLogoMan.TabStop = false;
            // 
            // IconAppState
            // 
            this.IconAppState.BackColor = System.Drawing.Color.Transparent;
            this.IconAppState.Image = Resource1.app_wait;
            this.IconAppState.Location = new System.Drawing.Point(5, 6);
            this.IconAppState.Name = "IconAppState";
            this.IconAppState.Size = new System.Drawing.Size(14, 14);
            this.IconAppState.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.IconAppState.TabIndex = 10;
            this.IconAppState.TabStop = false;
            // 
            // imgLogo
            // 
            this.imgLogo.Image = Resource1.logoP3C;
            this.imgLogo.Location = new System.Drawing.Point(10, 3);
            this.imgLogo.Name = "imgLogo";
            this.imgLogo.Size = new System.Drawing.Size(170, 62);
            this.imgLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.imgLogo.TabIndex = 7;
            this.imgLogo.TabStop = false;
            // 
            // IconServiceStatus
            // 
            this.IconServiceStatus.BackColor = System.Drawing.Color.Transparent;
            this.IconServiceStatus.Image = Resource1.error;
            this.IconServiceStatus.Location = new System.Drawing.Point(5, 6);
            this.IconServiceStatus.Name = "IconServiceStatus";
            this.IconServiceStatus.Size = new System.Drawing.Size(14, 14);
            this.IconServiceStatus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.IconServiceStatus.TabIndex = 9;
            this.IconServiceStatus.TabStop = false;
            // 
            // OptionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tabControl1);
            this.Name = "OptionControl";
            this.Size = new System.Drawing.Size(500, 500);
            this.Load += new System.EventHandler(this.OptionControl_Load);
            this.Resize += new System.EventHandler(this.OptionControl_Resize);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.PSI4.ResumeLayout(false);
            this.PSI4.PerformLayout();
            this.PDS3.ResumeLayout(false);
            this.PDS3.PerformLayout();
            this.PDS2.ResumeLayout(false);
            this.PDS2.PerformLayout();
            this.PDS1.ResumeLayout(false);
            this.PDS1.PerformLayout();
            this.PDST.ResumeLayout(false);
            this.PDST.PerformLayout();
            this.PSIT.ResumeLayout(false);
            this.PSIT.PerformLayout();
            this.PSST.ResumeLayout(false);
            this.PSST.PerformLayout();
            this.PSI3.ResumeLayout(false);
            this.PSI3.PerformLayout();
            this.PSI2.ResumeLayout(false);
            this.PSI2.PerformLayout();
            this.PSI1.ResumeLayout(false);
            this.PSI1.PerformLayout();
            this.PSS1.ResumeLayout(false);
            this.PSS1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imgBackGround)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgLogoMan)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.IconAppState)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.IconServiceStatus)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
