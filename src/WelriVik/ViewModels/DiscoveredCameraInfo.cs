/*
 * Holds the bindable details of one camera found during discovery, plus a small timestamped record
 * type for discovery log messages. DiscoveredCameraInfo keeps descriptive text, an optional
 * snapshot bitmap, connection state, credentials and an authentication method set by callers, and
 * audio flags, each exposed through SetProperty for change notification. Its SelectCommand hands
 * the camera itself to a callback supplied at construction. When no callback is given, the command
 * can still run, but it does nothing.
 */
using System;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Windows.Input;
using Avalonia;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using System.Security.Cryptography;
using WINKOnvif.Core;
using Avalonia.Controls;

namespace WelriVik.ViewModels
{
    /// <summary>
    /// Discovered camera information (Onvif compatible)
    /// </summary>
    public class DiscoveredCameraInfo : ViewModelBase
    {
        private string _model = "";
        private string _firmware = "";
        private string _number = "";
        private string _command = "";
        private string _statusMessage = "";
        private string _name = "";
        private string _address = "";
        private string _hardware = "";
        private string _types = "";
        private string _location = "";
        private Bitmap? _snapshotBitmap;
        private bool _isConnected;
        private string _successfulUsername = "";
        private string _successfulPassword = "";
        private string _successfulAuthMethod = "";
        private bool _hasAudio;
        private bool _hasBackchannel;

        public string Model { get => _model; set => SetProperty(ref _model, value); }
        public string Firmware { get => _firmware; set => SetProperty(ref _firmware, value); }

        public string Number { get => _number; set => SetProperty(ref _number, value); }

        public string Command { get => _command; set => SetProperty(ref _command, value); }

        public string StatusMessage { get => _statusMessage; set => SetProperty(ref _statusMessage, value); }

        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public string Address { get => _address; set => SetProperty(ref _address, value); }
        public string Hardware { get => _hardware; set => SetProperty(ref _hardware, value); }
        public string Types { get => _types; set => SetProperty(ref _types, value); }
        public string Location { get => _location; set => SetProperty(ref _location, value); }
        /// <summary>
        /// Nullable: no snapshot is held until one is assigned.
        /// </summary>
        public Bitmap? SnapshotBitmap { get => _snapshotBitmap; set => SetProperty(ref _snapshotBitmap, value); }
        public bool IsConnected { get => _isConnected; set => SetProperty(ref _isConnected, value); }
        public string SuccessfulUsername { get => _successfulUsername; set => SetProperty(ref _successfulUsername, value); }
        public string SuccessfulPassword { get => _successfulPassword; set => SetProperty(ref _successfulPassword, value); }
        public string SuccessfulAuthMethod { get => _successfulAuthMethod; set => SetProperty(ref _successfulAuthMethod, value); }
        public bool HasAudio { get => _hasAudio; set => SetProperty(ref _hasAudio, value); }
        /// <summary>
        /// HasOneWayAudioOnly below is computed from HasAudio and HasBackchannel on each read and
        /// stores nothing itself.
        /// </summary>
        public bool HasBackchannel { get => _hasBackchannel; set => SetProperty(ref _hasBackchannel, value); }

        /// <summary>
        /// True if camera has audio but no backchannel (one-way: camera → app)
        /// </summary>
        public bool HasOneWayAudioOnly => HasAudio && !HasBackchannel;

        /// <summary>
        /// Action to execute when this camera is selected
        /// </summary>
        public ICommand SelectCommand { get; set; } = null!;

        /// <summary>
        /// Null when the parameterless constructor is used, which makes SelectCommand do nothing
        /// when run.
        /// </summary>
        private Action<DiscoveredCameraInfo>? _onSelect;

        /// <summary>
        /// Constructor with selection callback
        /// </summary>
        /// <param name="onSelect">Action to execute when this camera is selected</param>
        public DiscoveredCameraInfo(Action<DiscoveredCameraInfo> onSelect)
        {
            _onSelect = onSelect;
            // The command wraps OnSelect rather than the callback itself, so the camera supplies
            // itself as the argument.
            SelectCommand = new RelayCommand(OnSelect);
        }

        /// <summary>
        /// Parameterless constructor without selection callback
        /// </summary>
        public DiscoveredCameraInfo()
        {
            // A command is still created, so any binding to SelectCommand finds one; running it
            // has no effect.
            SelectCommand = new RelayCommand(OnSelect);
        }

        private void OnSelect()
        {
            // Passing this lets one handler shared by many cameras tell which camera was chosen.
            _onSelect?.Invoke(this);
        }
    }

    /// <summary>
    /// Entry for discovery adventure log
    /// </summary>
    public class DiscoveryLogEntry
    {
        /// <summary>
        /// Defaults to the local time at creation; callers may overwrite it.
        /// </summary>
        public DateTime Timestamp { get; set; } = DateTime.Now;
        public string Message { get; set; } = "";
        /// <summary>
        /// Type is a free string, so nothing here restricts it to the listed values.
        /// </summary>
        public string Type { get; set; } = "Info"; // Info, Success, Warning, Error
    }
}
