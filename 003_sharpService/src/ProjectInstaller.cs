using System.ComponentModel;
using System.Configuration.Install;
using System.Security.Principal;
using System.ServiceProcess;

namespace sharpService
{
	/// <summary>
	/// RunInstaller(true) lets installation tools pick up this class.
	/// </summary>
	[RunInstaller(true)]
	public class ProjectInstaller : Installer
	{	
		/// <summary>
		/// The process installer runs the service as LocalSystem, so no user name or password is
		/// needed.
		/// </summary>
		private System.ServiceProcess.ServiceProcessInstaller srvProcInstaller;
		/// <summary>
		/// The service installer registers the service to start automatically at system startup.
		/// </summary>
		private System.ServiceProcess.ServiceInstaller srvInstaller;
		private System.ComponentModel.Container components = null;
		public ProjectInstaller(): base()
		{
			// This call is required by the Designer.
			InitializeComponent();
		}
		

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
			this.srvProcInstaller = new System.ServiceProcess.ServiceProcessInstaller();
			this.srvInstaller = new System.ServiceProcess.ServiceInstaller();
			// 
			// Configure installer to run as LocalSystem account
			this.srvProcInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
			this.srvProcInstaller.Password = null;
			this.srvProcInstaller.Username = null;
			// 
			// Configure installer to start automatically on system startup 
			this.srvInstaller.ServiceName = "VELTADORExchangeConnector";
			this.srvInstaller.Description = "Downloads mail from external POP3 servers and delivers it to end-users.";
			this.srvInstaller.DisplayName = "VELTADOR POP3conneX";
			this.srvInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
			// 
			// Tell installer to install service and configuration
			this.Installers.AddRange(new System.Configuration.Install.Installer[] {
																					   this.srvProcInstaller,
																					   this.srvInstaller
																				   });		
			
		
		}
		#endregion
	}
}
