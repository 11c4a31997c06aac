// Stand-in for the app server: hosts AppServerService on net.tcp://localhost:{port}/{name}
// with the binding of ServiceWrapper, until the process is stopped.
using System;
using System.ServiceModel;
using System.Threading;

namespace AppServer
{
    public static class Program
    {
        public static ServiceHost Open(int port, string name)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(AppServerBridge.ServiceReference.IAppServerWcf),
                new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/" + name);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8523;
            string name = args.Length > 1 ? args[1] : "AppServer";
            ServiceHost host = Open(port, name);
            Console.WriteLine("App server stand-in listening on " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
