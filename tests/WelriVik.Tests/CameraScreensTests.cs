using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using OnvifCamera;
using WelriVik.Services;
using WelriVik.ViewModels;
using WelriVik.Views;
using WINKOnvif.Core;
using Xunit;

namespace WelriVik.Tests
{
    public class CameraScreensTests
    {
        [AvaloniaFact]
        public void Dashboard_ConnectsOnSelection_FlipsAnItemOnRefresh_AndResetsOnDisconnect()
        {
            var messenger = new MessengerService();
            var main = new MainWindowViewModel(messenger);
            var window = new MainWindow { DataContext = main };
            window.Show();
            Assert.Equal(new[] { "Dashboard", "Global Model", "Diagnostics", "Camera Settings" },
                window.GetVisualDescendants().OfType<TabItem>().Select(t => t.Header));
            var dashboard = main.Dashboard;

            messenger.Send(new CameraSelectedMessage { Address = "127.0.0.9", DeviceName = "Lobby" });
            Assert.True(TestApp.RunJobsUntil(() => dashboard.IsConnected));
            Assert.Equal("Lobby", dashboard.CameraName);
            Assert.Equal("Connected", dashboard.ConnectionStatus);
            Assert.Equal(68, dashboard.DiskUsage);
            Assert.NotEqual("00:00:00", dashboard.Uptime);

            var before = dashboard.StatusItems.Select(i => i.Status).ToList();
            dashboard.RefreshStatusCommand.Execute(null);
            Assert.Single(dashboard.StatusItems.Where((item, i) => item.Status != before[i]));

            main.DisconnectCommand.Execute(null);
            Assert.True(TestApp.RunJobsUntil(() => !dashboard.IsConnected));
            Assert.Equal("Disconnected - UserInitiated", dashboard.ConnectionStatus);
            Assert.Equal("No Camera Selected", dashboard.CameraName);
            Assert.Equal(0, dashboard.CpuUsage);
            Assert.Equal("00:00:00", dashboard.Uptime);
        }

        [AvaloniaFact]
        public void Diagnostics_PairsEachExchange_AndCountsAFaultAsTheLatestError()
        {
            TestApp.Pause();
            var camera = new StubCamera { Port = 18103, User = "admin", Password = "secret" };
            camera.Start();
            try
            {
                var messenger = new MessengerService();
                var diagnostics = new DiagnosticsViewModel(messenger);
                var client = new OnvifClient(messenger);
                var address = "http://127.0.0.1:18103/onvif/device_service";

                client.SendAsync(address, new XElement(OnvifClient.Device + "GetDeviceInformation"), "admin", "secret", 3)
                    .ContinueWith(_ => client.SendAsync(address, new XElement(OnvifClient.Device + "GetDeviceInformation"), "admin", "wrong", 3));
                Assert.True(TestApp.RunJobsUntil(() => diagnostics.TotalMessageCount == 4));

                Assert.Equal(2, diagnostics.RequestCount);
                Assert.Equal(2, diagnostics.ResponseCount);
                Assert.Equal(1, diagnostics.ErrorCount);
                Assert.True(diagnostics.HasErrors);
                Assert.Matches(@"^◀ \[ONVIF\] \d+ < HTTP 400 Bad Request: Sender not authorized$", diagnostics.LatestError);
                Assert.Equal(new KeyValuePair<string, int>("GetDeviceInformation", 2), Assert.Single(diagnostics.OperationCounts));
                Assert.True(diagnostics.MinResponseTime > 0);
                Assert.True(diagnostics.MaxResponseTime >= diagnostics.AverageResponseTime);
            }
            finally
            {
                camera.Stop();
            }
        }

        [AvaloniaFact]
        public void Diagnostics_TogglesAndSearchNarrowTheLog_ExportWritesItAndClearEmptiesIt()
        {
            TestApp.Pause();
            var messenger = new MessengerService();
            var diagnostics = new DiagnosticsViewModel(messenger);
            var log = new List<string>();
            messenger.Subscribe<StatusLogMessage>(m => log.Add(m.Content));
            foreach (var line in new[] { "▶ [ONVIF] r1 > <GetProfiles> http://127.0.0.1/onvif/media_service",
                                         "◀ [ONVIF] r1 < HTTP 200 OK", "RTSP stream opened", "RTSP stream failed" })
            {
                messenger.Send(new DiagnosticsMessage { Content = line });
            }
            Assert.True(TestApp.RunJobsUntil(() => diagnostics.TotalMessageCount == 4));

            string[] Shown() => diagnostics.FilteredDiagnosticsLog.Split('\n', System.StringSplitOptions.RemoveEmptyEntries)
                .Select(l => l.Substring(l.IndexOf(": ") + 2)).ToArray();
            Assert.Equal(4, Shown().Length);
            diagnostics.ShowSoapRequests = false;
            Assert.DoesNotContain(Shown(), l => l.StartsWith("▶"));
            diagnostics.ShowSoapResponses = false;
            Assert.Equal(new[] { "RTSP stream opened", "RTSP stream failed" }, Shown());
            diagnostics.ShowStreamingLogs = false;
            Assert.Equal(new[] { "RTSP stream failed" }, Shown());
            diagnostics.ShowErrors = false;
            Assert.Empty(Shown());

            diagnostics.ShowSoapRequests = diagnostics.ShowSoapResponses = diagnostics.ShowStreamingLogs = diagnostics.ShowErrors = true;
            diagnostics.SearchText = "rtsp";
            Assert.Equal(new[] { "RTSP stream opened", "RTSP stream failed" }, Shown());
            diagnostics.SearchText = "";
            Assert.Equal(4, Shown().Length);

            diagnostics.ExportLogCommand.Execute(null);
            Assert.True(TestApp.RunJobsUntil(() => log.Any(l => l.StartsWith("Diagnostics log exported to: "))));
            var path = log.First(l => l.StartsWith("Diagnostics log exported to: ")).Replace("Diagnostics log exported to: ", "");
            Assert.Equal(diagnostics.DiagnosticsLog, File.ReadAllText(path));

            diagnostics.ClearLogCommand.Execute(null);
            Assert.Equal("", diagnostics.FilteredDiagnosticsLog);
            Assert.Equal(0, diagnostics.TotalMessageCount);
            Assert.Equal(0, diagnostics.ErrorCount);
            Assert.False(diagnostics.HasErrors);
            Assert.Empty(diagnostics.OperationCounts);
        }

        [AvaloniaFact]
        public void Connect_SendsTheFormAsTheSelectedCamera_AndNothingWithoutAnAddress()
        {
            TestApp.Pause();
            var messenger = new MessengerService();
            var settings = new CameraSettingsViewModel(messenger);
            var selected = new List<CameraSelectedMessage>();
            var log = new List<string>();
            messenger.Subscribe<CameraSelectedMessage>(m => selected.Add(m));
            messenger.Subscribe<StatusLogMessage>(m => log.Add(m.Content));

            settings.ConnectCommand.Execute(null);
            Assert.True(TestApp.RunJobsUntil(() => log.Contains("Enter a camera address to connect")));
            Assert.Empty(selected);

            settings.Address = " 127.0.0.7 ";
            settings.Port = 8080;
            settings.Username = "operator";
            settings.Password = "pw";
            settings.AuthMethod = "None";
            settings.TimeoutSeconds = 5;
            settings.ConnectCommand.Execute(null);
            Assert.True(TestApp.RunJobsUntil(() => selected.Count > 0));

            var camera = Assert.Single(selected);
            Assert.Equal(("127.0.0.7", 8080, "operator", "pw", "None", 5, "127.0.0.7"),
                (camera.Address, camera.Port, camera.Username, camera.Password, camera.PreferredAuthMethod, camera.TimeoutSeconds, camera.DeviceName));
            TestApp.Disconnect(messenger);
        }
    }
}
