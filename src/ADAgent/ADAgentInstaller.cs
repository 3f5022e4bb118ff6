/*
 * Registers the agent's install actions. The constructor adds an event-log installer to
 * Installers, so the base Install and Uninstall create and remove its source and log. The
 * before-install and before-uninstall hooks first stop the running desktop process by name, then
 * install or remove the service through InstallHelper, and only then do the base steps run.
 */
using System.Collections.Generic;
using Microsoft.Win32;
using System.Configuration.Install;
using TALRORO.Common.Util;

namespace TALRORO.ADAgent
{
	/// <summary>
	/// RunInstaller(true) lets installer tools find and run this class from the assembly.
	/// </summary>
	[System.ComponentModel.RunInstaller(true)]
	public class ADAgentInstaller : Installer
	{
        private System.ComponentModel.IContainer components;
        private System.Diagnostics.EventLogInstaller log = new System.Diagnostics.EventLogInstaller();
        private string servicename = "WellaNo Active Directory Agent Service";
        private string serviceprojectname = "ADAgentService";
        private string processname = "ADAgent";

		public ADAgentInstaller()
		{
			InitializeComponent();

            log.Source = "WellaNo ADAgent Source";
            log.Log = "WellaNo ADAgent Log";
            this.Installers.Add(log);
		}

        protected override void OnBeforeInstall(System.Collections.IDictionary savedState)
        {
            // The process is stopped first, so the service step and the base install run with no
            // instance of the desktop app open.
            InstallHelper.KillProcess(this.processname);
            InstallHelper.InstallAssemblyService(this.servicename, this.serviceprojectname, true, true);
            base.OnBeforeInstall(savedState);
        }

        protected override void OnBeforeUninstall(System.Collections.IDictionary savedState)
        {
            InstallHelper.KillProcess(this.processname);
            InstallHelper.UninstallAssemblyService(this.servicename, this.serviceprojectname);

            base.OnBeforeUninstall(savedState);
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion
	}
}
