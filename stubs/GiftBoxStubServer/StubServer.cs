// Stand-in for the two servers that the core library calls: the sign-in SOAP service (the `call`
// operation, ApiID w000000011, checked against an accounts file) and the region lookup service
// (Basic authorization, the caller's IPv4 address looked up in a ranges file). It listens on
// 127.0.0.1 only.
namespace GiftBoxStubServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Threading;
    using System.Web.Script.Serialization;
    using System.Xml.Linq;

    public class StubServer : IDisposable
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace Ws = "http://ws.vendor.example/";

        readonly HttpListener listener = new HttpListener();
        readonly string credential;
        readonly string accountsFile;
        readonly string rangesFile;

        /// <param name="credential">The "user:password" that the region lookup's Basic header must carry.</param>
        /// <param name="accountsFile">Lines of login, password and customer id.</param>
        /// <param name="rangesFile">Lines of first IPv4 address, last IPv4 address and region code.</param>
        public StubServer(int port, string credential, string accountsFile, string rangesFile)
        {
            this.credential = credential;
            this.accountsFile = accountsFile;
            this.rangesFile = rangesFile;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext context = listener.GetContext();
                        ThreadPool.QueueUserWorkItem(_ => Handle(context));
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        void Handle(HttpListenerContext context)
        {
            try
            {
                if (context.Request.HttpMethod == "POST")
                {
                    Reply(context, 200, "text/xml; charset=utf-8", SignIn(context.Request));
                }
                else if (context.Request.Headers["Authorization"] != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(credential)))
                {
                    Reply(context, 401, "text/plain", "Unauthorized");
                }
                else
                {
                    string json = new JavaScriptSerializer().Serialize(new Dictionary<string, string> { { "location_code", RegionOf(context.Request.RemoteEndPoint.Address) } });
                    Reply(context, 200, "text/plain", Convert.ToBase64String(Encoding.UTF8.GetBytes(json)));
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                Reply(context, 500, "text/plain", ex.Message);
            }
        }

        static void Reply(HttpListenerContext context, int status, string contentType, string body)
        {
            byte[] data = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Answers a SOAP 1.1 `call`: ResultCode 1 and a new ticket for a known login and password.
        /// </summary>
        string SignIn(HttpListenerRequest request)
        {
            XElement call = XDocument.Load(request.InputStream).Descendants(Ws + "call").First();
            int resultCode = 0;
            string returnData = String.Empty;

            if ((string)call.Element(Ws + "ApiID") == "w000000011")
            {
                var parameters = new JavaScriptSerializer().Deserialize<Dictionary<string, string>>((string)call.Element(Ws + "ParaJson"));
                string[] account = File.ReadAllLines(accountsFile)
                    .Select(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                    .FirstOrDefault(fields => fields.Length == 3 && fields[0] == parameters["login"] && fields[1] == parameters["passwd"]);
                if (account != null)
                {
                    resultCode = 1;
                    returnData = new JavaScriptSerializer().Serialize(new[] { new Dictionary<string, string> {
                        { "cus_id", account[2] }, { "ticket", Guid.NewGuid().ToString("N") }, { "login", account[0] } } });
                }
            }

            return new XDocument(new XElement(Soap + "Envelope", new XElement(Soap + "Body",
                new XElement(Ws + "callResponse", new XElement(Ws + "callResult",
                    new XElement(Ws + "ResultCode", resultCode),
                    new XElement(Ws + "ReturnData", returnData)))))).ToString();
        }

        /// <summary>
        /// The code of the first range that holds the address, or "-".
        /// </summary>
        string RegionOf(IPAddress address)
        {
            uint caller = ToNumber(address);
            foreach (string line in File.ReadAllLines(rangesFile))
            {
                string[] fields = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length == 3 && ToNumber(IPAddress.Parse(fields[0])) <= caller && caller <= ToNumber(IPAddress.Parse(fields[1])))
                {
                    return fields[2];
                }
            }
            return "-";
        }

        static uint ToNumber(IPAddress address)
        {
            byte[] bytes = address.MapToIPv4().GetAddressBytes();
            return (uint)(bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3]);
        }
    }
}
