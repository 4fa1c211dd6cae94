// Stand-in for the job board gateway that the About page posts to. The real gateway is an outside
// server that can't be had here; this one answers the same SOAP InventoriesQuery over plain HTTP
// from a small inventory of licences that it holds.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace Stubs
{
    /// <summary>
    /// The job board gateway stand-in: takes SOAP envelopes by HTTP POST on /bgwBroker.
    /// </summary>
    public sealed class GatewayStub : IDisposable
    {
        private static readonly XNamespace SOAP_NS = "http://schemas.xmlsoap.org/soap/envelope/";

        /// <summary>
        /// The licences held; expiry dates count from today, so some stay current and some expired.
        /// </summary>
        private static readonly (string Id, string Type, int Quantity, int ExpiresInDays)[] INVENTORY =
        {
            ("RS-1001", "Resume Search", 25, 180),
            ("RS-0907", "Resume Search", 10, -30),
            ("JP-2001", "Job Posting", 50, 90),
            ("JP-1902", "Job Posting", 5, -10),
            ("CA-3001", "Career Ad", 3, 365),
        };

        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// Starts listening on 127.0.0.1; port 0 takes a free one.
        /// </summary>
        public GatewayStub(int port = 0)
        {
            // The envelope the portal sends declares windows-1252.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = $"http://127.0.0.1:{port}/bgwBroker";
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            Task.Run(Serve);
        }

        public string Url { get; }

        public void Dispose() => _listener.Close();

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                var (status, reply) = Answer(context.Request);
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/xml; charset=utf-8";
                reply.Save(context.Response.OutputStream);
                context.Response.Close();
            }
        }

        /// <summary>
        /// Lists the licences that match the query's LicenseFilter (Current, Expired, else all) and
        /// LicenseType (none: all), echoing the MessageId; a body that is not text/xml gets 415, and
        /// anything else, such as a Timestamp that is no xs:dateTime, a SOAP fault.
        /// </summary>
        private static (int Status, XDocument Reply) Answer(HttpListenerRequest request)
        {
            if (request.ContentType?.StartsWith("text/xml", StringComparison.OrdinalIgnoreCase) != true)
            {
                return (415, Envelope(null, Fault("The envelope must come as text/xml.")));
            }
            XDocument envelope;
            try
            {
                envelope = XDocument.Load(request.InputStream);
            }
            catch (Exception e)
            {
                return (500, Envelope(null, Fault(e.Message)));
            }
            string timestamp = (string)envelope.Descendants().FirstOrDefault(e => e.Name.LocalName == "Timestamp");
            try
            {
                XmlConvert.ToDateTime(timestamp ?? "", XmlDateTimeSerializationMode.RoundtripKind);
            }
            catch (FormatException)
            {
                return (500, Envelope(null, Fault($"The Timestamp '{timestamp}' is no xs:dateTime.")));
            }
            XElement query = envelope.Root?.Element(SOAP_NS + "Body")?.Elements()
                .FirstOrDefault(e => e.Name.LocalName == "InventoriesQuery");
            if (query == null)
            {
                return (500, Envelope(null, Fault("The body holds no InventoriesQuery.")));
            }
            XNamespace ns = query.Name.Namespace;
            string filter = (string)query.Element(ns + "LicenseFilter");
            string type = (string)query.Element(ns + "LicenseType");
            DateTime today = DateTime.Today;
            var licences = INVENTORY
                .Where(l => string.IsNullOrEmpty(type) || string.Equals(l.Type, type, StringComparison.OrdinalIgnoreCase))
                .Where(l => !string.Equals(filter, "Current", StringComparison.OrdinalIgnoreCase) || l.ExpiresInDays >= 0)
                .Where(l => !string.Equals(filter, "Expired", StringComparison.OrdinalIgnoreCase) || l.ExpiresInDays < 0)
                .Select(l => new XElement(ns + "Inventory",
                    new XElement(ns + "LicenseId", l.Id),
                    new XElement(ns + "LicenseType", l.Type),
                    new XElement(ns + "Quantity", l.Quantity),
                    new XElement(ns + "ExpireDate", today.AddDays(l.ExpiresInDays).ToString("yyyy-MM-dd"))));
            XElement messageId = envelope.Descendants().FirstOrDefault(e => e.Name.LocalName == "MessageId");
            return (200, Envelope(messageId, new XElement(ns + "InventoriesResponse", licences)));
        }

        private static XElement Fault(string reason) =>
            new XElement(SOAP_NS + "Fault",
                new XElement("faultcode", "SOAP-ENV:Client"),
                new XElement("faultstring", reason));

        private static XDocument Envelope(XElement header, XElement body) =>
            new XDocument(new XElement(SOAP_NS + "Envelope",
                new XAttribute(XNamespace.Xmlns + "SOAP-ENV", SOAP_NS),
                new XElement(SOAP_NS + "Header", header),
                new XElement(SOAP_NS + "Body", body)));
    }
}
