using LibVLCSharp.Shared;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;

namespace WelriVik.Services
{
    /// <summary>
    /// Service to manage VLC player instances and configuration across the application.
    /// Implements singleton pattern to ensure only one LibVLC instance is created.
    /// </summary>
    public class VlcService
    {
        private static VlcService _instance;
        private static readonly object _lock = new object();
        private readonly ILogger<VlcService> _logger;

        /// <summary>
        /// Gets the singleton instance of LibVLC that should be shared across all players.
        /// </summary>
        public LibVLC LibVLC { get; private set; }

        /// <summary>
        /// Gets the directory where recordings and snapshots will be saved.
        /// </summary>
        public string RecordingDirectory { get; private set; }

        /// <summary>
        /// Private constructor to enforce singleton pattern.
        /// </summary>
        /// <param name="logger">Logger for diagnostic information</param>
        private VlcService(ILogger<VlcService> logger = null)
        {
            _logger = logger;
            
            // Initialize LibVLCSharp - this should only be called once per application
            try
            {
                // Native library loading must happen before the first LibVLC object is created.
                Core.Initialize();

                LibVLC = new LibVLC();
                _logger?.LogInformation("LibVLC initialized successfully");
                
                // Set up default recording directory
                RecordingDirectory = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), 
                    "BELNOTROOnvif Recordings");
                
                if (!System.IO.Directory.Exists(RecordingDirectory))
                {
                    System.IO.Directory.CreateDirectory(RecordingDirectory);
                }
                
                _logger?.LogInformation($"Recording directory set to: {RecordingDirectory}");
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Error initializing LibVLC");
                // A failure at any step leaves LibVLC null, even one in the folder setup after
                // LibVLC was created, and the service instance is kept in that state.
                LibVLC = null;
            }
        }

        /// <summary>
        /// Gets the singleton instance of VlcService.
        /// </summary>
        public static VlcService Instance
        {
            get
            {
                // The check outside the lock skips locking once the instance exists; the check
                // inside stops two threads that both saw null from each building one.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                            _instance = new VlcService();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Creates a new MediaPlayer instance for a specific video stream with credentials if needed.
        /// </summary>
        /// <param name="streamUri">The URI of the stream to play</param>
        /// <param name="username">Optional username for authentication</param>
        /// <param name="password">Optional password for authentication</param>
        /// <returns>A new MediaPlayer instance or null if LibVLC is not initialized</returns>
        public MediaPlayer CreateMediaPlayer(string streamUri, string username = null, string password = null)
        {
            // LibVLC is null when construction failed, so every player request fails here instead
            // of throwing.
            if (LibVLC == null)
            {
                _logger?.LogError("Cannot create MediaPlayer: LibVLC not initialized");
                return null;
            }

            try
            {
                // If we have credentials, modify the URI to include them
                string authenticatedUri = streamUri;
                // Credentials are added only when both user name and password are non-empty;
                // otherwise streamUri is passed on unchanged.
                if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
                {
                    // Create a URI with basic auth credentials embedded (encode special chars)
                    Uri uri = new Uri(streamUri);
                    // Escaping keeps a ':' or '@' in the login from being read as the
                    // user/password separator or the host start; "p@ss" becomes "p%40ss".
                    string userInfo = Uri.EscapeDataString(username) + ":" + Uri.EscapeDataString(password);
                    authenticatedUri = $"{uri.Scheme}://{userInfo}@{uri.Authority}{uri.PathAndQuery}";
                }
                
                var media = new Media(LibVLC, authenticatedUri, FromType.FromLocation);
                var player = new MediaPlayer(media);
                // The player holds its own reference to the media, so this handle can be released
                // right after the player is created.
                media.Dispose();
                return player;
            }
            catch (Exception ex)
            {
                // The log holds streamUri, which is the address before credentials are added.
                _logger?.LogError(ex, $"Error creating MediaPlayer for URL: {streamUri}");
                return null;
            }
        }
        
        /// <summary>
        /// Gets a timestamped file path for a recording.
        /// </summary>
        /// <param name="cameraName">Camera name to include in the filename</param>
        /// <returns>A file path for a recording file</returns>
        public string GetRecordingFilePath(string cameraName = null)
        {
            // Timestamps have one-second precision, so two calls for the same camera within one
            // second return the same path.
            string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            string safeName = "Camera";
            
            if (!string.IsNullOrEmpty(cameraName))
            {
                // Remove invalid filename characters
                safeName = new string(cameraName.Where(c => !Path.GetInvalidFileNameChars().Contains(c)).ToArray());
            }
            
            string filename = $"{safeName}_{timestamp}.mp4";
            return Path.Combine(RecordingDirectory, filename);
        }
        
        /// <summary>
        /// Sets a custom recording directory.
        /// </summary>
        /// <param name="directory">The directory to save recordings to</param>
        /// <returns>True if successful, false otherwise</returns>
        public bool SetRecordingDirectory(string directory)
        {
            try
            {
                // CreateDirectory throws for a null, empty or malformed path; the catch then
                // reports false and the previous directory stays in use.
                if (!System.IO.Directory.Exists(directory))
                {
                    System.IO.Directory.CreateDirectory(directory);
                }
                
                RecordingDirectory = directory;
                _logger?.LogInformation($"Recording directory set to: {directory}");
                return true;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, $"Error setting recording directory: {directory}");
                return false;
            }
        }
        
        /// <summary>
        /// Takes a snapshot of the current video frame and saves it to the recordings folder.
        /// </summary>
        /// <param name="player">The MediaPlayer instance to take a snapshot from</param>
        /// <param name="cameraName">Optional camera name to include in the filename</param>
        /// <returns>The path to the saved snapshot or null if failed</returns>
        public string TakeSnapshot(MediaPlayer player, string cameraName = null)
        {
            try
            {
                // Snapshots need a playing stream; a paused or stopped player returns null without
                // trying.
                if (player == null || !player.IsPlaying)
                {
                    _logger?.LogWarning("Cannot take snapshot: Player not active");
                    return null;
                }
                
                string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                // The name is cleaned the same way as recording names, so snapshot and recording
                // files for one camera share a prefix.
                string safeName = string.IsNullOrEmpty(cameraName) ? "Camera" : 
                    new string(cameraName.Where(c => !Path.GetInvalidFileNameChars().Contains(c)).ToArray());
                
                string filename = $"{safeName}_{timestamp}.png";
                string filePath = Path.Combine(RecordingDirectory, filename);
                
                // Arguments are the first video track, the target path, and 0 width and height,
                // which keeps the source frame size.
                bool result = player.TakeSnapshot(0, filePath, 0, 0);
                if (result)
                {
                    _logger?.LogInformation($"Snapshot saved to: {filePath}");
                    return filePath;
                }
                
                _logger?.LogWarning("Failed to take snapshot");
                return null;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Error taking snapshot");
                return null;
            }
        }
    }
}
