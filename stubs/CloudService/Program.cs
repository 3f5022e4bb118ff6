/*
 * STAND-IN for the cloud service that the desktop app and ADAgentService talk to; it is not part of
 * the product. It self-hosts on a local URL:
 * - the HTTP API requests that the agent's jobs send (GroupAccountApi.cs), answered from one group
 *   account kept in memory, whose administrator (user type G) it is started with;
 * - the PersistentConnection at /PersistentConn/ADIdentity: each line typed on standard input is
 *   sent to every connected agent, and each message an agent sends is printed on standard output.
 *   Lines that start with '#' on standard output are the stand-in's own notes. It runs until killed.
 *
 * Start: mono CloudService.exe http://127.0.0.1:8090 ADMIN_NAME ADMIN_PASSWORD
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;
using Microsoft.Owin.Hosting;
using Owin;

namespace CloudService
{
    public static class Program
    {
        public static GroupAccountApi Api;

        public static void Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: CloudService.exe URL ADMIN_NAME ADMIN_PASSWORD");
                Environment.Exit(2);
            }
            Api = new GroupAccountApi(args[1], args[2]);
            using (WebApp.Start(args[0], app =>
            {
                app.MapSignalR<ADIdentityConnection>("/PersistentConn/ADIdentity");
                app.Run(context => Api.Handle(context));
            }))
            {
                Note("listening on " + args[0]);
                IConnection agents = GlobalHost.ConnectionManager.GetConnectionContext<ADIdentityConnection>().Connection;
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (line.Trim().Length > 0)
                    {
                        agents.Broadcast(line).Wait();
                    }
                }
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public static void Note(string text)
        {
            lock (typeof(Program))
            {
                Console.WriteLine("# " + text);
                Console.Out.Flush();
            }
        }

        public static void Print(string text)
        {
            lock (typeof(Program))
            {
                Console.WriteLine(text);
                Console.Out.Flush();
            }
        }
    }

    /// <summary>
    /// The agents' connection: only an agent with a session from the logon request may connect.
    /// </summary>
    public class ADIdentityConnection : PersistentConnection
    {
        protected override bool AuthorizeRequest(IRequest request)
        {
            return Program.Api.IsSession(request.QueryString["SessionID"]);
        }

        protected override Task OnConnected(IRequest request, string connectionId)
        {
            Program.Note("connected " + connectionId + " domain=" + request.QueryString["domain"]);
            return base.OnConnected(request, connectionId);
        }

        protected override Task OnDisconnected(IRequest request, string connectionId, bool stopCalled)
        {
            Program.Note("disconnected " + connectionId);
            return base.OnDisconnected(request, connectionId, stopCalled);
        }

        protected override Task OnReceived(IRequest request, string connectionId, string data)
        {
            Program.Print(data);
            return base.OnReceived(request, connectionId, data);
        }
    }
}
