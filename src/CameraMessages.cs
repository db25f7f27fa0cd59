using System;
using SyraTra.Services.Camera;

/// <summary>
/// Message sent when a camera is selected
/// </summary>
public class CameraSelectedMessage
{
    public string Address { get; set; } = "";
    public string Username { get; set; } = "";
    public string Password { get; set; } = "";
    public string DeviceName { get; set; } = "";
    public string Hardware { get; set; } = "";
    public string PreferredAuthMethod { get; set; } = "";
    /// <summary>
    /// Senders that leave these unset get port 80 and a 3-second timeout.
    /// </summary>
    public int Port { get; set; } = 80;
    public int TimeoutSeconds { get; set; } = 3;
}

/// <summary>
/// Message sent when global camera model is updated
/// </summary>
public class GlobalCameraModelUpdatedMessage
{
    /// <summary>
    /// Local time, unlike the UTC Timestamp on CameraStatusUpdateMessage, so convert one before
    /// comparing the two.
    /// </summary>
    public DateTime Timestamp { get; set; } = DateTime.Now;
    /// <summary>
    /// Defaults to "All" when the sender names no narrower update kind.
    /// </summary>
    public string UpdateType { get; set; } = "All";
}

/// <summary>
/// Message for camera disconnection
/// </summary>
public class CameraDisconnectMessage
{
    /// <summary>
    /// Calling with no arguments reports a user-initiated disconnect with an empty message; both
    /// values are read-only after construction.
    /// </summary>
    public CameraDisconnectMessage(DisconnectReason reason = DisconnectReason.UserInitiated, string message = "")
    {
        Reason = reason;
        Message = message;
    }
    
    public DisconnectReason Reason { get; }
    public string Message { get; }
}

/// <summary>
/// Message for adding a log entry to the status log
/// </summary>
public class StatusLogMessage
{
    public string Content { get; set; } = string.Empty;
}

/// <summary>
/// Message for copying text to clipboard
/// </summary>
public class CopyToClipboardMessage
{
    public string Text { get; set; } = string.Empty;
}

/// <summary>
/// Message for showing snapshot preview
/// </summary>
public class ShowSnapshotMessage
{
    public string ImageUrl { get; set; } = string.Empty;
}

/// <summary>
/// Message for switching to a specific tab
/// </summary>
public class SwitchToTabMessage
{
    /// <summary>
    /// Left unset, this is 0.
    /// </summary>
    public int TabIndex { get; set; }
}

/// <summary>
/// Message to publish for cross-view component updates on camera connection/disconnection
/// </summary>
public class CameraStatusUpdateMessage
{
    public CameraConnectionState ConnectionState { get; set; }
    /// <summary>
    /// Nullable, so a status update can be sent without any disconnect reason.
    /// </summary>
    public DisconnectReason? DisconnectReason { get; set; }
    public string CameraAddress { get; set; } = string.Empty;
    public string CameraName { get; set; } = string.Empty;
    public string StatusMessage { get; set; } = string.Empty;
    /// <summary>
    /// UTC timestamp of when this status update was generated
    /// </summary>
    public DateTime Timestamp { get; set; } = DateTime.UtcNow;
}

/// <summary>
/// Message carrying one line for the diagnostics log
/// </summary>
public class DiagnosticsMessage
{
    public string Content { get; set; } = string.Empty;
}
