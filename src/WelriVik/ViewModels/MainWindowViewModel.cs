using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using WelriVik.Services;
using WINKOnvif.Core;

namespace WelriVik.ViewModels
{
    /// <summary>
    /// The main window: its tabs' view models, all on the program's messenger, the status log and
    /// the cameras found by a manual prefix scan.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// The ONVIF ports that the discovery help names.
        /// </summary>
        private static readonly int[] OnvifPorts = { 80, 8000, 8080, 8888, 8889, 8999 };
        private static readonly TimeSpan ConnectTimeout = TimeSpan.FromMilliseconds(500);
        private const int RequestTimeoutSeconds = 3;

        private readonly IMessengerService _messenger;
        private readonly OnvifClient _onvif;
        private string _statusLog = "";

        public MainWindowViewModel(IMessengerService messenger)
        {
            _messenger = messenger;
            _onvif = new OnvifClient(messenger);
            Dashboard = new CameraDashboardViewModel(messenger);
            GlobalModelMonitor = new GlobalModelMonitorViewModel(messenger);
            Diagnostics = new DiagnosticsViewModel(messenger);
            CameraSettings = new CameraSettingsViewModel(messenger);
            // A user-initiated disconnect.
            DisconnectCommand = new RelayCommand(() => _messenger.Send(new CameraDisconnectMessage()));

            _messenger.Subscribe<StatusLogMessage>(OnStatusLog);
            _messenger.Subscribe<CameraDisconnectMessage>(OnCameraDisconnect);
        }

        public CameraDashboardViewModel Dashboard { get; }
        public GlobalModelMonitorViewModel GlobalModelMonitor { get; }
        public DiagnosticsViewModel Diagnostics { get; }
        public CameraSettingsViewModel CameraSettings { get; }

        public ICommand DisconnectCommand { get; }

        public ObservableCollection<DiscoveredCameraInfo> DiscoveredCameras { get; } = new();

        public string StatusLog { get => _statusLog; set => SetProperty(ref _statusLog, value); }

        private void OnStatusLog(StatusLogMessage msg)
        {
            // Newest first, so the latest entry is always in view.
            StatusLog = $"{DateTime.Now:HH:mm:ss}: {msg.Content}\n" + StatusLog;
        }

        private void OnCameraDisconnect(CameraDisconnectMessage msg)
        {
            // No camera is connected any more, so none stays marked.
            foreach (var camera in DiscoveredCameras)
            {
                camera.IsConnected = false;
            }
        }

        /// <summary>
        /// Scans every host address of each CIDR range on the ONVIF ports and lists each device
        /// that answers GetDeviceInformation.
        /// </summary>
        public async Task ScanRangesAsync(IEnumerable<string> ranges)
        {
            var users = LoadUsers();
            var found = 0;
            foreach (var range in ranges)
            {
                var parts = range.Split('/');
                var network = IPAddress.Parse(parts[0]);
                var prefix = int.Parse(parts[1]);
                if (network.AddressFamily != AddressFamily.InterNetwork)
                {
                    _messenger.Send(new StatusLogMessage { Content = $"Skipped {range}: only IPv4 ranges are scanned" });
                    continue;
                }

                // A /31 or /32 has no network and broadcast address to leave out.
                var size = 1L << (32 - prefix);
                var (first, last) = size > 2 ? (1L, size - 2) : (0L, size - 1);
                var mask = prefix == 0 ? 0u : uint.MaxValue << (32 - prefix);
                var start = BinaryPrimitives.ReadUInt32BigEndian(network.GetAddressBytes()) & mask;
                _messenger.Send(new StatusLogMessage { Content = $"Scanning {range}: {last - first + 1} addresses on ports {string.Join(", ", OnvifPorts)}" });

                for (var i = first; i <= last; i++)
                {
                    var bytes = new byte[4];
                    BinaryPrimitives.WriteUInt32BigEndian(bytes, (uint)(start + i));
                    var host = new IPAddress(bytes);
                    foreach (var port in OnvifPorts)
                    {
                        if (!await IsPortOpenAsync(host, port))
                        {
                            continue;
                        }
                        var camera = await ProbeAsync(host.ToString(), port, users);
                        if (camera != null)
                        {
                            DiscoveredCameras.Add(camera);
                            found++;
                            _messenger.Send(new StatusLogMessage { Content = $"Found {camera.Name} at {camera.Address}:{port}" });
                        }
                    }
                }
            }
            _messenger.Send(new StatusLogMessage { Content = $"Scan complete: {found} camera(s) found" });
        }

        private static async Task<bool> IsPortOpenAsync(IPAddress host, int port)
        {
            using var client = new TcpClient();
            using var cts = new CancellationTokenSource(ConnectTimeout);
            try
            {
                await client.ConnectAsync(host, port, cts.Token);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Asks for the device information with no credentials, then with each credential of
        /// users.json. Null when the port gives no ONVIF answer.
        /// </summary>
        private async Task<DiscoveredCameraInfo?> ProbeAsync(string host, int port, List<UserCredential> users)
        {
            var address = OnvifClient.DeviceServiceAddress(host, port);
            foreach (var credential in users.Prepend(new UserCredential()))
            {
                try
                {
                    var info = await _onvif.GetDeviceInformationAsync(address, credential.Username, credential.Password, RequestTimeoutSeconds);
                    string Field(string name) => info.GetValueOrDefault(name, "");
                    return new DiscoveredCameraInfo(camera => SelectCamera(camera, port))
                    {
                        Name = $"{Field("Manufacturer")} {Field("Model")}",
                        Address = host,
                        Model = Field("Model"),
                        Firmware = Field("FirmwareVersion"),
                        Number = Field("SerialNumber"),
                        Hardware = Field("HardwareId"),
                        SuccessfulUsername = credential.Username,
                        SuccessfulPassword = credential.Password,
                        SuccessfulAuthMethod = credential.Username == "" ? "None" : "WS-UsernameToken",
                        StatusMessage = $"ONVIF on port {port}"
                    };
                }
                catch (OnvifException ex) when (ex.StatusCode is 400 or 401)
                {
                    // Refused: try the next credential.
                }
                catch (Exception)
                {
                    return null;
                }
            }

            return new DiscoveredCameraInfo(camera => SelectCamera(camera, port))
            {
                Name = host,
                Address = host,
                StatusMessage = $"ONVIF on port {port}: refused every credential"
            };
        }

        private void SelectCamera(DiscoveredCameraInfo camera, int port)
        {
            foreach (var other in DiscoveredCameras)
            {
                other.IsConnected = other == camera;
            }

            _messenger.Send(new CameraSelectedMessage
            {
                Address = camera.Address,
                Port = port,
                DeviceName = camera.Name,
                Hardware = camera.Hardware,
                Username = camera.SuccessfulUsername,
                Password = camera.SuccessfulPassword,
                PreferredAuthMethod = camera.SuccessfulAuthMethod
            });
        }

        /// <summary>
        /// The credentials of users.json, beside the settings file; none when there is no file.
        /// </summary>
        private static List<UserCredential> LoadUsers()
        {
            var path = Path.Combine(SettingsService.SettingsFolder, "users.json");
            return File.Exists(path)
                ? JsonSerializer.Deserialize<UsersConfig>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true })?.Users ?? new()
                : new();
        }
    }
}
