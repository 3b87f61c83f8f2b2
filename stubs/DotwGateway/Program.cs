// DotwGateway: a small working stand-in for the DOTW wholesaler gateway, which can't be had
// here. It listens on this machine and answers the XML commands that the DOTW adapter posts,
// computing every answer from its inventory (inventory.xml beside it) and from the bookings it
// keeps in memory while it runs.
#region using
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
#endregion
namespace DotwGateway
{
    public static class Program
    {
        /// <summary>
        /// dotnet run --project stubs/DotwGateway [prefix]; the prefix defaults to
        /// http://localhost:5080/.
        /// </summary>
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://localhost:5080/";
            using (GatewayServer server = new GatewayServer(prefix))
            {
                server.Start();
                Console.WriteLine("DOTW gateway stand-in listening on " + prefix);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }

    /// <summary>
    /// Serves one Gateway over HTTP: every POST body is a &lt;customer&gt; command, every answer
    /// the gateway's XML.
    /// </summary>
    public class GatewayServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Gateway gateway = new Gateway(Path.Combine(AppContext.BaseDirectory, "inventory.xml"));

        public GatewayServer(string prefix)
        {
            listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            listener.Start();
            Task.Run(Listen);
        }

        private async Task Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            string body;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            byte[] answer = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + gateway.Answer(body));
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = answer.Length;
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
