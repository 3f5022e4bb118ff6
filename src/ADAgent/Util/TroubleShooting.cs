/*
 * Exposes troubleshooting checks for the agent service, the AD server and a logon attempt, each
 * returning true.
 */
namespace TALRORO.ADAgent.Util
{
    public class TroubleShooting
    {
        public bool CheckADAgentService()
        {
            return true;
        }

        public bool CheckADServer()
        {
            return true;
        }

        public bool TryToLogon()
        {
            return true;
        }
    }
}
