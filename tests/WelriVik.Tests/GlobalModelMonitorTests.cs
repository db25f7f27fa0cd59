using Avalonia.Headless.XUnit;
using OnvifCamera;
using WelriVik.Services;
using WelriVik.ViewModels;
using Xunit;

namespace WelriVik.Tests
{
    public class GlobalModelMonitorTests
    {
        private static GlobalModelMonitorViewModel SelectCamera(int port, string password)
        {
            var messenger = new MessengerService();
            var monitor = new GlobalModelMonitorViewModel(messenger);
            messenger.Send(new CameraSelectedMessage
            {
                Address = "127.0.0.1", Port = port, DeviceName = "Front door",
                Username = "admin", Password = password, PreferredAuthMethod = "WS-UsernameToken"
            });
            Assert.True(TestApp.RunJobsUntil(() => monitor.StatusMessage != "No camera selected" && monitor.StatusMessage != "Loading..."));
            return monitor;
        }

        [AvaloniaFact]
        public void CameraSelected_LoadsDeviceCapabilitiesAndProfiles()
        {
            var camera = new StubCamera { Port = 18101, Manufacturer = "Acme", Model = "Dome9", User = "admin", Password = "secret" };
            camera.Start();
            try
            {
                var monitor = SelectCamera(18101, "secret");

                Assert.Equal("Connected", monitor.StatusMessage);
                Assert.True(monitor.IsConnected);
                Assert.Equal("Front door", monitor.CameraName);
                Assert.Contains("Model: Dome9", monitor.DeviceInfo);
                Assert.Contains("Media: http://127.0.0.1:18101/onvif/media_service", monitor.Capabilities);
                Assert.Equal(new[] { "MainStream (Profile_1) H264 1920x1080", "SubStream (Profile_2) H264 640x360" }, monitor.MediaProfiles);
                Assert.Equal("Name: MainStream\nToken: Profile_1\nEncoding: H264\nResolution: 1920x1080", monitor.SelectedProfileInfo);
                Assert.Contains("\"Manufacturer\": \"Acme\"", monitor.RawJson);
                Assert.NotEqual("", monitor.LastUpdated);
            }
            finally
            {
                camera.Stop();
                TestApp.Disconnect(new MessengerService());
            }
        }

        [AvaloniaFact]
        public void CameraSelected_WithAWrongPassword_ShowsTheFault()
        {
            var camera = new StubCamera { Port = 18102, User = "admin", Password = "secret" };
            camera.Start();
            try
            {
                var monitor = SelectCamera(18102, "wrong");

                Assert.Equal("HTTP 400 Bad Request: Sender not authorized", monitor.StatusMessage);
                Assert.False(monitor.IsConnected);
                Assert.Equal("", monitor.DeviceInfo);
            }
            finally
            {
                camera.Stop();
                TestApp.Disconnect(new MessengerService());
            }
        }
    }
}
