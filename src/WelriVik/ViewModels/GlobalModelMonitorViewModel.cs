using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml.Linq;
using WINKOnvif.Core;

namespace WelriVik.ViewModels
{
    /// <summary>
    /// Shows the ONVIF model of the selected camera: device information, capabilities and media
    /// profiles, loaded through OnvifClient.
    /// </summary>
    public class GlobalModelMonitorViewModel : ViewModelBase
    {
        private readonly OnvifClient _onvif;
        /// <summary>
        /// The camera that RefreshCommand loads again; null until one is selected.
        /// </summary>
        private CameraSelectedMessage? _camera;

        private string _cameraName = "";
        private string _cameraAddress = "";
        private int _cameraPort;
        private string _authMethod = "";
        private string _lastUpdated = "";
        private string _deviceInfo = "";
        private string _capabilities = "";
        private string _selectedProfileInfo = "";
        private string _rawJson = "";
        private bool _isConnected;
        private string _statusMessage = "No camera selected";

        public GlobalModelMonitorViewModel(IMessengerService messenger)
        {
            _onvif = new OnvifClient(messenger);
            RefreshCommand = new RelayCommand(() => _ = LoadAsync());

            messenger.Subscribe<CameraSelectedMessage>(OnCameraSelected);
            messenger.Subscribe<CameraDisconnectMessage>(OnCameraDisconnect);
        }

        public string CameraName { get => _cameraName; set => SetProperty(ref _cameraName, value); }
        public string CameraAddress { get => _cameraAddress; set => SetProperty(ref _cameraAddress, value); }
        public int CameraPort { get => _cameraPort; set => SetProperty(ref _cameraPort, value); }
        public string AuthMethod { get => _authMethod; set => SetProperty(ref _authMethod, value); }
        public string LastUpdated { get => _lastUpdated; set => SetProperty(ref _lastUpdated, value); }
        public string DeviceInfo { get => _deviceInfo; set => SetProperty(ref _deviceInfo, value); }
        public string Capabilities { get => _capabilities; set => SetProperty(ref _capabilities, value); }
        public string SelectedProfileInfo { get => _selectedProfileInfo; set => SetProperty(ref _selectedProfileInfo, value); }
        public string RawJson { get => _rawJson; set => SetProperty(ref _rawJson, value); }
        public bool IsConnected { get => _isConnected; set => SetProperty(ref _isConnected, value); }
        public string StatusMessage { get => _statusMessage; set => SetProperty(ref _statusMessage, value); }
        public ObservableCollection<string> MediaProfiles { get; } = new();

        public ICommand RefreshCommand { get; }

        private void OnCameraSelected(CameraSelectedMessage msg)
        {
            _camera = msg;
            _ = LoadAsync();
        }

        private void OnCameraDisconnect(CameraDisconnectMessage message)
        {
            _camera = null;
            Clear();
            StatusMessage = $"Disconnected - {message.Reason}";
        }

        private void Clear()
        {
            CameraName = CameraAddress = AuthMethod = LastUpdated = "";
            DeviceInfo = Capabilities = SelectedProfileInfo = RawJson = "";
            CameraPort = 0;
            MediaProfiles.Clear();
            IsConnected = false;
        }

        private async Task LoadAsync()
        {
            // Refresh before any camera was selected has nothing to load.
            var camera = _camera;
            if (camera == null)
            {
                return;
            }

            Clear();
            CameraName = camera.DeviceName;
            CameraAddress = camera.Address;
            CameraPort = camera.Port;
            AuthMethod = camera.PreferredAuthMethod;
            StatusMessage = "Loading...";

            try
            {
                var deviceAddress = OnvifClient.DeviceServiceAddress(camera.Address, camera.Port);
                var device = await _onvif.GetDeviceInformationAsync(deviceAddress, camera.Username, camera.Password, camera.TimeoutSeconds);

                var capabilitiesResponse = await _onvif.SendAsync(deviceAddress,
                    new XElement(OnvifClient.Device + "GetCapabilities", new XElement(OnvifClient.Device + "Category", "All")),
                    camera.Username, camera.Password, camera.TimeoutSeconds);
                // Each service's XAddr, by the name of the element that holds it (Device, Media, ...).
                var services = new Dictionary<string, string>();
                foreach (var xaddr in capabilitiesResponse.Descendants().Where(e => e.Name.LocalName == "XAddr"))
                {
                    services[xaddr.Parent!.Name.LocalName] = xaddr.Value;
                }

                var mediaAddress = services.GetValueOrDefault("Media")
                    ?? throw new OnvifException("The camera reports no media service");
                var profilesResponse = await _onvif.SendAsync(mediaAddress,
                    new XElement(OnvifClient.Media + "GetProfiles"),
                    camera.Username, camera.Password, camera.TimeoutSeconds);
                var profiles = profilesResponse.Elements()
                    .Where(e => e.Name.LocalName == "Profiles")
                    .Select(p => new MediaProfile(
                        Find(p, "Name"),
                        (string?)p.Attribute("token") ?? "",
                        Find(p, "Encoding"),
                        $"{Find(p, "Width")}x{Find(p, "Height")}"))
                    .ToList();

                DeviceInfo = string.Join("\n", device.Select(kv => $"{kv.Key}: {kv.Value}"));
                Capabilities = string.Join("\n", services.Select(kv => $"{kv.Key}: {kv.Value}"));
                foreach (var profile in profiles)
                {
                    MediaProfiles.Add($"{profile.Name} ({profile.Token}) {profile.Encoding} {profile.Resolution}");
                }
                var first = profiles.FirstOrDefault();
                SelectedProfileInfo = first == null
                    ? "No profiles"
                    : $"Name: {first.Name}\nToken: {first.Token}\nEncoding: {first.Encoding}\nResolution: {first.Resolution}";
                RawJson = JsonSerializer.Serialize(
                    new { DeviceInformation = device, Capabilities = services, Profiles = profiles },
                    new JsonSerializerOptions { WriteIndented = true });
                LastUpdated = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                IsConnected = true;
                StatusMessage = "Connected";
            }
            catch (Exception ex)
            {
                IsConnected = false;
                StatusMessage = ex.Message;
            }
        }

        /// <summary>
        /// The value of the first element below the given one with that local name.
        /// </summary>
        private static string Find(XElement element, string name) =>
            element.Descendants().FirstOrDefault(e => e.Name.LocalName == name)?.Value ?? "";

        private record MediaProfile(string Name, string Token, string Encoding, string Resolution);
    }
}
