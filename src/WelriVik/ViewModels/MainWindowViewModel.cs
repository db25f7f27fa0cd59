using System;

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
            GlobalModelMonitor = new GlobalModelMonitorViewModel(messenger);

            _messenger.Subscribe<StatusLogMessage>(OnStatusLog);
        }

        public GlobalModelMonitorViewModel GlobalModelMonitor { get; }

        public string StatusLog { get => _statusLog; set => SetProperty(ref _statusLog, value); }

        private void OnStatusLog(StatusLogMessage msg)
        {
            StatusLog += $"{DateTime.Now:HH:mm:ss}: {msg.Content}\n";
        }
    }
}
