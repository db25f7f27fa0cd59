// Stand-in ONVIF camera. The camera is a device that can't ship with WelriVik, so this small HTTP
// server on a 127.0.0.x address answers the operations that WelriVik calls: GetDeviceInformation,
// GetCapabilities (service addresses pointing at itself) and GetProfiles. When a user is set, each
// request must carry a WS-Security UsernameToken whose password digest matches; otherwise it gets a
// NotAuthorized SOAP fault with HTTP 400.
//
//   dotnet run --project stubs/OnvifCamera -- --address 127.0.0.1 --port 8999 --manufacturer Acme
//       --model Cam1 --firmware 1.0 --serial SN1 --hardware HW1 [--user admin --password secret]
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace OnvifCamera
{
    public class StubCamera
    {
        private static readonly XNamespace Soap = "http://www.w3.org/2003/05/soap-envelope";
        private static readonly XNamespace Tds = "http://www.onvif.org/ver10/device/wsdl";
        private static readonly XNamespace Trt = "http://www.onvif.org/ver10/media/wsdl";
        private static readonly XNamespace Tt = "http://www.onvif.org/ver10/schema";
        private static readonly XNamespace Ter = "http://www.onvif.org/ver10/error";

        // The camera's media configuration: profile name, token, encoding, width, height.
        private static readonly (string Name, string Token, string Encoding, int Width, int Height)[] Profiles =
        {
            ("MainStream", "Profile_1", "H264", 1920, 1080),
            ("SubStream", "Profile_2", "H264", 640, 360),
        };

        private readonly HttpListener _listener = new();

        public string Address { get; set; } = "127.0.0.1";
        public int Port { get; set; } = 8999;
        public string Manufacturer { get; set; } = "Generic";
        public string Model { get; set; } = "StandInCamera";
        public string Firmware { get; set; } = "1.0";
        public string Serial { get; set; } = "0001";
        public string Hardware { get; set; } = "stand-in";
        public string User { get; set; } = "";
        public string Password { get; set; } = "";

        public static void Main(string[] args)
        {
            var camera = new StubCamera();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                var value = args[i + 1];
                switch (args[i])
                {
                    case "--address": camera.Address = value; break;
                    case "--port": camera.Port = int.Parse(value); break;
                    case "--manufacturer": camera.Manufacturer = value; break;
                    case "--model": camera.Model = value; break;
                    case "--firmware": camera.Firmware = value; break;
                    case "--serial": camera.Serial = value; break;
                    case "--hardware": camera.Hardware = value; break;
                    case "--user": camera.User = value; break;
                    case "--password": camera.Password = value; break;
                    default: throw new ArgumentException($"Unknown option {args[i]}");
                }
            }
            camera.Start();
            Console.WriteLine($"Stand-in ONVIF camera at http://{camera.Address}:{camera.Port}/onvif/device_service");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Prefixes.Add($"http://{Address}:{Port}/");
            _listener.Start();
            _ = Task.Run(ServeAsync);
        }

        public void Stop() => _listener.Close();

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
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

                using var reader = new StreamReader(context.Request.InputStream);
                var (status, body) = Answer(XElement.Parse(await reader.ReadToEndAsync()));
                var bytes = Encoding.UTF8.GetBytes(new XElement(Soap + "Envelope", new XElement(Soap + "Body", body)).ToString());
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/soap+xml; charset=utf-8";
                await context.Response.OutputStream.WriteAsync(bytes);
                context.Response.Close();
            }
        }

        private (int Status, XElement Body) Answer(XElement envelope)
        {
            if (User != "" && !IsAuthorized(envelope))
            {
                return (400, Fault("NotAuthorized", "Sender not authorized"));
            }

            var operation = envelope.Element(Soap + "Body")?.Elements().FirstOrDefault()?.Name.LocalName;
            var self = $"http://{Address}:{Port}/onvif";
            return operation switch
            {
                "GetDeviceInformation" => (200, new XElement(Tds + "GetDeviceInformationResponse",
                    new XElement(Tds + "Manufacturer", Manufacturer),
                    new XElement(Tds + "Model", Model),
                    new XElement(Tds + "FirmwareVersion", Firmware),
                    new XElement(Tds + "SerialNumber", Serial),
                    new XElement(Tds + "HardwareId", Hardware))),
                "GetCapabilities" => (200, new XElement(Tds + "GetCapabilitiesResponse",
                    new XElement(Tds + "Capabilities",
                        new XElement(Tt + "Device", new XElement(Tt + "XAddr", $"{self}/device_service")),
                        new XElement(Tt + "Media", new XElement(Tt + "XAddr", $"{self}/media_service"))))),
                "GetProfiles" => (200, new XElement(Trt + "GetProfilesResponse",
                    Profiles.Select(p => new XElement(Trt + "Profiles",
                        new XAttribute("token", p.Token),
                        new XElement(Tt + "Name", p.Name),
                        new XElement(Tt + "VideoEncoderConfiguration",
                            new XElement(Tt + "Encoding", p.Encoding),
                            new XElement(Tt + "Resolution",
                                new XElement(Tt + "Width", p.Width),
                                new XElement(Tt + "Height", p.Height))))))),
                _ => (400, Fault("ActionNotSupported", $"{operation} is not supported")),
            };
        }

        /// <summary>
        /// Checks the UsernameToken: Base64(SHA1(nonce + created + password)) must equal the
        /// password digest sent.
        /// </summary>
        private bool IsAuthorized(XElement envelope)
        {
            var token = envelope.Descendants().FirstOrDefault(e => e.Name.LocalName == "UsernameToken");
            string Field(string name) => token?.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value ?? "";
            if (token == null || Field("Username") != User)
            {
                return false;
            }

            try
            {
                var nonce = Convert.FromBase64String(Field("Nonce"));
                var expected = SHA1.HashData(nonce.Concat(Encoding.UTF8.GetBytes(Field("Created") + Password)).ToArray());
                return Convert.ToBase64String(expected) == Field("Password");
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private static XElement Fault(string subcode, string reason) =>
            new XElement(Soap + "Fault",
                new XElement(Soap + "Code",
                    new XElement(Soap + "Value", "env:Sender"),
                    new XElement(Soap + "Subcode", new XElement(Soap + "Value", $"ter:{subcode}"))),
                new XElement(Soap + "Reason", new XElement(Soap + "Text", reason)),
                new XAttribute(XNamespace.Xmlns + "env", Soap),
                new XAttribute(XNamespace.Xmlns + "ter", Ter));
    }
}
