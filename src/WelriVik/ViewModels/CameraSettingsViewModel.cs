using System.Windows.Input;

namespace WelriVik.ViewModels
{
    /// <summary>
    /// The camera to connect to by hand (Manual Add): Connect sends it as the selected camera.
    /// </summary>
    public class CameraSettingsViewModel : ViewModelBase
    {
        private readonly IMessengerService _messenger;
        private string _address = "";
        private int _port = 80;
        private string _username = "";
        private string _password = "";
        private string _authMethod = "WS-UsernameToken";
        private int _timeoutSeconds = 3;

        public CameraSettingsViewModel(IMessengerService messenger)
        {
            _messenger = messenger;
            ConnectCommand = new RelayCommand(Connect);
        }

        public string Address { get => _address; set => SetProperty(ref _address, value); }
        public int Port { get => _port; set => SetProperty(ref _port, value); }
        public string Username { get => _username; set => SetProperty(ref _username, value); }
        public string Password { get => _password; set => SetProperty(ref _password, value); }
        public string AuthMethod { get => _authMethod; set => SetProperty(ref _authMethod, value); }
        public int TimeoutSeconds { get => _timeoutSeconds; set => SetProperty(ref _timeoutSeconds, value); }

        /// <summary>
        /// OnvifClient adds a WS-Security UsernameToken whenever credentials are given.
        /// </summary>
        public string[] AuthMethods { get; } = { "WS-UsernameToken", "None" };

        public ICommand ConnectCommand { get; }

        private void Connect()
        {
            var address = Address.Trim();
            if (address == "")
            {
                _messenger.Send(new StatusLogMessage { Content = "Enter a camera address to connect" });
                return;
            }

            _messenger.Send(new CameraSelectedMessage
            {
                Address = address,
                Port = Port,
                Username = Username,
                Password = Password,
                PreferredAuthMethod = AuthMethod,
                TimeoutSeconds = TimeoutSeconds,
                DeviceName = address
            });
        }
    }
}
