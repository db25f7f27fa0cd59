namespace SyraTra.Services.Camera
{
    /// <summary>
    /// Connection state carried by CameraStatusUpdateMessage
    /// </summary>
    public enum CameraConnectionState
    {
        Disconnected,
        Connected
    }

    /// <summary>
    /// Why a camera was disconnected, carried by CameraDisconnectMessage
    /// </summary>
    public enum DisconnectReason
    {
        UserInitiated
    }
}
