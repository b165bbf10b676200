// Stand-in for the remote signature service: hosts SignatureService at the address in App.config,
// and answers RFC 3161 time-stamp requests at /tsa/ on the same address.
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Threading;
using BelmeRix.QuadazaDigitalSignatureService;

namespace QuadazaDigitalSignatureServer
{
    public static class Program
    {
        /// <summary>
        /// Hosts service at address over BasicHttpBinding, and its time-stamps at /tsa/ there, until
        /// the host is closed
        /// </summary>
        public static ServiceHost Start(SignatureService service, string address)
        {
            ServiceHost host = new ServiceHost(service, new Uri(address));
            host.AddServiceEndpoint(typeof(IQuadazaDigitalSignatureService), new BasicHttpBinding(), String.Empty);
            host.Open();

            HttpListener timeStamps = new HttpListener();
            timeStamps.Prefixes.Add(TimeStampAddress(address).Replace(new Uri(address).Host, "+"));
            timeStamps.Start();
            timeStamps.BeginGetContext(AnswerTimeStamp, Tuple.Create(timeStamps, service));
            host.Closed += (sender, e) => timeStamps.Close();

            return host;
        }

        public static string TimeStampAddress(string address)
        {
            return new Uri(new Uri(address), "/tsa/").ToString();
        }

        static void AnswerTimeStamp(IAsyncResult result)
        {
            var state = (Tuple<HttpListener, SignatureService>)result.AsyncState;
            if (!state.Item1.IsListening)
                return;

            HttpListenerContext context = state.Item1.EndGetContext(result);
            state.Item1.BeginGetContext(AnswerTimeStamp, state);
            try
            {
                MemoryStream request = new MemoryStream();
                context.Request.InputStream.CopyTo(request);
                byte[] response = state.Item2.TimeStamp(request.ToArray());
                context.Response.ContentType = "application/timestamp-reply";
                context.Response.OutputStream.Write(response, 0, response.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Time-stamp request refused: " + e.Message);
                context.Response.StatusCode = 400;
            }
            context.Response.Close();
        }

        public static void Main()
        {
            string address = ConfigurationManager.AppSettings["QuadazaServiceAddress"];
            ServiceHost host = Start(new SignatureService(), address);

            Console.WriteLine("Listening at " + address);
            Console.WriteLine("Time-stamps at " + TimeStampAddress(address));
            Console.WriteLine("Press Enter to stop.");

            // Without a console to read from, run until ended
            if (Console.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite);

            host.Close();
        }
    }
}
