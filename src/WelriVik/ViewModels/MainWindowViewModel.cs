using System;
using System.Windows.Input;

namespace WelriVik.ViewModels
{
    /// <summary>
    /// The main window: its tabs' view models, all on the program's messenger, and the status log.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        private readonly IMessengerService _messenger;
        private string _statusLog = "";

        public MainWindowViewModel(IMessengerService messenger)
        {
            _messenger = messenger;
            Dashboard = new CameraDashboardViewModel(messenger);
            GlobalModelMonitor = new GlobalModelMonitorViewModel(messenger);
            Diagnostics = new DiagnosticsViewModel(messenger);
            CameraSettings = new CameraSettingsViewModel(messenger);
            // A user-initiated disconnect.
            DisconnectCommand = new RelayCommand(() => _messenger.Send(new CameraDisconnectMessage()));

            _messenger.Subscribe<StatusLogMessage>(OnStatusLog);
        }

        public CameraDashboardViewModel Dashboard { get; }
        public GlobalModelMonitorViewModel GlobalModelMonitor { get; }
        public DiagnosticsViewModel Diagnostics { get; }
        public CameraSettingsViewModel CameraSettings { get; }

        public ICommand DisconnectCommand { get; }

        public string StatusLog { get => _statusLog; set => SetProperty(ref _statusLog, value); }

        private void OnStatusLog(StatusLogMessage msg)
        {
            // Newest first, so the latest entry is always in view.
            StatusLog = $"{DateTime.Now:HH:mm:ss}: {msg.Content}\n" + StatusLog;
        }
    }
}
