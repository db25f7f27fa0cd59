using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using WelriVik;

namespace WINKOnvif.Core
{
    /// <summary>
    /// A SOAP fault, an HTTP error or no answer from a device. StatusCode is null when the device
    /// did not answer.
    /// </summary>
    public class OnvifException : Exception
    {
        public OnvifException(string message, int? statusCode = null) : base(message)
        {
            StatusCode = statusCode;
        }

        public int? StatusCode { get; }
    }

    /// <summary>
    /// Posts ONVIF SOAP operations to a device's service address and reports each exchange to the
    /// diagnostics log.
    /// </summary>
    public class OnvifClient
    {
        public static readonly XNamespace Soap = "http://www.w3.org/2003/05/soap-envelope";
        public static readonly XNamespace Device = "http://www.onvif.org/ver10/device/wsdl";
        public static readonly XNamespace Media = "http://www.onvif.org/ver10/media/wsdl";
        private static readonly XNamespace Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private static readonly XNamespace Wsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        private const string PasswordDigestType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest";
        private const string Base64BinaryType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";

        private static readonly HttpClient _http = new() { Timeout = Timeout.InfiniteTimeSpan };
        // Shared by every client, so request IDs stay unique in the diagnostics log.
        private static int _requestId;

        private readonly IMessengerService _messenger;

        public OnvifClient(IMessengerService messenger)
        {
            _messenger = messenger;
        }

        /// <summary>
        /// The device service of the camera at that host and port.
        /// </summary>
        public static string DeviceServiceAddress(string host, int port) => $"http://{host}:{port}/onvif/device_service";

        /// <summary>
        /// GetDeviceInformation's fields (Manufacturer, Model, FirmwareVersion, SerialNumber,
        /// HardwareId) by name.
        /// </summary>
        public async Task<Dictionary<string, string>> GetDeviceInformationAsync(string deviceAddress, string? username, string? password, int timeoutSeconds)
        {
            var response = await SendAsync(deviceAddress, new XElement(Device + "GetDeviceInformation"), username, password, timeoutSeconds);
            return response.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
        }

        /// <summary>
        /// Posts one operation and returns the response element from the SOAP body. A UsernameToken
        /// with a password digest is added when both user name and password are given.
        /// </summary>
        public async Task<XElement> SendAsync(string serviceAddress, XElement operation, string? username, string? password, int timeoutSeconds)
        {
            var header = new XElement(Soap + "Header");
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
            {
                header.Add(CreateSecurityHeader(username, password));
            }
            var envelope = new XElement(Soap + "Envelope", header, new XElement(Soap + "Body", operation));

            var id = Interlocked.Increment(ref _requestId);
            _messenger.Send(new DiagnosticsMessage { Content = $"▶ [ONVIF] {id} > <{operation.Name.LocalName}> {serviceAddress}" });

            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds));
            string text;
            HttpResponseMessage response;
            try
            {
                var content = new StringContent(envelope.ToString(SaveOptions.DisableFormatting), Encoding.UTF8, "application/soap+xml");
                response = await _http.PostAsync(serviceAddress, content, cts.Token);
                text = await response.Content.ReadAsStringAsync(cts.Token);
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is OperationCanceledException)
            {
                var error = ex is OperationCanceledException
                    ? $"No answer from {serviceAddress} within {timeoutSeconds} s"
                    : $"No answer from {serviceAddress}: {ex.Message}";
                _messenger.Send(new DiagnosticsMessage { Content = $"◀ [ONVIF] {id} < {error}" });
                throw new OnvifException(error);
            }

            var status = $"HTTP {(int)response.StatusCode} {response.ReasonPhrase}";
            if (!response.IsSuccessStatusCode)
            {
                // The fault's reason text, when the body is a SOAP fault.
                var reason = TryParse(text)?.Descendants().FirstOrDefault(e => e.Name.LocalName == "Text")?.Value;
                var error = string.IsNullOrEmpty(reason) ? status : $"{status}: {reason}";
                _messenger.Send(new DiagnosticsMessage { Content = $"◀ [ONVIF] {id} < {error}" });
                throw new OnvifException(error, (int)response.StatusCode);
            }

            _messenger.Send(new DiagnosticsMessage { Content = $"◀ [ONVIF] {id} < {status}" });
            return XElement.Parse(text).Element(Soap + "Body")?.Elements().FirstOrDefault()
                ?? throw new OnvifException($"Empty SOAP body from {serviceAddress}", (int)response.StatusCode);
        }

        private static XElement CreateSecurityHeader(string username, string password)
        {
            var nonce = RandomNumberGenerator.GetBytes(16);
            var created = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            // Digest = Base64(SHA1(nonce + created + password))
            var digest = SHA1.HashData(nonce.Concat(Encoding.UTF8.GetBytes(created + password)).ToArray());

            return new XElement(Wsse + "Security",
                new XAttribute(Soap + "mustUnderstand", "1"),
                new XElement(Wsse + "UsernameToken",
                    new XElement(Wsse + "Username", username),
                    new XElement(Wsse + "Password", new XAttribute("Type", PasswordDigestType), Convert.ToBase64String(digest)),
                    new XElement(Wsse + "Nonce", new XAttribute("EncodingType", Base64BinaryType), Convert.ToBase64String(nonce)),
                    new XElement(Wsu + "Created", created)));
        }

        private static XElement? TryParse(string text)
        {
            try
            {
                return XElement.Parse(text);
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }
    }
}
