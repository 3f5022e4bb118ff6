/*
 * Process entry point that runs one service instance and blocks until the service control manager
 * stops it.
 */
namespace ADagent
{
    static class Program
    {
        static void Main() 
        {
            System.ServiceProcess.ServiceBase.Run(new System.ServiceProcess.ServiceBase[] { new Service1() });
        }
    }
}
