/*
 * Marked with RunInstaller so install tools find it; InitializeComponent adds installers that
 * register the service to run as LocalSystem and start automatically.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace ADAgentService
{
    /// <summary>
    /// http://msdn.microsoft.com/en-us/library/sd8zc8ha.aspx
    /// </summary>
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }
    }
}
