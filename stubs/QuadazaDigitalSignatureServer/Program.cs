// Stand-in for the remote signature service: hosts SignatureService at the address in App.config.
using System;
using System.Configuration;
using System.ServiceModel;
using System.Threading;
using BelmeRix.QuadazaDigitalSignatureService;

namespace QuadazaDigitalSignatureServer
{
    public static class Program
    {
        /// <summary>
        /// Hosts service at address over BasicHttpBinding
        /// </summary>
        public static ServiceHost Start(SignatureService service, string address)
        {
            ServiceHost host = new ServiceHost(service, new Uri(address));
            host.AddServiceEndpoint(typeof(IQuadazaDigitalSignatureService), new BasicHttpBinding(), String.Empty);
            host.Open();
            return host;
        }

        public static void Main()
        {
            string address = ConfigurationManager.AppSettings["QuadazaServiceAddress"];
            ServiceHost host = Start(new SignatureService(), address);

            Console.WriteLine("Listening at " + address);
            Console.WriteLine("Press Enter to stop.");

            // Without a console to read from, run until ended
            if (Console.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite);

            host.Close();
        }
    }
}
