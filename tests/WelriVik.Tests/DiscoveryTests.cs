using System.Collections.Generic;
using System.IO;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using OnvifCamera;
using WelriVik.Services;
using WelriVik.ViewModels;
using WelriVik.Views;
using Xunit;

namespace WelriVik.Tests
{
    public class DiscoveryTests
    {
        [AvaloniaFact]
        public void Scan_ListsEachCameraWithTheCredentialThatWorked_AndSelectSendsIt()
        {
            Directory.CreateDirectory(SettingsService.SettingsFolder);
            File.WriteAllText(Path.Combine(SettingsService.SettingsFolder, "users.json"),
                """{ "Users": [ { "Username": "viewer", "Password": "nope" }, { "Username": "admin", "Password": "secret" } ] }""");
            var cameras = new[]
            {
                new StubCamera { Address = "127.0.0.1", Port = 8000, Manufacturer = "Acme", Model = "Dome9", Serial = "SN1" },
                new StubCamera { Address = "127.0.0.2", Port = 8080, Manufacturer = "Vista", Model = "Bullet4", Hardware = "HW2", User = "admin", Password = "secret" },
                new StubCamera { Address = "127.0.0.2", Port = 8999, User = "root", Password = "toor" },
            };
            foreach (var camera in cameras) camera.Start();
            TestApp.Pause();
            try
            {
                var messenger = new MessengerService();
                var main = new MainWindowViewModel(messenger);
                var requests = new List<string>();
                var selected = new List<CameraSelectedMessage>();
                messenger.Subscribe<DiagnosticsMessage>(m => { if (m.Content.StartsWith("▶")) requests.Add(m.Content); });
                messenger.Subscribe<CameraSelectedMessage>(m => selected.Add(m));

                var scan = main.ScanRangesAsync(new[] { "127.0.0.0/30" });
                Assert.True(TestApp.RunJobsUntil(() => scan.IsCompleted, 15000));

                var (open, secured, refusing) = (main.DiscoveredCameras[0], main.DiscoveredCameras[1], main.DiscoveredCameras[2]);
                Assert.Equal(3, main.DiscoveredCameras.Count);
                Assert.Equal(("Acme Dome9", "127.0.0.1", "Dome9", "SN1", "", "None"),
                    (open.Name, open.Address, open.Model, open.Number, open.SuccessfulUsername, open.SuccessfulAuthMethod));
                Assert.Equal(("Vista Bullet4", "127.0.0.2", "admin", "secret", "WS-UsernameToken", "ONVIF on port 8080"),
                    (secured.Name, secured.Address, secured.SuccessfulUsername, secured.SuccessfulPassword, secured.SuccessfulAuthMethod, secured.StatusMessage));
                Assert.Equal("ONVIF on port 8999: refused every credential", refusing.StatusMessage);
                // Closed ports get no SOAP exchange.
                Assert.NotEmpty(requests);
                Assert.All(requests, r => Assert.Matches(@"http://(127\.0\.0\.1:8000|127\.0\.0\.2:8080|127\.0\.0\.2:8999)/", r));
                Assert.Contains("Scan complete: 3 camera(s) found", main.StatusLog);

                secured.SelectCommand.Execute(null);
                Assert.True(TestApp.RunJobsUntil(() => selected.Count > 0));
                var message = Assert.Single(selected);
                Assert.Equal(("127.0.0.2", 8080, "Vista Bullet4", "HW2", "admin", "secret", "WS-UsernameToken"),
                    (message.Address, message.Port, message.DeviceName, message.Hardware, message.Username, message.Password, message.PreferredAuthMethod));
                Assert.Equal(new[] { false, true, false }, main.DiscoveredCameras.Select(c => c.IsConnected));
                TestApp.Disconnect(messenger);
                Assert.DoesNotContain(main.DiscoveredCameras, c => c.IsConnected);
            }
            finally
            {
                foreach (var camera in cameras) camera.Stop();
            }
        }

        [AvaloniaFact]
        public void Dialogs_ScanOnlyTheValidRanges_AndCloseWithoutAScanOnEmptyInput()
        {
            TestApp.Pause();
            var main = new MainWindowViewModel(new MessengerService());
            var window = new MainWindow { DataContext = main };
            window.Show();
            Window Open(string button)
            {
                window.GetVisualDescendants().OfType<Button>().First(b => b.Content as string == button)
                    .RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                return Assert.Single(window.OwnedWindows);
            }

            var dialog = Assert.IsType<ManualPrefixScanWindow>(Open("Manual Prefix Scan"));
            dialog.FindControl<TextBox>("NetworkRangesTextBox")!.Text = "127.0.0.5/32\nnot-a-range\n127.0.0.6/33";
            dialog.FindControl<Button>("StartScanButton")!.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            Assert.Equal(new[] { "127.0.0.5/32" }, dialog.NetworkRanges);
            Assert.True(TestApp.RunJobsUntil(() => main.StatusLog.Contains("Scan complete")));
            Assert.Contains("Scanning 127.0.0.5/32: 1 addresses", main.StatusLog);
            Assert.DoesNotContain("127.0.0.6", main.StatusLog);

            main.StatusLog = "";
            dialog = Assert.IsType<ManualPrefixScanWindow>(Open("Manual Prefix Scan"));
            dialog.FindControl<Button>("StartScanButton")!.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            Assert.Empty(window.OwnedWindows);
            Assert.False(dialog.DialogResult);
            TestApp.RunJobsUntil(() => false, 300);
            Assert.DoesNotContain("Scan", main.StatusLog);

            var help = Assert.IsType<DiscoveryHelpWindow>(Open("Discovery Help"));
            help.GetVisualDescendants().OfType<Button>().Single(b => b.Content as string == "Close")
                .RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            Assert.Empty(window.OwnedWindows);
        }
    }
}
