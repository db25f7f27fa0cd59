/*
 * Drives a camera dashboard: a fixed list of status rows plus simulated usage figures for
 * whichever camera is selected. Messenger messages change its state: a selection message fills in
 * the camera's name and address, marks it connected and loads starting figures, and a disconnect
 * message clears everything under the stats lock. A background loop started in the constructor
 * wakes every three seconds and, while connected, nudges the CPU, memory and network figures by
 * random amounts and advances the uptime text. The refresh command flips one randomly chosen
 * status row between "Normal" and "Warning", drawing from the same shared Random as the loop.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace WelriVik.ViewModels
{
    /// <summary>
    /// One dashboard row; every setter goes through SetProperty so bound views see changes, and
    /// RefreshStatus treats Status as two-state, turning anything other than "Normal" into
    /// "Normal".
    /// </summary>
    public class CameraStatusItem : ViewModelBase
    {
        private string _name = "";
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        private string _value = "";
        public string Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        private string _status = "Normal"; // Normal, Warning
        public string Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }
    }

    public class CameraDashboardViewModel : ViewModelBase
    {
        private readonly IMessengerService _messenger;

        /// <summary>
        /// Rows are added, the command is created and both subscriptions are made before the loop
        /// starts; the loop's task is discarded, so nothing here awaits or stops it.
        /// </summary>
        public CameraDashboardViewModel(IMessengerService messenger)
        {
            _messenger = messenger;
            
            // Add some default status items
            StatusItems.Add(new CameraStatusItem { Name = "Network Connection", Value = "Ethernet", Status = "Normal" });
            StatusItems.Add(new CameraStatusItem { Name = "Video Stream", Value = "Active", Status = "Normal" });
            StatusItems.Add(new CameraStatusItem { Name = "Storage", Value = "32GB Available", Status = "Normal" });
            StatusItems.Add(new CameraStatusItem { Name = "Temperature", Value = "42°C", Status = "Warning" });
            StatusItems.Add(new CameraStatusItem { Name = "Motion Detection", Value = "Enabled", Status = "Normal" });
            StatusItems.Add(new CameraStatusItem { Name = "Firmware", Value = "Outdated", Status = "Warning" });
            StatusItems.Add(new CameraStatusItem { Name = "User Sessions", Value = "2 Active", Status = "Normal" });
            
            // Create commands
            RefreshStatusCommand = new RelayCommand(RefreshStatus);
            
            // Subscribe to camera selection events
            _messenger.Subscribe<CameraSelectedMessage>(OnCameraSelected);
            _messenger.Subscribe<CameraDisconnectMessage>(OnCameraDisconnect);
            
            // Start simulated monitoring
            _ = Task.Run(SimulateStatUpdatesAsync);
        }

        private string _cameraName = "No Camera Selected";
        public string CameraName
        {
            get => _cameraName;
            set => SetProperty(ref _cameraName, value);
        }
        
        private string _cameraAddress = "";
        public string CameraAddress
        {
            get => _cameraAddress;
            set => SetProperty(ref _cameraAddress, value);
        }
        
        private bool _isConnected;
        public bool IsConnected
        {
            get => _isConnected;
            set => SetProperty(ref _isConnected, value);
        }

        private string _connectionStatus = "Disconnected";
        public string ConnectionStatus
        {
            get => _connectionStatus;
            set => SetProperty(ref _connectionStatus, value);
        }

        private string _uptime = "00:00:00";
        public string Uptime
        {
            get => _uptime;
            set => SetProperty(ref _uptime, value);
        }

        private int _cpuUsage;
        public int CpuUsage
        {
            get => _cpuUsage;
            set => SetProperty(ref _cpuUsage, value);
        }

        private int _memoryUsage;
        public int MemoryUsage
        {
            get => _memoryUsage;
            set => SetProperty(ref _memoryUsage, value);
        }

        private int _diskUsage;
        public int DiskUsage
        {
            get => _diskUsage;
            set => SetProperty(ref _diskUsage, value);
        }

        private int _networkThroughput;
        public int NetworkThroughput
        {
            get => _networkThroughput;
            set => SetProperty(ref _networkThroughput, value);
        }

        private ObservableCollection<CameraStatusItem> _statusItems = new();
        public ObservableCollection<CameraStatusItem> StatusItems
        {
            get => _statusItems;
            set => SetProperty(ref _statusItems, value);
        }

        public ICommand RefreshStatusCommand { get; }

        /// <summary>
        /// The Random is static and shared by every dashboard instance, and Random is not
        /// thread-safe, so every draw in this class is made under _randomLock.
        /// </summary>
        private static readonly Random _random = new();
        private static readonly object _randomLock = new();
        // A loop tick and a disconnect take turns, so a tick can't write figures after the reset.
        private readonly System.Threading.Lock _statsLock = new();

        /// <summary>
        /// Marks the camera connected, so the next loop tick starts changing figures, beginning
        /// from the values LoadInitialStatus sets right after the log message.
        /// </summary>
        private void OnCameraSelected(CameraSelectedMessage msg)
        {
            CameraName = msg.DeviceName;
            CameraAddress = msg.Address;
            IsConnected = true;
            ConnectionStatus = "Connected";
            
            _messenger.Send(new StatusLogMessage { Content = $"Dashboard connected to {CameraName}" });
            
            // Simulated initial data fetch
            LoadInitialStatus();
        }

        /// <summary>
        /// Uptime is set in the H:MM:SS shape the loop parses, so the loop can keep advancing it
        /// from here.
        /// </summary>
        private void LoadInitialStatus()
        {
            // Simulate initial data with some values
            CpuUsage = 35;
            MemoryUsage = 42;
            DiskUsage = 68;
            NetworkThroughput = 2;
            Uptime = "3:12:45";
        }
        
        private async Task SimulateStatUpdatesAsync()
        {
            while (true)
            {
                await Task.Delay(3000); // Update every 3 seconds
                // The lock is taken only after the delay and is released at the end of each pass,
                // so the three-second wait never holds it, while a disconnect waits for a running
                // tick to finish.
                using var tick = _statsLock.EnterScope();
                
                if (IsConnected)
                {
                    // Simulate fluctuations
                    _messenger.Send(new StatusLogMessage { Content = "Updating dashboard statistics" });
                    
                    // Each figure is clamped after its delta: CPU at 2 with a delta of -5 gives
                    // Max(0, -3) = 0, and 98 + 5 gives Min(100, 103) = 100; network throughput is
                    // floored at zero but has no upper bound.
                    int cpuDelta, memoryDelta, networkDelta;
                    lock (_randomLock)
                    {
                        // Upper bounds are exclusive, so the CPU delta is -5 to 5, memory -3 to 3
                        // and network -1 to 1.
                        cpuDelta = _random.Next(-5, 6);
                        memoryDelta = _random.Next(-3, 4);
                        networkDelta = _random.Next(-1, 2);
                    }
                    
                    // Update CPU
                    CpuUsage = Math.Min(100, Math.Max(0, CpuUsage + cpuDelta));
                    
                    // Update memory
                    MemoryUsage = Math.Min(100, Math.Max(0, MemoryUsage + memoryDelta));
                        
                    // Update network
                    NetworkThroughput = Math.Max(0, NetworkThroughput + networkDelta);
                    
                    // Update uptime in the format "H:MM:SS"
                    var uptimeComponents = Uptime.Split(':');
                    // If the uptime text does not split into exactly three integer parts, it is
                    // left unchanged for this tick.
                    if (uptimeComponents.Length == 3 && 
                        int.TryParse(uptimeComponents[0], out int hours) && 
                        int.TryParse(uptimeComponents[1], out int minutes) &&
                        int.TryParse(uptimeComponents[2], out int seconds))
                    {
                        // Seconds reset to 0 rather than wrapping the overflow, so 3:12:58 would
                        // become 3:13:00; from 45 or 0, steps of 3 land on 60 exactly, so nothing
                        // is lost. Hours have no cap.
                        seconds += 3; // Add 3 seconds
                        if (seconds >= 60)
                        {
                            seconds = 0;
                            minutes += 1;
                            if (minutes >= 60)
                            {
                                minutes = 0;
                                hours += 1;
                            }
                        }
                        // Hours are unpadded while minutes and seconds use two digits, so the
                        // reset text "00:00:00" comes back as "0:00:03" after one tick.
                        Uptime = $"{hours}:{minutes:D2}:{seconds:D2}";
                    }
                }
            }
        }

        /// <summary>
        /// Holding the stats lock for the whole reset stops a tick from writing fresh figures over
        /// the zeros, and IsConnected is false before the lock is released, so later ticks skip
        /// their updates.
        /// </summary>
        private void OnCameraDisconnect(CameraDisconnectMessage message)
        {
            using var reset = _statsLock.EnterScope();
            CameraName = "No Camera Selected";
            CameraAddress = "";
            IsConnected = false;
            ConnectionStatus = $"Disconnected - {message.Reason}";
            
            // Reset all stats to zero
            CpuUsage = 0;
            MemoryUsage = 0;
            DiskUsage = 0;
            NetworkThroughput = 0;
            Uptime = "00:00:00";
            
            // The reason is always logged; the extra message is appended after " - " only when it
            // is non-empty.
            string logMessage = $"Dashboard disconnected - Reason: {message.Reason}";
            if (!string.IsNullOrEmpty(message.Message))
            {
                logMessage += $" - {message.Message}";
            }
            
            _messenger.Send(new StatusLogMessage { Content = logMessage });
        }

        /// <summary>
        /// Uses the same shared Random as the loop, so the draw is taken under _randomLock.
        /// </summary>
        private void RefreshStatus()
        {
            _messenger.Send(new StatusLogMessage { Content = $"Refreshing camera status..." });
            
            // Randomly update a status item
            int index;
            lock (_randomLock)
            {
                // Next(Count) returns 0 to Count - 1, and 0 when the list is empty.
                index = _random.Next(StatusItems.Count);
            }
            // Guards the empty list, where index 0 would be out of range.
            if (index < StatusItems.Count)
            {
                var item = StatusItems[index];
                if (item.Status == "Normal")
                {
                    item.Status = "Warning";
                }
                else
                {
                    item.Status = "Normal";
                }
            }
        }
    }
}
