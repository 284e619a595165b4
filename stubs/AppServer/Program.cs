// Stand-in for the application server, not the server itself: it hosts the IKNmPassoWCF contract
// on this machine so that KNmPasso's calls have something real to reach.
using System;
using System.ServiceModel;
using System.Threading;
using KNmPassoBD.ServiceReference;

namespace AppServer
{
    public static class Program
    {
        /// <summary>
        /// AppServer [port]: serves net.tcp://localhost:port/IKNmPassoWCF until the process is ended.
        /// </summary>
        public static void Main(string[] args)
        {
            Open(args.Length > 0 ? int.Parse(args[0]) : 8523);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Opens a host of Servicio on the given port, one instance per session.
        /// </summary>
        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(Servicio));
            string address = "net.tcp://localhost:" + port + "/IKNmPassoWCF";
            host.AddServiceEndpoint(typeof(IKNmPassoWCF), new NetTcpBinding(SecurityMode.None), address);
            host.Open();
            Console.WriteLine(address);
            return host;
        }
    }
}
