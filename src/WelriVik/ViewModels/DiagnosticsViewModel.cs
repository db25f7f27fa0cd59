/*
 * Collects diagnostic messages published through the messenger, keeps them as a raw timestamped
 * log and as classified entries, and derives a filtered view and traffic statistics from those
 * entries. Each incoming message goes through OnDiagnosticsReceived, which appends it to the raw
 * text, classifies it in ProcessDiagnosticEntry, rebuilds the filtered text in FilterLogs and then
 * refreshes the summary in UpdateStatistics. Changing the search text or any of the four Show
 * flags reruns FilterLogs over all stored entries, so a filter also applies to earlier messages.
 * ClearLogs resets every collection and counter together, and ExportLogs writes only the
 * unfiltered raw log.
 */
using System;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace WelriVik.ViewModels
{
    /// <summary>
    /// ViewModel for Diagnostics - displays real-time ONVIF communication logs
    /// </summary>
    public class DiagnosticsViewModel : ViewModelBase
    {
        private readonly IMessengerService _messenger;

        // Store raw diagnostic entries for filtering
        private readonly List<DiagnosticEntry> _diagnosticEntries = new();

        // Statistics tracking
        private readonly Dictionary<string, int> _operationCountsDict = new();
        /// <summary>
        /// Holds only durations from responses matched to an earlier stored request with the same
        /// ID, so unmatched responses never affect the average, minimum or maximum.
        /// </summary>
        private readonly List<TimeSpan> _responseTimes = new();
        private int _totalMessageCount;
        private int _requestCount;
        private int _responseCount;
        private int _errorCount;
        private double _averageResponseTime;
        private double _minResponseTime;
        private double _maxResponseTime;
        private bool _hasErrors;

        /// <summary>
        /// Receives every message whatever the Show flags and search text are; ExportLogs writes
        /// this text, not FilteredDiagnosticsLog.
        /// </summary>
        public string DiagnosticsLog
        {
            get => _diagnosticsLog;
            set => SetProperty(ref _diagnosticsLog, value);
        }

        /// <summary>
        /// Rebuilt from scratch by FilterLogs whenever a message arrives or a filter changes, with
        /// one entry per line.
        /// </summary>
        public string FilteredDiagnosticsLog
        {
            get => _filteredDiagnosticsLog;
            set => SetProperty(ref _filteredDiagnosticsLog, value);
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                if (SetProperty(ref _searchText, value))
                {
                    // Apply filter immediately (real-time filtering), also when the box is cleared
                    FilterLogs();
                }
            }
        }

        public bool ShowSoapRequests
        {
            get => _showSoapRequests;
            set
            {
                // Each Show flag reruns FilterLogs over all stored entries when SetProperty
                // reports a change, so earlier entries are shown or hidden as well.
                if (SetProperty(ref _showSoapRequests, value))
                {
                    FilterLogs();
                }
            }
        }

        public bool ShowSoapResponses
        {
            get => _showSoapResponses;
            set
            {
                if (SetProperty(ref _showSoapResponses, value))
                {
                    FilterLogs();
                }
            }
        }

        public bool ShowStreamingLogs
        {
            get => _showStreamingLogs;
            set
            {
                if (SetProperty(ref _showStreamingLogs, value))
                {
                    FilterLogs();
                }
            }
        }

        public bool ShowErrors
        {
            get => _showErrors;
            set
            {
                if (SetProperty(ref _showErrors, value))
                {
                    FilterLogs();
                }
            }
        }

        public int TotalMessageCount
        {
            get => _totalMessageCount;
            set => SetProperty(ref _totalMessageCount, value);
        }

        public int RequestCount
        {
            get => _requestCount;
            set => SetProperty(ref _requestCount, value);
        }

        public int ResponseCount
        {
            get => _responseCount;
            set => SetProperty(ref _responseCount, value);
        }

        public int ErrorCount
        {
            get => _errorCount;
            set => SetProperty(ref _errorCount, value);
        }

        /// <summary>
        /// Rebuilt in place by UpdateStatistics, ordered from the highest request count to the
        /// lowest.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, int>> OperationCounts
        {
            get => _operationCounts;
            set => SetProperty(ref _operationCounts, value);
        }

        /// <summary>
        /// Values are in milliseconds; these three keep their last values while no response has
        /// been timed, and only ClearLogs sets them back to zero.
        /// </summary>
        public double AverageResponseTime
        {
            get => _averageResponseTime;
            set => SetProperty(ref _averageResponseTime, value);
        }

        public double MinResponseTime
        {
            get => _minResponseTime;
            set => SetProperty(ref _minResponseTime, value);
        }

        public double MaxResponseTime
        {
            get => _maxResponseTime;
            set => SetProperty(ref _maxResponseTime, value);
        }

        /// <summary>
        /// HasErrors and LatestError are set by any error entry and stay set until ClearLogs;
        /// LatestError holds the message content without the timestamp prefix.
        /// </summary>
        public bool HasErrors
        {
            get => _hasErrors;
            set => SetProperty(ref _hasErrors, value);
        }

        public string LatestError
        {
            get => _latestError;
            set => SetProperty(ref _latestError, value);
        }

        // Commands
        public ICommand ClearLogCommand { get; }
        public ICommand ExportLogCommand { get; }
        /// <summary>
        /// Runs the same FilterLogs pass that SearchText already triggers on every change.
        /// </summary>
        public ICommand SearchCommand { get; }  // Manual search trigger

        // Private fields
        private string _diagnosticsLog = "";
        private string _filteredDiagnosticsLog = "";
        private string _searchText = "";
        private bool _showSoapRequests = true;
        private bool _showSoapResponses = true;
        private bool _showStreamingLogs = true;
        private bool _showErrors = true;
        private ObservableCollection<KeyValuePair<string, int>> _operationCounts = new();
        private string _latestError = "";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="messenger">Messaging service for inter-component communication</param>
        public DiagnosticsViewModel(IMessengerService messenger)
        {
            _messenger = messenger;

            // Subscribe to diagnostic messages from other components
            _messenger.Subscribe<DiagnosticsMessage>(OnDiagnosticsReceived);

            // Initialize commands
            ClearLogCommand = new RelayCommand(ClearLogs);
            ExportLogCommand = new RelayCommand(ExportLogs);
            SearchCommand = new RelayCommand(SearchLogs);

            // Initialize summary
            UpdateStatistics();
        }

        /// <summary>
        /// Handles diagnostic messages and appends them to the log
        /// </summary>
        private void OnDiagnosticsReceived(DiagnosticsMessage msg)
        {
            // Local time to the millisecond; this prefixed string becomes the stored entry's
            // Content, so searches also match the time text.
            var timestampedMessage = $"{DateTime.Now:HH:mm:ss.fff}: {msg.Content}";

            // Append raw log entry
            DiagnosticsLog += timestampedMessage + "\n";

            // Process entry for filtering and statistics
            ProcessDiagnosticEntry(timestampedMessage, msg.Content);

            // Apply filters
            FilterLogs();

            // Update statistics
            UpdateStatistics();
        }

        /// <summary>
        /// Process diagnostic entry to extract metadata for filtering
        /// </summary>
        private void ProcessDiagnosticEntry(string fullEntry, string content)
        {
            // Timestamp is read from the clock here rather than parsed from fullEntry, and
            // response times are computed by subtracting these values.
            var entry = new DiagnosticEntry { Timestamp = DateTime.Now, Content = fullEntry };

            // Determine entry type and extract metadata
            if (content.Contains("▶") && !content.Contains("◀"))
            {
                // SOAP Request (including tracking ID)
                entry.Type = DiagnosticEntryType.SoapRequest;
                // A message containing both markers never reaches this branch; the response branch
                // below takes it.
                RequestCount++;

                // Extract request ID
                var opMatch = Regex.Match(content, @"\[ONVIF\] (\w+) >");
                // Example: for content "[ONVIF] 17 > ..." the group captures 17; the ID must be
                // word characters followed by a space and >.
                if (opMatch.Success)
                {
                    entry.RequestId = opMatch.Groups[1].Value;
                }

                // Extract operation name from SOAP envelope
                var envelopeMatch = Regex.Match(content, @"<(\w+)>");
                // Takes the first tag made only of word characters with no attributes, so
                // <GetProfiles> yields GetProfiles, while <s:Envelope ...> is skipped because
                // colons and spaces are not word characters.
                if (envelopeMatch.Success)
                {
                    entry.Operation = envelopeMatch.Groups[1].Value;
                    // A request without such a tag still counts in RequestCount but adds nothing
                    // to the per-operation counts.
                    if (_operationCountsDict.ContainsKey(entry.Operation))
                    {
                        _operationCountsDict[entry.Operation]++;
                    }
                    else
                    {
                        _operationCountsDict[entry.Operation] = 1;
                    }
                }
            }
            else if (content.Contains("◀"))
            {
                // SOAP Response (including tracking ID)
                entry.Type = DiagnosticEntryType.SoapResponse;
                ResponseCount++;

                // Extract request ID and match it to the request
                var opMatch = Regex.Match(content, @"\[ONVIF\] (\w+) <");
                if (opMatch.Success)
                {
                    entry.RequestId = opMatch.Groups[1].Value;
                    // Picks the latest stored request with the same ID, so a reused ID pairs with
                    // its most recent request; a response whose request was never seen or was
                    // cleared gets no ResponseTime or Operation.
                    var requestEntry = _diagnosticEntries
                        .Where(e => e.Type == DiagnosticEntryType.SoapRequest && e.RequestId == entry.RequestId)
                        .OrderByDescending(e => e.Timestamp)
                        .FirstOrDefault();

                    if (requestEntry != null)
                    {
                        // Example: a request stored at 10:00:00.100 and its response at
                        // 10:00:00.350 give 250 ms.
                        entry.ResponseTime = entry.Timestamp - requestEntry.Timestamp;
                        entry.Operation = requestEntry.Operation;  // Copy operation from request
                        _responseTimes.Add(entry.ResponseTime.Value);
                    }
                }

                // Check for errors
                if (content.Contains("faultcode") || content.Contains("HTTP 4") || content.Contains("HTTP 5"))
                {
                    // An error response still counts in ResponseCount and may add a response time,
                    // but its Type becomes Error, so ShowSoapResponses no longer decides whether
                    // it is shown; these checks are case-sensitive.
                    entry.IsError = true;
                    ErrorCount++;
                    entry.Type = DiagnosticEntryType.Error;
                    LatestError = content;
                    HasErrors = true;
                }
            }
            else if (content.Contains("RTSP") || content.Contains("MJPEG") || content.Contains("stream"))
            {
                // Streaming-related log
                entry.Type = DiagnosticEntryType.StreamingLog;

                // Only the lowercase words error, exception or failed mark a streaming message as
                // an error, because Contains here is case-sensitive.
                if (content.Contains("error") || content.Contains("exception") || content.Contains("failed"))
                {
                    entry.IsError = true;
                    ErrorCount++;
                    entry.Type = DiagnosticEntryType.Error;
                    LatestError = content;
                    HasErrors = true;
                }
            }
            else if (content.Contains("error") || content.Contains("exception") || content.Contains("failed"))
            {
                // General error
                entry.IsError = true;
                // Reached only when neither marker nor any streaming keyword matched; the same
                // three lowercase words decide the error.
                ErrorCount++;
                entry.Type = DiagnosticEntryType.Error;
                LatestError = content;
                HasErrors = true;
            }
            else
            {
                // General log
                entry.Type = DiagnosticEntryType.General;
            }

            // TotalMessageCount mirrors the number of stored entries, so it counts every message
            // of every type.
            _diagnosticEntries.Add(entry);
            TotalMessageCount = _diagnosticEntries.Count;
        }

        /// <summary>
        /// Apply filters to show/hide specific types of diagnostic entries
        /// </summary>
        private void FilterLogs()
        {
            // An entry passes when the flag for its own type is on, or when it is an error and
            // ShowErrors is on; error entries carry Type Error, so ShowErrors alone decides them.
            var filteredEntries = _diagnosticEntries.Where(entry =>
            {
                // Filter by type
                if (entry.Type == DiagnosticEntryType.SoapRequest && ShowSoapRequests) return true;
                if (entry.Type == DiagnosticEntryType.SoapResponse && ShowSoapResponses) return true;
                if (entry.Type == DiagnosticEntryType.StreamingLog && ShowStreamingLogs) return true;

                return ShowErrors && entry.IsError;
            });

            // Apply search filter if specified
            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                // Case-insensitive substring match on the timestamped text; search text that is
                // empty or only whitespace means no search filter.
                filteredEntries = filteredEntries.Where(entry =>
                    entry.Content.Contains(SearchText, StringComparison.OrdinalIgnoreCase));
            }

            // Build filtered log string
            var sb = new StringBuilder();
            // The query is lazy and runs once here, so it reads the flag and search values current
            // at this moment.
            foreach (var entry in filteredEntries)
            {
                sb.AppendLine(entry.Content);
            }

            FilteredDiagnosticsLog = sb.ToString();
        }

        /// <summary>
        /// Search logs (manual trigger)
        /// </summary>
        private void SearchLogs()
        {
            FilterLogs();
        }

        /// <summary>
        /// Clears all diagnostic logs and statistics
        /// </summary>
        private void ClearLogs()
        {
            // Every counter, collection and display string is reset together so the statistics
            // never describe entries that are gone; OperationCounts is cleared in place, keeping
            // the instance the view is bound to.
            DiagnosticsLog = "";
            FilteredDiagnosticsLog = "";
            _diagnosticEntries.Clear();
            _operationCountsDict.Clear();
            _responseTimes.Clear();
            TotalMessageCount = 0;
            RequestCount = 0;
            ResponseCount = 0;
            ErrorCount = 0;
            AverageResponseTime = 0;
            MinResponseTime = 0;
            MaxResponseTime = 0;
            HasErrors = false;
            LatestError = "";
            OperationCounts.Clear();
        }

        /// <summary>
        /// Exports diagnostic logs to a file
        /// </summary>
        private void ExportLogs()
        {
            try
            {
                // The file goes to the user's Documents folder with a name built from the local
                // time to the second; WriteAllText replaces any existing file with the same name.
                var timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                var filename = $"WINKOnvif_Diagnostics_{timestamp}.log";
                var path = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    filename);

                System.IO.File.WriteAllText(path, DiagnosticsLog);
                _messenger.Send(new StatusLogMessage { Content = $"Diagnostics log exported to: {path}" });
            }
            catch (Exception ex)
            {
                // Any failure, such as a folder that cannot be written, is reported as a status
                // message instead of being thrown to the command caller.
                _messenger.Send(new StatusLogMessage { Content = $"Failed to export diagnostics log: {ex.Message}" });
            }
        }

        /// <summary>
        /// Update statistics from logged data
        /// </summary>
        private void UpdateStatistics()
        {
            // Update operation counts
            OperationCounts.Clear();
            // Copies the dictionary into the bound collection sorted by count, so GetProfiles with
            // 5 requests appears before GetDeviceInformation with 2.
            foreach (var kvp in _operationCountsDict.OrderByDescending(kvp => kvp.Value))
            {
                OperationCounts.Add(kvp);
            }

            // Update response time statistics
            if (_responseTimes.Any())
            {
                // Example: timed responses of 100, 250 and 400 ms give an average of 250, a
                // minimum of 100 and a maximum of 400.
                AverageResponseTime = _responseTimes.Average(rt => rt.TotalMilliseconds);
                MinResponseTime = _responseTimes.Min(rt => rt.TotalMilliseconds);
                MaxResponseTime = _responseTimes.Max(rt => rt.TotalMilliseconds);
            }
        }

        /// <summary>
        /// Diagnostic entry model for filtering and search
        /// </summary>
        private class DiagnosticEntry
        {
            public DateTime Timestamp { get; set; }
            public string Content { get; set; } = "";
            public DiagnosticEntryType Type { get; set; }
            public bool IsError { get; set; }
            /// <summary>
            /// Stays empty when no operation tag was found or no matching request supplied one.
            /// </summary>
            public string Operation { get; set; } = "";
            public string RequestId { get; set; } = "";
            /// <summary>
            /// Null unless the response was paired with a stored request.
            /// </summary>
            public TimeSpan? ResponseTime { get; set; }
        }

        /// <summary>
        /// Diagnostic entry type enumeration
        /// </summary>
        private enum DiagnosticEntryType
        {
            SoapRequest,
            SoapResponse,
            StreamingLog,
            Error,
            General
        }
    }
}
